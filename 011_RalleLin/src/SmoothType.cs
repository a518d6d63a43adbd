using System;

namespace RalleLin
{
    /// <summary>
    /// Contains the smoothing types that can be used by the framework.
    /// </summary>
    /// <remarks>
    /// Internally this struct stores the smoothing type as an integer together with two parameters.
    /// The internal constants are copied from the native part of the application.
    /// </remarks>
    public struct SmoothType : IEquatable<SmoothType>
    {
        /// <summary>
        /// The parameters travel with the type; their meaning depends on the type, see
        /// GetParameterDescription.
        /// </summary>
        private /*SMOOTH_*/ int type;
        private int firstParameter;
        private int secondParameter;

        /// <summary>
        /// These numbers are shared with the native side and must stay in step with it.
        /// </summary>
        const int value_None = 0 /*SMOOTH_NONE*/;
        const int value_Binomial = 1 /*SMOOTH_BINOMIAL*/;
        const int value_SavitskyGolay = 2 /*SMOOTH_SAVITSKY_GOLAY*/;
        const int value_Fourier = 3 /*SMOOTH_FOURIER*/;
        const int value_MovingAverage = 4 /*SMOOTH_MOVING_AVERAGE*/;
        const int value_Gauss = 5 /*SMOOTH_GAUSS*/;
        /// <summary>
        /// One past the last smoothing type: a value at or above it is no valid type.
        /// </summary>
        public const int END_OF_ENUM = value_Gauss + 1;

        /// <summary>
        /// Constructor that creates a new value from an integer.
        /// </summary>
        /// <param name="smoothType">An integer value that can be interpreted as a SmoothType.</param>
        /// <param name="firstParameter">This is a specific parameter of the smooth type.</param>
        /// <param name="secondParameter">This is a specific parameter of the smooth type.</param>
        public SmoothType(int smoothType, int firstParameter, int secondParameter)
        {
            this.type = smoothType;
            this.firstParameter = firstParameter;
            this.secondParameter = secondParameter;
        }

