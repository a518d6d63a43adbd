/*
 * Contract for driving one board asynchronously. Parameters are read and written through typed
 * flag, float and string methods keyed by ParameterCommand and ParameterSubCommand. Measurement,
 * shutter, LED, file-memory and reset calls sit beside them. Each firmware category has a method
 * returning the full IResponseFirmware, and ExecuteCommandAsync takes raw command text plus the
 * expected ResponseType. Busy state, firmware generation and version, sensor width and the current
 * measurement command are read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;

namespace Thorlabs.ManagedDevice.JetiBoardDriver {
    public interface IJetiBoardDriver : IManagedDevice, IDisposable
    {
        uint SensorWidth
        {
            get;
        }
        bool ConnectedViaEthernet
        {
            get;
        }
        bool IsBusy
        {
            get;
        }
        bool IsListeningInputHardwareTrigger
        {
            get;
        }
        FirmwareGeneration FirmwareApi
        {
            get;
        }
        string FirmwareVersion
        {
            get;
        }
        KeyValuePair<DateTime, ulong> HandshakeSync
        {
            get;
        }
        bool SetOperationMode(FirmwareGeneration generation);
        Task<string> GetGeneralInformationAsync(GeneralCommand command, CancellationToken cancellationToken);
        /// <summary>
        /// The token comes first in the parameter methods and the category methods but last in all
        /// the others, so keep to each group's order when adding members.
        /// </summary>
        Task<bool> GetParameterAsFlagValueAsync(CancellationToken cancellationToken, ParameterCommand param);
        Task<float> GetParameterAsFloatValueAsync(CancellationToken cancellationToken, ParameterCommand param);
        Task<KeyValuePair<string, bool>> GetEthernetParameterAsync(CancellationToken cancellationToken, ParameterSubCommand sub);
        Task<float> GetWavelengthDispersionCoefficientAsync(CancellationToken cancellationToken, int order);
        Task<bool> SetEthernetParameterAsync(CancellationToken cancellationToken, ParameterSubCommand sub, string arg);
        Task<bool> SetWavelengthDispersionCoefficientAsync(CancellationToken cancellationToken, int order, float arg);
        Task<string> GetParameterAsStringAsync(CancellationToken cancellationToken, ParameterCommand param, ParameterSubCommand sub = ParameterSubCommand.None, string[] args = null);
        /// <summary>
        /// Unlike the plain null-defaulted array of GetParameterAsStringAsync, args here is a
        /// params array after the optional sub, so passing args positionally needs sub written out,
        /// for example ParameterSubCommand.None.
        /// </summary>
        Task<bool> SetParameterAsync(CancellationToken cancellationToken, ParameterCommand command, ParameterSubCommand sub = ParameterSubCommand.None, params string[] args);
        Task<bool> SetParameterFlagAsync(CancellationToken cancellationToken, ParameterCommand command, bool arg);
        Task<bool> SetParameterFloatAsync(CancellationToken cancellationToken, ParameterCommand command, float arg);
        Task<bool> SetParameterStringAsync(CancellationToken cancellationToken, ParameterCommand command, string arg);
        Task<bool> SwitchInputHardwareTriggerAsync(bool on, bool aveNoWait, CancellationToken cancellationToken);

        KeyValuePair<string, TimeSpan> CurrentMeasurementCommand
        {
            get;
        }
        /// <summary>
        /// Synchronous, unlike the calls around it; it takes the trigger-out delay and exposure in
        /// milliseconds as doubles and a hardware averaging count, and it returns a bool.
        /// </summary>
        bool SetMeasurementCommand(double hwTrigOutDelay_ms, double exposure_ms, int hwAve);
        /// <summary>
        /// Takes nothing but the token; the result pairs a ulong key with double values, the same
        /// key shape that ResponseFirmware's file constructor reads from KeyValuePair&lt;ulong,
        /// byte[]&gt;.
        /// </summary>
        Task<KeyValuePair<ulong, double[]>> RunConfiguredMeasurementAsync(CancellationToken cancellationToken);
        Task<float> MeasureTemperatureElectronicsAsync(CancellationToken cancellationToken);
        Task<bool> GetShutterPositionAsync(CancellationToken cancellationToken);
        Task<bool> SetShutterPositionAsync(bool open, CancellationToken cancellationToken);
        Task<bool[]> GetLedColorAsync(CancellationToken cancellationToken);
        Task<bool> SetLedColorAsync(bool[] color, CancellationToken cancellationToken);
        /// <summary>
        /// The whole reply comes back; decoded file data sits in BinaryFileAmp, and ChunkFileAmp is
        /// set for chunked files.
        /// </summary>
        Task<IResponseFirmware> ReadFileMemoryAsync(bool withIndex, string filename, CancellationToken cancellationToken);
        Task<bool> WriteFileMemoryAsync(string filename, byte[] payload, CancellationToken cancellationToken);
        /// <summary>
        /// Each category method takes isGetter, true by default, and an args array defaulting to
        /// null; only Calculate and Fetch add a sub-command, which defaults to None.
        /// </summary>
        Task<IResponseFirmware> MeasureCommandAsync(CancellationToken cancellationToken, MeasureCommand command, bool isGetter = true, string[] args = null);
        Task<IResponseFirmware> ConfigureCommandAsync(CancellationToken cancellationToken, ConfigureCommand command, bool isGetter = true, string[] args = null);
        Task<IResponseFirmware> ControlCommandAsync(CancellationToken cancellationToken, ControlCommand command, bool isGetter = true, string[] args = null);
        Task<IResponseFirmware> CalculateCommandAsync(CancellationToken cancellationToken, CalculateCommand command, CalculateSubCommand sub = CalculateSubCommand.None, bool isGetter = true, string[] args = null);
        Task<IResponseFirmware> CalibrateCommandAsync(CancellationToken cancellationToken, CalibrateCommand command, bool isGetter = true, string[] args = null);
        Task<IResponseFirmware> FetchCommandAsync(CancellationToken cancellationToken, FetchCommand command, FetchSubCommand sub = FetchSubCommand.None, bool isGetter = true, string[] args = null);
        Task<IResponseFirmware> StatusCommandAsync(CancellationToken cancellationToken, StatusCommand command, bool isGetter = true, string[] args = null);
        Task<IResponseFirmware> HelpCommandAsync(CancellationToken cancellationToken, HelpCommand command, bool isGetter = true, string[] args = null);
        /// <summary>
        /// dataType names the expected reply kind; a ResponseFirmware built from text with
        /// FloatValue parses it into NumberFromResponse.
        /// </summary>
        Task<IResponseFirmware> ExecuteCommandAsync(string command, ResponseType dataType, CancellationToken cancellationToken);
        Task<bool> RestoreFirmwareParametersAsync(bool fromFactory, CancellationToken cancellationToken);
        Task<bool> SaveFirmwareParametersAsync(bool toFactory, CancellationToken cancellationToken);
        Task<bool> SoftResetAsync(bool onlyUsb, CancellationToken cancellationToken);
    }
}
