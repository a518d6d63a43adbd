/*
 * Simulates a Jeti board driver with no hardware behind it, so callers of IJetiBoardDriver can run
 * without a device. Most members return fixed values or an immediate ACK response built from the
 * command's enum name. A small state machine guarded by _lockState models the lifecycle: OpenAsync
 * moves Created to Initializing to Open, CloseAsync goes back to Created, and
 * ExecuteLongLastingCommandAsync holds Request while a command runs and then restores the earlier
 * state. Save and restore build their command text with CommandFactory and judge success by the
 * response's Confirmation. A factory restore also refreshes the handshake timestamp and sets the
 * fixed 4096-pixel sensor width.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.EthernetPortDriver;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;
using Thorlabs.ManagedDevice.SerialPortDriver;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.ManagedDevice.JetiBoardDriver
{
    public sealed partial class JetiBoardVirtual : IJetiBoardDriver
    {
        /// <summary>
        /// May be null. It is used here only through null-conditional calls, and is otherwise
        /// handed on to CommandFactory, responses and exceptions.
        /// </summary>
        private readonly ILogger? _logger;

        /// <summary>
        /// Never null or empty, because the constructor rejects that. ToString shows only its
        /// middle segment when it splits on '#' into three or more parts.
        /// </summary>
        private readonly string _deviceId;

        /// <summary>
        /// Built with firmware version "1.2.0". It supplies FirmwareApi and the command strings and
        /// response types used by the save and restore methods.
        /// </summary>
        private readonly CommandFactory _api;

        /// <summary>
        /// Holds the full type name and is shown as "Mode" in ToString.
        /// </summary>
        private string _detailedName;

        /// <summary>
        /// Lifecycle states of the simulated board. Created is the state at start and after
        /// closing. Initializing is held during OpenAsync, and Open means ready. Request marks a
        /// command in progress. Streaming only restricts which response types
        /// ExecuteLongLastingCommandAsync accepts.
        /// </summary>
        private enum States
        {
            Created = 0,

            Open = 1,

            Initializing = 2,

            Request = 3,

            Streaming = 4
        }

        /// <summary>
        /// Taken around every change of _state after construction, so the check-and-set steps in
        /// OpenAsync and ExecuteLongLastingCommandAsync cannot interleave.
        /// </summary>
        private readonly object _lockState = new();

        private States _state;

        /// <summary>
        /// Sends the ETH parameter with the given subcommand and exactly one argument.
        /// </summary>
        public Task<bool> SetEthernetParameterAsync(CancellationToken cancellationToken, ParameterSubCommand sub, string arg)
        {
            return SetParameterAsync(cancellationToken, ParameterCommand.ETH, sub, new[] { arg });
        }

        public Task<bool> SetWavelengthDispersionCoefficientAsync(CancellationToken cancellationToken, int order, float arg)
        {
            // Uses invariant culture so the board always sees '.' as the decimal separator. For
            // example, order 2 with 0.25 becomes ["2", "0.25"], never "0,25".
            return SetParameterAsync(cancellationToken, ParameterCommand.FIT, ParameterSubCommand.Poly, new[] { order.ToString(CultureInfo.InvariantCulture), arg.ToString(CultureInfo.InvariantCulture) });
        }

        public Task<bool> SetParameterFlagAsync(CancellationToken cancellationToken, ParameterCommand command, bool arg)
        {
            // Encodes the flag as the single argument "1" for true or "0" for false.
            return SetParameterAsync(cancellationToken, command, ParameterSubCommand.None, new[] { arg ? "1" : "0" });
        }

        public Task<bool> SetParameterFloatAsync(CancellationToken cancellationToken, ParameterCommand command, float arg)
        {
            return SetParameterAsync(cancellationToken, command, ParameterSubCommand.None, new[] { arg.ToString(CultureInfo.InvariantCulture) });
        }

        public Task<bool> SetParameterStringAsync(CancellationToken cancellationToken, ParameterCommand command, string arg)
        {
            return SetParameterAsync(cancellationToken, command, ParameterSubCommand.None, new[] { arg });
        }

        /// <summary>
        /// Always an empty command with a zero duration, because SetMeasurementCommand stores
        /// nothing.
        /// </summary>
        public KeyValuePair<string, TimeSpan> CurrentMeasurementCommand => new KeyValuePair<string, TimeSpan>(string.Empty, TimeSpan.FromMilliseconds(0.0));

        /// <summary>
        /// Refuses every measurement setup and keeps nothing, so CurrentMeasurementCommand does not
        /// change.
        /// </summary>
        public bool SetMeasurementCommand(double hwTrigOutDelay_ms, double exposure_ms, int hwAve)
        {
            return false;
        }

        public Task<KeyValuePair<ulong, double[]>> RunConfiguredMeasurementAsync(CancellationToken cancellationToken)
        {
            // A simulated measurement returns index 0 and an empty spectrum.
            return Task.FromResult(new KeyValuePair<ulong, double[]>(0UL, Array.Empty<double>()));
        }

        public Task<string> GetGeneralInformationAsync(GeneralCommand command, CancellationToken cancellationToken)
        {
            return Task.FromResult(string.Empty);
        }

        public Task<IResponseFirmware> ConfigureCommandAsync(CancellationToken cancellationToken, ConfigureCommand command, bool isGetter = true,
                                                             string[]? args = null)
        {
            // Like the other command-family methods below, it ignores its arguments and returns an
            // ACK response labelled with the command's enum name.
            return DummyResponseAsync(command);
        }

        public Task<IResponseFirmware> ControlCommandAsync(CancellationToken cancellationToken, ControlCommand command, bool isGetter = true, string[]? args = null)
        {
            return DummyResponseAsync(command);
        }

        public Task<IResponseFirmware> CalculateCommandAsync(CancellationToken cancellationToken, CalculateCommand command, CalculateSubCommand sub = CalculateSubCommand.None,
                                                             bool isGetter = true, string[]? args = null)
        {
            return DummyResponseAsync(command);
        }

        public Task<IResponseFirmware> CalibrateCommandAsync(CancellationToken cancellationToken, CalibrateCommand command, bool isGetter = true, string[]? args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Ignores the file name and index flag and answers as for MemoryCommand.DATA.
        /// </summary>
        public Task<IResponseFirmware> ReadFileMemoryAsync(bool withIndex, string filename, CancellationToken cancellationToken)
        {
            return DummyResponseAsync(MemoryCommand.DATA);
        }

        public Task<bool> WriteFileMemoryAsync(string filename, byte[] payload, CancellationToken cancellationToken)
        {
            // Reports success without storing the payload anywhere.
            return Task.FromResult(true);
        }

        public Task<IResponseFirmware> MeasureCommandAsync(CancellationToken cancellationToken, MeasureCommand command, bool isGetter = true, string[]? args = null)
        {
            return DummyResponseAsync(command);
        }

        public Task<IResponseFirmware> FetchCommandAsync(CancellationToken cancellationToken, FetchCommand command, FetchSubCommand sub = FetchSubCommand.None,
                                                         bool isGetter = true, string[]? args = null)
        {
            return DummyResponseAsync(command);
        }

        public Task<IResponseFirmware> StatusCommandAsync(CancellationToken cancellationToken, StatusCommand command, bool isGetter = true, string[]? args = null)
        {
            return DummyResponseAsync(command);
        }

        public Task<IResponseFirmware> HelpCommandAsync(CancellationToken cancellationToken, HelpCommand command, bool isGetter = true, string[]? args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Wraps the enum value's text, or an empty string for null, in an already completed ACK
        /// response tied to this device id.
        /// </summary>
        private Task<IResponseFirmware> DummyResponseAsync(object commandFromEnum)
        {
            return Task.FromResult<IResponseFirmware>(new ResponseFirmware(_logger, DeviceId, commandFromEnum?.ToString() ?? string.Empty, (byte)ResponseError.ACK));
        }

        public string DeviceId => _deviceId;

        /// <summary>
        /// Set by SyncBoardTime to a pair of host UTC time and hardware timer ticks.
        /// </summary>
        public KeyValuePair<DateTime, ulong> HandshakeSync { get; private set; }

        public bool ConnectedViaEthernet => false;

        /// <summary>
        /// True only in Open. While a command holds Request, or while opening holds Initializing,
        /// this reads false.
        /// </summary>
        public bool IsOpen => _state == States.Open;

        public bool IsOffline => false;

        public bool IsBusy => false;

        public bool IsListeningInputHardwareTrigger => false;

        public ISerialPortDriver? PortHwSerial => null;

        public IEthernetPortDriver? PortHwEthernet => null;

        /// <summary>
        /// Taken from the command factory, so it follows the version string given in the
        /// constructor.
        /// </summary>
        public FirmwareGeneration FirmwareApi => _api.Generation;

        public string? FirmwareVersion => "1.2.0";

        /// <summary>
        /// Stays 0 until GetSensorWidthAsync sets 4096.
        /// </summary>
        public uint SensorWidth { get; private set; }

        /// <summary>
        /// Captured when the instance is created.
        /// </summary>
        public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;

        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;

        public JetiBoardVirtual(ILogger? logger, string deviceId)
        {
            // Null and empty ids are both rejected before any field is set.
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new JetiBoardDriverException(null, "Cannot instantiate Jeti Board device with empty ID");
            }

            _deviceId = deviceId;
            // Type.FullName is nullable, so "empty" is the fallback.
            _detailedName = typeof(JetiBoardVirtual).FullName ?? "empty";
            _logger = logger;
            // Given the same version string that FirmwareVersion reports.
            _api = new CommandFactory("1.2.0", _deviceId, logger);
            _state = States.Created;
        }

        public override string ToString()
        {
            string status = "unknown";
            if (!string.IsNullOrEmpty(_deviceId))
            {
                // With three or more parts, index 1 is shown: "x#B12#y" gives "B12". An id without
                // enough '#' separators, such as "abc", is shown whole.
                string[] parts = _deviceId.Split('#');
                if (parts.Length >= 3)
                {
                    status = parts[1];
                }
                else
                {
                    status = _deviceId;
                }
            }

            string ret = "JetiBoardVirtual [id:" + status + ";";
            // Produces text such as "JetiBoardVirtual [id:B12; State:Open; Mode: <full type
            // name>]".
            ret = ret + " State:" + _state.ToString() + "; Mode: " + (_detailedName ?? "unknown") + "]";
            return ret;
        }

        public bool SetOperationMode(FirmwareGeneration generation)
        {
            return false;
        }

        public async Task<bool> GetParameterAsFlagValueAsync(CancellationToken cancellationToken, ParameterCommand param)
        {
            // Treats any value above zero as set: 1.0 gives true, while 0 or negative values give
            // false.
            return await GetParameterAsFloatValueAsync(cancellationToken, param) > 0.0f;
        }

        public Task<bool> SwitchInputHardwareTriggerAsync(bool on, bool aveNoWait, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public Task<bool[]> GetLedColorAsync(CancellationToken cancellationToken)
        {
            // Three-element array whose middle entry mirrors IsOffline, so it is currently [true,
            // false, false].
            return Task.FromResult(new[] { true, IsOffline, false });
        }

        public Task<bool> SetLedColorAsync(bool[] color, CancellationToken cancellationToken)
        {
            // Does not change the colour and always reports failure.
            return Task.FromResult(false);
        }

        public bool Open(string[] args)
        {
            // Runs OpenAsync on the thread pool and blocks. Its exception reaches the caller
            // wrapped in an AggregateException by Wait.
            Task<bool> task = Task.Run(async () => await OpenAsync(args));
            task.Wait();
            return task.Result;
        }
        public async Task<bool> OpenAsync(string[] args)
        {
            bool isOpen = false;
            lock (_lockState)
            {
                // Opening is allowed only from Created. Switching to Initializing inside the lock
                // reserves the board, so a second concurrent caller sees a different state and
                // throws.
                isOpen = _state == States.Created;
                if (isOpen)
                {
                    _state = States.Initializing;
                }
            }

            if (!isOpen)
            {
                // Also thrown when the board is already open or a command is in progress.
                throw new JetiBoardDriverException(_logger, ToString(), "Jeti Board is busy, cannot open");
            }

            //simulate the opening process
            await Task.Delay(0);

            // Finishes the transition started above. Commands issued in the meantime see
            // Initializing and are accepted.
            lock (_lockState)
            {
                _state = States.Open;
            }

            return true;
        }

        public Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            // Simply echoes the requested mode back.
            return Task.FromResult(offlineMode);
        }

        private async Task<bool> SyncFirmware(bool reload, CancellationToken cancellationToken)
        {
            // SyncBoardTime always returns true, so reload always ends up true. The result is then
            // just the sensor-width result: false | true = true, and true & true = true.
            bool success = SyncBoardTime();
            reload = reload | success;

            return reload & await GetSensorWidthAsync(cancellationToken);
        }

        private bool SyncBoardTime()
        {
            // Synchronize the HOST time with the internal time on the controller.
            // This is necessary in the case of external synchronization through hardware trigger.
            _api.GenerateCommand(out ResponseType _, ControlCommand.TIMESTAMP, true, null);
            // With no device, the hardware timer is fixed at 0 ticks. The handshake pairs it with
            // the current host UTC time.
            ulong hwTimer = 0u;
            DateTime now = DateTime.UtcNow;

            HandshakeSync = new KeyValuePair<DateTime, ulong>(now, hwTimer);

            // "O" is the round-trip ISO 8601 format, so the logged time keeps full precision and
            // its UTC kind.
            string msg = $"Sync Board: {_deviceId} - timer {hwTimer} ticks at {now.ToString("O") } UTC timestamp";

            _logger?.LogInformation(msg);
            return true;
        }

        public bool Close()
        {
            // Same blocking pattern as Open: CloseAsync runs on the thread pool and Wait rethrows
            // failures as AggregateException.
            Task<bool> task = Task.Run(async () => await CloseAsync());
            task.Wait();
            return task.Result;
        }

        public async Task<bool> CloseAsync()
        {
            lock (_lockState)
            {
                // Resets to Created from any state, including Request or Streaming, which lets
                // OpenAsync succeed again.
                _state = States.Created;
            }

            return true;
        }

        private async Task<bool> GetSensorWidthAsync(CancellationToken cancellationToken)
        {
            //simulate
            await Task.Delay(0);

            // Fixed simulated width of 4096 pixels.
            SensorWidth = 4096u;
            return true;
        }

        public async Task<IResponseFirmware> ExecuteCommandAsync(string command, ResponseType dataType, CancellationToken cancellationToken)
        {
            // Passes a zero timeout. The simulation never waits on it.
            return await ExecuteLongLastingCommandAsync(command, dataType, TimeSpan.Zero, cancellationToken);
        }

        private async Task<ResponseFirmware> ExecuteLongLastingCommandAsync(string command, ResponseType dataType, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Failures are returned as a ResponseFirmware carrying an exception, not thrown. Input
            // checks run before the state is touched, so a rejected command never changes _state.
            if (dataType != ResponseType.BinaryWord && string.IsNullOrEmpty(command))
            {
                return new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, "Cannot send empty command"));
            }

            if (dataType == ResponseType.BinaryWord)
            {
                return new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, $"Handling of given command is not yet implemented: {command}"));
            }

            if (dataType == ResponseType.MultiLine || dataType == ResponseType.ArrayWavelengthOnly)
            {
                return new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, $"Handling of response {dataType} is not yet implemented"));
            }

            //determine the state
            //select the state confirmation
            bool isOpen = false;
            bool isStreaming = false;
            States prevState = States.Created;

            lock (_lockState)
            {
                // Kept so the finally block can put back exactly the state this call replaced.
                prevState = _state;

                // Initializing counts as open, so commands sent while OpenAsync is running are
                // accepted. Switching to Request makes a concurrent call see a busy board and be
                // refused.
                isOpen = (prevState == States.Open) || (prevState == States.Initializing);
                isStreaming = prevState == States.Streaming;
                if (isOpen)
                {
                    _state = States.Request;
                }
            }

            // Reached from Created or Request, meaning the board is not opened or another command
            // holds it.
            if (!isOpen && !isStreaming)
            {
                return new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, $"Cannot start {nameof(ExecuteLongLastingCommandAsync)}: Hardware is busy - being in state: {_state}"));
            }

            // If in streaming mode, response types other than 'NoOutput' or 'BinaryConfirmation'
            // are not allowed.
            if (isStreaming && (dataType != ResponseType.NoOutput) && (dataType != ResponseType.BinaryConfirmation))
            {
                return new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, $"Cannot start {nameof(ExecuteLongLastingCommandAsync)}: Hardware is streaming - cannot process response type: {dataType}"));
            }

            // Starts as a "not implemented" error. The response types whose cases only break keep
            // this error.
            ResponseFirmware response = new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, $"Handling of response {dataType} is not yet implemented"));
            // Task.Delay with the token fails at once if the token is already cancelled. The catch
            // below turns that into an error response.
            try
            {
                //simulate command execution
                await Task.Delay(0, cancellationToken);

                switch (dataType)
                {
                    case ResponseType.NoOutput:
                        // NoOutput, BinaryConfirmation and any type not listed all resolve to a
                        // plain ACK.
                        response = new ResponseFirmware(_logger, _deviceId, command, (byte)ResponseError.ACK);
                        break;
                    case ResponseType.BinaryWord:
                        {
                            ushort[] values = new ushort[SensorWidth];
                            response = new ResponseFirmware(_logger, _deviceId, command, values, dataType, DateTime.UtcNow);
                        }
                        break;
                    case ResponseType.BinaryConfirmation:
                        {
                            response = new ResponseFirmware(_logger, _deviceId, command, (byte)ResponseError.ACK);
                            break;
                        }
                    // These types leave the "not implemented" error response in place.
                    case ResponseType.BinaryInt:
                    case ResponseType.BinaryFloat:
                    case ResponseType.ArrayWavelengthPixel:
                    case ResponseType.Date:
                    case ResponseType.Time:
                    case ResponseType.BinaryFile:
                    case ResponseType.BinaryChunkFile:
                        break;
                    default:
                        {
                            response = new ResponseFirmware(_logger, _deviceId, command, (byte)ResponseError.ACK);
                            break;
                        }
                }

                //end of use
                return response;

            }
            catch (Exception ex)
            {
                //error occured reset
                response = new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, $"Cannot obtain response to a command: {command} - of type: {dataType}", ex));
                // After the exception response is returned, the finally block still runs and
                // restores the state.
                return response;

            }
            finally
            {
                // Only calls that moved the state to Request restore it. A streaming call never
                // changed the state, so it leaves it as it is.
                if (isOpen)
                {
                    lock (_lockState)
                    {
                        _state = prevState;
                    }
                }
            }
        }

        public async Task<bool> RestoreFirmwareParametersAsync(bool fromFactory, CancellationToken cancellationToken)
        {
            // A factory restore uses RESTORE and then re-syncs. Otherwise the DEFAULT parameter
            // command is sent.
            if (fromFactory)
            {
                return await RestoreFactoryFirmwareParametersAsync(cancellationToken);
            }
            return await RestoreDefaultFirmwareParametersAsync(cancellationToken);
        }

        private async Task<bool> RestoreDefaultFirmwareParametersAsync(CancellationToken cancellationToken)
        {
            // GenerateCommand returns both the command text and the response type that
            // ExecuteCommandAsync uses to simulate the answer.
            string command = _api.GenerateCommand(out ResponseType type, ParameterCommand.DEFAULT, ParameterSubCommand.None, false, null);
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            // Succeeds only when a response exists and its Confirmation is set.
            return (response != null) && response.Confirmation;
        }

        private async Task<bool> RestoreFactoryFirmwareParametersAsync(CancellationToken cancellationToken)
        {
            string command = _api.GenerateCommand(out ResponseType type, ParameterCommand.RESTORE, ParameterSubCommand.None, false, null);
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            // Stops before any re-sync if the restore command was not confirmed.
            if ((response == null) || !response.Confirmation)
            {
                return false;
            }

            await Task.Delay(0);

            //we should read back key parameters - otherwise our software concept is not aligned with the firmware
            return await SyncFirmware(true, cancellationToken);
        }

        public async Task<bool> SaveFirmwareParametersAsync(bool toFactory, CancellationToken cancellationToken)
        {
            // Saving to factory sends BACKUP, and the default save sends SAVE. Both report the
            // response's Confirmation.
            if (toFactory)
            {
                return await SaveFactoryFirmwareParametersAsync(cancellationToken);
            }

            return await SaveDefaultFirmwareParametersAsync(cancellationToken);
        }

        private async Task<bool> SaveDefaultFirmwareParametersAsync(CancellationToken cancellationToken)
        {
            string command = _api.GenerateCommand(out ResponseType type, ParameterCommand.SAVE, ParameterSubCommand.None, false, null);
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            return (response != null) && response.Confirmation;
        }

        private async Task<bool> SaveFactoryFirmwareParametersAsync(CancellationToken cancellationToken)
        {
            string command = _api.GenerateCommand(out ResponseType type, ParameterCommand.BACKUP, ParameterSubCommand.None, false, null);
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            return (response != null) && response.Confirmation;
        }

        // returns always true
        public Task<bool> SoftResetAsync(bool onlyUsb, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Implements the <see cref="IDisposable"/> disposing pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer work is needed once disposal has run explicitly.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implements the <see cref="IDisposable"/> disposing pattern.
        /// </summary>
        /// <param name="bDisposing"><c>True</c> when an explicit call has been placed.</param>
        private void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                try
                {
                    using (ManualResetEvent resetEvent = new ManualResetEvent(false))
                    {
                    }
                }
                catch (Exception ex)
                {
                    // Errors during disposal are only logged as warnings and are not rethrown.
                    _logger?.LogWarning(ex, "Exception occurred at disposing of virtual Jeti Board " + _deviceId);
                }
            }
        }
    }
}
