/*
 * Implements the shared behaviour of OSA-family spectrum devices on top of an IDeviceInterface.
 * Acquisition settings, channel descriptions and instrument data are read and written straight
 * through that interface, while the _detectors array, which this class never assigns, supplies
 * per-channel readout and status. Starting an acquisition goes through PrepareForAcquisition and
 * then the interface. Results come back through SingleAcquisitionCB and ContinuousAcquisitionCB,
 * which RegisterChannels subscribes; each callback passes through OnRetrieval into the shared
 * _status object and then into OnSuccessfulRetrieval, which reads data out and raises the
 * OnRetrieved events. The running flags in _status, the interval counter, the
 * remaining-acquisition count and the blocking-aiming-beam flag are the state these paths share.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using SelteTia;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Devices.OSA20X;
using RalleLin.Devices.OSA20X.Configuration;
using RalleLin.Devices.OSA30X;
using RalleLin.Devices.OSA30X.Configuration;
using RalleLin.Formatting;
using RalleLin.Plugins;
using RalleLin.Settings;

namespace RalleLin.Devices
{
    /// <summary>
    /// The whole class is tagged with this device-class attribute, so any reflection over
    /// DeviceClass sees every concrete subclass under this one label unless a subclass carries its
    /// own.
    /// </summary>
    [DeviceClass("Environment Sensing Device")]
    public abstract class OSADeviceBase : OSA, IMultipleChannelSpectrumDevice, IMultipleChannelDevice, ISpectrumDevice,
                                          IDevice, IEnvironmentMeasuringDevice, IMultipleChannelGainSwitchableDevice,
                                          IGainSwitchableDevice, IMultipleChannelPowerCalibratedDevice,
                                          IAutoSetupDevice, IAutoPowerDownDevice, IInterferogramAcquisitionDevice,
                                          IInterferogramAcquiringDevice,
                                          ISpectrumAcquisitionDevice, IAcquisitionDevice, ISpectrumAcquiringDevice,
                                          IMultipleChannelSpectrumAcquiringDevice,
                                          IMultipleChannelInterferogramAcquiringDevice, IPulsedMeasuringDevice,
                                          ISensitivitySelectableDevice,
                                          IDeviceWithMeasurementAssistant, IDeviceWithStoredData,
                                          IDeviceWithInterferogramSignalAnalyzer
    {
        //----------------------------------------- Constants ------------------------------

        // Constants 

        #region Constants

        private const string _stitchedIdentifier = "Stitched";

        #endregion Constants

        //------------------------------- Public abstract methods --------------------

        // Public abstract methods 

        #region Public methods

        public abstract DiscreteSelectableDeviceMode ResolutionMode { get; }

        /// <summary>
        /// Like ResolutionMode, these mode descriptors are supplied by the concrete device; nothing
        /// in this base reads them.
        /// </summary>
        public abstract DiscreteSelectableDeviceMode SensitivityMode { get; }

        public abstract DiscreteSelectableDeviceMode DetectorTemperatureMode { get; }

        public abstract DiscreteSelectableDeviceMode OscilloscopeAcquisitionTime { get; }
        
        public abstract DiscreteSelectableDeviceMode OscilloscopeSampleRate { get; }
        
        public abstract DiscreteSelectableDeviceMode OscilloscopeTriggerType { get; }

        /// <summary>
        /// Left to the concrete device; unlike GetSeries, this base has no implementation for it.
        /// </summary>
        public abstract string GetSeriesIdentifier();

        #endregion

        //----------------------------------------- Protected members ----------------------

        // Protected variables 

        #region Protected variables

        protected volatile uint _nSpectraAcquired;
        /// <summary>
        /// Set after a stitched-spectrum update or a low-signal warning. The next per-channel
        /// callback whose flag is not that warning then resets _status with an all-zero message
        /// before applying its own, so stale warnings do not linger.
        /// </summary>
        private bool _statusMessagesToBeDeleted;

        /// <summary>
        /// The interface to the core of the instrument driver.
        /// </summary>
        protected IDeviceInterface _deviceInterface;

        /// <summary>
        /// Contains the necessary data of all the detectors of this device.
        /// </summary>
        protected OSAChannelBase[] _detectors;

        /// <summary>
        /// Tracks progress and expected duration per spectrometer index. It is started by the start
        /// methods, fed by the callbacks on each acquired power spectrum or trigger timeout, and
        /// stopped on cancel or on the last single acquisition.
        /// </summary>
        protected AcquisitionIntervalCounter _intervalCounter;
        /// <summary>
        /// This one status object is created in the constructor and mutated for the device's whole
        /// lifetime; Status() returns this same instance, so holders of it see later updates.
        /// </summary>
        public DeviceStatusOSA _status;
        /// <summary>
        /// Returned as-is by PressureSensor(), read by CurrentPressure and listed in Sensor;
        /// nothing in this class assigns these three sensor fields.
        /// </summary>
        protected IEnvironmentSensor _pressureSensor;
        protected IEnvironmentSensor _temperatureSensor;
        protected IEnvironmentSensor _humiditySensor;

        /// <summary>
        /// Reusable buffer for the stitched spectrum. It stays null until
        /// ReadOutStitchedSpectrumFromDevice first runs, and later reads overwrite it in place,
        /// growing it only when the device reports a longer spectrum.
        /// </summary>
        protected FTSpectrum _lastStitchedSpectrum;

        #endregion Protected variables

        #region Public virtual methods

        /// <summary>
        /// Replacing the counter through the setter changes the counter that every later progress
        /// query, callback and cancel uses; the old counter is simply dropped.
        /// </summary>
        public virtual AcquisitionIntervalCounter IntervalCounter
        {
            get { return _intervalCounter; }
            set { _intervalCounter = value; }
        }

        #endregion Public virtual methods

        //--------------------------------- OSAChannel and SpectrumChannel 

        #region OSAChannel and SpectrumChannel strongly typed Channel array

        public OSAChannelBase[] Channels
        {
            // Returns the internal array itself, so element writes by a caller change the device's
            // own channel list.
            get { return _detectors; }
        }

        /// <summary>
        /// Hands the shared buffer to SetData; before any stitched readout this passes null.
        /// </summary>
        public void GetStitchedSpectrum(TraceData_Spectrum spectrum)
        {
            spectrum.SetData(_lastStitchedSpectrum);
        }

        public ISpectrum LastStitchedSpectrum
        {
            // Returns a Clone rather than the buffer, because ReadOutStitchedSpectrumFromDevice
            // reuses and overwrites that buffer on the next stitched readout.
            get
            {
                if (_lastStitchedSpectrum == null)
                {
                    return null;
                }
                return _lastStitchedSpectrum.Clone();
            }
        }

        #endregion

        /// <summary>
        /// Optional logger; LogMessage silently does nothing while this is null.
        /// </summary>
        private DeviceLog _log;

        //------------------------------------------- Events --------------------------------

        // Events 

        #region Events

        public event EventHandler OnSingleAcquisitionStarted = delegate { };

        /// <summary>
        /// Each event starts with an empty delegate, so the Notify helpers can invoke it directly
        /// without a null check even when nobody has subscribed.
        /// </summary>
        public event EventHandler OnContinuousAcquisitionStarted = delegate { };

        public event EventHandler OnAcquisitionStopped = delegate { };

        /// <summary>
        /// ModeChanging is raised by NotifyOfModeChange before a setting is written; ModeChanged is
        /// raised only through NotifyOfModeChangeComplete, which this class never calls itself.
        /// </summary>
        public event EventHandler<DeviceModeChangeEventArgs> ModeChanging = delegate { };

        public event EventHandler<DeviceModeChangeEventArgs> ModeChanged = delegate { };

        /// <summary>
        /// Temporary errors come from OnRetrieval and from non-fatal unsuccessful callbacks; fatal
        /// errors come only from HandleFatalAcquisition, after the running flags are cleared.
        /// </summary>
        public event EventHandler<DeviceExceptionEventArgs> OnTemporaryAcquisitionError = delegate { };

        public event EventHandler<DeviceExceptionEventArgs> OnFatalAcquisitionError = delegate { };

        public event EventHandler<DeviceSetupEventArgs> OnSetupDone = delegate { };

        public event EventHandler<DeviceSetupEventArgs> OnSetupStart = delegate { };

        public event EventHandler<DeviceSetupEventArgs> OnSetupProgress = delegate { };

        /// <summary>
        /// Raised by NotifyOfRetrievedSpectrum after a channel spectrum has been read out
        /// successfully; the event args carry the channel index.
        /// </summary>
        public event EventHandler<NewMeasurementEventArgs> OnRetrievedSpectrum = delegate { };

        /// <summary>
        /// This is the one virtual event, so a subclass may override how subscriptions to
        /// interferogram notifications are stored.
        /// </summary>
        public virtual event EventHandler<NewMeasurementEventArgs> OnRetrievedInterferogram = delegate { };

        /// <summary>
        /// Carries the text built by PowerDownDevice and IssuePowerDownWarning.
        /// </summary>
        public event EventHandler<MessageEventArgs> PowerDownNotification = delegate { };

        #endregion Events

        //------------------------------------------- Constructors --------------------------

        // Constructors 

        #region Constructors

        /// <summary>
        /// Constructor used internally to create an object to hold the specific variables related to the device.
        /// </summary>
        /// <param name="deviceInterface">
        /// <para>The interface to the core of the kernel driver.</para> 
        /// <para>A state machine is required to produce the correct sequence of operations on the device.</para>
        /// <para>The state machine is passed to the device to make it "self-aware" so that it knows how to handle the hardware.</para>
        /// </param>
        protected OSADeviceBase(SelteTia.IDeviceInterface deviceInterface)
        {
            // The device interface is the only required input; every other field is derived from
            // it or built here.
            if (deviceInterface == null)
            {
                // The message names OSA200, but this check runs for every subclass.
                throw new ArgumentNullException("deviceInterface", "Cannot construct an OSA200 device without access to the device interface.");
            }

            // Set up structure for holding data specific to this device.
            _deviceInterface = deviceInterface;

            // The helper is created before anything that might call NotifyOfDataUse or the
            // power-down checks, since those dereference AutoPowerDown.
            AutoPowerDown = new AutoPowerDownDeviceHelper(this);
            // Default idle limit in hours handed to the auto-power-down logic through the
            // IAutoPowerDownDevice members.
            PowerDownHours = 10;

            // The counter is keyed to this spectrometer's index; progress queries pass the same
            // index, cast to ushort.
            _intervalCounter = new AcquisitionIntervalCounter(deviceInterface.IndexOfSpectrometer);
            SetDeviceLogger(new DeviceLog(this, ApplicationData.GetApplicationDataFolder()));

            // An all-zero callback message gives _status a neutral starting state;
            // CancelAcquisition and OnRetrieval reuse the same construct to clear it later.
            _status = new DeviceStatusOSA(new OSACallbackMessage(_deviceInterface, 0, 0, 0, 0));
            _nSpectraAcquired = 0;

            // A blocking aiming beam does not exist until it has been detected while acquiring
            IsBlockingAimingBeamOpen = false;
        }

        #endregion Constructors

        //---------------------------------------- Overrides --------------------------------

        // Overrides 

        #region Overrides

        public override string ToString()
        {
            // Produces "Model (Serial)", for example "OSA202 (SN12345)"; the power-down messages
            // start with this text.
            return GetDeviceModel() + " (" + GetSerial() + ")";
        }

        #endregion Overrides

        //---------------------------------------- Properties -------------------------------

        // Properties 

        #region Properties

        #region IDevice, IDeviceWithErrors, IDeviceWithAcquisitionSettings and IDeviceWithSpectrumFormat members

        /// <summary>
        /// Returns the <see cref="InstrumentModel"/> of the instrument.
        /// </summary>
        public InstrumentModel InstrumentModel
        {
            get
            {
                // Read from the interface on each access, not cached.
                return _deviceInterface.GetInstrumentModel();
            }
        }

        #endregion IDevice, IDeviceWithErrors, IDeviceWithAcquisitionSettings and IDeviceWithSpectrumFormat members

        #region Private Members

        /// <summary>
        /// Sets the device logger object
        /// </summary>;
        public void SetDeviceLogger(DeviceLog log)
        {
            // Replaces any earlier logger; passing null disables LogMessage.
            _log = log;
        }

        protected void LogMessage(string errorMessage)
        {
            // Blank or whitespace-only messages are dropped, so an empty concatenation of error
            // strings leaves no log entry.
            if (_log != null && !string.IsNullOrWhiteSpace(errorMessage))
                _log.AppendMessage(errorMessage);
        }

        #endregion

        #region PublicMembers


        /// <summary>
        /// Returns true if the optical path difference (OPD) range that the instrument should acquire is limited.
        /// </summary>
        public bool CropInterferogramEnabled
        {
            get
            {
                // Cropping counts as enabled only when max is strictly greater than min. After
                // EnableCropInterferogram(false, ...) both are 0, so this is false; with -0.5 and
                // 1.2 it is true.
                double min = (double)_deviceInterface.AcquisitionSettings.MinimumOpticalPathDifference; ;
                return (double)_deviceInterface.AcquisitionSettings.MaximumOpticalPathDifference > min;
            }
        }

        /// <summary>
        /// Returns the lower bound for the cropped optical path difference (OPD) range.
        /// </summary>
        public double CropInterferogramFrom
        {
            get
            {
                // These bounds are the raw settings values; after cropping is disabled both read
                // back as 0.
                return _deviceInterface.AcquisitionSettings.MinimumOpticalPathDifference;
            }
        }

        /// <summary>
        /// Returns the upper bound for the cropped optical path difference (OPD) range.
        /// </summary>
        public double CropInterferogramTo
        {
            get
            {
                return _deviceInterface.AcquisitionSettings.MaximumOpticalPathDifference;
            }
        }
        /// <summary>
        /// Returns the type of apodization used.
        /// </summary>
        public ApodizationType Apodization
        {
            get
            {
                // The settings store the apodization as an int, and it is cast to and from the
                // enum on each access.
                return (ApodizationType)_deviceInterface.AcquisitionSettings.Apodization;
            }

            set
            {
                // Writing the current value is a no-op: no ModeChanging event and no settings
                // write.
                if (value != (ApodizationType)_deviceInterface.AcquisitionSettings.Apodization)
                {
                    // ModeChanging fires before the write, so listeners still read the old value
                    // from the settings.
                    NotifyOfModeChange("Apodization", (int)value);
                    _deviceInterface.AcquisitionSettings.Apodization = (int)value;
                }
            }
        }

        /// <summary>
        /// Returns the type of phase correction used.
        /// </summary>
        public PhaseCorrectionType PhaseCorrection
        {
            get
            {
                return (PhaseCorrectionType)_deviceInterface.AcquisitionSettings.PhaseCorrectionType;
            }

            set
            {
                // Same pattern as Apodization: notify only on a real change, and notify before
                // writing.
                if (value != (PhaseCorrectionType)_deviceInterface.AcquisitionSettings.PhaseCorrectionType)
                {
                    NotifyOfModeChange("PhaseCorrection", (int)value);
                    _deviceInterface.AcquisitionSettings.PhaseCorrectionType = (int)value;
                }
            }
        }
        /// <summary>
        /// Determines whether only part of the optical path difference (OPD) axis of the interferogram should be acquired.
        /// </summary>
        /// <param name="enable"> if true the settings opdMin and opdMax are used, otherwise the full OPD range is acquired.</param>
        /// <param name="opdMin"> is the negative value of the smallest optical path difference to be included in the resulting cropped interferogram.</param>
        /// <param name="opdMax"> is the positive value of the largest optical path difference to be included in the resulting cropped interferogram.</param>
        public void EnableCropInterferogram(bool enable, double opdMin, double opdMax)
        {
            // Disabling writes 0 to both bounds, which is exactly the state that
            // CropInterferogramEnabled reports as not cropped.
            if (enable == false)
            {
                _deviceInterface.AcquisitionSettings.MinimumOpticalPathDifference = 0;
                _deviceInterface.AcquisitionSettings.MaximumOpticalPathDifference = 0;
            }
            else
            {
                // opdMin must be zero or negative and opdMax zero or positive. Passing 0 and 0
                // with enable true is accepted but leaves cropping disabled, because max is not
                // greater than min.
                if (opdMin > 0)
                {
                    const string errorMsg = "Error in input to EnableCropInterferogram, the smaller OPD must be negative.";
                    // Each rejected call is traced before the exception is thrown, so the trace
                    // log records it even if the caller catches.
                    TraceLogGUI.AddTrace(TraceLogLevel.Information, errorMsg);
                    throw new ArgumentException(
                        "Error in input to EnableCropInterferogram, the smaller OPD must be negative.");
                }

                if (opdMax < 0)
                {
                    const string errorMsg = "Error in input to EnableCropInterferogram, the larger OPD must be positive.";
                    TraceLogGUI.AddTrace(TraceLogLevel.Information, errorMsg);
                    throw new ArgumentException(
                        "Error in input to EnableCropInterferogram, the larger OPD must be positive.");
                }


                // Nothing is written until both checks pass, so a rejected call leaves the
                // previous bounds untouched.
                _deviceInterface.AcquisitionSettings.MinimumOpticalPathDifference = opdMin;
                _deviceInterface.AcquisitionSettings.MaximumOpticalPathDifference = opdMax;
            }
        }

        /// <summary>
        /// Returns the zero-fill factor setting.
        /// </summary>
        public int ZeroFill
        {
            get
            {
                // Read straight from the settings; only the setter validates.
                return _deviceInterface.AcquisitionSettings.ZeroFillFactor;
            }

            set
            {
                // Accepts 0, 1 or 2 inclusive; for example 3 or -1 is traced at error level and
                // then rejected.
                if (value < 0 || value > 2)
                {
                    const string errorMsg = "Zero fill must be an integer value in the range [0, 2].";

                    TraceLogGUI.AddTrace(TraceLogLevel.Error, errorMsg);
                    throw new ArgumentException("Zero fill must be an integer value in the range [0, 2].");
                }

                // Unlike Apodization and PhaseCorrection, this raises ModeChanging even when the
                // value is unchanged.
                NotifyOfModeChange("ZeroFill", value);
                _deviceInterface.AcquisitionSettings.ZeroFillFactor = value;
            }
        }
        /// <summary>
        /// These accessors return the fields directly, which may be null; GetDeviceInformation
        /// dereferences them without a null check.
        /// </summary>
        public IEnvironmentSensor PressureSensor()
        {
            return _pressureSensor;
        }

        public IEnvironmentSensor TemperatureSensor()
        {
            return _temperatureSensor;
        }

        public IEnvironmentSensor HumiditySensor()
        {
            return _humiditySensor;
        }

        /// <summary>
        /// Set only by BlockingAimingBeamOpened and BlockingAimingBeamClosed, and false from
        /// construction. While it is true, ContinuousAcquisitionCB drops data callbacks.
        /// </summary>
        public bool IsBlockingAimingBeamOpen { get; protected set; }

        /// <summary>
        /// Notify the acquisition device that our user-interface has completed its action for this acquisition.
        /// </summary>
        public void NotifyUserThatAcquistionHasStopped()
        {
            // Closing the beam first means the ExternalAlignment setup-done event reaches
            // listeners before the acquisition-stopped event.
            if (IsBlockingAimingBeamOpen)
            {
                BlockingAimingBeamClosed();
            }

            NotifyOfAcquisitionStopped();
        }

        /// <summary>
        /// Notify the acquisition device that our user-interface has started its action for this continuous acquisition.
        /// </summary>
        public void NotifyUserThatContinuousAcquistionHasStarted()
        {
            // Order: the interval counter starts, auto power-down is told the device is in use
            // with keep-alive forced, and only then do listeners hear of the start.
            _intervalCounter.StartAcquisition();
            NotifyOfDataUse(true);
            NotifyOfContinuousAcquisitionStarted();

            // If the status already shows the aiming beam on at start, the blocking state is
            // entered at once instead of waiting for a BLOCKING_AIMINGBEAM_ON callback.
            if (_status.IsAimingBeamOn)
            {
                BlockingAimingBeamOpened();
            }
        }

        /// <summary>
        /// Same sequence as the continuous variant, including raising
        /// OnContinuousAcquisitionStarted.
        /// </summary>
        public void NotifyUserThatAcquisitionHasStarted()
        {
            _intervalCounter.StartAcquisition();
            NotifyOfDataUse(true);
            NotifyOfContinuousAcquisitionStarted();

            if (_status.IsAimingBeamOn)
            {
                BlockingAimingBeamOpened();
            }
        }

        public bool IsRunningAcquisition()
        {
            // True while either running flag in _status is set; PrepareForAcquisition and
            // StartAutoSetupProcedure refuse to proceed in that case.
            return _status.SingleAcquisitionRunning || _status.ContinuousAcquisitionRunning;
        }

        /// <summary>
        /// Returns true if the device is currently running an acquisition series limited by a maximum number of spectra to acquisition.
        /// </summary>
        public bool IsRunningSingleAcquisition()
        {
            return _status.SingleAcquisitionRunning;
        }

        /// <summary>
        /// Returns true if the device is currently running an acquisition series limited by a time duration.
        /// </summary>
        public bool IsRunningContinuousAcquisition()
        {
            return _status.ContinuousAcquisitionRunning;
        }

        /// <summary>
        /// Returns the progress ratio of the current acquisition. E.g. use it in combination with a progress bar. 
        /// </summary>
        /// <returns> Value between 0 and 1.</returns>
        public double GetAcquisitionProgress()
        {
            // The counter is queried with the spectrometer index cast to ushort; the 0-to-1 range
            // is up to the counter.
            return _intervalCounter.GetProgress((ushort)_deviceInterface.IndexOfSpectrometer);
        }

        /// <summary>
        /// Returns the expected duration of first acquisition since starting the instrument. 
        /// </summary>
        /// <returns> Time in seconds.</returns>
        public double GetExpectedAcquisitionTime()
        {
            return _intervalCounter.GetExpectedAcquisitionTime((ushort)_deviceInterface.IndexOfSpectrometer);
        }
        #endregion

        #region Status update methods
        /// <summary>
        /// Fired on a CARRIAGE_RESET_START callback. It logs the reset and opens an
        /// InternalAlignment setup phase that AfterCarriageReset closes.
        /// </summary>
        private void BeforeCarriageReset()
        {
            LogMessage("Resetting Motor.");

            NotifyOfSetupStart(DeviceSetupEventType.InternalAlignment,
                Resources.OSA200_MSG_BeforeCarriageReset);

        }

        private void AfterCarriageReset()
        {
            NotifyOfSetupDone(DeviceSetupEventType.InternalAlignment,
                Resources.OSA200_MSG_AfterCarriageReset);
        }

        /// <summary>
        /// Reports the start of an ExternalAlignment phase with an empty message; the flag set
        /// afterwards makes ContinuousAcquisitionCB ignore data until the beam closes.
        /// </summary>
        private void BlockingAimingBeamOpened()
        {
            LogMessage("The aiming beam is opened.");

            NotifyOfSetupStart(DeviceSetupEventType.ExternalAlignment, "");
            IsBlockingAimingBeamOpen = true;
        }

        /// <summary>
        /// Ends the ExternalAlignment phase. It is also reached from
        /// NotifyUserThatAcquistionHasStopped, so stopping an acquisition always closes an open
        /// beam state.
        /// </summary>
        private void BlockingAimingBeamClosed()
        {
            LogMessage("The aiming beam is again closed.");

            NotifyOfSetupDone(DeviceSetupEventType.ExternalAlignment,
                Resources.OSA200_MSG_UserClosedBlockingAimingBeam);

            IsBlockingAimingBeamOpen = false;
        }

        public void NotifyOfSingleAcquisitionStarted()
        {
            // This is public, unlike the other start and stop notifiers, and
            // StartSingleAcquisition calls it only after the device accepted the start.
            OnSingleAcquisitionStarted(this, EventArgs.Empty);
        }

        protected void NotifyOfContinuousAcquisitionStarted()
        {
            OnContinuousAcquisitionStarted(this, EventArgs.Empty);
        }

        protected void NotifyOfAcquisitionStopped()
        {
            OnAcquisitionStopped(this, EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// The interface's spectrometer index narrowed to ushort; it is also used in the
        /// ThrowFailureException message.
        /// </summary>
        public ushort SpecIndex { get { return (ushort)_deviceInterface.IndexOfSpectrometer; } }
        /// <summary>
        /// Each of these views builds a new array with Array.ConvertAll on every access; a channel
        /// that does not implement the target interface makes the cast throw InvalidCastException.
        /// </summary>
        public IGainSwitchableChannel[] GainSwitchableChannels
        {
            get { return Array.ConvertAll(_detectors, x => (IGainSwitchableChannel)x); }
        }

        public IPowerCalibratedChannel[] PowerCalibratedChannels
        {
            get { return Array.ConvertAll(_detectors, x => (IPowerCalibratedChannel)x); }
        }

        public ISpectrumAcquiringChannel[] SpectrumAcquiringChannels
        {
            get { return Array.ConvertAll(_detectors, x => (ISpectrumAcquiringChannel)x); }
        }

        public IInterferogramAcquisitionChannel[] InterferogramAcquisitionChannels
        {
            get { return Array.ConvertAll(_detectors, x => (IInterferogramAcquisitionChannel)x); }
        }

        public IChannelWithInterferogramSignalAnalyzer[] InterferogramSignalAnalyzerChannels
        {
            get
            {
                return Array.ConvertAll(_detectors, x => (IChannelWithInterferogramSignalAnalyzer)x);
            }
        }

        public ISpectrumChannel[] SpectrumChannels
        {
            get { return Array.ConvertAll(_detectors, x => (ISpectrumChannel)x); }
        }

        public OSAChannel[] OSAChannels
        {
            // Array covariance returns the same array object typed as OSAChannel[], with no copy;
            // storing an element that is not an OSAChannelBase into it would throw
            // ArrayTypeMismatchException.
            get { OSAChannel[] channels = _detectors; return channels; }
        }

        public List<ushort> IndicesOfChannels
        {
            // A fresh list on every call, so callers may modify it freely.
            get { return new List<ushort>(_deviceInterface.IndicesOfChannels); }
        }

        public ushort NumberOfChannels
        {
            // This counts the local _detectors array, while IsStitchedChannel compares against the
            // interface's NumberOfChannels.
            get { return (ushort)_detectors.GetLength(0); }
        }

        public XAxisRange PowerCalibraterRange
        {
            get
            {
                // The range is the union over non-zero channels of their calibration spans,
                // expressed in nanometres in air.
                return new XAxisRange(PowerCalibrationStart, PowerCalibrationEnd, new NanometersAir());
            }
        }
        /// <summary>
        /// Lowest PowerCalibrationStart among channels whose index is not 0. If no such channel
        /// exists, double.MaxValue is returned, and with PowerCalibrationEnd's double.MinValue the
        /// range comes out inverted.
        /// </summary>
        private double PowerCalibrationStart
        {
            get
            {
                double min = double.MaxValue;
                foreach (OSAChannelBase channel in _detectors)
                {
                    // Channel index 0 never takes part in either bound.
                    if (channel.ChannelIndex != 0 && min > channel.PowerCalibrationStart)
                    {
                        min = channel.PowerCalibrationStart;
                    }
                }
                return min;
            }
        }

        /// <summary>
        /// Mirror of PowerCalibrationStart: the highest end among channels other than index 0, or
        /// double.MinValue when there are none.
        /// </summary>
        private double PowerCalibrationEnd
        {
            get
            {
                double max = double.MinValue;
                foreach (OSAChannelBase channel in _detectors)
                {
                    if (channel.ChannelIndex != 0 && max < channel.PowerCalibrationEnd)
                    {
                        max = channel.PowerCalibrationEnd;
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// Worked example: resolutionMode 1 multiplies the base by 4, and sensitivityMode 2
        /// multiplies by 4 again, giving 516096 × 16 = 8257536. Modes 0 and 0 give 516096 × 2 =
        /// 1032192. Any other mode value throws ArgumentException.
        /// </summary>
        public static uint GetExpectedNumberOfPointsInInterferogram(int resolutionMode, int sensitivityMode)
        {
            uint expected = 516096u;

            switch (resolutionMode)
            {
                // The resolution step only scales the base: mode 0 leaves it as is, mode 1
                // quadruples it.
                case 0: break;
                case 1: expected *= 4u; break;
                default: throw new ArgumentException("Illegal resolution mode", "resolutionMode");
            }

            switch (sensitivityMode)
            {
                // The sensitivity factors are not in mode order: mode 1 is ×1, mode 0 is ×2, mode
                // 2 is ×4 and mode 3 is ×8.
                case 0: return expected * 2u;
                case 1: return expected;
                case 2: return expected * 4u;
                case 3: return expected * 8u;
                default: throw new ArgumentException("Illegal sensitivity mode", "sensitivityMode");
            }
        }

        //--------------------------------------------------------------------------------------

        public void NotifyOfModeChange(string modeName, int newModeValue)
        {
            // Subscribed to every channel's NotifyDeviceOfModeChange in RegisterChannels, so
            // channel-level changes reach the device's ModeChanging listeners too.
            ModeChanging(this, new DeviceModeChangeEventArgs(this, modeName, newModeValue));
        }

        //--------------------------------------------------------------------------------------

        protected void NotifyOfModeChangeComplete(string modeName, int newModeValue)
        {
            // Only subclasses can call this; the small setup panels listen on the ModeChanged
            // event it raises.
            ModeChanged(this, new DeviceModeChangeEventArgs(this, modeName, newModeValue));
        }

        public bool MotorRunning
        {
            // Passed straight through to the interface; the getter is also shown as "Motor
            // Running" in GetDeviceInformation.
            get { return _deviceInterface.MotorRunning; }
            set { _deviceInterface.MotorRunning = value; }
        }


        public IDeviceInterface GetDeviceInterface()
        {
            return this._deviceInterface;
        }
        #endregion

        #region Notifications

        /// <summary>
        /// Listeners receive the very list held by the callback message.
        /// </summary>
        protected void NotifyOfTemporaryAcquisitionError(List<ErrorMessage> errorMessages)
        {
            OnTemporaryAcquisitionError(this, new DeviceExceptionEventArgs(this, errorMessages));
        }

        protected void NotifyOfFatalAcquisitionError(List<ErrorMessage> errorMessages)
        {
            OnFatalAcquisitionError(this, new DeviceExceptionEventArgs(this, errorMessages));
        }

        /// <summary>
        /// Unrecoverable errors stop the acquisition and raise the fatal event. Recoverable ones go
        /// to HandleFatalAcquisitionCanBeSaved. Anything else is logged and raised as temporary,
        /// with the running flags left untouched.
        /// </summary>
        private void NotifyOfUnSuccessfulAcquisition(ContinuousProcessingCallbackEventArgs args)
        {
            if (args.CallbackMessage.InstrumentHasUnrecoverableError())
            {
                HandleFatalAcquisition(args.CallbackMessage.ErrorMessages);
            }
            else if (args.CallbackMessage.InstrumentHasRecoverableError())
            {
                HandleFatalAcquisitionCanBeSaved(args.CallbackMessage.ErrorMessages);
            }
            else
            {
                string newErrorMessageLine = "";
                // The error strings are joined with no separator before logging.
                foreach (ErrorMessage e in args.CallbackMessage.ErrorMessages)
                    newErrorMessageLine += e.errorString;
                LogMessage(newErrorMessageLine);
                NotifyOfTemporaryAcquisitionError(args.CallbackMessage.ErrorMessages);
            }
        }
        /// <summary>
        /// Wired to each channel's PoweringDown event and also called by PowerDownDevice. The
        /// acquisition is cancelled first, and only then is the spectrometer powered down.
        /// </summary>
        private void PoweringDown()
        {
            CancelAcquisition();
            _deviceInterface.PowerDownSpectrometer();
        }
        #endregion

        #region Common Helpers

        /// <summary>
        /// Applies a callback message to _status. Messages for a real channel update it directly,
        /// while stitched-spectrum messages only mark the status for clearing. Afterwards the error
        /// flag decides between a further status update and a temporary-error event.
        /// </summary>
        protected void OnRetrieval(OSACallbackMessage callbackMessage)
        {
            // An Active status with no flags set makes this cancel the acquisition, which itself
            // clears the running flags and resets _status.
            if (callbackMessage.LastTypeOfStatus == StatusType.Active &&
                callbackMessage.StatusFlags.noFlags)
            {
                CancelAcquisition();
            }

            // A channel index equal to MaxNumberOfChannels is handled as the stitched channel;
            // every other index updates the instrument status.
            if (callbackMessage.ChannelIndex != FTSSystem.MaxNumberOfChannels())
            {
                // The pending reset runs before this message is applied, with the reset flag set
                // to true on an all-zero message. A message that is itself a low-signal warning
                // keeps the pending reset for later.
                if (_statusMessagesToBeDeleted && (callbackMessage.LastErrorFlag != FTSFlag.ACQUISITION_TO_LOW_WARNING))
                {
                    _status.UpdateInstrumentStatus(new OSACallbackMessage(_deviceInterface, 0, 0, 0, 0), true);
                    _statusMessagesToBeDeleted = false;
                }
                _status.UpdateInstrumentStatus(callbackMessage, false);
            }
            else if (callbackMessage.LastDataTypeUpdateFlag == AcquisitionUpdateFlag.AcquiredStitchedSpectrum ||
                     callbackMessage.LastDataTypeUpdateFlag == AcquisitionUpdateFlag.RetrievedStitchedSpectrum)
            {
                // A stitched update writes no status; it only arranges for the next per-channel
                // message to start from a cleared status.
                _statusMessagesToBeDeleted = true;
            }

            // For a per-channel message with flag OK, UpdateInstrumentStatus is applied a second
            // time here.
            if (callbackMessage.LastErrorFlag == FTSFlag.OK)
            {
                _status.UpdateInstrumentStatus(callbackMessage, false);
            }
            else if (callbackMessage.LastErrorFlag == FTSFlag.ACQUISITION_TO_LOW_WARNING)
            {
                // A low-signal warning is recorded in the status and also marks it for clearing,
                // so the warning is wiped by the next non-warning per-channel message.
                _status.UpdateInstrumentStatus(callbackMessage, false);
                _statusMessagesToBeDeleted = true;
            }
            else
            {
                // Any other flag, including the carriage-reset and aiming-beam flags that the
                // callbacks handle afterwards, raises a temporary error event here.
                NotifyOfTemporaryAcquisitionError(callbackMessage.ErrorMessages);
            }
        }
      
        /// <summary>
        /// Clears both running flags and sets RemainingAcquisitions to -1, the same reset
        /// CancelAcquisition performs, but without stopping the interval counter or calling the
        /// device.
        /// </summary>
        protected void HandleFatalAcquisition(List<ErrorMessage> errorMessages)
        {
            _status.SingleAcquisitionRunning = false;
            _status.ContinuousAcquisitionRunning = false;
            _status.RemainingAcquisitions = -1;
            NotifyOfFatalAcquisitionError(errorMessages);
        }

        protected void HandleFatalAcquisitionCanBeSaved(List<ErrorMessage> errorMessages)
        {
        }

        protected void NotifyOfSetupStart(DeviceSetupEventType type, string message)
        {
            // These three helpers wrap their arguments in DeviceSetupEventArgs with this device as
            // the source; the setup type says which phase (auto setup, internal or external
            // alignment) the message belongs to.
            OnSetupStart(this, new DeviceSetupEventArgs(this, type, message));
        }

        protected void NotifyOfSetupProgress(DeviceSetupEventType type, string message)
        {
            OnSetupProgress(this, new DeviceSetupEventArgs(this, type, message));
        }

        protected void NotifyOfSetupDone(DeviceSetupEventType type, string message)
        {
            OnSetupDone(this, new DeviceSetupEventArgs(this, type, message));
        }
        #endregion

        #region Public virtual methods

        /// <summary>
        /// Returns the earliest calibration date among the channels. 
        /// </summary>
        public DateTime GetCalibrationDate()
        {
            // Starts at DateTime.MaxValue, so a device with no channels reports MaxValue as its
            // calibration date.
            DateTime min = DateTime.MaxValue;
            foreach (OSAChannelBase channel in _detectors)
            {
                DateTime tmp = channel.GetCalibrationDate();
                if (min > tmp)
                {
                    min = tmp;
                }
            }
            return min;
        }

        protected void ThrowFailureException(int retValue)
        {
            // Always throws. Channels raise OnThrowFailureException to reach this, so the
            // exception surfaces on the channel's calling thread with the device serial and the
            // instrument's return code attached.
            throw new DeviceFailureException("Failed to retrieve the power calibration of instrument number " + SpecIndex.ToString())
            {
                DeviceSerial = GetSerial(),
                InstrumentErrorCode = retValue
            };
        }


        public bool IsVirtual
        {
            get
            {
                // Matches "virtual" anywhere in the model name, ignoring case, because the name is
                // lowered first.
                return OSAModelInformation.TypeToString(_deviceInterface.GetInstrumentModel()).ToLower().Contains("virtual");
            }
        }

        /// <summary>
        /// Returns the model name of the instrument. 
        /// </summary>
        /// <returns>The type of instrument. I.e. OSA201 or OSA305 etc. </returns>
        public string GetDeviceModel()
        {
            return OSAModelInformation.TypeToString(_deviceInterface.GetInstrumentModel());
        }

        /// <summary>
        /// Returns the instrument series e.g. OSA201.
        /// </summary>
        /// <returns></returns>
        public string GetSeries()
        {
            // The series value is narrowed to ushort before conversion to text.
            return OSAModelInformation.GetSeriesAsString((ushort)_deviceInterface.GetInstrumentSeries());
        }

        /// <summary>
        /// Returns the serial number. Should be unique on each instrument.
        /// </summary>
        /// <returns>Serial number, should be unique on each instrument and the same as printed on the serial number sticker of the instrument. </returns>
        public string GetSerial()
        {
            string serial = _deviceInterface.InstrumentDescription.GetSerial();
            // Null or empty serials become "NoSerial". A serial starting with a digit gets an "SN"
            // prefix, for example "12345" becomes "SN12345", while "AB12" is returned unchanged.
            if (serial == null || serial.Length < 1)
                return "NoSerial";
            if (Char.IsDigit(serial[0]))
                return "SN" + serial;
            return serial;
        }

        /// <summary>
        /// Translates a channel identifier to a channel index.
        /// </summary>
        /// <param name="channelIdentifier"> Identifier of channel. If channelIdentifier is empty or equal to GetDefaultChannelIdentifier(),
        ///                                  then the default channel index of the current display view is returned; GetDefaultWriteChannel(). </param>
        /// <param name="displayView"></param>
        /// <returns></returns>
        public ushort GetChannelIndexFromChannelIdentifer(string channelIdentifier, DisplayView displayView)
        {
            // Empty text or the current view's default identifier both resolve to
            // GetDefaultWriteChannel. That method throws NotSupportedException in this base, so
            // these paths need an override. A null identifier throws NullReferenceException on
            // Equals.
            if (channelIdentifier.Equals(string.Empty))
                return this.GetDefaultWriteChannel(displayView);
            if (channelIdentifier.Equals(this.GetDefaultChannelIdentifier(displayView)))
                return this.GetDefaultWriteChannel(displayView);

            // Outside Spectrum and RawSpectrum views, naming the Spectrum view's default
            // identifier is rejected instead of being looked up among the detectors.
            switch (displayView)
            {
                case DisplayView.Spectrum:
                case DisplayView.RawSpectrum:
                    break;
                default:
                    if (channelIdentifier.Equals(this.GetDefaultChannelIdentifier(DisplayView.Spectrum)))
                    {
                        throw new ArgumentException(string.Format("Channel identifier {0} is only allowed in Spectrum view", channelIdentifier));
                    }
                    break;
            }
            // Detector identifiers are compared case-insensitively through ToUpper, and the first
            // match wins. The stitched identifier is never matched here, because only real channel
            // interfaces are scanned.
            foreach (IChannelInterface detectorInterface in this._deviceInterface.ChannelInterfaces)
            {
                if (detectorInterface.ChannelDescription.GetDetectorIdentifier().ToUpper().Equals(channelIdentifier.ToUpper()))
                    return (ushort)detectorInterface.IndexOfChannel;
            }
            // Reached when no detector identifier matches, so the caller always gets either a
            // valid channel index or an exception.
            throw new ArgumentException(string.Format("Unknown channel identifier {0}", channelIdentifier));
        }

        /// <summary>
        /// Returns true if the channelIndex specifies the stitched spectrum channel, otherwise false. 
        /// </summary>
        public bool IsStitchedChannel(ushort channelIndex)
        {
            // Any index at or beyond the interface's channel count counts as stitched, not just
            // one specific value.
            return channelIndex >= _deviceInterface.NumberOfChannels;
        }

        /// <summary>
        /// Returns the identifier of the requested channel. Can be used as shown on the device ChannelTab in the ThorlabsOSA application. 
        /// </summary>
        public string GetChannelIdentifier(ushort channelIndex)
        {
            // Stitched indices get the fixed "Stitched" name; any other index must be valid for
            // ChannelInterfaces or the lookup throws.
            if (this.IsStitchedChannel(channelIndex))
                return _stitchedIdentifier;
            
            /// Make the wavelengths to nearest 5nm
            string productChannelName = _deviceInterface.ChannelInterfaces[channelIndex].ChannelDescription.GetDetectorIdentifier();
            // The channel's wavenumber limits are converted to vacuum nanometres, and each end is
            // rounded to the nearest 5 nm with ties away from zero. For example, 1702.4 gives
            // 340.48 × 5 = 1700, and 1297.5 gives 259.5, rounded to 260, so 1300.
            double upperWavelengthRange = (((Int32)Math.Round(new NanometersVacuum().ConvertValueTo(new XAxisRange(_deviceInterface.ChannelInterfaces[channelIndex].AcquisitionSettings.MinimumWavenumber, _deviceInterface.ChannelInterfaces[channelIndex].AcquisitionSettings.MaximumWavenumber, new Wavenumbers()), double.MaxValue).High / 5.0, MidpointRounding.AwayFromZero)) * 5);
            double lowerWavelengthRange = (((Int32)Math.Round(new NanometersVacuum().ConvertValueTo(new XAxisRange(_deviceInterface.ChannelInterfaces[channelIndex].AcquisitionSettings.MinimumWavenumber, _deviceInterface.ChannelInterfaces[channelIndex].AcquisitionSettings.MaximumWavenumber, new Wavenumbers()), double.MaxValue).Low / 5.0, MidpointRounding.AwayFromZero)) * 5);
            // Result looks like "<detector id> 1300-1700 nm", with the lower bound first.
            return productChannelName + " " + lowerWavelengthRange.ToString() + "-" + upperWavelengthRange.ToString() + " nm";
        }

        /// <summary>
        /// Returns the identifier of the channel from the current display view. Can be used as shown on the device ChannelTab in the ThorlabsOSA application.
        /// </summary>
        public string GetDefaultChannelIdentifier(DisplayView displayView)
        {
            // Uses GetDefaultWriteChannel, so in this base this throws NotSupportedException
            // unless a subclass overrides it.
            ushort channelIndex = this.GetDefaultWriteChannel(displayView);
            return GetShortChannelIdentifier(channelIndex);
        }

        public string GetShortChannelIdentifier(ushort channelIndex)
        {
            if (this.IsStitchedChannel(channelIndex))
                return _stitchedIdentifier;
            // Only the detector identifier, without the wavelength span that GetChannelIdentifier
            // appends.
            return _deviceInterface.ChannelInterfaces[channelIndex].ChannelDescription.GetDetectorIdentifier();
        }

        public string GetWavelengthRange(ushort channelIndex)
        {
            // Indexes the local channel array, so a stitched index at or beyond its length throws
            // IndexOutOfRangeException.
            return this.OSAChannels[channelIndex].GetWavelengthRange();
        }

        public string[] GetOscilloscopeTriggerTypes()
        {

            // A new array is built on every call, so callers can change the returned array without
            // affecting later calls.
            string[] triggerType =
            {
                    "None",
                    "External",
                    "Active Trace",
                };

            return triggerType;
        }

        public string[] GetOscilloscopeTriggerEdges()
        {
            string[] triggerEdge =
            {
                    "Rising",
                    "Falling",
                };

            return triggerEdge;
        }
        /// <summary>
        /// Returns the minimum wavelength of the channels in the current acquisition settings (or what's specified by instrument head).
        /// </summary>
        public double MinimumWavelength()
        {
            // Reference channels are skipped. If every channel is a reference channel, the result
            // stays double.MaxValue.
            double minimumWavelengthAmongChannels = double.MaxValue;
            foreach (OSAChannelBase channel in _detectors)
            {
                if (!channel.IsReferenceChannel())
                {
                    // MinimumWavelength() is called twice for the winning channel: once to compare
                    // and once to store.
                    minimumWavelengthAmongChannels = (channel.MinimumWavelength() < minimumWavelengthAmongChannels) ? channel.MinimumWavelength() : minimumWavelengthAmongChannels;
                }
            }
            return minimumWavelengthAmongChannels;
        }

        /// <summary>
        /// Returns the maximum wavelength of the channels in the current acquisition settings (or what's specified by instrument head).
        /// </summary>
        public double MaximumWavelength()
        {
            // Starting from 0, not double.MinValue, means a device with only reference channels
            // reports 0 as its maximum.
            double maximumWavelengthAmongChannels = 0;
            foreach (OSAChannelBase channel in _detectors)
            {
                if (!channel.IsReferenceChannel())
                {
                    maximumWavelengthAmongChannels = (channel.MaximumWavelength() > maximumWavelengthAmongChannels) ? channel.MaximumWavelength() : maximumWavelengthAmongChannels;
                }
            }
            return maximumWavelengthAmongChannels;
        }

        /// <summary>
        /// Returns a dictionary constructed from key parts of the various status flags.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetDeviceInformation()
        {
            // Keys are added in display order; an initial capacity of 24 just avoids regrowth.
            Dictionary<string, string> deviceSpecificDisplayData = new Dictionary<string, string>(24);

            deviceSpecificDisplayData["Model"] = GetDeviceModel();

            deviceSpecificDisplayData["Serial"] = GetSerial();
            
            // Both wavelengths are formatted together. Row 0 is the minimum and row 1 the maximum,
            // with column 0 the number and column 1 the unit text.
            string[,] formattedMinMaxWavelengths = NumberFormat.FormatValuesSeparateUnit(new double[] { MinimumWavelength(), MaximumWavelength() }, new NanometersAir());

            deviceSpecificDisplayData["Minimum Wavelength"] = formattedMinMaxWavelengths[0, 0] + " " + formattedMinMaxWavelengths[0, 1];
            deviceSpecificDisplayData["Maximum Wavelength"] = formattedMinMaxWavelengths[1, 0] + " " + formattedMinMaxWavelengths[1, 1];
            deviceSpecificDisplayData["Calibration Date"] = GetCalibrationDate().ToShortDateString();

            deviceSpecificDisplayData["Firmware Version"] = GetFirmwareRevision();

            // Each environment entry appears only when its sensor exists, so the set of keys
            // varies between devices.
            if (TemperatureSensor().Exists)
                deviceSpecificDisplayData["Current Temperature"] = NumberFormat.FormatValue(TemperatureSensor().Value,TemperatureSensor().ValueUnit);

            if (PressureSensor().Exists)
                deviceSpecificDisplayData["Current Pressure"] = NumberFormat.FormatValue(PressureSensor().Value,PressureSensor().ValueUnit);

            if (HumiditySensor().Exists)
                deviceSpecificDisplayData["Current Humidity"] = NumberFormat.FormatValue(HumiditySensor().Value,HumiditySensor().ValueUnit);

            deviceSpecificDisplayData["Reference Locked"] = ReferenceLaserLocked ? "Yes" : "No";

            string tmp = "";
            // "OK" when the status holds no error messages. Otherwise each message from
            // GetInstrumentStatusString becomes one newline-terminated line, prefixed "Device:" or
            // "Channel n:".
            if (_status.Statuses.ErrorMessages.Count == 0) {
                tmp = "OK";
            }
            else {
                foreach (ErrorMessage errMsg in _status.GetInstrumentStatusString())
                {
                    if (errMsg.isDeviceMessage)
                    {
                        tmp += "Device: " + errMsg.errorString + "\n";
                    }
                    else
                    {
                        tmp += "Channel " + errMsg.channelIndex + ": " + errMsg.errorString + "\n";
                    }
                }
            }
            deviceSpecificDisplayData["Status"] = tmp;
            // These totals are summed across all channels on each call.
            deviceSpecificDisplayData["Interferogram Timeouts"] = TotalTimeoutNum.ToString();
            deviceSpecificDisplayData["Interferograms Acquired"] = NumberOfInterferogramsAcquired.ToString();
            deviceSpecificDisplayData["Motor Running"] = _deviceInterface.MotorRunning.ToString();
            // The alignment-beam line is added only for instruments that have a blocking aiming
            // beam, and its state is read from the instrument description, not from
            // IsBlockingAimingBeamOpen.
            if (_deviceInterface.InstrumentDescription.HasBlockingAimingBeam())
            {
                deviceSpecificDisplayData["Alignment Beam On"] = _deviceInterface.InstrumentDescription.IsBlockingAimingBeamOn() ? "Yes" : "No";
            }

            return deviceSpecificDisplayData;
        }

        /// <summary>
        /// Returns the health level of the instrument.
        /// </summary>
        public DeviceHealthLevel GetInstrumentHealth()
        {
            // Both status queries go through Status(), so they reflect the shared _status object
            // at the moment of the call.
            return Status().GetDeviceStatusLevel();
        }

        /// <summary>
        /// Gets the short status messages.
        /// </summary>
        public List<ErrorMessage> GetErrorMessage()
        {
            return Status().GetShortStatusString();
        }

        /// <summary>
        /// Returns the status information object. The same object is updated throughout the lifetime of the device object.
        /// </summary>
        public IDeviceStatus Status()
        {
            return _status;
        }

        /// <summary>
        /// Returns the firmware version of the instrument.
        /// </summary>
        public string GetFirmwareRevision()
        {
            return this._deviceInterface.InstrumentDescription.GetFirmwareVersion();
        }

        /// <summary>
        /// Will reset the device by rebooting it.
        /// </summary>
        public void ResetDevice()
        {
            // Only asks the interface to reboot; none of this object's running flags or counters
            // are reset here.
            _deviceInterface.RebootDevice();
        }

        /// <summary>
        /// Reset to default values.
        /// </summary>
        public void ResetToDefaultSettings()
        {
            // Every channel's acquisition settings go back to defaults, but auto-store options are
            // reset only through channel 0. With an empty array, that index throws
            // IndexOutOfRangeException.
            foreach (OSAChannelBase channel in _detectors)
            {
                channel.ChannelInterface.AcquisitionSettings.SetToDefault();

            }
            this._detectors[0].ChannelInterface.AutoStoreOptions.SetToDefault();
        }


        public DeviceStatus GetDeviceStatus()
        {
            // Always Idle regardless of _status; running state is available from
            // IsRunningAcquisition.
            return DeviceStatus.Idle;
        }


        #endregion

        #region Device Statuses

        /// <summary>
        /// The DeviceStatus attributes give each property a display name and unit; those marked
        /// Debug = true are flagged as debug values.
        /// </summary>
        [DeviceStatus("Number of spectra acquired", Unit.noUnit, Debug = true)]
        public uint NumberOfSpectraAcquired
        {
            get
            {
                // Backed by a volatile field, so each read returns the latest count written by
                // OnSuccessfulRetrieval.
                return _nSpectraAcquired;
            }
        }

        [DeviceStatus("Reference Laser Locked", Unit.noUnit)]
        public bool ReferenceLaserLocked
        {
            get
            {
                // Locked means a status exists, the reference is not warming up and the aiming
                // beam is not on; a missing status reads as not locked.
                return _status.Statuses != null &&
                       _status.Statuses.StatusFlags.refWarmup == false &&
                       _status.Statuses.StatusFlags.aimingBeamOn == false;
            }
        }

        [DeviceStatus("Atmospheric Pressure", Unit.hPa)]
        public double CurrentPressure
        {
            // Each environment value reads its sensor field directly, without the Exists check
            // that GetDeviceInformation applies.
            get { return _pressureSensor.Value; }
        }

        [DeviceStatus("Temperature", Unit.Celsius)]
        public double CurrentTemperature
        {
            get { return _temperatureSensor.Value; }
        }

        [DeviceStatus("Relative Humidity", Unit.percent)]
        public double CurrentRelativeHumidity
        {
            get { return _humiditySensor.Value; }
        }

        [DeviceStatus("Number of Time outs", Unit.noUnit, Debug = true)]
        public uint TotalTimeoutNum
        {
            get
            {
                // Sums every channel's timeout counter as uint on each read.
                uint total_timeout_num = 0;
                foreach (OSAChannelBase channel in _detectors)
                    total_timeout_num += channel.Status.TotalTimeoutNum;
                return total_timeout_num;
            }
        }

        [DeviceStatus("Number of interferograms acquired", Unit.noUnit, Debug = true)]
        public uint NumberOfInterferogramsAcquired
        {
            get
            {
                uint totalInterferogramsAcquired = 0;
                foreach (OSAChannelBase channel in _detectors)
                    totalInterferogramsAcquired += channel.Status.TotalInterferogramsAcquired;
                return totalInterferogramsAcquired;
            }
        }

        [DeviceStatus("Amount of data acquired from instrument", Unit.noUnit, Debug = true)]
        public double TotalDataAcquired_MB
        {
            get
            {
                // Megabyte totals are summed as double across all channels.
                double sum = 0;
                foreach (OSAChannelBase channel in _detectors)
                    sum += channel.Status.TotalDataAcquired_MBytes;
                return sum;
            }
        }
        #endregion



        public string DeviceLabel
        {
            // The label is fixed as empty and writes are discarded; ImplementsDeviceLabel
            // returning false tells callers not to rely on it.
            get { return string.Empty; }
            set {}
        }
        
        public bool ImplementsDeviceLabel
        {
            get {return false;}
        }

        public ISynchronousSpectrumCollection SynchronousSpectrumCollector
        {
            // A new collector wrapping this device is created on each access, so two reads give
            // independent collectors.
            get { return new SynchronousSpectrumCollection(this); }
        }

        /// <summary>
        /// Definition - @"The instrument head is currently placed in a controlled environment, please provide environment settings here." </summary>  
        public IEnvironmentMeasuringDevice ExternalEnvironmentSource { get; set; }
        /// <summary>
        /// Always true, so an external environment source may be attached at any time through
        /// ExternalEnvironmentSource.
        /// </summary>
        public bool AcceptsExternalEnvironmentMeasuringDevice { get { return true; } }

        public IDeviceSetupPanel GetDeviceSetupPanel()
        {
            IDeviceSetupPanel panel;
            // Any device that is not an OSA300Device, not only OSA200Device, gets the 20X panel
            // here.
            if (this is OSA300Device)
            {
                panel = new RalleLin.Devices.OSA30X.Configuration.OSADeviceSetupPanel();
            }
            else
            {
                panel = new RalleLin.Devices.OSA20X.Configuration.OSADeviceSetupPanel();
            }
            // The panel is registered with this device before it is returned.
            panel.RegisterDevice(this);
            return panel;
        }

        public IDeviceSetupPanel GetSmallDeviceSetupPanel()
        {
            if (this is OSA300Device)
            {
                RalleLin.Devices.OSA30X.Configuration.OSASmallDeviceSetupPanel panel = new RalleLin.Devices.OSA30X.Configuration.OSASmallDeviceSetupPanel();
                // Each call adds a new ModeChanged subscription, so every panel created stays
                // referenced by this device's event until it is unsubscribed.
                ModeChanged += panel.OnSettingsChanged;
                panel.RegisterDevice(this);
                return panel;
            }

            RalleLin.Devices.OSA20X.Configuration.OSASmallDeviceSetupPanel osa20XSmallPanel = new RalleLin.Devices.OSA20X.Configuration.OSASmallDeviceSetupPanel();
            
            ModeChanged += osa20XSmallPanel.OnSettingsChanged;
            osa20XSmallPanel.RegisterDevice(this);
            return osa20XSmallPanel;
        }

        public void ClearCollectedData()
        {
            // Every channel is cleared; the stitched spectrum on the interface is cleared only
            // when there is more than one channel.
            foreach (OSAChannelBase channel in this.Channels)
                channel.ClearCollectedData();

            if (this.NumberOfChannels > 1)
                _deviceInterface.ClearLastStitchedSpectrum();
        }

        public void ClearCollectedData(ushort channelIndex)
        {
            // A valid, non-null channel index clears that channel. Otherwise only the interface's
            // stitched index clears the stitched spectrum, and any other index is silently
            // ignored.
            if (channelIndex < this.Channels.Length && this.Channels[channelIndex] != null)
                this.Channels[channelIndex].ClearCollectedData();
            else if (channelIndex == _deviceInterface.GetStitchedSpectrumChannelIndex())
                _deviceInterface.ClearLastStitchedSpectrum();
        }

        public IDeviceSetupPanel GetSmallDeviceSetupPanel(bool isOscilloscopeMasterSwitchEnabled, UserExperienceLevel userExperienceLevel)
        {

            // Unlike the parameterless overload, this one accepts only OSA300Device and
            // OSA200Device and throws for anything else.
            if (this is OSA300Device)
            {
                RalleLin.Devices.OSA30X.Configuration.OSASmallDeviceSetupPanel oasOSASmallPanel = new RalleLin.Devices.OSA30X.Configuration.OSASmallDeviceSetupPanel(isOscilloscopeMasterSwitchEnabled, userExperienceLevel);
                // As in the other small-panel factory, each panel is subscribed to ModeChanged
                // before registration, and each call adds one more subscription.
                ModeChanged += oasOSASmallPanel.OnSettingsChanged;
                oasOSASmallPanel.RegisterDevice(this);
                return oasOSASmallPanel;
            }
            else if (this is OSA200Device)
            {
                RalleLin.Devices.OSA20X.Configuration.OSASmallDeviceSetupPanel osa20XSmallPanel = new RalleLin.Devices.OSA20X.Configuration.OSASmallDeviceSetupPanel(isOscilloscopeMasterSwitchEnabled);
                ModeChanged += osa20XSmallPanel.OnSettingsChanged;
                osa20XSmallPanel.RegisterDevice(this);
                return osa20XSmallPanel;
            }
            else
            {
                throw new ArgumentException("Failed to create device menu.");
            }
        }
        public int AcquisitionInterval
        {
            get { return _deviceInterface.AcquisitionSettings.AcquisitionInterval; }
            set
            {
                // Zero is accepted, while any negative value throws before the settings are
                // touched.
                if (value< 0)
                {
                    throw new ArgumentException("Cannot set the Acquisition Interval to a negative time value. ", "value");
                }
                value = Math.Max(value, 0);
                _deviceInterface.AcquisitionSettings.AcquisitionInterval = value;
            }
        }
        public Collection<IEnvironmentSensor> Sensor
        {
            // A new collection on every read, always with three entries in the order temperature,
            // pressure, humidity; entries can be null if a field is unset.
            get { return new Collection<IEnvironmentSensor> {_temperatureSensor, _pressureSensor, _humiditySensor}; }
        }

        /// <summary>
        /// Wired to each channel's OnSetExternalEnvironmentData, so channels can stamp their
        /// spectra with the external readings.
        /// </summary>
        private void SetExternalEnvironmentData(ISpectrum data)
        {
            if (data == null || ExternalEnvironmentSource == null)
                return;

            // External sensors are matched by unit code: Celsius temperature, hPa pressure, percent
            // humidity, the same codes the DeviceStatus attributes below use. Sensors that do not
            // exist or have other units are ignored.
            foreach (IEnvironmentSensor env in ExternalEnvironmentSource.Sensor)
            {
                if (env.Exists)
                {
                    // If two existing sensors share a unit, the one later in the collection
                    // overwrites the earlier value. Values are narrowed to float.
                    if (env.ValueUnit == Unit.Celsius)
                        data.ExternalTemperature = (float)env.Value;
                    else if (env.ValueUnit == Unit.hPa)
                        data.ExternalPressure = (float)env.Value;
                    else if (env.ValueUnit == Unit.percent)
                        data.ExternalRelativeHumidity = (float)env.Value;
                }
            }
        }

        /// <summary>
        /// Call this once after _detectors is filled; with a null array the loop throws. Calling it
        /// twice subscribes every handler twice, so each callback would run twice.
        /// </summary>
        public void RegisterChannels()
        {
            foreach (OSAChannelBase channel in _detectors)
            {
                // Channel events are routed to device methods: power-down requests, external
                // environment stamping, failure exceptions, mode changes and data-use notices.
                channel.PoweringDown += PoweringDown;
                channel.OnSetExternalEnvironmentData += SetExternalEnvironmentData;
                channel.OnThrowFailureException += ThrowFailureException;
                channel.NotifyDeviceOfModeChange += NotifyOfModeChange;
                channel.NotifyDeviceOfDataUse += NotifyOfDataUse;
            }
            // The interface callbacks are shared by spectrometer index; each handler filters out
            // messages for other spectrometers.
            _deviceInterface.OnSingleAcquisition += SingleAcquisitionCB;
            _deviceInterface.OnContinuousAcquisitionUpdate += ContinuousAcquisitionCB;
            _deviceInterface.OnAutoSetupProgress += OnAutoSettingsProgressCB;
            _deviceInterface.OnAutoSetupDone += OnAutoSettingsDoneCB;
        }

        /// <summary>
        /// Removes exactly the handlers RegisterChannels adds, one subscription each, so it must
        /// run on the same _detectors array to detach the channels.
        /// </summary>
        public void DeregisterChannels()
        {
            foreach (OSAChannelBase channel in _detectors)
            {
                channel.PoweringDown -= PoweringDown;
                channel.OnSetExternalEnvironmentData -= SetExternalEnvironmentData;
                channel.OnThrowFailureException -= ThrowFailureException;
                channel.NotifyDeviceOfModeChange -= NotifyOfModeChange;
                channel.NotifyDeviceOfDataUse -= NotifyOfDataUse;
            }
            _deviceInterface.OnSingleAcquisition -= SingleAcquisitionCB;
            _deviceInterface.OnContinuousAcquisitionUpdate -= ContinuousAcquisitionCB;
            _deviceInterface.OnAutoSetupProgress -= OnAutoSettingsProgressCB;
            _deviceInterface.OnAutoSetupDone -= OnAutoSettingsDoneCB;
        }
        #region Helpers

        /// <summary>
        /// Auto power-down is checked before listeners are told. Powering down cancels the
        /// acquisition and powers the spectrometer off, yet the spectrum event below is still
        /// raised for this channel.
        /// </summary>
        protected void NotifyOfRetrievedSpectrum(ushort channelIndex)
        {
            if (AutoPowerDown.IsTimeToPowerDown())
            {
                PowerDownDevice();
            }
            else if (AutoPowerDown.ShouldIssuePowerDownWarning())
            {
                IssuePowerDownWarning();
            }

            OnRetrievedSpectrum(this, new NewMeasurementEventArgs(this, channelIndex));
        }

        protected void NotifyOfRetrievedInterferogram(object obj, EventArgs ignored)
        {
            // Called both as an event handler and directly from OnSuccessfulRetrieval; any sender
            // that is not a channel is rejected.
            OSAChannelBase theChannel = obj as OSAChannelBase;
            if (theChannel == null)
            {
                throw new ArgumentException("Object notifying device of new interferogram is not a channel", "obj");
            }
            OnRetrievedInterferogram(this, new NewMeasurementEventArgs(this, theChannel.ChannelIndex));
        }

        protected void PowerDownDevice()
        {
            // The resource text is appended to "Model (Serial)" from ToString.
            string msg = ToString() + Resources.OSA200_MSG_IsUnusedWillPowerDown;
            NotifyOfPowerDownEvent(msg);
            PoweringDown();
        }

        protected void IssuePowerDownWarning()
        {
            // Remaining minutes are rounded up: 2.3 becomes 3 and gives "3 minutes", while 0.2
            // becomes 1 and gives "1 minute".
            int minutesLeft = (int)Math.Ceiling(AutoPowerDown.MinutesToPowerDown());

            StringBuilder sb = new StringBuilder(50);
            sb.Append(this.ToString());
            sb.Append(" is unused, the device will power down in ");
            // Only values above 1 take the plural; 1, and 0 if ever reached, use "minute".
            if (minutesLeft > 1)
            {
                sb.AppendFormat("{0:D} minutes", minutesLeft);
            }
            else
            {
                sb.AppendFormat("{0:D} minute", minutesLeft);
            }
            NotifyOfPowerDownEvent(sb.ToString());
        }

        protected void NotifyOfPowerDownEvent(string message)
        {
            PowerDownNotification(this, new MessageEventArgs(message));
        }
        #endregion

        #region IAutoPowerDownDevice Members

        public DateTime TimeStampOfLastAcquisition
        {
            get
            {
                // The interface's own last-acquisition time, as opposed to the two helper-tracked
                // timestamps below.
                return _deviceInterface.GetLastAcquisitionTimeStamp();
            }
        }
        public DateTime TimeStampOfLastUsedAcquisition
        {
            get
            {
                return AutoPowerDown.TimeStampOfLastUsedAcquisition;
            }
        }

        public DateTime TimeStampOfLastForcedAcquisition
        {
            get
            {
                return AutoPowerDown.TimeStampOfLastForcedAcquisition;
            }
        }

        public uint SleepTimeMinutes
        {
            get
            {
                // Each access constructs a new SystemSettings, so this class keeps no settings
                // instance of its own; reads and writes go through that type.
                return FTSSystem.InstrumentSleepTimeMinutes;
            }

            set
            {
                FTSSystem.InstrumentSleepTimeMinutes = value;
            }
        }

        /// <summary>
        /// Set to 10 in the constructor; the class only stores it here.
        /// </summary>
        public uint PowerDownHours { get; set; }
        #endregion

        /// <summary>
        /// Assigned in the constructor and used for every data-use notice and power-down check;
        /// replacing it changes all of these at once.
        /// </summary>
        internal IAutoPowerDownDeviceHelper AutoPowerDown { get; set; }
        private static SystemSettings FTSSystem
        {
            get
            {
                return new SystemSettings();
            }
        }

        public Series DeviceSerie { get { return (Series)_deviceInterface.GetInstrumentSeries(); } }

        public void NotifyOfDataUse(bool forceKeepAlive)
        {
            // forceKeepAlive is passed as true when an acquisition or auto setup starts, and
            // channels can forward their own calls here through NotifyDeviceOfDataUse.
            AutoPowerDown.NotifyOfDataUse(forceKeepAlive);
        }

        #region Acquisitions
        public bool PrepareForAcquisition()
        {
            // Every channel checks its settings first, even when an acquisition is already
            // running; the result then only reports whether a new start may proceed.
            foreach (OSAChannelBase channel in _detectors)
            {
                channel.CheckSettingsBeforeAcquisition();
            }
            return !this.IsRunningAcquisition();
        }

        public bool IsRunningAutoSetup()
        {
            return _status.AutoSetupRunning;
        }

        public void StartAutoSetupProcedure()
        {
            // An auto setup cannot start during an acquisition or another auto setup.
            if (IsRunningAcquisition() || IsRunningAutoSetup())
            {
                throw new InvalidOperationException("Cannot start an auto setup procedure while the device is running.");
            }
            // The setup-start event fires before the device is asked. On failure the flag stays
            // false and an exception follows, with data use already reported.
            NotifyOfSetupStart(DeviceSetupEventType.AutoSetup, Resources.OSA200_MSG_RunningAutoSetup);
            OperationResult result = _deviceInterface.RunAutoSetup();
            _status.AutoSetupRunning = result.Success;
            NotifyOfDataUse(true);
            if (result.Failure)
            {
                throw new Exception("Failed to start the auto setup procedure.");
            }
        }

        public void CancelAutoSetupProcedure()
        {
            // Does nothing when no auto setup is flagged. The flag itself is cleared only by
            // OnAutoSettingsDoneCB, not here.
            if (!IsRunningAutoSetup()) return;
            _deviceInterface.CancelAutoSetup();
        }

        /// <summary>
        /// Cancel the current acquisition series. Can be used to cancel both single and continuous acquisitions. 
        /// </summary>
        /// <returns>The error code from the cancellation of the acquisition.</returns>
        public int CancelAcquisition()
        {
            // Both single and continuous runs are stopped through StopContinuousAcquisition; local
            // state is reset whatever its result is.
            OperationResult result = _deviceInterface.StopContinuousAcquisition();
            _status.SingleAcquisitionRunning = false;
            _status.ContinuousAcquisitionRunning = false;
            _status.RemainingAcquisitions = -1;

            this.IntervalCounter.StopAcquisition();
            // Closes an open aiming-beam state and raises OnAcquisitionStopped before the status
            // is cleared with an all-zero message.
            NotifyUserThatAcquistionHasStopped();

            _status.UpdateInstrumentStatus(new OSACallbackMessage(_deviceInterface, 0, 0, 0, 0),true);
            return result.ReturnCode;
        }


        public int StartSingleAcquisition()
        {
            // While an acquisition runs, this returns the WAIT flag value as the code and does not
            // contact the device.
            if (!PrepareForAcquisition())
                return (int)FTSFlag.WAIT;
            OperationResult result = _deviceInterface.AcquireSingleSpectrum();
            // The running flag mirrors the device's answer, so a failed start leaves it false and
            // no start events are raised.
            _status.SingleAcquisitionRunning = result.Success;
            if (result.Success)
            {
                this.IntervalCounter.StartAcquisition();
                this.NotifyOfSingleAcquisitionStarted();
            }

            if (result.Success)
                NotifyOfDataUse(true);
            return result.ReturnCode;
        }

        private void OnAutoSettingsProgressCB(object sender, ContinuousProcessingCallbackWithMessageEventArgs args)
        {
            // Auto-setup callbacks are shared across spectrometers, so only messages for this
            // spectrometer index are handled.
            if (args.CallbackMessage.SpectrometerIndex != _deviceInterface.IndexOfSpectrometer) return;
            NotifyOfSetupProgress(DeviceSetupEventType.AutoSetup, args.Message);
        }

        private void OnAutoSettingsDoneCB(object sender, ContinuousProcessingCallbackWithMessageEventArgs args)
        {
            if (args.CallbackMessage.SpectrometerIndex != _deviceInterface.IndexOfSpectrometer) return;
            // The running flag is cleared before the setup-done event, so listeners that query
            // IsRunningAutoSetup see false.
            _status.AutoSetupRunning = false;
            NotifyOfSetupDone(DeviceSetupEventType.AutoSetup, args.Message);
        }

        protected virtual void SingleAcquisitionCB(object sender, ContinuousProcessingCallbackEventArgs args)
        {
            var callbackMessage = args.CallbackMessage;
            // The interface raises this for every spectrometer; only callbacks with this device's
            // index continue.
            if (callbackMessage.SpectrometerIndex != _deviceInterface.IndexOfSpectrometer) return; // Not for this object

            // A trigger timeout still counts as an acquired spectrum for progress, but skips the
            // status update, readout and stop check below.
            if (callbackMessage.LastErrorFlag == FTSFlag.DPA_OCT_TRIGGER_TIMEOUT)
            {
                this._intervalCounter.OnAcquiredSpectrum(_deviceInterface.IndexOfSpectrometer, callbackMessage.ChannelIndex);
                return;
            }
            // For any index other than 6, the index is used directly into _detectors to refresh
            // that channel's status from its interface.
            if (args.CallbackMessage.ChannelIndex != 6)
            {
                this._detectors[callbackMessage.ChannelIndex].Status.UpdateChannelStatus(this._detectors[callbackMessage.ChannelIndex].ChannelInterface);
            }


            // OnRetrieval runs before the flag dispatch, so _status already reflects this message,
            // and may have been cancelled, when the branches below run.
            this.OnRetrieval(callbackMessage);
            if (callbackMessage.LastErrorFlag == FTSFlag.CARRIAGE_RESET_START)
            {
                BeforeCarriageReset();
            }
            else if (FTSFlag.CARRIAGE_RESET_STOP == callbackMessage.LastErrorFlag)
            {
                AfterCarriageReset();
            }
            else if (FTSFlag.BLOCKING_AIMINGBEAM_ON == callbackMessage.LastErrorFlag)
            {
                BlockingAimingBeamOpened();
            }
            else if (FTSFlag.BLOCKING_AIMINGBEAM_OFF == callbackMessage.LastErrorFlag)
            {
                BlockingAimingBeamClosed();
            }
            else if (callbackMessage.LastErrorFlag != FTSFlag.OK && callbackMessage.LastErrorFlag != FTSFlag.ACQUISITION_TO_LOW_WARNING)
            {
                NotifyOfUnSuccessfulAcquisition(args);
            }
            else if (_status.SingleAcquisitionRunning)
            {
                bool isLastInSeries = false;
                // In a single series, the low-signal warning marks the final update, so
                // OnSuccessfulRetrieval stops the series after reading it.
                if (callbackMessage.LastErrorFlag == FTSFlag.ACQUISITION_TO_LOW_WARNING)
                {
                    isLastInSeries = true;
                }

                // Callbacks that report no updated data type are skipped, because
                // OnSuccessfulRetrieval throws for UpdateNone.
                if (callbackMessage.LastDataTypeUpdateFlag != AcquisitionUpdateFlag.UpdateNone)
                {
                    OnSuccessfulRetrieval(callbackMessage.LastDataTypeUpdateFlag, true /*single acquisition series*/,
                                          callbackMessage.ChannelIndex,
                                          isLastInSeries);
                }
            }

            // Checked after every callback for this spectrometer, so the stopped notification
            // fires on each callback that arrives while nothing is running.
            if (!IsRunningAcquisition())
            {
                NotifyUserThatAcquistionHasStopped();
            }
        }

        protected OperationResult ReadOutStitchedSpectrumFromDevice()
        {
            // The buffer is created on first use and reallocated only when the new length exceeds
            // its capacity; a shorter spectrum reuses the larger buffer.
            uint spectrumLength = _deviceInterface.GetLastStitchedSpectrumLength();
            if (_lastStitchedSpectrum == null)
            {
                _lastStitchedSpectrum = new FTSpectrum(spectrumLength, addX: true, addPhi: false);
            }
            if (_lastStitchedSpectrum.Capacity < spectrumLength)
            {
                _lastStitchedSpectrum.Allocate(spectrumLength, addX: true, addPhi: false);
            }
            // Data is written into the buffer's view in place, which is why LastStitchedSpectrum
            // hands out clones.
            return _deviceInterface.GetLastStitchedSpectrum(_lastStitchedSpectrum.ViewData());
        }
        public virtual void OnSuccessfulRetrieval(AcquisitionUpdateFlag updatedSpec, bool singleAcquisition, ushort channelIndex, bool isFinished)
        {
            if (updatedSpec == AcquisitionUpdateFlag.AcquiredPowerSpectrum)
            {
                // Each acquired power spectrum advances the interval counter, even if the readout
                // below fails.
                this._intervalCounter.OnAcquiredSpectrum(this._deviceInterface.IndexOfSpectrometer, channelIndex);
                // Only a single series ends here, and only when the caller marks the update as the
                // last; continuous callers always pass false.
                if (singleAcquisition && isFinished)
                {
                    _status.SingleAcquisitionRunning = false;
                    _status.ContinuousAcquisitionRunning = false;
                    _status.RemainingAcquisitions = -1;
                    this._intervalCounter.StopAcquisition();
                }
                // The spectrum count goes up before readout, so it also counts spectra whose
                // readout fails.
                _nSpectraAcquired++;

                // Listeners are notified, and auto power-down is checked, only when the channel's
                // readout succeeds.
                if (_detectors[channelIndex].ReadOutSpectrumFromDevice().Success)
                {
                    NotifyOfRetrievedSpectrum(channelIndex);
                }
            }
            else if (updatedSpec == AcquisitionUpdateFlag.AcquiredInterferogram)
            {
                if (_detectors[channelIndex].ReadOutInterferogramFromDevice().Success)
                {
                    NotifyOfRetrievedInterferogram(_detectors[channelIndex], EventArgs.Empty);
                }
            }
            else if (updatedSpec == AcquisitionUpdateFlag.AcquiredStitchedSpectrum)
            {
                // Do nothing...
            }
            else if (updatedSpec == AcquisitionUpdateFlag.RetrievedStitchedSpectrum)
            {
                // Do nothing...
            }
            else
            {
                // UpdateNone and any unknown flag end up here and throw.
                throw new ArgumentOutOfRangeException("updatedSpec", "Invalid value on acquisition update.");
            }
        }

        protected virtual void ContinuousAcquisitionCB(object sender, ContinuousProcessingCallbackEventArgs args)
        {
            // Same spectrometer filter as SingleAcquisitionCB.
            if (args.CallbackMessage.SpectrometerIndex != _deviceInterface.IndexOfSpectrometer) return; // Not for this object

            // Trigger timeouts are counted for progress and return early, skipping the
            // remaining-count and stop checks.
            if (args.CallbackMessage.LastErrorFlag == FTSFlag.DPA_OCT_TRIGGER_TIMEOUT)
            {
                this._intervalCounter.OnAcquiredSpectrum(_deviceInterface.IndexOfSpectrometer, args.CallbackMessage.ChannelIndex);
                return;
            }
            if (args.CallbackMessage.ChannelIndex != 6)
            {
                this._detectors[args.CallbackMessage.ChannelIndex].Status.UpdateChannelStatus(this._detectors[args.CallbackMessage.ChannelIndex].ChannelInterface);
            }

            this.OnRetrieval(args.CallbackMessage);
            if (FTSFlag.CARRIAGE_RESET_START == args.CallbackMessage.LastErrorFlag)
            {
                BeforeCarriageReset();
            }
            else if (FTSFlag.CARRIAGE_RESET_STOP == args.CallbackMessage.LastErrorFlag)
            {
                AfterCarriageReset();
            }
            else if (FTSFlag.BLOCKING_AIMINGBEAM_ON == args.CallbackMessage.LastErrorFlag)
            {
                BlockingAimingBeamOpened();
            }
            else if (FTSFlag.BLOCKING_AIMINGBEAM_OFF == args.CallbackMessage.LastErrorFlag)
            {
                BlockingAimingBeamClosed();
            }
            else if (IsBlockingAimingBeamOpen)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Information, "Aiming beam is opened, ignoring updated trace.");
                return;
            }
            else if (args.CallbackMessage.LastErrorFlag != FTSFlag.OK && args.CallbackMessage.LastErrorFlag != FTSFlag.ACQUISITION_TO_LOW_WARNING)
            {
                NotifyOfUnSuccessfulAcquisition(args);
            }
            else if (_status.ContinuousAcquisitionRunning ||
                   (args.CallbackMessage.Series == InstrumentSeries.OpticalSpectrumAnalyzer1X0 && args.CallbackMessage.LastErrorFlag == FTSFlag.OK) /* the OSA do not activate continuous acquisition mode*/ )
            {
                OnSuccessfulRetrieval(args.CallbackMessage.LastDataTypeUpdateFlag, false /*repeated acquisition*/,
                                          args.CallbackMessage.ChannelIndex, false);
            }

            // A positive RemainingAcquisitions is decremented only on low-signal-warning
            // callbacks, and -1 means unlimited. Starting with 3, three such callbacks give 2, 1,
            // 0, and at 0 both running flags clear.
            if (_status.RemainingAcquisitions > 0 &&
                args.CallbackMessage.LastErrorFlag == FTSFlag.ACQUISITION_TO_LOW_WARNING)
            {
                if (--this._status.RemainingAcquisitions == 0)
                {
                    _status.SingleAcquisitionRunning = false;
                    _status.ContinuousAcquisitionRunning = false;
                }
            }
            // As in the single callback, the stopped notification follows any callback for this
            // spectrometer that leaves no acquisition running.
            if (!IsRunningAcquisition())
            {
                NotifyUserThatAcquistionHasStopped();
            }
        }

        /// <summary>
        /// Start a series of continuous acquisitions that repeat until the application requests it to stop.
        /// Acquisitions are continuously acquired and published to registered listeners. 
        /// The acquisition rate can be controlled by setting the acquisition interval setting of the device.
        /// 
        /// After starting a continuous acquisition, the acquisition can by canceled by calling 
        /// CancelAcquisition().
        /// </summary>
        /// <returns>The error code from attempting to start the acquisition.</returns>
        public int StartContinuousAcquisition()
        {
            if (!PrepareForAcquisition())
                return (int)FTSFlag.WAIT;
            OperationResult result = _deviceInterface.StartContinuousAcquisition();
            // A refused start returns the WAIT flag value without touching the device.
            _status.ContinuousAcquisitionRunning = result.Success;
            // -1 marks the run as unlimited, so the decrement in ContinuousAcquisitionCB never
            // applies.
            _status.RemainingAcquisitions = -1;

            if (result.Success)
                NotifyUserThatContinuousAcquistionHasStarted();

            return result.ReturnCode;
        }

        /// <summary>
        /// Start a series of acquisitions that is constrained by a number of spectra that will be requested. 
        /// Acquisitions are continuously acquired and published to registered listeners. 
        /// The acquisition rate can be controlled by setting the acquisition interval setting of the device.
        /// 
        /// After starting a finite acquisition, the acquisition will automatically cancel after the number
        /// of measurements have been acquired.
        /// </summary>
        /// <returns>The error code from attempting to start the acquisition.</returns>
        public int StartContinuousAcquisition(int numberOfSpectraToAcquire)
        {
            if (!PrepareForAcquisition())
                return (int)FTSFlag.WAIT;
            // The count is cast to uint for the device.
            OperationResult retValue = _deviceInterface.StartContinuousAcquisition((uint)numberOfSpectraToAcquire);
            _status.ContinuousAcquisitionRunning = retValue.Success;
            if (retValue.Success)
            {
                this.NotifyUserThatContinuousAcquistionHasStarted();
                // The count is stored only after a successful start and after the start
                // notifications, so a failed start leaves the previous RemainingAcquisitions in
                // place.
                _status.RemainingAcquisitions = numberOfSpectraToAcquire;
            }

            return retValue.ReturnCode;
        }
        #endregion

        #region Get - methods

        public virtual ushort GetDefaultWriteChannel(DisplayView displayView)
        {
            // The base has no default channel; anything reaching this through
            // GetChannelIndexFromChannelIdentifer or GetDefaultChannelIdentifier throws unless a
            // subclass overrides it.
            throw new NotSupportedException();
        }

        protected static KeyValuePair<ButtonHideIdentifier, ButtonState> GenerateKeyValuePair(ButtonHideIdentifier identifier, ButtonState state)
        {
            // Small static helper that pairs a button identifier with its state.
            return new KeyValuePair<ButtonHideIdentifier, ButtonState>(identifier, state);
        }

        #endregion
    }
}
