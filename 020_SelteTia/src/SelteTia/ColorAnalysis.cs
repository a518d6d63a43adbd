/*
 * Computes the chromaticity of a black body at a given temperature. The result-code overload sums
 * Planck radiance times the matching functions, and the value-returning overload wraps it and
 * turns failure into an exception.
 */
using System;

namespace SelteTia
{
    /// <summary>
    /// Chromaticity of the light of a black body (the Planckian locus).
    /// </summary>
    public class ColorAnalysis : IColorAnalysis
    {
        public virtual CIE1932Value Get1932XYFromTemperature(double temperatureInKelvin)
        {
            CIE1932Value value = new CIE1932Value();
            OperationResult result = Get1932XYFromTemperature(temperatureInKelvin, value);
            // Any failure here comes from the temperature, since value is never null.
            if (result.Failure)
            {
                throw new ArgumentOutOfRangeException("temperatureInKelvin", temperatureInKelvin, "The temperature must be positive.");
            }
            return value;
        }

        /// <summary>
        /// Planck's law weighted with the colour matching functions from 360 to 830 nm.
        /// </summary>
        public virtual OperationResult Get1932XYFromTemperature(double temperatureInKelvin, CIE1932Value value)
        {
            if (!(temperatureInKelvin > 0) || null == value)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            double X = 0, Y = 0, Z = 0;
            for (double nm = 360; nm <= 830; nm += 1)
            {
                // 1.4387769e7 is the second radiation constant in nm·K. Constant factors of
                // Planck's law are left out because x and y are ratios. The loop takes 471
                // samples, 1 nm apart.
                double radiance = Math.Pow(nm, -5) / (Math.Exp(1.4387769e7 / (nm * temperatureInKelvin)) - 1.0);
                double[] m = LibraryAnalysis.MatchingFunctions(nm);
                X += radiance * m[0];
                Y += radiance * m[1];
                Z += radiance * m[2];
            }
            value.x = X / (X + Y + Z);
            value.y = Y / (X + Y + Z);
            return new OperationResult(0);
        }
    }
}
