/*
 * Drives a multi-channel spectrometer through an IDeviceInterface. The constructor builds one
 * OSA300Channel per hardware channel, the selectable-mode managers and three environment sensors,
 * then subscribes to the interface's mode-change events; the handlers turn those events into
 * NotifyOfModeChangeComplete calls. Finished acquisitions come back through OnSuccessfulRetrieval,
 * which chooses the data kind by flag, reads the stitched spectrum or the channel's data, updates
 * _status and the interval counter, and raises the matching event. Oscilloscope starts, piezo
 * alignment and calibration reads are passed to the interface. Dispose unsubscribes, closes the
 * spectrometer and drops _deviceInterface, after which the interface-backed members cannot be
 * used.
 */
namespace RalleLin.Devices.OSA30X
{
	using System;
	using System.Xml.Linq;
	using System.Linq;
	using System.Collections.Generic;
	using SelteTia;
	using RalleLin.Plugins;


	/// <summary>
	/// Combines the shared behaviour of OSADeviceBase with the oscilloscope, raw-interferogram,
	/// attenuator, piezo-alignment, calibration and stitched-channel interfaces. Most of the
	/// interface work is handed to _deviceInterface or to the OSA300Channel objects held in
	/// _detectors.
	/// </summary>
	[DeviceClass("Environment Sensing Device")]
	public class OSA300Device : OSADeviceBase, IOscilloscopeSamplingAcquisitionDevice, IMultipleChannelResamplingAcquisitionDevice, IMultipleChannelRawInterferogramAcquiringDevice, IMultipleChannelSignalOffsetDevice, IAttenuatorMultipleChannelDevice, ISingleSidedInterferogramAcquiringDevice, IDeviceWithPiezoAlignment, IDeviceWithUserCalibratableWavelength, IDeviceWithUserCalibratablePower, IDeviceWithUserCalibratableMotor, IDeviceWithStitchedChannel, IDisposable
	{
		/// <summary>
		/// Returned unchanged by GetSeriesIdentifier, so every instance reports the same series.
		/// </summary>
		public static readonly string SeriesIdentifier = "GOT_REDSTONE_SERIES";
		/// <summary>
		/// Fixed button states for this device: every entry is Enabled except Apodize, which is
		/// Disabled, and ORR, PhaseCorrection and LineSearch, which are Hidden. The list is static
		/// and mutable, so a change made through it is seen by every instance of this class.
		/// </summary>
		public static readonly List<KeyValuePair<ButtonHideIdentifier, ButtonState>> ButtonList = new List<KeyValuePair<ButtonHideIdentifier, ButtonState>>()
			{
			GenerateKeyValuePair(ButtonHideIdentifier.SaveSingle, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.ExportTrace, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.AutoSaveConfig, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.SaveAll, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.SaveImage, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Print, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Script, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Repeat, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Single, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.ConnectDevices, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Devices, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.AutoSetup, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.SignalAnalysis, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Pulsed, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.BackgroundCorrect, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.FreeSpaceAlign, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.SetPiezo, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.RedoPiezo, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.WavelengthCalibration, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.PowerCalibration, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.MotorCalibration, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Wavemeter, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Coherence, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.PowerAnalysis, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Statistics, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.CurveFit, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.PeakTrack, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.ValleyTrack, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Color, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.OSNR, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.ORR, ButtonState.Hidden),
			GenerateKeyValuePair(ButtonHideIdentifier.Invert, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.AddNoise, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Resample, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Undo, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Redo, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Apodize, ButtonState.Disabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Smooth, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.MathCurveFit, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.ZeroOut, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.CutTrace, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Derivative, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Convolve, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Stitch, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Math, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.CalculateSpectrum, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.CalculateInterferogram, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.PhaseCorrection, ButtonState.Hidden),
			GenerateKeyValuePair(ButtonHideIdentifier.ReferenceFit, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.Baseline, ButtonState.Enabled),
			GenerateKeyValuePair(ButtonHideIdentifier.LineSearch, ButtonState.Hidden),
			GenerateKeyValuePair(ButtonHideIdentifier.MeasurementAssistant, ButtonState.Enabled),
			};

