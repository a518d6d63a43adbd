/*
 * Drives a spectrometer board over whichever of two port drivers it was built with, and lets only
 * one request and its reply use the port at a time through a one-slot semaphore. Getters and
 * setters build a command string with the current command factory and pass it to
 * ExecuteCommandAsync. That method picks the port read from the response type the factory returned
 * and turns failures into an error carried by the response. OpenAsync must run first, since it
 * reads the firmware version and then rebuilds the factory, sensor width and timer pair to match
 * it.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.EthernetPortDriver;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;
using Thorlabs.ManagedDevice.SerialPortDriver;
using MessageType = Thorlabs.ManagedDevice.EthernetPortDriver.SupportedMessageType;
using SerialMessageType = Thorlabs.ManagedDevice.SerialPortDriver.SupportedMessageType;

namespace Thorlabs.ManagedDevice.JetiBoardDriver
{
    /// <summary>
    /// Driver of a real Jeti board reached through a serial or an Ethernet port. Requests are built
    /// by the command factory ("*PARA:TINT 100", "*MEAS:TEMPE" ...) and sent one at a time over the
    /// port, whose manager owns and opens it; the reply is read in the form the factory names for
    /// the command: a text line, a confirmation byte, a timestamped binary block or a memory file.
    /// </summary>
    public sealed class JetiBoardTr : IJetiBoardDriver
    {
        /// <summary>
        /// Time given to the board to answer a command, added to the exposure for measurements.
        /// </summary>
        public const int LatencyCommand_ms = 1000;

        private readonly ILogger? _logger;
        private readonly string _deviceId;
        private readonly ISerialPortDriver? _portSerial;
        private readonly IEthernetPortDriver? _portEthernet;
        /// <summary>
        /// One slot: every port exchange waits here first, and IsBusy reads a count of zero as a
        /// request in flight.
        /// </summary>
        private readonly SemaphoreSlim _lockRequest = new(1, 1);

        /// <summary>
        /// Replaced whenever the firmware version or generation becomes known, so the command text
        /// and expected reply type follow the board's command set.
        /// </summary>
        private CommandFactory _api;
        private string _firmwareVersion;
        private bool _isOpen;
        private bool _disposed;
        /// <summary>
        /// Starts with an empty command, which makes RunConfiguredMeasurementAsync throw until
        /// SetMeasurementCommand has stored one.
        /// </summary>
        private KeyValuePair<string, TimeSpan> _measurement = new(string.Empty, TimeSpan.Zero);

        public JetiBoardTr(ILogger? logger, string deviceId, ISerialPortDriver port, string firmwareVersion)
            : this(logger, deviceId, firmwareVersion)
        {
            // The public constructors reject a null port, so exactly one of the two port fields is
            // set for the driver's lifetime; Port and the port-access helpers rely on this.
            _portSerial = port ?? throw new JetiBoardDriverException(logger, deviceId, "Cannot instantiate Jeti Board without Serial Port");
        }

        public JetiBoardTr(ILogger? logger, string deviceId, IEthernetPortDriver port, string firmwareVersion)
            : this(logger, deviceId, firmwareVersion)
        {
            _portEthernet = port ?? throw new JetiBoardDriverException(logger, deviceId, "Cannot instantiate Jeti Board without Ethernet Port");
        }

        private JetiBoardTr(ILogger? logger, string deviceId, string firmwareVersion)
        {
            // Both public constructors pass through here before storing their port, so an empty ID
            // fails before any port is kept.
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new JetiBoardDriverException(logger, "Cannot instantiate Jeti Board device with empty ID");
            }

            _logger = logger;
            _deviceId = deviceId;
            _firmwareVersion = firmwareVersion ?? string.Empty;
            // This factory is built from the version the caller supplied, possibly empty, and is
            // used only until OpenAsync reads the real version from the board.
            _api = new CommandFactory(_firmwareVersion, _deviceId, logger);
        }

        /// <summary>
        /// The Ethernet port wins when present; otherwise the serial field is known to be set,
        /// which the null-forgiving operator asserts.
        /// </summary>
        private IManagedDevice Port => (IManagedDevice?)_portEthernet ?? _portSerial!;

        public override string ToString()
        {
            return $"{nameof(JetiBoardTr)} [id: {_deviceId}; Open: {_isOpen}; Port: {Port.DeviceId}; Via Ethernet: {ConnectedViaEthernet}]";
        }

        #region IManagedDevice

        public string DeviceId => _deviceId;

        public bool IsOpen => _isOpen;

        public bool IsOffline => !_isOpen || Port.IsOffline;

        public DateTime OfflineTimestamp => Port.OfflineTimestamp;

        public DateTime HandshakingTimestamp => Port.HandshakingTimestamp;

        public bool Open(string[] args)
        {
            // Runs the asynchronous open on a pool thread and blocks the caller until it finishes,
            // returning its result.
            Task<bool> task = Task.Run(async () => await OpenAsync(args));
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// Opens the port if its manager has not done it yet, then reads the firmware version,
        /// which selects the command set, the sensor width and the board timer.
        /// </summary>
        public async Task<bool> OpenAsync(string[] args)
        {
            if (_isOpen)
            {
                return true;
            }

            // A port that its manager has already opened is reused as it is, and null arguments
            // become an empty array.
            if (!Port.IsOpen && !await Port.OpenAsync(args ?? new string[0]))
            {
                return false;
            }

            var cancellationToken = CancellationToken.None;

            string version = await GetGeneralInformationAsync(GeneralCommand.VERS, cancellationToken);
            // An empty version reply keeps the version and factory from construction, so the later
            // commands still go out in that command set.
            if (!string.IsNullOrEmpty(version))
            {
                _firmwareVersion = version;
                _api = new CommandFactory(version, _deviceId, _logger);
            }

            // A negative reply is clamped to 0 before the cast to uint, and 0 later keeps the
            // driver closed. An error reply makes NumberOf throw, and that exception leaves
            // OpenAsync.
            SensorWidth = (uint)Math.Max(0f, await GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.WRAN));

            // The board timer read together with the host time maps later measurement stamps to
            // wall time.
            string tick = (await ControlCommandAsync(cancellationToken, ControlCommand.TIMESTAMP)).Response;
            // Only the first word of the reply is parsed. If it is not an integer, hwTimer stays 0
            // and the pair still records the host time.
            ulong.TryParse(tick.Split(' ').FirstOrDefault(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong hwTimer);
            HandshakeSync = new KeyValuePair<DateTime, ulong>(DateTime.UtcNow, hwTimer);

            // The sensor width is the only success test here, so a board that answered everything
            // but the width request is reported as not open.
            _isOpen = SensorWidth > 0;
            _logger?.LogInformation($"Jeti Board '{_deviceId}' firmware '{_firmwareVersion}', sensor width {SensorWidth}, timer {hwTimer}");
            return _isOpen;
        }

        public bool Close()
        {
            Task<bool> task = Task.Run(async () => await CloseAsync());
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// The port stays with its manager, which closes it.
        /// </summary>
        public Task<bool> CloseAsync()
        {
            // Only the driver's own flag is cleared, which makes IsOffline true; the port and the
            // semaphore stay usable, so OpenAsync can run again.
            _isOpen = false;
            return Task.FromResult(true);
        }

        public Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            return Port.ControlOnlineModeAsync(offlineMode);
        }

        #endregion IManagedDevice

        #region Properties

        public uint SensorWidth { get; private set; }

        public bool ConnectedViaEthernet => _portEthernet != null;

        public bool IsBusy => _lockRequest.CurrentCount == 0;

        public bool IsListeningInputHardwareTrigger { get; private set; }

        public FirmwareGeneration FirmwareApi => _api.Generation;

        public string FirmwareVersion => _firmwareVersion;

        public KeyValuePair<DateTime, ulong> HandshakeSync { get; private set; }

        public KeyValuePair<string, TimeSpan> CurrentMeasurementCommand => _measurement;

        #endregion Properties

        public bool SetOperationMode(FirmwareGeneration generation)
        {
            // Only swaps the command set; nothing is sent to the board, so the result is always
            // true.
            _api = new CommandFactory(generation, _deviceId, _logger);
            return true;
        }

        #region Parameters

        public async Task<string> GetGeneralInformationAsync(GeneralCommand command, CancellationToken cancellationToken)
        {
            string request = _api.GenerateCommand(out ResponseType type, command, true, null);
            return (await ExecuteCommandAsync(request, type, cancellationToken)).Response;
        }

        public async Task<bool> GetParameterAsFlagValueAsync(CancellationToken cancellationToken, ParameterCommand param)
        {
            // Any positive number counts as set; for example a reply of 1 gives true, while 0 or a
            // negative gives false.
            return await GetParameterAsFloatValueAsync(cancellationToken, param) > 0.0f;
        }

        public async Task<float> GetParameterAsFloatValueAsync(CancellationToken cancellationToken, ParameterCommand param)
        {
            string request = _api.GenerateCommand(out ResponseType type, param, ParameterSubCommand.None, true, null);
            return NumberOf(await ExecuteCommandAsync(request, type, cancellationToken));
        }

        /// <summary>
        /// The board answers with the value and, for addresses, a flag whether it was assigned
        /// dynamically, e.g. "192.168.0.160 1"; a single value is its own flag, e.g. "1" for DHCP.
        /// </summary>
        public async Task<KeyValuePair<string, bool>> GetEthernetParameterAsync(CancellationToken cancellationToken, ParameterSubCommand sub)
        {
            string reply = await GetParameterAsStringAsync(cancellationToken, ParameterCommand.ETH, sub);
            // For example a reply of an address followed by "0" splits into two tokens: the first
            // becomes the value and the last gives false. A single token "1" serves as both value
            // and flag, and an empty reply gives an empty value with false.
            string[] tokens = reply.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string value = tokens.FirstOrDefault() ?? string.Empty;
            return new KeyValuePair<string, bool>(value, (tokens.LastOrDefault() ?? string.Empty) == "1");
        }

        public async Task<float> GetWavelengthDispersionCoefficientAsync(CancellationToken cancellationToken, int order)
        {
            // The order is appended to the command name, e.g. "*PARA:FIT3?".
            string request = _api.GenerateCommand(out ResponseType type, ParameterCommand.FIT, ParameterSubCommand.Poly, true, new[] { order.ToString(CultureInfo.InvariantCulture) });
            return NumberOf(await ExecuteCommandAsync(request, type, cancellationToken));
        }

        public async Task<string> GetParameterAsStringAsync(CancellationToken cancellationToken, ParameterCommand param, ParameterSubCommand sub = ParameterSubCommand.None, string[]? args = null)
        {
            string request = _api.GenerateCommand(out ResponseType type, param, sub, true, args);
            IResponseFirmware response = await ExecuteCommandAsync(request, type, cancellationToken);
            // Unlike the numeric getters, a text reply is not parsed, so only a transport or board
            // error is raised here.
            if (response.Error != null)
            {
                throw response.Error;
            }
            return response.Response;
        }

        public Task<bool> SetEthernetParameterAsync(CancellationToken cancellationToken, ParameterSubCommand sub, string arg)
        {
            return SetParameterAsync(cancellationToken, ParameterCommand.ETH, sub, new[] { arg });
        }

        public Task<bool> SetWavelengthDispersionCoefficientAsync(CancellationToken cancellationToken, int order, float arg)
        {
            // The order and the value both travel as invariant-culture text, so 0.5 is always
            // written with a point whatever the host locale.
            return SetParameterAsync(cancellationToken, ParameterCommand.FIT, ParameterSubCommand.Poly, new[] { order.ToString(CultureInfo.InvariantCulture), arg.ToString(CultureInfo.InvariantCulture) });
        }

        public async Task<bool> SetParameterAsync(CancellationToken cancellationToken, ParameterCommand command, ParameterSubCommand sub = ParameterSubCommand.None, string[]? args = null)
        {
            string request = _api.GenerateCommand(out ResponseType type, command, sub, false, args);
            return (await ExecuteCommandAsync(request, type, cancellationToken)).Confirmation;
        }

        public Task<bool> SetParameterFlagAsync(CancellationToken cancellationToken, ParameterCommand command, bool arg)
        {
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
        /// Trigger mode 3 starts a measurement on the input trigger, 0 runs free; the second
        /// argument tells whether the averaging loop waits for a trigger per frame.
        /// </summary>
        public async Task<bool> SwitchInputHardwareTriggerAsync(bool on, bool aveNoWait, CancellationToken cancellationToken)
        {
            // For example on with aveNoWait off sends the arguments "3" and "0".
            bool done = await SetParameterAsync(cancellationToken, ParameterCommand.TRIG, ParameterSubCommand.None, new[] { on ? "3" : "0", aveNoWait ? "1" : "0" });
            if (done)
            {
                // The listening flag only changes when the board confirms, so a rejected switch
                // leaves the previous state reported.
                IsListeningInputHardwareTrigger = on;
            }
            return done;
        }

        /// <summary>
        /// Replies read as text lines carry the number as their first word.
        /// </summary>
        private float NumberOf(IResponseFirmware response)
        {
            if (response.Error != null)
            {
                throw response.Error;
            }
            // A FloatValue reply has already been parsed by the response object; other text
            // replies are parsed here from their text.
            if (response.DataType == ResponseType.FloatValue)
            {
                return response.NumberFromResponse;
            }
            if (!ResponseFirmware.TryConvertResponseToNumber(response.Response, out float number, out string issue))
            {
                // The parser's own message about the failure becomes the exception text.
                throw new JetiBoardDriverException(_logger, _deviceId, issue);
            }
            return number;
        }

        #endregion Parameters

        #region Measurement

        /// <summary>
        /// Builds "*MEAS:LIGHT exposure_ms average delay_ms"; the expected duration is exposure
        /// times average.
        /// </summary>
        public bool SetMeasurementCommand(double hwTrigOutDelay_ms, double exposure_ms, int hwAve)
        {
            // Written as not-greater-than so that a NaN exposure is rejected together with zero
            // and negative values. Fewer than one average and a negative delay are refused as
            // well, and on refusal the stored command is left unchanged.
            if (!(exposure_ms > 0.0) || hwAve < 1 || hwTrigOutDelay_ms < 0.0)
            {
                return false;
            }

            string[] args = new[] {
                exposure_ms.ToString(CultureInfo.InvariantCulture),
                hwAve.ToString(CultureInfo.InvariantCulture),
                hwTrigOutDelay_ms.ToString(CultureInfo.InvariantCulture) };
            string command = _api.GenerateCommand(out ResponseType _, MeasureCommand.LIGHT, false, args);
            // For example 100 ms exposure with 5 averages stores a duration of 500 ms. The command
            // and its duration are stored together, so a run always uses the duration that belongs
            // to its command.
            _measurement = new KeyValuePair<string, TimeSpan>(command, TimeSpan.FromMilliseconds(exposure_ms * hwAve));
            return true;
        }

        /// <summary>
        /// The reply is a timestamped block of 16-bit counts, one per pixel.
        /// </summary>
        public async Task<KeyValuePair<ulong, double[]>> RunConfiguredMeasurementAsync(CancellationToken cancellationToken)
        {
            // KeyValuePair is a struct, so this local copy keeps the command and duration of this
            // run fixed even if SetMeasurementCommand runs meanwhile.
            var measurement = _measurement;
            if (string.IsNullOrEmpty(measurement.Key))
            {
                throw new JetiBoardDriverException(_logger, _deviceId, "Measurement is not configured");
            }

            // For example a 500 ms duration gives a timeout of 500 + 1000 = 1500 ms; Ceiling
            // rounds any fraction of a millisecond up.
            int timeout = (int)Math.Ceiling(measurement.Value.TotalMilliseconds) + LatencyCommand_ms;
            KeyValuePair<ulong, byte[]> raw;
            // The wait sits outside the try, so a cancelled wait throws without releasing a slot
            // it never took.
            await _lockRequest.WaitAsync(cancellationToken);
            try
            {
                // The port is called directly and not through ExecuteCommandAsync, because this
                // method already holds the semaphore, which is not reentrant, and a second wait
                // would never return.
                raw = await RequestBinaryAsync(measurement.Key, timeout, cancellationToken, MessageType.FormatAtime);
            }
            finally
            {
                _lockRequest.Release();
            }

            // Unlike ExecuteCommandAsync, failures here are thrown to the caller instead of being
            // carried in a response.
            if (!ResponseFirmware.PrepareBinaryMeas(raw.Value, out double[] data, out Exception ex))
            {
                throw new JetiBoardDriverException(_logger, _deviceId, "Cannot extract spectrum from measurement: " + measurement.Key, ex);
            }
            // The key is the timestamp that the port delivered with the block, in the board's
            // timer units, which HandshakeSync can relate to host time.
            return new KeyValuePair<ulong, double[]>(raw.Key, data);
        }

        public async Task<float> MeasureTemperatureElectronicsAsync(CancellationToken cancellationToken)
        {
            string request = _api.GenerateCommand(out ResponseType type, MeasureCommand.TEMPE, false, null);
            return NumberOf(await ExecuteCommandAsync(request, type, cancellationToken));
        }

        #endregion Measurement

        #region Shutter and LED

        public async Task<bool> GetShutterPositionAsync(CancellationToken cancellationToken)
        {
            string request = _api.GenerateCommand(out ResponseType type, ControlCommand.MOTOR, true, null);
            // Any positive reply counts as open.
            return NumberOf(await ExecuteCommandAsync(request, type, cancellationToken)) > 0.0f;
        }

        public async Task<bool> SetShutterPositionAsync(bool open, CancellationToken cancellationToken)
        {
            string request = _api.GenerateCommand(out ResponseType type, ControlCommand.MOTOR, false, new[] { open ? "1" : "0" });
            return (await ExecuteCommandAsync(request, type, cancellationToken)).Confirmation;
        }

        /// <summary>
        /// The colour is a line of three flags, red green blue, e.g. "0 1 0".
        /// </summary>
        public async Task<bool[]> GetLedColorAsync(CancellationToken cancellationToken)
        {
            string request = _api.GenerateCommand(out ResponseType type, ControlCommand.LED, true, null);
            IResponseFirmware response = await ExecuteCommandAsync(request, type, cancellationToken);
            if (response.Error != null)
            {
                throw response.Error;
            }
            // Each space-separated token equal to "1" becomes true and any other token false; for
            // example "0 1 0" gives false, true, false.
            return response.Response.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(flag => flag == "1").ToArray();
        }

        public async Task<bool> SetLedColorAsync(bool[] color, CancellationToken cancellationToken)
        {
            // Each flag becomes "1" or "0" in the order given; for example true, false, false
            // sends "1", "0", "0".
            string request = _api.GenerateCommand(out ResponseType type, ControlCommand.LED, false, color.Select(flag => flag ? "1" : "0").ToArray());
            return (await ExecuteCommandAsync(request, type, cancellationToken)).Confirmation;
        }

        #endregion Shutter and LED

        #region File memory

        /// <summary>
        /// The file is asked for by name, e.g. "*MMEM:DATA? ampcorrdata.00"; a missing file is
        /// rejected by the board and comes back unconfirmed.
        /// </summary>
        public Task<IResponseFirmware> ReadFileMemoryAsync(bool withIndex, string filename, CancellationToken cancellationToken)
        {
            // The file name is appended after the generated command with a single space, not
            // passed as a factory argument.
            string request = _api.GenerateCommand(out ResponseType type, MemoryCommand.DATA, withIndex, true, null) + " " + filename;
            return ExecuteCommandAsync(request, type, cancellationToken);
        }

        /// <summary>
        /// The name and the byte count go with the command, e.g. "*MMEM:DATA limits.double 8",
        /// then the bytes; the board confirms once it has stored them.
        /// </summary>
        public async Task<bool> WriteFileMemoryAsync(string filename, byte[] payload, CancellationToken cancellationToken)
        {
            // Empty names and payloads are refused before the semaphore is taken, so nothing
            // reaches the board.
            if (string.IsNullOrEmpty(filename) || payload == null || payload.Length == 0)
            {
                return false;
            }

            // For example an 8-byte payload sends "8" as its count; the reply type from the
            // factory is ignored because the confirmation byte is read here.
            string request = _api.GenerateCommand(out ResponseType _, MemoryCommand.DATA, false, false, new[] { filename, payload.Length.ToString(CultureInfo.InvariantCulture) });
            await _lockRequest.WaitAsync(cancellationToken);
            try
            {
                // The port is called directly for the same reason as in the measurement run: this
                // method already holds the non-reentrant semaphore.
                var reply = await RequestBinaryWithPayloadAsync(request, payload, LatencyCommand_ms, cancellationToken, MessageType.ByteConfirmation);
                // Only a first reply byte equal to ACK counts as stored; an empty or missing reply
                // is a failure.
                return reply.Value != null && reply.Value.Length > 0 && reply.Value[0] == (byte)ResponseError.ACK;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into false, so callers of this method see no
                // exception.
                _logger?.LogWarning(ex, $"Cannot write file '{filename}' into memory of Jeti Board '{_deviceId}'");
                return false;
            }
            finally
            {
                _lockRequest.Release();
            }
        }

        #endregion File memory

        #region Commands of all categories

        public Task<IResponseFirmware> MeasureCommandAsync(CancellationToken cancellationToken, MeasureCommand command, bool isGetter = true, string[]? args = null)
        {
            return ExecuteCommandAsync(_api.GenerateCommand(out ResponseType type, command, isGetter, args), type, cancellationToken);
        }

        public Task<IResponseFirmware> ConfigureCommandAsync(CancellationToken cancellationToken, ConfigureCommand command, bool isGetter = true, string[]? args = null)
        {
            return ExecuteCommandAsync(_api.GenerateCommand(out ResponseType type, command, isGetter, args), type, cancellationToken);
        }

        public Task<IResponseFirmware> ControlCommandAsync(CancellationToken cancellationToken, ControlCommand command, bool isGetter = true, string[]? args = null)
        {
            return ExecuteCommandAsync(_api.GenerateCommand(out ResponseType type, command, isGetter, args), type, cancellationToken);
        }

        public Task<IResponseFirmware> CalculateCommandAsync(CancellationToken cancellationToken, CalculateCommand command, CalculateSubCommand sub = CalculateSubCommand.None, bool isGetter = true, string[]? args = null)
        {
            return ExecuteCommandAsync(_api.GenerateCommand(out ResponseType type, command, sub, isGetter, args), type, cancellationToken);
        }

        public Task<IResponseFirmware> CalibrateCommandAsync(CancellationToken cancellationToken, CalibrateCommand command, bool isGetter = true, string[]? args = null)
        {
            return ExecuteCommandAsync(_api.GenerateCommand(out ResponseType type, command, isGetter, args), type, cancellationToken);
        }

        public Task<IResponseFirmware> FetchCommandAsync(CancellationToken cancellationToken, FetchCommand command, FetchSubCommand sub = FetchSubCommand.None, bool isGetter = true, string[]? args = null)
        {
            return ExecuteCommandAsync(_api.GenerateCommand(out ResponseType type, command, sub, isGetter, args), type, cancellationToken);
        }

        public Task<IResponseFirmware> StatusCommandAsync(CancellationToken cancellationToken, StatusCommand command, bool isGetter = true, string[]? args = null)
        {
            return ExecuteCommandAsync(_api.GenerateCommand(out ResponseType type, command, isGetter, args), type, cancellationToken);
        }

        public Task<IResponseFirmware> HelpCommandAsync(CancellationToken cancellationToken, HelpCommand command, bool isGetter = true, string[]? args = null)
        {
            return ExecuteCommandAsync(_api.GenerateCommand(out ResponseType type, command, isGetter, args), type, cancellationToken);
        }

        /// <summary>
        /// Sends the command and reads the reply in the given form. Failures come back as a
        /// response carrying the error; one request runs at a time.
        /// </summary>
        public async Task<IResponseFirmware> ExecuteCommandAsync(string command, ResponseType dataType, CancellationToken cancellationToken)
        {
            // An empty command gets an error response without waiting on the semaphore or touching
            // the port.
            if (string.IsNullOrEmpty(command))
            {
                return new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, "Cannot send empty command"));
            }

            // Taken before the try, so a cancelled wait raises OperationCanceledException to the
            // caller and does not release an untaken slot.
            await _lockRequest.WaitAsync(cancellationToken);
            try
            {
                switch (dataType)
                {
                    case ResponseType.NoOutput:
                        {
                            // Nothing is read back, so a successful write is reported with a
                            // synthesised ACK to make Confirmation true.
                            bool written = await WriteLineAsync(command, cancellationToken);
                            return written
                                ? new ResponseFirmware(_logger, _deviceId, command, (byte)ResponseError.ACK)
                                : new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, "Cannot send command: " + command));
                        }
                    case ResponseType.SingleLine:
                    case ResponseType.FloatValue:
                        {
                            string line = await RequestLineAsync(command, LatencyCommand_ms, cancellationToken);
                            return new ResponseFirmware(_logger, _deviceId, command, line, dataType);
                        }
                    case ResponseType.BinaryConfirmation:
                        {
                            var reply = await RequestBinaryAsync(command, LatencyCommand_ms, cancellationToken, MessageType.ByteConfirmation);
                            // A missing or empty reply becomes code 0, which is not ACK, so
                            // Confirmation then reads false.
                            byte code = reply.Value != null && reply.Value.Length > 0 ? reply.Value[0] : (byte)0;
                            return new ResponseFirmware(_logger, _deviceId, command, code);
                        }
                    case ResponseType.BinaryWord:
                        {
                            var reply = await RequestBinaryAsync(command, LatencyCommand_ms, cancellationToken, MessageType.FormatAtime);
                            if (!ResponseFirmware.PrepareBinaryMeas(reply.Value, out double[] data, out Exception ex))
                            {
                                throw new JetiBoardDriverException(_logger, _deviceId, "Cannot extract counts from response", ex);
                            }
                            // The counts are narrowed to ushort, and the stamp is the host's UTC
                            // time on receipt, not the board's timer value.
                            return new ResponseFirmware(_logger, _deviceId, command, data.Select(d => (ushort)d).ToArray(), dataType, DateTime.UtcNow);
                        }
                    case ResponseType.BinaryInt:
                        {
                            var reply = await RequestBinaryAsync(command, LatencyCommand_ms, cancellationToken, MessageType.FormatA);
                            if (!ResponseFirmware.PrepareBinaryRefer(reply.Value, out uint[] data, out Exception ex))
                            {
                                throw new JetiBoardDriverException(_logger, _deviceId, "Cannot extract integers from response", ex);
                            }
                            return new ResponseFirmware(_logger, _deviceId, command, data);
                        }
                    case ResponseType.BinaryFloat:
                        {
                            var reply = await RequestBinaryAsync(command, LatencyCommand_ms, cancellationToken, MessageType.FormatA);
                            if (!ResponseFirmware.PrepareBinaryCalc(reply.Value, out float[] data, out Exception ex))
                            {
                                throw new JetiBoardDriverException(_logger, _deviceId, "Cannot extract numbers from response", ex);
                            }
                            return new ResponseFirmware(_logger, _deviceId, command, data);
                        }
                    case ResponseType.BinaryFile:
                    case ResponseType.BinaryChunkFile:
                        {
                            var reply = await RequestBinaryAsync(command, LatencyCommand_ms, cancellationToken, MessageType.MMemFile);
                            return new ResponseFirmware(_logger, _deviceId, command, reply, dataType);
                        }
                    default:
                        // Reply types without a case come back as an error response, not as an
                        // exception.
                        return new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, $"Handling of response {dataType} is not yet implemented"));
                }
            }
            catch (Exception ex)
            {
                // This also catches the extraction exceptions thrown inside the switch, so every
                // failure after the wait reaches the caller as a response carrying the error.
                return new ResponseFirmware(_logger, _deviceId, command, new JetiBoardDriverException(_logger, _deviceId, $"Cannot obtain response to a command: {command} - of type: {dataType}", ex));
            }
            finally
            {
                // Released on every path out of the try, including early returns and caught
                // exceptions.
                _lockRequest.Release();
            }
        }

        #endregion Commands of all categories

        #region Firmware parameters

        /// <summary>
        /// fromFactory selects RESTORE followed by a resync of the firmware, otherwise DEFAULT.
        /// </summary>
        public async Task<bool> RestoreFirmwareParametersAsync(bool fromFactory, CancellationToken cancellationToken)
        {
            string request = _api.GenerateCommand(out ResponseType type, fromFactory ? ParameterCommand.RESTORE : ParameterCommand.DEFAULT, ParameterSubCommand.None, false, null);
            bool restored = (await ExecuteCommandAsync(request, type, cancellationToken)).Confirmation;
            // DEFAULT and a rejected RESTORE return the confirmation directly; only a confirmed
            // factory restore goes on to reopen.
            if (!restored || !fromFactory)
            {
                return restored;
            }

            // Clearing the flag stops OpenAsync from returning early, so it reads the version,
            // sensor width and timer again after the restore. It runs after ExecuteCommandAsync
            // has released the semaphore.
            _isOpen = false;
            return await OpenAsync(new string[0]);
        }

        /// <summary>
        /// toFactory selects BACKUP, otherwise SAVE.
        /// </summary>
        public async Task<bool> SaveFirmwareParametersAsync(bool toFactory, CancellationToken cancellationToken)
        {
            string request = _api.GenerateCommand(out ResponseType type, toFactory ? ParameterCommand.BACKUP : ParameterCommand.SAVE, ParameterSubCommand.None, false, null);
            return (await ExecuteCommandAsync(request, type, cancellationToken)).Confirmation;
        }

        /// <summary>
        /// onlyUsb resets the USB link alone, which does not answer; otherwise the board restarts.
        /// </summary>
        public async Task<bool> SoftResetAsync(bool onlyUsb, CancellationToken cancellationToken)
        {
            string request = _api.GenerateCommand(out ResponseType type, onlyUsb ? GeneralCommand.USBRST : GeneralCommand.RST, false, null);
            IResponseFirmware response = await ExecuteCommandAsync(request, type, cancellationToken);
            // Success means no error was recorded, not a confirmation byte.
            return response.Error == null;
        }

        #endregion Firmware parameters

        #region Port access

        private Task<string> RequestLineAsync(string command, int timeout_ms, CancellationToken cancellationToken)
        {
            return _portEthernet != null
                ? _portEthernet.RequestLineAsync(command, timeout_ms, cancellationToken)
                : _portSerial!.RequestLineAsync(command, timeout_ms, cancellationToken);
        }

        private Task<bool> WriteLineAsync(string command, CancellationToken cancellationToken)
        {
            return _portEthernet != null
                ? _portEthernet.WriteLineAsync(command, cancellationToken)
                : _portSerial!.WriteLineAsync(command, cancellationToken);
        }

        private Task<KeyValuePair<ulong, byte[]>> RequestBinaryAsync(string command, int timeout_ms, CancellationToken cancellationToken, MessageType format)
        {
            return _portEthernet != null
                ? _portEthernet.RequestBinaryAsync(command, timeout_ms, cancellationToken, format)
                : _portSerial!.RequestBinaryAsync(command, timeout_ms, cancellationToken, (SerialMessageType)(int)format);
        }

        private Task<KeyValuePair<ulong, byte[]>> RequestBinaryWithPayloadAsync(string command, byte[] payload, int timeout_ms, CancellationToken cancellationToken, MessageType format)
        {
            return _portEthernet != null
                ? _portEthernet.RequestBinaryWithPayloadAsync(command, payload, timeout_ms, cancellationToken, format)
                : _portSerial!.RequestBinaryWithPayloadAsync(command, payload, timeout_ms, cancellationToken, (SerialMessageType)(int)format);
        }

        #endregion Port access

        public void Dispose()
        {
            // A second call returns at once, so the semaphore is disposed only once.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _isOpen = false;
            // Only the semaphore is released; the port stays with its manager and is not closed
            // here.
            _lockRequest.Dispose();
        }
    }
}
