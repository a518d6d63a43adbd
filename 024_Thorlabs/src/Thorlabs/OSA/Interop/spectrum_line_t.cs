/*
 * Describes one spectral line by its wavenumber, line strength, lower energy level, and its air
 * and self broadening and pressure-shift values.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct spectrum_line_t
    {
        public double wavenumber;

        public double lineStrength;

        public double lowerEnergyLevel;

        public double airBroadenedHalfWidth;

        public double selfBroadenedHalfWidth;

        public double airBroadeningCoefficient;

        public double airBroadenedPressureShift;
    }
}