		#region Private member variables

		/// <summary>
		/// Mode managers returned as-is by the overriding mode properties below. Each one is built
		/// with the device interface, this device as owner and a channel index, and each supplies
		/// the CurrentValue that the callback handlers report.
		/// </summary>
		private Redstone30XResolutionMode _resolutionModeManager;
		private Redstone30XSensitivityMode _sensitivityModeManager;
		private OSA30XDetectorTemperatureMode _temperatureModeManager;
		private OSA30XOscilloscopeAcquisitionTime _oscilloscopeAcquisitionTimeManager;
		private OSA30XOscilloscopeSampleRate _oscilloscopeSampleRateManager;
		private OSA30XOscilloscopeTriggerType _oscilloscopeTriggerTypeManager;
		/// <summary>
		/// Only stored and returned by OscilloscopeSamplingViewEnabled; nothing in this class reads
		/// it when acquiring.
		/// </summary>
		private bool _oscilloscopeSamplingViewEnabled;
		/// <summary>
		/// Backs OscilloscopeTriggerEdge only and is separate from the edge kept in
		/// AcquisitionSettings, which OscilloscopeTrigggerEdge reads and writes.
		/// </summary>
		private ushort _oscilloscopeTriggerEdge;
		/// <summary>
		/// Set once Dispose has run, so a second Dispose call, or the finalizer after Dispose,
		/// returns at once.
		/// </summary>
		private bool _isDisposed;
		/// <summary>
		/// Local record of the last TurnOnAlignmentMode or TurnOffAlignmentMode call; it starts
		/// false and is never read back from the hardware.
		/// </summary>
		private bool _alignmentModeOn;
		#endregion

		#region Constructors/Initializers

		/// <summary>
		/// RegisterChannels and RegisterCallbacks run only after every slot of _detectors holds a
		/// channel. The pressure, temperature and humidity sensors are built last, from the
		/// interface's instrument description and acquisition settings.
		/// </summary>
		public OSA300Device(IDeviceInterface deviceInterface) : base (deviceInterface)
		{
			var numberOfChannels = (int)deviceInterface.NumberOfChannels;
			// The array length comes from NumberOfChannels, so with zero channels the loop body
			// never runs and the manager fields and Apodization are left untouched.
			_detectors = new OSA300Channel[numberOfChannels];
			for (ushort channelIndex = 0; channelIndex < _deviceInterface.NumberOfChannels; channelIndex++)
			{
				_detectors[channelIndex] = new OSA300Channel(
					_deviceInterface.ChannelInterfaces[channelIndex]);

				_resolutionModeManager = new Redstone30XResolutionMode(_deviceInterface, this, channelIndex);
				_sensitivityModeManager = new Redstone30XSensitivityMode(_deviceInterface, this, channelIndex);
				_temperatureModeManager = new OSA30XDetectorTemperatureMode(_deviceInterface, this, channelIndex);
				_oscilloscopeAcquisitionTimeManager = new OSA30XOscilloscopeAcquisitionTime(_deviceInterface, this, channelIndex);
				_oscilloscopeSampleRateManager = new OSA30XOscilloscopeSampleRate(_deviceInterface, this, channelIndex);
				_oscilloscopeTriggerTypeManager = new OSA30XOscilloscopeTriggerType(_deviceInterface, this, channelIndex);
				Apodization = ApodizationType.Hann;//Default apodization type for OSA300
			}
			RegisterChannels();
			RegisterCallbacks();
			_pressureSensor = new OSA30XPressureSensor(this._deviceInterface.InstrumentDescription, this._deviceInterface.AcquisitionSettings);
			_temperatureSensor = new OSA30XTemperatureSensor(this._deviceInterface.InstrumentDescription, this._deviceInterface.AcquisitionSettings);
			_humiditySensor = new OSA30XHumiditySensor(this._deviceInterface.InstrumentDescription, this._deviceInterface.AcquisitionSettings);
			_isDisposed = false;
		}

