/*
 * Describes one channel's fixed properties: ADC bits, serial, wavenumber limits, power calibration
 * table, detector type and identifier, reference role, reference wavelength sampling and gain
 * levels.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface IOSAChannelProperties
    {
        uint GetAdcBits();
        void SetAdcBits(uint value);
        string GetSerial();

        float MinimumWavenumber { get; set; }
        float MaximumWavenumber { get; set; }

        DateTime GetPowerCalibrationDate();
        uint GetCalibrationCoefficientNum();
        void SetCalibrationCoefficientNum(uint value);
        /// <summary>
        /// The power calibration table is set and read one index at a time, and its size is held by
        /// the coefficient count.
        /// </summary>
        void SetPowerCalibrationWavenumber(uint index, float value);
        float GetPowerCalibrationWavenumber(uint index);
        void SetPowerCalibrationCoefficient(uint index, float value);
        float GetPowerCalibrationCoefficient(uint index);
        int GetDetectorType();

        [return:MarshalAs(UnmanagedType.U1)]
        bool IsReferenceChannel();

        String GetDetectorIdentifier();

        double ReferenceWavelength { get; }
        float SamplesPerReferenceWavel { get; }

        /// <summary>
        /// Maps an Int32 gain level to its amplification.
        /// </summary>
        double AmplificationAtGainLevel(Int32 level);

        /// <summary>
        /// The available lists give indices and levels that may be a subset of ListAllGainLevels.
        /// </summary>
        IReadOnlyList<Int32> ListAvailableGainIndices();
        IReadOnlyList<double> ListAvailableGainLevels();

        IReadOnlyList<Double> ListAllGainLevels();
    }
}
