/*
 * Converts between wavelengths and wavenumber shifts relative to a laser wavelength using 1e7/x,
 * with sign choosing the shift direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.SharedUtils.TraceLog;

namespace Thorlabs.CodedAperture.Calibration
{
    public static class UnitConverter
    {
        public static Func<IEnumerable<double>, double, int, IEnumerable<double>> ConvertWavenumbersToWavelenthsChecked = (wavenumbers, laser, sign) => wavenumbers.Select(x => 10000000.0 / (10000000.0 / laser + sign * x));
        /// <summary>
        /// Laser 785, x 800 and sign -1 give about 238.85, and the inverse maps that back to 800.
        /// </summary>
        public static Func<IEnumerable<double>, double, int, IEnumerable<double>> ConvertWavelenthsToWavenumbersChecked = (wavelengths, laser, sign) => wavelengths.Select(x => sign * (10000000.0 / x - 10000000.0 / laser));
    }
}