		#endregion
		#region Destruction/Clean-up

		public void Dispose()
		{
			// Runs the managed clean-up first, then tells the garbage collector to skip the
			// finalizer, because the work is already done.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Finalizer path: it passes false, so only the disposed flag is set and neither the device
		/// interface nor the event subscriptions are touched.
		/// </summary>
		~OSA300Device() 
		{ 
			this.Dispose(false);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (this._isDisposed)
			{
				return;
			}
			if (disposing)
			{

				// Unsubscribing has to happen before _deviceInterface is set to null, because
				// DeregisterCallbacks dereferences it.
				this.DeregisterChannels();
				DeregisterCallbacks();

				// Free any other managed objects here.
				if (_deviceInterface != null)
				{
					// Callbacks are cleared before the spectrometer is closed. The reference is
					// then dropped, so a later call through it throws NullReferenceException
					// instead of reaching a closed device.
					this._deviceInterface.ClearCallbacks();
					this._deviceInterface.CloseSpectrometer();
					_deviceInterface = null;
				}
			}
			
			// Also set on the finalizer path, so any later Dispose(true) returns immediately.
			this._isDisposed = true;
		}
		#endregion
		#region Public member functions

		/// <summary>
		/// Registers callbacks for all mode changes for the device interface.
		/// </summary>
		public void RegisterCallbacks()
		{
			// Each handler added here is removed by DeregisterCallbacks. Calling this twice
			// without deregistering subscribes every handler twice, and each mode change is then
			// notified twice.
			_deviceInterface.OnResolutionModeChanged += OnChangeResolutionCB;
			_deviceInterface.OnSensitivityModeChanged += OnChangeSensitivityCB;
			_deviceInterface.OnDetectorTemperatureModeChanged += OnChangeDetectorTemperatureModeCB;
			_deviceInterface.OnOscilloscopeAcquisitionTimeChanged += OnChangeOscilloscopeAcquisitionTimeCB;
			_deviceInterface.OnOscilloscopeSampleRateChanged += OnChangeOscilloscopeSampleRateCB;
			_deviceInterface.OnOscilloscopeTriggerTypeChanged += OnChangeOscilloscopeTriggerTypeCB;
		}
		/// <summary>
		/// Deregisters callbacks for all mode changes for the device interface.
		/// </summary>
		public void DeregisterCallbacks()
		{
			_deviceInterface.OnResolutionModeChanged -= OnChangeResolutionCB;
			_deviceInterface.OnSensitivityModeChanged -= OnChangeSensitivityCB;
			_deviceInterface.OnDetectorTemperatureModeChanged -= OnChangeDetectorTemperatureModeCB;
			_deviceInterface.OnOscilloscopeAcquisitionTimeChanged -= OnChangeOscilloscopeAcquisitionTimeCB;
			_deviceInterface.OnOscilloscopeSampleRateChanged -= OnChangeOscilloscopeSampleRateCB;
			_deviceInterface.OnOscilloscopeTriggerTypeChanged -= OnChangeOscilloscopeTriggerTypeCB;
		}



		[DeviceStatus("Resolution mode", Unit.noUnit)]
		public OSA30XResolutionModeValue CurrentResolutionMode
		{
			get
			{
				// The manager's integer value is cast straight to the enum; an integer with no
				// named member still casts without error.
				return (OSA30XResolutionModeValue)_resolutionModeManager.CurrentValue();
			}
		}
		[DeviceStatus("Sensitivity mode", Unit.noUnit)]
		public OSA30XSensitivityModeValue CurrentSensitivityMode
		{
			get
			{
				return (OSA30XSensitivityModeValue)_sensitivityModeManager.CurrentValue();
			}
		}
		/// <summary>
		/// Returns the manager object itself, so callers select a mode through it; no new instance
		/// is made per access.
		/// </summary>
		public override DiscreteSelectableDeviceMode ResolutionMode
		{
			get { return _resolutionModeManager; }
		}

		public override DiscreteSelectableDeviceMode SensitivityMode
		{
			get { return _sensitivityModeManager; }
		}

		public override DiscreteSelectableDeviceMode OscilloscopeAcquisitionTime
		{
			get { return _oscilloscopeAcquisitionTimeManager; }
		}
		public override DiscreteSelectableDeviceMode OscilloscopeSampleRate
		{
			get { return _oscilloscopeSampleRateManager; }
		}
		public override DiscreteSelectableDeviceMode OscilloscopeTriggerType
		{
			get { return _oscilloscopeTriggerTypeManager; }
		}

		#region Alignment functions
		/// <summary>
		/// Resets the piezo alignment.
		/// </summary>
		public void ResetPiezoAlignmentToCenter()
		{
			// Both axes receive the same value.
			int xyAlignmentMidRange = (37);
			_deviceInterface.SetPiezoAlignmentToXY(xyAlignmentMidRange, xyAlignmentMidRange);
		}

		/// <summary>
		/// Resets the piezo alignment.
		/// </summary>
		///<param name="xVoltage"> X piezo alignment ranging from 0 to 72</param>
		///<param name="yVoltage"> Y piezo alignment ranging from 0 to 72</param>
		public void ResetPiezoAlignmentToVoltageXY(int xVoltage, int yVoltage)
		{
			// The values go to the interface unchanged; no range check happens here.
			_deviceInterface.SetPiezoAlignmentToXY(xVoltage, yVoltage);
		}

		/// <summary>
		/// Repeat the piezo alignment.
		/// </summary>
		public void RedoPiezoAlignment()
		{
			// This overload passes no channel index; the overload below forwards one to the
			// interface.
			_deviceInterface.RerunPiezoAlgorithm();
		}
		/// <summary>
		/// Repeat the piezo alignment.
		/// </summary>
		public void RedoPiezoAlignment(ushort channelIndex)
		{
			_deviceInterface.RerunPiezoAlgorithm(channelIndex);
		}
		/// <summary>
		/// Gets the piezo alignment coordinates.
		/// </summary>
		public Tuple<Int32, Int32> GetPiezoAlignmentCoordinates()
		{
			return _deviceInterface.GetPiezoAlignment();
		}
		/// <summary>
		/// Gets the last calibrate piezo X,Y alignment coordinates
		/// </summary>
		/// <returns>Last X,Y calibration coordiantes</returns>
		public Tuple<Int32, Int32> GetLastAutomaticPiezoAlignmentCoordinates()
		{
			return _deviceInterface.GetLastCalibratedPiezoAlignment();
		}



		public void TurnOffAlignmentMode()
		{
			// Any running acquisition is cancelled before the flag and the hardware mode change,
			// in both directions.
			CancelAcquisition();
			_alignmentModeOn = false;
			_deviceInterface.TurnOffAlignmentMode();
		}

		public void TurnOnAlignmentMode()
		{
			CancelAcquisition();
			_alignmentModeOn = true;
			//Put mirror in 'align' mode
			_deviceInterface.TurnOnAlignmentMode();
		}
		public bool IsAlignmentModeOn()
		{
			// Reports the local flag only and does not query the device.
			return _alignmentModeOn;
		}
		#endregion
		/// <summary>
		/// Reads the calibration for pm calculations through the device interface.
		/// </summary>
		public bool ReadPowerCalibrationCoefficients()
		{
			// Returns true whatever the interface call does; a failure there can only surface as
			// an exception.
			_deviceInterface.ReadPowerCalibrationCoefficients();
			return true;
		}

		/// <summary>
		/// Same pattern as ReadPowerCalibrationCoefficients: forwards the read and returns true.
		/// </summary>
		public bool ReadWavelengthCalibration()
		{
			_deviceInterface.ReadWavelengthCalibration();

			return true;
		}
		#endregion
		#region Public member properties

		public override DiscreteSelectableDeviceMode DetectorTemperatureMode
		{
			get { return _temperatureModeManager; }
		}
		#region callback function handlers

		/// <summary>
		/// Each handler ignores its arguments and re-reads the value from the mode property. The
		/// notification therefore carries the mode's value at handling time, paired with the
		/// property name as a string.
		/// </summary>
		protected void OnChangeResolutionCB(object sender, EventArgs ignored)
		{
			NotifyOfModeChangeComplete("ResolutionMode", ResolutionMode.CurrentValue());
		}



		protected void OnChangeSensitivityCB(object sender, EventArgs ignored)
		{
			NotifyOfModeChangeComplete("SensitivityMode", SensitivityMode.CurrentValue());
		}


		protected void OnChangeDetectorTemperatureModeCB(object sender, EventArgs ignored)
		{
			NotifyOfModeChangeComplete("DetectorTemperatureMode", DetectorTemperatureMode.CurrentValue());
		}



		protected void OnChangeOscilloscopeAcquisitionTimeCB(object sender, EventArgs ignored)
		{
			NotifyOfModeChangeComplete("OscilloscopeAcquisitionTime", OscilloscopeAcquisitionTime.CurrentValue());
		}



		protected void OnChangeOscilloscopeSampleRateCB(object sender, EventArgs ignored)
		{
			NotifyOfModeChangeComplete("OscilloscopeSampleRate", OscilloscopeSampleRate.CurrentValue());
		}

		protected void OnChangeOscilloscopeTriggerTypeCB(object sender, EventArgs ignored)
		{
			NotifyOfModeChangeComplete("OscilloscopeTriggerType", OscilloscopeTriggerType.CurrentValue());
		}

		/// <summary>
		/// Explicit interface implementation that builds a new array on each access by casting
		/// every channel. Array.ConvertAll throws InvalidCastException if any channel does not
		/// implement the interface.
		/// </summary>
		IRawInterferogramAcquiringChannel[] IMultipleChannelRawInterferogramAcquiringDevice.Channels
		{
			get
			{
				return Array.ConvertAll(_detectors, new Converter<OSAChannelBase, IRawInterferogramAcquiringChannel>(x => (IRawInterferogramAcquiringChannel)x));
			}
		}

		/// <summary>
		/// Also rebuilt on each access; OnSuccessfulRetrieval reads it twice per data kind, so each
		/// of those reads allocates a fresh array.
		/// </summary>
		public OSA300Channel[] OSA300Channels
		{
			get
			{
				return Array.ConvertAll(_detectors, new Converter<OSAChannelBase, OSA300Channel>(x => (OSA300Channel)x));
			}
		}

		/// <summary>
		/// Dispatches on the update flag. A spectrum update is handled here only for the channel
		/// returned by GetDefaultWriteChannel(Spectrum), which is the stitched channel; spectra
		/// from other channels and unrecognised flags go to the base class. For a finished single
		/// acquisition, the status flags are cleared, RemainingAcquisitions becomes -1 and the
		/// interval counter stops, before the stitched spectrum is read and announced.
		/// </summary>
		public override void OnSuccessfulRetrieval(AcquisitionUpdateFlag updatedSpec, bool singleAcquisition, ushort channelIndex, bool isFinished)
		{
			switch (updatedSpec)
			{
				case AcquisitionUpdateFlag.FLAG_SPECTRUM_UPDATED:
					if (channelIndex == GetDefaultWriteChannel(DisplayView.Spectrum))
					{
						_intervalCounter.OnAcquiredSpectrum(_deviceInterface.IndexOfSpectrometer, channelIndex);

						if (singleAcquisition && isFinished)
						{
							_status.SingleAcquisitionRunning = false;
							_status.ContinuousAcquisitionRunning = false;
							_status.RemainingAcquisitions = -1;
							_intervalCounter.StopAcquisition();
						}

						// Counted whether or not the stitched read-out that follows succeeds.
						_nSpectraAcquired = _nSpectraAcquired + 1;

						// A failed read-out raises no event, but the status updates above still
						// stand.
						var openResult = ReadOutStitchedSpectrumFromDevice();
						if (openResult.Success)
						{
							NotifyOfRetrievedSpectrum(channelIndex);
						}
					}
					else
					{
						base.OnSuccessfulRetrieval(updatedSpec, singleAcquisition, channelIndex, isFinished);
					}
					break;
				case AcquisitionUpdateFlag.FLAG_RAW_INTERFEROGRAM_UPDATED:
					{
						// Raw interferogram and raw spectrum updates read from the channel at
						// channelIndex and raise an event only if that read succeeds; _status is
						// left unchanged.
						var openResult = OSA300Channels[channelIndex].ReadOutRawInterferogramFromDevice();
						if (openResult.Success)
						{
							this.NotifyOfRetrievedRawInterferogram(OSA300Channels[channelIndex], EventArgs.Empty);
						}
					}
					break;
				case AcquisitionUpdateFlag.FLAG_OSCILLOSCOPE_SAMPLING_UPDATED:
					{
						// Unlike the spectrum case, a single oscilloscope acquisition is marked
						// finished on its first update without checking isFinished.
						// ContinuousAcquisitionRunning and RemainingAcquisitions are left as they
						// were.
						if (singleAcquisition)
						{
							_status.SingleAcquisitionRunning = false;
							_intervalCounter.StopAcquisition();
						}

						var openResult = OSA300Channels[channelIndex].ReadOutOscilloscopeSamplingFromDevice();
						if (openResult.Success)
						{
							this.NotifyOfRetrievedOscilloscopeSampling(OSA300Channels[channelIndex], EventArgs.Empty);
						}
					}
					break;
				case AcquisitionUpdateFlag.FLAG_RAW_SPECTRUM_UPDATED:
					{
						var openResult = OSA300Channels[channelIndex].ReadOutRawSpectrumFromDevice();
						if (openResult.Success)
						{
							this.NotifyOfRetrievedRawSpectrum(OSA300Channels[channelIndex], EventArgs.Empty);
						}
					}
					break;
				default:
					base.OnSuccessfulRetrieval(updatedSpec, singleAcquisition, channelIndex, isFinished);
					break;
			}
		}
		#endregion


		#endregion


		#region IOscilloscopeSamplingAcquisitionDevice functions and properties

		/// <summary>
		/// Initialised with an empty delegate, so raising it never needs a null check.
		/// </summary>
		public virtual event EventHandler<NewMeasurementEventArgs> OnRetrievedOscilloscopeSampling = delegate { };

		public bool OscilloscopeSamplingViewEnabled
		{
			get
			{
				return _oscilloscopeSamplingViewEnabled;
			}
			set
			{
				_oscilloscopeSamplingViewEnabled = value;
			}
		}

		public ISignalOffsetChannel[] SignalOffsetChannels
		{
			get
			{
				// Casts the channel array itself instead of converting each element, so the result
				// is the same array object as _detectors. The cast succeeds only if OSA300Channel,
				// the element type the constructor creates, implements ISignalOffsetChannel.
				return (ISignalOffsetChannel[])_detectors;
			}
		}
		public IChannelWithAttenuator[] AttenuatorChannels
		{
			get
			{
				// The identity converter relies on an implicit conversion from OSAChannelBase; a
				// new array is returned on each access.
				return Array.ConvertAll(_detectors, new Converter<OSAChannelBase, IChannelWithAttenuator>(x => x));
			}
		}
		
		/// <summary>
		/// Raises OnRetrievedOscilloscopeSampling with this device and the channel's index. Any
		/// object that is not an OSAChannelBase causes an ArgumentException before the event is
		/// raised.
		/// </summary>
		protected void NotifyOfRetrievedOscilloscopeSampling(object obj, EventArgs ignored)
		{
			if (!(obj is OSAChannelBase))
			{
				throw new ArgumentException("Object notifying device of new raw interferogram is not a channel", "obj");
			}
			var detector = (OSAChannelBase)obj;

			OnRetrievedOscilloscopeSampling(this, new NewMeasurementEventArgs(this, detector.ChannelIndex));
		}



		/// <summary>
		/// Same check-then-raise pattern as the oscilloscope notifier, here for raw interferograms
		/// and, below, for raw spectra.
		/// </summary>
		protected void NotifyOfRetrievedRawInterferogram(object obj, EventArgs ignored)
		{
			if (!(obj is OSAChannelBase))
			{
				throw new ArgumentException("Object notifying device of new raw interferogram is not a channel", "obj");
			}
			var detector = (OSAChannelBase)obj;
			
			OnRetrievedRawInterferogram(this, new NewMeasurementEventArgs(this, detector.ChannelIndex));
		}

		protected void NotifyOfRetrievedRawSpectrum(object obj, EventArgs ignored)
		{
			if (!(obj is OSAChannelBase))
			{
				throw new ArgumentException("Object notifying device of new raw spectrum is not a channel", "obj");
			}
			var detector = (OSAChannelBase)obj;
			
			OnRetrievedRawSpectrum(this, new NewMeasurementEventArgs(this, detector.ChannelIndex));
		}

		public virtual event EventHandler<NewMeasurementEventArgs> OnRetrievedRawInterferogram = delegate { };

		public virtual event EventHandler<NewMeasurementEventArgs> OnRetrievedRawSpectrum = delegate { };

		public ushort OscilloscopeTriggerEdge
		{
			get
			{
				return _oscilloscopeTriggerEdge;
			}
			set
			{
				_oscilloscopeTriggerEdge = value;
			}
		}
		
		/// <summary>
		/// Unlike OscilloscopeTriggerEdge above, this property reads and writes the device
		/// interface's AcquisitionSettings.
		/// </summary>
		public ushort OscilloscopeTrigggerEdge
		{
			get
			{
				return _deviceInterface.AcquisitionSettings.OscilloscopeTriggerEdge;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentException("Cannot set the Trigger Edge to a negative time value. ", "value");
				}
				value = Math.Max(value, (ushort)0);
				_deviceInterface.AcquisitionSettings.OscilloscopeTriggerEdge = value;
			}
		}

