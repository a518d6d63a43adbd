/*
 * Exposes spectrum arithmetic, spectrum conversions and unit conversions by forwarding each call
 * to a native function on Module1. Spectrum methods turn each SpectrumStruct into a spectrum_t
 * pointer with Contents() and pass it, with the other arguments, to the native call; the native
 * int status is wrapped in an OperationResult. Whether a spectrum is changed in place or written
 * to a separate result argument depends on the native function. Methods that return a plain number
 * call the native function and then GC.KeepAlive(this). The IList<float> entry points take the
 * native path only when the list is an ArrayWrapper: CalculateMinMax falls back to a managed loop,
 * while CalculateMean throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteTia
{
    public partial class LibraryMath : ILibraryMath
    {
        #region ILibraryMath Members

        /// <summary>
        /// Min and max come back through the ref arguments. An ArrayWrapper is routed to its own
        /// overload; any other list is scanned in managed code, and that path always returns code
        /// 0.
        /// </summary>
        public virtual  OperationResult CalculateMinMax(IList<float> data, ref float minValue, ref float maxValue)
        {
            ArrayWrapper nativeData = data as ArrayWrapper;

            if (null != nativeData)
            {
                // The explicit cast makes overload resolution pick the ArrayWrapper overload
                // instead of re-entering this IList one.
                return CalculateMinMax((ArrayWrapper)data, ref minValue, ref maxValue);
            }

            // Seeding with the opposite extremes lets the first element replace both.
            // float.MinValue is the most negative float, not the smallest positive one. For an
            // empty list the loop never runs, so the caller gets min = float.MaxValue, max =
            // float.MinValue and code 0.
            minValue = float.MaxValue;
            maxValue = float.MinValue;

            // Example: {3, -1, 2} gives min -1 after the second element and max 3 after the first,
            // in one pass.
            foreach (float loopVariable in data)
            {
                minValue = Math.Min(minValue, loopVariable);
                maxValue = Math.Max(maxValue, loopVariable);
            }

            return new OperationResult(0);
        }

        /// <summary>
        /// Passes the raw pointer and length straight to the native mean. The caller must keep the
        /// memory fixed and valid for length floats for the whole call.
        /// </summary>
        public virtual unsafe float CalculateMean(float* data, uint length)
        {
            
            float result = Module1.FTS_CalculateMean(data, length);
            

            // GC.KeepAlive(this) keeps this instance reachable until the native call has returned;
            // the other number-returning wrappers do the same.
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// A null list and a non-ArrayWrapper list both end in ArgumentException rather than
        /// ArgumentNullException, because the as-cast yields null in both cases.
        /// </summary>
        public virtual float CalculateMean(IList<float> data)
        {
            ArrayWrapper nativeData = data as ArrayWrapper;

            if (null != nativeData)
            {
                return CalculateMean(nativeData);
            }

            throw new ArgumentException("Calculate mean is only available using native data.");
        }

        private unsafe float CalculateMean(ArrayWrapper data)
        {
            
            // ViewData() supplies the wrapper's native buffer, and Length supplies its element
            // count.
            float result = Module1.FTS_CalculateMean(data.ViewData(), data.Length);
            

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The uint result is cast to int. In the default unchecked context, a result of 2^31
        /// (2147483648) or more comes back negative; for example, 2^31 becomes -2147483648.
        /// </summary>
        public virtual int GetNearestHigherPowerOfTwo(uint value)
        {
            
            uint result = Module1.FTS_GetNearestHigherPowerOfTwo(value);
            

            GC.KeepAlive(this);
            return (int)result;
        }

        /// <summary>
        /// spectrum is passed as the first pointer and interferogramBuffer as the second. The three
        /// phase error terms are passed through unchanged.
        /// </summary>
        public virtual unsafe OperationResult CalculateInterferogram(SpectrumStruct spectrum, SpectrumStruct interferogramBuffer, float phaseError_0, float phaseError_1, float phaseError_2)
        {
            spectrum_t* spectrumPtr = spectrum.Contents();

            spectrum_t* resultPtr = interferogramBuffer.Contents();

            return new OperationResult(Module1.FTS_CalculateInterferogram(spectrumPtr, resultPtr, phaseError_0, phaseError_1, phaseError_2));
        }

        public virtual unsafe OperationResult CalculateSpectrum(SpectrumStruct interferogram, SpectrumStruct spectrum, FTSInstrumentSettings instrumentSettings, FTSAcquisitionSettings acquisitionSettings)
        {
            spectrum_t* interferogramPtr = interferogram.Contents();

            spectrum_t* spectrumPtr = spectrum.Contents();

            // Both settings objects are passed as their ViewData() views, and the final argument
            // is a fixed 0.
            return new OperationResult(Module1.FTS_CalculateSpectrum_ext(interferogramPtr, spectrumPtr, instrumentSettings.ViewData(), acquisitionSettings.ViewData(), 0L));
        }

        public virtual unsafe OperationResult AddScalar(SpectrumStruct spectrum, float scalar)
        {
            return new OperationResult(Module1.FTS_AddScalar(spectrum.Contents(), scalar));
        }

        public virtual unsafe OperationResult MultiplyScalar(SpectrumStruct spectrum, float scalar)
        {
            return new OperationResult(Module1.FTS_MultiplyScalar(spectrum.Contents(), scalar));
        }

        public virtual unsafe OperationResult LogSpectrum(SpectrumStruct spectrum, double @base)
        {
            return new OperationResult(Module1.FTS_LogSpectrum(spectrum.Contents(), @base));
        }

        public virtual unsafe OperationResult PowSpectrum(SpectrumStruct spectrum, double power)
        {
            return new OperationResult(Module1.FTS_PowSpectrum(spectrum.Contents(), power));
        }

        public virtual unsafe OperationResult InvertSpectrum(SpectrumStruct spectrum)
        {
            return new OperationResult(Module1.FTS_InvertSpectrum(spectrum.Contents()));
        }

        /// <summary>
        /// spectrum1 and spectrum2 go in that order, together with the count specToAverageNum.
        /// </summary>
        public virtual unsafe OperationResult UpdateRollingSpectrumAverage(SpectrumStruct spectrum1, SpectrumStruct spectrum2, uint specToAverageNum)
        {
            return new OperationResult(Module1.FTS_UpdateRollingSpectrumAverage(spectrum1.Contents(), spectrum2.Contents(), specToAverageNum));
        }

        /// <summary>
        /// Rejects null before Contents() is called; SpectrumScalarMath does the same, and no other
        /// spectrum method here checks. The operator is cast by numeric value, so each
        /// SpectrumMathOperator must share its number with the math_operator member it stands for.
        /// </summary>
        public virtual unsafe OperationResult SpectrumUnaryMath(SpectrumStruct spectrum, SpectrumMathOperator mathOperator)
        {
            if (null == spectrum)
                throw new ArgumentNullException("spectrum", "The spectrum to spectrum unary math was null.");

            return new OperationResult(Module1.FTS_SpectrumUnaryMath(spectrum.Contents(), (math_operator)mathOperator));
        }

        public virtual unsafe OperationResult SpectrumScalarMath(SpectrumStruct spectrum, float scalar, SpectrumMathOperator mathOperator)
        {
            if (null == spectrum)
                throw new ArgumentNullException("spectrum", "The spectrum to spectrum scalar math was null.");

            return new OperationResult(Module1.FTS_SpectrumScalarMath(spectrum.Contents(), scalar, (math_operator)mathOperator));
        }

        /// <summary>
        /// Index-based overload: startIndex and indexStep go to the index resampler. The double
        /// overload below resamples by a factor instead.
        /// </summary>
        public virtual unsafe OperationResult ResampleSpectrum(SpectrumStruct spectrum, int startIndex, int indexStep)
        {
            return new OperationResult(Module1.FTS_ResampleSpectrum_Index(spectrum.Contents(), startIndex, indexStep));
        }

        public virtual unsafe OperationResult ResampleSpectrum(SpectrumStruct spectrum, double factor)
        {
            return new OperationResult(Module1.FTS_ResampleSpectrum(spectrum.Contents(), factor));
        }

        /// <summary>
        /// The _2 native variants take sample, background and a third result spectrum. The _1
        /// variants, used by ConvertToAbsorbance and ConvertToTransmission, take one input followed
        /// by the result.
        /// </summary>
        public virtual unsafe OperationResult CalculateTransmissionSampleAndBackground(SpectrumStruct sample, SpectrumStruct background, SpectrumStruct result)
        {
            return new OperationResult(Module1.FTS_CalculateTransmission_2(sample.Contents(), background.Contents(), result.Contents()));
        }

        public virtual unsafe OperationResult CalculateAbsorbanceSampleAndBackground(SpectrumStruct sample, SpectrumStruct background, SpectrumStruct result)
        {
            return new OperationResult(Module1.FTS_CalculateAbsorbance_2(sample.Contents(), background.Contents(), result.Contents()));
        }

        public virtual unsafe OperationResult ConvertToAbsorbance(SpectrumStruct transmissionSpectrum, SpectrumStruct result)
        {
            return new OperationResult(Module1.FTS_CalculateAbsorbance_1(transmissionSpectrum.Contents(), result.Contents()));
        }

        public virtual unsafe OperationResult ConvertToTransmission(SpectrumStruct absorbanceSpectrum, SpectrumStruct result)
        {
            return new OperationResult(Module1.FTS_CalculateTransmission_1(absorbanceSpectrum.Contents(), result.Contents()));
        }

        /// <summary>
        /// MinSpectrum and MaxSpectrum pass only the two spectra; there is no separate result
        /// argument.
        /// </summary>
        public virtual unsafe OperationResult MinSpectrum(SpectrumStruct spectrum1, SpectrumStruct spectrum2)
        {
            return new OperationResult(Module1.FTS_MinSpectrum(spectrum1.Contents(), spectrum2.Contents()));
        }

        public virtual unsafe OperationResult MaxSpectrum(SpectrumStruct spectrum1, SpectrumStruct spectrum2)
        {
            return new OperationResult(Module1.FTS_MaxSpectrum(spectrum1.Contents(), spectrum2.Contents()));
        }

        public virtual unsafe OperationResult SmoothSpectrum(SpectrumStruct spectrum, int typeOfSmooth, int firstParameter, int secondParameter, uint lowIndex, uint highIndex)
        {
            return new OperationResult(Module1.FTS_Smooth(spectrum.Contents(), typeOfSmooth, firstParameter, secondParameter, lowIndex, highIndex));
        }

        public virtual unsafe OperationResult Apodization(SpectrumStruct destination, int type)
        {
            return new OperationResult(Module1.FTS_Apodization(destination.Contents(), type));
        }

        public virtual unsafe OperationResult ZeroOutSpectrum(SpectrumStruct destination, uint lowIndex, uint highIndex)
        {
            return new OperationResult(Module1.FTS_ZeroOutSpectrum(destination.Contents(), lowIndex, highIndex));
        }

        /// <summary>
        /// stitchOption is converted to STITCH_OPTION as-is, so whatever int the caller passes
        /// reaches the native call.
        /// </summary>
        public virtual unsafe OperationResult StitchSpectra(SpectrumStruct outputSpectrum, SpectrumStruct term1, SpectrumStruct term2, int stitchOption)
        {
            return new OperationResult(Module1.FTS_StitchSpectra(outputSpectrum.Contents(), term1.Contents(), term2.Contents(), (STITCH_OPTION)stitchOption));
        }

        /// <summary>
        /// Here and in StitchSpectra the output spectrum comes first, unlike the conversion methods
        /// above, where the result comes last.
        /// </summary>
        public virtual unsafe OperationResult DifferenceInOPD(SpectrumStruct outputSpectrum, SpectrumStruct term1, SpectrumStruct term2, bool calculateFFT)
        {
            return new OperationResult(Module1.FTS_DifferenceInOPD_nm(outputSpectrum.Contents(), term1.Contents(), term2.Contents(), calculateFFT));
        }

        /// <summary>
        /// The resolution and refractive-index methods differ only in which native function they
        /// call and which arguments they forward. Each returns the native double as-is.
        /// </summary>
        public virtual double ConvertResolutionInWaveNumberToNanometerAirPeckAndReeder(double resolutionInWavenumbers, double wavelengthInNanometerAir)
        {
            
            double result = Module1.FTS_ConvertResolution_WaveNumber_To_nm_air_PeckAndReeder(resolutionInWavenumbers, wavelengthInNanometerAir);
            
            GC.KeepAlive(this);
            return result;
        }

        public virtual double ConvertResolutionInWaveNumberToNanometerAirCiddor(double resolutionInWavenumbers, double wavelengthInNanometerAir, double atmPressure_hPa, double airTemp_c, double relativeHumididty_perc)
        {
            double result = Module1.FTS_ConvertResolution_WaveNumber_To_nm_air(resolutionInWavenumbers, wavelengthInNanometerAir, atmPressure_hPa, airTemp_c, relativeHumididty_perc);

            GC.KeepAlive(this);
            return result;
        }

        public virtual double ConvertResolutionInWaveNumberToNanometerVac(double resolutionInWavenumbers, double wavelengthInNanometerVac)
        {
            double result = Module1.FTS_ConvertResolution_WaveNumber_To_nm_vac(resolutionInWavenumbers, wavelengthInNanometerVac);
            
            GC.KeepAlive(this);
            return result;
        }

        public virtual double ConvertResolutionInWaveNumberToTeraHertz(double resolutionInWavenumbers)
        {
            double result = Module1.FTS_ConvertResolution_WaveNumber_To_THz(resolutionInWavenumbers);
            
            GC.KeepAlive(this);
            return result;
        }

        public virtual double ConvertResolutionInWaveNumberToElectronVolts(double resolutionInWavenumbers)
        {
            double result = Module1.FTS_ConvertResolution_WaveNumber_To_eV(resolutionInWavenumbers);
            
            GC.KeepAlive(this);
            return result;
        }

        public virtual double GetRefractiveIndexOfAir_PeckAndReeder(double wavelengthInNanometersVacuum)
        {
            double result = Module1.FTS_GetRefractiveIndexOfAir_PeckAndReeder(wavelengthInNanometersVacuum);
            
            GC.KeepAlive(this);
            return result;
        }

        public virtual double GetRefractiveIndexOfAirAtAirWavelength_PeckAndReeder(double wavelengthInNanometersAir)
        {
            double result = Module1.FTS_GetRefractiveIndexOfAirAtAirWavelength_PeckAndReeder(wavelengthInNanometersAir);
            
            GC.KeepAlive(this);
            return result;
        }

        #endregion
    }
}
