/*
 * Provides numeric routines for spectra and plain data. These include min, max and mean,
 * convolution, interferogram and spectrum transforms, phase correction, scalar, unary and binary
 * spectrum math, derivatives, resampling, transmission and absorbance, smoothing, envelope,
 * apodization, curve fits, stitching, and resolution and refractive index conversions. Most
 * spectrum methods work on caller-supplied SpectrumStruct objects and return an OperationResult.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface ILibraryMath
    {
        /// <summary>
        /// The minimum and maximum come back through the two ref arguments, and the return value
        /// reports the outcome.
        /// </summary>
        OperationResult CalculateMinMax(IList<float> data, ref float minValue, ref float maxValue);

        /// <summary>
        /// The unsafe overload takes a raw pointer and an explicit length; the IList overload below
        /// takes the data's own length.
        /// </summary>
        unsafe float CalculateMean(float* data, uint length);

        float CalculateMean(IList<float> data);

        /// <summary>
        /// Returns the result as a new IList rather than writing into the input.
        /// </summary>
        IList<float> Convolve(IList<float> data, IList<float> kernel, ConvolutionType type);

        int GetNearestHigherPowerOfTwo(uint value);

        /// <summary>
        /// The three float terms give the phase error to apply, and the interferogramBuffer
        /// receives the output.
        /// </summary>
        OperationResult CalculateInterferogram
        (
            SpectrumStruct spectrum, SpectrumStruct interferogramBuffer, float phaseError_0,
            float phaseError_1, float phaseError_2
        );

        OperationResult CalculateSpectrum(SpectrumStruct interferogram, SpectrumStruct spectrum, FTSInstrumentSettings instrumentSettings, FTSAcquisitionSettings acquisitionSettings);

        OperationResult PhaseCorrectInterferogram
        (
            SpectrumStruct interferogram, float phaseResolution,
            float minWavenr, float maxWavenr
        );

        OperationResult AddScalar(SpectrumStruct spectrum, float scalar);

        OperationResult MultiplyScalar(SpectrumStruct spectrum, float scalar);

        OperationResult LogSpectrum(SpectrumStruct spectrum, double @base);

        OperationResult PowSpectrum(SpectrumStruct spectrum, double power);

        OperationResult InvertSpectrum(SpectrumStruct spectrum);

        /// <summary>
        /// specToAverageNum sets how many spectra the rolling average spans.
        /// </summary>
        OperationResult UpdateRollingSpectrumAverage(SpectrumStruct spectrum1, SpectrumStruct spectrum2, uint specToAverageNum);

        /// <summary>
        /// These three share SpectrumMathOperator, so one operator enum serves the unary,
        /// two-spectrum and spectrum-with-scalar forms.
        /// </summary>
        OperationResult SpectrumUnaryMath(SpectrumStruct spectrum, SpectrumMathOperator mathOperator);

        OperationResult SpectrumBinaryMath(SpectrumStruct spectrum1, SpectrumStruct spectrum2, SpectrumMathOperator mathOperator);

        OperationResult SpectrumScalarMath(SpectrumStruct spectrum, float scalar, SpectrumMathOperator mathOperator);

        OperationResult CalculateDerivative(SpectrumStruct spectrum, uint order, DerivativeType type);

        /// <summary>
        /// With one extra argument, a list of double or float points picks one of the first two
        /// overloads, and a single number converts to double and picks the factor overload. The
        /// startIndex and indexStep form needs two ints.
        /// </summary>
        OperationResult ResampleSpectrum(SpectrumStruct spectrum, IList<double> newSamplePoints);

        OperationResult ResampleSpectrum(SpectrumStruct spectrum, IList<float> newSamplePoints);

        OperationResult ResampleSpectrum(SpectrumStruct spectrum, int startIndex, int indexStep);

        OperationResult ResampleSpectrum(SpectrumStruct spectrum, double factor);

        /// <summary>
        /// Both results are written to the separate result spectrum, with the sample and background
        /// passed as inputs.
        /// </summary>
        OperationResult CalculateTransmissionSampleAndBackground(SpectrumStruct sample, SpectrumStruct background, SpectrumStruct result);
        OperationResult CalculateAbsorbanceSampleAndBackground(SpectrumStruct sample, SpectrumStruct background, SpectrumStruct result);

        OperationResult ConvertToAbsorbance(SpectrumStruct transmissionSpectrum, SpectrumStruct result);
        OperationResult ConvertToTransmission(SpectrumStruct absorbanceSpectrum, SpectrumStruct result);

        OperationResult MinSpectrum(SpectrumStruct spectrum1, SpectrumStruct spectrum2);

        OperationResult MaxSpectrum(SpectrumStruct spectrum1, SpectrumStruct spectrum2);

        /// <summary>
        /// The smoothing type and its two parameters are plain ints, and lowIndex and highIndex
        /// bound the section smoothed.
        /// </summary>
        OperationResult SmoothSpectrum(SpectrumStruct spectrum, int typeOfSmooth, int firstParameter, int secondParameter, uint lowIndex, uint highIndex);

        OperationResult CalculateEnvelope(SpectrumStruct source, SpectrumStruct destination);

        OperationResult Apodization(SpectrumStruct destination, int type);

        OperationResult UnwrapSpectrum(SpectrumStruct spectrum);

        OperationResult ZeroOutSpectrum(SpectrumStruct destination, uint lowIndex, uint highIndex);

        /// <summary>
        /// Returns a new double array from an enumerable, instead of working on a SpectrumStruct.
        /// </summary>
        Double[] SmoothData(IEnumerable<double> data, int type, int param1, int param2);

        OperationResult FitGaussian(SpectrumStruct spectrum, uint startIdx, uint stopIdx, GaussianFitResult result);

        OperationResult FitLorentzian(SpectrumStruct spectrum, uint startIdx, uint stopIdx, LorentzianFitResult result);

        /// <summary>
        /// One overload returns the coefficients as an array from x and y data; the other fits an
        /// index range of a spectrum into a PolynomialFitResult.
        /// </summary>
        double[] FitPolynomial(IEnumerable<double> xData, IEnumerable<double> yData, uint polyOrder);

        OperationResult FitPolynomial(SpectrumStruct spectrum, uint startIdx, uint stopIdx, uint polyOrder, PolynomialFitResult result);

        OperationResult StitchSpectra(SpectrumStruct outputSpectrum, SpectrumStruct term1, SpectrumStruct term2, int stitchOption);

        /// <summary>
        /// The calculateFFT flag is marshalled as a single byte.
        /// </summary>
        OperationResult DifferenceInOPD(SpectrumStruct outputSpectrum, SpectrumStruct term1, SpectrumStruct term2, [MarshalAs(UnmanagedType.U1)] bool calculateFFT);

        /// <summary>
        /// The wavelength is needed because a fixed wavenumber step covers a wider wavelength step
        /// at longer wavelengths. The terahertz and electronvolt forms take none, since those units
        /// scale linearly with wavenumber.
        /// </summary>
        double ConvertResolutionInWaveNumberToNanometerAirPeckAndReeder(double resolutionInWavenumbers, double wavelengthInNanometerAir);

        double ConvertResolutionInWaveNumberToNanometerAirCiddor(double resolutionInWavenumbers, double wavelengthInNanometerAir, double atmPressure_hPa, double airTemp_c, double relativeHumididty_perc);

        double ConvertResolutionInWaveNumberToNanometerVac(double resolutionInWavenumbers, double wavelengthInNanometerVac);

        double ConvertResolutionInWaveNumberToTeraHertz(double resolutionInWavenumbers);

        double ConvertResolutionInWaveNumberToElectronVolts(double resolutionInWavenumbers);

        /// <summary>
        /// The two refractive index queries differ in whether the input wavelength is given in
        /// vacuum or in air.
        /// </summary>
        double GetRefractiveIndexOfAir_PeckAndReeder(double wavelengthInNanometersVacuum);

        double GetRefractiveIndexOfAirAtAirWavelength_PeckAndReeder(double wavelengthInNanometersAir);
    }
}
