using System;

namespace RalleLin
{
    /// <summary>
    /// Contains the phase correction types that can be used by the framework.
    /// </summary>
    /// <remarks>
    /// Internally this struct stores the phase correction type as an integer.
    /// The internal constants are copied from the native part of the application.
    /// </remarks>
    public struct PhaseCorrectionType : IEquatable<PhaseCorrectionType>
    {
        /// <summary>
        /// The stored number is kept as given, so it may hold a value outside the named constants;
        /// ToString and ShortName map any such value to "Unknown".
        /// </summary>
        private /*PTYPE_*/ int m_type;

        /// <summary>
        /// These numbers are shared with the native side, so changing one breaks the mapping of
        /// values passed across that boundary.
        /// </summary>
        const int value_None = 0 /*PTYPE_NONE*/;
        const int value_Mertz_Self = 1 /*PTYPE_MERTZ_SELF*/;
        const int value_Forman_Self = 2 /*PTYPE_FORMAN_SELF*/;
        const int value_Mertz_File = 3 /*PTYPE_MERTZ_FILE*/;
        const int value_Forman_File = 4 /*PTYPE_FORMAN_FILE*/;
        const int value_Mertz_self_no_fit = 5 /*PTYPE_MERTZ_SELF_NO_FIT*/;
        /// <summary>
        /// Unknown is not part of ListAll, so parsing the text "Unknown" does not match a listed
        /// type and falls through to this value anyway.
        /// </summary>
        const int value_Unknown = 128 /*PTYPE_UNKNOWN*/;

        /// <summary>
        /// Constructor that creates a new value from an integer.
        /// </summary>
        /// <param name="number">An integer value that can be interpreted as a PhaseCorrectionType. The value is stored as it is.</param>
        public PhaseCorrectionType(int number)
        {
            m_type = number;
        }

        /// <summary>
        /// Constructor that creates a new value from its name.
        /// </summary>
        /// <param name="typeName">The name of a singleton value of a PhaseCorrectionType. This is a convenience constructor for parsing values from text.</param>
        /// <exception cref="System.ArgumentNullException">The name of the phase correction type was null.</exception>
        public PhaseCorrectionType(string typeName)
        {
            if (null == typeName) 
            {
                throw new ArgumentNullException("typeName", "The name of the phase correction type was null.");
            }

            // Matching ignores case but not spacing or punctuation, so "mertz (self)" parses while
            // "Mertz(self)" or "MertzSelf" gives Unknown.
            string lowercaseName = typeName.ToLower();
            // Parsing compares against ToString of each listed type, so renaming a display string
            // changes which text can be parsed back.
            foreach (PhaseCorrectionType type in ListAll())
            {
                if (lowercaseName.Equals(type.ToString().ToLower()))
                {
                    // The implicit int conversion reads the stored number of the matched
                    // singleton.
                    m_type = (int)type;
                    return;
                }
            }
            //If nothing has been found, it is Unknown
            m_type = value_Unknown;
        }

        /// <summary>
        /// Generates a Hash Code for the instance.
        /// </summary>
        /// <returns>Returns an integer hash code for the value.</returns>
        public override int GetHashCode()
        {
            // The stored number itself is the hash, so equal values always share a hash.
            return m_type;
        }

        /// <summary>
        /// Compares with another object. This method returns true, if obj is a PhaseCorrectionType with the same integer value as this instance.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>Whether the passed value is identical with this singleton instance.</returns>
        public override bool Equals(object obj)
        {
            // A boxed int is not a PhaseCorrectionType, so Equals(object) returns false for 1 even
            // when == 1 is true.
            return ((obj is PhaseCorrectionType) && m_type == ((PhaseCorrectionType)obj).m_type);
        }

