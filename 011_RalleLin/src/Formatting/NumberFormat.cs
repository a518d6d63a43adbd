using System;
using System.Globalization;           // For NumberFormatInfo.InvariantInfo

namespace RalleLin.Formatting
{
    /// <summary>
    /// Implementation of number and unit formatting.
    /// </summary>
    public static class NumberFormat
    {
        #region Publicly exposed functions of NumberFormat


        /// <summary>
        /// Converts a unit into a string. 
        /// Square brackets are added around to conform to the documentation.
        /// </summary>
        /// <param name="unit">The unit to write into the output string</param>
        /// <returns>Returns the string containing the formatted unit.</returns>
        public static string FormatUnit(Unit unit)
        {
            // The brackets are part of the returned text, so callers that concatenate a value and
            // this result get "12.3 [mW]" style output without adding their own brackets.
            return "[" + unit.ToString() + "]";
        }

        /// <summary>
        /// Converts the input number into the corresponding standard unit, 
        /// and constructs the corresponding string. 
        /// </summary>
        /// <param name="unit">The unit of the value</param>
        /// <returns>Returns the string containing the units</returns>
        public static string FormatUnit(UInt32 unit)
        {
            // The unsigned code is cast to int before Unit.Create, so codes above Int32.MaxValue
            // wrap to negative numbers.
            return NumberFormat.FormatUnit(Unit.Create((int)unit));
        }
        /// <summary>
        /// Determine a reasonable order of magnitude (power of 1000) to print the given value with.
        /// The order of magnitude assumes SI units as basis (e.g. meters and seconds).
        /// </summary>
        /// <param name="value">The value we are determining the order of magnitude for.</param>
        /// <param name="inputOrderOfMagnitude">The order of magnitude of the input, e.g. 3 for kilonewton</param>
        /// <returns>A power of 1000 which is suitable to print the wanted value with</returns>
        public static int GetSuitablePrefixOrder(double value, double inputOrderOfMagnitude)
        {
            if (IsZero(value) || IsSpecialValue(value))
            {   // Zero or special value does not have a suitable prefix...
                // Zero, NaN and the infinities keep the caller's own order, so the unit is printed
                // unchanged and no logarithm of zero or of a special value is taken.
                return (int)inputOrderOfMagnitude;
            }
            else
            {
                // Determine initial guess of prefix
                int suggested_prefix_order = (int)(Math.Floor(Math.Log10(Math.Abs(value * 0.5)) + inputOrderOfMagnitude));
                // Steps down to the next multiple of three so the order always matches an SI
                // prefix. C# keeps the sign of the dividend in %, so for negative orders the loop
                // also moves downward, e.g. -4 becomes -6 (micro), not -3.
                while (suggested_prefix_order % 3 != 0)
                {
                    suggested_prefix_order--;
                }
                // Example: value 2500 with input order 0 gives floor(log10(1250)) = 3, so kilo and
                // 2.5 k; value 1500 gives floor(log10(750)) = 2, which steps down to 0, so it
                // prints as 1500 rather than 1.5 k. Halving the value keeps numbers just above a
                // prefix boundary in the smaller prefix.
                return suggested_prefix_order;
            }
        }
        /// <summary>
        /// Given the signed value, return a formatted string with at least the wanted significant number of digits. 
        /// This function is used to output data in simple data tables.
        /// </summary>
        /// <param name="value">The number to format.</param>
        /// <param name="significantFigures">The minimum amount of desired significant figures.</param>
        /// <returns>Returns a string containing the value.</returns>
        public static string FormatValueWithoutUnit(double value, int significantFigures)
        {
            // NaN and the infinities are handled first because the logarithms used below are not
            // defined for them.
            if (IsSpecialValue(value))
            {
                return FormatSpecialValue(value);
            }
            string fmt_str;
            if (IsZero(value))
            {
                // Zero cannot go through the logarithm-based decimal count, so it is printed with
                // as many decimals as significant figures were asked for, e.g. 3 gives "0.000".
                fmt_str = String.Format(NumberFormatInfo.InvariantInfo, "F{0:D0}", significantFigures);
            }
            else
            {
                // Magnitudes above 100000 or below 0.001 switch to exponent notation with four
                // decimals, e.g. 0.0005 gives "5.0000e-004", so the significant-figure request is
                // ignored in this range.
                if (Math.Abs(value) > 100000 || Math.Abs(value) < 0.001)
                {
                    fmt_str = "e4";
                }
                else
                {
                    // Inside the range the decimal count comes from the significant figures, e.g.
                    // 12.345 with 4 gives F3 and "12.345".
                    fmt_str = String.Format(CultureInfo.InvariantCulture, "F{0:D0}", GetNumberOfDecimalsToPrint(value, significantFigures));
                }
            }
            // The invariant culture always prints '.' as the decimal separator, whatever the
            // user's regional settings are.
            return value.ToString(fmt_str, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Given the signed value, return a formatted string with the wanted decimals. 
        /// </summary>
        /// <param name="value">The number to format.</param>
        /// <param name="decimals">The minimum amount of desired decimals.</param>
        /// <returns>Returns a string containing the value.</returns>
        public static string FormatValueWithoutUnitDecimals(double value, int decimals)
        {
            if (IsSpecialValue(value))
            {
                return FormatSpecialValue(value);
            }
            string fmt_str;
            if (IsZero(value))
            {
                fmt_str = String.Format(NumberFormatInfo.InvariantInfo, "F{0:D0}", decimals);
            }
            else
            {
                // The same exponent thresholds apply as in FormatValueWithoutUnit; the decimals
                // argument only affects values inside the range.
                if (Math.Abs(value) > 100000 || Math.Abs(value) < 0.001)
                {
                    fmt_str = "e4";
                }
                else
                {
                    fmt_str = String.Format(CultureInfo.InvariantCulture, "F{0:D0}", decimals);
                }
            }
            return value.ToString(fmt_str, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Given a value  with a corresponding estimated error, return a formatted string with the correct amount of digits. 
        /// </summary>
        /// <param name="value">The value to format into a string.</param>
        /// <param name="error">The error on the value we are formatting.</param>
        /// <returns>Returns a (UTF-8) string with the measurement result, taking into account the uncertainty of measurement.</returns>
        public static string FormatValueWithoutUnitWithError(double value, double error)
        {
            if (IsSpecialValue(value))
            {
                return FormatSpecialValue(value);
            }
            string fmt_str;
            if (IsZero(value))
            {
                // For a zero value the decimal count comes from GetSignificantDigitsOfValue, where
                // the logarithm of zero is negative infinity and Max clamps the result to 0.
                fmt_str = String.Format(NumberFormatInfo.InvariantInfo, "F{0:D0}",
                    GetSignificantDigitsOfValue(value, error));
            }
            else
            {
                // Values outside the range are printed in exponent notation and the error has no
                // effect on them.
                if (Math.Abs(value) > 100000 || Math.Abs(value) < 0.001)
                {
                    fmt_str = "e4";
                }
                else
                {
                    // Example: value 12.3 with error 0.05 gives 2 - (-2) = 4 significant digits,
                    // so F2 and "12.30".
                    fmt_str = String.Format(CultureInfo.InvariantCulture, "F{0:D0}",
                         GetNumberOfDecimalsToPrint(value,
                         GetSignificantDigitsOfValue(value, error)));
                }
            }
            return value.ToString(fmt_str, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Converts a boolean value to the corresponding string. 
        /// </summary>
        /// <param name="value">The boolean value to convert into a string.</param>
        /// <returns>A (UTF-8) string representation of the boolean value.</returns>
        public static string FormatValue(bool value)
        {
            return value ? "Yes" : "No";
        }

        /// <summary>
        /// Convert the physical value into a string, with common prefixes used where that makes sense.
        /// </summary>
        /// <param name="value">The physical value to convert to a string.</param>
        /// <returns>A, possibly UTF-8 string, containing the value and its corresponding unit.</returns>
        public static string FormatValue(PhysicalValue value)
        {
            return (NumberFormat.Format(value.value, value.unit)).ToString();
        }

        /// <summary>
        /// Convert the physical value into a string, with common prefixes used where that makes sense.
        /// </summary>
        /// <param name="value">The physical value to convert to a string.</param>
        /// <param name="significantFigures">The amount of desired significant digits of the value.</param>
        /// <returns>A, possibly UTF-8 string, containing the value and its corresponding unit.</returns>
        public static string FormatValue(PhysicalValue value, int significantFigures)
        {
            return (NumberFormat.Format(value.value, value.unit, significantFigures)).ToString();
        }


        /// <summary>
        /// Convert the physical value into a string, with common prefixes used where that makes sense.
        /// </summary>
        /// <param name="value">The physical value to convert to a string.</param>
        /// <param name="decimals">The amount of desired decimal digits of the value.</param>
        /// <returns>A, possibly UTF-8 string, containing the value and its corresponding unit.</returns>
        public static string FormatValueDecimals(PhysicalValue value, int decimals)
        {
            return (NumberFormat.FormatDecimals(value.value, value.unit, decimals)).ToString();
        }

        /// <summary>
        /// Convert the physical value into a string, with common prefixes used where that makes sense.
        /// The physical value is constructed from its two subparts: value and unit. 
        /// </summary>
        /// <param name="value">The value to format and convert into a string.</param>
        /// <param name="unit">The unit of the value to convert.</param>
        /// <returns>A, possibly UTF-8 string, containing the value and its corresponding unit.</returns>
        public static string FormatValue(double value, Unit unit)
        {
            return (NumberFormat.Format(value, unit)).ToString();
        }

        /// <summary>
        /// Convert the physical value into a string, with common prefixes used where that makes sense.
        /// The physical value is constructed from its two subparts: value and unit. 
        /// </summary>
        /// <param name="value">The value to format and convert into a string.</param>
        /// <param name="unit">The unit of the value to convert.</param>
        /// <param name="significantFigures">The amount of desired significant digits of the value.</param>
        /// <returns>A, possibly UTF-8 string, containing the value and its corresponding unit.</returns>
        public static string FormatValue(double value, Unit unit, int significantFigures)
        {
            return (NumberFormat.Format(value, unit, significantFigures)).ToString();
        }

        /// <summary>
        /// Convert the numeric input into the internal representation of 
        /// the corresponding ternary output 
        /// 0 --> "False", 1 --> "True", everything else is "Unknown". 
        /// </summary>
        /// <param name="value">The number value to convert into a ternary value, where only the values 0 ("False") and 1 ("True") are allowed.</param>
        /// <returns>Returns a string representation of the ternary value.</returns>
        public static string FormatValue(UInt16 value)
        {
            return NumberFormat.Format(value).value;
        }
        #endregion

        #region Internal implementation

        /// <summary>
        /// Holds the number text and the unit text apart, so callers can either join them or place
        /// them in separate table columns.
        /// </summary>
        private class FormattedValue
        {
            // Copy of formatted value. 
            public string value;
            // Copy of the representation of the unit
            public string unit;

            public FormattedValue(string val, string u)
            {
                this.value = val;
                this.unit = u;
            }
            /// <summary>
            /// This hides object.ToString rather than overriding it, so it is only used when the
            /// static type is FormattedValue, as in the callers in this file.
            /// </summary>
            public string ToString()
            {
                return this.value + " " + this.unit;
            }
            public string[] ToArray()
            {
                string[] array = { this.value, this.unit };
                return array;
            }
        }
        /// <summary>
        /// Returns the order of magnitude of the input value, i.e. Floor(log10(value))
        /// </summary>
        /// <param name="value">The value to calculate the order of magnitude for</param>
        /// <returns>The order of magnitude of the value.</returns>
        public static double MagnitudeOfValue(double value)
        {
            // Zero gives negative infinity here, and casting that to int is undefined, so callers
            // exclude zero before calling.
            return Math.Floor(Math.Log10(Math.Abs(value)));
        }


        /// <summary>
        /// Given the physical value and a corresponding estimated error, 
        /// this function determines how many significant digits should be printed of the physical value
        /// </summary>
        /// <param name="value">The value to measure the significant digits of.</param>
        /// <param name="error">The error of the value, given as a (one sigma) standard deviation</param>
        /// <returns>Returns the amount of reasonable significant digits of the value</returns>
        private static int GetSignificantDigitsOfValue(double value, double error)
        {

            // An error of exactly zero is treated as order 0, because log10(0) would give negative
            // infinity.
            double uncertainty_order_of_magnitude =
                (Math.Abs(error) < Double.Epsilon) ? 0 : MagnitudeOfValue(error);
            // Digits equal ceil(log10|value|) minus the error's order, with a floor of 0. Example:
            // value 523 with error 2 gives 3 - 0 = 3 digits; an error larger than the value gives
            // 0.
            return (int)Math.Ceiling(Math.Max(0,
                   Math.Ceiling(Math.Log10(Math.Abs(value))) - uncertainty_order_of_magnitude));
        }
        /// <summary>
        /// Converts a double, into a string with a suitable representation of the value and error, 
        /// together with the corresponding unit of the value. 
        /// </summary>
        /// <param name="value">The value to convert to a string.</param>
        /// <param name="error">The error of the value, given as a (one sigma) standard deviation</param>
        /// <param name="unit">The unit of the value</param> 
        /// <returns>Returns the value and unit as a single string.</returns>
        public static string FormatValueWithError(double value, double error, Unit unit)
        {
            return FormatValue(value, unit, GetSignificantDigitsOfValue(value, error));
        }

        /// <summary>
        /// Converts an array of values into strings, with a order of magnitude 
        /// suitable for all values. The unit contains 
        /// the corresponding unit of the value, with the correct prefix.
        /// </summary>
        /// <param name="values">The values to convert into strings</param>
        /// <param name="unit">The unit of the values.</param>
        /// <returns>Returns a table of pairs of strings, containing the separate values and units.</returns>
        public static string[,] FormatValuesSeparateUnit(double[] values, Unit unit)
        {
            // The array must not be null; an empty array gives an empty 0x2 table.
            if (values == null)
            {
                throw new ArgumentNullException("values", "The array of values passed to NumberFormat.FormatValuesSeparateUnit was null.");
            }
            string[,] returnedStrings = new string[values.Length, 2];
            if (null == unit)
            {
                // A null unit is replaced with unit code 0, so the unit column then shows the text
                // of that unit.
                unit = (Unit)Unit.noUnit; // Set to something arbitrary, but _not_ null since subsequent functions depend on it.
            }
            if (unit.CanUseSIPrefix())
            {
                // Determine the wanted order of magnitude, the same for all values
                // Could have used just the minimum value or maximum value. 
                // By using the maximum and using 3 sig.digs for the second best significant digit we always get at least 3 sig.digs. 

                int suggested_prefix_order = GetSuitablePrefixOrder(GetMaximumValue(values), unit.PrefixOrder());
                for (int i = 0; i < values.Length; ++i)
                {
                    // return the string and corresponding unit as two separate values for all input values, one by one. 
                    double scaled_value = ScaleValueToNewPrefixOrder(values[i], unit, suggested_prefix_order);
                    string[] tmp_scaled_str = NumberFormat.Format(
                        scaled_value,
                        unit,
                        suggested_prefix_order,
                        NumberFormat.GetNumberOfDecimals(scaled_value)).ToArray();
                    returnedStrings[i, 0] = tmp_scaled_str[0];
                    returnedStrings[i, 1] = tmp_scaled_str[1];
                }
            }
            else
            {
                for (int j = 0; j < values.Length; ++j)
                {
                    returnedStrings[j, 0] = NumberFormat.FormatValueWithoutUnit(values[j],
                        NumberFormat.GetNumberOfDecimals(values[j]));
                    returnedStrings[j, 1] = unit.ToString();
                }
            }
            return returnedStrings;
        }
        /// <summary>
        /// Converts an array of values into strings, with a order of magnitude 
        /// suitable for all values. The unit contains 
        /// the corresponding unit of the value, with the correct prefix.
        /// </summary>
        /// <param name="values">The values to convert into strings</param>
        /// <param name="unit">The unit of the values.</param>
        /// <param name="significantFigures">The number of significant figures of the values</param>
        /// <returns>Returns a table of string representations of the values and the unit.</returns>
        public static string[,] FormatValuesSeparateUnit(double[] values, Unit unit,
                             int significantFigures)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values", "The array of values passed to NumberFormat.FormatValuesSeparateUnit was null.");
            }
            string[,] returnedStrings = new string[values.Length, 2];
            // Determine the wanted order of magnitude, the same for all values
            // Could have used just the minimum value or maximum value. 
            // By using the maximum and using 3 sig.digs for the second best significant digit we always get at least 3 sig.digs. 
            if (null == unit)
            {
                unit = (Unit)Unit.noUnit; // Set to something arbitrary, but _not_ null since subsequent functions depend on it.
            }
            if (unit.CanUseSIPrefix())
            {
                // As in the other overload, the shared prefix comes from the largest finite value;
                // special values are skipped when it is chosen.
                int suggested_prefix_order = GetSuitablePrefixOrder(GetMaximumValue(values), unit.PrefixOrder());
                for (int i = 0; i < values.Length; ++i)
                {
                    // return the string and corresponding unit as two separate values for all input values, one by one. 
                    if (IsZero(values[i]))
                    {
                        // Make zero special cased, we always want zero printed without any prefixes. 
                        string[] tmp_scaled_str = NumberFormat.FormatZero(
                                                                    unit,
                                                                    significantFigures).ToArray();
                        returnedStrings[i, 0] = tmp_scaled_str[0];
                        returnedStrings[i, 1] = tmp_scaled_str[1];

                    }
                    else
                    {
                        double scaled_value = ScaleValueToNewPrefixOrder(values[i], unit, suggested_prefix_order);
                        // This can round scaled_value down, so the value is changed by reference
                        // before it is printed.
                        int decimalsToPrint = CalculateNumberOfDecimalsToUseForPrinting(ref scaled_value, significantFigures);
                        string[] tmp_scaled_str = Format(
                                                        scaled_value,
                                                        unit,
                                                        suggested_prefix_order,
                                                        decimalsToPrint).ToArray();
                        returnedStrings[i, 0] = tmp_scaled_str[0];
                        returnedStrings[i, 1] = tmp_scaled_str[1];
                    }

                }
            }
            else
            {
                for (int j = 0; j < values.Length; ++j)
                {
                    returnedStrings[j, 0] = FormatValueWithoutUnit(values[j], significantFigures);
                    returnedStrings[j, 1] = unit.ToString();
                }
            }
            return returnedStrings;
        }

        /// <summary>
        /// Given a value and a unit, format the value and determine a suitable prefix and unit to print the value with. 
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="unit">The unit of the value.</param>
        /// <returns>Returns a string array containing the value as the first element and the unit as the second.</returns>
        public static String[] FormatValueSeparateUnit(double value, Unit unit)
        {
            return NumberFormat.Format(value, unit).ToArray();
        }
        /// <summary>
        /// Given a value and a unit, format the value and determine a suitable prefix and unit to print the value with. 
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <returns>Returns a string array containing the value as the first element and the unit as the second.</returns>
        public static String[] FormatValueSeparateUnit(PhysicalValue value)
        {
            return NumberFormat.Format(value.value, value.unit).ToArray();
        }
        /// <summary>
        /// Given a value and a unit, format the value and determine a suitable prefix and unit to print the value with. 
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="significantFigures">The amount of desired significant digits of the value.</param>
        /// <returns>Returns a string array containing the value as the first element and the unit as the second.</returns>
        public static String[] FormatValueSeparateUnit(PhysicalValue value, int significantFigures)
        {
            return NumberFormat.Format(value.value, value.unit, significantFigures).ToArray();
        }


        /// <summary>
        /// Given a value and a unit, format the value and determine a suitable prefix and unit to print the value with. 
        /// </summary>
        /// <param name="value">The value to format.</param>
        /// <param name="unit">The unit of the value.</param>
        /// <param name="significantFigures">The amount of desired significant digits of the value.</param>
        /// <returns>Returns a string array containing the value as the first element and the unit as the second.</returns>
        public static String[] FormatValueSeparateUnit(double value, Unit unit, int significantFigures)
        {
            return NumberFormat.Format(value, unit, significantFigures).ToArray();
        }
        /// <summary>
        /// Formats a gain level for printing. (Formatting is currently equal all over. )
        /// </summary>
        /// <param name="level">The level to format to a string.</param>
        /// <returns>Returns a string representation of the level.</returns>
        public static string FormatGainLevel(double level)
        {
            // Uses the current culture, so the decimal separator follows the user's settings,
            // unlike the other formatters here.
            return level.ToString("F1");
        }
        /// <summary>
        /// Determines reasonable amount of decimals to print for the given value range
        /// </summary>
        /// <param name="range">The range of values to print</param>
        /// <returns>Returns a number of decimals to print that is suitable for the given value range</returns>
        public static UInt32 GetDecimalsToDisplayForRange(double range)
        {
            // The cast to uint is safe because GetNumberOfDecimals never returns a negative number
            // for a finite value.
            return (uint)GetNumberOfDecimals(range);
        }

        /// <summary>
        /// Convert the given (physical) value to the specified prefix order. 
        /// </summary>
        /// <param name="value">The physical value to convert to the specified prefix order</param>
        /// <param name="unit">The unit of the value.</param>
        /// <param name="newPrefixOrder">The prefix order to convert the value to.</param>
        /// <returns>Returns a re-scaled copy of the input value.</returns>
        public static double ScaleValueToNewPrefixOrder(double value, Unit unit, int newPrefixOrder)
        {
            if (null == unit)
            {
                throw new ArgumentNullException("unit", "Unit passed to NumberFormat.ScaleValueToNewPrefixOrder was null. ");
            }
            return (ScaleValueToNewPrefixOrder(value, unit.PrefixOrder(), newPrefixOrder));
        }


        /// <summary>
        /// Scale value stated in prefix order from_order (10^{from_order}), 
        /// to another prefix order, target_order. 
        /// </summary>
        /// <param name="value">The value to scale according to the given current and desired prefix order/magnitude</param>
        /// <param name="currentPrefixOrder">The prefix order/order of magnitude of the current value</param>
        /// <param name="newPrefixOrder">The prefix order/order of magnitude of the newly scaled value.</param>
        /// <returns>Returns the re-scaled value of a value originally scaled to fromOrder, scaled to newPrefixOrder.</returns>
        public static double ScaleValueToNewPrefixOrder(double value, int currentPrefixOrder, int newPrefixOrder)
        {
            // Example: 2500 at order 0 scaled to order 3 gives 2500 * 10^-3 = 2.5.
            return value * Math.Pow(10.0, (currentPrefixOrder - newPrefixOrder));
        }


        /// <summary>
        /// Convert the given physical value to the specified prefix order. 
        /// </summary>
        /// <param name="value">The physical value to convert to the specified prefix order</param>
        /// <param name="newPrefixOrder">The prefix order to convert the value to.</param>
        /// <returns>Returns a re-scaled copy of the input value.</returns>
        public static double ScaleValueToNewPrefixOrder(PhysicalValue value, int newPrefixOrder)
        {
            return ScaleValueToNewPrefixOrder(value.value, value.unit, newPrefixOrder);
        }
        /// <summary>
        /// In the case we pass a special value to NumberFormat, convert it to an appropriate output string. 
        /// </summary>
        /// <param name="value">The value to format into a string.</param>
        /// <returns>The value of the special double as a string.</returns>
        private static string FormatSpecialValue(double value)
        {
            if (Double.IsNaN(value))
                return "NaN";
            else if (Double.IsPositiveInfinity(value))
                return "+Inf";
            else if (Double.IsNegativeInfinity(value))
                return "-Inf";
            // Only NaN and the two infinities are accepted; callers check IsSpecialValue before
            // calling.
            throw new InvalidOperationException("Error in Format Special Value, operation called with a value which wasn't that special.");
        }

        /// <summary>
        ///  Returns a reasonable representation of the amount of decimals to print
        /// </summary>
        /// <param name="value">Value to determine how many decimals to print.</param>
        /// <returns>Returns a number of decimals to print for the given number, 2 gives the "SI_default" printing style.</returns>
        private static int GetNumberOfDecimals(double value)
        {
            if (IsZero(value))
            {
                // Zero returns early so that log10(0) is never evaluated.
                return 0;
            }
            // the default case, 2 decimals for table output
            if (Math.Abs(value) >= 100.0)
            {   // Special case if we already have 3 digits set to zero printed after decimal point. 
                // Values of 100 or more get no decimals, so three digits before the point are
                // already shown.
                return 0;
            }
            // Example: 5.3 gives 2 - 0 = 2 decimals ("5.30"), and 0.042 gives 2 - (-2) = 4
            // decimals ("0.0420"), which is three significant digits.
            return 2 -
                (int)Math.Floor(Math.Log10(Math.Abs(value)));
        }
        /// <summary>
        /// Get a reasonable representation for the number of significant digits of a value, not depending on where the decimal points are
        /// </summary>
        /// <param name="value">The value to get a reasonable number of significant digits for</param>
        /// <returns>Returns number of significant digits to print</returns>
        public static int GetNumberOfSignificantDigits(double value)
        {
            // Example: 0.042 gives -2 + 4 = 2, and 5.3 gives 0 + 2 = 2.
            return (int)MagnitudeOfValue(value) +
                   NumberFormat.GetNumberOfDecimals(value);
        }
        /// <summary>
        /// Formats a value containing a physical value with a prefix 
        /// and automatically selected number of digits and correctly formatted unit.
        /// </summary>
        /// <param name="value">The value to format for conversion into a string.</param>
        /// <param name="unit">The unit of the value to convert into a string.</param>
        /// <returns>Returns a struct containing the string representation of the value as well as the unit.</returns>
        private static FormattedValue Format(double value, Unit unit)
        {
            // Check if we are looking at a special value, if we are, note how to print it. 
            if (IsSpecialValue(value))
            {
                // unit is used before the null check further down, so a null unit with a special
                // value throws NullReferenceException.
                return new FormattedValue(
                                    FormatSpecialValue(value), unit.ToString());
            }
            // If the value to print is zero, do this special case. 
            else if (IsZero(value))
            {
                return NumberFormat.FormatZero(unit);
            }
            else
            {
                if (null == unit)
                {
                    // The null fallback only covers non-zero, finite values, because the two
                    // branches above dereference unit first.
                    unit = (Unit)Unit.noUnit; // Set to something arbitrary, but _not_ null since subsequent functions depend on it.
                }
                if (unit.CanUseSIPrefix())
                {
                    return FormatWithPrefix(value, unit);
                }
                else
                {
                    return new FormattedValue(
                        FormatValueWithoutUnit(value, GetNumberOfSignificantDigits(value)),
                        unit.ToString());
                }
            }
        }
        /// <summary>
        /// Formats a value containing a physical value with a prefix 
        /// and the given number of decimals and correctly formatted unit.
        /// </summary>
        /// <param name="value">The value to format for conversion into a string.</param>
        /// <param name="unit">The unit of the value to convert into a string.</param>
        /// <param name="decimals">The number of decimals to print.</param>
        /// <returns>Returns a struct containing the string representation of the value as well as the unit.</returns>
        private static FormattedValue FormatDecimals(double value, Unit unit, int decimals)
        {
            // Check if we are looking at a special value, if we are, note how to print it. 
            if (IsSpecialValue(value))
            {
                return new FormattedValue(
                                    FormatSpecialValue(value), unit.ToString());
            }
            // If the value to print is zero, do this special case. 
            else if (IsZero(value))
            {
                return FormatZeroDecimals(unit, decimals);
            }
            else
            {
                if (null == unit)
                {
                    unit = (Unit)Unit.noUnit; // Set to something arbitrary, but _not_ null since subsequent functions depend on it.
                }
                if (unit.CanUseSIPrefix())
                {
                    return FormatWithPrefixDecimals(value, unit, decimals);
                }
                else
                {
                    return new FormattedValue(
                        FormatValueWithoutUnitDecimals(value, decimals),
                        unit.ToString());
                }
            }
        }

        /// <summary>
        /// Convert the physical value into a string, with common prefixes used where that makes sense.
        /// </summary>
        /// <param name="value">The physical value to convert to a string.</param>
        /// <param name="unit">The unit of the value.</param>
        /// <param name="significantFigures">The amount of desired significant digits of the value.</param>
        /// <returns>A structure contianing the two strings representing the value and unit of the physical value passed to the function.</returns>
        private static FormattedValue Format(double value, Unit unit, int significantFigures)
        {
            // Check if we are looking at a special value, if we are, note how to print it. 
            if (IsSpecialValue(value))
            {
                return new FormattedValue(
                                    FormatSpecialValue(value), unit.ToString());
            }
            // If the value to print is zero, do this special case. 
            else if (IsZero(value))
            {
                return NumberFormat.FormatZero(unit, significantFigures);
            }
            else
            {
                if (null == unit)
                {
                    unit = (Unit)Unit.noUnit; // Set to something arbitrary, but _not_ null since subsequent functions depend on it.
                }
                if (unit.CanUseSIPrefix())
                {
                    return FormatWithPrefix(value, unit, significantFigures);
                }
                else
                {
                    return new FormattedValue(
                        FormatValueWithoutUnit(value, significantFigures),
                        unit.ToString());
                }
            }
        }
        /// <summary>
        /// Format a ternary value to a string. Converts 1 --> "True", 0 --> "False" and everything else to "Unknown". 
        /// </summary>
        /// <param name="value">The number to convert to a string.</param>
        /// <returns>The string corresponding to the value passed to the function.</returns>
        private static FormattedValue Format(UInt16 value)
        {
            // Only 0 and 1 are defined; every other number is reported as "Unknown".
            switch (value)
            {
                case 1:
                    return new FormattedValue("True", "TERNARY");
                case 0:
                    return new FormattedValue("False", "TERNARY");
                default:                         // everything else is "undefined"
                    return new FormattedValue("Unknown", "TERNARY");
            }
        }
        /// <summary>
        /// Converts a number into a formatted value with a suitable prefix. 
        /// </summary>
        /// <param name="value">Value to convert to a string.</param>
        /// <param name="unit">Unit of the value.</param>
        /// <param name="significantFigures">The desired amount of significant figures of the value.</param>
        /// <returns>Returns a struct containing the formatted value of the double together with a string representation of its unit.</returns>
        private static FormattedValue FormatWithPrefix(double value, Unit unit, Int32 significantFigures)
        {
            // Determine the correct magnitude to print the value that we wish to format
            int prefixOrder = GetSuitablePrefixOrder(value, unit.PrefixOrder());
            // Convert the value into the new prefix order
            double valueToFormat = ScaleValueToNewPrefixOrder(value, unit, prefixOrder);
            // Determine the number of desired decimals to use for printing
            int numberOfDecimals = CalculateNumberOfDecimalsToUseForPrinting(ref valueToFormat, significantFigures);
            // Convert the new value and unit to a string and return it. 
            return Format(valueToFormat, unit, prefixOrder, numberOfDecimals);
        }
        /// <summary>
        /// Converts a number into a formatted value with a suitable prefix. 
        /// </summary>
        /// <param name="value">Value to convert to a string.</param>
        /// <param name="unit">Unit of the value.</param>
        /// <param name="nDecimals">The desired amount of decimals of the value.</param>
        /// <returns>Returns a struct containing the formatted value of the double together with a string representation of its unit.</returns>
        private static FormattedValue FormatWithPrefixDecimals(double value, Unit unit, Int32 nDecimals)
        {
            // Determine the correct magnitude to print the value that we wish to format
            int prefixOrder = GetSuitablePrefixOrder(value, unit.PrefixOrder());
            // Convert the new value and unit to a string and return it. 
            return Format(ScaleValueToNewPrefixOrder(value, unit, prefixOrder),
                                    unit, prefixOrder, nDecimals);
        }
        /// <summary>
        /// Given a value and the amount of desired significant digits, determine the number
        /// of decimals required to display all of the significant digits. 
        /// </summary>
        /// <param name="value">The value to set the decimals for.</param>
        /// <param name="significantFigures">The number of significant figures to display</param>
        /// <returns>Returns the number of decimals to use for printing.</returns>
        static private int CalculateNumberOfDecimalsToUseForPrinting(ref double value, int significantFigures)
        {
            // Get the number of digits before the comma
            int numberOfPreCommaDigits = 1 + (int)Math.Floor(Math.Log10(Math.Abs(value)));
            // See if we already have more digits before the comma than what we want as significant digits
            if (numberOfPreCommaDigits > significantFigures)
            {
                // Truncate digits to the level we wish to display
                double correctionFactor = Math.Pow(10.0, numberOfPreCommaDigits - significantFigures);
                // Round the value so that we display the required #digits only 
                // (To accomplish this we truncate the value a little bit)
                value = (double)(Math.Floor(value / correctionFactor) * correctionFactor);
                // We don't need any decimals, since we have more significant digits before the decimal comma already. 
                return 0;
            }
            else
            {
                // Number of decimals is the number of wanted sig fig digits - orders of magnitude already given
                return Math.Max(0, (int)Math.Floor(significantFigures - Math.Log10(Math.Abs(value))));
            }
        }
        /// <summary>
        /// Formats a value with a suitable prefix and a default number of decimals.
        /// </summary>
        /// <param name="value">The value to format</param>
        /// <param name="unit">The unit of the value to format.</param>
        /// <returns>Returns a string containing the formatted value together with its unit in a format like "82.28 [mW]".</returns>
        private static FormattedValue FormatWithPrefix(double value, Unit unit)
        {
            // Determine the correct magnitude to print the value that we wish to format
            int order = GetSuitablePrefixOrder(value, unit.PrefixOrder());
            // For time units the order is capped at 0, so 5000 s stays in seconds and never
            // becomes ks, while milliseconds and smaller are still used.
            if (UnitProperties.IsTemporalUnit(unit))
            {
                // Don't scale time units beyond their base units. 
                order = Math.Min(0, order);
            }
            // Convert the value into the new prefix order
            double valueToFormat = ScaleValueToNewPrefixOrder(value, unit, order);
            // Convert the new value and unit to a string and return it. 
            return Format(valueToFormat, unit, order, GetNumberOfDecimals(valueToFormat));
        }
        /// <summary>
        /// Formats a zero value together with its unit, prefix and unit. 
        /// </summary>
        /// <param name="unit">The unit of the value to print.</param>
        /// <returns>Returns a string containing the formatted zero together with its unit in a format like "0.00 [W]". </returns>
        private static FormattedValue FormatZero(Unit unit)
        {
            // The default of 3 significant figures gives two decimals, e.g. "0.00".
            return FormatZero(unit, 3);
        }
        /// <summary>
        /// Formats a zero value together with its unit, prefix and unit. 
        /// </summary>
        /// <param name="unit">The unit of the value to print.</param>
        /// <param name="significantFigures">The amount of desired significant figures to print with the number.</param>
        /// <returns>Returns a string containing the formatted zero together with its unit in a format like "0.00 [W]". </returns>
        private static FormattedValue FormatZero(Unit unit, Int32 significantFigures)
        {
            double value = 0.0; // Zero in a formatted number will always be zero...
            string decimalFormatString = "";
            // Note: There are no decimals among zero's significant digits, 
            // since we assume no one was clever enough to set up a trace with magnitude 10^-  65 or less. 
            decimalFormatString = String.Format(NumberFormatInfo.InvariantInfo, "F{0:D0}", Math.Max(0, significantFigures - 1));
            return new FormattedValue(
                value.ToString(decimalFormatString, NumberFormatInfo.InvariantInfo),
                unit.ToString());
        }
        /// <summary>
        /// Formats a zero value together with its unit, prefix and unit. 
        /// </summary>
        /// <param name="unit">The unit of the value to print.</param>
        /// <param name="decimals">The amount of desired decimals to print with the number.</param>
        /// <returns>Returns a string containing the formatted zero together with its unit in a format like "0.00 [W]". </returns>
        private static FormattedValue FormatZeroDecimals(Unit unit, Int32 decimals)
        {
            double value = 0.0; // Zero in a formatted number will always be zero...
            string decimalFormatString = "";
            decimalFormatString = String.Format(NumberFormatInfo.InvariantInfo, "F{0:D0}", decimals);
            return new FormattedValue(
                value.ToString(decimalFormatString, NumberFormatInfo.InvariantInfo),
                unit.ToString());
        }
        /// <summary>
        /// Function that indicates if the value is zero, taking double precision values into account. 
        /// </summary>
        /// <param name="value">The value to check if it is zero (within machine epsilon).</param>
        /// <returns>Returns true if value is indistinguishable from zero in double, false otherwise</returns>
        private static bool IsZero(double value)
        {
            // Only exact zero and subnormal values count as zero here; Double.Epsilon is the
            // smallest positive double, not a relative tolerance.
            return Math.Abs(value) <= Double.Epsilon;
        }
        /// <summary>
        /// Function that indicates if the value requires special formatting
        /// </summary>
        /// <param name="value">The value to check if it is not-a-number or +-inf</param>
        /// <returns>Returns true if the value is considered a special value.</returns>
        private static bool IsSpecialValue(double value)
        {
            return (Double.IsNaN(value) == true || Double.IsInfinity(value) == true);
        }
        /// <summary>
        /// Function that indicates if the value is not suitable for printing using the same formatting masks as other values. (E.g. values with a magnitude above 10000)
        /// </summary>
        /// <param name="value">The value to check if its magnitude is large.</param>
        /// <returns>Returns true if the value is considered to be "far" off</returns>
        private static bool IsOutOfPrefixRange(double value)
        {
            if (IsSpecialValue(value)) // NaN or +- infinity (within double precision)
            {
                return false;
            }
            else
            {
                // Check if value is larger than 10000 (where rounding normally makes no sense, if trunaction doesn't)
                if (Math.Abs(value) > 10000)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Determine how many digits after the comma we need to display 
        /// at least significant_figures, rounding up where necessary.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="significantFigures">Desired Significant figures.</param>
        /// <returns>Returns how many digits to use after the comma when printing.</returns>
        private static int GetNumberOfDecimalsToPrint(double value, int significantFigures)
        {
            // When the magnitude is higher than the requested figures, no decimals are shown.
            if ((int)MagnitudeOfValue(value) > significantFigures)
            {   // Already got at least significant_figures digits before the decimal comma.
                return 0;
            }
            // Example: 0.5 with 3 figures gives floor(3 + 0.30) = 3 decimals, so "0.500".
            return
                    Math.Max(0, (int)Math.Floor(significantFigures - Math.Log10(Math.Abs(value))));
        }

        /// <summary>
        /// Given a value appropriate to print with the prefix, unit and number of decimals to default
        /// convert it to a nicely formatted string. 
        /// </summary>
        /// <param name="scaledValue">The value to format into string.</param>
        /// <param name="unit">The unit of the value, without applying the metric prefix.</param>
        /// <param name="prefixOrder">The metric prefix to apply to the unit (this is where the scaling comes in the scaledValue).</param>
        /// <param name="nDecimals">THe number of decimals to use when printing the value.</param>
        /// <returns>Returns a structure containing a nicely formatted string with a prefix and a printed value.</returns>
        private static FormattedValue Format(double scaledValue, Unit unit, int prefixOrder, int nDecimals)
        {
            // The prefix text comes from prefixOrder, so scaledValue must already be scaled to
            // that same order.
            string unitString = (Unit.GetSIPrefix(prefixOrder)) + unit.ToStringWithoutPrefix();
            string valueString = String.Empty;
            if (IsSpecialValue(scaledValue))
            {
                valueString = FormatSpecialValue(scaledValue);
            }
            else
            {
                // Convert a value into a string using the given prefix and supress the amount of digits to print in a sensible manner
                string formatSpecifier;
                if (IsOutOfPrefixRange(scaledValue))
                {
                    // With G the number is the significant-digit count, so an nDecimals of 0 means
                    // the shortest round-trip text, not zero digits.
                    formatSpecifier = String.Format(NumberFormatInfo.InvariantInfo, "G{0:D0}", nDecimals);
                }
                else
                {
                    formatSpecifier = String.Format(NumberFormatInfo.InvariantInfo, "F{0:D0}", nDecimals);
                }
                valueString = scaledValue.ToString(formatSpecifier, NumberFormatInfo.InvariantInfo);
            }
            // Return the string value containing our results. 
            return new FormattedValue(valueString, unitString);
        }

        /// <summary>
        /// Get the first maximum value of a set of values. 
        /// </summary>
        /// <param name="values">The values to get the max value from.</param>
        /// <returns>The stored maximum value.</returns>
        private static double GetMaximumValue(double[] values)
        {
            // NaN and the infinities are skipped. If every value is special, or the array is
            // empty, 0 is returned, which GetSuitablePrefixOrder maps to the unit's own order.
            double maxValue = Double.NegativeInfinity;
            UInt32 numberOfValidValues = 0;
            foreach (double val in values)
            {
                if (!IsSpecialValue(val))
                {
                    maxValue = Math.Max(maxValue, val);
                    numberOfValidValues++;
                }
            }
            if (numberOfValidValues > 0)
            {
                return maxValue;
            }
            else
            {
                return 0;
            }
        }
        #endregion
    }
}
