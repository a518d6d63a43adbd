using System;

using Thorlabs.SpectraData.Spectrometer;

namespace Thorlabs.SpectraData.Binary
{
	public static class TypeDataScale
	{
		internal const string SpectrumNullErrorMessage = @"Measured Raman Spectrum is Null";

		internal const string SpectrumParseErrorMessage = @"Error occurred converting Raman Spectrum into SPF2 format";

		/// <summary>
        /// Checks compatibility of X and Y scales and derives combined data type with respect to each particular reconstruction settings
        /// 
        /// X: 2F: Wavelength 3F: Wavenumber
        /// XI: 0:: Uncorrected in pixel units XI: 1:: Uncorrected in nanometer units 0-1: Pixel-Count 1-0: Wavelength 0-0: Wavenumber
        /// 
        /// Y: 0F: ADC-Counts 1F: Intensity
        /// YI: 0x: Non-Referenced YI: 1x: Referenced YI: 2x: Background-Uncorrected YI: 3x: Dark-Uncorrected YI: 4x: Background-Reference YI: 5x: Background-Dark YI: 6x: Dark-Reference YI: 7x: Background-Dark-Reference
		/// </summary>
		public static bool CheckCompatibility(TypeReconstructionScale xScale, TypeReconstructionLevel yScale, out int combined)
		{
			// The test bit is 1 << 6, that is 0x40, checked in both the scale and the level value.
			const int MaskIndexLeftMostPosition = 7;

			var scaleBit = (byte)xScale & (1 << (MaskIndexLeftMostPosition - 1)); // True: index 2, false: index 3

			var levelBit = (byte)yScale & (1 << (MaskIndexLeftMostPosition - 1)); // True: 1x, false: 0x

			// The scales are compatible when that bit is set in both or cleared in both.
			var isComp = (scaleBit != 0 && levelBit != 0) || (scaleBit == 0 && levelBit == 0);

			//0x20 = 0000:0010:0000 - pass for index 2, i.e. xScale >= 32
			//0x10 = 0000:0001:0000 - pass index 4
			combined = (((byte)yScale) & 0xDF) | (((byte)xScale) & 0x20);
			// Replaces bits 0x20 and 0x10 of the level with those of the scale. Example: level
			// 0x41 and scale 0x3F give 0x61 after the first step and 0x71 after the second.
			combined = (((byte)combined) & 0xEF) | (((byte)xScale) & 0x10);

			return isComp;
		}

		/// <summary>
		/// Test given X Scale data type to whether reconstructed into Wavelength or Wavenumber
		/// </summary>
		/// <param name="xScale">Input X Scale Data Type</param>
		/// <returns>True for Wavelength and False for Wavenumber</returns>
		public static bool CheckXScaleIsWavelength(TypeReconstructionScale xScale)
		{
			// The test bit here is 1 << 5, that is 0x20.
			const int MaskIndexLeftMostPosition = 6;

			var wavelengthBit = (byte)xScale & (1 << (MaskIndexLeftMostPosition - 1)); // True: index 2, false: index 3

			return wavelengthBit != 0;
		}

		/// <summary>
		/// Extract correct X axis data with respect to given Data Scale type
		/// </summary>
		/// <param name="spectrum"></param>
		/// <param name="xScale">Input X Scale Data Type</param>
		/// <returns></returns>
		public static double[] GetXScaleArray(Spectrum spectrum, TypeReconstructionScale xScale)
		{
			if (spectrum == null)
			{
				throw new ArgumentNullException(nameof(spectrum), SpectrumNullErrorMessage);
			}

			return spectrum.GetXScaleArray(xScale);
		}

		/// <summary>
		/// Extract correct Y axis data with respect to given Data Scale type
		/// </summary>
		/// <param name="spectrum"></param>
		/// <param name="yScale">Input Y Scale Data Type</param>
		/// <returns></returns>
		public static double[] GetYScaleArray(Spectrum spectrum, TypeReconstructionLevel yScale)
		{
			if (spectrum == null)
			{
				throw new ArgumentNullException(nameof(spectrum), SpectrumNullErrorMessage);
			}

			return spectrum.GetYScaleArray(yScale);
		}
	}
}
