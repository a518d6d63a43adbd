/*
 * Wraps one compact spectrograph driver with acquisition state, buffered parameters, calibration
 * sources and background operations that report through events. Setters only store values in
 * NamedAcquisitionParameter objects, and the Apply*Async methods push them to the driver just
 * before a measurement. Each operation claims the device through LoadModel, which moves
 * _runningType out of Idle and creates _runCancelation. Completion paths reach ReleaseOperation,
 * which writes the changes flagged in _changesRegistered and returns to Idle. Work runs in
 * NotifyTaskExecution wrappers held in _measurementTask or _settingFlagTask, whose
 * ExecutionChanged handlers raise result events and restart continuous acquisition.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.CodedAperture.Helpers;
using Thorlabs.CodedAperture.Helpers.Solver;
using Thorlabs.Deconvolution.Resampling;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;
using Thorlabs.ManagedClient.CompactSpectrograph.Data;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Ethernet;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.SharedUtils.RunTask;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Device 
{
    /// <summary>
    /// Core business logic for Spectrometer device
    /// </summary>
    public class SpectrometerCore : IDisposable
    {
        #region KEY OBJECTS AND STATES

            #region PUBLIC DEVICE natural and knownledge
            
                /// <summary>
                /// Device Series Identificator as provided by Spectrometer configurator
                /// </summary>
                public const string SeriesIdentifier = "MUN_COMPACT_SPECTROMETERS";            
                /// <summary>
                /// Builtin Channel Number in single device mode
                /// </summary>
                public const string ChannelIdentifier = "Master";       
                /// <summary>
                /// The prefix that allows to identify the device model
                /// </summary>
                public const string DeviceModel = "CCT ";
                /// <summary>
                /// The constructor splits the driver's DeviceId at the first occurrence of this
                /// separator: the text before it becomes the model and the text after it becomes
                /// the serial label.
                /// </summary>
                private const string DeviceModelSeparatorID = "-";
                //to check that instance have been disposed - valid HResult for OperationCanceledException and TaskCanceledException in .NET
                public const int OperationCanceledExceptionHResult = -2146233029;
                
                /// <summary>
                /// Name for empty model or label
                /// </summary>
                public const string UnknownDeviceName = "Unknown";
                /// <summary>
                /// These values fill WavelengthMin_nm and WavelengthMax_nm until
                /// DownloadLatestCalibration reads a real wavelength axis from the active
                /// correction.
                /// </summary>
                public const double DefaultSpectralRangeWavelengthStart = 200;
                public const double DefaultSpectralRangeWavelengthEnd = 1000;
                /// <summary>
                /// Sets how many decades the log view of GetAmplitudeData spans; DefaultLogOrder is
                /// 10 raised to this value, so 3 gives 1000.
                /// </summary>
                public const double DefaultYScaleLog = 3;
                public const double DefaultExcitationWavelength_nm = 785;
                /// <summary>
                /// Axis-length bound used by DownloadLatestCalibration: an axis longer than 100
                /// values and shorter than this bound makes the post-processing representation
                /// selectable.
                /// </summary>
                public const int SensorWidthThresholdForRepresentation = 1500;
                /// <summary>
                /// Starting value of OversamplingRate, which is handed to the resampler;
                /// SetOversamplingRate accepts only values above 2.
                /// </summary>
                public const int DefaultOversamplingRate = 64;
            
                #region INCERFACE REFERENCES AND EXTERNAL METHODS

                /// <summary>
                /// Performs every hardware call. The constructor requires it and throws on null,
                /// and Dispose disposes it.
                /// </summary>
                readonly ICompactSpectrographDriver _spectrometer;
                /// <summary>
                /// Multi-device helper. CheckOnlineStateAsync uses it to rescan devices, and the
                /// forced-disconnect logic uses it to switch this device by its ID.
                /// </summary>
                readonly StartupHelperCompactSpectrometer _controller;
                /// <summary>
                /// Upper bound for the device rescan in CheckOnlineStateAsync. It becomes a 300000
                /// ms timeout on the CancellationTokenSource there.
                /// </summary>
                static readonly TimeSpan MaxInitializationRun = TimeSpan.FromMinutes(5);
                
                #endregion

            #endregion
            
            #region DEVICE ON HOLD STATE

                /// <summary>
                /// Cancellation source of the current claim. LoadModel creates it when it leaves
                /// Idle, and ReleaseOperation disposes it and sets it to null.
                /// </summary>
                CancellationTokenSource _runCancelation;
                /// <summary>
                /// Falls back to CancellationToken.None when nothing holds a claim, so work started
                /// without LoadModel cannot be cancelled. Tasks read this property when they run,
                /// so they get the token of whichever claim is current at that moment.
                /// </summary>
                CancellationToken _currentCancellationToken => _runCancelation?.Token ?? CancellationToken.None;
            
                /// <summary>
                /// Model, serial label and full ID are parsed once in the constructor and stay
                /// fixed for the object's lifetime.
                /// </summary>
                readonly string _model;
                readonly string _label;
                readonly string _deviceId;
                readonly bool _isVirtual;

                /// <summary>
                /// Unique ID identifieng device within module, takes form as: Serial_Model_Label
                /// </summary>
                public string DeviceId => _deviceId;
                public string ModelName => _model;
                /// <summary>
                /// Returns the part of the device ID after the separator, not a value read from the
                /// hardware.
                /// </summary>
                public string SerialNumber => _label;

                public bool IsOpen => _spectrometer.IsOpen;
                public bool IsOffline => _spectrometer.IsOffline;
                /// <summary>
                /// Check that Spectrometer explicitly set to disconnected state (assume connected in other cases)
                /// </summary>
                public bool ForcedDisable => _forceDisconnect.Selection == 1;
                /// <summary>
                /// Use static stub device without interacting with hardware
                /// </summary>
                public bool IsVirtual => _isVirtual;
                /// <summary>
                /// Hardware identifier supplied by the constructor's caller; only the private
                /// setter writes it.
                /// </summary>
                public string ConnectedHardwareId { get; private set; }
                
                /// <summary>
                /// Flags for changes waiting to be written to device memory. Setters raise a flag,
                /// and WriteMadeChanges lowers each flag before it acts on it. The constructor
                /// seeds every key with false, so indexer writes always replace an existing entry.
                /// </summary>
                ConcurrentDictionary<TrackedChange, bool> _changesRegistered;
                /// <summary>
                /// Kinds of tracked change. The first three share a single configuration write in
                /// WriteMadeChanges. CustomBasePeaks and CustomAmpCoef each write their own
                /// correction table.
                /// </summary>
                enum TrackedChange
                {
                    ApplyUseAmplitudeCorrection,
                    ApplyCustomDispersion,
                    ApplyCustomAmplitude,                    
                    CustomBasePeaks,
                    CustomAmpCoef,
                    /// <summary>
                    /// WriteMadeChanges has no case for this kind, so a raised flag is only reset
                    /// to false there.
                    /// </summary>
                    AutoSaveMode
                }
                
            #endregion

            #region DEVICE NATURAL SETTINGS AND APPROPRIATE PARAMETERS

                /// <summary>
                /// Used by MakeSpectrumPostProcessing for the FFT and sliding-interpolation
                /// representations.
                /// </summary>
                readonly ILinearResample<double> _resampler;

                /// <summary>
                /// DownloadLatestCalibration updates both bounds from the first and last value of
                /// the active wavelength axis, and GetDeviceInformation rounds them inward for
                /// display.
                /// </summary>
                public double WavelengthMin_nm { get; private set; } = DefaultSpectralRangeWavelengthStart;
                public double WavelengthMax_nm { get; private set; } = DefaultSpectralRangeWavelengthEnd;

                /// <summary>
                /// Dispersion and amplitude correction that DownloadLatestCalibration loads for
                /// real devices. CalculateNewScale reads its polynomial, and DispersionAmplitude
                /// hands out clones of it.
                /// </summary>
                IInstrumentCorrection _dispersionAmplitude;

                readonly object _lockConnection = new object();
                /// <summary>
                /// Representation derived from the calibration axis. Once SetPostProcessing stores
                /// _customRepresent, that value takes priority in PostProcessing.
                /// </summary>
                TypeSpectrumRepresentation _defaultRepresent;
                TypeSpectrumRepresentation? _customRepresent;
                
                //in case of workflow failure when we have some inconsistend source stored in the memory as active
                ParamSpace? _applySourceDispersionCorrection, _applySourceAmplitudeCorrection;
                
                /// <summary>
                /// Passed into every NotifyTaskExecution this class creates. It may be null because
                /// the constructor argument defaults to null.
                /// </summary>
                readonly ILogger _loggerTl;
                /// <summary>
                /// Collects error messages for this device ID. WriteMadeChanges refuses to write
                /// while it holds any message.
                /// </summary>
                readonly ErrorController _errorMessages;
            
                //plugin internal vector
                public int OversamplingRate { get; set; } = DefaultOversamplingRate;
                /// <summary>
                /// With DefaultYScaleLog at 3 this is 1000. The log branch of GetAmplitudeData uses
                /// it both to size the offset and to divide the span.
                /// </summary>
                readonly double DefaultLogOrder = Math.Pow(10, DefaultYScaleLog);
                
                /// <summary>
                /// Reports the buffered selection, which may not be on the hardware yet; the driver
                /// receives it in ApplyExposureAsync.
                /// </summary>
                public float Exposure => _exposure.Selection;
                public float LimitExposureMin => _exposure.MinLimit;
                public float LimitExposureMax => _exposure.MaxLimit;
                
                public float HardwareAverage => _average.Selection;
                public float Gain => _gain.Selection;        
                public float BlackLevel => _offset.Selection;            
                /// <summary>
                /// Reads the driver directly, whereas InputTriggerAveNoWait and InputTriggerSlope
                /// report the buffered selections.
                /// </summary>
                public bool InputTrigger => _spectrometer.HwTriggerIn;
                public bool InputTriggerAveNoWait => _triggerInNoWait.Selection > 0;
                public bool InputTriggerSlope => _triggerInSlope.Selection > 0;
                public float OutputTrigger => _triggerOut.Selection;
                public bool Shutter => _shutter.Selection > 0;
                /// <summary>
                /// Reads the LED state from the driver rather than from the buffered _hwLED
                /// selection.
                /// </summary>
                public bool StatusLEDon => _spectrometer.LedIndicatorOn;

                /// <summary>
                /// Guards _ethernetSettingsLocal and _ethernetSettingsChanged, so a snapshot and
                /// the pending flag are taken and cleared in one step.
                /// </summary>
                readonly object _ethernetSettingsLock = new object();
                /// <summary>
                /// Local copy of the device's network settings. It is null until
                /// SyncEthernetSettingsFromSpectrometer succeeds and is set back to null after a
                /// rejected write, which makes SetEthernetSettings return false.
                /// </summary>
                IEthernetSettings _ethernetSettingsLocal;
                /// <summary>
                /// Raised by SetEthernetSettings when an accepted change waits to be written. It is
                /// cleared whenever a write snapshot is taken.
                /// </summary>
                bool _ethernetSettingsChanged;
                
                public float TemperatureElectronics => _spectrometer.TemperatureElectronics;
                /// <summary>
                /// Electronics temperature copied after a successful dark spectrum, so it records
                /// the conditions that dark was taken under.
                /// </summary>
                public float TemperatureDarkSpectrum { get; private set; }

                /// <summary>
                /// Built in the constructor because its upper bound comes from the driver's
                /// ClientLimitExposure; it starts at 10 with 0.01 as the lower bound.
                /// </summary>
                readonly NamedAcquisitionParameter _exposure;            
                /// <summary>
                /// Each parameter holds an operator selection and the value last confirmed on the
                /// hardware. Set* methods change the selection, and Apply*Async methods compare it
                /// with the device through CheckSelection and call ApplyCurrent after a successful
                /// write.
                /// </summary>
                readonly NamedAcquisitionParameter _average = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.HardwareAverage, 1, 1, 10000);
                readonly NamedAcquisitionParameter _gain = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.Gain, 3, 1, 5);            
                readonly NamedAcquisitionParameter _offset = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.Offset, 0, -300, 300);
                /// <summary>
                /// Switch-like parameters are bounded to 0 and 1 and count as on when their
                /// selection is above zero.
                /// </summary>
                readonly NamedAcquisitionParameter _triggerIn = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.TriggerIn, 0, 0, 1);
                readonly NamedAcquisitionParameter _triggerInNoWait = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.TriggerInAveNoWait, 0, 0, 1);
                readonly NamedAcquisitionParameter _triggerInSlope = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.TriggerInSlope, 0, 0, 1);
                readonly NamedAcquisitionParameter _triggerOut = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.TriggerOut, 0, -1000, 1000);
                readonly NamedAcquisitionParameter _shutter = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.Shutter, 1, 0, 1);
                readonly NamedAcquisitionParameter _hwLED = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.StatusLED, 1, 0, 1);
                /// <summary>
                /// A selection of 1 marks the device as disabled by the operator. ForcedDisable
                /// reads it, and the acquisition tasks pass it into CheckOnlineStateAsync.
                /// </summary>
                readonly NamedAcquisitionParameter _forceDisconnect = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.ForceDisconnect, 0, 0, 1);
            
                /// <summary>
                /// Free-text label returned by DeviceLabel and added to GetDeviceInformation when
                /// it is not empty.
                /// </summary>
                string _customLabel = string.Empty;
    
                /// <summary>
                /// Public delegate field that ApplyShutterAsync raises with the shutter state read
                /// back from the driver.
                /// </summary>
                public EventHandler<bool> ShutterChanged;

                public float SensorTemperature { get; private set; }
                public float SensoreTemperatureLatestDark { get; private set; }
                
                /// <summary>
                /// Follows the outcome of a successful UpdateDarkSpectrumAsync: true after a stored
                /// dark, false after a drop.
                /// </summary>
                public bool DarkSpectrumAcquired { get; private set; }
                public float DarkSpectrumExposure { get; private set; }
                /// <summary>
                /// Starts at 1 and is replaced by the driver's HwAverage after each stored dark.
                /// </summary>
                public int DarkSpectrumAverage { get; private set; } = 1;
                
                /// <summary>
                /// Follows a successful background update: true when a background was stored, false
                /// after a drop.
                /// </summary>
                public bool BackgroundSpectrumAcquired { get; private set; }
                public float BackgroundSpectrumExposure { get; private set; }
                public float SensorTemperatureLatestBackground { get; private set; }
                #endregion

        #endregion

        #region DEVICE PLUGIN INTERFACE

            #region SET SUPPORTED PARAMETERS

                /// <summary>
                /// Check that automatic post-processing is requied to enhance spectrum representation
                /// </summary>
                public bool ApplyAmplitudeCorrection
                {
                    // Reads and writes go straight to the driver. Only an actual change raises the
                    // ApplyUseAmplitudeCorrection flag, so setting the same value again schedules
                    // no write.
                    get => _spectrometer.UseAmplitudeCorrection;
                    set
                    {
                        if (_spectrometer.UseAmplitudeCorrection != value)
                        {
                            _spectrometer.UseAmplitudeCorrection = value;
                            // Nothing is written here. WriteMadeChanges picks up the flag on the
                            // next WriteOrScheduleMadeChanges call or when ReleaseOperation ends
                            // an operation.
                            _changesRegistered[TrackedChange.ApplyUseAmplitudeCorrection] = true;
                        }
                    }
                }
                
                /// <summary>
                /// A representation stored by SetPostProcessing overrides the calibration default
                /// from then on, because _customRepresent is only ever assigned a value.
                /// </summary>
                public TypeSpectrumRepresentation PostProcessing => _customRepresent ?? _defaultRepresent;
                /// <summary>
                /// GUI display allow selection of representation method
                /// </summary>
                public bool SelectablePostProcessing { set; get; }            

                /// <summary>
                /// Apply Correction to resampled spectrum according to provided wavelength axis
                /// </summary>
                public ParamSpace GetActiveSourceDispersionCorrection()
                {
                    // If the driver reports the active level while a source choice still waits to
                    // be written, the waiting source is returned instead. Example: after
                    // SetWavelengthCalibrationPoints during a running acquisition, custom is
                    // waiting and the driver has been moved to the active level, so this returns
                    // custom.
                    ParamSpace config = _spectrometer.ActiveSourceDispersionCorrection;
                    if (config == ParamSpace.kLevelActive && _applySourceDispersionCorrection != null)
                        return (ParamSpace)_applySourceDispersionCorrection;
                    
                    return config;
                }
                
                /// <summary>
                /// Apply Correction to Spectrum Intensity (to make Amplitude as close to actual power as possible)
                /// </summary>
                public ParamSpace GetActiveSourceAmplitudeCorrection()
                {
                    // Same rule as the dispersion getter: a waiting amplitude source replaces the
                    // active level the driver reports.
                    ParamSpace config = _spectrometer.ActiveSourceAmplitudeCorrection;
                    if (config == ParamSpace.kLevelActive && _applySourceAmplitudeCorrection != null)
                        return (ParamSpace)_applySourceAmplitudeCorrection;
                    
                    return config;
                }

                /// <summary>
                /// Active correction read from the driver. DownloadLatestCalibration stores it only
                /// when it carries a wavelength axis.
                /// </summary>
                public ISpectrumXY SpectrometerCorrection { get; private set; }
                /// <summary>
                /// Returns a clone so that callers can edit the copy without touching
                /// _dispersionAmplitude; the result is null when nothing is loaded.
                /// </summary>
                public IInstrumentCorrection DispersionAmplitude => ((ICloneable)_dispersionAmplitude)?.Clone() as IInstrumentCorrection;

                /// <summary>
                /// The last Spectrum acquired by Spectrometer 
                /// </summary>
                public ISpectrumXY LastSpectrumXY { get; private set; }
                
#endregion

                #region REDEFINABLE SETTINGS:
                public bool EthernetConnected => _spectrometer.EthernetConnected;
                public IEthernetSettings EthernetSettingsLocal => _ethernetSettingsLocal;
                /// <summary>
                /// Raised through OnFinishedUpdateEthernetSettings after the claim has been
                /// released, with a result code and message.
                /// </summary>
                public event EventHandler<OperationResultNotify> FinishedUpdateEthernetSettings;
                public event EventHandler<OperationResultNotify> FinishedRestoreFactory;
                public event EventHandler<OperationResultNotify> FinishedSoftReset;

                /// <summary>
                /// Raised with each published spectrum. In continuous mode it is also raised with
                /// null after a task error message, before the 3 second pause and restart.
                /// </summary>
                public event EventHandler<ISpectrumXY> OnSpectrumAcquired;
                /// <summary>
                /// Raised with true when a dark acquisition starts with UI status, and with false
                /// by AcquisitionBusyStopped when a terminated workflow finishes.
                /// </summary>
                public event EventHandler<bool> OnAcquisitionRunStartStop;
            
                public event EventHandler<OperationResultNotify> FinishedAcquireDarkSpectrum;
                public event EventHandler<OperationResultNotify> FinishedAcquireBackgroundSpectrum;
                
                #region HELPER PARAMETERS AND OBJECTS
                /// <summary>
                /// Cache of the wavelength axis for resampled spectra, reused by CalculateNewScale
                /// while the resampled length stays the same. It is emptied when the dispersion
                /// source changes, after a network update with reset, and whenever an online check
                /// runs with forced disconnect.
                /// </summary>
                double[] _resampledWavelengths = Array.Empty<double>();
                #endregion
                #endregion

            #region PREPARE AND PERFORM ACQUISITION

                /// <summary>
                /// Writes pending changes immediately only while no operation holds the device.
                /// Otherwise it returns false and leaves the flags raised, and ReleaseOperation
                /// writes them when the running operation ends. WriteMadeChanges also returns false
                /// when nothing is pending or errors are registered.
                /// </summary>
                public bool WriteOrScheduleMadeChanges()
                {
                     if (_runningType != RunningType.Idle)
                        return false;
                    return WriteMadeChanges();
                }
        
                /// <summary>
                /// True while a network change accepted by SetEthernetSettings waits to be written.
                /// EthernetSettingsTaskExecution follows every such write with a soft reset.
                /// </summary>
                public bool EthernetSettingsRequireSoftReset => _ethernetSettingsChanged;

                /// <summary>
                /// Claim kinds: Single and Continuous come from acquisitions and Settings from
                /// configuration actions. LoadModel grants a new claim only from Idle.
                /// </summary>
                enum RunningType
                {
                    Idle, Single, Continuous, Settings
                }

                /// <summary>
                /// Written under _lockRunning in LoadModel, ReleaseOperation, CancelAcquisition and
                /// ApplyTriggerInAsync. The IsRunning* queries read it without the lock.
                /// </summary>
                RunningType _runningType;

                readonly object _lockRunning = new object();

                #endregion

        #endregion

        /// <summary>
        /// Prepare and assign all passed objects to perform actions, no hardware interation takes in place
        /// </summary>
        /// <param name="spectrometer">Provider of the primitive operations with Spectrometer</param>
        /// <param name="controller">Provider for subsidiary operations with set of Spectrometers (makes interchange easier)</param>
        /// <param name="isVirtual">Check that spectrometer represented by simulator</param>
        /// <param name="hardwareId">Hardware (USB) identificator to ready spectrometer</param>
        /// <param name="logger">Store Spectrometer operating log</param>
        /// <exception cref="SpectrometerException">When cannot retrieve Name or Model from device ID</exception>
        public SpectrometerCore(ICompactSpectrographDriver spectrometer, ILinearResample<double> resampler, StartupHelperCompactSpectrometer controller, bool isVirtual, string hardwareId, ILogger logger = null)
        {
            // Controller and resampler are stored unchecked; only the driver is required.
            _controller = controller;
            _spectrometer = spectrometer ?? throw new SpectrometerException(CodeSpectrometerException.kInvalidArgument, "Cannot initialize plugin for empty device", new ArgumentNullException(nameof(spectrometer)));
            var id = spectrometer.DeviceId;
            _resampler = resampler;
            _isVirtual = isVirtual;
            _loggerTl = logger;
            
            //extract ID elements:
            string model = string.Empty, label = string.Empty;
            const string separator = DeviceModelSeparatorID;
            
            // Examples: "ABC-123" gives model "ABC" and label "123"; "A-B-C" splits at the first
            // separator into "A" and "B-C"; "-123" leaves the model empty and "ABC-" leaves the
            // label empty, and both of those throw below.
            if (id.Contains(separator))
            {
                var separatorIndex = id.IndexOf(separator);
                // A separator at index 0 leaves the model empty.
                if (separatorIndex > 0 && separatorIndex < id.Length)
                    model = id.Substring(0, separatorIndex);
            
                // Steps past the separator. When the separator is the last character, the index
                // equals the length and no label is taken.
                separatorIndex += separator.Length;
                if (separatorIndex < id.Length)
                    label = id.Substring(separatorIndex);
            }
            //SpecSensor device ID starts with Model
            else if (id.Contains("JETI"))
            {
                // An ID without the separator but containing this marker gets the marker as its
                // model, and everything from character index 5 as its label, skipping the marker
                // and one more character.
                model = "JETI";
                label = id.Substring(5);
            }
            
            // Any other ID format reaches these checks with empty strings and throws a
            // SpectrometerException naming the ID.
            if (string.IsNullOrEmpty(model))
                throw new SpectrometerException(CodeSpectrometerException.kInvalidArgument, $"Cannot extract Model name from given Spectrometer ID: {id}");

            if (string.IsNullOrEmpty(label))
                throw new SpectrometerException(CodeSpectrometerException.kInvalidArgument, $"Cannot extract Serial number from given Spectrometer ID: {id}");

            _deviceId = id;
            _model = model;
            _label = label;
            ConnectedHardwareId = hardwareId;
            // The error controller is keyed by the full ID, so messages are collected per device.
            _errorMessages = new ErrorController(_deviceId);
            // Every tracked change starts unset, so nothing is written until a setter raises a
            // flag.
            _changesRegistered = new ConcurrentDictionary<TrackedChange, bool>();
            _changesRegistered.TryAdd(TrackedChange.ApplyUseAmplitudeCorrection, false);
            _changesRegistered.TryAdd(TrackedChange.ApplyCustomDispersion, false);
            _changesRegistered.TryAdd(TrackedChange.ApplyCustomAmplitude, false);
            _changesRegistered.TryAdd(TrackedChange.CustomBasePeaks, false);
            _changesRegistered.TryAdd(TrackedChange.CustomAmpCoef, false);
            _changesRegistered.TryAdd(TrackedChange.AutoSaveMode, false);
            _exposure = new NamedAcquisitionParameter(NamedAcquisitionParameter.SupportedParameter.Exposure, 10, 0.01f, _spectrometer.ClientLimitExposure);
        }

        public override string ToString()
        {
            return "Plugin: " + _deviceId;
        }

        public void ExtractErrorMessages()
        {
            // Rebuilds the error state from the driver's latest error, its saturation and offline
            // flags, and the forced-disconnect selection.
            _errorMessages.ExtractErrorMessages(_spectrometer.LatestError, _spectrometer.IsSaturated, _spectrometer.IsOffline, ForcedDisable);            
        }

        public void RegisterErrorMessage(string message)
        {
            _errorMessages.RegisterErrorMessage(message);
        }

        /// <summary>
        /// Get a list of new error messages since last call.
        /// Each error message is returned only once. Previous error messages are discarded.
        /// </summary>
        /// <returns>Array of error messages</returns>
        public IEnumerable<ErrorCompactSpectrometer> ExtractErrorMessagesToDisplay()
        {
            return _errorMessages.ExtractErrorMessagesToDisplay();
        }

        #region DISPLAY AMPLITUDE
        /// <summary>
        /// Provides wavelengths for acquired amplitudes.
        /// </summary>
        /// <returns>Copy of the wavelength axis of the last spectrum</returns>
        public double[] GetWavelengthData()
        {
            // Returns null before any spectrum has been acquired; otherwise it returns a copy, so
            // callers cannot change the stored axis.
            if (LastSpectrumXY == null)
                return null;
            
            return (double[])LastSpectrumXY.Wavelength.Clone();            
        }
        
        /// <summary>
        /// Provides amplitudes for acquired wavelengths.
        /// </summary>
        /// <returns>Normalized amplitudes of the last spectrum</returns>
        public double[] GetAmplitudeData(bool logScale)
        {
            // Works on a clone of the last intensities, leaving LastSpectrumXY untouched. A
            // missing spectrum or intensity array gives null.
            var intensity = (double[])LastSpectrumXY?.Intensity?.Clone();
            if (intensity == null)
                return null;
            
            var maxIntensity = intensity.Max();
            var minIntensity = intensity.Min();
            // A spectrum whose maximum is zero or negative gives null instead of a scaled array.
            if (maxIntensity <= 0)
                return null;

            double[] newIntensity;
            // Log example with intensities 0, 10 and 1000. The offset is 1000/1000 = 1, the
            // minimum becomes -1 and the divisor becomes 1001/1000 = 1.001. So 0 maps to about
            // -0.0004, 10 to log10(11/1.001) ≈ 1.04 and 1000 to exactly 3, spanning
            // DefaultYScaleLog decades.
            if (logScale)
            {
                //auto-scaling y-axis, offseting graph to possitive mode, also used: Gamma correction
                var logOffset = (maxIntensity - minIntensity) / DefaultLogOrder;
                // Lowering the minimum by a thousandth of the span keeps even the smallest
                // intensity above zero before the logarithm is taken.
                minIntensity -= logOffset;
                maxIntensity -= minIntensity;
                maxIntensity /= DefaultLogOrder;
                newIntensity =
                    intensity.Select(x => Math.Log10((x - minIntensity) / maxIntensity))
                        .ToArray();
            }
            else
            {
                // The linear branch maps the minimum to 0 and the maximum to 1; intensities 0, 10
                // and 1000 become 0, 0.01 and 1.
                maxIntensity -= minIntensity;
                newIntensity =
                    intensity.Select(x => (x - minIntensity) / maxIntensity)
                        .ToArray();
            }
            
            return newIntensity;
        }

        #endregion      

        #region READ NACTIVE OBJECTS STATE

        /// <summary>
        /// Searches three sources in turn for base peaks: the active dispersion level, then custom,
        /// then factory, each paired with the factory amplitude level. It converts the first
        /// non-empty list and returns null when none has peaks.
        /// </summary>
        public List<PixelWavelengthData> GetWavelengthCalibrationPoints()
        {
            #region VARIABLE HELPER METHOD
            
                // Shared by the two local functions: Run stores the peak list it accepts, and
                // ReadSettings converts that list.
                List<KeyValuePair<double, double>> peaks = null;
                    
                bool Run(IInstrumentCorrection local)
                {                
                    if (local != null && local.DispersionBasePeaks != null && local.DispersionBasePeaks.Count > 0)
                    {
                        peaks = local.DispersionBasePeaks;
                        return true;
                    }

                    return false;
                }            

                List<PixelWavelengthData> ReadSettings()
                {
                    if (peaks == null || peaks.Count < 1)
                        return null;

                    // Pixel keys are cast to int, which truncates fractional pixels; for example,
                    // 512.7 becomes 512.
                    return peaks.Select(peak => new PixelWavelengthData((int)peak.Key, peak.Value)).ToList();
                }
                #endregion

            if (Run(_spectrometer.GetDispersionAndAmplitudeCorrection(ParamSpace.kLevelActive, ParamSpace.kLevelFactory)))
               return ReadSettings();

            //try another source
            if (Run(_spectrometer.GetDispersionAndAmplitudeCorrection(ParamSpace.kLevelCustom, ParamSpace.kLevelFactory)))
                return ReadSettings();
            if (Run(_spectrometer.GetDispersionAndAmplitudeCorrection(ParamSpace.kLevelFactory, ParamSpace.kLevelFactory)))
                return ReadSettings();

            return null;
        }

        public IReadOnlyDictionary<int, double> GetHotPixelsWavelengths()
            => _spectrometer.GetHotPixelsWavelengths();
        #endregion

        #region LOCAL ADJUSTMENT OF INSTRUMENT CORRECTION

        /// <summary>
        /// Fits and validates a new dispersion on a clone, hands it to the driver as the local
        /// correction, raises CustomBasePeaks, tries to write and then selects the custom source.
        /// It returns true even when the write is deferred, with issue explaining the deferral, and
        /// false with a reason on any failure.
        /// </summary>
        public bool SetWavelengthCalibrationPoints(List<PixelWavelengthData> points, out string issue)
        {
            try
            {
                if (!CalculateCustomDispersionCorrection(points, out var local, out issue) || local == null)
                {
                    // Puts a general line in front of the detailed reason returned by
                    // CalculateCustomDispersionCorrection.
                    issue = "Cannot calculate Custom Dispersion Correction from provided Peaks data.\n" + issue;
                    return false;
                }

                if (_spectrometer.SetLocalDispersionCorrection(local))
                    _changesRegistered[TrackedChange.CustomBasePeaks] = true;
                else
                {
                    issue = $"Cannot activate Local Dispersion Correction Settings in Spectrometer Configuration";
                    return false;
                }
                
                // An immediate write clears issue. A deferred write leaves a notice that the data
                // will be written when the running operation releases the device.
                if (WriteOrScheduleMadeChanges())
                    issue = string.Empty;
                else
                    issue = $"Dispersion Correction Settings were applied for current session \nand scheduled for writing into internal memory.\nBufferred data will be written into Device Memory on finish of current operation.";

                // Runs after the peak write so that the custom source is selected and the
                // calibration reloaded. This raises ApplyCustomDispersion and can lead to a second
                // write.
                SetApplySourceDispersionCorrection(ParamSpace.kLevelCustom);
                return true;
            }
            catch (Exception issueException)
            {
                // Joins the exception message and its inner message so the caller sees both.
                issue = $"{issueException.Message}\n{issueException.InnerException?.Message}";
                return false;
            }
        }

        /// <summary>
        /// Fits a fourth-order polynomial from pixel to wavelength, evaluates it over every sensor
        /// pixel and stores the peaks, coefficients and evaluated axis in a clone of the current
        /// correction. A later failed check can leave local holding the unmodified clone, so
        /// callers must rely on the return value.
        /// </summary>
        bool CalculateCustomDispersionCorrection(List<PixelWavelengthData> points, out IInstrumentCorrection local, out string issue)
        {
            local = null;
            issue = string.Empty;
            const uint polynomialOrder = 4;
            // Five points is the minimum for the five coefficients of a fourth-order fit; 127 is
            // the upper bound on the number of points.
            const int minPoints = (int)polynomialOrder + 1, maxPoints = 127;

            if (points is null)
            {
                issue = $"Empty collection of Calibration points is provided.\n" +
                  $"Please define at least {minPoints} Peaks";
                return false;

            }
            var pointCount = points.Count;
            
            if (pointCount < minPoints)
            {
                issue = $"Too small amount of Calibration points.\n" +
                  $"Please define at least {minPoints} Peaks";
                return false;
            }
            if (pointCount > maxPoints)
            {
                issue = $"Too large amount of Calibration points.\n" +
                  $"Please reduce to maximum {maxPoints} Peaks";
                return false;
            }

            // DispersionAmplitude returns a clone, so the steps below never alter the loaded
            // correction.
            local = DispersionAmplitude;
            if (local == null)
            {
                issue = "Source dataset is null.";
                return false;
            }
            // The sensor width sets how many pixels the fitted polynomial is evaluated for.
            var sensorWidth = (int)local.SensorWidth;
            var basePeaks = new List<KeyValuePair<double, double>>();
            var column = new double[pointCount];
            var vector = new double[pointCount];
            
            try
            {    
                // Each point goes both into the stored base peaks, with the pixel as key and the
                // wavelength as value, and into the least-squares input arrays.
                for (var index = 0; index < pointCount; index++)
                {
                    var pair = points[index];
                    basePeaks.Add(new KeyValuePair<double, double>(pair.Pixel, pair.Wavelength));
                    column[index] = pair.Pixel;
                    vector[index] = pair.Wavelength;
                }

                //Calculate the Dispersion Correction coefficients:
                var polynomial = Interpolation.FitPolynomial(column, vector, polynomialOrder, default(LeastSquaresSolvers));
                // A fourth-order fit must return at least five coefficients; fewer means no usable
                // polynomial was produced.
                if (polynomial == null || polynomial.Count() < minPoints)
                {
                    issue = "Cannot recalculate dispersion Correction Polynomial Coefficients.";
                    return false;
                }
                
                //replace wavelengths for the defined pixels with given values:
                var pixels = TypeSpectralRangeScale.PopulateScale_Double(0, sensorWidth - 1);
                // Evaluates the fit at every pixel from 0 to sensorWidth - 1, giving the full
                // wavelength axis.
                var result = Interpolation.ApplyPolynom(polynomial, pixels);
                // A single zero or negative wavelength anywhere on the axis rejects the fit.
                if (result == null || !result.Any() || result.Any(x => x <= 0))
                {
                    issue = "Negative and zero values are not allowed in Dispersion Correction.";
                    return false;
                }

                // Compares each value with the next one. An equal or smaller neighbour fails, so a
                // flat stretch such as 400.5, 400.5 is rejected just like a reversal.
                if (result.Zip(result.Skip(1), (prev, next) => next > prev).Any(isAscending => !isAscending))
                {
                    issue = "Dispersion Correction Scale is not ascending ordered.";
                    return false;
                }
                
                // Only a fit that passed every check replaces the peaks, coefficients and axis in
                // the clone.
                local.DispersionBasePeaks = basePeaks;
                local.DispersionCorrectionCoefficients = polynomial.ToArray();
                local.DispersionCorrection = result.ToArray();
                return true;
            }
            catch (Exception e)
            {
                issue = e.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Switches dispersion back to the factory source. It returns true both when the switch is
        /// written at once and when it is deferred, with issue describing the deferral; only an
        /// exception gives false.
        /// </summary>
        public bool SetFactoryDispersionCorrection(out string issue)
        {
            try
            {
                if (SetApplySourceDispersionCorrection(ParamSpace.kLevelFactory))
                    issue = string.Empty;
                else
                    issue =
                        $"Dispersion Correction Settings were applied for current session \nand scheduled for writing into internal memory.\nBufferred data will be written into Device Memory on finish of current operation.";

                return true;
            }
            catch (Exception issueException)
            {
                issue = $"{issueException.Message}\n{issueException.InnerException?.Message}";
                return false;
            }
        }

        /// <summary>
        /// request to write change to the internal memory and apply activation of new setting
        /// </summary>
        /// <param name="target"></param>
        /// <returns>check success in saving changes (modified sets are actual for both cases)</returns>
        bool SetApplySourceDispersionCorrection(ParamSpace target)
        {
            //let's automatically reset the current resampling as it becomes invalid:
            _resampledWavelengths = Array.Empty<double>();
            // For a real target the driver source always changes. For the active level, which the
            // deferral path uses, it changes only when no source waits or custom waits. Example: a
            // factory request during an acquisition sets the driver to factory, stores factory as
            // waiting, and the recursive active call leaves the driver on factory. A custom
            // request instead ends with the driver on the active level and custom waiting.
            if (target != ParamSpace.kLevelActive || _applySourceDispersionCorrection is null || _applySourceDispersionCorrection == ParamSpace.kLevelCustom)
                _spectrometer.ActiveSourceDispersionCorrection = target;
            
            // Reloads the correction right after the source change, so the wavelength range and
            // SpectrometerCorrection follow the new source.
            DownloadLatestCalibration();
            // The active level only refreshes the calibration: it raises no flag and does not
            // recurse, which is what ends the recursion below.
            if (target != ParamSpace.kLevelActive)
            {
                _changesRegistered[TrackedChange.ApplyCustomDispersion] = true;

                // If the write cannot happen now, the target is remembered and the method calls
                // itself with the active level. The getters and DownloadLatestCalibration then
                // work from the remembered source.
                if (!WriteOrScheduleMadeChanges())
                {
                    //if cannot write changes into spectrometer we need to remeber that
                    _applySourceDispersionCorrection = target;
                    SetApplySourceDispersionCorrection(ParamSpace.kLevelActive);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Schedule to apply custom Amplitude Curvature. Correction will be either changed in device memory at the end of acquisition or applied directly according to its current state.
        /// </summary>
        /// <param name="curvature">QE curvature provided; if null or incompatible in size with the base configuration value, exception will be returned in output parameter</param>
        /// <param name="issue">Description of issue occurred</param>
        /// <returns>check that custom Dispersion has been applied right after the request command, otherwise Correction will set scheduled for applying in internal memory</returns>
        public bool SetCustomAmplitudeCorrection(double[] curvature, out string issue)
        {
            // Replaces the amplitude curve in a cloned correction, hands it to the driver as the
            // local amplitude correction, schedules the write and selects the custom amplitude
            // source. True means the curve is active for this session; issue notes a deferred
            // write.
            try
            {
                var requestCoefNum = curvature?.Length ?? 0;
                if (curvature is null || requestCoefNum < 1)
                {
                    issue = $"Invalid dataset";
                    return false;
                }
                // Works on a copy, so the loaded correction stays unchanged until the driver
                // accepts the new curve.
                var local = ((ICloneable)DispersionAmplitude)?.Clone() as IInstrumentCorrection;
                var sensorWidth = local != null ? local.SensorWidth : 0;
                // The curve needs exactly one value per pixel. With no correction loaded the width
                // is 0, so this mismatch message is returned before the null check below.
                if (requestCoefNum != sensorWidth)
                {
                    issue = $"Amount of points in custom Amplitude Correction Curvature: {requestCoefNum} - does not match amount of pixels in the Spectrometer: {sensorWidth}";
                    return false;
                }

                if (local is null)
                {
                    issue = "Internal buffer is null";
                    return false;
                }
                
                local.AmplitudeCorrection = curvature;
                if (_spectrometer.SetLocalAmplitudeCorrection(local))
                    _changesRegistered[TrackedChange.CustomAmpCoef] = true;
                else
                {
                    issue = $"Cannot activate Local Amplitude Correction Settings in Spectrometer Configuration";
                    return false;
                }

                if (WriteOrScheduleMadeChanges())
                    issue = string.Empty;
                else   
                    issue = $"Amplitude Correction Settings were applied for current session \nand scheduled for writing into internal memory.\nBufferred data will be written into Device Memory on finish of current operation.";

                // The source switch comes after the write attempt for the curve, in the same order
                // as the dispersion flow.
                SetApplySourceAmplitudeCorrection(ParamSpace.kLevelCustom);            
                return true;
            }
            catch (Exception issueException)
            {
                issue = $"{issueException.Message}\n{issueException.InnerException?.Message}";
                return false;
            }            
        }

        /// <summary>
        /// Amplitude counterpart of SetFactoryDispersionCorrection, with the same meaning for its
        /// return value and issue.
        /// </summary>
        public bool SetFactoryAmplitudeCorrection(out string issue)
        {
            try
            {            
                if (SetApplySourceAmplitudeCorrection(ParamSpace.kLevelFactory))
                    issue = string.Empty;
                else
                    issue = $"Amplitude Correction Settings were applied for current session \nand scheduled for writing into internal memory.\nBufferred data will be written into Device Memory on finish of current operation.";

                return true;          
            }
            catch (Exception issueException)
            {
                issue = $"{issueException.Message}\n{issueException.InnerException?.Message}";
                return false;            }            
        }
        
        /// <summary>
        /// Amplitude counterpart of SetApplySourceDispersionCorrection; it does not touch the
        /// resampled axis cache. A custom target always sets the driver. Other targets set it only
        /// when no source waits or custom waits, so a factory request deferred during an
        /// acquisition keeps the driver on factory through the recursive active call.
        /// </summary>
        bool SetApplySourceAmplitudeCorrection(ParamSpace target)
        {
            if (target == ParamSpace.kLevelCustom || _applySourceAmplitudeCorrection is null || _applySourceAmplitudeCorrection == ParamSpace.kLevelCustom)
                _spectrometer.ActiveSourceAmplitudeCorrection = target;
            
            DownloadLatestCalibration();
            if (target != ParamSpace.kLevelActive)
            {
                _changesRegistered[TrackedChange.ApplyCustomAmplitude] = true;

                // On deferral the target is stored and the method re-enters with the active level,
                // as in the dispersion method.
                if (!WriteOrScheduleMadeChanges())
                {
                    //if cannot write changes into spectrometer we need to remeber that
                    _applySourceAmplitudeCorrection = target;
                    SetApplySourceAmplitudeCorrection(ParamSpace.kLevelActive);
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Refresh spec calibration
        /// </summary>
        /// <returns></returns>
        bool DownloadLatestCalibration()
        {
            // Reads the correction for the current sources, then the active axis, and publishes
            // the range and representation flags. Any exception is registered as an error message
            // and reported as false.
            try
            {
                // Virtual devices skip this read, so _dispersionAmplitude keeps its previous
                // value, which is null unless set earlier.
                if (!_isVirtual)
                {
                    ParamSpace dispersionConfigSource = _spectrometer.ActiveSourceDispersionCorrection;
                    // While a factory choice waits to be written and the driver still reports the
                    // active level, the factory tables are read, so the session already uses them.
                    if (dispersionConfigSource == ParamSpace.kLevelActive && _applySourceDispersionCorrection != null && _applySourceDispersionCorrection.Value == ParamSpace.kLevelFactory)
                        dispersionConfigSource = ParamSpace.kLevelFactory;

                    ParamSpace amplitudeConfigSource = _spectrometer.ActiveSourceAmplitudeCorrection;
                    if (amplitudeConfigSource == ParamSpace.kLevelActive && _applySourceAmplitudeCorrection != null && _applySourceAmplitudeCorrection.Value == ParamSpace.kLevelFactory)
                        amplitudeConfigSource = ParamSpace.kLevelFactory;

                    _dispersionAmplitude = _spectrometer.GetDispersionAndAmplitudeCorrection(dispersionConfigSource, amplitudeConfigSource);
                }
                // Read for virtual and real devices alike.
                var correctionCfg = _spectrometer.GetActiveDispersionAndAmplitudeCorrection();
                // Without a wavelength axis, the range, representation and SpectrometerCorrection
                // keep their previous values.
                if (correctionCfg?.Wavelength != null)
                {
                    WavelengthMin_nm = correctionCfg.Wavelength[0];
                    WavelengthMax_nm = correctionCfg.Wavelength.LastOrDefault();
                    // Both bounds are exclusive. A 1024-value axis makes the representation
                    // selectable; axes of 100, 1500 or 2048 values do not.
                    SelectablePostProcessing = correctionCfg.Wavelength.Length > 100 && correctionCfg.Wavelength.Length < SensorWidthThresholdForRepresentation;
                    _defaultRepresent = correctionCfg.Wavelength.Length > SensorWidthThresholdForRepresentation ? TypeSpectrumRepresentation.Raw : TypeSpectrumRepresentation.Raw; //switched all to raw intensities!
                    SpectrometerCorrection = correctionCfg;
                }
                return true;
            }
            catch (Exception e)
            {
                RegisterErrorMessage(e.Message);

                return false;
            }
        }
        #endregion        

        #region SYNCHRONIZE STATES

        /// <summary>
        /// Ends the current claim. It first mirrors saturation and connection state into the error
        /// controller. Then, only if an operation is running, it writes pending changes and returns
        /// to Idle. When already idle it only updates those states, so repeated completion calls
        /// change nothing else.
        /// </summary>
        void ReleaseOperation()
        {
            _errorMessages.SetSaturationState(_spectrometer.IsSaturated);
            _errorMessages.SetConnectionState(_spectrometer.IsOffline, ForcedDisable);

            lock (_lockRunning)
            {
                if (_runningType == RunningType.Idle)
                    return;
                
                // The write happens while the lock is held and before the state returns to Idle,
                // so LoadModel cannot grant a new claim during it.
                WriteMadeChanges();
                
                _runningType = RunningType.Idle;
                if (_runCancelation != null)
                {
                    _runCancelation.Dispose();
                    _runCancelation = null;
                }
            }
        }

        /// <summary>
        /// Synchronize state of plugin inteface and internal objects when device seems to be in active and ready state
        /// </summary>
        public void Activate()
        {
            // Records the hardware's present values in each parameter through ApplyCurrent, so
            // later CheckSelection calls compare against the real device state. It then refreshes
            // errors and calibration, and real devices also reread their network settings.
            _exposure.ApplyCurrent(_spectrometer.ManualExposure);
            _gain.ApplyCurrent(_spectrometer.ManualGain);
            _offset.ApplyCurrent(_spectrometer.ManualOffset);
            _triggerIn.ApplyCurrent(_spectrometer.HwTriggerIn ? 1 : 0);
            _triggerInNoWait.ApplyCurrent(_spectrometer.HwTriggerInAveNoWait ? 1 : 0);
            _triggerInSlope.ApplyCurrent(_spectrometer.HwTriggerInSlope ? 1 : 0);
            _triggerOut.ApplyCurrent(_spectrometer.HwTriggerOutDelayMs);
            _shutter.ApplyCurrent(_spectrometer.ShutterOpen ? 1 : 0);
            _hwLED.ApplyCurrent(_spectrometer.LedIndicatorOn ? 1 : 0);
            _forceDisconnect.ApplyCurrent(_spectrometer.IsOffline ? 1 : 0);
            
            ExtractErrorMessages();
            DownloadLatestCalibration();

            if (!IsVirtual)
            {
                SyncEthernetSettingsFromSpectrometer();              
            }            
        }

        /// <summary>
        /// Writes all raised changes synchronously by blocking on the driver tasks. It returns
        /// false when nothing is pending or errors are registered. It returns true once the writes
        /// have been attempted, even if a driver call returned false. An exception is registered as
        /// an error and gives false.
        /// </summary>
        bool WriteMadeChanges()
        {
            CancellationToken cancellationToken;
            // The snapshot is taken first, so flags raised by other threads during the loop stay
            // for the next call.
            var changes = _changesRegistered.Where(kvp => kvp.Value).ToList();
            if (!changes.Any())
                return false;

            // While errors exist the flags stay raised, so the write is tried again on a later
            // call.
            if (_errorMessages.HasErrorMessages())
                return false;
            
            try
            {
                var hasActivationCall = false;
                cancellationToken = CancellationToken.None;

                foreach (var kvp in changes)
                {
                    var change = kvp.Key;
                    // Each flag is lowered before its write, so a write that fails is not retried.
                    // After an exception, flags not yet reached in the loop stay raised.
                    _changesRegistered[change] = false;                    
                    switch (change)
                    {                   
                    case TrackedChange.ApplyUseAmplitudeCorrection:
                            // The three activation changes share one configuration write. After a
                            // call that returns true, later activation flags in the same pass are
                            // only lowered; after a false result, the next activation flag tries
                            // the write again.
                            if (!hasActivationCall)
                            {
                                var task = Task.Run(async () => await _spectrometer.WriteLocalConfigurationAsync(cancellationToken));
                                task.Wait();
                                hasActivationCall = task.Result;
                            }
                            break;
                        case TrackedChange.ApplyCustomDispersion:
                            if (!hasActivationCall)
                            {
                                var task = Task.Run(async () => await _spectrometer.WriteLocalConfigurationAsync(cancellationToken));
                                task.Wait();
                                hasActivationCall = task.Result;
                            }
                            break;
                        case TrackedChange.ApplyCustomAmplitude:
                            if (!hasActivationCall)
                            {
                                var task = Task.Run(async () => await _spectrometer.WriteLocalConfigurationAsync(cancellationToken));
                                task.Wait();
                                hasActivationCall = task.Result;
                            }
                            break;
                        case TrackedChange.CustomBasePeaks:
                            {
                                // A successful custom peak write clears the waiting dispersion
                                // source, so the getter reports the driver's own source again.
                                var task = Task.Run(async () => await _spectrometer.WriteLocalDispersionCorrectionAsync(ParamSpace.kLevelCustom, cancellationToken));
                                task.Wait();
                                if (task.Result)
                                    _applySourceDispersionCorrection = null;
                            }
                            break;
                        case TrackedChange.CustomAmpCoef:
                            {
                                // A successful custom amplitude write clears the waiting amplitude
                                // source in the same way.
                                var task = Task.Run(async () => await _spectrometer.WriteLocalAmplitudeCorrectionAsync(ParamSpace.kLevelCustom, cancellationToken));
                                task.Wait();
                                if (task.Result)
                                    _applySourceAmplitudeCorrection = null;
                            }
                            break;
                    }
                }

                return true;
            }
            catch (Exception issue)
            {
                RegisterErrorMessage($"Cannot write scheduled changes into Internal Memory: {issue.Message}");
                return false;
            }
        }
        #endregion

        #region ETHERNET SETTINGS
        /// <summary>
        /// Replaces the local network copy with the device's settings. When the driver returns
        /// null, the previous copy is kept and false is returned.
        /// </summary>
        public bool SyncEthernetSettingsFromSpectrometer()
        {
            bool success = false;
            //load configuration from device:
            var localBuffer = _spectrometer.GetEthernetSettings();
            success = localBuffer != null;
            if (success)
            {
                lock (_ethernetSettingsLock)
                {
                    _ethernetSettingsLocal = localBuffer;
                }
            }

            return success;
        }

        /// <summary>
        /// Accepts new network settings only after a local copy exists. If the new settings use
        /// DHCP, a difference counts only when the DHCP mode itself switches. Example: local DHCP
        /// on and new DHCP on with another address gives no change; local static and new DHCP gives
        /// a change. The result also overwrites the pending flag, so an unchanged call cancels an
        /// earlier pending change.
        /// </summary>
        public bool SetEthernetSettings(IEthernetSettings ethernetSettings)
        {
            //First - we need to check validity of the local settings:
            if (ethernetSettings == null || _ethernetSettingsLocal == null)
                return false;

            var changed = false;
            lock (_ethernetSettingsLock)
            {
                changed = !ethernetSettings.Equals(_ethernetSettingsLocal);
                if (changed && ethernetSettings.ModeDhcp)
                    changed = _ethernetSettingsLocal.ModeDhcp != ethernetSettings.ModeDhcp;
                
                if (changed)
                {
                    _ethernetSettingsLocal = ethernetSettings;
                }

                _ethernetSettingsChanged = changed;
            }

            return changed;
        }

        /// <summary>
        /// Writes a cloned snapshot of a pending change and returns true when nothing is pending. A
        /// rejected write drops the local copy, so SetEthernetSettings returns false until the
        /// settings are synced again.
        /// </summary>
        async Task<bool> ApplyEthernetSettingsAsync(CancellationToken token)
        {
            bool write = false;
            EthernetSettings appliable = null;
            lock (_ethernetSettingsLock)
            {
                write = _ethernetSettingsChanged && _ethernetSettingsLocal != null;
                if (write)
                {
                    appliable = ((ICloneable)_ethernetSettingsLocal).Clone() as EthernetSettings;
                    _ethernetSettingsChanged = false;
                }
            }

            if (!write) return true;

            write = await _spectrometer.SetEthernetSettingsAsync(appliable, token);
            if (!write) _ethernetSettingsLocal = null;
            return write;
        }

        /// <summary>
        /// The claim is released before the event is raised, so handlers that start a new operation
        /// find the device idle.
        /// </summary>
        void OnFinishedUpdateEthernetSettings(int result, string message = null)
        {
            var report = new OperationResultNotify(result, message);
            FinishOperationWorkflow(report);
            FinishedUpdateEthernetSettings?.Invoke(this, report);
        }

        /// <summary>
        /// Request Spectrometer to change settings without blocking and wait for results
        /// Change must be confirmed by spectroemter disconnection, so ethernet settings will be checked during state update
        /// </summary>
        /// <returns>false - if cannot start scheduled operation due to blocked state (just try again and see the message)</returns>
        public bool UpdateEthernetSettings_Start(out string message)
        {
            if (ForcedDisable)
            {
                message = "Spectrometer is disabled. Enable to control Ethernet Settings.";
                return false;
            }

            // The snapshot is copied and the pending flag cleared in one locked step. If the
            // device then cannot be claimed, the flag is raised again so the change is kept for a
            // later attempt.
            try
            {
                bool write = false;
                EthernetSettings appliable = null;
                lock (_ethernetSettingsLock)
                {
                    write = _ethernetSettingsChanged && _ethernetSettingsLocal != null;
                    if (write)
                    {
                        appliable = new EthernetSettings(_ethernetSettingsLocal);
                        _ethernetSettingsChanged = false;
                    }
                }

                // With no pending change the method returns false and an empty message.
                if (!write || appliable == null)
                {
                    message = string.Empty;
                    return false;
                }

                // Claims the device as a single run, which keeps acquisitions out until the
                // completion handler releases it.
                if (!LoadModel(RunningType.Single))
                {
                    lock (_ethernetSettingsLock)
                    {
                        _ethernetSettingsChanged = true;
                    }
                    message = "Cannot change Ethernet Settings during running operation, Spectroemter is busy.";
                    return false;
                }

                // The task writes the settings, soft resets the device, waits for it to come back
                // online and reactivates it; on failure it resyncs the settings from the device.
                // The direct handler call that follows passes null and returns at its first check.
                _settingFlagTask = EthernetSettingsTaskExecution(appliable);
                _settingFlagTask.ExecutionChanged += UpdateEthernetSettings_Changed;

                //check that execution completed synchronously (so - by "fast" it actually means "synchronous" execution - since exception is the issue)
                UpdateEthernetSettings_Changed(this, null);

                _settingFlagTask.Start();
                message = "Changing Ethernet Settings, Spectrometer will be reconnected...";
                return true;
            }
            catch (Exception e)
            {
                // An exception is reported through the finished event with code -12, and true is
                // still returned; the failure reaches callers only through that event.
                message = "Cannot start changing of Ethernet Settings.";
                OnFinishedUpdateEthernetSettings(-12, e.Message);
                
                return true;
            }
        }

        /// <summary>
        /// Turns task notifications into a finished event. A true result gives code 0. A false
        /// result gives -20 and drops the local copy. A non-empty error message gives -10. The
        /// subscription is removed on the last message of the sequence.
        /// </summary>
        void UpdateEthernetSettings_Changed(object sender, ExecutionChangedEventArgs e)
        {
            if (_settingFlagTask == null || e == null)
                return;

            if (_settingFlagTask.IsLastMessageInSequence(e))
                _settingFlagTask.ExecutionChanged -= UpdateEthernetSettings_Changed;

            if (e.PropertyName == nameof(_settingFlagTask.Result))
            {
                if (_settingFlagTask.Result)
                {
                    OnFinishedUpdateEthernetSettings(0,
                        "Ethernet Settings were written into internal Memory successfully.");
                }
                else
                {
                    // A rejected write refreshes the errors and discards the local copy, so the
                    // next SetEthernetSettings call needs a fresh sync first.
                    ExtractErrorMessages();
                    OnFinishedUpdateEthernetSettings(-20, "Some Ethernet Settings were rejected for change.");
                    _ethernetSettingsLocal = null;
                }
            }
            
            if (!string.IsNullOrEmpty(_settingFlagTask.ErrorMessage))
            {
                ExtractErrorMessages();
                OnFinishedUpdateEthernetSettings(-10, "Error occurred when changing Ethernet Settings.");
                _ethernetSettingsLocal = null;
            }
        }
        #endregion

        #region RESTORE FACTORY SETTINGS

        void OnFinishedRestoreFactory(int result, string message = null)
        {
            var report = new OperationResultNotify(result, message);
            FinishOperationWorkflow(report);
            FinishedRestoreFactory?.Invoke(this, report);
        }

        /// <summary>
        /// Claims the device for settings, restores factory values and then waits for the device to
        /// come back online. Progress arrives through TriggerRestoreFactory_Changed. It returns
        /// false with a message when the device is disabled or busy.
        /// </summary>
        public bool TriggerRestoreFactory(out string message)
        {
            var success = false;
            if (ForcedDisable)
            {
                message = "Spectrometer is disabled, enable on Connectivity tab.";
                return success;
            }
            try
            {
                if (!LoadModel(RunningType.Settings))
            {
                message = $"Spectrometer is busy, cannot restore during running operation.";
                return success;
            }
                _settingFlagTask =
                    new NotifyTaskExecution<bool>(Task.Run(async () =>
                    {
                        // Read when the task runs, which gives the token of the claim LoadModel
                        // just created.
                        var token = _currentCancellationToken;

                        var result = await _spectrometer.RestoreFactorySettingsAsync(token);
                        if (result)
                            result = await CheckOnlineStateAsync(_forceDisconnect.Selection == 1);
                        
                        return result;
                    }, _currentCancellationToken), _loggerTl);
                _settingFlagTask.ExecutionChanged += TriggerRestoreFactory_Changed;

                //check that execution completed synchronously (so - by "fast" it actually means "synchronous" execution - since exception is the issue)
                TriggerRestoreFactory_Changed(this, null);

                _settingFlagTask.Start();
                success = true;
                message = "Restoring Factory Settings of Spectrometer...";
            }
            catch (Exception e)
            {
                message = $"Error attempting to start restore operation.";
                OnFinishedRestoreFactory(-32, e.Message);
            }
            
            return success;
        }

        /// <summary>
        /// Code mapping: a true result gives 0; a false result gives -32, or -31 when the operator
        /// cancelled; task cancellation gives -33; an error message gives -32.
        /// </summary>
        void TriggerRestoreFactory_Changed(object sender, ExecutionChangedEventArgs e)
        {
            if (_settingFlagTask == null || e == null)
                return;

            if (_settingFlagTask.IsLastMessageInSequence(e))
                _settingFlagTask.ExecutionChanged -= TriggerRestoreFactory_Changed;

            if (e.PropertyName == nameof(_settingFlagTask.Result))
            {
                var code = _settingFlagTask.Result ? 0 : -32;
                var message = string.Empty;

                if (!_settingFlagTask.Result)
                {
                    // The claim is still held at this point because the release happens inside
                    // OnFinishedRestoreFactory, so its token tells an operator stop apart from a
                    // failure.
                    if (_runCancelation != null && _runCancelation.Token.IsCancellationRequested)
                    {
                        message = $"Operation stopped by Operator";
                        code = -31;
                    }
                    else
                    {
                        ExtractErrorMessages();
                        message = $"Cannot restore Factory settings";
                    }
                }

                OnFinishedRestoreFactory(code, message);
            }
            
            if (e.PropertyName == nameof(_settingFlagTask.IsCanceled))
            {
                OnFinishedRestoreFactory(-33, "Operation cancelled");
            }

            if (e.PropertyName == nameof(_settingFlagTask.ErrorMessage) && !string.IsNullOrEmpty(_settingFlagTask.ErrorMessage))
            {
                ExtractErrorMessages();
                OnFinishedRestoreFactory(-32, "Cannot restore Factory settings");
            }
        }
        #endregion

        #region SOFTWARE RESET
        void OnFinishedSoftReset(int result, string message = null)
        {
            var report = new OperationResultNotify(result, message);
            FinishOperationWorkflow(report);
            FinishedSoftReset?.Invoke(this, report);
        }

        /// <summary>
        /// Soft-reset counterpart of TriggerRestoreFactory. When the device is busy it returns
        /// without any event; when the device is disabled it reports -32 at once.
        /// </summary>
        public void TriggerSoftReset()
        {
            if (ForcedDisable)
            {
                OnFinishedSoftReset(-32, $"Spectrometer is disabled");
                return;
            }
            try
            {
                if (!LoadModel(RunningType.Single))
                {
                    return;
                }
                _settingFlagTask =
                    new NotifyTaskExecution<bool>(Task.Run(async () =>
                    {
                        var token = _currentCancellationToken;
                            
                        return await _spectrometer.SoftResetAsync(false, token);
                    }, _currentCancellationToken), _loggerTl);
                _settingFlagTask.ExecutionChanged += TriggerSoftReset_Changed;

                //check that execution completed synchronously (so - by "fast" it actually means "synchronous" execution - since exception is the issue)
                TriggerSoftReset_Changed(this, null);

                _settingFlagTask.Start();
            }
            catch (Exception e)
            {
                OnFinishedSoftReset(-32, e.Message);
            }
        }

        /// <summary>
        /// Uses the same code mapping as TriggerRestoreFactory_Changed.
        /// </summary>
        void TriggerSoftReset_Changed(object sender, ExecutionChangedEventArgs e)
        {
            if (_settingFlagTask == null || e == null)
                return;

            if (_settingFlagTask.IsLastMessageInSequence(e))
                _settingFlagTask.ExecutionChanged -= TriggerSoftReset_Changed;

            if (e.PropertyName == nameof(_settingFlagTask.Result))
            {
                var code = _settingFlagTask.Result ? 0 : -32;
                var message = string.Empty;

                if (!_settingFlagTask.Result)
                {
                    if (_runCancelation != null && _currentCancellationToken.IsCancellationRequested)
                    {
                        message = $"Operation stopped by Operator";
                        code = -31;
                    }
                    else
                    {
                        ExtractErrorMessages();
                        message = $"Cannot make SoftReset";
                    }                    
                } 
                
                OnFinishedSoftReset(code, message);
            }
            
            if (e.PropertyName == nameof(_settingFlagTask.IsCanceled))
            {
                OnFinishedSoftReset(-33, "Operation cancelled");
            }

            if (e.PropertyName == nameof(_settingFlagTask.ErrorMessage) && !string.IsNullOrEmpty(_settingFlagTask.ErrorMessage))
            {
                ExtractErrorMessages();
                OnFinishedSoftReset(-32, "Cannot make SoftReset");
            }
        }
        #endregion  

        #region ACQUISITION PARAMETERS
        /// <summary>
        /// Applies each buffered parameter in a fixed order and checks for cancellation between
        /// steps. Results are combined with &amp;=, so a failed step does not stop the later ones.
        /// For example, a rejected gain still lets offset, triggers and LED be applied, but the
        /// result is false. The shutter is applied only when requested.
        /// </summary>
        async Task<bool> ApplyAcquisitionParametersAsync(bool withShutter, CancellationToken token)
        {
            var success = true;
            success &= await ApplyExposureAsync(token); token.ThrowIfCancellationRequested();
            success &= await ApplyHardwareAverageAsync(token); token.ThrowIfCancellationRequested();
            success &= await ApplyGainAsync(token); token.ThrowIfCancellationRequested();
            success &= await ApplyOffsetAsync(token); token.ThrowIfCancellationRequested();
            success &= await ApplyTriggerInAsync(token); token.ThrowIfCancellationRequested();
            success &= await ApplyTriggerOutAsync(token); token.ThrowIfCancellationRequested();
            success &= await ApplyStatusLEDAsync(token); token.ThrowIfCancellationRequested();

            if (withShutter)
            {
                success &= await ApplyShutterAsync(token);
                token.ThrowIfCancellationRequested();                
            }
            return success;
        }

        #region EXPOSURE
        /// <summary>
        /// Only buffers the value; the hardware receives it in the next ApplyExposureAsync.
        /// </summary>
        public bool SetManualExposure(float target)
        {
            return _exposure.SetSelection(target);
        }

        /// <summary>
        /// The driver is called only when CheckSelection returns a target for the device's current
        /// exposure; with nothing to change, the method reports success. After a successful write
        /// the target is recorded as current.
        /// </summary>
        async Task<bool> ApplyExposureAsync(CancellationToken token)
        {
            var success = true;
            //validate by ranges provided by device (in case of time windows being re-assigned between managed objects)
            if (_exposure.CheckSelection(_spectrometer.ManualExposure, out var target))
            {
                success = await _spectrometer.SetManualExposureAsync(target, token);
                if (success)
                {
                    _exposure.ApplyCurrent(target);
                }
            }

            return success;
        }
        #endregion

        #region AVERAGE
        /// <summary>
        /// Number of accumulated acquisitions where the result is the average of all acquisitions.
        /// This computation is currently performed by the Spectrometer Control Software.
        /// </summary>
        /// <returns></returns>
        public bool SetHardwareAverage(float target)
        {
            return _average.SetSelection(target);
        }

        async Task<bool> ApplyHardwareAverageAsync(CancellationToken token)
        {
            var success = true;
            //validate by ranges provided by device (in case of time windows being re-assigned between managed objects)
            if (_average.CheckSelection(_spectrometer.HwAverage, out var target))
            {
                // The average is sent as an integer, so a fractional selection is truncated; for
                // example, 2.9 becomes 2.
                success = await _spectrometer.SetHwAverageAsync((int)target, token);
                if (success)
                {
                    _average.ApplyCurrent(target);
                }
            }

            return success;
        }
        #endregion        
        
        #region GAIN
        public bool SetManualGain(float target)
        {
            return _gain.SetSelection(target);
        }

        async Task<bool> ApplyGainAsync(CancellationToken token)
        {
            var success = true;
            //validate by ranges provided by device (in case of time windows being re-assigned between managed objects)
            if (_gain.CheckSelection(_spectrometer.ManualGain, out var target))
            {
                success = await _spectrometer.SetManualGainAsync(target, token);
                if (success)
                {
                    _gain.ApplyCurrent(target);
                }
            }

            return success;
        }
        #endregion        
        
        #region OFFSET
        public bool SetManualOffset(float target)
        {
            return _offset.SetSelection(target);
        }

        async Task<bool> ApplyOffsetAsync(CancellationToken token)
        {
            var success = true;
            //validate by ranges provided by device (in case of time windows being re-assigned between managed objects)
            if (_offset.CheckSelection(_spectrometer.ManualOffset, out var target))
            {
                success = await _spectrometer.SetManualOffsetAsync(target, token);
                if (success)
                {
                    _offset.ApplyCurrent(target);
                }
            }

            return success;
        }
        #endregion        
        
        
        #region TRIGGERIN
        /// <summary>
        /// Unlike the other setters this one applies at once. It short-circuits, so a value
        /// rejected by SetSelection never reaches the hardware.
        /// </summary>
        public async Task<bool> SetTriggerInAsync(float target, CancellationToken cancellationToken)
        {
            return _triggerIn.SetSelection(target) && await ApplyTriggerInAsync(cancellationToken);
        }
        
        public bool SetTriggerInNoWait(float target) 
            => _triggerInNoWait.SetSelection(target);
        
        public bool SetTriggerInSlope(float target) 
            => _triggerInSlope.SetSelection(target);

        /// <summary>
        /// The three input-trigger options go to the driver in a single call whenever any of them
        /// needs a change.
        /// </summary>
        async Task<bool> ApplyTriggerInAsync(CancellationToken token)
        {
            var success = true;
            var needTrig = _triggerIn.CheckSelection(_spectrometer.HwTriggerIn ? 1 : 0, out var targetTrigger);
            var needAve = _triggerInNoWait.CheckSelection(_spectrometer.HwTriggerInAveNoWait ? 1 : 0, out var targetAveNoWait);
            var needSlope = _triggerInSlope.CheckSelection(_spectrometer.HwTriggerInSlope ? 1 : 0, out var targetSlope);
            if (needTrig || needAve || needSlope)
            {
                
                success = await _spectrometer.SetInputHwTriggerAsync(
                    targetTrigger > 0,
                    targetAveNoWait > 0,
                    targetSlope > 0,
                    token);

                if (success)
                {
                    //store current state
                    if (needTrig)
                        //For safety, switch from continous to single trigger mode
                        lock (_lockRunning)
                        {
                            // A continuous run becomes a single run, so its result handler stops
                            // restarting after the current spectrum.
                            if (_runningType == RunningType.Continuous)
                                _runningType = RunningType.Single;
                        }

                    // States are read back from the driver rather than taken from the targets, so
                    // the parameters hold what the device actually accepted.
                    var trigState = _spectrometer.HwTriggerIn;
                    var aveState = _spectrometer.HwTriggerInAveNoWait;
                    var slopeState = _spectrometer.HwTriggerInSlope;
                    _triggerIn.ApplyCurrent(trigState ? 1 : 0);
                    _triggerInNoWait.ApplyCurrent(aveState ? 1 : 0);
                    _triggerInSlope.ApplyCurrent(slopeState ? 1 : 0);
                }
            }

            return success;
        }

        public bool SetTriggerOut(float target)
        {
            return _triggerOut.SetSelection(target);
        }

        async Task<bool> ApplyTriggerOutAsync(CancellationToken token)
        {
            var success = true;
            if (_triggerOut.CheckSelection(_spectrometer.HwTriggerOutDelayMs, out var target))
            {
                success = await _spectrometer.SetOutputHwTriggerDelayAsync(target, token);
                if (success)
                {
                    // Stores the delay the driver reports after the write, not the requested
                    // value.
                    _triggerOut.ApplyCurrent(_spectrometer.HwTriggerOutDelayMs);
                }
            }

            return success;
        }
        #endregion

        #region SHUTTER
        /// <summary>
        /// Forwards a shutter change to ShutterChanged with this instance as sender.
        /// </summary>
        private void Device_ShutterChanged(object sender, bool allows)
        {
            //v55: Shutter may change without any interaction with Operator
            ShutterChanged?.Invoke(this, allows);
        }

        public bool SetShutter(float target)
        {
            return _shutter.SetSelection(target);
        }

        async Task<bool> ApplyShutterAsync(CancellationToken token)
        {
            var result = true;
            if (_shutter.CheckSelection(_spectrometer.ShutterOpen ? 1 : 0, out var target))
            {
                result = await _spectrometer.SetShutterAsync(target > 0, token);
                if (result)
                {
                    // Reads the shutter state back, records it and notifies listeners before the
                    // settling delay.
                    var actual = _spectrometer.ShutterOpen;
                    _shutter.ApplyCurrent(actual ? 1 : 0);
                    Device_ShutterChanged(this, actual);
                    await Task.Delay(TimeSpan.FromMilliseconds(40));           //time shift to wait until shutter response will accumulate photons in inputs
                }
            }

            return result;
        }
        #endregion

        #region LED INDICATOR
        /// <summary>
        /// Buffers the LED state. When the device can be claimed for settings and is neither
        /// disabled, hardware-triggered nor offline, the state is applied at once and the
        /// electronics temperature is refreshed. Otherwise the value waits for the next
        /// acquisition. The return value is the buffering result unless the immediate apply ran.
        /// </summary>
        public bool SetStatusLED(float target)
        {
            var result = _hwLED.SetSelection(target);
            if (!result)
                return result;

            bool hasAccess = false;
            try
            {
                // ForcedDisable is checked first, so a disabled device is never claimed here.
                hasAccess = !ForcedDisable && LoadModel(RunningType.Settings);
                if (!hasAccess)
                    return result;

                if (_spectrometer.HwTriggerIn || _spectrometer.IsOffline)
                    return result;

                var task = Task.Run(async () =>
                {
                    var apply = await ApplyStatusLEDAsync(_currentCancellationToken);
                    await _spectrometer.FetchTemperatureElectronicsAsync(_currentCancellationToken);
                    return apply;
                }, _currentCancellationToken);
                // Blocks the caller until the apply finishes; a task exception arrives wrapped and
                // ends in the catch below.
                task.Wait();
                result = task.Result;
            }
            catch (Exception e)
            {
                RegisterErrorMessage($"Cannot control Status LED: {e.Message}");
            }
            finally
            {
                // Only a claim taken here is released, so an operation owned elsewhere keeps
                // running.
                if (hasAccess)
                    ReleaseOperation();
            }
            return result;
        }

        async Task<bool> ApplyStatusLEDAsync(CancellationToken token)
        {
            var result = true;
            //validate by ranges provided by device (in case of time windows being re-assigned between managed objects)
            if (_hwLED.CheckSelection(_spectrometer.LedIndicatorOn ? 1 : 0, out var target))
            {
                result = await _spectrometer.SetLedIndicatorAsync(target > 0, token);
                if (result)
                {
                    _hwLED.ApplyCurrent(_spectrometer.LedIndicatorOn ? 1 : 0);
                }
            }

            return result;
        }
        #endregion
        #endregion
        #region FORCED STATE
        /// <summary>
        /// Claims the device for settings, validates the selection, applies it through the
        /// controller and reports the resulting state in message. A busy device or an out-of-range
        /// target returns false without any change.
        /// </summary>
        public bool SetForceDisconnectedState(float target, out string message)
        {
            var success = false;
            var hasAccess = false;
            message = string.Empty;
            try
            {
                hasAccess = LoadModel(RunningType.Settings);
                if (!hasAccess)
                {
                    message = "Cannot change device state during running operation, the Spectrometer is busy.";
                    return success;
                }

                success = _forceDisconnect.SetSelection(target);
                if (!success)
                {
                    message = "Cannot change device state, target value is out of range.";
                    return success;
                }

                var task = Task.Run(async () => 
                    {
                        return await ApplyForceDisconnectedStateAsync(_currentCancellationToken);
                    }, _currentCancellationToken);
                task.Wait();
                success = task.Result;
                // The message reports the driver's offline state after the apply, not the
                // requested target.
                message = success ? $"Spectrometer was {(_spectrometer.IsOffline ? "disabled" : "enabled")} successfully." : "Cannot change device state.";
            }
            catch (Exception e)
            {
                RegisterErrorMessage($"Cannot control device state: {e.Message}");
            }
            finally
            {
                if (hasAccess)
                    ReleaseOperation();
            }
            return success;
        }

        /// <summary>
        /// Target 0 asks the controller to connect the device back. After a reconnect, a successful
        /// online check calls Activate to resync parameters and calibration. The parameter then
        /// records the driver's actual offline state.
        /// </summary>
        async Task<bool> ApplyForceDisconnectedStateAsync(CancellationToken token)
        {
            var result = true;
            //validate by ranges provided by device (in case of time windows being re-assigned between managed objects)
            if (_forceDisconnect.CheckSelection(_spectrometer.IsOffline ? 1 : 0, out var target))
            {
                var connectBack = target == 0;
                result = await _controller.SetSpectrometerDisconnectedByIdAsync(_deviceId, connectBack);
                if (connectBack && await CheckOnlineStateAsync(false))
                    Activate();

                if (result)
                {
                    _forceDisconnect.ApplyCurrent(_spectrometer.IsOffline ? 1 : 0);
                }
            }

            return result;
        }
        #endregion

        #region PERFORM MEASUREMENTS

        /// <summary>
        /// A requested cancellation surfaces as OperationCanceledException, which the result
        /// handler turns into a stop report. Otherwise the next measurement starts with the current
        /// run type.
        /// </summary>
        void ContinueWithNextAcquisition()
        {
            if (_runCancelation != null && _runCancelation.Token.IsCancellationRequested)
            {
                _runCancelation.Token.ThrowIfCancellationRequested();
            }
            MeasurementTask_Start(_runningType);
        }

        /// <summary>
        /// Starts one measurement task. A disabled device finishes the workflow at once. A
        /// scheduled dark acquisition runs in place of this measurement, without a new claim. A
        /// failed claim finishes with 'Cannot start Acquisition'. Completion is handled in
        /// MeasurementTask_ReconstructionChanged.
        /// </summary>
        bool MeasurementTask_Start(RunningType type)
        {
            if (ForcedDisable)
            {
                // Code 0 is not registered as an error. ReleaseOperation ends whatever claim is
                // running, which stops a continuous loop that arrives here.
                FinishOperationWorkflow(new OperationResultNotify(0, $"Spectrometer is disabled"));
                return false;
            }

            if (_darkScheduled)
                return AcquireDarkSpectrum_Start(_darkScheduledDrop, _darkScheduledManual, false);

            // For a continuous restart LoadModel succeeds while the run is still continuous, so
            // the same cancellation source is kept.
            if (!LoadModel(type))
            {
                FinishOperationWorkflow(new OperationResultNotify(0, $"Cannot start Acquisition"));
                return false;
            }

            try
            {
                // The property builds and queues a fresh task wrapper every time it is read.
                _measurementTask = MeasurementTaskExecution;
                _measurementTask.ExecutionChanged += MeasurementTask_ReconstructionChanged;

                //check that execution completed synchronously (so - by "fast" it actually means "synchronous" execution - since exception is the issue)
                MeasurementTask_ReconstructionChanged(this, null);

                _measurementTask.Start();
                return true;
            }
            catch (OperationCanceledException)
            {
                //ignored - operation cancelled as expected
                FinishOperationWorkflow(new OperationResultNotify(0, $"Operation stopped by Operator"));
                return false;
            }
            catch (Exception e)
            {
                FinishOperationWorkflow(new OperationResultNotify(e));
                return false;
            }
        }

        /// <summary>
        /// Dispatches task notifications. Cancellation and empty results finish the run; a task
        /// error message in continuous mode restarts after a pause; a spectrum is post-processed,
        /// stored and published. Runs that are not continuous finish on the last message of the
        /// sequence.
        /// </summary>
        void MeasurementTask_ReconstructionChanged(object sender, ExecutionChangedEventArgs e)
        {
            var property = e?.PropertyName;
            if (_measurementTask == null || string.IsNullOrEmpty(property))
                return;

            if (_measurementTask.IsLastMessageInSequence(e))
                _measurementTask.ExecutionChanged -= MeasurementTask_ReconstructionChanged;

            switch (property)
            {
                case (nameof(_measurementTask.IsCanceled)):
                {
                    FinishAcquisitionWorkflow(new OperationResultNotify(0, "Acquisition stopped by Operator"), true);
                    break;
                }

                case (nameof(_measurementTask.Exception)):
                {
                    // Exceptions caused by an operator cancellation are ignored here; any other
                    // exception refreshes the error messages.
                    if (ExceptionFromOperatorAction(_measurementTask?.InnerException) || ExceptionFromOperatorAction(_measurementTask?.Exception))
                        break;

                    ExtractErrorMessages();
                    break;
                }

                case (nameof(_measurementTask.ErrorMessage)):
                {
                    //skip this non-tolerant error and continue - only for continuous runs for general Spectrometers (not battery specific)
                    if (_runningType != RunningType.Continuous)
                        break;

                    // Listeners receive a null spectrum, then the handler thread sleeps 3 seconds
                    // before starting the next measurement.
                    RaiseOnAcquisitionProgressChanged(null);
                    Thread.Sleep(TimeSpan.FromSeconds(3));
                    ContinueWithNextAcquisition();
                    break;
                }

                case (nameof(_measurementTask.Result)):
                {
                    // Mapping for a null spectrum: saturation or operator cancellation gives 0;
                    // otherwise the errors are refreshed and 13 is used. For example, an empty
                    // result that is neither saturated nor cancelled finishes with 13 and 'Empty
                    // result of spectrum reconstruction'. The initial 14 only decides whether that
                    // fallback runs.
                    var spectrum = _measurementTask.Result;
                    if (spectrum == null)
                    {
                        var code = 14;
                        var message = string.Empty;

                        if (_spectrometer.IsSaturated)
                        {
                            message = "Saturation of the Spectrograph sensor";
                            RegisterErrorMessage(message);
                            code = 0;
                        }

                        if (_runCancelation != null && _runCancelation.Token.IsCancellationRequested)
                        {
                            message = $"Acquisition stopped by Operator";
                            code = 0;
                        }

                        if (code != 0)
                        {
                            ExtractErrorMessages();
                            message = $"Empty result of spectrum reconstruction";
                            code = 13;
                        }

                        FinishAcquisitionWorkflow(new OperationResultNotify(code, message), true);
                        break;
                    }


                    try
                    {
                        //If we must post-process the Spectrum - we need to do it independent on hardware - since actual post-processing is our custom and requires our external resources
                        var representation = PostProcessing;
                        // Raw spectra pass through unchanged; other representations are resampled,
                        // taking the current saturation state into account.
                        if (representation != TypeSpectrumRepresentation.Raw)
                            spectrum = MakeSpectrumPostProcessing(spectrum, representation, _spectrometer.IsSaturated);

                        LastSpectrumXY = spectrum;
                        RaiseOnAcquisitionProgressChanged(spectrum);

                        //in continuous mode we shall restart the acquisition - until stop signal requested
                        if (_runningType == RunningType.Continuous)
                            ContinueWithNextAcquisition();
                    }
                    catch (OperationCanceledException)
                    {
                        FinishAcquisitionWorkflow(new OperationResultNotify(0, $"Operation stopped by Operator"), true);
                    }
                    catch (Exception exception)
                    {
                        FinishAcquisitionWorkflow(new OperationResultNotify(exception), true);
                    }

                    break;
                }
                default:
                //everything is fine and ignored (ACTIVE flag change or Undefined message come, etc.);
                break;
            }

            // When the run is not continuous, including a continuous run that was downgraded, the
            // last notification ends the workflow and raises the stop event. ReleaseOperation does
            // nothing more if an earlier branch already released the claim.
            if (_runningType != RunningType.Continuous && _measurementTask != null && _measurementTask.IsLastMessageInSequence(e))
                FinishAcquisitionWorkflow(null, true);
        }

        /// <summary>
        /// Registers any non-zero result as an error message, releases the claim and, for
        /// terminated acquisitions, raises the stop event. Both stages swallow exceptions, so
        /// neither a failing write nor a failing listener escapes into the task notifications.
        /// </summary>
        void FinishAcquisitionWorkflow(OperationResultNotify notify, bool acquisitionTerminated)
        {
            try
            {
                var errno = 0;
                // Results with code 0, such as operator stops, are not registered as errors.
                if (notify != null && notify.ResultCode != errno)
                {
                    errno = notify.ResultCode;
                    RegisterErrorMessage(notify.ToString());
                }
            }
            catch
            {
            }

            try
            {
                ReleaseOperation();

                if (acquisitionTerminated)
                    AcquisitionBusyStopped();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Releases the claim without the stop event; setting operations that want no busy-stopped
        /// notification use this path.
        /// </summary>
        void FinishOperationWorkflow(OperationResultNotify notify)
        {
            FinishAcquisitionWorkflow(notify, false);
        }
        #endregion

        #region DARK SPECTRUM
        /// <summary>
        /// Passes _darkStatusInUi as the terminated flag, so the stop event fires only for darks
        /// started with UI status.
        /// </summary>
        void OnFinishedAcquireDarkSpectrum(int result, string message = null)
        {
            var report = new OperationResultNotify(result, message);
            FinishAcquisitionWorkflow(report, _darkStatusInUi);
            FinishedAcquireDarkSpectrum?.Invoke(this, report);
        }

        /// <summary>
        /// Set when a dark request arrives while the device is busy; MeasurementTask_Start runs the
        /// request in place of the next measurement.
        /// </summary>
        bool _darkScheduled;
        bool _darkScheduledDrop;
        bool _darkScheduledManual;
        bool _darkStatusInUi;

        /// <summary>
        /// Starts a dark acquisition now if the device can be claimed as a single run; otherwise it
        /// stores the request. A stored request later runs without UI status because withUi is not
        /// kept.
        /// </summary>
        public void AcquireDarkSpectrum_Schedule(bool isDrop, bool isManual, bool withUi)
        {
            if (ForcedDisable)
            {
                FinishOperationWorkflow(new OperationResultNotify(0, $"Spectrometer is disabled"));
                return;
            }
            
            if (LoadModel(RunningType.Single))
            {                
                AcquireDarkSpectrum_Start(isDrop, isManual, withUi);
            }
            else
            {
                _darkScheduledDrop = isDrop;
                _darkScheduledManual = isManual;
                _darkScheduled = true;
            }
        }

        bool AcquireDarkSpectrum_Start(bool isDrop, bool isManual, bool withUi)
        {
            // The schedule is cleared first, so a stored request cannot run twice.
            _darkScheduledDrop = false;
            _darkScheduledManual = false;
            _darkScheduled = false;

            try
            {
                var token = _currentCancellationToken;
                _settingFlagTask = DarkSpectrumTaskExecution(isDrop, isManual);
                _settingFlagTask.ExecutionChanged += DarkSpectrumTask_ReconstructionChanged;

                //check that execution completed synchronously (so - by "fast" it actually means "synchronous" execution - since exception is the issue)
                DarkSpectrumTask_ReconstructionChanged(this, null);

                _settingFlagTask.Start();

                if (withUi)
                {
                    // The UI flag is only set here; AcquisitionBusyStopped clears it.
                    _darkStatusInUi = withUi;
                    AcquisitionBusyStarted();
                }

                return true;
            }
            catch (Exception e)
            {
                OnFinishedAcquireDarkSpectrum(-32, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Mirrors the measurement handler, but tracks _settingFlagTask and raises the stop event
        /// only when _darkStatusInUi is set.
        /// </summary>
        void DarkSpectrumTask_ReconstructionChanged(object sender, ExecutionChangedEventArgs e)
        {
            var property = e?.PropertyName;
            if (_settingFlagTask == null || string.IsNullOrEmpty(property))
                return;
            
            if (_settingFlagTask.IsLastMessageInSequence(e))
                _settingFlagTask.ExecutionChanged -= DarkSpectrumTask_ReconstructionChanged;

            switch (property)
            {
                case (nameof(_settingFlagTask.IsCanceled)):
                    {
                        FinishAcquisitionWorkflow(new OperationResultNotify(0, "Dark Spectrum Acquisition stopped by Operator"), _darkStatusInUi);
                        break;
                    }

                case (nameof(_settingFlagTask.Exception)):
                    {
                        if (ExceptionFromOperatorAction(_settingFlagTask?.InnerException) || ExceptionFromOperatorAction(_settingFlagTask?.Exception))
                            break;

                        ExtractErrorMessages();
                        break;
                    }

                case (nameof(_settingFlagTask.ErrorMessage)):
                    {
                        FinishAcquisitionWorkflow(null, _darkStatusInUi);
                        break;
                    }

                case (nameof(_settingFlagTask.Result)):
                    {
                        // Failure mapping: saturation or operator cancellation gives 0; otherwise
                        // the code is 15 with 'Cannot acquire Dark Spectrum'. During a continuous
                        // run the reported code is always 0, so the failure is not registered as
                        // an error.
                        if (!_settingFlagTask.Result)
                        {
                            //store state of electronics
                            var code = 15;
                            var message = string.Empty;

                            if (_spectrometer.IsSaturated)
                            {
                                message = "Saturation of the Spectrograph sensor";
                                RegisterErrorMessage(message);
                                code = 0;
                            }

                            if (_runCancelation != null && _runCancelation.Token.IsCancellationRequested)
                            {
                                message = $"Acquisition stopped by Operator";
                                code = 0;
                            }

                            if (code != 0)
                            {
                                ExtractErrorMessages();
                                message = $"Cannot acquire Dark Spectrum";
                            }

                            FinishAcquisitionWorkflow(new OperationResultNotify(_runningType == RunningType.Continuous ? 0 : code, message), _darkStatusInUi);

                            break;
                        }

                        // On success, the current electronics temperature is kept as the dark's
                        // temperature.
                        TemperatureDarkSpectrum = _spectrometer.TemperatureElectronics;

                        // A continuous run goes on with the next measurement. A single dark
                        // reports 'updated' or 'dropped' according to DarkSpectrumAcquired.
                        try
                        {
                            //in continuous mode we shall restart the acquisition - until stop signal requested
                            if (_runningType == RunningType.Continuous) 
                                ContinueWithNextAcquisition();
                            else OnFinishedAcquireDarkSpectrum(0, $"Dark Spectrum {(DarkSpectrumAcquired ? "updated" : "dropped")}.");
                        }
                        catch (OperationCanceledException)
                        {
                            FinishAcquisitionWorkflow(new OperationResultNotify(0, $"Operation stopped by Operator"), _darkStatusInUi);
                        }
                        catch (Exception exception)
                        {
                            FinishAcquisitionWorkflow(new OperationResultNotify(exception), _darkStatusInUi);
                        }

                        break;
                    }
                default:
                    //everything is fine and ignored (ACTIVE flag change or Undefined message come, etc.);
                    break;
            }

            if (_runningType != RunningType.Continuous && _settingFlagTask != null && _settingFlagTask.IsLastMessageInSequence(e))
                FinishAcquisitionWorkflow(null, _darkStatusInUi);
        }

        #endregion

        #region BACKGROUND SPECTRUM

        void OnFinishedAcquireBackgroundSpectrum(int result, bool terminated, string message = null)
        {
            var report = new OperationResultNotify(result, message);
            FinishAcquisitionWorkflow(report, terminated);
            FinishedAcquireBackgroundSpectrum?.Invoke(this, report);
        }

        /// <summary>
        /// Claims a single run and updates or drops the background inside a task; progress arrives
        /// through AcquireBackgroundSpectrum_Changed. It returns false when disabled, busy or
        /// unable to start, and true once the task starts.
        /// </summary>
        public bool AcquireBackgroundSpectrum_Start(bool isDrop)
        {
            if (ForcedDisable)
            {
                OnFinishedAcquireBackgroundSpectrum(-33, false, $"Spectrometer is disabled");
                return false;
            }

            try
            {
                if (!LoadModel(RunningType.Single))
                    return false;

                _settingFlagTask = new NotifyTaskExecution<bool>(Task.Run(async () =>
                {
                    var cancellationToken = _currentCancellationToken;

                    // A drop skips the online check and the parameter setup and only tells the
                    // driver to discard the background.
                    if (!isDrop)
                    {
                        var online = await CheckOnlineStateAsync(_forceDisconnect.Selection == 1);
                        if (!online)
                            throw new InvalidOperationException($"Spectrometer is disconnected");

                        if (!await ApplyAcquisitionParametersAsync(true, cancellationToken))
                            throw new InvalidOperationException($"Cannot set Acquisition Parameters before starting acquisition");
                    }
                    var result = await _spectrometer.UpdateBackgroundSpectrumAsync(isDrop, cancellationToken);
                    if (result)
                    {
                        BackgroundSpectrumAcquired = !isDrop;
                        if (!isDrop)
                        {
                            //store state of electronics
                            BackgroundSpectrumExposure = Exposure;
                            // The temperature is refreshed only for a single run, without hardware
                            // trigger, on an online device.
                            if (_runningType == RunningType.Single && result && !_spectrometer.HwTriggerIn && !_spectrometer.IsOffline)
                                await _spectrometer.FetchTemperatureElectronicsAsync(cancellationToken);
                        }
                    }
                    return result;
                }, _currentCancellationToken), _loggerTl);
                _settingFlagTask.ExecutionChanged += AcquireBackgroundSpectrum_Changed;

                //check that execution completed synchronously (so - by "fast" it actually means "synchronous" execution - since exception is the issue)
                AcquireBackgroundSpectrum_Changed(this, null);

                _settingFlagTask.Start();

                return true;
            }
            catch (Exception e)
            {
                OnFinishedAcquireBackgroundSpectrum(-32, false, e.Message);
            }

            return false;
        }

        /// <summary>
        /// A true result gives 0 with 'updated' or 'dropped'. A false result gives -30, or 0 on an
        /// operator cancellation. Task cancellation gives -33 and an error message gives -30. Every
        /// path ends the workflow with the stop event.
        /// </summary>
        void AcquireBackgroundSpectrum_Changed(object sender, ExecutionChangedEventArgs e)
        {
            if (_settingFlagTask == null || e == null)
                return;

            if (_settingFlagTask.IsLastMessageInSequence(e))
                _settingFlagTask.ExecutionChanged -= AcquireBackgroundSpectrum_Changed;

            if (e.PropertyName == nameof(_settingFlagTask.Result))
            {
                var code = _settingFlagTask.Result ? 0 : -30;
                var message = string.Empty;

                if (code == 0)
                {
                    message = $"Background Spectrum {(BackgroundSpectrumAcquired ? "updated" : "dropped")}.";
                }
                else
                {
                    if (_runCancelation != null && _runCancelation.Token.IsCancellationRequested)
                    {
                        message = $"Acquisition stopped by Operator";
                        code = 0;
                    }

                    if (code != 0)
                    {
                        ExtractErrorMessages();
                        message = $"Background Spectrum acquisition did not finished properly";
                    }
                }

                OnFinishedAcquireBackgroundSpectrum(code, true, message);
            }

            if (e.PropertyName == nameof(_settingFlagTask.IsCanceled))
            {
                OnFinishedAcquireBackgroundSpectrum(-33, true,
                    "Operation cancelled");
            }

            if (e.PropertyName == nameof(_settingFlagTask.ErrorMessage) && !string.IsNullOrEmpty(_settingFlagTask.ErrorMessage))
            {
                ExtractErrorMessages();
                OnFinishedAcquireBackgroundSpectrum(-30, true, "Background Spectrum acquisition did not finished properly");
            }
        }        
        
        #endregion

        #region POST-PROCESSING
        public bool SetPostProcessing (TypeSpectrumRepresentation typeSpectrumRepresentation)
        {
            // Stored as an override of the calibration default; the method always reports success.
            _customRepresent = typeSpectrumRepresentation;
            return true;
        }

        public bool SetOversamplingRate(int rate)
        {
            // Rates of 2 or less are rejected, so the smallest accepted rate is 3.
            if (rate <= 2)
                return false;
            
            OversamplingRate = rate;
            return true;
        }
        
        /// <summary>
        /// Resamples the intensity with the FFT or sliding-interpolation method and builds a new
        /// spectrum on a wavelength axis from the dispersion polynomial. Any other kind, a
        /// resampler refusal, a missing axis or a length mismatch returns the input unchanged.
        /// Exceptions are registered and also return the input.
        /// </summary>
        public ISpectrumXY MakeSpectrumPostProcessing(ISpectrumXY input, TypeSpectrumRepresentation kind, bool isSaturated)
        {
            // Copies acquisition metadata from the input; SpectrumXY fields not listed here keep
            // their defaults.
            ISpectrumXY PrepareOutput(double[] processed, double[] coord)
            {
                //get newly created axis
                var newScale = CalculateNewScale(coord);
                if (newScale == null || newScale.Length != processed.Length)
                    return input;
                
                return new SpectrumXY
                {
                    Acquired = input.Acquired, Tick = input.Tick, SensorExposureMs = input.SensorExposureMs, HardwareAverage = input.HardwareAverage,                    
                    InputHardwareTrigger = input.InputHardwareTrigger,
                    AmplitudeCorrected = input.AmplitudeCorrected, 
                    Wavelength = newScale,
                    Intensity = processed
                };

            }

            //add resizing request:
            try
            {
                if (kind == TypeSpectrumRepresentation.ResampleFft && _resampler.StrictProcessSpectrum1D(input.Intensity, OversamplingRate, out var outputStrict, out var coordStrict))
                {
                    return PrepareOutput(outputStrict, coordStrict);
                }

                if (kind == TypeSpectrumRepresentation.ResampleSmartInterpSliding && _resampler.SmoothProcessSpectrum1D(input.Intensity, OversamplingRate, out var outputSmoothed, out var coordSmoothed, isSaturated))
                {
                    return PrepareOutput(outputSmoothed, coordSmoothed);
                }

                return input;
            }
            catch (Exception)
            {                
                RegisterErrorMessage("Cannot make post-ptocessing of the Spectrum");
                return input;
            }            
        }

        /// <summary>
        /// Reuses the cached axis when its length matches the resampled length. Otherwise it
        /// evaluates the dispersion polynomial at the resampler's coordinates and caches the
        /// result. The cache is keyed by length alone, which is why dispersion changes and
        /// reconnects empty it. Returns null when no polynomial is loaded.
        /// </summary>
        double[] CalculateNewScale(double[] pixels)
        {
            var count = pixels.Length;
            if (_resampledWavelengths.Length == count)
                return CopyResampledWavelengths();

            // The coefficients are cloned before use, leaving the loaded correction untouched.
            var polynom = _dispersionAmplitude?.DispersionCorrectionCoefficients?.Clone() as double[];
            if (polynom != null)
            {
                var wavelength = Interpolation.ApplyPolynom(polynom, pixels)?.ToArray();
                if (wavelength != null)
                {
                    _resampledWavelengths = new double[count];                    
                    for (var i = 0; i < count; i++)
                    {                        
                        _resampledWavelengths[i] = wavelength.ElementAt(i);
                    }                
                    // The caller gets its own array, and the cache keeps a separate copy.
                    return wavelength.ToArray();
                }
            }
            return null;
        }

        /// <summary>
        /// Element-wise copy, so callers cannot modify the cache.
        /// </summary>
        double[] CopyResampledWavelengths()
        {
            var count = _resampledWavelengths.Length;
            var array = new double[count];
            for (var i = 0; i < count; i++)
            {
                array[i] = _resampledWavelengths[i];
            }
            return array;
        }

        #endregion

        #region LABELING

        public string DeviceLabel
        {
            get => _customLabel;
            set
            {
                // Null is ignored, so the label can only be cleared with an empty string.
                if (value != null && _customLabel != value)
                    _customLabel = value;
            }
        }

        #endregion

        #region DEVICE INFO

        public string ElectronicsId => _spectrometer.ElectronicsId;
        
        public string GetFirmwareRevision()
        {
            return _spectrometer.FirmwareVersion;
        }

        /// <summary>
        /// Builds the information table from the parsed ID parts, the optional label and the
        /// calibrated range. The range is rounded inward: 199.6 to 1000.4 nm is shown as 200 nm and
        /// 1000 nm.
        /// </summary>
        public Dictionary<string, string> GetDeviceInformation()
        {
            var info = new Dictionary<string, string>();

            info["Model"] = _model;
            info["Serial"] = _label;

            if (!string.IsNullOrEmpty(DeviceLabel))
                info["Device Label"] = DeviceLabel;

            var min = (int)Math.Ceiling(WavelengthMin_nm);
            var max = (int)Math.Floor(WavelengthMax_nm);

            info["Minimum Wavelength"] = $"{min} nm";
            info["Maximum Wavelength"] = $"{max} nm";

            return info;
        }
        #endregion

        #region DEVICE STATUS

        void AcquisitionBusyStarted()
        {
            OnAcquisitionRunStartStop?.Invoke(this, true);
        }

        /// <summary>
        /// Also clears _darkStatusInUi, so the next dark runs without UI status unless that is
        /// requested again.
        /// </summary>
        void AcquisitionBusyStopped()
        {
            OnAcquisitionRunStartStop?.Invoke(this, false);
            _darkStatusInUi = false;
        }

        protected virtual void RaiseOnAcquisitionProgressChanged(ISpectrumXY spectrum)
        {                        
            OnSpectrumAcquired?.Invoke(this, spectrum);
        }

        /// <summary>
        /// Returns -1 when the run could not start; the outcome is otherwise reported later through
        /// events.
        /// </summary>
        public int StartSingleAcquisition()
        {
            if (!MeasurementTask_Start(RunningType.Single))
                return -1;
            return 0;
        }

        /// <summary>
        /// Returns -2 when the run could not start. Once started, the loop restarts itself until
        /// CancelAcquisition turns it into a single run.
        /// </summary>
        public int StartContinuousAcquisition()
        {
            if (!MeasurementTask_Start(RunningType.Continuous))
                return -2;

            return 0;
        }

        /// <summary>
        /// Downgrades a continuous run so that it ends after the current spectrum. The claim's
        /// token is cancelled only while the hardware trigger input is on. The method always
        /// returns 0.
        /// </summary>
        public int CancelAcquisition()
        {
            lock (_lockRunning)
            {
                if (_runningType == RunningType.Continuous)
                    _runningType = RunningType.Single;

                //to cancel current operation even w/o vendor method for the operation (e.g. external trigger)
                if (_spectrometer.HwTriggerIn)
                {
                    _runCancelation?.Cancel();
                }
            }
            return 0;
        }

        public bool IsRunningAcquisition()
        {
            return _runningType != RunningType.Idle;
        }

        public bool IsRunningSingleAcquisition()
        {
            return _runningType == RunningType.Single;
        }

        public bool IsRunningContinuousAcquisition()
        {
            return _runningType == RunningType.Continuous;
        }

        public double GetAcquisitionProgress()
        {
            //I haven't found the way to get precise progress of acquisition, so there is a stub value now
            return 50;
        }

        public double GetExpectedAcquisitionTime() => DefaultSpectralRangeWavelengthEnd;
        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Treats an exception as operator-driven when it or its inner exception carries the
        /// OperationCanceledException HResult; the measurement and dark handlers then skip error
        /// extraction.
        /// </summary>
        public static readonly Func<Exception, bool> ExceptionFromOperatorAction = issue => issue?.HResult == OperationCanceledExceptionHResult || issue?.InnerException?.HResult == OperationCanceledExceptionHResult;
        INotifyTaskExecution<ISpectrumXY> _measurementTask;
        /// <summary>
        /// Setting, restore, reset, dark and background tasks all share this field, so only one of
        /// them is tracked at a time, matching the single claim from LoadModel.
        /// </summary>
        INotifyTaskExecution<bool> _settingFlagTask;

        /// <summary>
        /// Grants a claim. Idle is never granted. A continuous request succeeds while a continuous
        /// run is active, reusing its cancellation source. Any type is granted from Idle, with a
        /// new cancellation source. Example: a single run requested during a continuous run is
        /// refused, while the continuous loop's own restart passes.
        /// </summary>
        bool LoadModel(RunningType type)
        {
            var success = false;
            if (type == RunningType.Idle)
                return false;

            if (type == RunningType.Continuous)
            {
                lock (_lockRunning)
                {
                    if (_runningType == RunningType.Continuous)
                    {
                        success = true;
                    }
                }
            }
            
            lock (_lockRunning)
            {
                if (_runningType == RunningType.Idle)
                {
                    _runningType = type;
                    _runCancelation = new CancellationTokenSource();
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Reports whether the device is usable. Otherwise, an offline device triggers a device
        /// rescan limited to MaxInitializationRun, and the offline flag is read again. Exceptions
        /// are swallowed, keeping the last known state, and an online result clears the registered
        /// errors.
        /// </summary>
        async Task<bool> CheckOnlineStateAsync(bool forcedDisconnect)
        {
            bool offline = forcedDisconnect;
            try
            {
                offline |= _spectrometer.IsOffline;

                if (!forcedDisconnect & offline)
                {
                    using (var cts = new CancellationTokenSource((int)MaxInitializationRun.TotalMilliseconds))
                    {
                        await _controller.GetKnownDevicesAsync(cts.Token);                        
                        offline = _spectrometer.IsOffline;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // A forced disconnect always makes offline true at this point, so every forced
                // check empties the resampled axis cache.
                if (forcedDisconnect & offline)
                    _resampledWavelengths = Array.Empty<double>();
                
                if (!offline)
                    _errorMessages.ClearErrors(_spectrometer.IsSaturated, _spectrometer.IsOffline, ForcedDisable);
            }

            return !offline;
        }
        #endregion
        #region DISPOSE
        private bool disposedValue;
        /// <summary>
        /// Disposes the driver, the corrections and the error controller once; disposedValue makes
        /// later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _spectrometer.Dispose();
                    _dispersionAmplitude?.Dispose();
                    SpectrometerCorrection?.Dispose();
                    _resampledWavelengths = Array.Empty<double>();
                    _errorMessages.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region MEASUREMENT TASK HELPERS

        /// <summary>
        /// Each read creates and queues a new task for one measurement, named for the logger and
        /// bound to the current claim's token.
        /// </summary>
        INotifyTaskExecution<ISpectrumXY> MeasurementTaskExecution =>
            new NotifyTaskExecution<ISpectrumXY>(Task.Run(async () =>                
                await MeasurementOperationAsync(_currentCancellationToken)
                , _currentCancellationToken), _loggerTl, "Spectrum Acquisition");

        /// <summary>
        /// Set of instructions that are handled in Asynchmode to perform continuous spectrum acqusition (including preliminary setting of the required acquision parameters)
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        async Task<ISpectrumXY> MeasurementOperationAsync(CancellationToken cancellationToken)
        {
            // Runs before every measurement, including continuous restarts, so a lost connection
            // is detected for each spectrum.
            var online = await CheckOnlineStateAsync(_forceDisconnect.Selection == 1);
            if (!online)
                throw new InvalidOperationException($"Spectrometer is disconnected");

            // Parameters changed during a continuous run reach the hardware with the next
            // spectrum.
            if (!await ApplyAcquisitionParametersAsync(true, cancellationToken))
                throw new InvalidOperationException($"Cannot set Acquisition Parameters before starting acquisition");
            
            var result = await _spectrometer.AcquireSingleSpectrumAsync(cancellationToken);                    
            //the latest tEMP:
            if (_runningType == RunningType.Single && result != null)
            {
                // The electronics temperature is refreshed only for single runs, and only when the
                // device is not hardware-triggered and is online.
                if (!_spectrometer.HwTriggerIn && !_spectrometer.IsOffline)
                    await _spectrometer.FetchTemperatureElectronicsAsync(cancellationToken);
            }
            return result;
        }


        INotifyTaskExecution<bool> DarkSpectrumTaskExecution(bool isDrop, bool isManual)
        {
            return new NotifyTaskExecution<bool>(Task.Run(async () =>
                await DarkSpectrumOperationAsync(isDrop, isManual, _currentCancellationToken), _currentCancellationToken), _loggerTl, "Dark Spectrum Acquisition");
        }

        /// <summary>
        /// Saves the shutter selection, exposure and average first. Unless it is dropping, it
        /// checks the device is online and applies parameters, including the shutter only in manual
        /// mode, and in automatic mode then closes the shutter. After the dark update it restores
        /// the saved selection. Example: an automatic dark with the shutter open closes it, takes
        /// the dark and reopens it, with the 40 ms delay after each move.
        /// </summary>
        async Task<bool> DarkSpectrumOperationAsync(bool isDrop, bool isManual, CancellationToken cancellationToken)
        {
            var origPosition = _shutter.Selection;
            var darkSpectrumExposure = Exposure;
            var darkSpectrumAverage = (int)HardwareAverage;

            if (!isDrop)
            {
                var online = await CheckOnlineStateAsync(_forceDisconnect.Selection == 1);
                if (!online)
                    throw new InvalidOperationException($"Spectrometer is disconnected");

                var success = await ApplyAcquisitionParametersAsync(isManual, cancellationToken);
                // Exposure and average are read back from the driver after the apply, so the
                // stored dark values match the hardware.
                darkSpectrumExposure = _spectrometer.ManualExposure;
                darkSpectrumAverage = _spectrometer.HwAverage;
                // SetShutter(0) only changes the selection; ApplyShutterAsync then drives the
                // hardware.
                if (!isManual && SetShutter(0))
                    success &= await ApplyShutterAsync(cancellationToken);

                if (!success)
                    throw new InvalidOperationException($"Cannot set Acquisition Parameters before starting acquisition");
            }

            var result = await _spectrometer.UpdateDarkSpectrumAsync(isDrop, cancellationToken);
            
            if (result)
            {
                DarkSpectrumAcquired = !isDrop;
                if (!isDrop)
                {
                    //store state of electronics
                    DarkSpectrumExposure = darkSpectrumExposure;
                    DarkSpectrumAverage = darkSpectrumAverage;
                    if (!_spectrometer.HwTriggerIn && !_spectrometer.IsOffline)
                        await _spectrometer.FetchTemperatureElectronicsAsync(cancellationToken);
                }    
            }

            // The saved selection is restored after both stored and failed updates; a drop leaves
            // the shutter alone.
            if (!isDrop && SetShutter(origPosition))
            {
                result &= await ApplyShutterAsync(cancellationToken);
            }

            return result;
        }
        #endregion

        #region Ethernet Settings Update Task       
        /// <summary>
        /// Wraps the network update in a tracked task that uses the current claim's token.
        /// </summary>
        INotifyTaskExecution<bool> EthernetSettingsTaskExecution(EthernetSettings ethernetSettings)
        {
            return new NotifyTaskExecution<bool>(Task.Run(async () =>
                await EthernetSettingsTaskExecution(ethernetSettings, _currentCancellationToken),
                _currentCancellationToken), _loggerTl, "Changing Ethernet Settings");
        }

        /// <summary>
        /// Writes the settings, soft resets the device, empties the resampled axis cache, waits for
        /// the device to come back online and reactivates it. Any failure rereads the settings from
        /// the device, so the local copy follows the hardware again.
        /// </summary>
        async Task<bool> EthernetSettingsTaskExecution(EthernetSettings ethernetSettings, CancellationToken cancellationToken)
        {
            bool success = await _spectrometer.SetEthernetSettingsAsync(ethernetSettings, cancellationToken);
            if (success)
            {
                success &= await _spectrometer.SoftResetAsync(false, cancellationToken);
                if (success)
                {
                    _resampledWavelengths = Array.Empty<double>();
                    success = await CheckOnlineStateAsync(_forceDisconnect.Selection == 1);
                    if (success)
                        Activate();
                }
            }
            
            if (!success) 
                SyncEthernetSettingsFromSpectrometer();

            return success;
        }
        #endregion
    }
}
