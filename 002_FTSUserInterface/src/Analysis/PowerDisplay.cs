using System;

using RalleLin;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Helper class to determine how a power value should be displayed
    /// </summary>
    sealed class PowerDisplay
    {
        /// <summary>
        /// Constructs a new instance of the PowerDisplay helper class.
        /// </summary>
        public PowerDisplay()
        {
            this.ShowDifference = false;
            this.PowerReference = 0;
        }

        /// <summary>
        /// Gets whether the display should be in differential display mode, where it shows difference relative to the reference
        /// power.
        /// </summary>
        public bool ShowDifference
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the current refrence power level.
        /// </summary>
        public double PowerReference
        {
            get;
            private set;
        }

        /// <summary>
        /// Toggles whether difference display is used, and changes to the reference power level if this is currently active.
        /// </summary>
        /// <param name="referencePowerValue">The power value used as reference when initiating the difference display.</param>
        public void TogglePowerDifferenceDisplay(PhysicalValue referencePowerValue)
        {
            // Entering difference mode takes the reference from the value passed in. Leaving it
            // keeps the old reference, unused.
            ShowDifference = !ShowDifference;
            if(ShowDifference)
            {
                MilliWatt mW = new MilliWatt();
                // The reference is stored in mW. double.MaxValue is passed where other calls pass
                // an excitation wavelength.
                PowerReference = mW.ConvertValueTo(referencePowerValue, double.MaxValue).value;
            }
        }

        /// <summary>
        /// Returns a value format the be displayed based on the current settings.
        /// </summary>
        /// <param name="valueToDisplay">The value to display.</param>
        /// <returns>A string with the value ready for display, optimized for the display settings.</returns>
        public String DisplayValue(PhysicalValue valueToDisplay)
        {
            if(ShowDifference)
            {
                // Values in mW are shown as a plain difference in mW. Any other unit is shown as a
                // ratio in dB. Example: a power of 2 mW against a 1 mW reference gives 10·log10(2)
                // ≈ 3.01 dB. A zero reference gives infinity.
                double power = valueToDisplay.unit == Unit.mW ? 
                    valueToDisplay.value : new MilliWatt().ConvertValueTo(valueToDisplay, double.MaxValue).value;
                if (valueToDisplay.unit==Unit.mW)
                {
                    var value = new PhysicalValue(power - this.PowerReference, new MilliWatt());
                    return value.ToString();
                }
                else
                {
                    var value = new PhysicalValue(10 * Math.Log10(power / this.PowerReference), new dBUnit());
    
                    return value.ToString();
                }
            }
            return valueToDisplay.ToString();
        }
    }
}
