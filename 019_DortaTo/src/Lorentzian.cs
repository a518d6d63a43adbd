/*
 * Defines a Lorentzian peak, baseline + Amplitude / (1 + ((x - center) / (fwhm / 2))^2), as a
 * StandardParametricFunction. Evaluation tests the raw X with Contained, maps it through GetX and
 * returns 0 outside the range. Parameters round-trip through a dictionary keyed Amplitude, FWHM,
 * Mean and Baseline. GetParameters writes all four keys, and SetParameters needs all four before
 * it changes anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;

namespace DortaTo
{
    [PublicAPI]
    public class Lorentzian : StandardParametricFunction
    {
        public Double Amplitude;
        public Double center;
        public Double fwhm;
        public Double baseline;

        /// <summary>
        /// Copies the shape parameters, the range and Resolution_wnr; with a null source nothing is
        /// copied.
        /// </summary>
        public Lorentzian(Lorentzian other)
        {
            if (other != null)
            {
                Amplitude = other.Amplitude;
                baseline = other.baseline;
                center = other.center;
                fwhm = other.fwhm;
                m_xMin = other.m_xMin;
                m_xMax = other.m_xMax;
                Resolution_wnr = other.Resolution_wnr;
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Only the shape parameters are set here; the range fields and Resolution_wnr keep their
        /// base-class values.
        /// </summary>
        public Lorentzian(Double amplitude, Double center, Double fwhm, Double baseLine)
        {
            Amplitude = amplitude;
            baseline = baseLine;
            this.fwhm = fwhm;
            this.center = center;
        }

        /// <summary>
        /// All four parameters stay at 0, so GetValueAt divides by fwhm * 0.5 = 0 when evaluated
        /// inside the range.
        /// </summary>
        public Lorentzian()
        {
        }

        public override MathFunction Clone()
        {
            var result = new Lorentzian(this);
            result.m_xMin = m_xMin;
            result.m_xMax = m_xMax;
            result.Resolution_wnr = Resolution_wnr;
            GC.KeepAlive(this);
            return result;
        }

        public override String ToString()
        {
            var result =
                // In toString, we only want enough precision to give a visually indication. We do not need to know the
                //  ~13 places after the decimal.
                String.Format(
                    CultureInfo.InvariantCulture,
                    "Gauss({0:F}, {1:F}, {2:F},{3:F})",
                    Amplitude,
                    center,
                    fwhm,
                    baseline);
            GC.KeepAlive(this);
            return result;
        }

        public override String Name()
        {
            return "Lorentzian";
        }

        public override Double GetValueAt(Double X)
        {
            if (Contained(X))
            {
                X = GetX(X);
                // p is the distance from the center measured in half-widths; at X = center + fwhm
                // / 2, p is 1 and the peak term is Amplitude / 2, the half maximum.
                var p = (X - center) / (fwhm * 0.5);
                // Example: Amplitude 4, center 0, fwhm 2 and baseline 1 at X = 1 give p = 1, so
                // the result is 4 / 2 + 1 = 3.
                return (Amplitude / ((p * p) + 1)) + baseline;
            }
            GC.KeepAlive(this);
            return 0;
        }

        public override Dictionary<string, double> GetParameters()
        {
            var retValue = new Dictionary<string, Double>();
            retValue.Add("Amplitude", Amplitude);
            retValue.Add("FWHM", fwhm);
            retValue.Add("Mean", center);
            retValue.Add("Baseline", baseline);
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Every key is looked up before any assignment, so a missing key throws with the
        /// parameters unchanged.
        /// </summary>
        public override void SetParameters(Dictionary<string, double> parameters)
        {
            if (!parameters.TryGetValue("Amplitude", out Double amplitude))
            {
                throw new ArgumentException("Failed to find the Amplitude in " + "Lorentzian::" + "SetParameters.");
            }
            if (!parameters.TryGetValue("FWHM", out Double width))
            {
                throw new ArgumentException("Failed to find the Sigma in " + "Lorentzian::" + "SetParameters.");
            }
            if (!parameters.TryGetValue("Mean", out Double mean))
            {
                throw new ArgumentException("Failed to find the Mean in " + "Lorentzian::" + "SetParameters.");
            }
            if (!parameters.TryGetValue("Baseline", out Double baseLine))
            {
                throw new ArgumentException("Failed to find the Baseline in " + "Lorentzian::" + "SetParameters.");
            }
            Amplitude = amplitude;
            baseline = baseLine;
            center = mean;
            fwhm = width;
            return;
        }
    }
}
