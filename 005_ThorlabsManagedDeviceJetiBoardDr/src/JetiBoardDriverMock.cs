using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.EthernetPortDriver;
using Thorlabs.ManagedDevice.JetiBoardDriver.Connect;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.JetiBoardDriver
{
    /// <summary>
    /// Class for the mock implementation.
    /// </summary>
    public class JetiBoardDriverMock : IJetiBoardDriver
    {
        /// <summary>
        /// Set only by Open and Close; no command method checks it, so every call answers the same
        /// whether or not the mock is open.
        /// </summary>
        private readonly string _deviceId;
        private bool _isOpen;
        /// <summary>
        /// Created once in the constructor and only read afterwards, through FirmwareApi.
        /// </summary>
        private CommandFactory _api;

        /// <summary>
        /// Gets the current measurement command that will be executed with <see cref="RunConfiguredMeasurementAsync"/>.
        /// </summary>
        public KeyValuePair<string, TimeSpan> CurrentMeasurementCommand => new KeyValuePair<string, TimeSpan>(string.Empty, TimeSpan.FromMilliseconds(0));

        /// <summary>
        /// Builds (internally) and inits the measurement command string.
        /// </summary>
        /// <param name="hwTrigOutDelay_ms">HW trigger out delay [ms]</param>
        /// <param name="exposure_ms">Exposure time [ms]</param>
        /// <param name="hwAve">HW averaging</param>
        /// <returns>True if success, otherwise false.</returns>
        public bool SetMeasurementCommand(double hwTrigOutDelay_ms, double exposure_ms, int hwAve)
        {
            // Always reports failure, so callers that rely on a configured measurement command
            // never see one accepted.
            return false;
        }

        /// <summary>
        /// Executes asynchronously a measurement, according to the last configured command (i.e. via <see cref="SetMeasurementCommand"/>).
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>A key-value pair with the 'raw' timestamp and the measured data.</returns>
        public Task<KeyValuePair<ulong, double[]>> RunConfiguredMeasurementAsync(CancellationToken cancellationToken)
        {
            // Timestamp 0 and an empty sample array; callers must handle a measurement with no
            // pixels, even though SensorWidth reports 2048.
            return Task.FromResult(new KeyValuePair<ulong, double[]>(0, Array.Empty<double>()));
        }

        /// <summary>
        /// General command to the device via firmware API.
        /// </summary>
        /// <param name="command">The command for the device.</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>The general insrtument's information as string.</returns>
        public Task<string> GetGeneralInformationAsync(GeneralCommand command, CancellationToken cancellationToken)
        {
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Gets the internal instrument's temperature asynchronously.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The current temperature [°C].</returns>
        public Task<float> MeasureTemperatureElectronicsAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0.0f);
        }

        /// <summary>
        /// Gets the status of the instrument's shutter asynchronously.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns><see cref="true"/> if closed, otherwise <see cref="false"/>.</returns>
        public Task<bool> GetShutterPositionAsync(CancellationToken cancellationToken)
        {
            // Always reports the shutter as closed, and SetShutterPositionAsync never changes
            // that.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sets the position of the internal shutter of the instrument asynchronously.
        /// </summary>
        /// <param name="open">If <see cref="true"/> it's open, otherwise close.</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns><see cref="true"/> if success, otherwise <see cref="false"/>.</returns>
        public Task<bool> SetShutterPositionAsync(bool open, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Gets the current status of the sensor's (test)LED.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        public Task<bool[]> GetLedColorAsync(CancellationToken cancellationToken)
        {
            // A new array of three false entries on every call, so callers may change it without
            // affecting later results.
            return Task.FromResult(new bool[3]);
        }

        /// <summary>
        /// Sets the sensor's test led.
        /// </summary>
        /// <param name="color">An array of 3 booleans, one for each RGB value.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>True if success, otherwise false</returns>
        public Task<bool> SetLedColorAsync(bool[] color, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Gets asynchronously a boolean parameter from the device.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="param">The command for the device.</param>
        /// <returns>The requested parameter.</returns>
        public Task<bool> GetParameterAsFlagValueAsync(CancellationToken cancellationToken, ParameterCommand param)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Gets asynchronously a floating point number from the device.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="param">The command for the device.</param>
        /// <returns>The requested number.</returns>
        public Task<float> GetParameterAsFloatValueAsync(CancellationToken cancellationToken, ParameterCommand param)
        {
            return Task.FromResult(0.0f);
        }

        /// <summary>
        /// Gets asynchronously the currently set dispersion coefficient of a given order.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="order">The of order wihich the coefficient is requested.</param>
        /// <returns>The requested dispersion coefficient.</returns>
        public Task<float> GetWavelengthDispersionCoefficientAsync(CancellationToken cancellationToken, int order)
        {
            return Task.FromResult(0.0f);
        }

        /// <summary>
        /// Gets asynchronously the Ethernet status or IP address.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="sub">The subcommand.</param>
        /// <returns>If <paramref name="sub"/> is <see cref="ParameterSubCommand.EN"/> then the Ethernet connection status, else the current IP address.</returns>
        public Task<KeyValuePair<string, bool>> GetEthernetParameterAsync(CancellationToken cancellationToken, ParameterSubCommand sub)
        {
            return Task.FromResult(new KeyValuePair<string, bool>(string.Empty, false));
        }

        /// <summary>
        /// Gets asynchronously a string from the device.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="param">The command for the device.</param>
        /// <param name="sub">The sub command</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The requested string.</returns>
        public Task<string> GetParameterAsStringAsync(CancellationToken cancellationToken, ParameterCommand param, ParameterSubCommand sub = ParameterSubCommand.None, string[] args = null)
        {
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Sets asynchronously Ethernet-related parameters on the instrument.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="sub">The subcommand.</param>
        /// <param name="arg">For <paramref name="sub"/> equal to <see cref="ParameterSubCommand.EN"/> set <see langword="true"/> or <see langword="false"/>, for <paramref name="sub"/> equal to <see cref="ParameterSubCommand.IP"/> the IP address.</param>
        /// <returns>True if success, otherwise false.</returns>
        public Task<bool> SetEthernetParameterAsync(CancellationToken cancellationToken, ParameterSubCommand sub, string arg)
        {
            // Goes through SetParameterAsync like the other setters, so overriding that one method
            // changes what every setter returns.
            return SetParameterAsync(cancellationToken, ParameterCommand.ETH, sub, new string[] { arg });
        }

        /// <summary>
        /// Sets asynchronously the const wavelength dispersion coefficient.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="order">The order of the coefficient</param>
        /// <param name="arg">The value</param>
        /// <returns>True if success, otherwise false</returns>
        public Task<bool> SetWavelengthDispersionCoefficientAsync(CancellationToken cancellationToken, int order, float arg)
        {
            // Order and value are written with the invariant culture, so a float such as 1.5
            // becomes "1.5" and not "1,5" on a machine with a comma decimal separator.
            return SetParameterAsync(cancellationToken, ParameterCommand.FIT, ParameterSubCommand.Poly, new string[] { order.ToString(System.Globalization.CultureInfo.InvariantCulture), arg.ToString(System.Globalization.CultureInfo.InvariantCulture) });
        }

        /// <summary>
        /// Sets asynchronously a flag on the device.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="command">The ShareSpec command</param>
        /// <param name="arg">The Flag</param>
        /// <returns>True if success, otherwise false</returns>
        public Task<bool> SetParameterFlagAsync(CancellationToken cancellationToken, ParameterCommand command, bool arg)
        {
            // Flags use "1" and "0" as their text form, matching the other setters that pass their
            // arguments as strings.
            return SetParameterAsync(cancellationToken, command, ParameterSubCommand.None, new string[] { arg ? "1" : "0" });
        }

        /// <summary>
        /// Sets asynchronously a floating point number on the device.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="command">The ShareSpec command</param>
        /// <param name="arg">The floating point number</param>
        /// <returns>True if success, otherwise false</returns>
        public Task<bool> SetParameterFloatAsync(CancellationToken cancellationToken, ParameterCommand command, float arg)
        {
            return SetParameterAsync(cancellationToken, command, ParameterSubCommand.None, new string[] { arg.ToString(System.Globalization.CultureInfo.InvariantCulture) });
        }

        /// <summary>
        /// Sets asynchronously a string on the device.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="command">The ShareSpec command</param>
        /// <param name="arg">The string</param>
        /// <returns>True if success, otherwise false</returns>
        public Task<bool> SetParameterStringAsync(CancellationToken cancellationToken, ParameterCommand command, string arg)
        {
            return SetParameterAsync(cancellationToken, command, ParameterSubCommand.None, new string[] { arg });
        }

        /// <summary>
        /// Sets asynchronously a parameter on the device.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="command">The device's command.</param>
        /// <param name="sub">The device's subcommand.</param>
        /// <param name="args">The arguments for the command.</param>
        /// <returns>True if success, otherwise false</returns>
        public Task<bool> SetParameterAsync(CancellationToken cancellationToken, ParameterCommand command, ParameterSubCommand sub = ParameterSubCommand.None, string[] args = null)
        {
            // Always succeeds and ignores the command, subcommand and arguments, so all setters
            // that forward here report success.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="ConfigureCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks>Parameters: ( iI1 ) Index of the sensor</remarks>
        /// <remarks><paramref name="command"/> must be <see cref="ConfigureCommand.READY"/>, <see cref="ConfigureCommand.REPLY"/>, <see cref="ConfigureCommand.AUTOREADY"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="isGetter"><see langword="true"/> for getter commands, otherwise <see langword="false"/>.</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The device's response.</returns>
        public Task<IResponseFirmware> ConfigureCommandAsync(CancellationToken cancellationToken, ConfigureCommand command, bool isGetter = true, string[] args = null)
        {
            // All enum-based command methods share DummyResponseAsync, so their replies differ
            // only in the command name.
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="ControlCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks>Parameters: (<paramref name="isGetter"/> == true) return Temperature; ([<paramref name="isGetter"/> == false]) - ( fT ) Temperature</remarks>
        /// <remarks><paramref name="command"/> must be <see cref="ControlCommand.TEC_T"/>, <see cref="ControlCommand.TEC_DET"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="isGetter"><see langword="true"/> for getter commands, otherwise <see langword="false"/>.</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The device's response.</returns>
        /// <remarks>***Functions implemented but not used***</remarks>.
        public Task<IResponseFirmware> ControlCommandAsync(CancellationToken cancellationToken, ControlCommand command, bool isGetter = true, string[] args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="CalculateCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks>Parameters: ( iL1 ) Last added wavelength, ( iL2 ) last added wavelength, ( iVL1, or IL1 ) Line width, ( iP1 > ) Number of polynomial orders (only for Wavelength calculation)</remarks>
        /// <remarks><paramref name="command"/> must be <see cref="CalculateCommand.POINT"/>, <see cref="CalculateCommand.LINE"/>, <see cref="CalculateCommand.LINEBIN"/>, and <see cref="CalculateCommand.WAVE"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="sub">The subcommand type.</param>
        /// <param name="isGetter"><see langword="true"/> for getter commands, otherwise <see langword="false"/>.</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The device's response.</returns>
        /// <remarks>***Functions implemented but not used***</remarks>.
        public Task<IResponseFirmware> CalculateCommandAsync(CancellationToken cancellationToken, CalculateCommand command, CalculateSubCommand sub = CalculateSubCommand.None, bool isGetter = true, string[] args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="CalibrateCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks>Parameters: ( sR2 ) File name of calibration data for reflectance measurements</remarks>
        /// <remarks><paramref name="command"/> must be <see cref="CalibrateCommand.COR_REF"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="isGetter"><see langword="true"/> for getter commands, otherwise <see langword="false"/>.</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The device's response.</returns>
        /// <remarks>***Functions implemented but not used***</remarks>.
        public Task<IResponseFirmware> CalibrateCommandAsync(CancellationToken cancellationToken, CalibrateCommand command, bool isGetter = true, string[] args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="MemoryCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks>Parameters: (<paramref name="withIndex"/> == true) ( iI1 ) Index of the measurement; ( sD2 ) File name which stores the data</remarks>
        /// <remarks><paramref name="command"/> must be <see cref="MemoryCommand.DATA"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="withIndex">Toggle use of index file, or actual filename.</param>
        /// <param name="filename">Index of the measurement or the file name which stores the data.</param>
        /// <param name="isGetter"><see langword="true"/> for getter commands, otherwise <see langword="false"/>.</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The device's response.</returns>
        /// <remarks>***Functions implemented but not used***</remarks>.
        public Task<IResponseFirmware> MemoryCommandAsync(CancellationToken cancellationToken, MemoryCommand command, bool withIndex, string filename, bool isGetter = true, string[] args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="MemoryCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks>Parameters: (<paramref name="withIndex"/> == true) ( iI1 ) Index of the measurement; ( sD2 ) File name which stores the data</remarks>
        /// <remarks><paramref name="command"/> must be <see cref="MemoryCommand.DATA"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="withIndex">Toggle use of index file, or actual filename.</param>
        /// <param name="filename">Index of the measurement or the file name which stores the data.</param>
        /// <returns>The device's response.</returns>
        public async Task<IResponseFirmware> ReadFileMemoryAsync(bool withIndex, string filename, CancellationToken cancellationToken)
        {
            // Filename and index mode are ignored; the reply always names MemoryCommand.DATA.
            return await DummyResponseAsync(MemoryCommand.DATA);
        }

        /// <summary>
        /// Writes asynchronously a file in the device's file system.
        /// </summary>
        /// <param name="filename">FIle base name without extension.</param>
        /// <param name="payload">Binary data.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns><see langword="true"/> if success, otherwise <see langword="false"/>.</returns>
        public Task<bool> WriteFileMemoryAsync(string filename, byte[] payload, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="MeasureCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks>Parameters: (<paramref name="isGetter"/> == true) ( OK ) - ([<paramref name="isGetter"/> == false]) ( iI1 ) Integration time[s], iI2 ) Hardware averaging; iI3 ) Hardware trigger delay[ms](after a HW trigger, a delay of 2 ms is applied); fT) Output temperature [°C], fD) Output distance[mm])</remarks>
        /// <remarks><paramref name="command"/> must be <see cref="MeasureCommand.SETSTR"/>, <see cref="MeasureCommand.SET"/>, or <see cref="MeasureCommand.GET"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="isGetter"><see langword="true"/> for getter commands, otherwise <see langword="false"/>.</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The device's response.</returns>
        /// <remarks>***Functions implemented but not used***</remarks>.
        public Task<IResponseFirmware> MeasureCommandAsync(CancellationToken cancellationToken, MeasureCommand command, bool isGetter = true, string[] args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Fetches asynchronously the currently stored measurement.
        /// </summary>
        /// <remarks><paramref name="command"/> must be <see cref="FetchCommand.PX"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="sub">Specifies the type of fetch.</param>
        /// <param name="isGetter">Not implemented (default: <see langword="true"/>).</param>
        /// <param name="args">Not implemented.</param>
        /// <returns>The device's response.</returns>
        public Task<IResponseFirmware> FetchCommandAsync(CancellationToken cancellationToken, FetchCommand command, FetchSubCommand sub = FetchSubCommand.None, bool isGetter = true, string[] args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="StatusCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks>Parameters: (<paramref name="isGetter"/> == true) return Device Status; ([<paramref name="isGetter"/> == false]) - ( iI1 ) 0: Clear Device Errors, 1: Clear Device Status</remarks>
        /// <remarks><paramref name="command"/> must be <see cref="StatusCommand.INFO"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="isGetter"><see langword="true"/> for getter commands, otherwise <see langword="false"/>.</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The device's response.</returns>
        /// <remarks>***Functions implemented but not used***</remarks>.
        public Task<IResponseFirmware> StatusCommandAsync(CancellationToken cancellationToken, StatusCommand command, bool isGetter = true, string[] args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Executes asynchronously a specific <see cref="HelpCommand"/> and returns the device's response.
        /// </summary>
        /// <remarks><paramref name="command"/> must be <see cref="HelpCommand.GETHELP"/></remarks>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="command">The ShareSpec command.</param>
        /// <param name="isGetter"><see langword="true"/> for getter commands, otherwise <see langword="false"/>.</param>
        /// <param name="args">The arguments of the command.</param>
        /// <returns>The device's response.</returns>
        public Task<IResponseFirmware> HelpCommandAsync(CancellationToken cancellationToken, HelpCommand command, bool isGetter = true, string[] args = null)
        {
            return DummyResponseAsync(command);
        }

        /// <summary>
        /// Builds the shared fake reply: the device id goes in the command slot, the enum member's
        /// name in the subcommand slot, with a fixed response byte.
        /// </summary>
        private Task<IResponseFirmware> DummyResponseAsync(object commandFromEnum)
        {
            string dummyCommand = _deviceId;
            // A null argument yields an empty subcommand instead of an exception; the enum callers
            // always pass a value.
            string dummySubCommand = commandFromEnum?.ToString() ?? string.Empty;
            // The same byte for every command, so a caller cannot tell one mock reply from another
            // by this field.
            byte dummyResponse = (byte)ResponseError.ACK;
            return Task.FromResult((IResponseFirmware)new ResponseFirmware(null, dummyCommand, dummySubCommand, dummyResponse));
        }

        /// <summary>
        /// Gets the interal opaque device identification.
        /// </summary>
        public string DeviceId => _deviceId;

        /// <summary>
        /// Gets the instant (device time and PC time) the first handshake was done.
        /// </summary>
        public KeyValuePair<DateTime, ulong> HandshakeSync { get; private set; }

        /// <summary>
        /// Gets if this device instance was opened.
        /// </summary>
        public bool IsOpen { get => _isOpen; }

        /// <summary>
        /// Gets if the connection to the device is via ethernet or USB (i.e. RS232).
        /// </summary>
        public bool ConnectedViaEthernet { get => false; }

        /// <summary>
        /// Gets if the connection to the device is offline.
        /// </summary>
        public bool IsOffline { get => true; }

        /// <summary>
        /// Never busy, so callers that wait for the device to become free go on at once.
        /// </summary>
        public bool IsBusy => false;

        /// <summary>
        /// Gets if the instrument is listening to an external hardware trigger.
        /// </summary>
        public bool IsListeningInputHardwareTrigger { get => false; }

        /// <summary>
        /// Set when the instance is created and never changed afterwards.
        /// </summary>
        public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;

        /// <summary>
        /// Stays DateTime.MinValue, which marks a device that has never handshaked.
        /// </summary>
        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// Gets the firmware generation the driver is made for.
        /// </summary>
        public FirmwareGeneration FirmwareApi => _api.Generation;

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public string FirmwareVersion => "1.2.0";

        /// <summary>
        /// Gets sensor width (i.e. number of pixels).
        /// </summary>
        public uint SensorWidth => 2048;

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="deviceId">The connected device's identifier.</param>
        public JetiBoardDriverMock(string deviceId)
        {
            // Null and empty ids are rejected here, so DeviceId and every reply built from it
            // always carry a non-empty id.
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new JetiBoardDriverException(null, "Cannot create device with empty Device ID");
            }
            _deviceId = deviceId;
            // An empty first argument and a null last one; FirmwareApi depends on this instance
            // being built before use.
            _api = new CommandFactory(string.Empty, deviceId, null);
        }

        /// <summary>
        /// Raised synchronously inside Open; OpenAsync relies on this to complete its task.
        /// </summary>
        internal event EventHandler<OpenCloseEventArgs> Opened;

        /// <summary>
        /// Opens the device.
        /// </summary>
        /// <param name="args">not used.</param>
        /// <returns><see langword="true"/> if success, otherwise <see langword="false"/>.</returns>
        public bool Open(string[] args)
        {
            _isOpen = true;
            // Only Result is filled in, so OpenAsync always takes its success branch and never its
            // error or cancel branch.
            Opened?.Invoke(this, new OpenCloseEventArgs() { Result = _isOpen });
            return _isOpen;
        }

        /// <summary>
        /// Opens the device.
        /// </summary>
        /// <param name="args">Not used.</param>
        /// <returns>Asynchronously, <see langword="true"/> if success, otherwise <see langword="false"/>.</returns>
        public async Task<bool> OpenAsync(string[] args)
        {
            // The task is completed from the Opened handler instead of from Open's return value,
            // so the async path follows the same event contract as a driver that opens in the
            // background.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            EventHandler<OpenCloseEventArgs> handler = (o, e) =>
            {
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                }
                else if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(e.Result);
                }
            };

            // The handler must be attached before Open runs: the event fires during the call, and
            // attaching afterwards would leave the task incomplete and the await waiting forever.
            this.Opened += handler;
            Open(args);
            bool result = await tcs.Task;
            // Detached after each call so repeated OpenAsync calls do not pile up handlers that
            // would later complete old, finished tasks.
            this.Opened -= handler;
            return result;
        }

        /// <summary>
        /// Controls asynchronously the state of the connection.
        /// </summary>
        /// <param name="offlineMode">If true, switches to offline state.</param>
        public Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            // Echoes the requested mode without changing IsOffline, which stays true.
            return Task.FromResult(offlineMode);
        }

        /// <summary>
        /// Raised synchronously inside Close; CloseAsync relies on this to complete its task.
        /// </summary>
        internal event EventHandler<OpenCloseEventArgs> Closed;

        /// <summary>
        /// Closes the device.
        /// </summary>
        /// <returns><see langword="true"/> if success, otherwise <see langword="false"/>.</returns>
        public bool Close()
        {
            _isOpen = false;
            Closed?.Invoke(this, new OpenCloseEventArgs() { Result = !_isOpen });
            // Returns whether the instance is now closed, so a successful close returns true.
            return !_isOpen;
        }

        /// <summary>
        /// Closes the device.
        /// </summary>
        /// <returns>Asynchronously, <see langword="true"/> if success, otherwise <see langword="false"/>.</returns>
        public async Task<bool> CloseAsync()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            EventHandler<OpenCloseEventArgs> handler = (o, e) =>
            {
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                }
                else if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(e.Result);
                }
            };

            // Attached before Close for the same reason as in OpenAsync: the event fires during
            // the call.
            this.Closed += handler;
            Close();
            // Completes with Closed's Result, which is true after a close.
            bool result = await tcs.Task;

            this.Closed -= handler;
            return result;
        }

        public bool SetOperationMode(FirmwareGeneration generation)
        {
            return false;
        }

        public Task<bool> SwitchInputHardwareTriggerAsync(bool on, bool aveNoWait, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public async Task<IResponseFirmware> ExecuteCommandAsync(string command, ResponseType dataType, CancellationToken cancellationToken)
        {
            // Uses a fixed 1000 ms timeout; the caller cannot choose another value.
            return await ExecuteLongLastingCommandAsync(command, dataType, TimeSpan.FromMilliseconds(1000), cancellationToken);
        }

        private async Task<ResponseFirmware> ExecuteLongLastingCommandAsync(string command, ResponseType dataType, TimeSpan timeout, CancellationToken cancellationToken)
        {
            string reply = "OK";
            // TimeSpan.Milliseconds is the millisecond part (0 to 999) of the span, not its total
            // length; the delay is a quarter of that part rounded up, for example 10 gives 3 ms.
            int delaySlices = (int)Math.Ceiling((decimal)timeout.Milliseconds / 4);
            // Cancelling the token ends the wait with a TaskCanceledException instead of a reply.
            await Task.Delay(TimeSpan.FromMilliseconds(delaySlices), cancellationToken);
            // The reply is always a single "OK" line; the requested dataType is not used.
            return new ResponseFirmware(null, _deviceId, command, reply, ResponseType.SingleLine);
        }

        public Task<bool> RestoreFirmwareParametersAsync( bool fromFactory, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<bool> SaveFirmwareParametersAsync(bool toFactory, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<bool> SoftResetAsync( bool onlyUsb, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only disposal through Dispose() closes the instance; the finalizer path (false) returns
        /// without doing anything.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!bDisposing)
            {
                return;
            }
            // Close can run event handlers attached by other code; any exception they throw is
            // swallowed so disposal always finishes.
            try
            {
                using (var mres = new ManualResetEvent(false))
                {
                    Close();
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Every constructor reports DeviceCommunicationException; the shorter ones pass an empty
    /// device id and, when none is given, a null logger.
    /// </summary>
    internal class JetiBoardDriverException : TracedDeviceException
    {
        public JetiBoardDriverException(string message) : this(null, message)
        {
        }

        public JetiBoardDriverException(Microsoft.Extensions.Logging.ILogger logger, string message) : this(logger, string.Empty, message)
        {
        }

        public JetiBoardDriverException(Microsoft.Extensions.Logging.ILogger logger, string deviceId, string message) : base(logger, CodeDeviceException.DeviceCommunicationException, deviceId, message)
        {
        }

        public JetiBoardDriverException(Microsoft.Extensions.Logging.ILogger logger, string message, Exception inner) : this(logger, string.Empty, message, inner)
        {
        }

        public JetiBoardDriverException(Microsoft.Extensions.Logging.ILogger logger, string deviceId, string message, Exception inner) : base(logger, CodeDeviceException.DeviceCommunicationException, deviceId, message, inner)
        {
        }
    }

    /// <summary>
    /// Carries an open or close result to the async wrappers; Error takes priority over Cancelled,
    /// which takes priority over Result.
    /// </summary>
    internal class OpenCloseEventArgs : EventArgs
    {
        public bool Result;
        public JetiBoardDriverException Error;
        public bool Cancelled;
    }
}
