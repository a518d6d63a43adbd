using System;
using System.Globalization;
using System.Linq;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// Wraps a CAS Registry Number, with built-in format checking and equality testing.
    /// </summary>
    public struct CASRegistryNumber : IEquatable<CASRegistryNumber>
    {
        private string firstPart;
        private string secondPart;
        private string controlDigit;

        /// <summary>
        /// Construct a CAS Registry Number.
        /// </summary>
        /// <param name="number">A CAS Registry Number, in the usual format. For the first part, a least two digits are required</param>
        public CASRegistryNumber(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                this.firstPart = string.Empty;
                this.secondPart = string.Empty;
                this.controlDigit = string.Empty;
                return;
            }

            // Exactly two hyphens are required; any other count throws FormatException.
            var parts = number.Split('-');
            if (parts == null || parts.Length != 3)
            {
                throw new FormatException("Failed to parse CAS Registry Number: " + number);
            }
            this.firstPart = parts[0];
            this.secondPart = parts[1];
            this.controlDigit = parts[2];
            // A value that parses but fails the check digit throws rather than returning an
            // invalid number.
            if (!IsValid())
            {
                throw new FormatException("Invalid CAS Registry Number: " + this.ToString());
            }
        }

        /// <summary>
        /// Get a CAS Registry Number for water.
        /// </summary>
        public static CASRegistryNumber Water()
        {
            return new CASRegistryNumber("7732-18-5");
        }

        /// <summary>
        /// Get a CAS Registry Number for carbon monoxide.
        /// </summary>
        public static CASRegistryNumber CarbonMonoxide()
        {
            return new CASRegistryNumber("630-08-0");
        }

        /// <summary>
        /// Format CAS Registry Number as a conventional string.
        /// </summary>
        public override string ToString()
        {
            return String.Format(
                CultureInfo.InvariantCulture,
                "{0:D}-{1:D}-{2:D}",
                firstPart,
                secondPart,
                controlDigit);
        }

        /// <summary>
        /// True if a default-constructed value.
        /// Note: As a wraper for a string, it can be hard to tell if an empty CAS number
        /// is valid or not.
        /// </summary>
        /// <returns>True if a default constructed value.</returns>
        public bool IsEmpty()
        {
            // Only a value with every part empty counts as empty, and IsValid accepts empty values.
            return string.IsNullOrEmpty(this.firstPart) && string.IsNullOrEmpty(this.secondPart) && string.IsNullOrEmpty(this.controlDigit);
        }

        /// <summary>
        /// True if this represents a valid string.
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            if (this.IsEmpty())
            {
                return true;
            }
            // The first part needs at least two characters, the second exactly two and the check
            // digit one.
            if (this.firstPart.Length < 2 || this.secondPart.Length != 2 || this.controlDigit.Length != 1)
            {
                return false;
            }
            uint checkDigit;
            if (!uint.TryParse(this.controlDigit, out checkDigit))
            {
                return false;
            }

            // validate control digit
            var digits = (this.firstPart + this.secondPart).ToCharArray();
            // Weights increase from the rightmost digit. Example: 7732-18-5 gives
            // 8·1+1·2+2·3+3·4+7·5+7·6 = 105, and 105 mod 10 = 5.
            int index = digits.Length - 1;
            uint weight = 1;
            uint accumulated = 0;
            while (index >= 0)
            {
                var digit = digits[index];
                if (!char.IsDigit(digit))
                {
                    return false;
                }
                // char.IsDigit accepts non-ASCII decimal digits too; GetNumericValue maps them to
                // 0–9 so they pass.
                var digitInteger = (uint)char.GetNumericValue(digit);
                if (digitInteger > 9)
                {
                    return false;
                }
                accumulated += digitInteger * weight;
                weight += 1;
                index -= 1;
            }
            return (accumulated % 10) == checkDigit; 
        }

        /// <summary>
        /// Format CAS Registry Number as a conventional string.
        /// </summary>
        public static explicit operator string(CASRegistryNumber number)
        {
            return number.ToString();
        }

        /// <summary>
        /// Create a CAS Registry Number from conventionally-formatted string.
        /// </summary>
        public static explicit operator CASRegistryNumber(string number)
        {
            return new CASRegistryNumber(number);
        }

        public override int GetHashCode()
        {
            // Equality and hashing use the formatted text, so equal strings mean equal numbers and
            // the hash stays consistent with Equals.
            return this.ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is CASRegistryNumber ? this.ToString().Equals(obj.ToString()) : false;
        }

        public bool Equals(CASRegistryNumber other)
        {
            return this.ToString().Equals(other.ToString());
        }

        public static bool operator ==(CASRegistryNumber number1, CASRegistryNumber number2)
        {
            var string1 = number1.ToString();
            var string2 = number2.ToString();
            return string1.Equals(string2);
        }

        public static bool operator !=(CASRegistryNumber number1, CASRegistryNumber number2)
        {
            return !(number1 == number2);
        }
    }
}
