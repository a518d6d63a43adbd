using System;
using System.Windows.Forms;

namespace RalleLin.UserInterface
{
    /// <summary>
    /// Some utilities for configuring Windows Forms controls
    /// </summary>
    public static class WinFormUtil
    {
        /// <summary>
        ///     Sets the value of a numeric up down.  Respects max/min values.  Will log a message on entry if the numeric up down controls is null.
        /// </summary>
        /// <param name="nud"> The numeric up down control to be setup.  Logs a message if null. </param>
        /// <param name="newValue"> The new value of the numeric up down control. </param>
        public static void SetValueOfNud(NumericUpDown nud, decimal newValue)
        {
            if (nud == null)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Attempted to set the value of a null numeric up down control.");
                return;
            }

            // Equality is checked first so that setting the current value causes no assignment.
            if (newValue == nud.Value)
            {
                //Nothing to be done - the control is already set as desired.
            }
            else if (newValue >= nud.Maximum)
            {
                nud.Value = nud.Maximum;
            }
            else if (newValue <= nud.Minimum)
            {
                nud.Value = nud.Minimum;
            }
            else
            {
                nud.Value = newValue;
            }
        }

        /// <summary>
        ///     Sets up a numeric up down control.  MinimumValue higher than MaximumValue will result in a logged swap of
        ///     parameters being taken, improving user experience.  Value will be clipped down to a valid value if it exceeds
        ///     the allowed minimum or maximum values.  Additionally, if the value passed in is out of the range of accepted
        ///     values for a decimal, it will be clipped.  Will log a message on entry if the numeric up down controls is null.
        /// </summary>
        /// <param name="nud"> The numeric up down control to be setup.  Logs a message if null. </param>
        /// <param name="minimumValue"> The minimum value allowed in a numeric up down input. </param>
        /// <param name="maximumValue"> The maximum value allowed in a numeric up down input. </param>
        /// <param name="value"> Defines the current value of the numeric up down control. </param>
        /// <remarks> This exists to help guarantee valid values are configured, and to give good debugging printouts.</remarks>
        public static void SetupNud(NumericUpDown nud, double minimumValue, double maximumValue, double value)
        {
            if (nud == null)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Attempted to setup a null numeric up down control.");
                return;
            }

            // The bounds are swapped rather than rejected, so the setup always ends with a usable
            // range.
            if (minimumValue > maximumValue)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Attempted to setup a numeric up down control with an inverted value range.");
                double temp = minimumValue;
                minimumValue = maximumValue;
                maximumValue = temp;
            }

            decimal minValue = ConvertToDecimal(minimumValue);
            decimal maxValue = ConvertToDecimal(maximumValue);
            decimal newValue = ConvertToDecimal(value);

            //Set the new value appropriately.  Use min/max functions because decimals have no built-in clipping operators.
            newValue = Math.Max(minValue, Math.Min(maxValue, newValue));

            // The minimum is set before the maximum. The control adjusts its own value when either
            // limit is set, but newValue is already inside both limits, so assigning it last
            // cannot throw.
            nud.Minimum = minValue;
            nud.Maximum = maxValue;
            nud.Value = newValue;
        }

        private static decimal ConvertToDecimal(double value)
        {
            //Clip values that a decimal cannot hold.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return decimal.Zero;    //Return 0 for invalid doubles.
            }
            else if (value > (double)decimal.MaxValue)
            {
                return decimal.MaxValue;
            }
            else if (value < (double)decimal.MinValue)
            {
                return decimal.MinValue;
            }
            // The decimal constructor keeps about 15 significant digits of the double.
            return new decimal(value);
        }
    }
}
