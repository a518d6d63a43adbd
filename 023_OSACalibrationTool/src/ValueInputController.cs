using System;
using System.Globalization;

namespace OSACalibrationTool
{
    public class ValueInputController
    {
        /// <summary>
        /// Takes in a string such as "-12.345" and parses that to a double value.
        /// </summary>
        /// <param name="powerValueStr">The string to be parsed.</param>
        /// <returns>The number double.</returns>
        /// <exception cref="FormatException">
        /// When the input string cannot be parsed. 
        /// Invariant Culture is attempted first, in case the user enters
        ///  a decimal point where it generally is used as a group separator in the culture.
        /// </exception>
        public static double ParseStringAsDouble(string powerValueStr)
        {
            double powerValue = 0;
            NumberStyles style = NumberStyles.Float;
            if (Double.TryParse(powerValueStr, style, CultureInfo.InvariantCulture, out powerValue))
            {
                return powerValue;
            }
            if (Double.TryParse(powerValueStr, style, CultureInfo.CurrentCulture, out powerValue))
            {
                return powerValue;
            }
            throw new FormatException("Input must be a valid numeric value.");
        }

        public static void VerifyDecimalsOnWavelengthValue(string wavelengthString)
        {
            if (string.IsNullOrWhiteSpace(wavelengthString))
            {
                throw new ArgumentException("Empty Wavelength.");
            }

            // The last comma or point is taken as the decimal sign. At least four characters must
            // follow it; "1550.1234" passes and "1550.123" throws.
            int indexOfDecimalSign = wavelengthString.LastIndexOfAny(new char[] { ',', '.' });

            if (indexOfDecimalSign < 0 || indexOfDecimalSign > wavelengthString.Length - 5)
            {
                throw new ArgumentException("Given Wavelength has not enough accuracy, at least four decimals is needed.");
            }
        }
    }
}
