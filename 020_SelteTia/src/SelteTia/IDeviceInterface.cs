/*
 * Drives a whole spectrometer. It exposes its channels as IChannelInterface objects, and the
 * instrument-wide settings and properties. Acquisition runs as a single shot or continuously, with
 * or without a count, and results arrive through the OnSingleAcquisition and
 * OnContinuousAcquisitionUpdate events. Resolution, sensitivity, detector temperature and
 * oscilloscope modes each have a blocking setter, an asynchronous setter and a current-value
 * query, and most have a matching Changed event. Alignment, calibration, status flags, stitched
 * spectra, auto setup and power control complete the surface.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface IDeviceInterface
    {
        uint IndexOfSpectrometer { get; set; }

        IDeviceAcquisitionSettings AcquisitionSettings { get; }
        
        /// <summary>
        /// The indices are settable independently of ChannelInterfaces and NumberOfChannels, which
        /// are read-only.
        /// </summary>
        ushort[] IndicesOfChannels { get; set; }

        IChannelInterface[] ChannelInterfaces { get; }

        ushort NumberOfChannels { get; }

        event EventHandler<ContinuousProcessingCallbackEventArgs> OnSingleAcquisition;
        event EventHandler<ContinuousProcessingCallbackEventArgs> OnContinuousAcquisitionUpdate;

        event EventHandler<ContinuousProcessingCallbackWithMessageEventArgs> OnAutoSetupProgress;
        event EventHandler<ContinuousProcessingCallbackWithMessageEventArgs> OnAutoSetupDone;

        event EventHandler OnSensitivityModeChanged;
        event EventHandler OnResolutionModeChanged;
        event EventHandler OnDetectorTemperatureModeChanged;

        /// <summary>
        /// U1 marshals the bool as one byte in both directions, for the getter's return and the
        /// setter's parameter.
        /// </summary>
        bool MotorRunning { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        event EventHandler OnOscilloscopeAcquisitionTimeChanged;
        event EventHandler OnOscilloscopeSampleRateChanged;
        event EventHandler OnOscilloscopeTriggerTypeChanged;
        /// <summary>
        /// This event carries a plain String as its argument rather than an EventArgs subclass.
        /// </summary>
        event EventHandler<String> OnMotorTriggStatus;

        List<ushort> GetDUTChannelIndices();
        /// <summary>
        /// Returns a two-dimensional array, so callers index it with two subscripts.
        /// </summary>
        double[,] GetExpectedAcquisitionTimes();
        OperationResult CloseSpectrometer();
        void ClearCallbacks();

        DateTime GetLastAcquisitionTimeStamp();

        OperationResult PowerDownSpectrometer();

        IOSAProperties InstrumentDescription { get; }

        void TurnOnAlignmentMode();
        void TurnOffAlignmentMode();
        void SetPiezoAlignmentToXY(int xVoltage, int yVoltage);
        /// <summary>
        /// Both alignment queries return the X and Y values as a Tuple of two ints, matching the
        /// two int voltages passed to SetPiezoAlignmentToXY.
        /// </summary>
        Tuple<int, int> GetPiezoAlignment();
        Tuple<int, int> GetLastCalibratedPiezoAlignment();
        void RerunPiezoAlgorithm(ushort channelIndex);
        void RerunPiezoAlgorithm();
        void ReadPowerCalibrationCoefficients();
        int RunMotorTriggAlgorithm();
        void ReadWavelengthCalibration();

        /// <summary>
        /// Each mode has a blocking and an Asynchronously variant that take the same ushort, while
        /// the current value is read back as an int.
        /// </summary>
        OperationResult SetResolutionModeAsynchronously(ushort mode);
        OperationResult SetResolutionMode(ushort mode);
        int GetCurrentResolutionMode();
        OperationResult ForceGainCalibrationAsynchrously();

        OperationResult SetSensitivityModeAsynchronously(ushort mode);
        OperationResult SetSensitivityMode(ushort mode);
        int GetCurrentSensitivityMode();

        OperationResult SetDetectorTemperatureModeAsynchronously(ushort mode);
        OperationResult SetDetectorTemperatureMode(ushort mode);
        /// <summary>
        /// Detector temperature is read, and checked with CanChangeDetectorTemperature, per
        /// channel, unlike resolution and sensitivity, which are instrument-wide.
        /// </summary>
        int GetCurrentDetectorTemperatureMode(ushort channelIndex);
        OperationResult SetOscilloscopeAcquisitionTimeAsynchronously(ushort mode);
        OperationResult SetOscilloscopeAcquisitionTime(ushort mode);
        int GetCurrentOscilloscopeAcquisitionTime();
        OperationResult SetOscilloscopeSampleRateAsynchronously(ushort mode);
        OperationResult SetOscilloscopeSampleRate(ushort mode);
        int GetCurrentOscilloscopeSampleRate();
        OperationResult SetOscilloscopeTriggerTypeAsynchronously(ushort mode);
        OperationResult SetOscilloscopeTriggerType(ushort mode);
        int GetCurrentOscilloscopeTriggerType();

        [return: MarshalAs(UnmanagedType.U1)]
        bool CanChangeDetectorTemperature(ushort channelIndex);

        ushort GetStitchedSpectrumChannelIndex();
        void ClearLastStitchedSpectrum();
        /// <summary>
        /// The stitched spectrum follows the channel result pattern: a caller-supplied
        /// SpectrumStruct, a length query and a Clear method, with GetStitchedSpectrumChannelIndex
        /// naming its channel.
        /// </summary>
        OperationResult GetLastStitchedSpectrum(SpectrumStruct spec);
        uint GetLastStitchedSpectrumLength();

        /// <summary>
        /// Despite the name this returns an OperationResult, not a count; NumberOfChannels gives
        /// the count.
        /// </summary>
        OperationResult GetNumberOfChannels();
        FTSFlag GetCommunicationStatusFlag();
        OSAInstrumentStatusFlags GetInstrumentStatusFlag();
        uint GetInstrumentDetailedStatusFlag();
        /// <summary>
        /// Takes the flag by ref and also returns a uint, so a caller has two values to inspect.
        /// </summary>
        uint ReadVSEStatus(ref uint flag);

        uint GetResolutionModeNum();
        InstrumentModel GetInstrumentModel();
        InstrumentSeries GetInstrumentSeries();

        float Read_Pressure();
        float Read_Temperature();
        float Read_RelativeHumidity();

        float GetMotorTravel(uint resolutionMode);

        void RebootDevice();

        OperationResult AcquireSingleSpectrum();
        /// <summary>
        /// The overload with numberOfAcquisition bounds the run by that count; the parameterless
        /// overload takes no count.
        /// </summary>
        OperationResult StartContinuousAcquisition(uint numberOfAcquisition);
        OperationResult StartContinuousAcquisition();

        OperationResult AcquireSingleOscilloscopeSampling();
        OperationResult StartContinuousOscilloscopeSampling(uint numberOfAcquisition);
        OperationResult StartContinuousOscilloscopeSampling();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsRunningAcquisition();
        /// <summary>
        /// Stops a running acquisition; IsRunningAcquisition can confirm whether one is running.
        /// </summary>
        OperationResult StopContinuousAcquisition();

        /// <summary>
        /// Progress and completion arrive through OnAutoSetupProgress and OnAutoSetupDone, and
        /// CancelAutoSetup returns void.
        /// </summary>
        OperationResult RunAutoSetup();
        void CancelAutoSetup();

        /// <summary>
        /// Its parameter list uses native types, and statusMessage is a raw sbyte pointer in native
        /// char* form, which new string(sbyte*) reads up to its terminating zero byte.
        /// </summary>
        unsafe void OnAutoSetupProgressCB(
          ushort specIndex,
          ushort channelIndex,
          uint updatedSpec,
          ushort typeOfStatus,
          uint statusCode,
          sbyte* statusMessage);
    }
}
