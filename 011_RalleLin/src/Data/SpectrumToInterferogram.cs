/*
 * Converts a Fourier-transform spectrum into a synthetic interferogram. Calculate first validates
 * the input with CheckSetup. It then derives a transform size from the OPD range and sampling
 * distance. CreateExtendedSpectrum places the original values into a zero-padded spectrum at
 * indices derived from the wavenumber limits. LibraryMath transforms that spectrum into a new
 * interferogram buffer. ScaleFinishedInterferogram then centres and scales the result to the
 * buffer's ADC range.
 */
using SelteTia;
using RalleLin.TraceMath;
using System;
using Math = System.Math;

namespace RalleLin.Data
{
    public class SpectrumToInterferogram
    {
        public SpectrumToInterferogram()
        { }

        public TraceData_Interferogram Calculate(TraceData_Spectrum originalSpectrum)
        {
            // Validation runs first, so the division by the sampling distance below never sees a
            // near-zero divisor.
            CheckSetup(originalSpectrum);
            LibraryMath converter = new LibraryMath();

            FTSpectrum ftOriginal = originalSpectrum.GetSpectrum() as FTSpectrum;
            if (null == ftOriginal)
            {
                throw new ArgumentException("The provided spectrum does not contain data which can be converted to an interferogram.");
            }
            double opdRange = ftOriginal.OPDMax - ftOriginal.OPDMin;
            // Number of samples spanning the OPD range, rounded up; for example, a range of 2
            // divided by 0.001 gives 2000.
            uint fullSpectrumLength = (uint)Math.Ceiling(opdRange / ftOriginal.SamplingDistance_cm_vac);
            
            int fullInterferogramLength = converter.GetNearestHigherPowerOfTwo(fullSpectrumLength);
            // The extended spectrum covers half the transform length.
            uint oneSidedInterferogramLength = (uint)fullInterferogramLength / 2;

            // Multiplying a wavenumber limit by the OPD range gives its index in the extended
            // spectrum. For example, with a range of 2, limits of 50 and 200 give minIdx 100 and
            // maxIdx round(401) = 401.
            int minIdx = (int)Math.Round(ftOriginal.XMinWavenr * opdRange);
            int maxIdx = (int)Math.Round(1 + ftOriginal.XMaxWavenr * opdRange);
            TraceData_Spectrum extendedSpectrum = CreateExtendedSpectrum(originalSpectrum, oneSidedInterferogramLength, minIdx, maxIdx);

            SpectrumBase extendSpectrumBase = extendedSpectrum.GetSpectrum() as SpectrumBase;
            TraceData_Interferogram interferogramBuffer = new TraceData_Interferogram((uint)fullInterferogramLength+64, false);
            SpectrumBase interferogramBase = interferogramBuffer.GetSpectrum() as SpectrumBase;
            // Calculation failures are reported through the OperationResult and turned into an
            // exception with its return code.
            OperationResult fftResult = converter.CalculateInterferogram(extendSpectrumBase.ViewData(), interferogramBase.ViewData(), 0.0f, 0.0f, 0.0f);
            if (fftResult.Failure)
            {
                throw new CalculationFailureException(string.Format("Failed to calculate interferogram from spectrum. Conversion failed, error given {0:D}", fftResult.ReturnCode));
            }
            // Scaling only happens after a successful transform.
            ScaleFinishedInterferogram(ref interferogramBuffer);
            return interferogramBuffer;
        }

        /// <summary>
        /// Rejects null, empty or non-FT input, a sampling distance near zero, and an OPD range
        /// below 0.01.
        /// </summary>
        private void CheckSetup(ITraceData originalSpectrum)
        {
            if (null == originalSpectrum)
            {
                throw new ArgumentNullException("originalSpectrum", "Cannot convert a null spectrum to an interferogram.");
            }
            else if (originalSpectrum.IsEmpty())
            {
                throw new ArgumentException("Cannot convert an empty spectrum to an interferogram.", "originalSpectrum");
            }
            FTSpectrum ftOriginal = originalSpectrum.GetSpectrum() as FTSpectrum;
            if (null == ftOriginal)
            {
                throw new ArgumentException("Input spectrum is not from an OSA.");
            }
            if (Math.Abs(ftOriginal.SamplingDistance_cm_vac) < double.Epsilon)
            {
                throw new ArgumentException("Input spectrum lacks information sampling distance.");
            }
            if (Math.Abs(ftOriginal.OPDMax - ftOriginal.OPDMin) < 0.01)
            {
                throw new ArgumentException("Input spectrum lacks information on OPD range.");
            }
        }