		public string[] OscilloscopeTriggerEdges
		{
			get
			{
				// A new two-element array is built on every call, so changes a caller makes to it
				// affect nothing else.
				return new string[] { "Rising", "Falling" };
			}
		}


		#endregion

		#region IDeviceWithAttenuator Members

		public bool IsAttenuatorAvailable
		{
			get 
			{
				// True as soon as one channel reports an attenuator; false when none does or when
				// there are no channels.
				foreach (var channel in _detectors)
				{
					if (channel.IsAttenuatorAvailable) 
						return true;
				}
				return false;
			}
		}
		#endregion

		#region Added functions to update

		public void ForceGainCalibration()
		{
			_deviceInterface.ForceGainCalibrationAsynchrously();
		}
		
		#endregion
		/// <summary>
		/// Configures the hardware to acquire multiple oscilloscope samplings one after the other until
		/// acquisition is halted. Uses client-side interpacket timing and client-side power sampling.
		/// </summary>
		public int StartSingleOscilloscopeSamplingAcquisition()
		{
			// PrepareForAcquisition returning false is reported as InvalidConfiguration, and nothing
			// is sent to the device.
			if (!PrepareForAcquisition())
			{
				return (int)FTSFlag.InvalidConfiguration;
			}
			var openResult = _deviceInterface.AcquireSingleOscilloscopeSampling();
			// The running flag mirrors the start result, so a failed start also clears an earlier
			// single-run flag. On success, unlike the continuous starts, the interval counter is
			// started and NotifyOfDataUse(true) is called.
			_status.SingleAcquisitionRunning = openResult.Success;
			if (openResult.Success)
			{
				//We do not start power readings for the oscilloscope device
				_intervalCounter.StartAcquisition();
				this.NotifyOfSingleAcquisitionStarted();
			}
			if (openResult.Success)
			{
				NotifyOfDataUse(true);
			}
			
			// Returns the interface's return code whether the start succeeded or not.
			return openResult.ReturnCode;
		}

