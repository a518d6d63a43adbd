using RalleLin.Data;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// Class encapsulates a reference spectrum, which is a gas absorption spectrum intended to treated as a calibrated source (e.g. a gas cell).
    /// </summary>
    public class GeneralReference : ReferenceSpectrum
    {
        public GeneralReference()
            : base()
        {
        }

        public GeneralReference(uint length)
            : base(length)
        {
        }

        public GeneralReference(SpectrumBase s)
            : base(s)
        {
        }

        /// <summary>
        /// Copies through the SpectrumBase constructor so that the clone keeps the GeneralReference
        /// type.
        /// </summary>
        public override ISpectrum Clone()
        {
            return new GeneralReference(this);
        }

        public override string ReferenceTypeName
        {
            get
            {
                // A fixed display name shared by every general reference, whatever gas or cell it
                // holds.
                return "Reference Spectrum";
            }
        }

    }

}
