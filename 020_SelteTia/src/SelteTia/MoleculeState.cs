namespace SelteTia
{
    /// <summary>
    /// State of the absorbing gas for a cross section calculation.
    /// </summary>
    public class MoleculeState
    {
        public double MolecularMass_gPerMol { get; set; }

        public double PartialPressure_atm { get; set; }

        public double Pressure_atm { get; set; }

        public double Temperature_K { get; set; }
    }
}