		public int StartContinuousOscilloscopeSamplingAcquisition()
		{
			if (!PrepareForAcquisition())
			{
				return (int)FTSFlag.InvalidConfiguration;
			}
			var openResult = _deviceInterface.StartContinuousOscilloscopeSampling();
			_status.ContinuousAcquisitionRunning = openResult.Success;
			// Set to -1 even when the start fails; the counted overload below sets
			// RemainingAcquisitions only on success.
			_status.RemainingAcquisitions = -1;
			if (openResult.Success)
			{
				NotifyUserThatContinuousAcquistionHasStarted();
			}
			return openResult.ReturnCode;
		}

		public int StartContinuousOscilloscopeSamplingAcquisition(int numberOfSpectraToAcquire)
		{
			if (!PrepareForAcquisition())
			{
				return (int)FTSFlag.InvalidConfiguration;
			}
			// The int count is cast to UInt32 without a check, so under the default unchecked
			// conversion a negative count becomes a large unsigned value.
			var openResult = _deviceInterface.StartContinuousOscilloscopeSampling((UInt32)numberOfSpectraToAcquire);
			_status.ContinuousAcquisitionRunning = openResult.Success;
			
			if (openResult.Success)
			{
				NotifyUserThatContinuousAcquistionHasStarted();
				_status.RemainingAcquisitions = numberOfSpectraToAcquire;
			}
			return openResult.ReturnCode;
		}
		
