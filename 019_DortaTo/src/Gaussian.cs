/*
 * Defines a Gaussian peak, baseline + Amplitude * exp(-(x - center)^2 / (2 sigma^2)), as a
 * StandardParametricFunction. Evaluation first tests the raw X with Contained, then maps it
 * through GetX from the base class before applying the formula. Outside the range the result is 0,
 * not the baseline. Parameters round-trip through a dictionary keyed Amplitude, Sigma, Mean and
 * Baseline; GetParameters writes all four keys and SetParameters requires all four.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace DortaTo
{
    [PublicAPI]
    public class Gaussian : StandardParametricFunction
    {
        public Double Amplitude;
        public Double center;
        public Double sigma;
        public Double baseline;

        /// <summary>
        /// Copies the four shape parameters plus the base-class range and Resolution_wnr; a null
        /// source leaves every field as initialised by the base.
        /// </summary>
        public Gaussian(Gaussian other)
        {
            if (other != null)
            {
                Amplitude = other.Amplitude;
                baseline = other.baseline;
                center = other.center;
                sigma = other.sigma;
                m_xMin = other.m_xMin;
                m_xMax = other.m_xMax;
                Resolution_wnr = other.Resolution_wnr;
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Only the shape parameters are set; m_xMin, m_xMax and Resolution_wnr keep whatever the
        /// base class gives them.
        /// </summary>
        public Gaussian(Double amplitude, Double center, Double sigma, Double baseLine)
        {
            Amplitude = amplitude;
            baseline = baseLine;
            this.center = center;
            this.sigma = sigma;
        }

        public Gaussian()
        {
            Amplitude = 0;
            baseline = 0;
            center = 0;
            sigma = 0;
            m_xMin = 0;
            m_xMax = 0;
        }

        public override MathFunction Clone()
        {
            var result = new Gaussian(this);
            result.m_xMin = m_xMin;
            result.m_xMax = m_xMax;
            result.Resolution_wnr = Resolution_wnr;
            GC.KeepAlive(this);
            return result;
        }

        public override String ToString()
        {
            // The F format gives two decimal places, and the invariant culture fixes the decimal
            // point, for example Gauss(2.00, 0.00, 1.00,0.50).
            var result =
                String.Format(
                    CultureInfo.InvariantCulture,
                    "Gauss({0:F}, {1:F}, {2:F},{3:F})",
                    Amplitude,
                    center,
                    sigma,
                    baseline);
            GC.KeepAlive(this);
            return result;
        }

        public override String Name()
        {
            return "Gaussian";
        }

        public override Double GetValueAt(Double X)
        {
            if (Contained(X))
            {
                // Contained tests the raw X, but the formula uses the value mapped by GetX.
                X = GetX(X);
                var offset = X - center;
                var width = sigma;
                // Example: Amplitude 2, center 0, sigma 1 and baseline 0.5 at X = 1 give 0.5 + 2 *
                // exp(-0.5), about 1.713.
                var result = baseline + (Math.Exp(-offset * offset / (width * 2 * width)) * Amplitude);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0;
        }

        public override Dictionary<string, double> GetParameters()
        {
            var retValue = new Dictionary<string, Double>();
            retValue.Add("Amplitude", Amplitude);
            retValue.Add("Sigma", sigma);
            retValue.Add("Mean", center);
            retValue.Add("Baseline", baseline);
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// All four keys are looked up before any field changes, so a missing key throws and leaves
        /// the current parameters intact.
        /// </summary>
        public override void SetParameters(Dictionary<string, double> parameters)
        {
            if (!parameters.TryGetValue("Amplitude", out Double amplitude))
            {
                throw new ArgumentException("Failed to find the Amplitude in " + "Gaussian::" + "SetParameters.");
            }
            if (!parameters.TryGetValue("Sigma", out Double width))
            {
                throw new ArgumentException("Failed to find the Sigma in " + "Gaussian::" + "SetParameters.");
            }
            if (!parameters.TryGetValue("Mean", out Double mean))
            {
                throw new ArgumentException("Failed to find the Mean in " + "Gaussian::" + "SetParameters.");
            }
            if (!parameters.TryGetValue("Baseline", out Double baseLine))
            {
                throw new ArgumentException("Failed to find the Baseline in " + "Gaussian::" + "SetParameters.");
            }
            Amplitude = amplitude;
            baseline = baseLine;
            center = mean;
            sigma = width;
            return;
        }
    }
}
