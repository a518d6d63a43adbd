/*
 * Defines one measurement channel of a spectrometer. It reports the channel's most recent results:
 * interferogram, raw interferogram, oscilloscope sampling, raw spectrum and spectrum. Each result
 * has a getter that takes a caller-supplied SpectrumStruct, queries for its length and timestamp
 * (and gain for the first three), and a Clear method. The interface also offers quality
 * predicates, peak-to-peak metrics, air sensor reads, wavelength-meter and coherence-length
 * readings, power calibration lookups and attenuator control. IndexOfSpectrometer and
 * IndexOfChannel are settable, and with ChannelDescription, AcquisitionSettings and
 * AutoStoreOptions they describe the channel the calls apply to.
 */
using System;
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface IChannelInterface
    {
        uint IndexOfSpectrometer { get; set; }
        uint IndexOfChannel { get; set; }
        IOSAChannelProperties ChannelDescription { get; }
        IChannelAcquisitionSettings AcquisitionSettings { get; }
        IAutoStoreOptions AutoStoreOptions { get; }

        /// <summary>
        /// The caller supplies the SpectrumStruct and the OperationResult reports the outcome; the
        /// length, timestamp, gain and offset queries that follow are separate calls about the same
        /// stored result.
        /// </summary>
        OperationResult GetLastInterferogram(SpectrumStruct spec);
        uint GetLastInterferogramLength();
        DateTime GetLastInterferogramTimeStamp();
        double GetLastInterferogramGainLevel();
        uint GetLastInterferogramGainIndex();
        uint GetLastInterferogramSignalOffset();
        void ClearLastInterferogram();

        OperationResult GetLastRawInterferogram(SpectrumStruct spec);
        uint GetLastRawInterferogramLength();
        DateTime GetLastRawInterferogramTimeStamp();
        /// <summary>
        /// Unlike its numeric neighbours, this returns the range as a string, so a caller wanting
        /// numbers has to parse it.
        /// </summary>
        string GetWavelengthRange();
        double GetLastRawInterferogramGainLevel();
        uint GetLastRawInterferogramGainIndex();
        uint GetLastRawInterferogramSignalOffset();
        void ClearLastRawInterferogram();

        OperationResult GetLastOscilloscopeSampling(SpectrumStruct spec);
        uint GetLastOscilloscopeSamplingLength();
        DateTime GetLastOscilloscopeSamplingTimeStamp();
        double GetLastOscilloscopeSamplingGainLevel();
        uint GetLastOscilloscopeSamplingGainIndex();
        void ClearLastOscilloscopeSampling();

        OperationResult GetLastRawSpectrum(SpectrumStruct spec);
        uint GetLastRawSpectrumLength();
        DateTime GetLastRawSpectrumTimeStamp();
        void ClearLastRawSpectrum();

        OperationResult GetLastSpectrum(SpectrumStruct spec);
        uint GetLastSpectrumLength();
        DateTime GetLastSpectrumTimeStamp();
        void ClearLastSpectrum();

        /// <summary>
        /// U1 marshals the bool as a single byte instead of the four-byte default, so an unmanaged
        /// implementer or caller of any of these predicates must use one byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastInterferogramSaturated();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastRawInterferogramSaturated();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastRawInterferogramSettled();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastOscilloscopeSamplingSaturated();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastInterferogramNonLinear();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastRawInterferogramNonLinear();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastRawInterferogramNonLinearWithFilterActive();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastRawInterferogramTooStrongWithFilterActive();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastSpectrumBroadband();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLastSpectrumMonochromatic();

        /// <summary>
        /// Signal and position come from separate calls, for the interferogram and for the raw
        /// interferogram.
        /// </summary>
        double GetLastInterferogramMaxPeakToPeakSignal();
        double GetLastInterferogramMaxPeakToPeakPosition();
        double GetLastRawInterferogramMaxPeakToPeakSignal();
        double GetLastRawInterferogramMaxPeakToPeakPosition();
        double GetLastRawInterferogramContrast();

        /// <summary>
        /// Takes a caller-supplied OSADeviceStatistics object and returns void, so no result code
        /// comes back.
        /// </summary>
        void GetAcquisitionStatistics(OSADeviceStatistics st);

        /// <summary>
        /// The same three float reads also appear on IDeviceInterface.
        /// </summary>
        float Read_Pressure();
        float Read_Temperature();
        float Read_RelativeHumidity();

        /// <summary>
        /// Each reading is split into four calls: value, error, a uint status and a timestamp. The
        /// coherence-length group below has the same shape.
        /// </summary>
        double GetLastWavelengthMeterValue();
        double GetLastWavelengthMeterError();
        uint GetLastWavelengthMeterStatus();
        DateTime GetLastWavelengthMeterTimeStamp();

        double GetLastCoherenceLengthValue();
        double GetLastCoherenceLengthError();
        uint GetLastCoherenceLengthStatus();
        DateTime GetLastCoherenceLengthTimeStamp();

        /// <summary>
        /// Coefficient and wavenumber are read one index at a time. The point count comes back as
        /// int, while the index parameters are uint.
        /// </summary>
        double GetPowerCalibrationCoefficient(uint index);
        double GetPowerCalibrationWavenumber(uint index);
        int GetPowerCalibrationPointNum();

        /// <summary>
        /// arrayLength is passed separately from the two float arrays, and the outcome is an int
        /// rather than an OperationResult.
        /// </summary>
        int GetPowerCalibrationAt(float[] wavenumberArray, float[] cCoeff, uint arrayLength);

        /// <summary>
        /// Setting and reading the attenuator use a byte status, while the three bool queries below
        /// report on, auto and availability separately.
        /// </summary>
        int SetAttenuatorOnAndOff(byte attenuatorStatus);
        byte ReadAttenuatorStatus();
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetIsAttenuatorOn();
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetIsAttenuatorAuto();
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetIsAttenuatorAvailable();
    }
}