        /// <summary>
        /// The type of this smooth type.
        /// </summary>
        public int Value
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Indices other than 0 and 1 return 0 instead of throwing.
        /// </summary>
        public int Parameter(int parameterIndex)
        {
            if (0 == parameterIndex)
            {
                return firstParameter;
            }
            else if (1 == parameterIndex)
            {
                return secondParameter;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Generates a Hash Code for the instance. Only the type is taken into account, not the parameters.
        /// </summary>
        /// <returns>Returns an integer hash code for the value.</returns>
        public override int GetHashCode()
        {
            // Only the type is hashed, which stays consistent with Equals because equal values
            // always have equal types.
            return type;
        }

        /// <summary>
        /// Checks for equality of a smooth type with an object.
        /// </summary>
        /// <param name="obj">The object to compare to. Normally this is expected to be a SmoothType.</param>
        /// <returns>Returns true of the objects are equal. Otherwise it returns false.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is SmoothType)) 
            {
                return false;
            }

            return Equals((SmoothType)obj);
        }

        /// <summary>
        /// Checks for equality with another smooth type.
        /// </summary>
        /// <param name="other">The other smooth type. Both need to be of the same type (value and both parameters).</param>
        /// <returns>Equality of both smooth types.</returns>
        public bool Equals(SmoothType other)
        {
            // Equality compares both parameters, but comparing with an int below checks the type
            // only.
            return type == other.type && firstParameter == other.firstParameter && secondParameter == other.secondParameter;
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns true if both structs are identical. Otherwise it returns false.</returns>
        public static bool operator ==(SmoothType value1, SmoothType value2)
        {
            return value1.Equals(value2);
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns false if both structs are identical. Otherwise it returns true.</returns>
        public static bool operator !=(SmoothType value1, SmoothType value2)
        {
            return !(value1.Equals(value2));
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns true if both structs are identical. Otherwise it returns false.</returns>
        public static bool operator ==(SmoothType value1, int value2)
        {
            // Comparing with an int looks only at the type, so Binomial with width 5 still equals
            // value_Binomial.
            return value1.type == value2;
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns false if both structs are identical. Otherwise it returns true.</returns>
        public static bool operator !=(SmoothType value1, int value2)
        {
            return value1.type != value2;
        }

        /// <summary>
        /// Converts this instance into an integer value.
        /// </summary>
        /// <param name="smoothType">The value to convert.</param>
        /// <returns>Returns an integer typing this smoothing.</returns>
        public static implicit operator int(SmoothType smoothType)
        {
            return smoothType.type;
        }

        // NONE no smoothing
        public static SmoothType None { get { return new SmoothType(value_None, 0, 0); } }
        // Binomial smoothing, the first parameter is the width
        public static SmoothType Binomial { get { return new SmoothType(value_Binomial, 3, 3); } }
        // Savitsky-Golay smoothing, the first parameter is the width, the second the polynomial order
        public static SmoothType SavitskyGolay { get { return new SmoothType(value_SavitskyGolay, 3, 3); } }
        // Fourier smoothing, the first parameter is the percentage of points to keep, the second the filter type
        public static SmoothType Fourier { get { return new SmoothType(value_Fourier, 100, 0); } }  
        // Moving average, the first parameter is the width
        public static SmoothType MovingAverage { get { return new SmoothType(value_MovingAverage, 3, 3); } }
        // Gauss filter, the first parameter is the width
        public static SmoothType Gauss { get { return new SmoothType(value_Gauss, 3, 3); } }
        
        /// <summary>
        /// Gets a proper description of the parameters and their meaning for the choosen smoothing type.
        /// </summary>
        /// <param name="parameterIndex">Either 0 or 1, depending on, whether the first or the second parameter is enquired.</param>
        /// <returns>Returns a human readable name for the parameter.</returns>
        public string GetParameterDescription(int parameterIndex)
        {
            if (type == value_None)
            {
                // None has no named parameters, so generic names such as "Param0" are shown.
                return "Param" + parameterIndex;
            }
            else if (type == value_Binomial)
            {
                if (0 == parameterIndex)
                {
                    return "Width";
                }
                else
                {
                    return "NPasses";
                }
            }
            else if (type == value_Gauss)
            {
                if (0 == parameterIndex)
                {
                    return "Width";
                }
                else
                {
                    return "NPasses";
                }            
            }
            else if (type == value_SavitskyGolay)
            {
                if (0 == parameterIndex)
                {
                    return "Width";
                }
                else
                {
                    return "PolyOrder";
                }
            }
            else if (type == value_Fourier)
            {
                if (0 == parameterIndex)
                {
                    return "% of Points to keep";
                }
                else
                {
                    return "Filter type";
                }
            }
            else if (type == value_MovingAverage)
            {
                if (0 == parameterIndex)
                {
                    return "Width";
                }
                else
                {
                    return "NPasses";
                }
            }
            else
            {
                return "Param" + parameterIndex;
            }
        }

        /// <summary>
        /// Converts the smoothing into a human readable string.
        /// </summary>
        /// <returns>A human readable string that identifies the smoothing in an unambiguous way.</returns>
        public override string ToString()
        {
            if (type == value_None)
            {
                return MethodName();
            }
            else
            {
                // "S" is not a standard string format; the composite formatter ignores the format
                // for strings, so the names are inserted as given.
                return string.Format("{0:S} ({1:S}={2:D}, {3:S}={4:D})", MethodName(), GetParameterDescription(0), firstParameter, GetParameterDescription(1), secondParameter);
            }
        }

        public string MethodName()
        {
            switch(type)
            {
                case value_None:
                    return "None";

                case value_Binomial:
                    return "Binomial";

                case value_Gauss:
                    return "Gaussian";

                case value_SavitskyGolay:
                    return "Savitsky-Golay";

                case value_Fourier:
                    return "Fourier";

                case value_MovingAverage:
                    return "Moving Average";

                default:
                    return "Unknown";
            }
        }

        public static SmoothType[] ListAll()
        {
            // The order here is the order callers enumerate; Gauss comes last although its number
            // is 5.
            return new [] { None, Binomial, SavitskyGolay, Fourier, MovingAverage, Gauss };
        }
        
        public int GetParameterMinimumValue(int parameterIndex)
        {
            // These checks compare by type only, through the implicit int conversion, so any
            // parameters of this value are ignored.
            if (type == SavitskyGolay)
            {
                if (parameterIndex == 0)
                {
                    // Savitsky-Golay needs a width of at least 3, and its second parameter may be
                    // 0.
                    return 3;
                }
                else
                {
                    return 0;
                }
            }
            else if (type == Fourier)
            {
                if (parameterIndex == 0)
                {
                    // Fourier keeps between 1 and 100 percent of the points, and its second
                    // parameter ranges from 0 to 2.
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // Every other type, including None, allows 1 to 10000 for both parameters.
                return 1;
            }
        }

        public int GetParameterMaximumValue(int parameterIndex)
        {
            if (type == SavitskyGolay)
            {
                if (parameterIndex == 0)
                {
                    return 10000;
                }
                else
                {
                    return 20;
                }
            }
            else if (type == Fourier)
            {
                if (parameterIndex == 0)
                {
                    return 100;
                }
                else
                {
                    return 2;
                }
            }
            else
            {
                return 10000;
            }
        }

        public int GetParameterValueIncrement(int parameterIndex)
        {
            if (type == Binomial || type == SavitskyGolay|| type == MovingAverage)
            {
                if (parameterIndex == 0)
                {
                    // Width steps by 2 for these types, so starting from the odd minimum 3 it
                    // stays odd: 3, 5, 7.
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // Gauss widths step by 1, so even widths are reachable for it.
                return 1;
            }
        }

        public int GetParameterDefaultValue(int parameterIndex)
        {
            if (type == Binomial)
            {
                if (parameterIndex == 0)
                {
                    return 3;
                }
                else
                {
                    return 1;
                }
            }
            else if (type == Gauss)
            {
                if (parameterIndex == 0)
                {
                    return 3;
                }
                else
                {
                    return 1;
                }
            }
            else if (type == SavitskyGolay)
            {
                if (parameterIndex == 0)
                {
                    return 3;
                }
                else
                {
                    return 1;
                }
            }
            else if (type == Fourier)
            {
                if (parameterIndex == 0)
                {
                    return 100;
                }
                else
                {
                    return 2;
                }
            }
            else if (type == MovingAverage)
            {
                if (parameterIndex == 0)
                {
                    return 3;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // None and unknown types default both parameters to 1.
                return 1;
            }
        }
    }
}
