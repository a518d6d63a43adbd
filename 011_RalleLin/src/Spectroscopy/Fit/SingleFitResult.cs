using System;

namespace RalleLin.Spectroscopy.Fit
{
    /// <summary>
    /// Type which holds one result for fitting one reference to the spectrum
    /// instances of this type returned by the FitResult object
    /// </summary>
    public struct SingleFitResult
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="name">the name of the reference this result corresponds to</param>
        /// <param name="coefficient">the coefficient the reference has been scaled with to fit best</param>
        /// <param name="shift">the shift added for best fit</param>
        public SingleFitResult(string name, PhysicalValue coefficient, double shift)
            :this()
        {
            Name = name;
            FitCoefficient = coefficient;
            Shift = shift;
            ScaledAndShiftedReference = null;
            ChemicalInfo = new MoleculeInfo();
        }

        public string Name { get; set; }

        public PhysicalValue FitCoefficient { get; set; }

        public string FormattedFitCoefficient
        {
            // Formats the coefficient using 4 as the precision argument.
            get { return Formatting.NumberFormat.FormatValue(FitCoefficient, 4); }
        }

        public double Shift { get; set; }

        public MoleculeInfo ChemicalInfo { get; set; }

        public ISpectrum ScaledAndShiftedReference { get; set; }
    }
}
