using System;

using RalleLin.Data;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// Transmittance Spectrum
    /// </summary>
    public class TransmittanceReference : ReferenceWithAbsorptionInPath
    {
        /// <summary>
        /// Create a Transmittance Spectrum
        /// </summary>
        public TransmittanceReference()
        {
            // Marks the shared spectral data as transmittance; every constructor sets this after
            // the base constructor, so it overrides whatever type the base or the copied contents
            // carried.
            spectralData.type = (int)SpectrumType.TransmissionSpectrum;
        }

        /// <summary>
        /// Create a Transmittance Spectrum with a given Spectrum
        /// </summary>
        /// <param name="contents">the data</param>
        public TransmittanceReference(SpectrumBase contents)
            : base(contents)
        {
            spectralData.type = (int)SpectrumType.TransmissionSpectrum;
        }

        /// <summary>
        /// Create a Transmittance Spectrum with given x and y array
        /// </summary>
        /// <param name="x">x axis</param>
        /// <param name="y">y axis</param>
        public TransmittanceReference(double[] x, double[] y)
            : base(x, y)
        {
            spectralData.type = (int)SpectrumType.TransmissionSpectrum;
        }

        /// <summary>
        /// IClonable interface
        /// </summary>
        /// <returns>clone of object TransmittanceReference</returns>
        public override ISpectrum Clone()
        {
            // The copy constructor takes only the spectral contents, so path length and partial
            // pressure are copied explicitly to keep the clone equivalent.
            TransmittanceReference copy = new TransmittanceReference(this);
            copy.PathLength_cm = PathLength_cm;
            copy.PartialPressure_hPa = PartialPressure_hPa;
            return copy;
        }

        /// <summary>
        /// Creates an Absorbtion Spectrum by using the properties of a given cross_section
        /// </summary>
        /// <param name="absorptionCrossSection">cross_section has to be calculated!</param>
        /// <param name="column"></param>
        /// <returns></returns>
        public static TransmittanceReference Create(CrossSection absorptionCrossSection, double column)
        {
            // The result takes its x axis and length from the cross section; only the y values are
            // replaced below.
            TransmittanceReference result = new TransmittanceReference(absorptionCrossSection);

            for (int iterIdx = 0; iterIdx < result.Length; iterIdx++)
            {
                // Beer-Lambert in percent: T = 100·exp(-column·σ). Example: column·σ = 1 gives
                // 100·e^-1 ≈ 36.8 %; a value of 0 gives 100 %.
                result.Value[iterIdx] = (float)(100.0 * Math.Exp(-column * absorptionCrossSection.Value[iterIdx]));
            }

            result.PartialPressure_hPa = absorptionCrossSection.PartialPressure_hPa;
            result.IsUserAdded = true;
            result.yAxisUnit = new Percent();
            result.ChemicalInformation = absorptionCrossSection.ChemicalInformation;

            return result;
        }

        /// <summary>
        /// Creates a Transmittance spectrum using the stats of a given AbsorptionSpectrum
        /// </summary>
        /// <param name="absorbanceSpectrum"></param>
        /// <returns></returns>
        public static TransmittanceReference Create(AbsorbanceReference absorbanceSpectrum)
        {
            TransmittanceReference result = new TransmittanceReference(absorbanceSpectrum);

            for (int iterIdx = 0; iterIdx < result.Length; iterIdx++)
            {
                // Absorbance is base 10: T = 100·10^(-A). Example: A = 1 gives 10 %, A = 2 gives 1
                // %, A = 0 gives 100 %.
                result.Value[iterIdx] = (float)(100.0 * Math.Pow(10, -absorbanceSpectrum.Value[iterIdx]));
            }

            result.PartialPressure_hPa = absorbanceSpectrum.PartialPressure_hPa;
            result.PathLength_cm = absorbanceSpectrum.PathLength_cm;
            result.IsUserAdded = true;
            result.yAxisUnit = new Percent();
            result.ChemicalInformation = absorbanceSpectrum.ChemicalInformation;

            return result;
        }

        public override string ReferenceTypeName
        {
            get
            {
                return "Transmittance Spectrum";
            }
        }
    }
}
