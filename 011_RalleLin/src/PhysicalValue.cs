using System;
using System.Globalization;
using System.Xml.Linq;
using RalleLin.Formatting;
using RalleLin.Units;
using RalleLin.XML;

namespace RalleLin
{
    /// <summary>
    /// Defines a value that can have a physical unit attached to it.
    /// </summary>
    /// <remarks>
    /// To simply simplify the code and yet provide the infrastructure for proper unit handling,
    ///  we neither enforce that all values of the application have a unit, neither do we enforce checking the units at compiling time.
    /// <para>Rationale: A full fledged unit handling system needs to double the code size and increase the risk of breaking the main program
    ///  by ~20%. Doing it at compiling time is even a lot of work, opens the door for many needles to fail and might even lead into obfuscated
    ///  or unreadable code. We can achieve the most flexibility by enforcing later.</para>
    /// </remarks>
    public struct PhysicalValue
    {
        /// <summary>
        /// The default struct holds value 0, error 0 and a null unit, since the constructors that
        /// replace null with NoUnit are skipped.
        /// </summary>
        private double _value;
        private double _error;
        private Unit _unit;

        /// <summary>
        /// Gets or sets the number part of this PhysicalValue.
        /// </summary>
        /// <value>The number of the value.</value>
        public double value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Gets or sets the absolute error part of this PhysicalValue.
        /// </summary>
        /// <value>The absolute error of the value. The error is normalized to be a positive number.</value>
        public double error
        {
            get { return _error; }
            // The error is stored as a magnitude; setting -0.2 stores 0.2.
            set { _error = Math.Abs(value); }
        }

        /// <summary>
        /// Gets or sets the unit of this value.
        /// </summary>
        /// <value>The unit of the value.</value>
        public Unit unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        /// <summary>
        /// Creates a new PhysicalValue from a number and a Unit.
        /// </summary>
        /// <param name="setValue">The number for the value of the physical value.</param>
        /// <param name="setUnit">The unit of the value.</param>
        public PhysicalValue(double setValue, Unit setUnit)
        {
            _value = setValue;
            _error = 0.0;

            // A null unit is replaced so later code can call members of unit without a null check.
            if (null == setUnit)
            {
                _unit = Unit.noUnit;
            }
            else
            {
                _unit = setUnit;
            }
        }

        /// <summary>
        /// Creates a new PhysicalValue from a number, an absolute error and a unit.
        /// </summary>
        /// <param name="setValue">The numerical part of the value.</param>
        /// <param name="setError">The absolute error of the numerical value of the physical value. It will always be treated as a positive number.</param>
        /// <param name="setUnit">The Unit for the physical value.</param>
        public PhysicalValue(double setValue, double setError, Unit setUnit)
        {
            _value = setValue;
            // Negative errors are stored as magnitudes, e.g. -0.5 becomes 0.5.
            _error = Math.Abs(setError);

            if (null == setUnit)
            {
                _unit = Unit.noUnit;
            }
            else
            {
                _unit = setUnit;
            }
        }

        /// <summary>
        /// Checks for equality with an object.
        /// </summary>
        /// <param name="obj">The other object that we might be equal to.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equal, if we consider the correct excitation wavelength. Otherwise the values can be any.</param>
        /// <returns>True, if the two values can be proven to be equal.</returns>
        public bool Equals(object obj, double excitationWavelength)
        {
            if (!(obj is PhysicalValue))
            {
                return false;
            }
            else
            {
                return this.Equals((PhysicalValue)obj, excitationWavelength);
            }
        }

        /// <summary>
        /// Loads a PhysicalValue from an XML document.
        /// </summary>
        /// <param name="document">The XML document that contains the Physical Value serialization. This should be an <see cref="XElement"/>.</param>
        public PhysicalValue(XElement document)
        {
            if (null == document)
            {
                throw new ArgumentNullException("document", "Null Serialization passed to the serialization constructor of PhysicalValue.");
            }

            // Missing attributes fall back to 0 and NoUnit, so an element with no attributes loads
            // as a unitless zero.
            _value = XMLUtil.ParseDoubleAttribute(document, "Value", 0.0);
            // The error is read as stored without Math.Abs, so a negative value in the XML stays
            // negative.
            _error = XMLUtil.ParseDoubleAttribute(document, "Error", 0.0);
            // The unit is restored from its integer code, matching what Serialize writes with
            // ToInt.
            _unit = (Unit)XMLUtil.ParseInt32Attribute(document, "Unit", Unit.noUnit);
        }

