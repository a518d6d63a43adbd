/*
 * Holds one detector channel's calibration as parallel wavelength and coefficient arrays, plus a
 * power offset and an optical density. An instance is built field by field, from a two-row
 * instrument array, or left empty for WorkSet.ConvertToCalibration to fill.
 */
using System;
using System.Windows.Forms;
using DortaTo;

namespace FTSCalibrationAssistant
{
    /// <summary> Stores one calibration set of a detector.</summary>
    public class Calibration
    {
        public UInt16 channelId;
        public float[] wavelengths;
        public float[] coefficients;
        public UInt16 numberOfCoefficients;
        public UInt32 powerOffset;
        public float opticalDensity;

        public Calibration(UInt16 channelId, float[] wavelengths, float[] coefficients, UInt16 numberOfCoefficients, UInt16 powerOffset, float opticalDensity)
        {
            this.channelId = channelId;
            this.wavelengths = wavelengths;
            this.coefficients = coefficients;
            this.numberOfCoefficients = numberOfCoefficients;
            this.powerOffset = powerOffset;
            this.opticalDensity = opticalDensity;
        }

        /// <summary>
        /// Row 0 supplies the wavelengths and row 1 the coefficients, with the count taken from row
        /// 0, so row 1 must be at least that long. For example, {{400,500},{1.2,0.9}} with detector
        /// 3 gives channelId 3 and two coefficients, while powerOffset and opticalDensity stay 0.
        /// </summary>
        public Calibration(float[][] instrumentOutput, int detector)
        {
            int numCoeffs = instrumentOutput[0].Length;
            this.channelId = (UInt16)detector;
            this.wavelengths = new float[numCoeffs];
            this.coefficients = new float[numCoeffs];
            this.numberOfCoefficients = (UInt16)numCoeffs;
            for (int i = 0; i < numCoeffs; ++i)
            {
                this.wavelengths[i] = instrumentOutput[0][i];
                this.coefficients[i] = instrumentOutput[1][i];
            }
        }

        public Calibration() { }
    }
}
