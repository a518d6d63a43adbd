using System;
using System.Globalization;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    /// <summary>
    /// Toolbar slider on a logarithmic scale: one count is a tenth of a decade, so position p
    /// stands for the value 10^(p/10). For example -20 is 0.01, 20 is 100 and 50 is 100000.
    /// </summary>
    public class TrackBarLogarithmicControlHost : TrackBarControlHost
    {
        /// <summary>
        /// Counts per decade of the value.
        /// </summary>
        public const int CountsPerDecade = 10;

        /// <summary>
        /// Units shown in the tool tip; the toolbar uses the slider for exposure in ms.
        /// </summary>
        public string Units { get; set; } = "ms";

        /// <summary>
        /// Value at the current slider position.
        /// </summary>
        public double LogarithmicValue => Math.Pow(10, (double)this.Value / CountsPerDecade);

        /// <summary>
        /// Lower bound of the decade that holds the current value, e.g. 100 for any position
        /// from 20 to 29; used as the step of a connected up-down control.
        /// </summary>
        public decimal RangeValue => (decimal)Math.Pow(10, Math.Floor((double)this.Value / CountsPerDecade));

        /// <summary>
        /// Slider position nearest to the given positive value, e.g. 100 gives 20.
        /// </summary>
        public int ConvertLogToCounts(double value)
        {
            return (int)Math.Round(Math.Log10(value) * CountsPerDecade);
        }

        public string ToolTipFormat(double value, string units)
        {
            return string.Format(CultureInfo.CurrentCulture, "{0:G6} {1}", value, units).Trim();
        }
    }
}
