/*
 * Wraps one reference spectrum together with the per-reference settings a fit reads, and loads the
 * spectrum's data only when it is first requested.
 */
namespace RalleLin.Spectroscopy.Fit
{
    /// <summary>
    /// Used to specify an input reference to ReferenceFit
    /// </summary>
    public class ReferenceInFit
    {
        private ReferenceSpectrum m_data;
        public ReferenceInFit(ReferenceSpectrum refData)
        {
            // By default the coefficient is left out of the fit and the shift is fixed.
            // Temperature, Pressure, Resolution and WavelengthRange stay null until they are set.
            FitCoefficient = false;
            Name = string.Empty;
            TypeStr = string.Empty;
            Comment = string.Empty;
            ShiftOption = NonLinearOption.No;
            ChemicalInfo = new MoleculeInfo();

            m_data = refData;
        }

        public bool FitCoefficient { get; set; }
        public NonLinearOption ShiftOption { get; set; }
        public string Name { get; set; }
        public string TypeStr { get; set; }
        public string Temperature { get; set; }
        public string Pressure { get; set; }
        public string Resolution { get; set; }
        public MoleculeInfo ChemicalInfo { get; set; }
        public string Comment { get; set; }
        public string WavelengthRange { get; set; }

        public ISpectrum GetSpectrum()
        {
            // Loads on the first call; later calls return the same loaded object.
            if (m_data.IsLoaded == false)
                m_data.Load();
            return m_data;
        }
    }
}
