/*
 * Stands in for a compact spectrograph driver without hardware. Queries return fixed values, null
 * or new empty objects. Each method named Set, Write, Update, Restore or Reset returns true and
 * keeps nothing of its arguments. The state it keeps is the device ID, the open flag, the time of
 * the last Open and a few plain auto-properties. Open and Close flip the flag and raise the
 * internal Opened and Closed events, which OpenAsync and CloseAsync turn into tasks; Dispose
 * closes the device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Sweep;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Ethernet;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver
{
    public class CompactSpectrographDriverMock : ICompactSpectrographDriver
    {
        /// <summary>
        /// Set once by the constructor, which rejects null or empty IDs, and returned unchanged by
        /// DeviceId.
        /// </summary>
        readonly string _deviceId;
        /// <summary>
        /// Only Open sets this to true and only Close sets it back to false; IsOpen reads it.
        /// </summary>
        bool _isOpen;

        public string DeviceId
        {
            get { return _deviceId; }
        }
        public string ElectronicsId
        {
            get { return "electronicsId"; }
        }
        public string FirmwareVersion
        {
            get { return "firmwareVersion"; }
        }
        /// <summary>
        /// Local time of the latest Open call. It stays at default DateTime until the first Open
        /// and also stamps the spectrum from GetActiveDispersionAndAmplitudeCorrection.
        /// </summary>
        public DateTime HardwareStarted { get; private set; }
        public bool IsOffline
        {
            get { return true; }
        }
        public bool IsOpen
        {
            get { return _isOpen; }
        }
        public float ManualExposure
        {
            get { return 1; }
        }
        public float ManualGain
        {
            get { return 3; }
        }
        public float ManualOffset
        {
            get { return 100; }
        }
        public bool ShutterOpen
        {
            get { return true; }
        }
        public bool LedIndicatorOn
        {
            get { return true; }
        }
        public bool IsSaturated
        {
            get { return false; }
        }
        public int HwAverage
        {
            get { return 1; }
        }
        /// <summary>
        /// Captured in UTC when the instance is built and not changed afterwards by this class;
        /// HandshakingTimestamp likewise stays at DateTime.MinValue.
        /// </summary>
        public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;
        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;
        public bool HwTriggerIn
        {
            get { return false; }
        }
        public bool HwTriggerInAveNoWait
        {
            get { return false; }
        }
        public bool HwTriggerInSlope
        {
            get { return false; }
        }
        public float HwTriggerOutDelayMs
        {
            get { return 0.0f; }
        }
        public int ResolutionAdc
        {
            get { return 16; }
        }
        /// <summary>
        /// Reports the storage default of 65000 ms whatever the device ID, whereas
        /// InMemoryStorage.GetDefaultRecommendedLimitExposure gives smaller limits for series 10 to
        /// 14.
        /// </summary>
        public float ClientLimitExposure
        {
            get { return InMemoryStorage.DefaultClientLimitExposure_ms; }
        }
        public bool AutoSaveMode { get; set; }
        
        /// <summary>
        /// Nothing in this class adds to the list, so LatestError yields an empty sequence; the
        /// property hands out the list itself rather than a copy.
        /// </summary>
        readonly List<string> _errors = new List<string>();

        CommandFactory _api;

        public IEnumerable<string> LatestError
        {
            get { return _errors; }
        }

        /// <summary>
        /// Initializes the object, but does not open the device
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        public CompactSpectrographDriverMock(string deviceId)
        {
            // Null and empty IDs are both refused, and the exception is built with a null logger.
            if (String.IsNullOrEmpty(deviceId))
            {
                const string detail = "Cannot create device with empty Device ID";
                throw new CompactSpectrographDriverException(null, detail);
            }
            _deviceId = deviceId;
        }

        /// <summary>
        /// Raised synchronously inside Open; OpenAsync subscribes to it to complete its task.
        /// </summary>
        internal event EventHandler<OpenCloseEventArgs> Opened;

        public bool Open(string[] args)
        {
            // Opening always succeeds, so the event and the return value both carry true.
            _isOpen = true;
            HardwareStarted = DateTime.Now;
            Opened?.Invoke(this, new OpenCloseEventArgs
            {
                Result = _isOpen
            });
            return _isOpen;
        }
        public async Task<bool> OpenAsync(string[] args)
        {
            // Completed by the handler below: an Error in the event args faults the task,
            // Cancelled cancels it, and otherwise the task takes Result.
            var tcs = new TaskCompletionSource<bool>();
            EventHandler<OpenCloseEventArgs> handler = (object o, OpenCloseEventArgs e) =>
            {
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                    return;
                }
                if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                    return;
                }
                tcs.TrySetResult(e.Result);
            };
            // The handler must be attached before Open runs, because Open raises the event before
            // returning; attached later, the event would be missed and the await would never
            // finish.
            Opened += handler;
            Open(args);
            // Open has already completed the source by this point, so the await finishes at once
            // with true.
            var result = await tcs.Task;
            // Detached after use so repeated calls do not accumulate handlers that point at
            // already-completed sources.
            Opened -= handler;
            return result;
        }
        /// <summary>
        /// Echoes the requested mode back as the result; IsOffline is not affected and stays true.
        /// </summary>
        public Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            return Task.FromResult(offlineMode);
        }

        internal event EventHandler<OpenCloseEventArgs> Closed;
        /// <summary>
        /// Closing reports false, the new value of the open flag, both in the Closed event and as
        /// the return value.
        /// </summary>
        public bool Close()
        {
            _isOpen = false;
            Closed?.Invoke(this, new OpenCloseEventArgs
            {
                Result = _isOpen
            });
            return _isOpen;
        }
        public async Task<bool> CloseAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            EventHandler<OpenCloseEventArgs> handler = (object o, OpenCloseEventArgs e) =>
            {
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                    return;
                }
                if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                    return;
                }
                tcs.TrySetResult(e.Result);
            };
            // Same ordering as OpenAsync: subscribe first, since Close raises Closed before it
            // returns.
            Closed += handler;
            Close();
            // Already completed by Close, so this yields false immediately.
            var result = await tcs.Task;
            Closed -= handler;
            return result;
        }

        public Task<ISpectrumXY> AcquireSingleSpectrumAsync(CancellationToken cancellationToken)
        {
            // No acquisition is simulated; callers receive a completed task holding null.
            return Task.FromResult<ISpectrumXY>(null);
        }

        public Task<string> FetchParameter(ParameterCommand param, CancellationToken cancellationToken)
        {
            return Task.FromResult("param");
        }

        public Task<bool> SetShutterAsync(bool open, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetLedIndicatorAsync(bool on, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetManualExposureAsync(float exposure, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetClientLimitExposureAsync(float exposure, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetManualGainAsync(float gain, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetManualOffsetAsync(float offset, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> SetHwAverageAsync(int ave, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<float> FetchTemperatureElectronicsAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0.0f);
        }

        /// <summary>
        /// Like the dark and background getters below, this returns null, so callers must cope with
        /// a missing spectrum.
        /// </summary>
        public ISpectrumXY GetLatestSpectrum()
        {
            return null;
        }

        public Task<bool> SetInputHwTriggerAsync(bool enabled, bool aveNoWait, bool slopeFallingEdge, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<bool> SetOutputHwTriggerDelayAsync(float delay, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<bool> UpdateDarkSpectrumAsync(bool drop, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> UpdateBackgroundSpectrumAsync(bool drop, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public ISpectrumXY GetDarkSpectrum()
        {
            return null;
        }
        public ISpectrumXY GetBackgroundSpectrum()
        {
            return null;
        }

        public ParamSpace ActiveSourceDispersionCorrection { get; set; }
        public ParamSpace ActiveSourceAmplitudeCorrection { get; set; }
        public bool UseAmplitudeCorrection { get; set; }

        public float TemperatureElectronics
        {
            get
            {
                return 100.0f;
            }
        }
        /// <summary>
        /// Builds a new spectrum on every call, stamped with HardwareStarted.
        /// </summary>
        public ISpectrumXY GetActiveDispersionAndAmplitudeCorrection()
        {
            return new SpectrumXY(HardwareStarted, 0);
        }
        /// <summary>
        /// Returns a new empty dictionary, so no hot pixels are ever reported.
        /// </summary>
        public IReadOnlyDictionary<int, double> GetHotPixelsWavelengths()
        {
            return new Dictionary<int, double>();
        }

        public IInstrumentCorrection GetDispersionAndAmplitudeCorrection(ParamSpace srcDispersion, ParamSpace srcAmp)
        {
            return new InstrumentCorrection();
        }
        public Task<IInstrumentCorrection> FetchDispersionAndAmplitudeCorrectionAsync(ParamSpace srcDispersion, ParamSpace srcAmp, CancellationToken cancellationToken)
        {
            return Task.FromResult<IInstrumentCorrection>(new InstrumentCorrection());
        }
        public bool SetLocalDispersionCorrection(IInstrumentCorrection local)
        {
            return true;
        }
        public bool SetLocalAmplitudeCorrection(IInstrumentCorrection local)
        {
            return true;
        }
        public Task<bool> WriteLocalDispersionCorrectionAsync(ParamSpace destination, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> WriteLocalAmplitudeCorrectionAsync(ParamSpace destination, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> WriteLocalConfigurationAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> RestoreFactorySettingsAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public Task<bool> SoftResetAsync(bool onlyUsb, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public bool EthernetConnected
        {
            get
            { 
                return false;
            }
        }
        public IEthernetSettings GetEthernetSettings()
        {
            return new EthernetSettings();
        }
        public Task<bool> SetEthernetSettingsAsync(IEthernetSettings ethernetConnection, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
        public bool UseSampling
        {
            get
            { 
                return false;
            }
        }
        public Sampling GetSweepSettings()
        {
            return new Sampling();
        }
        public Task<bool> SetSweepSettings(Sampling sweep, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Runs the managed cleanup, then tells the garbage collector not to finalize this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool bDisposing)
        {
            // A false argument means no managed cleanup, so nothing is done.
            if (!bDisposing)
            {
                return;
            }
            // Disposal closes the device and discards any exception from Close, so Dispose itself
            // does not throw.
            try
            {
                using (var closedevent = new ManualResetEvent(false))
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
    /// Carries the outcome of Open or Close to the Opened and Closed handlers. Open and Close set
    /// only Result, so the async wrappers complete through the Result path.
    /// </summary>
    internal class OpenCloseEventArgs : EventArgs
    {
        public bool Result;
        public CompactSpectrographDriverException Error;
        public bool Cancelled;
    }
}
