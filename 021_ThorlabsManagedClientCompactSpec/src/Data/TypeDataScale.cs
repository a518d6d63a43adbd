/*
 * Maps x-axis scale and y-axis level selections onto the matching arrays of a Spectrum, and checks
 * whether an x scale and a y level belong together by comparing one flag bit. The two Get methods
 * throw instead of returning null, so a returned array is never null.
 */
using System;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Spectrometer;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Data
{
    public static class TypeDataScale
    {
        #region Constants (2) 

        public const string SpectrumNullErrorMessage = "Measured Spectrum is Null";

        public const string SpectrumParseErrorMessage = "Error occurred converting Spectrum into SPF2 format";

        #endregion Constants 

        #region Static Methods (5) 

        /// <summary>
        /// Returns true when bit value 64 is set in both or in neither argument; among the shown
        /// values, the two Chart scales pair with Process, Baseline and Clean, and the two Sensor
        /// scales with Raw, Smooth and Pure.
        /// </summary>
        public static bool CheckCompatibility(TypeReconstructionScale xScale, TypeReconstructionLevel yScale, out int combined)
        {
            const int XSCALE = 7;
            var xFreq = ((int)xScale & (1 << (XSCALE - 1))) != 0;
            var yFreq = ((int)yScale & (1 << (XSCALE - 1))) != 0;
            var result = xFreq == yFreq;
            // combined takes the low byte of yScale with its 32 and 16 bits replaced by those of
            // xScale. Example: WavelengthChart (96) with Clean (203): 203 has neither bit set, 96
            // adds 32, giving 235.
            combined = (byte)yScale & (~32); //clear bit 6
            combined = combined & (~16); //clear bit 5
            combined = combined | (int)xScale & 32;
            combined = combined | (int)xScale & 16;
            return result;
        }

        /// <summary>
        /// Tests bit value 32, which is set in WavelengthSensor (0x20) and WavelengthChart (0x60)
        /// and clear in both wavenumber scales.
        /// </summary>
        public static bool CheckXScaleIsWavelength(TypeReconstructionScale xScale)
        {
            const int XSCALE = 6;
            return ((int)xScale & (1 << (XSCALE - 1))) != 0;
        }

        /// <summary>
        /// Sensor scales read the Orig arrays and Chart scales the others; a null spectrum throws
        /// ArgumentNullException, and an unknown scale or a null array throws ArgumentException.
        /// </summary>
        public static double[] GetXScaleArray(Spectrum spectrum, TypeReconstructionScale xScale)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException(nameof(spectrum), SpectrumNullErrorMessage);
            }

            double[] xValues;
            switch (xScale)
            {
                case TypeReconstructionScale.WavenumberSensor:
                    xValues = spectrum.WavenumbersOrig;
                    break;
                case TypeReconstructionScale.WavelengthSensor:
                    xValues = spectrum.WavelengthsOrig;
                    break;
                case TypeReconstructionScale.WavenumberChart:
                    xValues = spectrum.Wavenumbers;
                    break;
                case TypeReconstructionScale.WavelengthChart:
                    xValues = spectrum.Wavelengths;
                    break;
                default:
                    xValues = null;
                    break;
            }

            if (xValues == null)
            {
                throw new ArgumentException(SpectrumNullErrorMessage, nameof(xScale));
            }

            return xValues;
        }

        /// <summary>
        /// Same contract as GetXScaleArray for the intensity arrays, with each
        /// TypeReconstructionLevel member selecting one Spectrum intensity property.
        /// </summary>
        public static double[] GetYScaleArray(Spectrum spectrum, TypeReconstructionLevel yScale)
        {
            if (spectrum == null)
            {
                throw new ArgumentNullException(nameof(spectrum), SpectrumNullErrorMessage);
            }

            double[] yValues;
            switch (yScale)
            {
                case TypeReconstructionLevel.Raw:
                    yValues = spectrum.IntensityRaw;
                    break;
                case TypeReconstructionLevel.Smooth:
                    yValues = spectrum.IntensitySmoothed;
                    break;
                case TypeReconstructionLevel.Pure:
                    yValues = spectrum.IntensityCorrected;
                    break;
                case TypeReconstructionLevel.Process:
                    yValues = spectrum.IntensityProcessed;
                    break;
                case TypeReconstructionLevel.Baseline:
                    yValues = spectrum.IntensityBaseline;
                    break;
                case TypeReconstructionLevel.Clean:
                    yValues = spectrum.IntensityClean;
                    break;
                default:
                    yValues = null;
                    break;
            }

            if (yValues == null)
            {
                throw new ArgumentException(SpectrumNullErrorMessage, nameof(yScale));
            }

            return yValues;
        }

        /// <summary>
        /// Extension that returns min when val sorts below it, max when above, and val otherwise.
        /// Example: 12.ClampExt(0, 10) returns 10 and (-3).ClampExt(0, 10) returns 0.
        /// </summary>
        public static T ClampExt<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }

        #endregion Static Methods 
    }
}
