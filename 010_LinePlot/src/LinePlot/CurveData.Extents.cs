using System;

namespace LinePlot
{
    internal partial class CurveData
    {
        /// <summary>
        /// Number of evenly spaced points at which a curve is evaluated to find its extent.
        /// </summary>
        private const int ExtentSamples = 1000;

        /// <summary>
        /// Lowest and highest value of a curve between two x values, found by evaluating it at
        /// evenly spaced points including both ends. Values that are not finite are left out.
        /// </summary>
        public DortaTo.Range GetMinAndMax(uint channel, double left, double right)
        {
            DortaTo.MathFunction function = m_curves[channel].data;
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            for (int i = 0; i <= ExtentSamples; i++)
            {
                double value = function.GetValueAt(left + (right - left) * i / ExtentSamples);
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    continue;
                }
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }
            return new DortaTo.Range(min, max);
        }
    }
}