        /// <summary>
        /// Compares with another phase correction type. This method returns true, if the values are identical.
        /// </summary>
        /// <param name="other">The other phase correction type to compare to.</param>
        /// <returns>Whether the passed value is identical with this singleton instance.</returns>
        public bool Equals(PhaseCorrectionType other)
        {
            return m_type == other.m_type;
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns true if both structs are identical. Otherwise it returns false.</returns>
        public static bool operator ==(PhaseCorrectionType value1, PhaseCorrectionType value2)
        {
            return value1.Equals(value2);
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns false if both structs are identical. Otherwise it returns true.</returns>
        public static bool operator !=(PhaseCorrectionType value1, PhaseCorrectionType value2)
        {
            return !(value1.Equals(value2));
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns true if both structs are identical. Otherwise it returns false.</returns>
        public static bool operator ==(PhaseCorrectionType value1, int value2)
        {
            // Comparing with a raw int bypasses any range check; 7 compares unequal to every named
            // type but equal to new PhaseCorrectionType(7).
            return value1.m_type == value2;
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns true if both structs are identical. Otherwise it returns false.</returns>
        public static bool operator ==(int value1, PhaseCorrectionType value2)
        {
            return value2.m_type == value1;
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns false if both structs are identical. Otherwise it returns true.</returns>
        public static bool operator !=(PhaseCorrectionType value1, int value2)
        {
            return value1.m_type != value2;
        }

        /// <summary>
        /// Checks for structural identity of both types.
        /// </summary>
        /// <param name="value1">The first value for the comparison.</param>
        /// <param name="value2">The second value for the comparison.</param>
        /// <returns>Returns false if both structs are identical. Otherwise it returns true.</returns>
        public static bool operator !=(int value1, PhaseCorrectionType value2)
        {
            return value2.m_type != value1;
        }

        /// <summary>
        /// Converts this instance into an integer value.
        /// </summary>
        /// <param name="type">The value to convert.</param>
        /// <returns>Returns an integer that can be interpreted as a PhaseCorrectionType.</returns>
        public static implicit operator int(PhaseCorrectionType type)
        {
            // Implicit conversions both ways let a type and an int mix freely, so any int, even
            // one out of range, becomes a PhaseCorrectionType silently.
            return type.m_type;
        }

        /// <summary>
        /// Converts an integer value into an instance of the PhaseCorrectionType Type.
        /// </summary>
        /// <param name="type">The number to be used for this instance.</param>
        /// <returns>Returns an instance of PhaseCorrectionType.</returns>
        public static implicit operator PhaseCorrectionType(int type)
        {
            return new PhaseCorrectionType(type);
        }


        /// <summary>
        /// Converts the PhaseCorrectionType into a human readable string.
        /// </summary>
        /// <returns>A human readable string that identifies the type of phase correction in an unambiguous way.</returns>
        public override string ToString()
        {
            switch (m_type)
            {
                case value_None:
                    return "None";

                case value_Mertz_Self:
                    return "Mertz (self)";

                case value_Forman_Self:
                    return "Forman (self)";

                case value_Mertz_File:
                    return "Mertz (file)";

                case value_Forman_File:
                    return "Forman (file)";

                case value_Mertz_self_no_fit:
                    return "Mertz (self) no fitting";

                case value_Unknown:
                    return "Unknown";
                default:
                    // Undefined numbers display the same as value_Unknown, so ToString cannot
                    // distinguish them.
                    return "Unknown";
            }
        }

        /// <summary>
        /// Converts the PhaseCorrectionType into a short human readable string.
        /// </summary>
        /// <returns>A short human readable string that identifies the type of phase correction.</returns>
        /// <remarks>Different phase correction types correspond to the same ShortName. Use ToString() for a unique identification.</remarks>
        public string ShortName()
        {
            // Several types share a short name, e.g. 1, 3 and 5 all give "Mertz"; use ToString
            // when the type must be recovered.
            switch (m_type)
            {
                case value_None:
                    return "None";

                case value_Mertz_Self:
                    return "Mertz";

                case value_Forman_Self:
                    return "Forman";

                case value_Mertz_File:
                    return "Mertz";

                case value_Forman_File:
                    return "Forman";

                case value_Mertz_self_no_fit:
                    return "Mertz";

                case value_Unknown:
                    return "Unknown";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Lists all known and supported phase correction types.
        /// </summary>
        /// <returns>Returns an array of all known and supported phase correction types.</returns>
        public static PhaseCorrectionType[] ListAll()
        {
            // The order here is the order callers enumerate and the order parsing tests;
            // MertzSelfNoFitting sits last although its number is 5.
            return new[]
            {
                None,
                MertzSelf,
                FormanSelf,
                MertzFile,
                FormanFile,
                MertzSelfNoFitting
            };
        }

        // None - no phase correction at all
        public static PhaseCorrectionType None { get { return new PhaseCorrectionType(value_None); } }
        // calculates phase and corrects data (self)
        public static PhaseCorrectionType MertzSelf { get { return new PhaseCorrectionType(value_Mertz_Self); } }
        // calculates phase and corrects data (self), but no fit through peak
        public static PhaseCorrectionType MertzSelfNoFitting { get { return new PhaseCorrectionType(value_Mertz_self_no_fit); } }
        // Power and spectrum phase and corrects data
        public static PhaseCorrectionType FormanSelf { get { return new PhaseCorrectionType(value_Forman_Self); } }
        // uses phase and corrects data, phase is interoplated on demand
        public static PhaseCorrectionType MertzFile { get { return new PhaseCorrectionType(value_Mertz_File); } }
        // uses phase, power and spectrum, phase is interpolated on demand
        public static PhaseCorrectionType FormanFile { get { return new PhaseCorrectionType(value_Forman_File); } }
    }
}
