namespace SelteTia
{
    /// <summary>
    /// One absorption line as listed in HITRAN: position [cm-1], intensity [cm-1/(molecule cm-2)]
    /// at 296 K, broadened half widths [cm-1/atm], lower state energy [cm-1], temperature exponent,
    /// pressure shift [cm-1/atm] and isotopologue abundance.
    /// </summary>
    public class MolecularAbsorptionLine
    {
        public double wavenumber;

        public double lineStrength;

        public double airBroadenedHalfWidth;

        public double selfBroadenedHalfWidth;

        public double lowerEnergyLevel;

        public double airBroadeningCoefficient;

        public double airBroadenedPressureShift;

        public double abundance;
    }
}