		#region ISingleSidedInterferogramAcquiringDevice Members - Read below!

		/// <summary>
		/// Gets the default channel to write to based on a DisplayView.
		/// </summary>
		/// <param name="displayView">DisplayView to determine what channel to write to.</param>
		/// <returns>Index of channel to write to.</returns>
		public override ushort GetDefaultWriteChannel(DisplayView displayView)
		{
			// For the spectrum view the stitched channel is the target, which matches the channel
			// check in OnSuccessfulRetrieval.
			if (displayView == DisplayView.Spectrum)
			{
				return GetStitchedChannelIndex();
			}

			// Other views prefer the first non-reference channel, and the first channel is used
			// only when every channel is a reference channel. For example, with channel 0 a
			// reference channel and channel 1 not, the result is 1; with both as reference
			// channels, it is 0.
			bool containsAllReferenceChannels = true;
			foreach (var channel in OSA300Channels)
			{
				if (!channel.IsReferenceChannel())
				{
					containsAllReferenceChannels = false;
				}
			}

			foreach (OSA300Channel channel in this.Channels)
			{
				if (containsAllReferenceChannels || (!channel.IsReferenceChannel()))
				{
					return channel.ChannelIndex;
				}
			}
			// Reached when no channel in this.Channels qualified, for example when it is empty.
			throw new ArgumentException("No suitable channel to write to.");
		}
		public override string GetSeriesIdentifier()
		{
			return OSA300Device.SeriesIdentifier;
		}

		#endregion

		public ushort GetStitchedChannelIndex()
		{
			return _deviceInterface.GetStitchedSpectrumChannelIndex();
		}
	}
}
