using System;
using System.Collections.Generic;
using RalleLin.Data;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// A reference of the absorbance for a spectroscopy application
    /// </summary>
    public class AbsorbanceReference : ReferenceWithAbsorptionInPath
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AbsorbanceReference()
        : base()
        {
            // The file name starts empty so a new reference has no file associated.
            m_fileName = string.Empty;
            spectralData.type = (int)SpectrumType.AbsorbanceSpectrum;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="s"></param>
        public AbsorbanceReference(SpectrumBase s)
        : base(s)
        {
            spectralData.type = (int)SpectrumType.AbsorbanceSpectrum;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public AbsorbanceReference(double[] x, double[] y)
        : base(x, y)
        {
            spectralData.type = (int)SpectrumType.AbsorbanceSpectrum;
        }

        /// <summary>
        /// Returns a deep copy of this instance.
        /// </summary> 
        public override RalleLin.ISpectrum Clone()
        {
            // The copy constructor does not carry path length and partial pressure, so they are
            // copied here.
            AbsorbanceReference clone = new AbsorbanceReference(this);
            clone.PathLength_cm = this.PathLength_cm;
            clone.PartialPressure_hPa = this.PartialPressure_hPa;

            return clone;
        }

        /// <summary>
        /// Convert a cross section into an absorbance reference.
        /// </summary>
        /// <param name="absorptionCrossSection"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public static AbsorbanceReference Create(CrossSection absorptionCrossSection, double column)
        {
            // The output takes the wavelength axis and length of the cross section; its values are
            // overwritten below.
            AbsorbanceReference output = new AbsorbanceReference(absorptionCrossSection);

            // The absorbance coefficient.
            IList<float> alpha = absorptionCrossSection.Value;

            // Regeneration of the absorbance reference. From formula alpha = 1/log10 * opticalDensity / path_length * Loschmidt / Boltzmann * T / P
            // reverse this formula to get opticalDensity = alpha * log10 * path_length * Boltzmann / Loschmidt / T / P * P
            // opticalDensity=alphaMonoAbs/logBase*column 
            double logInverse = 1.0 / Math.Log(10.0);
            // Natural-log coefficient times column gives optical density in base e, and dividing
            // by ln 10 converts to base 10. Example: alpha 0.5 and column 2 give 1/2.3026, about
            // 0.434.
            for (int i = 0; i < output.Length; i++)
            {
                double absValue = column * alpha[i];
                output.Value[i] = (float)(absValue * logInverse);
            }

            // reset the partial pressure and name of the result of the operation
            output.PartialPressure_hPa = absorptionCrossSection.PartialPressure_hPa;
            output.IsUserAdded = true;
            // The result is a derived absorbance, so its axis unit is reset to arbitrary.
            output.yAxisUnit = new ArbitraryUnit();
            output.ChemicalInformation = absorptionCrossSection.ChemicalInformation;

            return output;
        }

        /// <summary>
        /// Convert a transmittance reference to an absorbance reference.
        /// </summary>
        /// <param name="transmittanceSpectrum"></param>
        /// <returns></returns>
        public static AbsorbanceReference Create(TransmittanceReference transmittanceSpectrum)
        {
            AbsorbanceReference output = new AbsorbanceReference(transmittanceSpectrum);

            // Absorbance is calculated using the formula for the Beer-Lambert law
            IList<float> transmittance = transmittanceSpectrum.Value;

            // reverse this formula to get opticalDensity = -Log(Transmittance / 100)
            double unitFactor = transmittanceSpectrum.yAxisUnit == Unit.transmittance ? (1 / 100.0) : 1;
            for (int i = 0; i < output.Length; i++)
            {
                // A transmittance of zero gives +Infinity and a negative one gives NaN, both
                // stored as float.
                double absValue = -Math.Log10(transmittance[i] * unitFactor);
                output.Value[i] = (float)absValue;
            }

            // reset the partial pressure and name of the result of the operation
            output.PartialPressure_hPa = transmittanceSpectrum.PartialPressure_hPa;
            output.PathLength_cm = transmittanceSpectrum.PathLength_cm;
            output.IsUserAdded = true;
            output.yAxisUnit = new ArbitraryUnit();
            output.ChemicalInformation = transmittanceSpectrum.ChemicalInformation;

            return output;
        }

        /// <summary>
        /// The spectrum/reference type described by a string.
        /// </summary>
        public override string ReferenceTypeName
        {
            get { return "Absorbance Spectrum"; }
        }
    }
}