        /// <summary>
        /// Parses a text string and creates a PhysicalValue instance from it, if it is well-formatted.
        /// </summary>
        /// <param name="formattedPhysicalValue">The string to be parsed. This is assumed to the name of the value, a space and the unit. E.g. "1.2 nm".</param>
        /// <returns>Returns the parsed PhysicalValue. If the unit cannot be recognized, no unit is attached.</returns>
        public static PhysicalValue Parse(string formattedPhysicalValue)
        {
            // Both overloads parse the number with the invariant culture, so "1,2 nm" fails
            // regardless of the passed culture.
            return Parse(formattedPhysicalValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a text string and creates a PhysicalValue instance from it, if it is well-formatted.
        /// </summary>
        /// <param name="formattedPhysicalValue">The string to be parsed. This is assumed to the name of the value, a space and the unit. E.g. "1.2 nm".</param>
        /// <param name="culture">Reserved; the number is always parsed with the invariant culture.</param>
        /// <returns>Returns the parsed PhysicalValue. If the unit cannot be recognized, no unit is attached.</returns>
        /// <exception cref="System.ArgumentNullException">Cannot parse a value from a null string.</exception>
        /// <exception cref="System.ArgumentException">Cannot parse a value from an empty string.</exception>
        public static PhysicalValue Parse(string formattedPhysicalValue, CultureInfo culture)
        {
            if (null == formattedPhysicalValue)
            {
                throw new ArgumentNullException("formattedPhysicalValue", "Cannot parse a value from a null string.");
            }

            // Reached only for non-null input, so it rejects empty or whitespace-only text.
            if (string.IsNullOrWhiteSpace(formattedPhysicalValue))
            {
                throw new ArgumentException("Cannot parse a value from an empty string.", "formattedPhysicalValue");
            }

            // Splitting on single spaces means two spaces give an empty unit token; only the first
            // two tokens are used, the rest are ignored.
            string[] splitted = formattedPhysicalValue.Trim().Split(new[] { ' ' });
            if (1 == splitted.Length)
            {
                // A bare number takes this path, where "+inf" is not recognised because ParseValue
                // is not used.
                return new PhysicalValue(double.Parse(splitted[0], CultureInfo.InvariantCulture), Unit.noUnit);
            }
            // A malformed number throws FormatException here, before any unit handling.
            double valueD = ParseValue(splitted[0]);

            try
            {
                // Unit.Create throwing ArgumentException drives the power fallback below; other
                // exception types propagate.
                Unit unit = Unit.Create(splitted[1]);
                return new PhysicalValue(valueD, unit);
            }
            catch (ArgumentException)
            {
                // Units of power such as "W" or "μW" are not recognized by Unit.Create.
                // They are both converted into the PowerPerWavelength unit.
                SIPrefix prefix = new SIPrefix();
                // An empty unit token from a double space makes the index throw
                // IndexOutOfRangeException here.
                if (prefix.IsPrefix(splitted[1][0]))
                {
                    // A single prefix character with nothing after it, such as "m", throws
                    // IndexOutOfRangeException on this index.
                    if (splitted[1][1] == 'W')
                    {
                        // Identify SI prefix.
                        int prefixOrder = prefix.GetPrefixOrder(splitted[1][0]);
                        // Normalize value by three orders, keeping prefixOrder intact.
                        valueD *= Math.Pow(10.0, prefixOrder + 3);

                        // mW refers to PowerPerWavelength, see Unit.cs
                        return new PhysicalValue(valueD, (Unit) Unit.mW);
                    }
                }
                else if (splitted[1][0] == 'W')
                {
                    // No SI prefix, normalize anyway.
                    valueD *= Math.Pow(10.0, 3.0);
                    // mW refers to PowerPerWavelength, see Unit.cs
                    return new PhysicalValue(valueD, (Unit) Unit.mW);
                }

                // Any unrecognised unit keeps the number but drops the unit rather than failing.
                return new PhysicalValue(valueD, Unit.noUnit);
            }
        }

        /// <summary>
        /// Accepts "+inf" and "-inf" in any case in addition to what double.Parse reads
        /// invariantly.
        /// </summary>
        private static double ParseValue(string valueString)
        {
            if (valueString.ToLower().Equals("+inf"))
            {
                return double.PositiveInfinity;
            }
            if (valueString.ToLower().Equals("-inf"))
            {
                return double.NegativeInfinity;
            }
            return double.Parse(valueString, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compares this physical value with another value.
        /// </summary>
        /// <param name="other">The value that will be compared to this one.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>0 if both values are equal. -1 if this value is smaller than <c>other</c>. +1 if this value is greater than <c>other</c>.</returns>
        public int CompareTo(PhysicalValue other, double excitationWavelength)
        {
            // Same units compare numerically with no conversion, so the excitation wavelength
            // matters only for differing units.
            if (unit == other.unit)
            {
                return value.CompareTo(other.value);
            }
            else
            {
                // The other value is converted into this value's unit before comparing numbers.
                PhysicalValue test = unit.ConvertValueTo(other, excitationWavelength);
                return value.CompareTo(test.value);
            }
        }

        /// <summary>
        /// Calculates a hash code for reasonable use in <see cref="T:System.Collections.Generic.Dictionary"/>s.
        /// </summary>
        /// <returns>A reasonable, but not unique hash code including value and unit type but ignoring the error.</returns>
        public override int GetHashCode()
        {
            // We add 23 to a value in case it is 0.0.
            return (int)(value + 23.0) * (19 + unit.ToInt());
        }

        /// <summary>
        /// Checks whether this physical value is equal to another one.
        /// </summary>
        /// <param name="other">The value to compare to.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>True iff the value and the unit are identical.</returns>
        public bool Equals(PhysicalValue other, double excitationWavelength)
        {
            return Equals(this, other, excitationWavelength);
        }

        /// <summary>
        /// Converts a PhysicalValue into a double discarding unit and error.
        /// </summary>
        /// <param name="number">The PhysicalValue to convert.</param>
        /// <returns>The value as a double, discarding unit and error.</returns>
        public static explicit operator double(PhysicalValue number)
        {
            return number.value;
        }

        /// <summary>
        /// Converts a double into a PhysicalValue without units.
        /// </summary>
        /// <param name="number">The double number to convert.</param>
        /// <returns>The PhysicalValue with the value and an error of 0.0 and no unit attached.</returns>
        public static explicit operator PhysicalValue(double number)
        {
            return new PhysicalValue(number, Unit.noUnit);
        }

        /// <summary>
        /// Compares two PhysicalValues for equality.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>True only if the two PhysicalValues have convertible units and the same value, up to the rounding of the conversion.</returns>
        public static bool Equals(PhysicalValue value1, PhysicalValue value2, double excitationWavelength)
        {
            // Two unitless values are equal only when their difference is below double.Epsilon,
            // which amounts to exact equality for most magnitudes.
            if ((value1.HasNoUnit() && value2.HasNoUnit()))
            {
                return Math.Abs(value1.value - value2.value) < double.Epsilon;
            }
            else if ((value1.HasNoUnit() && !value2.HasNoUnit()) || (value2.HasNoUnit() && !value1.HasNoUnit()))
            {
                return false;
            }
            else
            {
                // Both values have a unit, now test convertability.
                if (!value1.unit.CanConvertTo(value2.unit))
                {
                    return false;
                }

                // If the values are convertable, simply convert the second value into the unit of the first.
                double valueConverted = value1.unit.ConvertValueTo(value2.value, value2.unit, excitationWavelength);
                // The conversion rounds, so the converted value counts as equal within a relative
                // tolerance of 1e-7.
                return Math.Abs(value1.value - valueConverted) <= Math.Abs(value1.value * 1e-7);
            }
        }

        /// <summary>
        /// Negates the sign of the PhysicalValue. The error and unit remain unchanged.
        /// </summary>
        /// <param name="obj">The physical value to negate.</param>
        /// <returns>A new PhysicalValue with a negated sign of the value, but unchanged error and unit.</returns>
        public static PhysicalValue operator -(PhysicalValue obj)
        {
            // The unit is copied so the result does not share the unit object with the operand.
            return new PhysicalValue(-obj.value, obj.error, obj.unit.Copy());
        }

        /// <summary>
        /// Compute the unary negation of this PhysicalValue.
        /// </summary>
        /// <returns>A new PhysicalValue with a negated sign of the value, but unchanged error and unit.</returns>
        public PhysicalValue Negate()
        {
            return new PhysicalValue(-value, error, unit.Copy());
        }

        /// <summary>
        /// Calculates new error bars after addition in Gaussian error propagation.
        /// </summary>
        private static double PropagateErrorsAddition(PhysicalValue value1, PhysicalValue value2)
        {
            // Independent errors add in quadrature, e.g. errors 0.3 and 0.4 give 0.5.
            return Math.Sqrt(value1.error * value1.error + value2.error * value2.error);
        }

        /// <summary>
        /// Adds two PhysicalValues.
        /// </summary>
        /// <param name="value1">The augend.</param>
        /// <param name="value2">The addend.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>If no unit is attached, the returned PhysicalValue will have no unit as well. If only one unit is attached to the addend or augend, the result will have either one unit. If both units are attached, the units will be converted to one unit.</returns>
        public static PhysicalValue Add(PhysicalValue value1, PhysicalValue value2, double excitationWavelength)
        {
            // The four branches differ only in which unit the result takes; values are summed as
            // numbers whenever one side is unitless.
            if (value1.HasNoUnit() && value2.HasNoUnit())
            {
                return new PhysicalValue(value1.value + value2.value, PropagateErrorsAddition(value1, value2), Unit.noUnit);
            }
            else if (value1.HasNoUnit() && !value2.HasNoUnit())
            {
                return new PhysicalValue(value1.value + value2.value, PropagateErrorsAddition(value1, value2), value2.unit.Copy());
            }
            else if (!value1.HasNoUnit() && value2.HasNoUnit())
            {
                return new PhysicalValue(value1.value + value2.value, PropagateErrorsAddition(value1, value2), value1.unit.Copy());
            }
            else
            {
                // Both units present: the addend is converted into the augend's unit, and its
                // error is taken from the converted value.
                PhysicalValue value2Conv = value1.unit.ConvertValueTo(value2, excitationWavelength);
                return new PhysicalValue(value1.value + value2Conv.value, PropagateErrorsAddition(value1, value2Conv), value1.unit.Copy());
            }
        }

        /// <summary>
        /// Adds a PhysicalValue to a double. The augend of the addition has to use the PhysicalValue syntax so that a proper error term can be calculated.
        /// </summary>
        /// <param name="value1">A PhysicalValue to which the double is added.</param>
        /// <param name="value2">A double which is added to the PhysicalValue.</param>
        /// <returns>Returns the augend with <c>value2</c> added to the <c>value1's</c> value.</returns>
        public static PhysicalValue operator +(PhysicalValue value1, double value2)
        {
            // A plain double carries no error, so the result keeps the error of the PhysicalValue
            // unchanged.
            return new PhysicalValue(value1.value + value2, value1.error, value1.unit);
        }

        /// <summary>
        /// Adds a double to a PhysicalValue.
        /// </summary>
        /// <param name="value1">A double which is the augend for the addition.</param>
        /// <param name="value2">A PhysicalValue that is added to the augend. An error term is calculated and stored in the PhysicalValue.</param>
        /// <returns>Returns the sum of the double and the PhysicalValue.</returns>
        public static PhysicalValue operator +(double value1, PhysicalValue value2)
        {
            return new PhysicalValue(value2.value + value1, value2.error, value2.unit);
        }

        /// <summary>
        /// Adds a PhysicalValue to this one.
        /// </summary>
        /// <param name="other">The physical value to add.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>Returns the sum of this value with <c>value2</c>.</returns>
        public PhysicalValue Add(PhysicalValue other, double excitationWavelength)
        {
            return Add(this, other, excitationWavelength);
        }

        /// <summary>
        /// Adds a double to this PhysicalValue.
        /// </summary>
        /// <param name="other">The double which is added to this PhysicalValue.</param>
        /// <returns>Returns the sum of this PhysicalValue with <c>value2</c>.</returns>
        public PhysicalValue Add(double other)
        {
            return this + other;
        }

        /// <summary>
        /// Subtracts two PhysicalValues.
        /// </summary>
        /// <param name="value1">PhysicalValue minuend.</param>
        /// <param name="value2">PhysicalValue to be subtracted.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>If no unit is attached, the subtracted PhysicalValue will have no unit as well. If only one unit is attached to the minuend or subtrahend, the result will have either one unit. If both units are attached, the units will be converted to one unit.</returns>
        public static PhysicalValue Subtract(PhysicalValue value1, PhysicalValue value2, double excitationWavelength)
        {
            // Subtraction reuses Add with the negated value; the negation keeps the error, so
            // errors still add in quadrature.
            return Add(value1, -value2, excitationWavelength);
        }

        /// <summary>
        /// Subtracts a double from a PhysicalValue, treating the PhysicalValue as the minuend.
        /// </summary>
        /// <param name="value1">The PhysicalValue minuend for the operation.</param>
        /// <param name="value2">The double subtrahend that will be subtracted from the PhysicalValue.</param>
        /// <returns>Returns the difference of both numbers. The error and unit are taken from the PhysicalValue.</returns>
        public static PhysicalValue operator -(PhysicalValue value1, double value2)
        {
            return new PhysicalValue(value1.value - value2, value1.error, value1.unit);
        }

        /// <summary>
        /// Subtracts a PhysicalValue from a double, treating the double as the minuend.
        /// </summary>
        /// <param name="value1">The double minuend for the operation.</param>
        /// <param name="value2">The PhysicalValue subtrahend that will be subtracted from the double.</param>
        /// <returns>Returns the difference of both numbers. The error and unit are taken from the PhysicalValue.</returns>
        public static PhysicalValue operator -(double value1, PhysicalValue value2)
        {
            // The result is value1 minus the value, while the error and unit come from value2.
            return new PhysicalValue(value1 - value2.value, value2.error, value2.unit);
        }

        /// <summary>
        /// Subtracts another PhysicalValue from this PhysicalValue.
        /// </summary>
        /// <param name="other">The PhysicalValue that will be subtracted.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>The difference with a proper value in the same unit as this PhysicalValue. </returns>
        public PhysicalValue Subtract(PhysicalValue other, double excitationWavelength)
        {
            return Subtract(this, other, excitationWavelength);
        }

        /// <summary>
        /// Subtracts a double from this PhysicalValue.
        /// </summary>
        /// <param name="other">The Double number that will be subtracted from this PhysicalValue.</param>
        /// <returns>The difference with a proper value in the same unit as this PhysicalValue.</returns>
        public PhysicalValue Subtract(double other)
        {
            return this - other;
        }

        /// <summary>
        /// Divides two PhysicalValues.
        /// </summary>
        /// <param name="value1">PhysicalValue dividend.</param>
        /// <param name="value2">PhysicalValue divisor.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>If no unit is attached, the returned PhysicalValue will have no unit as well. If only one unit is attached to the dividend or divisor, the result will have either one unit. If both units are attached, the result has no unit.</returns>
        public static PhysicalValue Divide(PhysicalValue value1, PhysicalValue value2, double excitationWavelength)
        {
            if ((value1.HasNoUnit() && value2.HasNoUnit()))
            {
                return new PhysicalValue(value1.value / value2.value, PropagateErrorsMultiplication(value1, 1.0 / value2), Unit.noUnit);
            }
            else if (value1.HasNoUnit() && (!value2.HasNoUnit()))
            {
                return new PhysicalValue(value1.value / value2.value, PropagateErrorsMultiplication(value1, 1.0 / value2), value2.unit.Copy());
            }
            else if ((!value1.HasNoUnit()) && value2.HasNoUnit())
            {
                return new PhysicalValue(value1.value / value2.value, PropagateErrorsMultiplication(value1, 1.0 / value2), value1.unit.Copy());
            }
            else
            {
                // The divisor is converted into the dividend's unit so the quotient is a pure
                // number and the result has no unit.
                PhysicalValue value2Conv = value1.unit.ConvertValueTo(value2, excitationWavelength);
                return new PhysicalValue(value1.value / value2Conv.value, PropagateErrorsMultiplication(value1, 1.0 / value2Conv), Unit.noUnit);
            }
        }

        /// <summary>
        /// Divides a PhysicalValue by a double. This method should be used to determine the result of the division. The unit and the error are taken
        ///  from the PhysicalValue.
        /// </summary>
        /// <param name="value1">The PhysicalValue dividend.</param>
        /// <param name="value2">The double divisor.</param>
        /// <returns>Returns the quotient of the PhysicalValue and the double, with the unit of <c>value1</c>.</returns>
        public static PhysicalValue operator /(PhysicalValue value1, double value2)
        {
            // The error is divided by the divisor like the value, e.g. 10 ± 1 divided by 2 gives 5
            // with error 0.5.
            return new PhysicalValue(value1.value / value2, value1.error / value2, value1.unit);
        }

        /// <summary>
        /// Divides a double by a PhysicalValue. This operator should be used to determine the result of the division. The unit and the error are taken
        ///  from the PhysicalValue.
        /// </summary>
        /// <param name="value1">The double dividend.</param>
        /// <param name="value2">The PhysicalValue divisor.</param>
        /// <returns>Returns the quotient of the double and the PhysicalValue, with the unit of <c>value2</c>.</returns>
        public static PhysicalValue operator /(double value1, PhysicalValue value2)
        {
            // The error is the dividend times the divisor's error over the divisor squared, e.g.
            // 10 / (2 ± 0.1) gives 5 with error 0.25.
            return new PhysicalValue(value1 / value2.value, value1 * value2.error / (value2.value * value2.value), value2.unit);
        }

        /// <summary>
        /// Divides this PhysicalValue by another.
        /// </summary>
        /// <param name="other">The divisor.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>Returns the quotient.</returns>
        public PhysicalValue Divide(PhysicalValue other, double excitationWavelength)
        {
            return Divide(this, other, excitationWavelength);
        }

        /// <summary>
        /// Divides this PhysicalValue by a double.
        /// </summary>
        /// <param name="other">The divisor.</param>
        /// <returns>Returns the quotient.</returns>
        public PhysicalValue Divide(double other)
        {
            return this / other;
        }

        /// <summary>
        /// Calculates new error bars after multiplication in Gaussian error propagation.
        /// </summary>
        /// <remarks>
        /// Also used for division, with the reciprocal of the divisor as second factor.
        /// </remarks>
        private static double PropagateErrorsMultiplication(PhysicalValue value1, PhysicalValue value2)
        {
            // With one exact operand the other's absolute error is scaled by the exact value, e.g.
            // 2 × (3 ± 0.1) gives error 0.2.
            if (Math.Abs(value1.error) < double.Epsilon)
            {
                // The result can be negative when the value is negative; the constructor stores
                // its magnitude.
                return value2.error * value1.value;
            }
            else if (Math.Abs(value2.error) < double.Epsilon)
            {
                return value1.error * value2.value;
            }
            else
            {
                // With both errors present they add in quadrature, each scaled by the other value;
                // e.g. 2 ± 0.2 and 4 ± 0.4 give about 1.131.
                return Math.Sqrt(Math.Pow(value1.error * value2.value, 2.0) + Math.Pow(value2.error * value1.value, 2.0));
            }
        }

        /// <summary>
        /// Multiples two physical values. Utilises unit conversion, if necessary.
        /// </summary>
        /// <param name="value1">The first factor.</param>
        /// <param name="value2">The second factor.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>If no unit is attached, the returned PhysicalValue will have no unit as well. If only one unit is attached to either factor, the result will have either one unit. If both units are attached, the result has no unit.</returns>
        public static PhysicalValue Multiply(PhysicalValue value1, PhysicalValue value2, double excitationWavelength)
        {
            if ((value1.HasNoUnit() && value2.HasNoUnit()))
            {
                return new PhysicalValue(value1.value * value2.value, PropagateErrorsMultiplication(value1, value2), Unit.noUnit);
            }
            else if (value1.HasNoUnit() && (!value2.HasNoUnit()))
            {
                return new PhysicalValue(value1.value * value2.value, PropagateErrorsMultiplication(value1, value2), value2.unit.Copy());
            }
            else if ((!value1.HasNoUnit()) && value2.HasNoUnit())
            {
                return new PhysicalValue(value1.value * value2.value, PropagateErrorsMultiplication(value1, value2), value1.unit.Copy());
            }
            else
            {
                // The second factor is converted into the first's unit and the product is returned
                // without a unit.
                PhysicalValue value2Conv = value1.unit.ConvertValueTo(value2, excitationWavelength);
                return new PhysicalValue(value1.value * value2Conv.value, PropagateErrorsMultiplication(value1, value2Conv), Unit.noUnit);
            }
        }

        /// <summary>
        /// Multiplies a PhysicalValue with a double. The multiplier has to use the PhysicalValue syntax so that a proper error term can be calculated.
        /// </summary>
        /// <param name="value1">A PhysicalValue.</param>
        /// <param name="value2">A double.</param>
        /// <returns>Returns the multiplication of the PhysicalValue with a double.</returns>
        public static PhysicalValue operator *(PhysicalValue value1, double value2)
        {
            // Scaling by a double scales the error by the same factor; a negative factor gives a
            // negative error that the constructor turns positive.
            return new PhysicalValue(value1.value * value2, value1.error * value2, value1.unit);
        }

        /// <summary>
        /// Multiplies a double with a PhysicalValue.
        /// </summary>
        /// <param name="value1">A double.</param>
        /// <param name="value2">A PhysicalValue, for which an error term will be calculated.</param>
        /// <returns>Returns the multiplication of the double with the PhysicalValue.</returns>
        public static PhysicalValue operator *(double value1, PhysicalValue value2)
        {
            return new PhysicalValue(value1 * value2.value, value1 * value2.error, value2.unit);
        }

        /// <summary>
        /// Multiplies this PhysicalValue with another.
        /// </summary>
        /// <param name="other">The factor.</param>
        /// <param name="excitationWavelength">Wavelength and wavenumber are only equivalent and convertible into one another, if they use the correct excitation wavelength. Otherwise the values cannot be converted into each other at all.</param>
        /// <returns>Returns the product.</returns>
        public PhysicalValue Multiply(PhysicalValue other, double excitationWavelength)
        {
            return Multiply(this, other, excitationWavelength);
        }

        /// <summary>
        /// Multiplies this PhysicalValue with a double.
        /// </summary>
        /// <param name="other">The factor.</param>
        /// <returns>Returns the product.</returns>
        public PhysicalValue Multiply(double other)
        {
            return this * other;
        }

        /// <summary>
        /// True when the unit is NoUnit according to Unit.IsNoUnit; every unit-combining branch
        /// above decides by this test.
        /// </summary>
        public bool HasNoUnit()
        {
            return Unit.IsNoUnit(unit);
        }

        /// <summary>
        /// Serializes the object in a <see cref="XElement"/> object.
        /// </summary>
        /// <param name="name">The name of the XElement to be generated.</param>
        /// <returns>An <see cref="XElement"/> that represents the physical value in an XML compliant serialization.</returns>
        public XElement Serialize(string name)
        {
            // "R" formatting and the invariant culture let the values be read back exactly by the
            // XML constructor.
            return new XElement(name,
                new XAttribute("Value", _value.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("Error", _error.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("Unit", _unit.ToInt().ToString("D", CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Generates a formatted string of the physical value.
        /// </summary>
        /// <returns>The formatted string of this value and it's unit.</returns>
        /// <example>"1.2 px"</example>
        public override string ToString()
        {
            return NumberFormat.FormatValue(this);
        }
    }
}