        /// <summary>
        /// Despite its name, fullSpectrumLength receives the one-sided length from Calculate and
        /// becomes the logical length of the new buffer.
        /// </summary>
        private TraceData_Spectrum CreateExtendedSpectrum(TraceData_Spectrum originalSpectrum, uint fullSpectrumLength, int minIdx, int maxIdx)
        {
            TraceData_Spectrum extendedSpectrum = new TraceData_Spectrum(fullSpectrumLength+512, false);
            FTSpectrum extendedBuffer = extendedSpectrum.GetFTSpectrum();
            SpectrumBase oldSpectrum = originalSpectrum.GetSpectrum() as SpectrumBase;
            if (null == oldSpectrum)
            {
                throw new ArgumentException("The provided spectrum does not contain data which can be converted to an interferogram.");
            }
            // Copies the spectrum's properties into the new buffer before its length is overridden
            // to the padded size.
            if (LibraryTrace.CopySpectrumProperties(extendedBuffer.ViewData(), oldSpectrum.ViewData()).Failure)
            {
                throw new Exception("Failed to copy spectrum in Spectrum.Load(). ");
            }
            extendedBuffer.Length = fullSpectrumLength;
            for (int idx = 0; idx < minIdx; idx++)
            {
                extendedBuffer.Value[idx] = 0.0f;
            }
            int sourceIdx = 0;
            System.Collections.Generic.IList<float> sourceYData = oldSpectrum.Value;
            // Source values are read from index 0 onward. The original must therefore hold at
            // least maxIdx − minIdx values, and maxIdx must not exceed the new length.
            for (int idx = minIdx; idx < maxIdx; idx++)
            {
                extendedBuffer.Value[idx] = sourceYData[sourceIdx++];
            }
            // Indices from maxIdx up to the padded length are zero-filled.
            for (int idx = maxIdx; idx < (long)fullSpectrumLength; idx++)
            {
                extendedBuffer.Value[idx] = 0.0f;
            }
            return extendedSpectrum;
        }

        private void ScaleFinishedInterferogram(ref TraceData_Interferogram m_interferogramBuffer)
        {
            SpectrumBase interferogram = m_interferogramBuffer.GetSpectrum() as SpectrumBase;
            SpectrumStruct interferogramData = interferogram.ViewData();
            if (null == interferogramData)
            {
                throw new ArgumentException("The destination buffer for the interferogram is empty.");
            }
            // With no ADC resolution recorded, the interferogram is returned unscaled.
            if (0 == interferogramData.adcBits) return;
            // Full-scale count; for example, 16 bits gives 65535.
            float maxADCOut = (1 << (int)interferogramData.adcBits) - 1f;
            LibraryMath converter = new LibraryMath();
            // Removing the mean centres the signal on zero, so the largest absolute limit measures
            // the peak amplitude.
            var m_mean = converter.CalculateMean(interferogramData.Value);
            converter.AddScalar(interferogramData, -m_mean);
            interferogram.UpdateYLimits();
            var maxAbs = Math.Max(Math.Abs(interferogramData.y_min), Math.Abs(interferogramData.y_max));
            // After this step the peak reaches 45% of full scale. The next step shifts the signal
            // to mid-scale, so for 16 bits the values stay within about 3277 to 62258.
            if (converter.MultiplyScalar(interferogramData, 0.45f * maxADCOut / maxAbs).Failure)
            {
                throw new CalculationFailureException("Failed to scale the interferogram");
            }
            if (converter.AddScalar(interferogramData, maxADCOut * 0.5f).Failure)
            {
                throw new CalculationFailureException("Failed to correct the offset of the interferogram");
            }
            // Limits are refreshed again because the offset moved every value.
            interferogram.UpdateYLimits();
        }
    }
}
