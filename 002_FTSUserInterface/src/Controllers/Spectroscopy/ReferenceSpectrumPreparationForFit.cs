/*
 * Turns a reference spectrum into an absorbance reference that can be fitted against a measured
 * spectrum. Absorbance references pass through unchanged, and transmittance references are
 * converted directly. Cross sections are scaled by a number column, gas number density times
 * AbsorberPathLength. When ConvolveWithInstrumentFunction is set, they are also convolved with a
 * sinc kernel whose width comes from the measured spectrum's optical path difference range.
 */
using System;
using System.Linq;

using RalleLin;
using RalleLin.Data;
using RalleLin.Spectroscopy;
using FTSUserInterface.Dialogs.MathOperations;
using RalleLin.TraceMath;

namespace FTSUserInterface.Controllers.Spectroscopy
{
    internal sealed class ReferenceSpectrumPreparationForFit
    {
        /// <summary>
        /// Only the measured spectrum is kept here; convolution stays off and the path length stays
        /// 1.0 until the properties are changed.
        /// </summary>
        public ReferenceSpectrumPreparationForFit(ISpectrum measuredSpectrum)
        {
            if (null == measuredSpectrum)
            {
                throw new ArgumentNullException("measuredSpectrum", "Cannot prepare the references for a fit if the measured spectrum is null.");
            }

            _measuredSpectrum = measuredSpectrum;
            ConvolveWithInstrumentFunction = false;
            AbsorberPathLength = 1.0;
        }

        public bool ConvolveWithInstrumentFunction { get; set; }

        public double AbsorberPathLength { get; set; }

        public ReferenceSpectrum GetAbsorbanceSpectrum(ReferenceSpectrum inputReference)
        {
            if (null == inputReference)
            {
                throw new ArgumentNullException("inputReference", "Cannot calculate an absorbance spectrum from a null input reference.");
            }

            // The type check runs first, so an absorbance reference comes back as the same
            // instance and is never convolved.
            if (SpectrumType.AbsorbanceSpectrum == inputReference.Type)
            {
                return inputReference;
            }

            // Only cross sections go through convolution; transmittance references are converted
            // without it.
            if (inputReference is TransmittanceReference)
            {
                return AbsorbanceReference.Create(inputReference as TransmittanceReference);
            }

            if (inputReference is CrossSection)
            {
                return CalculateAbsorbanceSpectrum(inputReference as CrossSection);
            }

            throw new ArgumentException("Cannot calculate an absorbance spectrum from an input reference of type: " + inputReference.Type.ToString(), "inputReference");
        }

        private static PhysicalValue GetPartialPressure(CrossSection xc)
        {
            // A partial pressure at or below 0.001 hPa is taken as unset, and the total pressure
            // is used instead. Example: a partial pressure of 0 gives xc.Pressure.
            if (xc.PartialPressure_hPa <= 0.001)
            {
                return new PhysicalValue(xc.Pressure, new HectoPascals());
            }

            return new PhysicalValue(xc.PartialPressure_hPa, new HectoPascals());
        }

        private ReferenceSpectrum CalculateAbsorbanceSpectrum(CrossSection xc)
        {
            double numberDensity = GetNumberDensity(xc);
            double numberColumn = GetNumberColumn(numberDensity);

            var result = AbsorbanceReference.Create(xc, numberColumn);

            if(ConvolveWithInstrumentFunction)
            {
                Convolve(ref result);
            }

            return result;
        }

        private double GetNumberColumn(double density)
        {
            // Path lengths below 0.001, including zero and negative ones, fall back to a factor of
            // 1. Example: 0 gives the density itself, and 10 gives ten times it.
            if (AbsorberPathLength < 0.001)
            {
                return (1.0 * density);
            }

            return AbsorberPathLength * density;
        }

        private static double GetNumberDensity(CrossSection xc)
        {
            // Without a positive molecular weight, the fixed 2.5e+19 is returned instead of a
            // calculated density.
            if (xc.ChemicalInformation.MolecularWeight > 0.0)
            {
                var thermodynamicCalculator = new RalleLin.Physics.ThermodynamicCalculator
                {
                    TotalPressureInHectoPascals = xc.Pressure
                };

                thermodynamicCalculator.AddGas(GetPartialPressure(xc), xc.ChemicalInformation.MolecularWeight);

                return thermodynamicCalculator.GetNumberDensityOfGas(0);
            }

            return 2.5e+19;
        }

        private void Convolve(ref AbsorbanceReference reference)
        {
            // The kernel needs the OPD range of an FTSpectrum; any other measured spectrum leaves
            // the reference unconvolved.
            var fts = _measuredSpectrum as FTSpectrum;

            if(null != fts)
            {
                var kernel = GenerateInstrumentFunction(fts, reference);
                DoConvolution(ref reference, kernel);
            }
        }

        private static void DoConvolution(ref AbsorbanceReference reference, TraceData kernel)
        {
            // A CalculationFailureException is swallowed and the reference is returned as it
            // stands; other exceptions propagate.
            try
            {
                // The same wrapper is set as both input and output, so the convolution result
                // replaces the data it read.
                var traceMathData = TraceDataWithArray.Wrap(reference);
                var convolutionCalculator = new RalleLin.TraceMath.Convolve(kernel);
                convolutionCalculator.SetInput(traceMathData);
                convolutionCalculator.SetOutput(traceMathData);
                convolutionCalculator.DoOperation(new TraceMathSettings(null, DisplayView.Spectrum));
            }
            catch(CalculationFailureException)
            {
            }
        }

        private static TraceData GenerateInstrumentFunction(FTSpectrum osaSpectrum, AbsorbanceReference referenceToMatch)
        {
            double wavenumberResolution = CalculateWavenumberResolution(osaSpectrum);
            // The kernel FWHM is 1.207 times the resolution: a resolution of 0.5 gives 0.6035.
            double fwhmOfSincFunction = 1.207 * wavenumberResolution;
            var kernelGenerator = new ConvolutionKernelGenerator(referenceToMatch);
            return kernelGenerator.GenerateKernel(ConvolutionKernelType.Sinc, fwhmOfSincFunction);
        }

        private static double CalculateWavenumberResolution(FTSpectrum osaSpectrum)
        {
            // The resolution is the reciprocal of the OPD span, so a span of 2 gives 0.5; a zero
            // or negative span falls back to 1.0.
            double OPD = osaSpectrum.OPDMax - osaSpectrum.OPDMin;

            if (OPD < double.Epsilon)
            {
                return 1.0;
            }

            return (1.0 /OPD);
        }

        private ISpectrum _measuredSpectrum;
    }
}
