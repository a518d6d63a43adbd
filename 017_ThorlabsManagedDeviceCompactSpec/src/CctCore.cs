using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Ethernet;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Sweep;
using Thorlabs.ManagedDevice.JetiBoardDriver;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Exchange;
using Task = System.Threading.Tasks.Task;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver
{
    /// <summary>
    /// Implements both the spectrograph contract and the managed-device contract. The synchronous
    /// Open and Close block on Task.Run around their async counterparts, and failures accumulate in
    /// _errors, where LatestError exposes them.
    /// </summary>
    public sealed class CctCore : ICompactSpectrographDriver, IManagedDevice, IDisposable
    {
        /// <summary>
        /// ADC bit depth assumed until FetchResolutionAdc reads a positive value from the board;
        /// through MaxIntensityFromAdc, 16 bits gives a saturation ceiling of 65535 counts.
        /// </summary>
        internal const int DefaultResolutionAdc = 16;
        /// <summary>
        /// Formats a value rounded to two decimal places using the invariant culture, so 3.14159
        /// becomes "3.14" whatever the system locale is.
        /// </summary>
        private readonly Func<double, string> _singleDecimalSetting = val => Convert.ToString(Math.Round(val, 2), CultureInfo.InvariantCulture);

        private readonly ILogger _logger;

        /// <summary>
        /// Set once in the constructor, where it must be non-empty; it also keys the
        /// InMemoryStorage created there and appears in ToString and in disposal warnings.
        /// </summary>
        private readonly string _deviceId;

        /// <summary>
        /// Performs every hardware exchange; the class casts it to IManagedDevice for open, close,
        /// online mode, offline timestamp and ID, and disposes it in Dispose.
        /// </summary>
        private readonly IJetiBoardDriver _boardHw;

        /// <summary>
        /// Guards only the transitions of _state; IsOpen reads _state without taking it.
        /// </summary>
        private readonly object _lockState = new object();
        /// <summary>
        /// Holds the full type name, falling back to the short class name when FullName is null.
        /// </summary>
        private string _detailedName;
        /// <summary>
        /// Goes Created, then Initializing while OpenAsync runs, then Open on success or back to
        /// Created on failure; CloseAsync resets it to Created.
        /// </summary>
        private States _state;

        private bool _disposed;

        /// <summary>
        /// Keyed by each exception's coded message, which is what LatestError yields. It is cleared
        /// at the start of every acquisition and after a fully successful firmware read, so it
        /// mostly reflects the latest operation.
        /// </summary>
        private readonly List<KeyValuePair<string, SpectrometerException>> _errors =
            new List<KeyValuePair<string, SpectrometerException>>();

        /// <summary>
        /// Most recent dark frame; later non-dark acquisitions subtract it when its intensity
        /// length equals the sensor width.
        /// </summary>
        private SpectrumXY _darkSpectrum;

        // ReSharper disable once InconsistentNaming
        private readonly object _darkSpectrumLock = new object();

        /// <summary>
        /// Exposure of the stored dark frame, forced to 1 when the given exposure is zero or
        /// negative and reset to 0 when the frame is dropped.
        /// </summary>
        private double _darkSpectrumAcquisition_ms;

        /// <summary>
        /// Most recent background frame; regular acquisitions subtract it after dark subtraction
        /// and amplitude scaling, when its length equals the sensor width.
        /// </summary>
        private SpectrumXY _backgroundSpectrum;

        // ReSharper disable once InconsistentNaming
        private readonly object _backgroundSpectrumLock = new object();

        /// <summary>
        /// Exposure of the stored background frame, with the same 1 floor and 0 reset as the dark
        /// exposure.
        /// </summary>
        private double _backgroundSpectrumAcquisition_ms;

        /// <summary>
        /// Result of the latest regular acquisition; readers always receive clones taken under
        /// _latestSpectrumLock.
        /// </summary>
        private SpectrumXY _latestSpectrum;

        // ReSharper disable once InconsistentNaming
        private readonly object _latestSpectrumLock = new object();

        /// <summary>
        /// Set by setters that skip their read-back because the input trigger is listening, so the
        /// cached value is the one requested rather than one the device confirmed.
        /// </summary>
        private bool _postponedValidation;

        /// <summary>
        /// Cached copy of the device's network settings. It is replaced only by a set that
        /// FetchEthernetSettings read and validated, and callers only ever get copies of it.
        /// </summary>
        private readonly EthernetSettings _ethernet = new EthernetSettings();

        /// <summary>
        /// Backing field of ManualExposure, sent to the board as the exposure of the measurement
        /// command.
        /// </summary>
        private float _manualExposure;

        public int ResolutionAdc { get; private set; } = DefaultResolutionAdc;
        /// <summary>
        /// Largest count an adc-bit converter can report, 2^adc − 1; for example 12 bits gives 4095
        /// and 16 bits gives 65535.
        /// </summary>
        internal static readonly Func<int, double> MaxIntensityFromAdc = adc => Math.Pow(2, adc) - 1;
        /// <summary>
        /// Saturation threshold compared with each raw frame; it starts at 65535 and follows
        /// ResolutionAdc whenever FetchResolutionAdc accepts a new value.
        /// </summary>
        private double _maxIntensityValue = MaxIntensityFromAdc(DefaultResolutionAdc);

        /// <summary>
        /// Starts at 1, meaning one frame per measurement, and is sent to the board as the
        /// averaging count of the measurement command.
        /// </summary>
        private int _hwAverage = 1;

        private bool _hwTriggerIn;

        /// <summary>
        /// Backing field of HwTriggerInAveNoWait, loaded from the configuration flags and changed
        /// by SetInputHwTriggerAsync.
        /// </summary>
        private bool _hwTriggerInAveNoWait;

        /// <summary>
        /// Backing field of HwTriggerInSlope; according to SetInputHwTriggerAsync, true selects the
        /// falling edge.
        /// </summary>
        private bool _hwTriggerInSlope;

        /// <summary>Manual Gain of signal acquisition</summary>
        public float ManualGain { get; private set; }

        /// <summary>Manual Offset of signal acquisition</summary>
        public float ManualOffset { get; private set; }

        /// <summary>
        /// Holds configuration flags and recommended limits in memory; they are exchanged with the
        /// device files config.double and limits.double.
        /// </summary>
        private readonly InMemoryStorage _config;
        /// <summary>
        /// Mirrors the UseAmplitudeCorrection flag; FetchConfigurationFlagsAsync writes it
        /// directly, bypassing the property setter.
        /// </summary>
        private bool _useAmplitudeCorrection;
        /// <summary>
        /// Which correction set supplies the wavelength axis of acquisitions; it is loaded from the
        /// DispersionCustomOrFactory flag.
        /// </summary>
        private ParamSpace _activeSourceDispersionCorrection;
        /// <summary>
        /// Which correction set supplies amplitude factors when amplitude correction is on; it is
        /// loaded from the AmplitudeCustomOrFactory flag.
        /// </summary>
        private ParamSpace _activeSourceAmplitudeCorrection;

        /// <summary>
        /// Guards the factory, custom and local corrections; readers take clones under it so
        /// callers do not hold the live objects.
        /// </summary>
        private readonly object _corrAccessLock = new object();

        /// <summary>
        /// Stays null until SetLocalDispersionCorrection or SetLocalAmplitudeCorrection succeeds;
        /// while it is null, requests for the Local space fall back to the source named by the
        /// configuration flags.
        /// </summary>
        private InstrumentCorrection _localCorrection;
        /// <summary>
        /// Filled from firmware parameters and device files during ReadSettingsFromFirmware and
        /// stamped with HardwareStarted.
        /// </summary>
        private readonly InstrumentCorrection _factoryCorrection = new InstrumentCorrection();
        /// <summary>
        /// Filled from the user files in device memory; it may stay empty when the device holds no
        /// custom data.
        /// </summary>
        private readonly InstrumentCorrection _customCorrection = new InstrumentCorrection();

        /// <summary>
        /// Maps each hot pixel index read from the FAULTPI parameter (only values of 1 or more) to
        /// the wavelength that pixel has in each ParamSpace's dispersion curve.
        /// </summary>
        private readonly ConcurrentDictionary<int, ConcurrentDictionary<ParamSpace, double>> _hotPixels =
            new ConcurrentDictionary<int, ConcurrentDictionary<ParamSpace, double>>();

        public string DeviceId => _deviceId;

        /// <summary>
        /// Reports the board's own ID, which differs from DeviceId, the ID this driver was built
        /// with.
        /// </summary>
        public string ElectronicsId => ((IManagedDevice)_boardHw).DeviceId;

        public string FirmwareVersion => _boardHw.FirmwareVersion;

        /// <summary>
        /// Read without the state lock, so a caller racing OpenAsync may briefly still see false.
        /// </summary>
        public bool IsOpen => _state == States.Open;

        /// <summary>
        /// True when the board's offline time is at or after the last successful handshake; because
        /// HandshakingTimestamp starts at DateTime.MinValue, the device reports offline until its
        /// first successful handshake.
        /// </summary>
        public bool IsOffline => OfflineTimestamp >= HandshakingTimestamp;

        public DateTime OfflineTimestamp => ((IManagedDevice)_boardHw).OfflineTimestamp;

        /// <summary>
        /// Updated by every acquisition, including dark and background frames, from the raw counts
        /// before any subtraction.
        /// </summary>
        public bool IsSaturated { get; private set; }

        public IEnumerable<string> LatestError => _errors.Select(e => e.Key);

        /// <summary>
        /// Copied from the key of the board's handshake sync pair at each firmware read, and
        /// stamped on the factory and custom corrections.
        /// </summary>
        public DateTime HardwareStarted { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// UTC time captured at the start of the last ReadSettingsFromFirmware that succeeded end
        /// to end.
        /// </summary>
        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// Order matters here: the ID check comes first, storage then supplies the exposure limit,
        /// the board must be present, and only then does UpdateAcquisitionSettings send exposure 0,
        /// average 1 and delay 0 to the board.
        /// </summary>
        public CctCore(ILogger logger, string deviceId, IJetiBoardDriver boardHw)
        {
            // The exception is built without a logger because _logger has not been assigned yet.
            if (string.IsNullOrEmpty(deviceId))
                throw new CompactSpectrographDriverException((ILogger)null, "Cannot instantiate Compact Spectrograph device with empty ID");

            _deviceId = deviceId;
            _detailedName = typeof(CctCore).FullName ?? nameof(CctCore);

            _config = new InMemoryStorage(logger, _deviceId);
            // The limit from newly created storage is rounded to two decimals, for example 12.3456
            // becomes 12.35.
            ClientLimitExposure = ApplyClientLimitExposure(_config.GetExposureLimit());

            _boardHw = boardHw ?? throw new CompactSpectrographDriverException((ILogger)null, "Cannot instantiate Compact Spectrograph device without Jeti Board");
            _logger = logger;

            // Starting with operator control on makes the first successful handshake light the LED
            // itself instead of only remembering the colour.
            _ledOperatorControl = true;

            _sweepAveraging = new SweepAveraging();
            _saving = new SaveSettings();
            // The sampling object is built from _sweepAveraging and _saving, which
            // SetSweepSettingsWithValidation later updates in place through CloneFrom.
            _sweep = new Sampling(_sweepAveraging, _saving);

            // Needs _boardHw to be assigned already, because it sends the initial delay, exposure
            // and average to the board's measurement command.
            UpdateAcquisitionSettings();

            _state = States.Created;
        }

        /// <summary>
        /// Serves as the context string of every exception this class registers, so ID, board,
        /// state, trigger mode and offline status appear in error messages.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(CctCore)} [id: {_deviceId}; Board: {((IManagedDevice)_boardHw).DeviceId}; State: {_state}; TriggerMode: {HwTriggerIn}; Offline: {IsOffline}]";
        }

        /// <summary>
        /// Records the error and returns normally; callers then return false themselves.
        /// </summary>
        private void RegisterErrorWithoutThrow(string message, Exception inner = null)
        {
            RegisterAndThrowException(message, inner, false);
        }

        /// <summary>
        /// Builds a driver exception, appends it to _errors and throws it only when propagate is
        /// true. With an inner exception, an empty message is replaced by the inner message, and a
        /// cancellation instead gets the "Operation was canceled" prefix; for example, an empty
        /// message with a cancellation yields exactly "Operation was canceled".
        /// </summary>
        private void RegisterAndThrowException(string message, Exception inner = null, bool propagate = true)
        {
            CompactSpectrographDriverException exception;

            if (inner != null)
            {
                // HResult of OperationCanceledException
                if (inner.HResult == -2146233029)
                    message = "Operation was canceled" + (string.IsNullOrEmpty(message) ? string.Empty : ": " + message);
                else
                    message = string.IsNullOrEmpty(message) ? inner.Message : message;

                // An inner TracedDeviceException gets a null logger, while every other case passes
                // _logger to the new exception.
                if (inner is TracedDeviceException)
                    exception = new CompactSpectrographDriverException((ILogger)null, ToString(), message, inner);
                else
                    exception = new CompactSpectrographDriverException(_logger, ToString(), message, inner);
            }
            else
            {
                exception = new CompactSpectrographDriverException(_logger, ToString(), message);
            }

            // The error is recorded before any throw, so LatestError still shows the failure when
            // a caller catches the exception.
            _errors.Add(new KeyValuePair<string, SpectrometerException>(exception.MessageWithCode, exception));

            if (propagate)
                throw exception;
        }

        /// <summary>
        /// Runs data-annotation validation through InMemoryStorage and registers each failure; with
        /// propagate true the first failure throws, so later failures go unrecorded. Returns false
        /// whenever validation failed.
        /// </summary>
        private bool ValidateSerializableSettings(IValidatableObject data, bool propagate = false)
        {
            List<ValidationResult> results;
            if (!InMemoryStorage.ValidateObject(data, out results))
            {
                foreach (var result in results)
                    RegisterAndThrowException(result.ErrorMessage, null, propagate);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies one response's BinaryFileAmp into container at position and advances position by
        /// its length, so repeated calls stitch chunked files together. The checks run in order:
        /// null response, device error, null payload, empty payload, overflow, wrong response type.
        /// For example, a 1024-slot container at position 1000 rejects a 32-value chunk because
        /// 1032 exceeds 1024.
        /// </summary>
        private bool ExtractResponse_FilePortion(double[] container, IResponseFirmware response, ref int position)
        {
            if (response == null)
            {
                RegisterErrorWithoutThrow("Cannot extract information from empty response");
                return false;
            }

            var error = response.Error;
            if (error != null)
            {
                RegisterErrorWithoutThrow(error.ToString(), error);
                return false;
            }

            var data = response.BinaryFileAmp;
            if (data == null)
            {
                RegisterErrorWithoutThrow("Cannot extract information from empty response");
                return false;
            }

            var length = data.Length;
            // An empty payload returns false without recording an error; callers handle it like
            // any other failed extraction.
            if (length == 0)
                return false;

            if (container.Length < position + length)
            {
                RegisterErrorWithoutThrow("Received binary data exceed size of sensor width");
                return false;
            }

            // Only plain or chunked binary-file responses are accepted; the size check above runs
            // first.
            if (response.DataType != ResponseType.BinaryFile && response.DataType != ResponseType.BinaryChunkFile)
            {
                RegisterErrorWithoutThrow("Cannot extract binary file information from non matching response type: " + response.DataType);
                return false;
            }

            _logger?.LogTrace($"Transfer double data from position {position} of length {length}");

            Array.Copy(data, 0, container, position, length);
            // Advancing through the ref parameter lets the caller place the next chunk directly
            // after this one.
            position += length;

            return true;
        }

        /// <summary>
        /// Blocks the calling thread until OpenAsync finishes on the thread pool; Wait rethrows any
        /// failure wrapped in an AggregateException.
        /// </summary>
        public bool Open(string[] args)
        {
            var isSuccess = false;

            Task.Run(async () =>
            {
                isSuccess = await OpenAsync(args);
            }).Wait();

            return isSuccess;
        }

        /// <summary>
        /// Claims the Created-to-Initializing transition under the lock so only one open runs at a
        /// time. It then opens the board if needed and reads the firmware settings; the finally
        /// block leaves _state Open on success and Created otherwise, including after an exception.
        /// </summary>
        public async Task<bool> OpenAsync(string[] args)
        {
            bool isSuccess;
            var cancellationToken = CancellationToken.None;

            lock (_lockState)
            {
                isSuccess = _state == States.Created;
                if (isSuccess)
                    _state = States.Initializing;
            }

            // Reached with a failed claim only when the state was not Created: an already-open
            // device returns true without work, while one still Initializing throws as busy.
            if (IsOpen)
                return true;

            if (!isSuccess)
                throw new CompactSpectrographDriverException(_logger, ToString(), "Compact Spectrograph is busy, cannot Open");

            // An already-open board is reused rather than reopened; if the board fails to open,
            // the method returns false and the finally block restores Created.
            isSuccess = ((IManagedDevice)_boardHw).IsOpen;
            try
            {
                if (!isSuccess)
                    isSuccess = await ((IManagedDevice)_boardHw).OpenAsync(new string[0]);

                if (!isSuccess)
                    return false;

                isSuccess = await ReadSettingsFromFirmware(cancellationToken);
            }
            catch
            {
                // Clears the success flag so the finally block restores Created before the
                // exception propagates.
                isSuccess = false;
                throw;
            }
            finally
            {
                lock (_lockState)
                {
                    _state = isSuccess ? States.Open : States.Created;
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// Does nothing when the requested mode already matches IsOffline. Otherwise it switches
        /// the board and re-reads all firmware settings when going online. When the operator does
        /// not control the LED, it also turns the LED off for offline or back to the remembered
        /// colour for online, and updates control and colour only if that LED command succeeds.
        /// </summary>
        public async Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            var match = offlineMode == IsOffline;

            if (!match)
            {
                match = await ((IManagedDevice)_boardHw).ControlOnlineModeAsync(offlineMode);

                // The firmware re-read happens only when going online after a successful switch,
                // because going offline leaves nothing to read.
                if (!offlineMode & match)
                    match = await ReadSettingsFromFirmware(CancellationToken.None);

                if (!_ledOperatorControl & match)
                {
                    // Going online hands LED control back (the flag becomes true) and remembers
                    // "on"; going offline keeps the flag false and remembers "off".
                    if (await SetLedIndicatorWithColorAsync(!offlineMode, offlineMode ? s_ledOff : _ledLatestColor, CancellationToken.None))
                    {
                        _ledOperatorControl = !offlineMode;
                        _ledLatestColor = offlineMode ? s_ledOff : s_ledOn;
                    }
                }
            }

            return match;
        }

        /// <summary>
        /// Runs the handshake in a fixed order: configuration flags, Ethernet, trigger check,
        /// acquisition parameters, ADC resolution, temperature, hot pixels, factory and then custom
        /// corrections, client limits, and finally opening the shutter. Failures in flags, Ethernet
        /// or factory corrections return false, and a trigger mismatch throws; failures in custom
        /// corrections and limits are tolerated. Only full success stamps HandshakingTimestamp,
        /// restores the LED and clears _errors.
        /// </summary>
        private async Task<bool> ReadSettingsFromFirmware(CancellationToken cancellationToken)
        {
            var isSuccess = true;
            var board = _boardHw;
            // Captured before any exchange, so the handshake time marks the start of the read; it
            // is applied only after everything has succeeded.
            var timestampCandidate = DateTime.UtcNow;

            // AddTicks(0) returns the same DateTime as the sync key.
            HardwareStarted = board.HandshakeSync.Key.AddTicks(0);

            lock (_corrAccessLock)
            {
                _factoryCorrection.Started = HardwareStarted;
                _customCorrection.Started = HardwareStarted;
            }

            // Flags come first because they set the active correction sources and the trigger
            // averaging mode that later steps depend on.
            isSuccess &= await HandshakingConfigurationFlags(cancellationToken);
            if (!isSuccess)
                return false;

            isSuccess &= await FetchEthernetSettings(cancellationToken);
            if (!isSuccess)
                return false;

            var triggerIn = HwTriggerIn;
            // HwTriggerIn comes from the board's listening state, and the TRIG flag read here must
            // agree with it; a disagreement throws.
            isSuccess &= triggerIn == await board.GetParameterAsFlagValueAsync(cancellationToken, ParameterCommand.TRIG);
            if (!isSuccess)
            {
                RegisterAndThrowException("Hardware Input Trigger should be switched Off for connecting to Spectrometer. Try to restart Software or give power cycle for Spectrometer.");
                return false;
            }

            // These private setters reprogram the measurement command only for values that differ
            // from the cached ones.
            ManualExposure = await board.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.TINT);
            HwAverage = (int)await board.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.AVER);
            ManualGain = await board.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.GAIN);
            ManualOffset = await board.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.OFFS);
            HwTriggerInSlope = await board.GetParameterAsFlagValueAsync(cancellationToken, ParameterCommand.TRSL);
            HwTriggerOutDelayMs = await board.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.TROUTDEL);

            // Must run before any acquisition that checks saturation; a failure keeps the previous
            // resolution.
            await FetchResolutionAdc(cancellationToken);

            TemperatureElectronics = await board.MeasureTemperatureElectronicsAsync(cancellationToken);

            // Hot pixels are loaded before the corrections so that the dispersion fetches can
            // record wavelengths for them.
            await FetchHotPixels(cancellationToken);

            // A null factory result means neither factory dispersion nor factory amplitude could
            // be loaded, and that aborts the handshake.
            var factory = await FetchDispersionAndAmplitudeCorrectionAsync(ParamSpace.Factory, ParamSpace.Factory, cancellationToken);
            isSuccess &= factory != null;
            if (!isSuccess)
                return false;

            // Custom corrections are optional, so the result is ignored.
            await FetchDispersionAndAmplitudeCorrectionAsync(ParamSpace.Custom, ParamSpace.Custom, cancellationToken);

            await FetchClientLimitsAsync(cancellationToken);

            // The shutter is opened on every handshake; a board rejection throws out of OpenAsync.
            isSuccess &= await SetShutterAsync(true, cancellationToken);

            if (isSuccess)
            {
                HandshakingTimestamp = timestampCandidate;

                // With operator control the LED is lit now; otherwise only the remembered colour
                // becomes "on" for a later switch.
                if (_ledOperatorControl)
                    await SetLedIndicatorWithColorAsync(_ledOperatorControl, s_ledOn, cancellationToken);
                else
                    _ledLatestColor = s_ledOn;

                _errors.Clear();
            }

            return isSuccess;
        }

        /// <summary>
        /// Blocks the caller on CloseAsync and returns its result; failures surface wrapped by
        /// Wait.
        /// </summary>
        public bool Close()
        {
            var closing = Task.Run(async () => await CloseAsync());
            closing.Wait();
            return closing.Result;
        }

        /// <summary>
        /// Resets the state to Created first, so the driver no longer reports Open even if the
        /// board close fails. The LED is switched off only while the board is online, and the
        /// board's close result is returned.
        /// </summary>
        public async Task<bool> CloseAsync()
        {
            lock (_lockState)
            {
                _state = States.Created;
            }

            if (!((IManagedDevice)_boardHw).IsOffline)
            {
                var ledSwitched = await SetLedIndicatorWithColorAsync(_ledOperatorControl, s_ledOff, CancellationToken.None);
                // The "off" colour is remembered only when the operator does not control the LED
                // and the switch succeeded.
                if (!_ledOperatorControl & ledSwitched)
                    _ledLatestColor = s_ledOff;
            }

            return await ((IManagedDevice)_boardHw).CloseAsync();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the device and disposes the board and the held latest and dark spectra; _disposed
        /// is set only after all of these succeed. An exception is logged as a warning and leaves
        /// _disposed false, so a later Dispose tries again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                try
                {
                    Close();

                    using (new ManualResetEvent(false))
                    {
                        ((IDisposable)_boardHw).Dispose();
                        _latestSpectrum?.Dispose();
                        _darkSpectrum?.Dispose();
                    }

                    _disposed = true;
                }
                catch (Exception ex)
                {
                    _logger?.LogWarning(ex, "Exception occurred at disposing of Compact Spectrometer '" + _deviceId + "'");
                }
            }
        }

        /// <summary>
        /// Connected with spectrometer over Ethernet or not
        /// </summary>
        public bool EthernetConnected => _boardHw.ConnectedViaEthernet;

        /// <summary>
        /// Fetch Ethernet Connection Settings from spectrometer hardware
        /// </summary>
        /// <returns></returns>
        public IEthernetSettings GetEthernetSettings()
        {
            // Returns a copy so caller changes never reach the cached settings.
            return new EthernetSettings(_ethernet);
        }

        private readonly Sampling _sweep;
        private readonly SweepAveraging _sweepAveraging;
        private readonly SaveSettings _saving;
        /// <summary>
        /// Hardware and software averaging counts that decide UseSampling; both start at 1, meaning
        /// no averaging.
        /// </summary>
        private int _carboxHardware = 1;
        private int _carboxSoftware = 1;
        /// <summary>
        /// Changing the value also updates the sampling object's AverageOnHardware and reprograms
        /// the measurement command.
        /// </summary>
        internal int CarboxHardware
        {
            get { return _carboxHardware; }
            private set
            {
                if (_carboxHardware != value)
                {
                    _carboxHardware = value;
                    _sweep.AverageOnHardware = value;
                    UpdateAcquisitionSettings();
                }
            }
        }

        /// <summary>
        /// Returns true if spectrometer aquires spectrum with any sort of softare sampling/averaging
        /// </summary>
        public bool UseSampling => CarboxHardware > 1 || _carboxSoftware > 1;

        /// <summary>
        /// Set in SetSweepSettingsWithValidation to true when either all spectra or periodic saving
        /// is requested; it gates InvokeLatestSpectrum.
        /// </summary>
        private bool _autoSaveMode;

        /// <summary>
        /// Returns true if settings tells to write spectrum with some periodicity into file
        /// </summary>
        public bool AutoSaveMode => _autoSaveMode;

        /// <summary>
        /// Fetch as Clone settings of Sampling object
        /// </summary>
        /// <returns></returns>
        public Sampling GetSweepSettings()
        {
            // Returns a validated clone of the current sampling settings; a failed clone, failed
            // validation or exception gives null, with the errors recorded.
            try
            {
                var setting = _sweep.Clone() as Sampling;

                if(setting != null && setting.GetType() != null)
                {
                    if (ValidateSerializableSettings(setting))
                        return setting;
                }
            }
            catch(Exception ex)
            {
                RegisterErrorWithoutThrow("Cannot build Sampling Settings dataset", ex);
            }

            return null;
        }

        /// <summary>
        /// Apply settings from Sempling dataset
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SetSweepSettings(Sampling sweep, CancellationToken cancellationToken)
        {
            // Any exception from the validating implementation is recorded and turned into false,
            // including the throw raised when the board rejects the hardware average.
            try
            {
                return await SetSweepSettingsWithValidation(sweep, cancellationToken);
            }
            catch (Exception e)
            {
                RegisterErrorWithoutThrow("Error occurred while changing Sampling Settings", e);
            }
            return false;
        }

        /// <summary>
        /// APply settings from Sampling object using validation and syncronization
        /// </summary>
        /// <returns></returns>
        private async Task<bool> SetSweepSettingsWithValidation(Sampling sweep, CancellationToken cancellationToken)
        {
            // Rejects null and invalid input and returns true early when the settings equal the
            // current ones. Otherwise it applies exposure, hardware average, software averaging
            // and tracing in that order; a failed average returns false with the new exposure
            // already stored.
            if (sweep == null)
            {
                RegisterErrorWithoutThrow("Cannot apply empty Sampling settings");
                return false;
            }

            if (!ValidateSerializableSettings(sweep))
                return false;

            if (sweep.Equals(_sweep))
                return true;

            // SingleExposureMs is only copied into the sampling object; this method does not send
            // it to the board.
            _sweep.SingleExposureMs = sweep.SingleExposureMs;

            // Goes through the board and updates CarboxHardware and HwAverage; a false result
            // stops the remaining steps.
            if (!await SetManualAverageAsync(sweep.AverageOnHardware, cancellationToken))
                return false;

            var avesoft = sweep.AverageOnSoftware;
            if(avesoft != null)
            {
                _sweepAveraging.CloneFrom(avesoft);

                // The software averaging count feeds UseSampling; a null AverageOnSoftware leaves
                // both the object and the count unchanged.
                _carboxSoftware = avesoft.AmountToAverage;
            }

            var dataTrace = sweep.DataTracing;
            if(dataTrace != null)
            {
                _saving.CloneFrom(dataTrace);

                // A null DataTracing leaves the save settings and the auto-save mode as they were.
                _autoSaveMode = dataTrace.SaveAllSpectra | dataTrace.SaveByPeriod;
            }

            return true;
        }

        /// <summary>Set Averaging on hardware side used by Sampling settings</summary>
        /// <param name="ave">Amount of averaging iterations</param>
        public async Task<bool> SetManualAverageAsync(int ave, CancellationToken cancellationToken)
        {
            // Sends AVER to the board and throws if it is rejected. Unlike SetHwAverageAsync, it
            // accepts values below 1 and also updates CarboxHardware.
            if (!await _boardHw.SetParameterFloatAsync(cancellationToken, ParameterCommand.AVER, ave))
            {
                RegisterAndThrowException($"Cannot set Hardware Averaging value to {ave}");
            }

            // While the input trigger listens, the device is not read back; the requested value is
            // cached and marked as unconfirmed.
            if (HwTriggerIn)
            {
                _postponedValidation = true;
                CarboxHardware = ave;
                HwAverage = ave;
                return true;
            }

            // The float read-back is truncated to int, so a read-back of 4.0 for a request of 4
            // returns true, while 3.9 becomes 3 and returns false.
            var readback = await _boardHw.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.AVER);
            CarboxHardware = (int)readback;
            HwAverage = CarboxHardware;
            return ave == CarboxHardware;
        }

        /// <summary>
        /// A null spectrum leaves the current dark frame in place; a non-positive exposure is
        /// stored as 1.
        /// </summary>
        private void SetDarkSpectrum(SpectrumXY spectrum, double exposure)
        {
            if (spectrum == null)
                return;

            lock (_darkSpectrumLock)
            {
                _darkSpectrum = spectrum;

                _darkSpectrumAcquisition_ms = exposure > 0 ? exposure : 1;
            }
        }

        /// <summary>
        /// Fetch Clone copy of Dark Spectrum
        /// </summary>
        /// <returns></returns>
        public ISpectrumXY GetDarkSpectrum()
        {
            // Clones under the lock so callers get an independent copy; returns null when no dark
            // frame is stored.
            SpectrumXY darkCloned = null;

            lock (_darkSpectrumLock)
            {
                if(_darkSpectrum != null)
                    darkCloned = _darkSpectrum.Clone() as SpectrumXY;
            }

            return darkCloned;
        }

        /// <summary>
        /// Copies the dark intensities into counts only when their length equals checkLength and is
        /// positive; otherwise counts is untouched and the method returns false.
        /// </summary>
        private bool ExtractDarkCounts(ref double[] counts, int checkLength)
        {
            var extract = false;

            lock (_darkSpectrumLock)
            {
                var dark = _darkSpectrum?.Intensity;
                if (dark != null && dark.Length == checkLength)
                {
                    if (checkLength > 0)
                    {
                        counts = (double[])dark.Clone();
                        extract = true;
                    }
                }
            }

            return extract;
        }

        /// <summary>
        /// Disposes and forgets the dark frame and zeroes its exposure, so later acquisitions skip
        /// dark subtraction.
        /// </summary>
        private void DropDarkSpectrum()
        {
            lock (_darkSpectrumLock)
            {
                _darkSpectrum?.Dispose();
                _darkSpectrum = null;
                _darkSpectrumAcquisition_ms = 0;
            }
        }

        /// <summary>
        /// drop clears the stored frame and always returns true; otherwise a new acquisition
        /// becomes the dark frame and the result reports whether the acquisition succeeded.
        /// </summary>
        public async Task<bool> UpdateDarkSpectrumAsync(bool drop, CancellationToken cancellationToken)
        {
            if (drop)
            {
                DropDarkSpectrum();
                return true;
            }

            return await SingleSpectrumAsync(cancellationToken, true, false);
        }

        /// <summary>
        /// A null spectrum leaves the current background frame in place; a non-positive exposure is
        /// stored as 1.
        /// </summary>
        private void SetBackgroundSpectrum(SpectrumXY spectrum, double exposure)
        {
            if (spectrum == null)
                return;

            lock (_backgroundSpectrumLock)
            {
                _backgroundSpectrum = spectrum;

                _backgroundSpectrumAcquisition_ms = exposure > 0 ? exposure : 1;
            }
        }

        /// <summary>
        /// Fetch Clone copy of Background Spectrum
        /// </summary>
        /// <returns></returns>
        public ISpectrumXY GetBackgroundSpectrum()
        {
            // Clones under the lock; returns null when no background frame is stored.
            SpectrumXY backgroundCloned = null;

            lock (_backgroundSpectrumLock)
            {
                if (_backgroundSpectrum != null)
                    backgroundCloned = _backgroundSpectrum.Clone() as SpectrumXY;
            }

            return backgroundCloned;
        }

        /// <summary>
        /// Same length and positivity rule as ExtractDarkCounts, applied to the background frame.
        /// </summary>
        private bool ExtractBackgroundCounts(ref double[] counts, int checkLength)
        {
            var extract = false;

            lock (_backgroundSpectrumLock)
            {
                var background = _backgroundSpectrum?.Intensity;
                if (background != null && background.Length == checkLength)
                {
                    if (checkLength > 0)
                    {
                        counts = (double[])background.Clone();
                        extract = true;
                    }
                }
            }

            return extract;
        }

        /// <summary>
        /// Disposes and forgets the background frame and zeroes its exposure, so later acquisitions
        /// skip background subtraction.
        /// </summary>
        private void DropBackgroundSpectrum()
        {
            lock (_backgroundSpectrumLock)
            {
                _backgroundSpectrum?.Dispose();
                _backgroundSpectrum = null;
                _backgroundSpectrumAcquisition_ms = 0;
            }
        }

        /// <summary>
        /// drop clears the background frame; otherwise a new acquisition with dark subtraction and
        /// amplitude scaling, but without background subtraction, becomes the background frame.
        /// </summary>
        public async Task<bool> UpdateBackgroundSpectrumAsync(bool drop, CancellationToken cancellationToken)
        {
            if (drop)
            {
                DropBackgroundSpectrum();
                return true;
            }

            return await SingleSpectrumAsync(cancellationToken, false, true);
        }

        /// <summary>
        /// Return Clone of Latest Spectrum acquired on command SWEEP or SINGLE SPECTRUM
        /// </summary>
        /// <returns>Acquired spectrum, or null if no spectrum was yet acquired or on any other problem</returns>
        public ISpectrumXY GetLatestSpectrum()
        {
            // Cloning under the lock keeps the caller's copy independent of later acquisitions.
            SpectrumXY latestCloned = null;

            lock (_latestSpectrumLock)
            {
                if (_latestSpectrum != null)
                    latestCloned = _latestSpectrum.Clone() as SpectrumXY;
            }

            return latestCloned;
        }

        /// <summary>
        /// Stores the reference under the lock, so null clears the latest spectrum, and then offers
        /// the spectrum to auto-saving outside the lock.
        /// </summary>
        private void SetLatestSpectrum(SpectrumXY spectrum)
        {
            lock (_latestSpectrumLock)
            {
                if (spectrum == null)
                    _latestSpectrum = null;
                else
                    _latestSpectrum = spectrum;
            }

            InvokeLatestSpectrum();
        }

        /// <summary>
        /// When auto-save is on, a clone taken now and the local wall-clock time go to a background
        /// task, so writing the file does not delay the acquisition and later acquisitions cannot
        /// alter the saved data.
        /// </summary>
        private void InvokeLatestSpectrum()
        {
            if (!AutoSaveMode)
                return;

            var latest = GetLatestSpectrum();

            if (latest == null)
                return;

            var timestamp = DateTime.Now;

            Task.Run(() => TraceSpectrum(latest, timestamp));
        }

        /// <summary>
        /// Serializes the spectrum as XML into the file the save settings name for the timestamp.
        /// Nothing is written when the destination folder is empty or fails the character check.
        /// The folder is created on demand and an existing file is overwritten; because this runs
        /// on a background task, exceptions are recorded rather than thrown.
        /// </summary>
        private void TraceSpectrum(ISpectrumXY spectrum, DateTime timestamp)
        {
            if (spectrum == null)
                return;

            try
            {
                var samplingPath = _saving.DestinationFolder;
                
                if(!string.IsNullOrEmpty(samplingPath))
                    if(ToolValidation.CheckInvalidCharsInStringForPath(samplingPath))
                    {
                        // CreateDirectory does nothing for a folder that already exists; the
                        // Exists check guards the write.
                        Directory.CreateDirectory(samplingPath);

                        if (Directory.Exists(samplingPath))
                        {
                            var fileName = _saving.GenerateUriFromTimestamp(timestamp);

                            var serializer = new XmlSerializer(typeof(SpectrumXY));

                            // FileShare.ReadWrite lets other readers open the file while it is
                            // being written.
                            using (Stream writer = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                            {
                                using (TextWriter textWriter = new StreamWriter(writer))
                                {
                                    serializer.Serialize(textWriter, spectrum);
                                }
                            }
                        }
                    }
            }
            catch(Exception ex)
            {
                RegisterErrorWithoutThrow("Cannot Trace Spectrum", ex);
            }
        }

        /// <summary>
        /// Acquire spectrum and make it externally available
        /// </summary>
        /// <returns></returns>
        public async Task<ISpectrumXY> AcquireSingleSpectrumAsync(CancellationToken cancellationToken)
        {
            // A false acquisition result gives null; otherwise the caller receives a clone of the
            // stored spectrum.
            if (await SingleSpectrumAsync(cancellationToken, false, false))
            {
                return GetLatestSpectrum();
            }

            return null;
        }

        /// <summary>
        /// Called by every tracked property setter whose value changes; sends delay, exposure and
        /// average together, so any one change resends all three.
        /// </summary>
        private void UpdateAcquisitionSettings()
        {
            _boardHw.SetMeasurementCommand(HwTriggerOutDelayMs, ManualExposure, HwAverage);
        }

        /// <summary>
        /// Captures sync, exposure, average and trigger state first, so the stored spectrum
        /// describes the settings at launch. The measurement starts before the correction checks,
        /// and a missing or wrong-length dispersion curve, or a required amplitude curve, throws.
        /// When the data arrive, length and saturation are checked, then dark subtraction,
        /// amplitude scaling and background subtraction are applied, and the result is stored
        /// according to isDark and isBackground.
        /// </summary>
        private async Task<bool> SingleSpectrumAsync(CancellationToken cancellationToken, bool isDark, bool isBackground)
        {
            var boardHw = _boardHw;
            var sync = _boardHw.HandshakeSync;

            var exposure = ManualExposure;
            var ave = HwAverage;
            var externalTrigger = HwTriggerIn;

            // Clearing errors first makes LatestError describe only this acquisition.
            _errors.Clear();

            // Started before the correction checks below, so the measurement is already running if
            // those checks throw.
            var acquisition = boardHw.RunConfiguredMeasurementAsync(cancellationToken);
            var pixels = (int)_boardHw.SensorWidth;

            var dispersionSrc = ActiveSourceDispersionCorrection;
            // The dispersion curve becomes the spectrum's Wavelength axis, so it needs exactly one
            // entry per pixel.
            var dispersionCorrection = GetSourceDispersionCorrection(dispersionSrc)?.DispersionCorrection;
            if (dispersionCorrection == null || dispersionCorrection.Length != pixels)
            {
                RegisterAndThrowException($"Dispersion Correction is undefined in {dispersionSrc} Configuration");
                return false;
            }

            // Amplitude correction is checked only when enabled; a missing curve then throws even
            // though the measurement is already under way.
            var withAmplitude = UseAmplitudeCorrection;
            double[] amplitudeCorrection = null;
            if (withAmplitude)
            {
                var ampSrc = ActiveSourceAmplitudeCorrection;
                amplitudeCorrection = GetSourceAmplitudeCorrection(ampSrc);
                if (amplitudeCorrection == null || amplitudeCorrection.Length != pixels)
                {
                    RegisterAndThrowException($"Amplitude Correction is required from {ampSrc} Configuration, but it is undefined there");
                    return false;
                }
            }

            // Dark frames get no subtraction, background frames get dark subtraction only, and
            // regular frames get both. The stored intensity arrays are picked up before awaiting
            // the measurement.
            double[] darkSubtract = null;
            double[] backgroundSubtract = null;
            if (!isDark)
            {
                darkSubtract = _darkSpectrum?.Intensity;

                if (!isBackground)
                    backgroundSubtract = _backgroundSpectrum?.Intensity;
            }

            KeyValuePair<ulong, double[]> measured;
            try
            {
                measured = await acquisition;
            }
            catch (OperationCanceledException ex)
            {
                // An empty message lets RegisterAndThrowException produce the bare cancellation
                // text.
                RegisterAndThrowException(string.Empty, ex);
                return false;
            }
            catch (Exception ex)
            {
                // Any other failure is wrapped as "Cannot acquire Spectrum" and thrown, so the
                // return below it is not reached through this path.
                RegisterAndThrowException("Cannot acquire Spectrum", ex);
                return false;
            }

            var measureSequence = measured.Key;
            // The sequence difference times 10 gives ticks. With 100 ns ticks, each sequence unit
            // is 1 µs, so a difference of 2,000,000 adds 2 s to the handshake time. If the
            // sequence is lower than the sync value, the difference is taken as signed and the
            // offset is negative.
            var measureTicksAbsolute = unchecked((long)(measureSequence - sync.Value)) * 10;
            var measuredTimestamp = sync.Key.AddTicks(measureTicksAbsolute);

            var received = measured.Value;
            var recorded = received?.Length ?? 0;
            // A null or zero-length frame throws before the length comparison.
            if (received == null || recorded == 0)
            {
                RegisterAndThrowException("Empty Response from the Spectrometer");
                return false;
            }

            // A frame whose length differs from the sensor width throws, because the correction
            // curves are indexed per pixel.
            if (recorded != pixels)
            {
                if (recorded > 0)
                    RegisterAndThrowException($"Acquired spectrum has inconsistent dimensions of {recorded} pixels");
                return false;
            }

            // Saturation is judged on raw counts before any subtraction; with 16-bit resolution,
            // any pixel at 65535 sets IsSaturated.
            IsSaturated = CheckSaturation(_maxIntensityValue, received);

            var amplitudeApplied = false;
            // Order matters: dark is subtracted before amplitude scaling and background after it,
            // so the background frame is in the same corrected units. For example, raw 1000, dark
            // 100, factor 1.5 and background 300 give (1000 − 100) × 1.5 − 300 = 1050.
            if (!isDark)
            {
                // A dark frame of another length is ignored rather than rejected.
                if (darkSubtract != null && darkSubtract.Length == pixels)
                    received = received.Zip(darkSubtract, (x, y) => x - y).ToArray();

                if (withAmplitude)
                {
                    if (amplitudeCorrection != null)
                    {
                        received = received.Zip(amplitudeCorrection, (x, y) => x * y).ToArray();
                        // AmplitudeCorrected on the stored spectrum reflects whether scaling was
                        // actually applied, not just requested.
                        amplitudeApplied = true;
                    }
                }

                if(!isBackground)
                {
                    if (backgroundSubtract != null && backgroundSubtract.Length == pixels)
                        received = received.Zip(backgroundSubtract, (x, y) => x - y).ToArray();
                }
            }


            // The sequence number and derived timestamp identify the frame; exposure, average and
            // trigger values are those captured before the measurement started.
            var spectrum = new SpectrumXY(measuredTimestamp, measureSequence)
            {
                SensorExposureMs = exposure,

                HardwareAverage = ave,
                InputHardwareTrigger = externalTrigger,

                AmplitudeCorrected = amplitudeApplied,

                Wavelength = dispersionCorrection,

                Intensity = received
            };


            // Dark takes precedence when both flags are set; only regular frames pass through
            // SetLatestSpectrum and auto-saving.
            if(isDark)
            {
                SetDarkSpectrum(spectrum, exposure);
            }
            else 
            if(isBackground)
            {
                SetBackgroundSpectrum(spectrum, exposure);
            }
            else
            {
                SetLatestSpectrum(spectrum);
            }

            return spectrum != null;
        }

        /// <summary>
        /// Builds count evenly spaced values from start to finish by repeated addition; for
        /// example, 0 to 10 with count 5 gives 0, 2.5, 5, 7.5, 10. Fewer than two points throw,
        /// because the step needs at least one interval.
        /// </summary>
        private static double[] PopulateJetiScale_Double(double start, double finish, int count)
        {
            if (count < 2)
            {
                throw new CompactSpectrographDriverException(null, null, "Too short sensor");
            }
                
            double step = (finish - start) / (count - 1);

            var axis = new double[count];

            double val = start;
            for (int i = 0; i < count; i++)
            {
                axis[i] = val;
                val += step;
            }

            return axis;
        }

        /// <summary>
        /// Returns true when any value reaches max; a max below 1 or a null frame returns false.
        /// </summary>
        internal static bool CheckSaturation(double max, IEnumerable<double> frame)
        {
            if (max < 1)
                return false;
            
            if (frame == null)
                return false;

            var saturation = false;

            // For example, with max 4095 and a frame containing 4095, the count is 1 and
            // saturation is reported.
            if (frame.Count(p => p >= max) > 0)
            {
                saturation = true;
            }

            return saturation;
        }

        /// <summary>
        /// Send new Ethernet settings to the Spectrometer hardware and check the state of EthernetConnected OFTEN ! ! !
        /// </summary>
        /// <returns></returns>
        public async Task<bool> SetEthernetSettingsAsync(IEthernetSettings ethernetConnectionSource, CancellationToken cancellationToken)
        {
            // Works on a clone, so the caller's object is never modified; input that is not
            // ICloneable or not an EthernetSettings is treated as empty. Only differences from the
            // cache are sent, then the settings are re-read from the device and, on success, saved
            // into firmware parameters.
            var ethernetConnection = (ethernetConnectionSource as ICloneable)?.Clone() as EthernetSettings;

            if (ethernetConnection == null)
            {
                RegisterErrorWithoutThrow("Cannot apply empty Ethernet settings");
                return false;
            }

            // Invalid settings are recorded without throwing and rejected before anything reaches
            // the device.
            if (!ValidateSerializableSettings(ethernetConnection))
                return false;

            // Settings equal to the cache return true without contacting the device.
            if (ethernetConnection.Equals(_ethernet))
                return true;

            var boardHw = _boardHw;
            bool result = true;
            var configChanged = false;

            // When DHCP changes, only the DHCP switch is sent; static addresses in the same
            // request wait for a later call made with DHCP already off.
            var changedDHCP = ethernetConnection.ModeDhcp != _ethernet.ModeDhcp;
            // DHCP is sent as "1" for on and "0" for off.
            if (changedDHCP) result &= await boardHw.SetParameterAsync(cancellationToken, ParameterCommand.ETH, ParameterSubCommand.DHCP, ethernetConnection.ModeDhcp ? "1" : "0");

            //only in static mode it makes sense to apply more settings.
            if (!changedDHCP && !ethernetConnection.ModeDhcp)
            {
                // A different MAC is recorded as an error but does not turn the result false.
                if (ethernetConnection.AddressMac != null)
                    if(!ethernetConnection.AddressMac.Equals(_ethernet.AddressMac))
                        RegisterErrorWithoutThrow("Changing of MAC Address is not allowed");

                // Each address goes out only when present and different from the cache, using its
                // Address value.
                if (ethernetConnection.AddressIp != null)
                    if (!ethernetConnection.AddressIp.Equals(_ethernet.AddressIp))
                        result &= await boardHw.SetParameterAsync(cancellationToken, ParameterCommand.ETH, ParameterSubCommand.IPADDR, ethernetConnection.AddressIp.Address);

                if (ethernetConnection.AddressGateaway != null)
                    if (!ethernetConnection.AddressGateaway.Equals(_ethernet.AddressGateaway))
                        result &= await boardHw.SetParameterAsync(cancellationToken, ParameterCommand.ETH, ParameterSubCommand.GWADDR, ethernetConnection.AddressGateaway.Address);

                if (ethernetConnection.AddressSubnetworkMask != null)
                    if (!ethernetConnection.AddressSubnetworkMask.Equals(_ethernet.AddressSubnetworkMask))
                        result &= await boardHw.SetParameterAsync(cancellationToken, ParameterCommand.ETH, ParameterSubCommand.SNMASK, ethernetConnection.AddressSubnetworkMask.Address);
            }

            // The cache is refreshed even after a failed write, so _ethernet follows what the
            // device reports rather than the request.
            result &= await FetchEthernetSettings(cancellationToken);

            if (result)
            {
                // configChanged is never set to true above, so this configuration write does not
                // run.
                if (configChanged)
                {
                    configChanged = await WriteLocalConfigurationAsync(cancellationToken);
                    if (!configChanged)
                    {
                        RegisterErrorWithoutThrow("Cannot save setting of Priority between Ethernet and USB connections into internal Memory");
                        return false;
                    }
                }

                // Persists the network settings in firmware; this runs only when every write and
                // the re-read succeeded.
                result &= await _boardHw.SaveFirmwareParametersAsync(false, cancellationToken);
                if (!result)
                {
                    RegisterErrorWithoutThrow("Cannot save successfully changed Ethernet settings into internal Memory");
                }
            }

            return result;
        }

        /// <summary>
        /// Reads DHCP, MAC, IP, gateway and mask into a clone of the cache and copies them into
        /// _ethernet only if the whole set validates, so an invalid read leaves the cache intact.
        /// Each Ethernet read returns a key and a flag; the IP read's flag sets IsDynamicAddress.
        /// </summary>
        private async Task<bool> FetchEthernetSettings(CancellationToken cancellationToken)
        {
            var ether = _ethernet.Clone() as EthernetSettings;
            if (ether == null)
                return false;
            
            var boardHw = _boardHw;
            var ethernetDhcp = await _boardHw.GetEthernetParameterAsync(cancellationToken, ParameterSubCommand.DHCP);
            ether.ModeDhcp = ethernetDhcp.Value;

            var ethernetMac = await _boardHw.GetEthernetParameterAsync(cancellationToken, ParameterSubCommand.MACADDR);
            ether.AddressMac = new TypeMaskMac(ethernetMac.Key);

            var ethernetIp = await _boardHw.GetEthernetParameterAsync(cancellationToken, ParameterSubCommand.IPADDR);
            ether.AddressIp = new TypeMaskIp(ethernetIp.Key);
            ether.IsDynamicAddress = ethernetIp.Value;

            var ethernetGateaway = await _boardHw.GetEthernetParameterAsync(cancellationToken, ParameterSubCommand.GWADDR);
            ether.AddressGateaway = new TypeMaskIp(ethernetGateaway.Key);

            var ethernetMask = await _boardHw.GetEthernetParameterAsync(cancellationToken, ParameterSubCommand.SNMASK);
            ether.AddressSubnetworkMask = new TypeMaskIp(ethernetMask.Key);

            // Validation is registered without throwing, so a failed check ends with the extra
            // read error below.
            if (ValidateSerializableSettings(ether))
            {
                _ethernet.CopyFrom(ether);
                return true;
            }

            RegisterErrorWithoutThrow("Cannot read Ethernet Settings from internal Memory");
            return false;
        }

        public float ManualExposure
        {
            get { return _manualExposure; }
            private set 
            {
                // Only a changed value reprograms the measurement command.
                if (_manualExposure != value)
                {
                    _manualExposure = value;

                    UpdateAcquisitionSettings();
                }
            }
        }
        
        /// <summary>
        /// Sends TINT and throws on rejection. Under the input trigger the request is cached
        /// unconfirmed; otherwise the read-back is cached and must equal the request exactly,
        /// because double.Epsilon is the smallest positive double. For example, 10.0 read back as
        /// 10.0 returns true, while 10.0001 returns false.
        /// </summary>
        public async Task<bool> SetManualExposureAsync(float exposure, CancellationToken cancellationToken)
        {
            if (!await _boardHw.SetParameterFloatAsync(cancellationToken, ParameterCommand.TINT, exposure))
            {
                RegisterAndThrowException($"Cannot set Exposure value to {exposure}");
            }

            if (HwTriggerIn)
            {
                _postponedValidation = true;
                ManualExposure = exposure;
                return true;
            }

            ManualExposure = await _boardHw.GetParameterAsFloatValueAsync(cancellationToken,
                ParameterCommand.TINT);
            return Math.Abs(exposure - ManualExposure) < double.Epsilon;
        }


        /// <summary>
        /// Recommended exposure ceiling for client interfaces, always stored rounded to two
        /// decimals.
        /// </summary>
        public float ClientLimitExposure { get; private set; }
        private static readonly Func<double, float> ApplyClientLimitExposure = limitExposure => (float)Math.Round(limitExposure, 2);

        /// <summary>
        /// Stores the limit in configuration and serializes the limits file for writing to the
        /// device; only then is ClientLimitExposure updated. On failure serialize is an empty array
        /// and the error is recorded.
        /// </summary>
        private bool EcxchangeClientLimitExposure_Setter(double limitExposure, out byte[] serialize)
        {
            try
            {
                if (_config.SetLimit(InMemoryStorage.RecommendedLimitsFile.ClientExposure, limitExposure))
                {
                    if(_config.GetBinaryFile_RecommendedLimits(out serialize))
                    {
                        ClientLimitExposure = ApplyClientLimitExposure(limitExposure);
                        return true;
                    }
                }
            }
            catch(Exception ex)
            {
                RegisterErrorWithoutThrow("Cannot exchange serialization data on value for recommended limit exposure in EcxchangeClientLimitExposure_Setter", ex);
            }

            serialize = new byte[] { };

            return false;
        }

        /// <summary>
        /// Imports a limits file read from device memory and refreshes ClientLimitExposure from
        /// configuration even when the import reports failure. An exception leaves the property
        /// unchanged and returns its current value through limitExposure.
        /// </summary>
        private bool EcxchangeClientLimitExposure_Getter(DateTime timestamp, double[] fileFromMemory, out double limitExposure)
        {
            try
            {
                var result = _config.ImportRecommendedLimitsFromSource(timestamp, fileFromMemory);
                limitExposure = _config.GetExposureLimit();

                ClientLimitExposure = ApplyClientLimitExposure(limitExposure);

                return result;
            }
            catch (Exception ex)
            {
                RegisterErrorWithoutThrow("Cannot exchange serialization data on value for recommended limit exposure in EcxchangeClientLimitExposure_Getter", ex);
            }

            limitExposure = ClientLimitExposure;
            return false;
        }

        //Origin work: Knowledgement about devices limits
        private async Task<bool> FetchClientLimitsAsync(CancellationToken cancellationToken)
        {
            // Prefers the limits file stored on the device. When it cannot be read, the limits
            // held locally are serialized and written to the device so both sides agree, unless
            // cancellation was requested. Errors are recorded and give false.
            try
            {
                // The same file name is used by SetClientLimitExposureAsync.
                const string filename = "limits.double";
                var hardwareAmpRead = await _boardHw.ReadFileMemoryAsync(false, filename, cancellationToken);
                // A confirmed read wins over the local values, which are then replaced.
                if (hardwareAmpRead != null && hardwareAmpRead.Confirmation)
                {
                    double limitValue;
                    return EcxchangeClientLimitExposure_Getter(hardwareAmpRead.Timestamp, hardwareAmpRead.BinaryFileAmp, out limitValue);
                }

                // if cancel action occur, don't run sync because of it read asynchronosly
                if (cancellationToken.IsCancellationRequested)
                    return false;

                byte[] serialized;
                // A serialization failure leaves the device file unwritten and returns false.
                if (_config.GetBinaryFile_RecommendedLimits(out serialized))
                {
                    if (serialized != null)
                        return await _boardHw.WriteFileMemoryAsync(filename, serialized, cancellationToken);
                }

            }
            catch (Exception ex)
            {
                RegisterErrorWithoutThrow("Cannot fetch recommended limits for client UI from internal memory FetchClientLimitsAsync", ex);
            }

            return false;
        }

        /// <summary>
        /// Updates the local limit first and then writes limits.double. A serialization failure
        /// throws; a failed device write returns false with the local value already changed.
        /// </summary>
        public async Task<bool> SetClientLimitExposureAsync(float limitExposure, CancellationToken cancellationToken)
        {
            byte[] toWrite;
            if(EcxchangeClientLimitExposure_Setter(limitExposure, out toWrite))
                return await _boardHw.WriteFileMemoryAsync("limits.double", toWrite, cancellationToken);

            RegisterAndThrowException("Cannot apply and serialize value for client limit on exposure");
            return false;
        }



        /// <summary>Set Manual Gain of signal acquisition</summary>
        /// <param name="gain">Gain</param>
        public async Task<bool> SetManualGainAsync(float gain, CancellationToken cancellationToken)
        {
            // Same write, trigger check and exact read-back comparison as SetManualExposureAsync,
            // using GAIN; gain is not part of the measurement command, so nothing is reprogrammed.
            if (!await _boardHw.SetParameterFloatAsync(cancellationToken, ParameterCommand.GAIN, gain))
            {
                RegisterAndThrowException($"Cannot set Gain value to {gain}");
            }

            if (HwTriggerIn)
            {
                _postponedValidation = true;
                ManualGain = gain;
                return true;
            }

            ManualGain = await _boardHw.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.GAIN);
            return Math.Abs(gain - ManualGain) < double.Epsilon;
        }

        /// <summary>Set Manual Offset of signal acquisition</summary>
        /// <param name="offset">Offset</param>
        public async Task<bool> SetManualOffsetAsync(float offset, CancellationToken cancellationToken)
        {
            // Same pattern as SetManualGainAsync, using OFFS.
            if (!await _boardHw.SetParameterFloatAsync(cancellationToken, ParameterCommand.OFFS, offset))
            {
                RegisterAndThrowException($"Cannot set Offset value to {offset}");
            }

            if (HwTriggerIn)
            {
                _postponedValidation = true;
                ManualOffset = offset;
                return true;
            }

            ManualOffset = await _boardHw.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.OFFS);
            return Math.Abs(offset - ManualOffset) < double.Epsilon;
        }

        /// <summary>Averaging on hardware side (on fpga) of spectra</summary>
        public int HwAverage
        {
            get { return _hwAverage; }
            private set
            {
                // Only a changed value reprograms the measurement command.
                if (_hwAverage != value)
                {
                    _hwAverage = value;
                    UpdateAcquisitionSettings();
                }
            }
        }

        /// <summary>Set Averaging on hardware side (on fpga) of spectra</summary>
        /// <param name="ave">Amount of averaging iterations</param>
        public async Task<bool> SetHwAverageAsync(int ave, CancellationToken cancellationToken)
        {
            // Values below 1 are rejected without contacting the board or recording an error;
            // unlike SetManualAverageAsync, this method leaves CarboxHardware unchanged.
            if (ave < 1)
                return false;
            
            if (!await _boardHw.SetParameterFloatAsync(cancellationToken, ParameterCommand.AVER, ave))
            {
                RegisterAndThrowException($"Cannot set Hardware Averaging value to {ave}");
            }

            if (HwTriggerIn)
            {
                _postponedValidation = true;
                HwAverage = ave;
                return true;
            }

            var readback = await _boardHw.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.AVER);
            // The float read-back is truncated, so 3.9 becomes 3 and a request of 4 returns false.
            HwAverage = (int)readback;
            return ave == HwAverage;
        }

        /// <summary>Check if spectrometer triggers スペクトロメータ読取要求は内部発生か外部入力トリガかを返す</summary>
        public bool HwTriggerIn => _boardHw.IsListeningInputHardwareTrigger;

        /// <summary>Configures No Wait mode for averaging while external trigger</summary>
        /// <param name="aveNoWait"> 外部入力トリガ待機中の平均回数再設定の動作 - true:再設定しない / false:再設定する(従来通り)</param>
        public bool HwTriggerInAveNoWait 
        { 
            get
            {
                return _hwTriggerInAveNoWait;
            }
            private set 
            {
                if (_hwTriggerInAveNoWait != value)
                {
                    _hwTriggerInAveNoWait = value;
                
                    UpdateAcquisitionSettings();
                }
            }
        }

        public bool HwTriggerInSlope 
        { 
            get
            { 
                return _hwTriggerInSlope;
            }
            private set
            {
                if (_hwTriggerInSlope != value)
                {
                    _hwTriggerInSlope = value;
                    UpdateAcquisitionSettings();
                }
            }
        }

        /// <summary>SPectrometer input trigger configuration</summary>
        /// <param name="enabled">"true" - External HW trigger is "Enable"</param>
        /// <param name="aveNoWait">True - no wait for trigger in averaging loop, False - average with wait for trigger in averaging loop</param>
        /// <param name="slopeFallingEdge">TRUE - Input trigger detected by falling edge; FALSE - Input trigger detected by raising edge</param>
        public async Task<bool> SetInputHwTriggerAsync(bool enabled, bool aveNoWait, bool slopeFallingEdge, CancellationToken cancellationToken)
        {
            // Touches only the settings that differ from the current ones. Enabling, disabling, or
            // changing no-wait while enabled goes through SwitchInputHardwareTriggerAsync; a
            // no-wait change is also stored in the configuration flags. A slope change sends TRSL.
            // Each failure throws, and the result confirms that all three properties now equal the
            // request.
            var validate = true;

            var changeEnable = enabled != HwTriggerIn;
            var changeNoWait = aveNoWait != HwTriggerInAveNoWait;
            var changeSlope = slopeFallingEdge != HwTriggerInSlope;

            // An unchanged request returns true without any device traffic.
            if (!changeEnable && !changeNoWait && !changeSlope)
                return true;

            // With the trigger staying off and only no-wait changing, the switch command is not
            // sent; the new mode goes only into the configuration flags.
            if(changeEnable || (enabled && changeNoWait))
            {
                // Note: CC2KW CC2M firmware:
                //      It does not save “Ave. No Wait” value while switching.
                //      It is reset after next power cycle.
                //      Because the ATMEL module was changed prior to the CC2-KW from
                //      the current CCS.

                validate &= await _boardHw.SwitchInputHardwareTriggerAsync(enabled, aveNoWait, cancellationToken);
                if (!validate)
                {
                    RegisterAndThrowException("Cannot change Input Hardware Trigger Mode");
                }
            }

            if(changeNoWait)
            {
                validate &= _config.SetFlag(InMemoryStorage.FlagFromInMemoryConfigFile
                    .HwTriggerInAveNoWait, aveNoWait);

                if(!validate)
                    RegisterAndThrowException("Cannot set Averaging Mode for the Input Hardware Trigger");

                // While enabled, the new mode is cached as sent. Otherwise the flag file is
                // written to device memory, and its read-back sets HwTriggerInAveNoWait through
                // FetchConfigurationFlagsAsync.
                if(enabled)
                {
                    _postponedValidation = enabled;
                    HwTriggerInAveNoWait = aveNoWait;
                }
                else
                {
                    validate &= await WriteLocalConfigurationAsync(cancellationToken);
                    if (!validate)
                    {
                        RegisterAndThrowException("Cannot write Trigger Settings into memory"); 
                    }
                }
            }

            if(changeSlope)
            {
                validate &= await _boardHw.SetParameterFlagAsync(cancellationToken, ParameterCommand.TRSL, slopeFallingEdge);
                if (!validate)
                {
                    RegisterAndThrowException("Cannot change Input Hardware Trigger Slope");
                }

                // HwTriggerIn is queried from the board after any switch above, so this branch
                // follows the new trigger state.
                if (HwTriggerIn)
                {
                    _postponedValidation = enabled;
                    HwTriggerInSlope = slopeFallingEdge;
                }
                else
                {
                    // With the trigger off, the slope is confirmed by reading TRSL back.
                    var readback = await _boardHw.GetParameterAsFlagValueAsync(cancellationToken,
                        ParameterCommand.TRSL);
                    HwTriggerInSlope = readback;
                }
            }

            // HwTriggerIn is re-queried here, so a switch that the board accepted but did not
            // apply yields false.
            return validate &&
                   HwTriggerIn == enabled &&
                   HwTriggerInAveNoWait == aveNoWait &&
                   HwTriggerInSlope == slopeFallingEdge;

        }

        /// <summary>
        /// Trigger output delay in milliseconds; it is read from TROUTDEL at handshake and passed
        /// to the board's measurement command.
        /// </summary>
        public float HwTriggerOutDelayMs { get; private set; }
        /// <summary>Set delay for ... トリガ出力の遅延を設定</summary>
        /// <param name="delay"> 単位ms の浮動小数点数,ミリ秒 Trigger Output の Delay 時間をミリ秒＝ms で指定する。 </param>
        public async Task<bool> SetOutputHwTriggerDelayAsync(float delay, CancellationToken cancellationToken)
        {
            // Same write, trigger check and exact read-back comparison as the other float setters,
            // using TROUTDEL.
            if (!await _boardHw.SetParameterFloatAsync(cancellationToken, ParameterCommand.TROUTDEL, delay))
            {
                RegisterAndThrowException(String.Format("Cannot set Output Hardware Trigger Delay to {0} ms", delay));
            }

            if (HwTriggerIn)
            {
                _postponedValidation = true;
                HwTriggerOutDelayMs = delay;
                return true;
            }

            HwTriggerOutDelayMs = await _boardHw.GetParameterAsFloatValueAsync(cancellationToken,
                ParameterCommand.TROUTDEL);
            return Math.Abs(delay - HwTriggerOutDelayMs) < double.Epsilon;
        }

        /// <summary>
        /// シャッターの申請開閉状態
        /// Shutter Open state
        /// </summary>
        /// <remarks>
        /// 絶対値は Shutter の状態を表しており、Hardware Trigger モードでは反転されない。
        /// また実際のシャッター状態は初期化直後の状態(= True)であることが多い。
        /// </remarks>
        public bool ShutterOpen { get; private set; }

        /// <summary>
        /// シャッター開閉
        /// </summary>
        /// <param name="open">True : シャッター・オープン、 False : シャッター・クローズ</param>
        public async Task<bool> SetShutterAsync(bool open, CancellationToken cancellationToken)
        {
            // Sends the position and throws on rejection. Under the input trigger the requested
            // state is cached; otherwise the board's reported position is cached and compared.
            // Since the handshake opens the shutter through this method, a rejection there makes
            // OpenAsync throw.
            if (!await _boardHw.SetShutterPositionAsync(open, cancellationToken))
            {
                RegisterAndThrowException($"Cannot change position of Shutter to '{(open ? "open" : "close")}'");
            }

            if (HwTriggerIn)
            {
                _postponedValidation = true;
                ShutterOpen = open;
                return true;
            }

            var readback = await _boardHw.GetShutterPositionAsync(cancellationToken);
            ShutterOpen = readback;
            return ShutterOpen == open;
        }

        public bool LedIndicatorOn { get; private set; }

        /// <summary>
        /// Three-channel patterns sent to the LED: "on" sets only the middle channel, and "off"
        /// clears all three.
        /// </summary>
        private static readonly bool[] s_ledOn = new[] { false, true, false };
        private static readonly bool[] s_ledOff = new[] { false, false, false };
        /// <summary>
        /// Colour used when the LED is switched on again; it is updated by confirmed on-switches
        /// and by the handshake and online paths.
        /// </summary>
        private bool[] _ledLatestColor = s_ledOff;
        /// <summary>
        /// Operator's requested LED state; it decides whether the handshake lights the LED and
        /// whether ControlOnlineModeAsync drives it.
        /// </summary>
        private bool _ledOperatorControl;
        
        /// <summary>
        /// スペクトロメータの LED 状態
        /// </summary>
        /// <param name="on">True : 点灯、 False : 消灯</param>
        public async Task<bool> SetLedIndicatorAsync(bool on, CancellationToken cancellationToken)
        {
            // The operator's choice is recorded before sending, so it persists even when the
            // command fails.
            _ledOperatorControl = on;

            // "On" restores the remembered colour; "off" clears every channel.
            var color = on ? _ledLatestColor : s_ledOff;

            if (!await SetLedIndicatorWithColorAsync(on, color, cancellationToken))
            {
                RegisterAndThrowException($"Cannot change LED Indicator to '{(on ? "On" : "Off")}'");
            }

            return LedIndicatorOn == on;
        }

        /// <summary>
        /// Sends the colour and, unless the input trigger is listening, confirms it by comparing
        /// the read-back element by element; a confirmed "on" stores the read-back as the latest
        /// colour. Any exception is swallowed and gives false.
        /// </summary>
        private async Task<bool> SetLedIndicatorWithColorAsync(bool on, bool[] color, CancellationToken cancellationToken)
        {
            try
            {
                if (!await _boardHw.SetLedColorAsync(color, cancellationToken))
                {
                    return false;
                }

                if (HwTriggerIn)
                {
                    _postponedValidation = true;
                    LedIndicatorOn = on;
                    return true;
                }

                var readback = await _boardHw.GetLedColorAsync(cancellationToken);

                // GetLedColorAsync が null で返ってきていたので、ここも完全一致に寄せる。
                if (color.SequenceEqual(readback))
                {
                    LedIndicatorOn = on;
                    if (on)
                    {
                        _ledLatestColor = readback;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                // something went wrong. return false.
            }

            return false;
        }


        /// <summary>
        /// スペクトロメータ本体の温度(温度センサー温度)を返す
        /// </summary>
        public float TemperatureElectronics { get; private set; }

        /// <summary>
        /// Updates the cached temperature on success; on failure it records the error and returns
        /// the previous value, which is 0 before any successful read.
        /// </summary>
        public async Task<float> FetchTemperatureElectronicsAsync(CancellationToken cancellationToken)
        {
            try
            {
                var temperature = await _boardHw.MeasureTemperatureElectronicsAsync(cancellationToken).ConfigureAwait(false);
                
                TemperatureElectronics = temperature;
                
            }
            catch (Exception ex)
            {
                RegisterErrorWithoutThrow("Error occurred trying to fetch Temperature of electronics, operation suppressed and old value is returned", ex);
            }

            return TemperatureElectronics;
        }

        /// <summary>
        /// Reads ADCR, rounds it to the nearest integer and accepts only positive values,
        /// recomputing the saturation ceiling, for example 14 bits gives 16383. Zero, negative
        /// values and exceptions keep the previous resolution.
        /// </summary>
        private async Task FetchResolutionAdc(CancellationToken cancellationToken)
        {
            try
            {
                var adcReadback = (int)Math.Round(await _boardHw.GetParameterAsFloatValueAsync(cancellationToken, ParameterCommand.ADCR));
                if (adcReadback > 0)
                {
                    ResolutionAdc = adcReadback;
                    _maxIntensityValue = MaxIntensityFromAdc(adcReadback);
                }
            }
            catch 
            {
                //keep as is
            }
        }

        /// <summary>
        /// Resets the local flags to defaults and writes them to the device, then restores firmware
        /// parameters. After both succeed it blocks the calling thread for 3 s and requests offline
        /// mode through ControlOnlineModeAsync(true).
        /// </summary>
        public async Task<bool> RestoreFactorySettingsAsync(CancellationToken cancellationToken)
        {
            var totalSuccess = true;

            _config.InitializeToDefault();

            totalSuccess &= await WriteLocalConfigurationAsync(cancellationToken);

            totalSuccess &= await _boardHw.RestoreFirmwareParametersAsync(true, cancellationToken);

            if(totalSuccess)
            {
                Thread.Sleep(TimeSpan.FromSeconds(3));
                totalSuccess = await ControlOnlineModeAsync(true);
            }

            return totalSuccess;
        }

        /// <summary>
        /// With onlyUsb false, the configuration flags are also reset and written, and after the
        /// board reset the method waits 3 s on the calling thread and requests offline mode; with
        /// onlyUsb true only the board reset is sent.
        /// </summary>
        public async Task<bool> SoftResetAsync(bool onlyUsb, CancellationToken cancellationToken)
        {
            var success = true;

            if (!onlyUsb)
            {
                _config.InitializeToDefault();

                success &= await WriteLocalConfigurationAsync(cancellationToken);
            }

            success &= await _boardHw.SoftResetAsync(onlyUsb, cancellationToken);

            if (success && !onlyUsb)
            {
                Thread.Sleep(TimeSpan.FromSeconds(3));
                success = await ControlOnlineModeAsync(true);
            }

            return success;
        }
        
        //dispersion and amp: correction setup

        /// <summary>
        /// Active source of Dispersion correction among available ones in configuration
        /// User input overwrites factory settings and initializes user configuration with settings from factory
        /// </summary>
        public ParamSpace ActiveSourceDispersionCorrection
        {
            get
            {
                return _activeSourceDispersionCorrection;
            }

            set
            {
                // Factory or Custom is first stored in the DispersionCustomOrFactory flag, where
                // true means Custom; if storage rejects it, the source stays unchanged. Local is
                // accepted without touching the flags, and the flag stays local until
                // WriteLocalConfigurationAsync sends it.
                if (_activeSourceDispersionCorrection != value)
                {
                    if (value != ParamSpace.Local && !_config.SetFlag(
                        InMemoryStorage.FlagFromInMemoryConfigFile.DispersionCustomOrFactory, value == ParamSpace.Custom))
                    {
                        return;
                    }

                    _activeSourceDispersionCorrection = value;
                }
            }
        }
        
        /// <summary>
        /// Active source of Amplitude correction among available ones in configuration
        /// User input overwrites factory settings and initializes user configuration with settings from factory
        /// </summary>
        public ParamSpace ActiveSourceAmplitudeCorrection
        {
            get
            {
                return _activeSourceAmplitudeCorrection;
            }
            set
            {
                // Same rule as the dispersion source, using the AmplitudeCustomOrFactory flag.
                if (_activeSourceAmplitudeCorrection != value)
                {
                    if (value != ParamSpace.Local && !_config.SetFlag(
                        InMemoryStorage.FlagFromInMemoryConfigFile.AmplitudeCustomOrFactory, value == ParamSpace.Custom))
                    {
                        return;
                    }

                    _activeSourceAmplitudeCorrection = value;
                }
            }
        }
        
        /// <summary>
        /// If amplitude correction is used for spectrum/power calculation
        /// </summary>
        public bool UseAmplitudeCorrection
        {
            get
            {
                return _useAmplitudeCorrection;
            }
            set
            {
                // The flag is stored first; a rejected flag leaves the setting unchanged without
                // recording an error.
                if (_config.SetFlag(InMemoryStorage.FlagFromInMemoryConfigFile.UseAmplitudeCorrection, value))
                {
                    _useAmplitudeCorrection = value;
                }
            }
        }


        /// <summary>
        /// Combines the active sources into a spectrum whose Wavelength is the dispersion curve and
        /// whose Intensity is the amplitude curve, marked as amplitude corrected. A missing
        /// dispersion curve throws, and validation failures throw.
        /// </summary>
        public ISpectrumXY GetActiveDispersionAndAmplitudeCorrection()
        {
            var source = GetConcreteDispersionAndAmplitudeCorrection(
                ActiveSourceDispersionCorrection,
                ActiveSourceAmplitudeCorrection);

            UInt32 pixelsTotal = source.SensorWidth;

            double[] wavelength = source.DispersionCorrection;

            if(wavelength == null)
            {
                RegisterAndThrowException($"Dispersion correction is not defined for active source of type {ActiveSourceDispersionCorrection}");
            }

            var scaleActive = new SpectrumXY(_boardHw.HandshakeSync)
            {
                Wavelength = wavelength
            };

            const double fromEmptyAmpCorrectionValue = 1.0;

            // Without an amplitude curve every pixel gets a factor of 1.0, so 1024 pixels give
            // 1024 ones.
            var ampCorrection = source.AmplitudeCorrection ??
                                new double[pixelsTotal].Select(x => fromEmptyAmpCorrectionValue).ToArray();

            scaleActive.Intensity = ampCorrection;

            scaleActive.AmplitudeCorrected = true;

            ValidateSerializableSettings(scaleActive, true);

            return scaleActive;
        }




        /// <summary>
        /// Fetch pixels which have preset "hot" property in spectrometer configuration
        /// </summary>
        /// <returns>Dictionary of Hot Pixels and their central wavelengths</returns>
        public IReadOnlyDictionary<int, double> GetHotPixelsWavelengths()
        {
            // For each hot pixel that has a wavelength under the active dispersion source, returns
            // that wavelength; pixels without one are left out.
            var keyValuePairs = new Dictionary<int, double>();

            // The active dispersion source selects the wavelength set.
            var dispersionSource = ActiveSourceDispersionCorrection;

            // Local wavelengths exist only after a local correction was installed, so a Local
            // source without one yields an empty result.
            foreach (var pixel in _hotPixels.Keys)
            {
                var wavelengths = _hotPixels[pixel];
                if (wavelengths == null)
                    continue;

                double wavelength;
                if (wavelengths.TryGetValue(dispersionSource, out wavelength))
                    keyValuePairs.Add(pixel, wavelength);
            }
            return keyValuePairs;
        }

        /// <summary>
        /// Получить локальные настройки коррекции дисперсии и амплитуды
        /// </summary>
        /// <returns>Конфигурация коррекции</returns>
        public IInstrumentCorrection GetDispersionAndAmplitudeCorrection(
            ParamSpace srcDispersion, ParamSpace srcAmp)
        {
            return GetConcreteDispersionAndAmplitudeCorrection(srcDispersion, srcAmp);
        }

        /// <summary>
        /// Builds a fresh correction sized to the sensor from the selected dispersion and amplitude
        /// sources, each fetched under the lock; base peaks are copied pair by pair.
        /// </summary>
        private InstrumentCorrection GetConcreteDispersionAndAmplitudeCorrection(
            ParamSpace srcDispersion, ParamSpace srcAmp)
        {
            var dispersion = GetSourceDispersionCorrection(srcDispersion);
            var amplitude = GetSourceAmplitudeCorrection(srcAmp);

            var local = new InstrumentCorrection(_boardHw.SensorWidth, HardwareStarted)
            {
                DispersionCorrectionCoefficients = dispersion?.DispersionCorrectionCoefficients,
                DispersionCorrection = dispersion?.DispersionCorrection,
                AmplitudeCorrection = amplitude,
            };

            var peaks = dispersion?.DispersionBasePeaks;
            if (peaks != null && peaks.Count > 0)
            {
                foreach (var keyVal in peaks)
                {
                    // Peaks are added to the list the new object provides; if that list is null
                    // they are skipped.
                    local.DispersionBasePeaks?.Add(new KeyValuePair<double, double>(keyVal.Key, keyVal.Value));
                }
            }
            
            return local;
        }

        /// <summary>
        /// Must be called while holding _corrAccessLock. Local resolves to _localCorrection when
        /// set; otherwise it follows the DispersionCustomOrFactory flag, treating a Local answer as
        /// Factory so the recursion stops after one step. Unknown values fall back to Factory.
        /// </summary>
        private InstrumentCorrection GetSourceCorrection_Locked(ParamSpace src)
        {
            switch (src)
            {
                case ParamSpace.Factory: 
                    return _factoryCorrection;
                case ParamSpace.Custom: 
                    return _customCorrection;
                case ParamSpace.Local:
                {
                    if (_localCorrection == null)
                    {
                        var preferSrc =
                            _config.ExtractTypeFromFlags(InMemoryStorage.FlagFromInMemoryConfigFile
                                .DispersionCustomOrFactory);
                        if (preferSrc == ParamSpace.Local)
                            preferSrc = ParamSpace.Factory;

                        return GetSourceCorrection_Locked(preferSrc);
                    }

                    return _localCorrection;
                }
                default:
                    return _factoryCorrection;
            }
        }

        /// <summary>
        /// Returns a clone of the whole correction object for the source, amplitude included, not
        /// just its dispersion part.
        /// </summary>
        private InstrumentCorrection GetSourceDispersionCorrection(ParamSpace src)
        {
            lock (_corrAccessLock)
            {
                var correction = GetSourceCorrection_Locked(src);

                return correction.Clone() as InstrumentCorrection;
            }
        }
        
        /// <summary>
        /// Returns a copy of the amplitude array, or null when the source has none.
        /// </summary>
        private double[] GetSourceAmplitudeCorrection(ParamSpace src)
        {
            lock (_corrAccessLock)
            {
                var correction = GetSourceCorrection_Locked(src);

                return correction.AmplitudeCorrection?.Clone() as double[];
            }
        }

        /// <summary>
        /// Настроить локальный источник коррекции дисперсии
        /// </summary>
        /// <param name="local"></param>
        /// <returns></returns>
        public bool SetLocalDispersionCorrection(IInstrumentCorrection local)
        {
            // Starts from the current local correction, or from the active sources when there is
            // none, and replaces dispersion curve, coefficients and base peaks with the given
            // ones. The validated result becomes the local correction and refreshes the Local
            // hot-pixel wavelengths; a null argument is dereferenced and throws.
            var config = InitializeLocal_InstrumentCorrection();

            if (config == null)
                return false;

            // The curve must have exactly one value per sensor pixel.
            if (local.DispersionCorrection == null ||
                local.DispersionCorrection.Length != config.SensorWidth)
            {
                RegisterErrorWithoutThrow("Given Dispersion Correction doesn't contain consistent Data in DispersionCorrection");
                return false;
            }

            // At least the number of coefficients the firmware parameters hold is required; extra
            // coefficients are accepted.
            if (local.DispersionCorrectionCoefficients == null ||
                local.DispersionCorrectionCoefficients.Length < InMemoryStorage.MaxParamAmountDispersionCoef)
            {
                RegisterErrorWithoutThrow(
                    "Given Dispersion Correction doesn't contain required amount of Polynomial Coefficients in DispersionCorrectionCoefficients");
                return false;
            }

            if (local.DispersionBasePeaks != null)
            {
                // More than 127 base peaks are rejected; a null peak list is allowed.
                if (local.DispersionBasePeaks.Count > 127)
                {
                    RegisterErrorWithoutThrow(
                        "Given Dispersion Correction contains too large amount Base Peaks in DispersionBasePeaks");
                    return false;
                }
            }

            config.DispersionCorrection = local.DispersionCorrection;
            config.DispersionCorrectionCoefficients = local.DispersionCorrectionCoefficients;
            config.DispersionBasePeaks = local.DispersionBasePeaks;

            if(CheckValidation_InstrumentCorrection(config, 
                "Validation problem in given Instrument Correction dataset"))
            {
                // The new local correction is swapped in under the lock only after validation
                // passes, so a failed check leaves the previous one intact.
                lock (_corrAccessLock)
                {
                    _localCorrection = config;
                }

                PopulateHotPixelsScale(ParamSpace.Local, local.DispersionCorrection);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Настроить локальный источник амплитуд
        /// </summary>
        /// <param name="local"></param>
        /// <returns></returns>
        public bool SetLocalAmplitudeCorrection(IInstrumentCorrection local)
        {
            // Works like SetLocalDispersionCorrection but replaces only the amplitude curve, which
            // must have one value per pixel. The dispersion part is kept and refreshes the Local
            // hot-pixel wavelengths.
            var config = InitializeLocal_InstrumentCorrection();

            if (config == null)
                return false;
            
            if (local.AmplitudeCorrection == null ||
                local.AmplitudeCorrection.Length != config.SensorWidth)
            {
                RegisterErrorWithoutThrow("Given Dispersion Correction doesn't contain consistent Data in AmplitudeCorrection");
                return false;
            }
            
            config.AmplitudeCorrection = local.AmplitudeCorrection;

            if (CheckValidation_InstrumentCorrection(config,
                "Validation problem in given Instrument Correction dataset"))
            {
                lock (_corrAccessLock)
                {
                    _localCorrection = config;
                }

                PopulateHotPixelsScale(ParamSpace.Local, config.DispersionCorrection);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills a new correction sized to the sensor from device data, dispersion and amplitude
        /// each in their own try, so one failing does not stop the other. Failures are logged as
        /// warnings for Factory and as debug messages otherwise, and swallowed, including the
        /// exceptions thrown for factory data. The result is null only when both parts failed.
        /// </summary>
        public async Task<IInstrumentCorrection> FetchDispersionAndAmplitudeCorrectionAsync(
            ParamSpace srcDispersion, ParamSpace srcAmp, CancellationToken cancellationToken)
        {
            bool resultDisp = false, resultAmp = false;

            // The stored factory and custom corrections are updated by the lower-level fetch
            // methods; the object built here is only the returned summary.
            UInt32 sensorWidth = _boardHw.SensorWidth;

            var correction = new InstrumentCorrection(sensorWidth, HardwareStarted);

            try
            {
                resultDisp = await PopulateDispersionCorrectionComponentAsync(
                    correction, srcDispersion, cancellationToken);

                if (!resultDisp)
                {
                    var message =
                        $"{srcDispersion} Dispersion Correction for Compact Spectrometer is not defined";
                    if (srcDispersion == ParamSpace.Factory)
                        _logger?.LogWarning(message);
                    else _logger?.LogDebug(message);
                }
            }
            catch (Exception)
            {
                var message =
                    $"Cannot fetch {srcDispersion} Dispersion Correction for Compact Spectrometer";
                if (srcDispersion == ParamSpace.Factory)
                    _logger?.LogWarning(message);
                else _logger?.LogDebug(message);
            }

            try
            {
                resultAmp = await PopulateAmplitudeCorrectionComponentAsync(
                    correction, srcAmp, cancellationToken);

                if (!resultAmp)
                {
                    var message =
                        $"{srcAmp} Amplitude Correction curvature for Compact Spectrometer is not defined";
                    if (srcAmp == ParamSpace.Factory)
                        _logger?.LogWarning(message);
                    else _logger?.LogDebug(message);
                }
            }
            catch (Exception)
            {
                var message =
                    $"Cannot fetch {srcAmp} Amplitude Correction curvature for Compact Spectrometer";
                if (srcAmp == ParamSpace.Factory)
                    _logger?.LogWarning(message);
                else _logger?.LogDebug(message);
            }


            // One successful part is enough to return the object, with the other part left unset.
            if (!resultDisp 
                && !resultAmp)
                return null;

            return correction;
        }

        /// <summary>
        /// Trace into Spectrometer Firmware File Memory the Coefficients for Dispersion Correction from Local Settings
        /// </summary>
        /// <returns>True on success</returns>
        public async Task<bool> WriteLocalDispersionCorrectionAsync(ParamSpace destination, CancellationToken cancellationToken)
        {
            // Writes both the coefficient file and the peak file even if the first write fails,
            // then re-reads corrections for the destination so the stored copies follow what the
            // device holds; the re-read's result does not affect the return value.
            var result = true;
            result &= await WriteMemoryDispersionCorrectionCoefAsync(destination, cancellationToken);

            result &= await WriteMemoryDispersionCorrectionPeaksAsync(destination, cancellationToken);

            //It is required in most cases to re-read local settings in current object
            await FetchDispersionAndAmplitudeCorrectionAsync(destination,ActiveSourceAmplitudeCorrection, CancellationToken.None);
            
            return result;
        }

        /// <summary>
        /// Trace into Spectrometer Firmware File Memory Amplitude Correction from Local Settings
        /// </summary>
        /// <returns>True on success</returns>
        public async Task<bool> WriteLocalAmplitudeCorrectionAsync(ParamSpace destination, CancellationToken cancellationToken)
        {
            // Splits the local amplitude curve into binary chunks and writes them as numbered
            // files, stopping at the first failed write; FetchAmplitudeCorrectionAsync reads back
            // the same names. Any destination other than Custom uses the factory name.
            var filenameBase = destination == ParamSpace.Custom ? "ampcorruser" : "ampcorrdata";
            var nameBase = (destination == ParamSpace.Custom ? "Custom" : "Factory") + " Amplitude Correction";

            // The Local request resolves to the flagged source when no local correction exists, so
            // that source's curve is what gets written.
            var sourceData = GetSourceAmplitudeCorrection(ParamSpace.Local);

            if (sourceData == null)
            {
                RegisterErrorWithoutThrow($"Empty local data source of {nameBase} to write into internal memory");
                return false;
            }

            var dataAll = InstrumentCorrection.ConvertArrayToBinaryFiles(sourceData, _logger);
            if (dataAll == null || dataAll.Length < 1)
            {
                RegisterErrorWithoutThrow($"Empty information on {nameBase} to write into internal memory");
                return false;
            }

            var result = true;

            for (int file = 0; file < dataAll.Length; file++)
            {
                var chunk = dataAll[file];
                // For example, chunk 3 of a custom curve goes to "ampcorruser.03".
                var filename = string.Format("{0}.{1:D2}", filenameBase, file);

                result &= await _boardHw.WriteFileMemoryAsync(filename, chunk, cancellationToken);

                if (!result)
                    return false;
            }

            //It is recommended to refetch all local dataset
            await FetchDispersionAndAmplitudeCorrectionAsync(ActiveSourceDispersionCorrection, destination, CancellationToken.None);

            return result;
        }

        /// <summary>
        /// Apply Configuration settings from internal configuration dataset by writing them into Spectrometer memory
        /// </summary>
        /// <returns></returns>
        public async Task<bool> WriteLocalConfigurationAsync(CancellationToken cancellationToken)
        {
            // Serializes the flags, writes config.double and reads it back through
            // FetchConfigurationFlagsAsync, so the driver's properties are reloaded from what the
            // device stored. The read-back runs even when serialization failed, and both steps
            // must succeed.
            string filename = "config.double";

            var byteRepresentation = _config.GetBinaryFile_ConfigurationFlags();

            try
            {
                var success = byteRepresentation != null;
                if (success)
                {
                    success = await _boardHw.WriteFileMemoryAsync(filename, byteRepresentation, cancellationToken);
                }

                success &= await FetchConfigurationFlagsAsync(cancellationToken);

                return success;

            }
            catch(Exception ex)
            {
                RegisterErrorWithoutThrow("Cannot write Configuration file in Spectrometer Memory", ex);
            }
            
            return false;
        }

        //hardware flags read
        private async Task<bool> HandshakingConfigurationFlags(CancellationToken cancellationToken)
        {
            // Reads the flag file, using CancellationToken.None. When that fails, it sets the
            // control flags (negative false, positive true) and writes a fresh file. Either way
            // the check passes only if the active configuration shows negative false and positive
            // true.
            var result = await FetchConfigurationFlagsAsync(CancellationToken.None);

            if (!result)
            {
                result = _config.SetFlag(InMemoryStorage.FlagFromInMemoryConfigFile.ControlFlagNegative, false);
                result &= _config.SetFlag(InMemoryStorage.FlagFromInMemoryConfigFile.ControlFlagPositive, true);

                result &= await WriteLocalConfigurationAsync(cancellationToken);

                var information = result
                    ? "Configuration file was fresh initialized in Spectrometer Hardware"
                    : "Cannot initialize Configuration file in Spectrometer Hardware";

                _logger?.LogDebug(information);
            }

            // These values come from the imported file or from the flags just set when the import
            // failed.
            var negativeFlag = _config.ActiveConfiguration[InMemoryStorage.FlagFromInMemoryConfigFile.ControlFlagNegative];
            var positiveFlag = _config.ActiveConfiguration[InMemoryStorage.FlagFromInMemoryConfigFile.ControlFlagPositive];

            var info = "Validation on I/O for configuration file: " +
                       $"negative flag read as - {negativeFlag}, " +
                       $"positive flag read as - {positiveFlag}";

            _logger?.LogDebug(info);

            // An earlier failure stays false through the & even when the control flags look right.
            result &= !negativeFlag && positiveFlag;

            return result;
        }

        /// <summary>
        /// Reads the factory polynomial coefficients one firmware parameter at a time and evaluates
        /// c0 + c1·x + c2·x² + … on the scale built for 0 to width − 1. Coefficients and curve are
        /// stored in the factory correction under the lock, and the Factory hot-pixel wavelengths
        /// are updated.
        /// </summary>
        private async Task<double[]> FetchDispersionCorrectionParamAsync(CancellationToken cancellationToken)
        {
            var pixelTotal = _boardHw.SensorWidth;
            // A width below 1 is only recorded; the method carries on.
            if (pixelTotal < 1)
                RegisterErrorWithoutThrow("Too short Sensor Width to run FetchDispersionCorrectionParamAsync method of Compact Spectrometer");

            var coef = new double[InMemoryStorage.MaxParamAmountDispersionCoef];
            for (int i = 0; i < coef.Length; i ++)
            {
                coef[i] = await _boardHw.GetWavelengthDispersionCoefficientAsync(cancellationToken, i);
            }

            var scale = TypeSpectralRangeScale.PopulateScale_Double(0, (int)pixelTotal - 1);
            var wavelengths =  ApplyPolynom(coef, scale).ToArray();
            
            lock (_corrAccessLock)
            {
                // Clones are stored, so the returned curve can be used without affecting the
                // factory copy.
                _factoryCorrection.DispersionCorrectionCoefficients = (coef.Clone() as double[]) ?? coef;
                _factoryCorrection.DispersionCorrection = (wavelengths.Clone() as double[]) ?? wavelengths;
            }


            PopulateHotPixelsScale(ParamSpace.Factory, wavelengths);

            return wavelengths;
        }

        /// <summary>
        /// Parses the FAULTPI string as space-separated integers. Empty pieces are skipped,
        /// unparsable ones are recorded and skipped, values below 1 are ignored, and pixels already
        /// known are not added twice. Returns only newly added pixels, so "5 12 x 5" adds 5 and 12
        /// and records an error for "x".
        /// </summary>
        private async Task<List<int>> FetchHotPixels(CancellationToken cancellationToken)
        {
            var hotPixels = new List<int>();

            var batchString = await _boardHw.GetParameterAsStringAsync(cancellationToken, ParameterCommand.FAULTPI, ParameterSubCommand.None);
            var batch = batchString.Split(new char[] { ' ' });

            if(batch != null)
            {
                foreach(var sportion in batch)
                {
                    if (string.IsNullOrEmpty(sportion))
                        continue;

                    int pixel;
                    if (!int.TryParse(sportion, out pixel))
                    {
                        RegisterErrorWithoutThrow("Cannot identify Hot Pixel from readout value: " + sportion);
                        continue;
                    }

                    if (pixel >= 1)
                    {
                        if(_hotPixels.TryAdd(pixel, new ConcurrentDictionary<ParamSpace, double>()))
                            hotPixels.Add(pixel);
                    }

                }
            }

            return hotPixels;
        }

        /// <summary>
        /// For each known hot pixel inside the array, records wavelength[pixel] under the given
        /// space, replacing any older value; pixels below 1 or at or beyond the array length are
        /// skipped.
        /// </summary>
        private void PopulateHotPixelsScale(ParamSpace space, double[] wavelength)
        {
            if (wavelength == null)
                return;

            var width = wavelength.Length;
            var hots = _hotPixels.Keys.ToList();
            if(hots.Count == 0)
                return;

            foreach(var hot in hots)
            {
                if (hot < 1)
                    continue;

                if (hot >= width)
                    continue;

                var memory = _hotPixels[hot];

                var value = wavelength[hot];
                // GetOrAdd inserts the value for a new space; when an older, different value is
                // returned, the indexer overwrites it.
                if (value != memory.GetOrAdd(space, value))
                    memory[space] = value;
            }
        }

        /// <summary>
        /// Factory curves come from firmware parameters and Custom curves from the
        /// dispersioncoef.user file; any other source gets no curve. Base peaks are fetched for
        /// every source. A missing or wrong-length curve throws for Factory and only returns false
        /// for the others.
        /// </summary>
        private async Task<bool> PopulateDispersionCorrectionComponentAsync(
            InstrumentCorrection dataset, ParamSpace src, CancellationToken cancellationToken)
        {
            var result = false;

            double[] wavelengthDispersion = null;
            if (src == ParamSpace.Factory)
                wavelengthDispersion = await FetchDispersionCorrectionParamAsync(cancellationToken);

            if (src == ParamSpace.Custom)
                wavelengthDispersion = await FetchDispersionCorrectionCoefficientsMemoryAsync(src, cancellationToken);

            dataset.DispersionBasePeaks = await FetchDispersionCorrectionBasePeaksMemoryAsync(src, cancellationToken);

            if(wavelengthDispersion == null || wavelengthDispersion.Length != dataset.SensorWidth)
            {
                var information = $"Cannot upload Wavelength Dispersion from {src} Settings";
                if (src == ParamSpace.Factory)
                {
                    RegisterAndThrowException("Cannot upload Wavelength Dispersion from Factory Settings");
                }
            }
            else
            {
                dataset.DispersionCorrection = wavelengthDispersion;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Loads the amplitude curve for the source and attaches it when its length equals the
        /// sensor width; a mismatch throws for Factory and returns false otherwise.
        /// </summary>
        private async Task<bool> PopulateAmplitudeCorrectionComponentAsync(
            InstrumentCorrection dataset, ParamSpace src, CancellationToken cancellationToken)
        {
            var result = false;

            var amplitudeCorrection = await FetchAmplitudeCorrectionAsync(src, cancellationToken);

            if (amplitudeCorrection == null || amplitudeCorrection.Length != dataset.SensorWidth)
            {
                if (src == ParamSpace.Factory)
                {
                    RegisterAndThrowException("Amplitude Correction does not match Sensor width");
                }
            }
            else
            {
                dataset.AmplitudeCorrection = amplitudeCorrection;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Reads numbered chunk files in order and appends each to an array of sensor width,
        /// stopping when the array is full, a read fails, or 100 files have been read. A failed
        /// read throws for Factory and makes any other source return null. On success a copy goes
        /// into the custom or factory correction; for example, a 2048-pixel sensor stored in
        /// 512-value chunks needs files .00 to .03.
        /// </summary>
        private async Task<double[]> FetchAmplitudeCorrectionAsync(ParamSpace src, CancellationToken cancellationToken)
        {
            var filenameBase = src == ParamSpace.Custom ? "ampcorruser" : "ampcorrdata";

            var widthTotal = _boardHw.SensorWidth;
            var intensity = new double[widthTotal];

            //Plan up to 100 memory reads to take an amplitude correction curvature
            var position = 0;

            var iteration = 0;
            var noInterruption = true;
            
            do
            {
                var response = await _boardHw.ReadFileMemoryAsync(
                    true, string.Format("{0}.{1:D2}", filenameBase, iteration),
                                cancellationToken);

                // A null response throws for every source before ExtractResponse_FilePortion could
                // classify it.
                if(response == null)
                {
                    RegisterAndThrowException(
                        $"Null response to reading command of file {filenameBase}, index {iteration}");
                }

                //add a range of doubles from response into concrete place of array
                _logger?.LogTrace(
                    "In Compact Spectrometer driver received Chunk of Amplitude Correction Curvature at index: " +
                    $"{response.ChunkFileAmp} - of length {response.BinaryFileAmp?.Length.ToString() ?? "null"}, " +
                    (response.Error != null ? "with Error " + response.Error.ToString() : "without errors"));

                // Extraction fails on device errors, empty or overflowing chunks, or a wrong
                // response type; position is unchanged in every such case.
                if (!ExtractResponse_FilePortion(intensity, response, ref position))
                {
                    if (src == ParamSpace.Factory)
                    {
                        RegisterAndThrowException("Cannot read Amplitude Correction data from Spectrometer internal memory at position " +
                                                  position + " from file number " + iteration);
                    }
                    else
                    {
                        noInterruption = false;
                    }
                }
                else
                {
                    // The file index advances only after a successful chunk, so it always names
                    // the next unread file.
                    iteration++;
                    _logger?.LogTrace($"Position after iteration of binary chunks parsing {position}");
                }
            
            } 
            while (noInterruption && position < widthTotal && iteration < 100);

            // Only non-Factory reads reach this point after a failure, because Factory failures
            // have already thrown.
            if (!noInterruption)
            {
                return null;
            }

            lock (_corrAccessLock)
            {
                if (src == ParamSpace.Custom)
                    _customCorrection.AmplitudeCorrection = (intensity.Clone() as double[]) ?? intensity;
                else _factoryCorrection.AmplitudeCorrection = (intensity.Clone() as double[]) ?? intensity;
            }

            return intensity;
        }

        /// <summary>
        /// Reads the Factory or Custom coefficient file, evaluates the polynomial over the pixel
        /// scale, stores coefficients and curve in the matching correction, and updates the
        /// hot-pixel wavelengths. Other sources throw InvalidOperationException. Read errors throw
        /// for Factory and return null for Custom, and an empty file throws for both.
        /// </summary>
        private async Task<double[]> FetchDispersionCorrectionCoefficientsMemoryAsync(
            ParamSpace src, CancellationToken cancellationToken)
        {
            if(src != ParamSpace.Factory && src != ParamSpace.Custom)
            {
                throw new InvalidOperationException($"Invalid source file selection for fetching Dispersion Correction coefficients: {src}");
            }

            var filenameCoef = src == ParamSpace.Custom ? "dispersioncoef.user" : "dispersioncoef.prod";

            var pixelsTotal = _boardHw.SensorWidth;

            var hardwareParamsCoef = await _boardHw.ReadFileMemoryAsync(false, filenameCoef, cancellationToken);
            if (hardwareParamsCoef == null)
            {
                RegisterAndThrowException($"Null response from reading of file {filenameCoef}");
                return null;
            }

            // An unconfirmed read or a device error counts as missing data: it throws for Factory
            // and is only logged at debug level for Custom.
            if(!hardwareParamsCoef.Confirmation || hardwareParamsCoef.Error != null)
            {
                var message = $"Error occurred while reading file with {src} Dispersion Correction Settings";
                if (src == ParamSpace.Factory)
                    RegisterAndThrowException(message, hardwareParamsCoef.Error);
                else _logger?.LogDebug(message);

                return null;
            }

            var lengthCoef = hardwareParamsCoef.BinaryFileAmp.Length;

            if (lengthCoef > 0)
            {
                var last = 0;
                var dataCoef = new double[lengthCoef];
                if (!ExtractResponse_FilePortion(dataCoef, hardwareParamsCoef, ref last))
                {
                    RegisterAndThrowException("Cannot read Dispersion Correction Coefficients from Spectrometer internal memory");
                }


                // The curve has one value per scale point, which SingleSpectrumAsync later
                // requires to match the sensor width.
                var scale = TypeSpectralRangeScale.PopulateScale_Double(0, (int)pixelsTotal - 1);
                var corrected = ApplyPolynom(dataCoef, scale)?.ToArray();

                lock (_corrAccessLock)
                {
                    if (src == ParamSpace.Custom)
                    {
                        // The stored coefficient and curve arrays are copies, independent of the
                        // returned curve.
                        _customCorrection.DispersionCorrectionCoefficients = (dataCoef.ToArray().Clone() as double[]) ?? dataCoef.ToArray();
                        _customCorrection.DispersionCorrection = (corrected?.Clone() as double[]) ?? corrected;
                    }
                    else
                    {
                        _factoryCorrection.DispersionCorrectionCoefficients = (dataCoef.ToArray().Clone() as double[]) ?? dataCoef.ToArray();
                        _factoryCorrection.DispersionCorrection = (corrected?.Clone() as double[]) ?? corrected;
                    }
                }

                PopulateHotPixelsScale(src, corrected);

                return corrected;
            }

            RegisterAndThrowException("Empty response to reading command of file " + filenameCoef);

            return null;
        }
        
        /// <summary>
        /// Reads the peak file as a flat array taken two values at a time as key and value; an odd
        /// trailing value is dropped, so [a, b, c, d, e] yields (a, b) and (c, d). A null response
        /// throws, and an empty file returns an empty list without touching the stored peaks.
        /// </summary>
        private async Task<List<KeyValuePair<double, double>>> FetchDispersionCorrectionBasePeaksMemoryAsync(
            ParamSpace src, CancellationToken cancellationToken)
        {
            var filenameBase = src == ParamSpace.Custom ? "dispersionbasepeak.user" : "dispersionbasepeak.prod";

            var pixelsTotal = _boardHw.SensorWidth;

            var peaks = new List<KeyValuePair<double, double>>();

            var hardwarePeaks = await _boardHw.ReadFileMemoryAsync(false, filenameBase, cancellationToken);
            if (hardwarePeaks != null)
            {
                var last = 0;
                var lengthPeaks = hardwarePeaks.BinaryFileAmp.Length;
                if (lengthPeaks > 0)
                {
                    var dataPeaks = new double[lengthPeaks];
                    if (!ExtractResponse_FilePortion(dataPeaks, hardwarePeaks, ref last))
                    {
                        RegisterAndThrowException("Cannot read Dispersion Correction Coefficients from Spectrometer internal memory");
                    }

                    if (dataPeaks.Length > 1)
                    {
                        for (int pair = 0; pair < lengthPeaks / 2; pair++)
                        {
                            peaks.Add(new KeyValuePair<double, double>(dataPeaks[2 * pair], dataPeaks[2 * pair + 1]));
                        }
                    }

                    // The stored peaks change only when the file contained data; each correction
                    // receives its own list.
                    lock (_corrAccessLock)
                    {
                        if (src == ParamSpace.Custom)
                            _customCorrection.DispersionBasePeaks = (peaks.ToArray()?.Clone() as KeyValuePair<double, double>[])?.ToList() ?? peaks;
                        else _factoryCorrection.DispersionBasePeaks = (peaks.ToArray()?.Clone() as KeyValuePair<double, double>[])?.ToList() ?? peaks;
                    }
                }
            }
            else
            {
                RegisterAndThrowException("Null response to reading command of file " + filenameBase);
            }

            return peaks;
        }


        /// <summary>
        /// Reads config.double and imports it. On success it reloads amplitude-correction use,
        /// Ethernet priority, the active correction sources and trigger no-wait mode, writing
        /// backing fields so the property setters do not write flags back. Every failure ends in
        /// false because the catch swallows exceptions, while the error stays recorded in _errors.
        /// </summary>
        private async Task<bool> FetchConfigurationFlagsAsync(CancellationToken cancellationToken)
        {
            var filename = "config.double";

            try
            {
                var hardware = await _boardHw.ReadFileMemoryAsync(false, filename, cancellationToken);

                if (hardware == null)
                {
                    RegisterAndThrowException("Null response from reading of file " + filename);
                    return false;
                }

                if (!hardware.Confirmation || hardware.Error != null)
                {
                    RegisterAndThrowException("Error occurred while reading of file " + filename, hardware.Error);
                    return false;
                }

                var result = _config.ImportFromSource(hardware.Timestamp, hardware.BinaryFileAmp);

                if(result)
                {
                    //It is critical to initialize appropriate object options
                    _useAmplitudeCorrection = _config.ActiveConfiguration[
                        InMemoryStorage.FlagFromInMemoryConfigFile.UseAmplitudeCorrection];
                    _ethernet.PreferEthernetOverUsb = _config.ActiveConfiguration[
                        InMemoryStorage.FlagFromInMemoryConfigFile.PreferEthernetOverUsb];

                    _activeSourceDispersionCorrection = _config.ExtractTypeFromFlags(
                        InMemoryStorage.FlagFromInMemoryConfigFile.DispersionCustomOrFactory);
                    _activeSourceAmplitudeCorrection = _config.ExtractTypeFromFlags(
                        InMemoryStorage.FlagFromInMemoryConfigFile.AmplitudeCustomOrFactory);

                    // HwTriggerInAveNoWait goes through its setter, so a change reprograms the
                    // measurement command.
                    HwTriggerInAveNoWait = _config.ActiveConfiguration[
                        InMemoryStorage.FlagFromInMemoryConfigFile.HwTriggerInAveNoWait];
                }

                return result;
            }
            catch
            {
             //do nothing (suppress triggered exception)
            }

            return false;
        }

        /// <summary>
        /// Serializes the coefficients of the local correction, or of the flagged source when no
        /// local one exists, and writes them to the destination's coefficient file; a null
        /// serialization returns false without writing.
        /// </summary>
        private async Task<bool> WriteMemoryDispersionCorrectionCoefAsync(ParamSpace destination, CancellationToken cancellationToken)
        {
            var filename = destination == ParamSpace.Custom ? "dispersioncoef.user" : "dispersioncoef.prod";
            var name = (destination == ParamSpace.Custom? "Custom" : "Factory") + " Dispersion Correction Coefficients";

            var config = GetSourceDispersionCorrection(ParamSpace.Local);

            if (config == null)
            {
                RegisterErrorWithoutThrow($"Empty local data source of {name} to write into internal memory");
                return false;
            }

            var data = config.GetBinaryFile_DispersionCoefficients(_logger);
            var success = data != null;

            if (success)
            {
                success = await _boardHw.WriteFileMemoryAsync(filename, data, cancellationToken);
            }

            return success;
        }

        /// <summary>
        /// Same as the coefficient writer, but for the base peaks and the destination's peak file.
        /// </summary>
        private async Task<bool> WriteMemoryDispersionCorrectionPeaksAsync(ParamSpace destination, CancellationToken cancellationToken)
        {
            var filename = destination == ParamSpace.Custom ? "dispersionbasepeak.user" : "dispersionbasepeak.prod";
            var name = (destination == ParamSpace.Custom ? "Custom" : "Factory") + " Peaks used to define Dispersion Correction";

            var config = GetSourceDispersionCorrection(ParamSpace.Local);

            if (config == null)
            {
                RegisterErrorWithoutThrow($"Empty local data source of {name} to write into internal memory");
                return false;
            }

            var data = config.GetBinaryFile_DispersionPeaks(_logger);
            var success = data != null;

            if (success)
            {
                success = await _boardHw.WriteFileMemoryAsync(filename, data, cancellationToken);
            }
            
            return success;
        }

        /// <summary>
        /// Writes the local coefficients into firmware parameters one by one as floats, then
        /// zero-fills the remaining slots up to MaxParamAmountDispersionCoef, so a shorter
        /// polynomial leaves no higher-order terms from earlier values. Coefficients beyond that
        /// count are not written, and a failed write throws.
        /// </summary>
        private async Task<bool> WriteParamDispersionCorrectionCoefAsync(bool customDispersion, string name, CancellationToken cancellationToken)
        {
            var config = GetSourceDispersionCorrection(ParamSpace.Local);

            if (config == null)
            {
                RegisterErrorWithoutThrow($"Empty local data source of {name} to write into internal memory");
                return false;
            }

            var coef = config.DispersionCorrectionCoefficients;

            if (coef == null || coef.Length < 1)
            {
                RegisterErrorWithoutThrow($"Empty information on {name} to write into firmware parameters");
                return false;
            }

            var amount = Math.Min(coef.Length, InMemoryStorage.MaxParamAmountDispersionCoef);
            var less = coef.Length < InMemoryStorage.MaxParamAmountDispersionCoef;
            var success = true;

            for (int i = 0; i < amount; i++)
            {
                success &= await _boardHw.SetWavelengthDispersionCoefficientAsync(cancellationToken, i, (float)coef[i]);

                if (!success)
                {
                    RegisterAndThrowException(
                        $"Cannot write into Spectrometer parameters Wavelength Dispersion coefficient number {i}");
                    return false;
                }
            }

            if (less)
            {
                for (int i = amount; i < InMemoryStorage.MaxParamAmountDispersionCoef; i++)
                {
                    success &= await _boardHw.SetWavelengthDispersionCoefficientAsync(cancellationToken, i, 0f);

                    if (!success)
                    {
                        RegisterAndThrowException(
                            $"Cannot write into Spectrometer parameters Wavelength Dispersion coefficient number {i}");
                        return false;
                    }
                }
            }
            
            return success;
        }

        /// <summary>
        /// Records each validation message, or desc when a message is null, and returns false; if
        /// validation itself throws, the dataset is treated as valid.
        /// </summary>
        private bool CheckValidation_InstrumentCorrection(IInstrumentCorrection dataset, string desc)
        {
            try
            {
                if (!ToolValidation.ValidateObjectDetails(dataset, out var results))
                {
                    foreach (var result in results)
                        RegisterErrorWithoutThrow(result.ErrorMessage ?? desc);

                    return false;
                }
            }
            catch 
            {
                //skip execution in odd cases
            }

            return true;
        }

        /// <summary>
        /// Returns a clone of the local correction when one exists, otherwise one assembled from
        /// the active sources; either is validated and null is returned on failure. Callers edit
        /// this copy and install it only after their own checks.
        /// </summary>
        private InstrumentCorrection InitializeLocal_InstrumentCorrection()
        {
            InstrumentCorrection local = null;
            var isLocalDetermined = false;
            lock (_corrAccessLock)
            {
                if (_localCorrection != null)
                {
                    local = _localCorrection.Clone() as InstrumentCorrection;
                    isLocalDetermined = true;
                }
            }

            if (!isLocalDetermined)
            {
                local = GetConcreteDispersionAndAmplitudeCorrection(ActiveSourceDispersionCorrection, ActiveSourceAmplitudeCorrection);
            }

            if(local == null  || !CheckValidation_InstrumentCorrection(local, "Cannot initialize Local Configuration dataset"))
            {
                return null;
            }
            
            return local;
        }
        
        /// <summary>
        /// Evaluates c0 + c1·x + c2·x² + … at every coordinate, using the powers from Vandermonde;
        /// for example, [1, 2, 3] at x = 2 gives 1 + 4 + 12 = 17. Null input returns null, and an
        /// empty polynomial or empty coordinates return the coordinates unchanged. The result is
        /// evaluated lazily when enumerated.
        /// </summary>
        internal static IEnumerable<double> ApplyPolynom(IEnumerable<double> polynom, IEnumerable<double> coordinates)
        {
            if (polynom == null || coordinates == null)
                return null;

            if (!polynom.Any() || !coordinates.Any())
                return coordinates;

            var transform = polynom.ToArray();

            var vandermondeMatrix = Vandermonde(coordinates, (uint)(transform.Length - 1));

            // Each coordinate starts from the constant term.
            var result = coordinates.Select(x => transform[0]);

            //1st order is common item

            if (transform.Length > 1)
            {
                for (uint i = 1; i < transform.Length; i++)
                {
                    // ToArray evaluates the terms now, while i still holds this pass's value; a
                    // deferred lambda would read the loop variable after the loop, when it equals
                    // the coefficient count.
                    var byCoef = vandermondeMatrix[i].Select(z => transform[i] * z).ToArray();

                    // Zip is lazy, so each pass wraps the running sum and the final enumeration
                    // adds all terms.
                    result = result.Zip(byCoef, (x, y) => x + y);
                }
            }

            return result;
        }


        /// <summary>
        /// Maps each power from 0 to order to the points raised to that power, built by multiplying
        /// the previous power by the points; for example, [2, 3] with order 2 gives {0: [1, 1], 1:
        /// [2, 3], 2: [4, 9]}. Null or empty points give an empty dictionary. Entries are lazy LINQ
        /// sequences, so enumerating a high power also re-evaluates the lower ones.
        /// </summary>
        internal static Dictionary<uint, IEnumerable<double>> Vandermonde(IEnumerable<double> points, UInt32 order)
        {
            var matrix = new Dictionary<uint, IEnumerable<double>>();

            if (points != null && points.Any())
            {
                matrix.Add(0, points.Select(x => 1.0));

                if (order > 0)
                {
                    matrix.Add(1, points);
                }

                if (order > 1)
                {
                    for (uint col = 2; col <= order; col++)
                    {
                        var previous = matrix[col - 1];

                        matrix.Add(col, previous.Zip(points, (x, y) => x * y));
                    }
                }
            }

            return matrix;
        }

        /// <summary>
        /// Initializing marks an OpenAsync in progress and makes concurrent opens fail as busy.
        /// </summary>
        private enum States
        {
            Created = 0,
            Open = 1,
            Initializing = 2,
        }
    }
}
