namespace RalleLin.Devices
{
	using System;
	using System.Threading;

	using RalleLin.Data;
	using SelteTia;


	/// <summary>
	/// Device representing the environment sensing channel of an Optical Spectrum Analyzer.
	/// </summary>
	[DeviceClass("Environment Sensing Device")]
	public abstract class OSAChannelBase : OSAChannel,
	ISpectrumChannel, IChannel, IGainSwitchableChannel, IPowerCalibratedChannel, IChannelWithAttenuator, IChannelWithInterferogramSignalAnalyzer,
	IDisposable, IInterferogramAcquisitionChannel, ISpectrumAcquiringChannel, IInterferogramAcquiringChannel
	{
		protected IChannelInterface _channelInterface;
		private bool _isDisposed;
		protected FTSpectrum _lastInterferogram;
		protected FTSpectrum _lastSpectrum;
		public IChannelStatusOSA _status;
		private DeviceLog _log;

		// Constructor -----------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="OSAChannelBase"/> class.
		/// </summary>
		protected OSAChannelBase(IChannelInterface channelInterface)
		{
			// Every member uses the interface, so a null value is rejected at construction.
			if (channelInterface == null)
			{
				throw new ArgumentNullException("channelInterface", "Cannot construct an OSA channel without access to the channel interface.");
			}

			_channelInterface = channelInterface;
			_isDisposed = false;
		}

		#region Device Subsystem
		/// <summary>
		/// This event will be fired when interferogram data needs to be stored outside of the object.
		/// </summary>
		public event Action<FTSpectrum> OnSetExternalEnvironmentData = delegate { };
		/// <summary>
		/// This event will be fired when a general error has occured that could cause device instability.
		/// </summary>
		public event Action<int> OnThrowFailureException = delegate { };
		/// <summary>
		/// This event will be fired when the device must stop sending data.
		/// </summary>
		public event Action NotifyDeviceOfStopRetrieving = delegate { };
		/// <summary>
		/// This event will be fired when the device must power down the OSA.
		/// </summary>
		public event Action PoweringDown = delegate { };
		/// <summary>
		/// This event will be fired when the mode will change.
		/// </summary>
		public event Action<string, int> NotifyDeviceOfModeChange = delegate { };
		/// <summary>
		/// This event will be fired when control over the data buffer is passed to the user.
		/// </summary>
		public event Action<bool> NotifyDeviceOfDataUse = delegate { };

		/// <summary>
		/// This event will be fired when the gain level of the OSA will change.
		/// </summary>
		public event EventHandler OnChangeGainLevel = delegate { };

		/// <summary>
		/// This event will be fired when the signal offset of the OSA will change.
		/// </summary>
		public event EventHandler OnChangeSignalOffset = delegate { };


		public abstract ChannelGain Gain { get; }
		public abstract ChannelSignalOffset SignalOffset { get; }

		/// <summary>
		/// This call will force all settings to be sent to the channel.
		/// This is used in diagnostics to ensure that all settings will be correctly set and can be modified.
		/// </summary>
		public void CheckSettingsBeforeAcquisition()
		{
			FTSChannelAcquisitionSettings channelSettings = new FTSChannelAcquisitionSettings((int)_channelInterface.IndexOfSpectrometer, (int)_channelInterface.IndexOfChannel);
			// This only forces averaging to 1 on the settings object created here.
			if (channelSettings.AverageSpecNum != 1)
			{
				channelSettings.AverageSpecNum = 1;
			}
		}

		#endregion

		public virtual void Dispose()
		{
			Dispose(true);
			// The finalizer is skipped once resources are freed explicitly.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Finalizes the <see cref="OSAChannelBase"/> instance.
		/// </summary>
		~OSAChannelBase()
		{
			Dispose(false);
		}

		/// <summary>
		/// This function implements IDisposable.Dispose.
		/// You will have to override this function and handle the additional members of the new class.
		/// </summary>
		/// <param name="disposing">true - explicit call from Dispose(). false - called from destructor.</param>
		protected virtual void Dispose(bool disposing)
		{
			// A second call does nothing, so Dispose can safely run from both Dispose() and the
			// finalizer.
			if (_isDisposed)
			{
				return;
			}

			// Managed buffers are released only on an explicit dispose. From the finalizer they
			// may already have been finalized.
			if (disposing)
			{
				// Free data members
				if(_lastInterferogram != null)
				{
					_lastInterferogram.Dispose();
					_lastInterferogram = null;
				}
				if(_lastSpectrum != null)
				{
					_lastSpectrum.Dispose();
					_lastSpectrum = null;
				}
			}

			_isDisposed = true;
		}

		public virtual ushort SpecIndex
		{
			get { return (ushort)_channelInterface.IndexOfSpectrometer; }
		}

		public virtual ushort ChannelIndex
		{
			get { return (ushort)_channelInterface.IndexOfChannel; }
		}

		/// <summary>
		/// Represents an abstract spectrometer channel of some Thorlabs OSA.
		/// </summary>
		public virtual IChannelInterface ChannelInterface
		{
			get { return _channelInterface; }
		}

		public virtual IChannelStatusOSA Status
		{
			get { return _status; }
			set { _status = value; }
		}

		/// <summary>
		/// This method returns a human-readable string that represents the wavelength range the channel can measure.
		/// </summary>
		public string GetWavelengthRange()
		{
			return ChannelInterface.GetWavelengthRange();
		}

		protected virtual void SetExternalEnvironmentData(RalleLin.Data.FTSpectrum newData)
		{
			OnSetExternalEnvironmentData(newData);
		}

		/// <summary>
		/// Requests the interferogram to be sent from hardware to local storage, and retrieves the spectrum  from local storage. It is a non-blocking call.
		/// </summary>
		public OperationResult ReadOutInterferogramFromDevice()
		{
			uint interferogramLength = _channelInterface.GetLastInterferogramLength();
			if(_lastInterferogram == null)
			{
				_lastInterferogram = new FTSpectrum(interferogramLength, false, false);
			}
			// The buffer only grows. A shorter interferogram reuses the larger capacity, and a
			// longer one triggers Allocate.
			if(_lastInterferogram.Capacity < interferogramLength)
			{
				_lastInterferogram.Allocate(interferogramLength, false, false);
			}
			OperationResult result = _channelInterface.GetLastInterferogram(_lastInterferogram.ViewData());
			// Subscribers get the same buffer instance that the next read overwrites, not a copy.
			if(result.Success)
				OnSetExternalEnvironmentData(_lastInterferogram);

			// The gain stored in the first sample is compared with the last gain recorded in the
			// status. The event fires only when they differ by more than float.Epsilon, so
			// repeated reads at one gain stay silent. This requires _status to be set before any
			// read.
			if( result.Success && Math.Abs(_status.LastGainLevelUsed - _lastInterferogram.GetGain(0)) > float.Epsilon ) 
			{
				_status.LastGainLevelUsed = _lastInterferogram.GetGain(0);
				NotifyOfGainLevelChange();
			}
			return result;
		}

		/// <summary>
		/// This command will force the last spectrum to be updated from device hardware, which will cause the spectrum to appear in the expected buffer.
		/// </summary>
		public OperationResult ReadOutSpectrumFromDevice()
		{
			uint spectrumLength = _channelInterface.GetLastSpectrumLength();
			if (_lastSpectrum == null)
			{
				_lastSpectrum = new FTSpectrum(spectrumLength, true, false);
			}
			// As with the interferogram, the buffer is reallocated only when the new spectrum is
			// longer than its current capacity.
			if (_lastSpectrum.Capacity < spectrumLength)
			{
				_lastSpectrum.Allocate(spectrumLength, true, false);
			}

			OperationResult result = _channelInterface.GetLastSpectrum(_lastSpectrum.ViewData());

			if (result.Success)
				OnSetExternalEnvironmentData(_lastSpectrum);

			return result;
		}

		public void SetDeviceLogger(DeviceLog log)
		{
			_log = log;
		}

		protected void LogMessage(string errorMessage)
		{
			if (_log != null && !string.IsNullOrWhiteSpace(errorMessage))
			{
				_log.AppendMessage(errorMessage);
			}
		}

		/// <summary>
		/// This function will clear all buffered data.
		/// </summary>
		public void ClearCollectedData()
		{
			_channelInterface.ClearLastInterferogram();
			_channelInterface.ClearLastSpectrum();
		}

		#region IGainSwitchableChannel Members

		public double MinimumCalibratedWavelength()
		{
			return PowerCalibrationStart;
		}

		public double MaximumCalibratedWavelength()
		{
			return PowerCalibrationEnd;
		}

		// Required for smoothing in data processing
		public SmoothType InterferogramSmooth
		{
			get
			{
				return new SmoothType(
					_channelInterface.AcquisitionSettings.InterferogramSmoothType,
					_channelInterface.AcquisitionSettings.InterferogramSmoothParameter0,
					_channelInterface.AcquisitionSettings.InterferogramSmoothParameter1);
			}
			set
			{
				// The mode change is announced before the new settings are written.
				NotifyDeviceOfModeChange("InterferogramSmooth", (int)value);
				_channelInterface.AcquisitionSettings.InterferogramSmoothType = value.Value;
				_channelInterface.AcquisitionSettings.InterferogramSmoothParameter0 = value.Parameter(0);
				_channelInterface.AcquisitionSettings.InterferogramSmoothParameter1 = value.Parameter(1);
			}
		}

		/// <summary>
		/// This function must return true if the channel is a reference channel and false if it is a "regular" interferometer channel.
		/// </summary>
		public bool IsReferenceChannel()
		{
			return _channelInterface.ChannelDescription.IsReferenceChannel();
		}

		// Required for smooting in data processing
		public SmoothType SpectrumSmooth
		{
			get
			{
				return new SmoothType(
					_channelInterface.AcquisitionSettings.SpectrumSmoothType,
					_channelInterface.AcquisitionSettings.SpectrumSmoothParameter0,
					_channelInterface.AcquisitionSettings.SpectrumSmoothParameter1);
			}
			set
			{
				NotifyDeviceOfModeChange("SpectrumSmooth", (int)value);
				_channelInterface.AcquisitionSettings.SetSpectrumSmoothing(value.Value, value.Parameter(0), value.Parameter(1));
			}
		}

		public bool IsBlockingAimingBeamOpen { get; protected set; }
		/// <summary>
		/// This command controls the start of the spectrum along the x-axis.
		/// </summary>
		public double CropSpectrumFrom
		{
			get
			{
				// The largest wavenumber corresponds to the shortest wavelength, so the crop start
				// in nanometres is read from MaximumWavenumber.
				double wavenumber = _channelInterface.AcquisitionSettings.MaximumWavenumber;
				var wl = new NanometersVacuum();
				var wn = new Wavenumbers();
				return wl.ConvertValueTo(wavenumber, wn);
			}
			set
			{
				// The value is clamped into the channel's wavelength range. A 0.01 wavenumber
				// tolerance skips writes that would not change the setting, and it also avoids a
				// mode-change notice.
				value = Math.Max(this.MinimumWavelength(), Math.Min(this.MaximumWavelength(), value));
				double wavenumber = new Wavenumbers().ConvertValueTo(value, new NanometersVacuum());
				if (Math.Abs(wavenumber - _channelInterface.AcquisitionSettings.MaximumWavenumber) > 0.01f)
				{
					// The notification carries the wavelength truncated to an int, so fractional
					// nanometres are lost in the event only.
					NotifyDeviceOfModeChange("CropSpectrumFrom", (int)value);
					_channelInterface.AcquisitionSettings.MaximumWavenumber = (float)wavenumber;
				}
			}
		}

		/// <summary>
		/// This command controls the end wavelength of the spectrum along the x-axis.
		/// </summary>
		public double CropSpectrumTo
		{
			get
			{
				// The smallest wavenumber gives the longest wavelength, so it marks the crop end.
				double wavenumber = _channelInterface.AcquisitionSettings.MinimumWavenumber;
				var wl = new NanometersVacuum();
				var wn = new Wavenumbers();
				return wl.ConvertValueTo(wavenumber, wn);
			}
			set
			{
				value = Math.Max(this.MinimumWavelength(), Math.Min(this.MaximumWavelength(), value));
				double wavenumber = new Wavenumbers().ConvertValueTo(value, new NanometersVacuum());
				if (Math.Abs(wavenumber - _channelInterface.AcquisitionSettings.MinimumWavenumber) > 0.01f)
				{
					NotifyDeviceOfModeChange("CropSpectrumTo", (int)value);
					_channelInterface.AcquisitionSettings.MinimumWavenumber = (float)wavenumber;
				}
			}
		}

		public double MinimumWavelength()
		{
			var wl = new NanometersVacuum();
			var wn = new Wavenumbers();
			// The channel's maximum wavenumber bounds the minimum wavelength, and the minimum
			// wavenumber bounds the maximum.
			return wl.ConvertValueTo(_channelInterface.ChannelDescription.MaximumWavenumber, wn);
		}

		public double MaximumWavelength()
		{
			var wl = new NanometersVacuum();
			var wn = new Wavenumbers();
			return wl.ConvertValueTo(_channelInterface.ChannelDescription.MinimumWavenumber, wn);
		}

		/// <summary>
		/// This function returns the buffered spectrum data in preallocated memory.
		/// </summary>
		public void GetSpectrum(TraceData_Spectrum spectrum)
		{
			// _lastSpectrum is null until a spectrum has been read.
			spectrum.SetData(_lastSpectrum);
		}

		protected void NotifyOfGainLevelChange()
		{
			OnChangeGainLevel(this, EventArgs.Empty);
		}

		public AutomaticGainStatus AutoGainStatus
		{
			get { return _status.AutoGainStatus; }
		}

		protected void NotifyOfSignalOffsetChange()
		{
			OnChangeSignalOffset(this, EventArgs.Empty);
		}

		#endregion

		#region IChannelWithPowerCalibration Members

		/// <summary>
		/// This command returns the last spectrum  or null if there was no last spectrum.
		/// </summary>
		public ISpectrum LastSpectrum
		{
			get
			{
				if (_lastSpectrum == null)
					return null;
				// A clone is returned so that callers keep their data when the next read
				// overwrites the buffer. The status is updated as a side effect of this read.
				ISpectrum spectrum = _lastSpectrum.Clone();
				// The zero-fill factor is recorded so it can be shown through
				// LastUsedZeroFillFactor.
				_status.LastSpectrum_ZeroFillFactorUsed = _lastSpectrum.ZeroFillFactor;
				return spectrum;
			}

		}
		/// <summary>
		/// This command returns the last interferogram or null if there was no last interferogram.
		/// </summary>
		public ISpectrum LastInterferogram
		{
			get 
			{
				if (_lastInterferogram == null)
					return null;
				ISpectrum interferogram = _lastInterferogram.Clone();
				_status.LastInterferogram_Offset = _lastInterferogram.InterferogramOffset;
				_status.LastInterferogram_ApodizationPowerCompensation = _lastInterferogram.ApodizationPowerCompensation;
				return interferogram;
			}
		}

		/// <summary>
		/// This method returns an array of the calibration wavelengths.
		/// These represent the points at which a power calibration was performed.
		/// </summary>
		public CalibrationData GetPowerCalibration()
		{
			var points = PowerCalibrationPoints();
			int numberOfPoints = _channelInterface.GetPowerCalibrationPointNum();

			// With no calibration points the range is 0 to 0, as PowerCalibrationStart and End report.
			double calibrationStart = numberOfPoints == 0 ? 0 : points[0,0];
			double calibrationEnd = numberOfPoints == 0 ? 0 : points[numberOfPoints-1, 0];

			var data = new CalibrationData(calibrationStart, calibrationEnd, new Wavenumbers(), new MilliWatt(),
				points, PowerCalibrationCurve());
			return data;
		}


		public XAxisRange PowerCalibraterRange
		{
			get
			{
				return new XAxisRange(this.PowerCalibrationStart, 
					this.PowerCalibrationEnd, new Wavenumbers());
			}
		}
		
		/// <summary>
		/// This command returns the start of the x-axis for the current output power of veiwer in nanometers.
		/// </summary>
		public double PowerCalibrationStart
		{
			get
			{
				// The calibration region can be smaller than the wavelength range
				// the channel can measure.
				// Regardless the calibration range will always be within the wavelength range,
				// so that extrapolation is not necessary.
				int pointNumber = _channelInterface.GetPowerCalibrationPointNum();
				// With no calibration points the range reports 0 instead of scanning the points.
				if (pointNumber == 0)
					return 0;
				var wavlUnit = new NanometersVacuum();
				var windum = new Wavenumbers();
				double start = wavlUnit.ConvertValueTo(_channelInterface.GetPowerCalibrationWavenumber(0), windum);
				// The points are not assumed to be in order, so the minimum is taken over all of
				// them.
				for (uint x = 1; x < pointNumber; ++x)
				{
					start = Math.Min(wavlUnit.ConvertValueTo(_channelInterface.GetPowerCalibrationWavenumber(x), windum), start);
				}
				return start;
			}
		}


		/// <summary>
		/// This command returns the end of the x-axis for the current output power of the viewer in nanometers.
		/// </summary>
		public double PowerCalibrationEnd
		{
			get
			{
				int pointNumber = _channelInterface.GetPowerCalibrationPointNum();

				if (pointNumber == 0)
					return 0;
				var wavlUnit = new NanometersVacuum();
				var windum = new Wavenumbers();
				double end = wavlUnit.ConvertValueTo(_channelInterface.GetPowerCalibrationWavenumber(0), windum);
				// The maximum is taken over all points, which have no assumed order.
				for (uint x = 1; x < pointNumber; ++x)
				{
					end = Math.Max(wavlUnit.ConvertValueTo(_channelInterface.GetPowerCalibrationWavenumber(x), windum), end);
				}
				return end;
			}
		}


		private double[,] PowerCalibrationPoints()
		{
			int pointNumber = _channelInterface.GetPowerCalibrationPointNum();
			// Column 0 holds the wavenumber and column 1 holds the calibration coefficient for
			// each point.
			double[,] points = new double[pointNumber, 2];
			for (uint x = 0; x < pointNumber; ++x)
			{
				double wavenumber = _channelInterface.GetPowerCalibrationWavenumber(x);
				double coefficient = _channelInterface.GetPowerCalibrationCoefficient(x);
				points[x, 0] = wavenumber;
				points[x, 1] = coefficient;
			}
			return points;
		}

		/// <summary>
		/// This method calculates the array to plot the curve .
		/// </summary>
		/// <returns>First dimension contains wavelength, second dimension contains value</returns>
		private double[,] PowerCalibrationCurve()
		{
			// Create the post_spec wavelength array
			uint numberOfCalPoints = 4096; // Hardcoded length for calculating the calibration points
			float[] wavenumbers = new float[numberOfCalPoints];
			float[] values;
			// The conversion 1E7 / nm gives the wavenumber. The longest wavelength yields the
			// smallest wavenumber. Example: 1E7 / 2000 nm = 5000.
			double minWaveNumber = 1E7/MaximumWavelength();
			double maxWaveNumber = 1E7/MinimumWavelength();

			for (uint i = 0; i < numberOfCalPoints; i++)
			{
				// The points are evenly spaced and inclusive of both ends. i = 0 gives the
				// minimum, and i = 4095 gives the maximum.
				double currentWaveNumber = minWaveNumber + (maxWaveNumber - minWaveNumber) * i / (numberOfCalPoints - 1);
				wavenumbers[i] = (float)currentWaveNumber;
			}

			// Get power calibration array
			values = new float[numberOfCalPoints];
			// Note: New power calibration curve
			int ret = _channelInterface.GetPowerCalibrationAt(wavenumbers, values, numberOfCalPoints);
			// A nonzero return is reported through the event, but the values are still copied into
			// the result.
			if (ret != 0)
				OnThrowFailureException(ret);

			double[,] points = new double[numberOfCalPoints, 2];
			for (uint x = 0; x < numberOfCalPoints; ++x)
			{
				points[x, 0] = wavenumbers[x];
				points[x, 1] = values[x];
			}
			return points;
		}

		public bool IsAttenuatorAvailable
		{
			get { return _channelInterface.GetIsAttenuatorAvailable(); }
		}

		/// <summary>
		/// This command represents the OSA's attenuator.
		/// false indicates that the OSA's attenuator is off.
		/// true indicates that the OSA's attenuator is on.
		/// </summary>
		public bool IsAttenuatorOn
		{
			get { return _channelInterface.GetIsAttenuatorOn(); }
			// The current auto flag is read back from the device so that only the on bit changes.
			// Both flags are always sent together in one code.
			set { SetAttenuatorStatus(IsAttenuatorAutomatic, value); }
		}

		/// <summary>
		/// This command represents the OSA's attenuator's auto status.
		/// false indicates that the OSA's attenuator will not automatically adjust.
		/// true indicates that the OSA's attenuator will automatically adjust.
		/// </summary>
		public bool IsAttenuatorAutomatic
		{
			get { return _channelInterface.GetIsAttenuatorAuto(); }
			// The current on flag is read back from the device so that only the auto bit changes
			// in the code that is sent.
			set { SetAttenuatorStatus(value, IsAttenuatorOn); }
		}

		private bool SetAttenuatorStatus(bool isAuto, bool isOn)
		{
			if (IsAttenuatorAvailable)
			{
				// 2^2 for auto, 2^1 for on, 2^0 for avaliable 
				uint code = Convert.ToUInt32(isAuto) << 2 | Convert.ToUInt32(isOn) << 1 | 1;
				int ret = -1;

				// The write runs on a new thread that is not joined, so the check that follows
				// reads ret before that thread has run or while it is still running.
				new Thread(delegate()
					{
						ret = _channelInterface.SetAttenuatorOnAndOff((byte)code);
					}).Start();

				// A return of true therefore only means the attenuator was reported available and
				// a write was started. False is returned when ret still holds -1.
				if (ret == -1)
					return false;
				return true;
			}
			return false;
		}

		#endregion

		#region SingleMeasurement
		public DateTime GetCalibrationDate()
		{
			return _channelInterface.ChannelDescription.GetPowerCalibrationDate();
		}
		public string GetSerial()
		{
			string serial = _channelInterface.ChannelDescription.GetSerial();
			// An empty or missing serial becomes "NoSerial". Serials that start with a digit get
			// the prefix "SN", so "12345" becomes "SN12345".
			if (serial == null || serial.Length < 1)
				return "NoSerial";
			else if (char.IsDigit(serial[0]))
				return "SN" + serial;
			return serial;
		}

		public DateTime TimeStampOfLastAcquisition
		{
			get
			{
				return _channelInterface.GetLastInterferogramTimeStamp();
			}
		}

		[DeviceStatus("Number of Time outs", Unit.noUnit, Debug = true)]
		public uint TotalTimeoutNum
		{
			get 
			{ 
				return _status.TotalTimeoutNum; 
			}
		}

		[DeviceStatus("Number of interferograms acquired", Unit.noUnit, Debug = true)]
		public uint NumberOfInterferogramsAcquired
		{
			get { return _status.TotalInterferogramsAcquired; }
		}

		[DeviceStatus("Amount of data acquired from channel", Unit.noUnit, Debug = true)]
		public double TotalDataAcquired_MB
		{
			get { return _status.TotalDataAcquired_MBytes; }
		}

		[DeviceStatus("Currently set gain level", Unit.noUnit, Debug = true)]
		public double CurGainLevel
		{
			get
			{
				ChannelGain channelGain = Gain;
				int gainIndex = channelGain.CurrentGain;
				double gainLevel = channelGain.AmplificationAtGainLevel(gainIndex);

				return gainLevel;
			}
		}

		[DeviceStatus("Currently set gain index", Unit.noUnit, Debug = true)]
		public uint CurGainIndex
		{
			get
			{
				return (uint)Gain.CurrentGain;
			}
		}

		[DeviceStatus("Zero Fill Factor Set", Unit.noUnit, Debug = true)]
		public float LastUsedZeroFillFactor
		{
			get
			{
				return _status.LastSpectrum_ZeroFillFactorUsed;
			}
		}

		[DeviceStatus("Apodization Power Compensation", Unit.noUnit, Debug = true)]
		public double ApodizationPowerCompensation
		{
			get
			{
				return _status.LastInterferogram_ApodizationPowerCompensation;
			}
		}

		[DeviceStatus("Interferogram Offset", Unit.noUnit, Debug = true)]
		public double InterferogramOffset
		{
			get
			{
				return _status.LastInterferogram_Offset;
			}
		}

		public object DetectorSignalValue { get; internal set; }
		public abstract double LastMeasurementMaxPeakToPeakPosition { get; }
		public abstract double LastMeasurementMaxPeakToPeakSignal_counts { get; }
		public double LastMeasurementMaxPeakToPeakSignal_percent
		{
			get
			{
				uint bits = _channelInterface.ChannelDescription.GetAdcBits();
				// Full scale is 2^bits - 1. Example: with 16 bits, max is 65535, and 32767.5
				// counts reads as 50%.
				double max = Math.Pow(2, bits) - 1;
				return 100.0 * LastMeasurementMaxPeakToPeakSignal_counts / max;
			}
		}
		public abstract bool IsLastMeasurementSaturated { get; }
		public abstract bool IsLastMeasurementNonLinear { get; }
		public abstract double LastMeasurementGainLevel { get; }
		public abstract double LastMeasurementGainIndex { get; }
		public abstract uint LastMeasurementSignalOffset { get; }
		public abstract bool IsLastSpectrumMonochromatic { get; }
		public abstract bool IsLastSpectrumBroadband { get; }
		#endregion
	}

	internal class OSADetectorTemperatureMode : OSADeviceMode
	{
		public OSADetectorTemperatureMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
			: base(deviceInterface, owner, channelIndex)
		{
			// The list starts empty, and MaximumValue returns 0.
			m_modes = new System.Collections.Generic.List<SingleDeviceMode>();
		}

		public override bool Enabled
		{
			get
			{
				return _deviceInterface.CanChangeDetectorTemperature(_channelIndex);
			}
		}

		public override int MaximumValue()
		{
			return 0;
		}

		protected override string ModeName
		{
			get
			{
				return  "DetectorTemperatureMode";
			}
		}

		protected override string UserFriendlyModeName
		{
			get
			{
				return "Detector Temperature mode";
			}
		}
		
		protected override int ReadCurrentValue()
		{
			return _deviceInterface.GetCurrentDetectorTemperatureMode(_channelIndex);
		}

		protected override OperationResult SetCurrentValue(int newValue)
		{
			// Unlike the read, the write does not pass _channelIndex.
			return _deviceInterface.SetDetectorTemperatureMode((ushort)newValue);
		}
		protected override OperationResult SetCurrentValueAsynchronously(int newValue)
		{
			return _deviceInterface.SetDetectorTemperatureModeAsynchronously((ushort)newValue);
		}
	}
}
