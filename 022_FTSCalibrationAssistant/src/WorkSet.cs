using System;

namespace FTSCalibrationAssistant
{
    public partial class WorkSet
    {
        /// <summary>Number of samples of the derivative curve that the graph draws.</summary>
        private const int DerivativeSampleCount = 1000;

        /// <summary>
        /// Samples the slope of the interpolation at 1000 wavelengths from XMin to XMax, the same
        /// positions at which the graph draws the curve. Each slope is the difference quotient over
        /// the neighbouring samples (one-sided at both ends). A set whose points span no wavelength
        /// range has a slope of 0 everywhere.
        /// </summary>
        private void UpdateDerivative()
        {
            m_derivativeX = new float[DerivativeSampleCount];
            m_derivativeY = new float[DerivativeSampleCount];

            double step = (XMax - XMin) / (DerivativeSampleCount - 1);
            double[] values = new double[DerivativeSampleCount];
            for (int i = 0; i < DerivativeSampleCount; ++i)
            {
                double x = XMin + i * step;
                m_derivativeX[i] = (float)x;
                values[i] = (step > 0) ? m_interpolation.GetValueAt(x) : 0;
            }

            if (step <= 0)
                return;

            for (int i = 0; i < DerivativeSampleCount; ++i)
            {
                int lower = Math.Max(i - 1, 0);
                int upper = Math.Min(i + 1, DerivativeSampleCount - 1);
                m_derivativeY[i] = (float)((values[upper] - values[lower]) / ((upper - lower) * step));
            }
        }
    }
}
