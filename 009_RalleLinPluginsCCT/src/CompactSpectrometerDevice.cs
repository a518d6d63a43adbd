/*
 * Wraps a compact spectrometer core as a host-application plugin. Settings, identity and
 * acquisition calls are forwarded to the core, and the core's events are turned into the plugin's
 * acquisition events. When the core delivers a spectrum, a CompactSpectrum is built and cached,
 * and GetSpectrum later copies it into the caller's trace. The core's run start/stop notification
 * becomes the started and stopped events, and ErrorAdapter turns the core's error records into the
 * host's ErrorMessage list. A second plugin wraps an Ethernet connectivity core as a helper that
 * does not acquire, and PluginInfo reports plugin metadata from resource settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls;
using SelteTia;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Plugins.CCT.Properties;
using RalleLin.Plugins.CCT.Spectrum;
using static RalleLin.Data.TraceData_Spectrum;

namespace RalleLin.Plugins.CCT
{
    #region Compact Spectrometer Plugin

    /// <summary>
    /// Implements the spectrum, acquisition and calibration interfaces over one SpectrometerCore.
    /// Almost every member forwards to that core, so exposure, label, correction and running state
    /// live in the core and are read live on each access.
    /// </summary>
    public class CompactSpectrometerDevice : ICompactSpectrometerPlugin, ISingleChannelSpectrumDevice, ISingleChannelSpectrumAcquiringDevice, ISpectrumAcquisitionDevice, IWavelengthCalibratedDevice
    {
        /// <summary>
        /// Assigned once in the constructor and never null afterwards; disposed together with this
        /// plugin.
        /// </summary>
        private readonly SpectrometerCore _spectrometer;
        /// <summary>
        /// Only stored and returned by ExternalEnvironmentSource; nothing in this class reads it.
        /// </summary>
        private IEnvironmentMeasuringDevice _externalEnvSensor;
        private DeviceLog _loggerThorSpectra;
        /// <summary>
        /// Most recent spectrum built in the core's acquisition handler; null until the first
        /// non-null spectrum arrives, then replaced on each new one.
        /// </summary>
        private CompactSpectrum _lastSpectrum;

        public SpectrometerCore CoreDevice
        {
            get
            {
                return _spectrometer;
            }
        }

        /// <summary>
        /// Open, offline and virtual state are not cached here; each read queries the core.
        /// </summary>
        public bool IsOpen { get { return _spectrometer.IsOpen; } }

        public bool IsOffline { get { return _spectrometer.IsOffline; } }

        public bool IsVirtual { get { return _spectrometer.IsVirtual; } }

        internal string ConnectedHardwareId { get { return _spectrometer.ConnectedHardwareId; } }

        /// <summary>
        /// The acquisition settings from here down are read-only views of the core's current
        /// values; they change through the core itself, for example through the setup panels bound
        /// to it.
        /// </summary>
        public float Exposure
        {
            get { return _spectrometer.Exposure; }
        }

        public float HardwareAverage
        {
            get { return _spectrometer.HardwareAverage; }
        }

        public float Gain
        {
            get { return _spectrometer.Gain;  }
        }

        public float BlackLevel
        {
            get { return _spectrometer.BlackLevel; }
        }

        public bool InputTrigger
        {
            get { return _spectrometer.InputTrigger; }
        }

        public bool InputTriggerAveNoWait
        {
            get { return _spectrometer.InputTriggerAveNoWait; }
        }

        public bool InputTriggerSlope
        {
            get { return _spectrometer.InputTriggerSlope; }
        }

        public float OutputTrigger
        {
            get { return _spectrometer.OutputTrigger; }
        }

        public bool Shutter
        {
            get { return _spectrometer.Shutter; }
        }

        public float TemperatureElectronics
        {
            get { return _spectrometer.TemperatureElectronics; }
        }

        public float TemperatureDarkSpectrum
        {
            get { return _spectrometer.TemperatureDarkSpectrum; }
        }

        /// <summary>
        /// Apart from DeviceLabel, this is the only forwarded property with a setter, and it writes
        /// straight into the core.
        /// </summary>
        public bool ApplyAmplitudeCorrection 
        { 
            get { return _spectrometer.ApplyAmplitudeCorrection; }
            set { _spectrometer.ApplyAmplitudeCorrection = value; } 
        }

        /// <summary>
        /// Returns the core's active dispersion correction as is; the amplitude variant below works
        /// the same way.
        /// </summary>
        public Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.ParamSpace GetActiveSourceDispersionCorrection()
        {
            return _spectrometer.GetActiveSourceDispersionCorrection();
        }

        public Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.ParamSpace GetActiveSourceAmplitudeCorrection()
        {
            return _spectrometer.GetActiveSourceAmplitudeCorrection();
        }

        public Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.ISpectrumXY SpectrometerCorrection
        {
            get
            { 
                return _spectrometer.SpectrometerCorrection;
            }
        }

        public Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.IInstrumentCorrection DispersionAmplitude
        {
            get
            {
                return _spectrometer.DispersionAmplitude;
            }
        }

        /// <summary>
        /// Binds the plugin to a core and hooks into the core's events, which drive every started,
        /// stopped and retrieved-spectrum notification.
        /// </summary>
        public CompactSpectrometerDevice(SpectrometerCore spectrometer)
        {
            // A null core is reported as a spectrometer exception with a no-communication code,
            // and the ArgumentNullException is kept as the inner exception.
            if (spectrometer == null)
                throw new Thorlabs.SpectraData.Exchange.SpectrometerException(code: Thorlabs.SpectraData.Exchange.CodeSpectrometerException.NoCommunicationWithMasterUSBInterface, message: "Cannot initialize plugin for empty device", inner: new ArgumentNullException(nameof(spectrometer)));

            _spectrometer = spectrometer;

            OnSingleAcquisitionStarted += new EventHandler(MeasurementTask_OnStart_Single);
            OnContinuousAcquisitionStarted += new EventHandler(MeasurementTask_OnStart_Continuous);

            // Without these two subscriptions OnRetrievedSpectrum would never fire and the core's
            // run changes would not reach listeners.
            _spectrometer.OnSpectrumAcquired += _spectrometer_OnSpectrumAcquired;
            _spectrometer.OnAcquisitionRunStartStop += _spectrometer_OnAcquisitionRunStartStop;
        }

        /// <summary>
        /// Any run start from the core, single or continuous, is reported as
        /// OnSingleAcquisitionStarted; a stop is reported as OnAcquisitionStopped with empty
        /// arguments.
        /// </summary>
        private void _spectrometer_OnAcquisitionRunStartStop(object sender, bool isRunning)
        {
            if (isRunning)
                RaiseOnSingleAcquisitionStarted(EventArgs.Empty);
            else
                RaiseOnAcquisitionStopped(EventArgs.Empty);
        }

        /// <summary>
        /// A null measurement is ignored entirely, so no spectrum is cached and no stopped event is
        /// raised for it.
        /// </summary>
        private void _spectrometer_OnSpectrumAcquired(object sender, Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.ISpectrumXY measured)
        {
            if(measured == null)
                return;

            try
            {
                // The spectrum is cached before the event is raised so that handlers calling
                // GetSpectrum or LastSpectrum already see it; the event arguments carry this
                // plugin and channel 0.
                _lastSpectrum = new CompactSpectrum(measured, _spectrometer.DeviceId);
                RaiseOnRetrievedSpectrum(new NewMeasurementEventArgs(this, 0));
            }
            catch (Exception err)
            {
                // A failure while building the spectrum or inside any subscriber is stored in the
                // core's error buffer instead of propagating back into the core's event raising;
                // it surfaces later through GetErrorMessage.
                _spectrometer.RegisterErrorMessage("Cannot display spectrum: " + err.Message);
            }
            finally
            {
                // Runs even after a failure. Outside continuous mode each delivered spectrum ends
                // the acquisition, so a stopped event with result code 0 is raised; in continuous
                // mode no stop is raised here.
                if (!_spectrometer.IsRunningContinuousAcquisition())
                    RaiseOnAcquisitionStopped(new OperationResultNotify(0, "Acquisition finished"));
            }
        }

        public override String ToString()
        {
            return "Plugin: " + _spectrometer.DeviceId;
        }

        public void Activate()
        {
            _spectrometer.Activate();
        }

        /// <summary>
        /// Converts the core's error records into host messages through ErrorAdapter; if the
        /// conversion throws, the result is an empty list.
        /// </summary>
        public List<ErrorMessage> GetErrorMessage()
        {
            return ErrorAdapter.FromErrorMessagesToDisplay(_spectrometer.ExtractErrorMessagesToDisplay());
        }

        private void MeasurementTask_OnStart_Single(object sender, EventArgs e)
        {

        }

        private void MeasurementTask_OnStart_Continuous(object sender, EventArgs e)
        {

        }

        public double MinimumWavelength()
        {
            return _spectrometer.WavelengthMin_nm;
        }

        public double MaximumWavelength()
        {
            return _spectrometer.WavelengthMax_nm;
        }

        /// <summary>
        /// Same series identifier as EthernetDiscovery, so the host groups both plugins in one
        /// series.
        /// </summary>
        public string GetSeriesIdentifier()
        {
            return "MUN_COMPACT_SPECTROMETERS";
        }

        /// <summary>
        /// Single channel: every index, valid or not, maps to "Master".
        /// </summary>
        public string GetChannelIdentifier(ushort channelIndex)
        {
            return "Master";
        }

        /// <summary>
        /// Each call creates a new settings control, wraps it in a host panel and then binds the
        /// control to the core, so every call returns a separate panel instance.
        /// </summary>
        public IDeviceSetupPanel GetDeviceSetupPanel()
        {
            CctSettingsControl control = new CctSettingsControl();
            SpectrometerControlHost host = new SpectrometerControlHost(control);
            control.RegisterCoreDevice(_spectrometer);
            return host;
        }

        /// <summary>
        /// Same pattern as the full setup panel, using the compact bar control.
        /// </summary>
        public IDeviceSetupPanel GetSmallDeviceSetupPanel()
        {
            var control = new CompactSpectrometerBarControl();
            SpectrometerControlHost host = new SpectrometerControlHost(control);
            control.RegisterCoreDevice(_spectrometer);
            return host;
        }

        public String GetDeviceModel()
        {
            return _spectrometer.ModelName;
        }

        public String GetSerial()
        {

            return _spectrometer.DeviceId;
        }

        public DateTime GetCalibrationDate()
        {
            return System.DateTime.Now;
        }

        public event EventHandler<DeviceSetupEventArgs> OnSetupStart;

        public event EventHandler<DeviceSetupEventArgs> OnSetupProgress;

        public event EventHandler<DeviceSetupEventArgs> OnSetupDone;

        public String DeviceLabel
        {
            get { return _spectrometer.DeviceLabel; }
            set { _spectrometer.DeviceLabel = value; }
        }

        /// <summary>
        /// True only while the core holds a non-empty label, so the value follows the latest
        /// DeviceLabel assignment.
        /// </summary>
        public Boolean ImplementsDeviceLabel { get { return !string.IsNullOrEmpty(DeviceLabel); } }

        public IEnvironmentMeasuringDevice ExternalEnvironmentSource
        {
            get { return _externalEnvSensor; }
            set { _externalEnvSensor = value; }
        }

        public Boolean AcceptsExternalEnvironmentMeasuringDevice { get { return true; } }

        public ushort NumberOfChannels { get { return 1; } }

        public void CollectSpectra(Int32 number)
        {

        }

        /// <summary>
        /// Copies the cached spectrum into the caller's trace. A null trace, or no spectrum
        /// acquired yet, leaves the trace untouched, and repeated calls copy the same spectrum
        /// until the core delivers another.
        /// </summary>
        public void GetSpectrum(TraceData_Spectrum spectrum)
        {
            if (spectrum != null)
            {
                if(_lastSpectrum != null)
                    spectrum.SetData(_lastSpectrum);
            }
        }

        public DeviceStatus GetDeviceStatus()
        {
            return DeviceStatus.Offline;
        }

        public DeviceHealthLevel GetInstrumentHealth()
        {
            return DeviceHealthLevel.Good;
        }

        public Dictionary<string, string> GetDeviceInformation()
        {
            return _spectrometer.GetDeviceInformation();
        }

        public string ElectronicsId { get { return _spectrometer.ElectronicsId; } }

        public String GetFirmwareRevision()
        {
            return _spectrometer.GetFirmwareRevision();
        }

        public void ResetDevice()
        {
            _spectrometer.TriggerSoftReset();
        }

        public void ResetToDefaultSettings()
        {
            // The message returned by the factory restore is discarded, so callers get no report
            // of its outcome.
            _spectrometer.TriggerRestoreFactory(out string _);
        }

        public void SetDeviceLogger(DeviceLog log)
        {
            _loggerThorSpectra = log;
        }

        public event EventHandler OnSingleAcquisitionStarted;

        public event EventHandler OnContinuousAcquisitionStarted;

        public event EventHandler OnAcquisitionStopped;

        public event EventHandler<DeviceExceptionEventArgs> OnTemporaryAcquisitionError;

        public event EventHandler<DeviceExceptionEventArgs> OnFatalAcquisitionError;

        public event EventHandler<NewMeasurementEventArgs> OnRetrievedSpectrum;


        protected virtual void RaiseOnSingleAcquisitionStarted(EventArgs e)
        {
            OnSingleAcquisitionStarted?.Invoke(this, e);
        }

        protected virtual void RaiseOnContinuousAcquisitionStarted(EventArgs e)
        {
            OnContinuousAcquisitionStarted?.Invoke(this, e);
        }


        protected virtual void RaiseOnAcquisitionStopped(EventArgs e)
        {
            OnAcquisitionStopped?.Invoke(this, e);
        }

        protected virtual void RaiseOnTemporaryAcquisitionError(DeviceExceptionEventArgs e)
        {
            OnTemporaryAcquisitionError?.Invoke(this, e);
        }

        protected virtual void RaiseOnFatalAcquisitionError(DeviceExceptionEventArgs e)
        {
            OnFatalAcquisitionError?.Invoke(this, e);
        }

        protected virtual void RaiseOnRetrievedSpectrum(NewMeasurementEventArgs e)
        {
            OnRetrievedSpectrum?.Invoke(this, e);
        }

        /// <summary>
        /// A negative result from the core becomes -1 and raises no event; otherwise the started
        /// event is raised through the virtual raiser and 0 is returned.
        /// </summary>
        public Int32 StartSingleAcquisition()
        {
            if (_spectrometer.StartSingleAcquisition() < 0)
                return -1;

            RaiseOnSingleAcquisitionStarted(EventArgs.Empty);

            return 0;
        }

        /// <summary>
        /// A negative core result becomes -2, which tells it apart from the single-acquisition
        /// failure code. The event is invoked directly, so an override of
        /// RaiseOnContinuousAcquisitionStarted is not called here.
        /// </summary>
        public Int32 StartContinuousAcquisition()
        {
            if (_spectrometer.StartContinuousAcquisition() < 0)
                return -2;

            OnContinuousAcquisitionStarted?.Invoke(this, EventArgs.Empty);

            return 0;
        }

        /// <summary>
        /// Passes the core's result code through unchanged.
        /// </summary>
        public Int32 CancelAcquisition()
        {
            return _spectrometer.CancelAcquisition();
        }

        public Boolean IsRunningAcquisition()
        {
            return _spectrometer.IsRunningAcquisition();
        }

        public Boolean IsRunningSingleAcquisition()
        {
            return _spectrometer.IsRunningSingleAcquisition();
        }

        public Boolean IsRunningContinuousAcquisition()
        {
            return _spectrometer.IsRunningContinuousAcquisition();
        }

        public double GetAcquisitionProgress()
        {
            return 50;
        }

        public double GetExpectedAcquisitionTime()
        {
            return 1000;
        }

        /// <summary>
        /// Null until the first spectrum has arrived through the core's event.
        /// </summary>
        public ISpectrum LastSpectrum
        {
            get { return _lastSpectrum; }
        }

        /// <summary>
        /// Builds calibration data from the core's dispersion correction array. It returns null
        /// when that data is missing or has fewer than two values. The curve pairs each index with
        /// its value; for example {400.0, 400.5, 401.0} gives rows (0, 400.0), (1, 400.5) and (2,
        /// 401.0), with start 400.0 and end 401.0.
        /// </summary>
        CalibrationData UpdateCalibrationData()
        {
            var dispAmp = _spectrometer.DispersionAmplitude;
            var x = dispAmp?.DispersionCorrection;
            if(x == null || x.Length < 2)
            {
                return null;
            }
            var indexToPixel = new double[x.Length, 2];
            for(var i = 0; i < x.Length; i++)
            {
                indexToPixel[i, 0] = i;
                indexToPixel[i, 1] = x[i];
            }

            // The line list stays an empty 0×2 array unless there are at least two base peaks, so
            // a single peak is dropped.
            var lineList = new double[0, 2];
            var basePeaks = dispAmp?.DispersionBasePeaks;
            if (basePeaks != null && basePeaks.Count >= 2)
            {
                lineList = new double[basePeaks.Count, 2];
                var idx = 0;
                // Rows follow the collection's enumeration order, with the key in column 0 and the
                // value in column 1.
                foreach (var basePeak in basePeaks)
                {
                    lineList[idx, 0] = basePeak.Key;
                    lineList[idx, 1] = basePeak.Value;
                    idx++;
                }
            }

            // Start and end are the first and last correction values rather than the minimum and
            // maximum, so a descending array gives a start greater than its end.
            return new CalibrationData(start: x[0],
                                       end: x[x.Length - 1],
                                       xAxisUnit: Unit.nmVac,
                                       yAxisUnit: Unit.pixels,
                                       points: lineList,
                                       curve: indexToPixel);

        }

        /// <summary>
        /// Recomputed from the core's current data on every call; nothing is cached.
        /// </summary>
        public CalibrationData GetWavelengthCalibration()
        {
            return UpdateCalibrationData();
        }

        #region IDisposable Support
        /// <summary>
        /// Guard so that repeated Dispose calls dispose the core only once.
        /// </summary>
        private Boolean disposedValue = false;

        protected virtual void Dispose(Boolean disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The core is disposed only on the managed path; this class declares no
                    // finalizer, so that path runs only through Dispose().
                    _spectrometer.Dispose();
                }

                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support

    }
    #endregion

    /// <summary>
    /// Maps the driver's error records to the host's ErrorMessage type for the single spectrometer
    /// this plugin serves.
    /// </summary>
    internal static class ErrorAdapter
    {
        /// <summary>
        /// Null input gives null. OperationCanceled becomes ErrorStoppedCanContinue and every other
        /// kind becomes Error; spectrometer and channel indices are always 0, and the message is
        /// flagged as coming from the device.
        /// </summary>
        public static ErrorMessage FromCompactSpectrometerError(this Thorlabs.ManagedClient.CompactSpectrograph.Data.ErrorCompactSpectrometer error)
        {
            if (error != null)
            {
                var sev = AcquisitionErrorSeverityFlag.Error;
                if(error.Kind == Thorlabs.ManagedClient.CompactSpectrograph.Data.ErrorCompactSpectrometer.StateError.OperationCanceled)
                {
                    sev = AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue;
                }
                var ret = new ErrorMessage
                {
                    spectrometerIndex = 0,
                    errorSeverity = sev,
                    errorString = error.Message,
                    channelIndex = 0,
                    isDeviceMessage = true
                };

                return ret;
            }
            else
                return null;
        }

        /// <summary>
        /// The Select is lazy and only runs inside AddRange, so a null buffer or a throw during
        /// enumeration is swallowed. Entries added before the throw stay in the list, and null
        /// records become null entries.
        /// </summary>
        public static List<ErrorMessage> FromErrorMessagesToDisplay(IEnumerable<Thorlabs.ManagedClient.CompactSpectrograph.Data.ErrorCompactSpectrometer> buffer)
        {
            List<ErrorMessage> ret = new List<ErrorMessage>();
            try
            {
                var data = buffer.Select(e => e.FromCompactSpectrometerError());
                ret.AddRange(data);
            }
            catch
            {
            }

            return ret;
        }
    }
}

#region GND PlugIn
namespace RalleLin.Plugins.CCT
{
    /// <summary>
    /// Presents an Ethernet connectivity core as a helper device entry. The acquisition members do
    /// nothing and return fixed values; its real uses are identity, the connectivity setup panel
    /// and the installation messages.
    /// </summary>
    public class EthernetDiscovery : ICompactSpectrometerPlugin, ISingleChannelSpectrumDevice, ISpectrumAcquisitionDevice
    {
        /// <summary>
        /// Non-null by construction; disposed with this plugin.
        /// </summary>
        private readonly EthernetConnectivity _core;
        public EthernetConnectivity CoreDevice { get { return _core; } }
        public String DeviceLabel
        {
            get { return _core.DeviceLabel; }
            set { _core.DeviceLabel = value; }
        }

        /// <summary>
        /// Always false, even though DeviceLabel still reads and writes the core's label.
        /// </summary>
        public Boolean ImplementsDeviceLabel => false;

        /// <summary>
        /// The getter always returns null and the setter ignores its value, which matches
        /// AcceptsExternalEnvironmentMeasuringDevice being false.
        /// </summary>
        public IEnvironmentMeasuringDevice ExternalEnvironmentSource
        {
            get { return null; }
            set { }
        }

        public bool AcceptsExternalEnvironmentMeasuringDevice => false;

        public ushort NumberOfChannels => 1;

        public bool IsOpen { get { return _core.IsOpen; } }

        public bool IsOffline { get { return _core.IsOffline; } }

        public bool IsVirtual { get { return _core.IsVirtual; } }

        /// <summary> Instructs the plugin to install all driver instances that look like it. Upon successful completion,  <see cref="OnSetupDone"/> shall be called. </summary>
        public event EventHandler<DeviceSetupEventArgs> OnSetupStart;

        /// <summary>
        /// Internal, so only code in this assembly can announce the start of an installation.
        /// </summary>
        internal void InvokeInstallationStart()
        {
            OnSetupStart?.Invoke(this, new DeviceSetupEventArgs(this,
                                                                DeviceSetupEventType.INFORMATION_MESSAGE,
                                                                "Installing Ethernet Discovery Instance"));
        }

        /// <summary> Instructs the plugin to report any installation progress state by invoking this event. The numbers reported shall be in the range of <see cref="OnSetupStart"/> and <see cref="OnSetupDone"/> . Note that this phase should only be displayed while a setup is in progress. This shall be tracked by <see cref="OnSetupStart"/> and <see cref="OnSetupDone"/> invokations. </summary>
        public event EventHandler<DeviceSetupEventArgs> OnSetupProgress;

        /// <summary> Requests to end the installation process. Invoke this event to inform that the installation reached its ending point. This shall conclude a setup step with <see cref="OnSetupStart"/> and <see cref="OnSetupProgress"/> invokations. </summary>
        public event EventHandler<DeviceSetupEventArgs> OnSetupDone;

        /// <summary>
        /// A non-empty id is appended after a colon, while null or empty leaves the text bare. For
        /// example, "ABC" gives "Installed Ethernet Discovery Instance: ABC".
        /// </summary>
        internal void InvokeInstallationDone(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = string.Empty;
            }
            else
            {
                deviceId = ": " + deviceId;
            }

            OnSetupDone?.Invoke(this, new DeviceSetupEventArgs(this,
                                                               DeviceSetupEventType.INFORMATION_MESSAGE,
                                                               "Installed Ethernet Discovery Instance" + deviceId));
        }

        /// <summary>
        /// Never filled in this class; GetErrorMessage hands out this same instance, so a caller
        /// that changes it changes what later calls return.
        /// </summary>
        private readonly List<ErrorMessage> _errorMessages = new List<ErrorMessage>();

        public EthernetDiscovery(EthernetConnectivity core)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));
        }


        public void Activate()
        {
        }

        public DateTime GetCalibrationDate()
        {
            return System.DateTime.Now;
        }

        public string GetChannelIdentifier(ushort channelIndex)
        {
            return "Master";
        }

        /// <summary>
        /// Builds a new dictionary on each call from the model text and the core's id; a null id is
        /// stored as a null value.
        /// </summary>
        public Dictionary<string, string> GetDeviceInformation()
        {
            return new Dictionary<string, string>
            {
                { "Model", GetDeviceModel() },
                { "Serial", GetSerial() }
            };
        }

        public string GetDeviceModel()
        {
            return "Ethernet Discovery Helper";
        }

        public DeviceStatus GetDeviceStatus()
        {
            return DeviceStatus.Initialised;
        }

        public List<ErrorMessage> GetErrorMessage()
        {
            return _errorMessages;
        }

        /// <summary>
        /// Reports the plugin version from settings in place of a firmware revision.
        /// </summary>
        public string GetFirmwareRevision()
        {
            return Attributes.Default.PluginVersion;
        }

        public DeviceHealthLevel GetInstrumentHealth()
        {
            return DeviceHealthLevel.Error;
        }

        public string GetSerial()
        {
            return _core.DeviceId;
        }

        public string GetSeriesIdentifier()
        {
            return "MUN_COMPACT_SPECTROMETERS";
        }

        /// <summary>
        /// Same create, wrap and bind pattern as the spectrometer plugin, here binding the
        /// connectivity control to the Ethernet core.
        /// </summary>
        public IDeviceSetupPanel GetDeviceSetupPanel()
        {
            var control = new EthernetConnectivityControl();
            var host = new SpectrometerControlHost(control);
            control.RegisterCoreDevice(_core);
            return host;
        }

        /// <summary>
        /// No compact panel exists, so callers receive null.
        /// </summary>
        public IDeviceSetupPanel GetSmallDeviceSetupPanel()
        {
            return null;
        }

        public double MaximumWavelength()
        {
            return 200;
        }

        public double MinimumWavelength()
        {
            return 1000;
        }

        public void ResetDevice()
        {
        }

        public void ResetToDefaultSettings()
        {
        }

        public void SetDeviceLogger(DeviceLog log)
        {
        }

        // =================
        // ===== Spectrometer Interface
        // =================

        /// <summary> Collect a certain number of spectra. Call GetSpectrum to read each spectrum off its buffer. Call <see cref="CancelAcquisition"/> to pause the acqusition process and not discard the readings. </summary>
        /// <param name="number"> number of spectra. </param>
        public void CollectSpectra(int number)
        {
        }

        /// <summary>
        /// Returns the received spectrum.
        /// If the device does not have a spectrum buffer function (most of the devices), the received spectrum is lost with the next new spectrum aquisition.
        /// </summary>
        /// <param name="spectrum">List to hold received samples.</param>
        public void GetSpectrum(Data.TraceData_Spectrum spectrum)
        {
        }

        // ===== Events
        public event EventHandler OnSingleAcquisitionStarted;

        public event EventHandler OnContinuousAcquisitionStarted;

        public event EventHandler OnAcquisitionStopped;

        public event EventHandler<DeviceExceptionEventArgs> OnTemporaryAcquisitionError;

        public event EventHandler<DeviceExceptionEventArgs> OnFatalAcquisitionError;

        /// <summary> Event which must be raised everytime a new spectrum has been retrieved. (Upon succesful acquisition) </summary>

        public event EventHandler<NewMeasurementEventArgs> OnRetrievedSpectrum;

        /// <summary> Start single acquisition mode. Check for success using <see cref="IsRunningAcquisition()"/>. </summary>
        public Int32 StartSingleAcquisition()
        {
            // Starts nothing and raises no event; it returns 0, the value the spectrometer plugin
            // uses for success.
            return 0;
        }

        /// <summary> Start continuous acquisition mode. Check for success using <see cref="IsRunningAcquisition()"/>. </summary>
        public Int32 StartContinuousAcquisition()
        {
            return 0;
        }


        /// <summary> Instruct the driver to stop sending spectra. </summary>
        public Int32 CancelAcquisition()
        {
            return 0;
        }

        public Boolean IsRunningAcquisition()
        {
            return false;
        }

        public Boolean IsRunningSingleAcquisition()
        {
            return false;
        }

        public Boolean IsRunningContinuousAcquisition()
        {
            return false;
        }

        public double GetAcquisitionProgress()
        {
            return 0;
        }

        public double GetExpectedAcquisitionTime()
        {
            return 1;
        }

        #region IDisposable Support

        /// <summary>
        /// Guard so that repeated Dispose calls dispose the core only once.
        /// </summary>
        private bool disposedValue;

        /// <summary> Release unmanaged (<see langword="false"/>) and optional managed resources (<see langword="true"/>). See <see cref="Dispose()"/> .</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _core.Dispose();
                }

                disposedValue = true;
            }
        }


        /// <summary> Instance is getting disposed. </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
#endregion

#region PlugIn list
namespace RalleLin.Plugins.CCT
{
    /// <summary>
    /// Reports the plugin's update URL, version and name from the resource settings.
    /// </summary>
    public class PluginInfo : IPluginInfo
    {
        public String GetPluginUpdateURL() { return Attributes.Default.PluginUpdateURL; }
        public String GetPluginVersion() { return Attributes.Default.PluginVersion; }

        public String GetPluginName()
        {
            return Attributes.Default.PluginNameDescription;
        }

        public CoreVersion GetOSACoreCompatibilityVersion()
        {
            // A fixed compatibility value that does not depend on the settings.
            return CoreVersion.v3_0_1;
        }
    }
}
#endregion
