/*
 * Wraps one channel of one spectrometer, identified by a spectrometer and channel index pair, and
 * forwards each operation to Module1 functions with those indices. Each GetLast fetch fills a
 * caller-supplied SpectrumStruct and, only on a zero return code, copies its timestamp into fields
 * that the matching accessors return later. Interferogram and oscilloscope fetches also cache gain
 * level and gain index, and interferogram fetches cache the signal offset too. Saturation,
 * peak-to-peak, contrast, environment and calibration queries go to the library on every call
 * instead of using these cached fields. Acquisition, detector and auto-store settings objects are
 * built from the indices and rebuilt whenever an index setter runs.
 */
using System;

namespace SelteTia
{
	public unsafe partial class LibChannelInterface : IChannelInterface, IDisposable
	{

		private ushort m_channelIndex;

		private ushort m_spectrometerIndex;

		private IAutoStoreOptions m_autoStoreOptions;

		private IChannelAcquisitionSettings m_channelAcquisitionSettings;

		private IOSAChannelProperties m_detectorSettings;

		public virtual event EventHandler<ContinuousProcessingCallbackEventArgs> OnSingleAcquisition;

		public virtual event EventHandler<ContinuousProcessingCallbackEventArgs> OnContinuousAcquisitionUpdate;

		private DateTime m_lastRawInterferogram_TimeStamp;

		private DateTime m_lastOscilloscopeSampling_TimeStamp;

		private DateTime m_lastRawSpectrum_TimeStamp;

		private DateTime m_lastInterferogram_TimeStamp;

		private DateTime m_lastSpectrum_TimeStamp;

		private double m_lastRawInterferogramGainLevel;

		private double m_lastOscilloscopeSamplingGainLevel;

		private double m_lastInterferogramGainLevel;

		private uint m_lastRawInterferogramGainIndex;

		private uint m_lastOscilloscopeSamplingGainIndex;

		private uint m_lastInterferogramGainIndex;

		private uint m_lastRawInterferogramSignalOffset;

		private uint m_lastInterferogramSignalOffset;

		public LibChannelInterface(uint indexOfSpectrometer, uint indexOfChannel)
		{
			// Accepts channel indices 0 through 6; a larger value throws before any field is
			// assigned.
			if (indexOfChannel > 6)
			{
				throw new ArgumentException("The channel index must be smaller than six.", "indexOfChannel");
			}
			// Only the channel index is range-checked here; the spectrometer index is narrowed to
			// 16 bits as given.
			m_spectrometerIndex = (ushort)indexOfSpectrometer;
			m_channelIndex = (ushort)indexOfChannel;
			// Until a successful fetch, each timestamp getter returns DateTime.MinValue and each
			// gain or offset getter returns zero.
			m_lastInterferogram_TimeStamp = default(DateTime);
			m_lastSpectrum_TimeStamp = default(DateTime);
			m_lastRawInterferogram_TimeStamp = default(DateTime);
			m_lastOscilloscopeSampling_TimeStamp = default(DateTime);
			m_lastRawSpectrum_TimeStamp = default(DateTime);
			m_lastInterferogramGainLevel = 0;
			m_lastInterferogramGainIndex = 0;
			m_lastInterferogramSignalOffset = 0U;
			m_lastRawInterferogramGainLevel = 0;
			m_lastRawInterferogramGainIndex = 0;
			m_lastRawInterferogramSignalOffset = 0U;
			m_lastOscilloscopeSamplingGainLevel = 0;
			m_lastOscilloscopeSamplingGainIndex = 0;
			// The settings objects capture the indices now; the IndexOfSpectrometer and
			// IndexOfChannel setters create them anew.
			m_channelAcquisitionSettings = new ChannelAcquisitionSettings(m_spectrometerIndex, m_channelIndex);
			m_detectorSettings = new DetectorProperties(m_spectrometerIndex, m_channelIndex);
			m_autoStoreOptions = new AutomaticFileStoreOptions(m_spectrometerIndex);
		}

		private void ReleaseResources()
		{
		}

		public virtual uint IndexOfSpectrometer
		{
			get
			{
				return m_spectrometerIndex;
			}
			set
			{
				// Accepts 0 through 8. All three settings objects are replaced, so references a
				// caller obtained earlier from AcquisitionSettings, ChannelDescription or
				// AutoStoreOptions still point at the old spectrometer. Cached last-fetch values
				// are kept and still describe the previous index until the next successful fetch.
				if (value > 8)
				{
					throw new ArgumentException("The spectrometer index must be smaller than eight.");
				}
				m_spectrometerIndex = (ushort)value;
				m_channelAcquisitionSettings = new ChannelAcquisitionSettings(m_spectrometerIndex, m_channelIndex);
				m_detectorSettings = new DetectorProperties(m_spectrometerIndex, m_channelIndex);
				m_autoStoreOptions = new AutomaticFileStoreOptions(m_spectrometerIndex);
			}
		}

		public virtual uint IndexOfChannel
		{
			get
			{
				return m_channelIndex;
			}
			set
			{
				// Accepts 0 through 6. The auto-store options are not rebuilt because
				// AutomaticFileStoreOptions takes only the spectrometer index.
				if (value > 6)
				{
					throw new ArgumentException("The channel index must be smaller than six.");
				}
				m_channelIndex = (ushort)value;
				m_channelAcquisitionSettings = new ChannelAcquisitionSettings(m_spectrometerIndex, m_channelIndex);
				m_detectorSettings = new DetectorProperties(m_spectrometerIndex, m_channelIndex);
			}
		}

		public virtual IOSAChannelProperties ChannelDescription
		{
			get
			{
				return m_detectorSettings;
			}
		}

		public virtual IChannelAcquisitionSettings AcquisitionSettings
		{
			get
			{
				return m_channelAcquisitionSettings;
			}
		}

		protected virtual void raise_OnSingleAcquisition(object sender, ContinuousProcessingCallbackEventArgs e)
		{
			// Copying the delegate to a local first means an unsubscribe on another thread cannot
			// null it between the check and the call; with no subscribers nothing happens.
			EventHandler<ContinuousProcessingCallbackEventArgs> eventHandler = OnSingleAcquisition;
			eventHandler?.Invoke(sender, e);
		}

		protected virtual void raise_OnContinuousAcquisitionUpdate(object sender, ContinuousProcessingCallbackEventArgs e)
		{
			EventHandler<ContinuousProcessingCallbackEventArgs> eventHandler = OnContinuousAcquisitionUpdate;
			eventHandler?.Invoke(sender, e);
		}

		public virtual IAutoStoreOptions AutoStoreOptions
		{
			get
			{
				return m_autoStoreOptions;
			}
		}

		public virtual OperationResult GetLastInterferogram(SpectrumStruct spec)
		{
			// A zero return code counts as success. On any other code the cached timestamp, gain
			// and offset keep their previous values, and the code is still returned wrapped in an
			// OperationResult.
			int returnCode = Module1.FTS_GetLastInterferogram_ext(m_spectrometerIndex, m_channelIndex, spec.Contents(), 0L);
			if (returnCode == 0)
			{
				m_lastInterferogram_TimeStamp = spec.TimeStamp;
				// Gain level is read from index 0 of the filled structure.
				m_lastInterferogramGainLevel = spec.GetGainLevel(0);
				m_lastInterferogramGainIndex = spec.CurrentGainIndexWithinAllowedGains;
				m_lastInterferogramSignalOffset = spec.GetSignalOffset();
			}
			return new OperationResult((OSACommandResult)returnCode);
		}

		public virtual DateTime GetLastInterferogramTimeStamp()
		{
			return m_lastInterferogram_TimeStamp;
		}

		public virtual double GetLastInterferogramGainLevel()
		{
			return m_lastInterferogramGainLevel;
		}

		public virtual uint GetLastInterferogramGainIndex()
		{
			return m_lastInterferogramGainIndex;
		}

		public virtual uint GetLastInterferogramSignalOffset()
		{
			return m_lastInterferogramSignalOffset;
		}

		public virtual void ClearLastInterferogram()
		{
			// Only the library-side data is cleared; the cached timestamp, gain and offset fields
			// here keep their values.
			Module1.FTS_ClearLastInterferogram_ext(m_spectrometerIndex, m_channelIndex);
		}

		public virtual OperationResult GetLastSpectrum(SpectrumStruct spec)
		{
			// Spectrum fetches cache only the timestamp; there are no gain or offset fields for
			// spectra.
			int returnCode = Module1.FTS_GetLastSpectrum_ext(m_spectrometerIndex, m_channelIndex, spec.Contents(), 0L);
			if (returnCode == 0)
			{
				m_lastSpectrum_TimeStamp = spec.TimeStamp;
			}
			return new OperationResult((OSACommandResult)returnCode);
		}

		public virtual DateTime GetLastSpectrumTimeStamp()
		{
			return m_lastSpectrum_TimeStamp;
		}

		public virtual void ClearLastSpectrum()
		{
			Module1.FTS_ClearLastSpectrum_ext(m_spectrometerIndex, m_channelIndex);
		}

		public virtual OperationResult GetLastRawInterferogram(SpectrumStruct spec)
		{
			int returnCode = Module1.FTS_GetLastRawInterferogram(m_spectrometerIndex, m_channelIndex, spec.Contents(), 0L);
			if (returnCode == 0)
			{
				m_lastRawInterferogram_TimeStamp = spec.TimeStamp;
				m_lastRawInterferogramGainLevel = spec.GetGainLevel(0);
				m_lastRawInterferogramGainIndex = spec.CurrentGainIndexWithinAllowedGains;
				m_lastRawInterferogramSignalOffset = spec.GetSignalOffset();
			}
			return new OperationResult((OSACommandResult)returnCode);
		}

		public virtual DateTime GetLastRawInterferogramTimeStamp()
		{
			return m_lastRawInterferogram_TimeStamp;
		}

		public virtual double GetLastRawInterferogramGainLevel()
		{
			return m_lastRawInterferogramGainLevel;
		}

		public virtual uint GetLastRawInterferogramGainIndex()
		{
			return m_lastRawInterferogramGainIndex;
		}

		public virtual uint GetLastRawInterferogramSignalOffset()
		{
			return m_lastRawInterferogramSignalOffset;
		}

		public virtual void ClearLastRawInterferogram()
		{
			Module1.FTS_ClearLastRawInterferogram(m_spectrometerIndex, m_channelIndex);
		}

		public virtual OperationResult GetLastOscilloscopeSampling(SpectrumStruct spec)
		{
			// Unlike the interferogram fetches, no signal offset is cached for oscilloscope
			// samplings.
			int returnCode = Module1.FTS_GetLastOscilloscopeSampling(m_spectrometerIndex, m_channelIndex, spec.Contents(), 0L);
			if (returnCode == 0)
			{
				m_lastOscilloscopeSampling_TimeStamp = spec.TimeStamp;
				m_lastOscilloscopeSamplingGainLevel = spec.GetGainLevel(0);
				m_lastOscilloscopeSamplingGainIndex = spec.CurrentGainIndexWithinAllowedGains;
			}
			return new OperationResult((OSACommandResult)returnCode);
		}

		public virtual DateTime GetLastOscilloscopeSamplingTimeStamp()
		{
			return m_lastOscilloscopeSampling_TimeStamp;
		}

		public virtual double GetLastOscilloscopeSamplingGainLevel()
		{
			return m_lastOscilloscopeSamplingGainLevel;
		}

		public virtual uint GetLastOscilloscopeSamplingGainIndex()
		{
			return m_lastOscilloscopeSamplingGainIndex;
		}

		public virtual void ClearLastOscilloscopeSampling()
		{
			Module1.FTS_ClearLastOscilloscopeSampling(m_spectrometerIndex, m_channelIndex);
		}

		public virtual OperationResult GetLastRawSpectrum(SpectrumStruct spec)
		{
			int returnCode = Module1.FTS_GetLastRawSpectrum(m_spectrometerIndex, m_channelIndex, spec.Contents(), 0L);
			if (returnCode == 0)
			{
				m_lastRawSpectrum_TimeStamp = spec.TimeStamp;
			}
			return new OperationResult((OSACommandResult)returnCode);
		}

		public virtual DateTime GetLastRawSpectrumTimeStamp()
		{
			return m_lastRawSpectrum_TimeStamp;
		}

		public virtual void ClearLastRawSpectrum()
		{
			Module1.FTS_ClearLastRawSpectrum(m_spectrometerIndex, m_channelIndex);
		}

		public virtual bool IsLastInterferogramSaturated()
		{
			// Reads the flag from the library's current last-interferogram state, not from the
			// SpectrumStruct passed to GetLastInterferogram.
			return Module1.FTS_GetLastInterferogramProperty_IsSaturated_ext(m_spectrometerIndex, m_channelIndex);
		}

		public virtual bool IsLastRawInterferogramSaturated()
		{
			return Module1.FTS_GetLastRawInterferogramProperty_IsSaturated(m_spectrometerIndex, m_channelIndex);
		}

		public virtual bool IsLastRawInterferogramSettled()
		{
			return Module1.FTS_GetLastRawInterferogramProperty_IsSettled(m_spectrometerIndex, m_channelIndex);
		}

		public virtual bool IsLastOscilloscopeSamplingSaturated()
		{
			return Module1.FTS_GetLastOscilloscopeSamplingProperty_IsSaturated(m_spectrometerIndex, m_channelIndex);
		}

		public virtual bool IsLastSpectrumBroadband()
		{
			// Both the broadband and the monochromatic checks query interferogram properties in
			// the library.
			return Module1.FTS_GetLastInterferogramProperty_IsBroadBand_ext(m_spectrometerIndex, m_channelIndex);
		}

		public virtual bool IsLastSpectrumMonochromatic()
		{
			return Module1.FTS_GetLastInterferogramProperty_IsMonochromatic_ext(m_spectrometerIndex, m_channelIndex);
		}

		public virtual double GetLastInterferogramMaxPeakToPeakSignal()
		{
			return Module1.FTS_GetLastInterferogramProperty_MaxPeakToPeakSignal_ext(m_spectrometerIndex, m_channelIndex);
		}

		public virtual double GetLastInterferogramMaxPeakToPeakPosition()
		{
			return Module1.FTS_GetLastInterferogramProperty_MaxPeakToPeakPosition_ext(m_spectrometerIndex, m_channelIndex);
		}

		public virtual double GetLastRawInterferogramMaxPeakToPeakSignal()
		{
			return Module1.FTS_GetLastRawInterferogramProperty_MaxPeakToPeakSignal(m_spectrometerIndex, m_channelIndex);
		}

		public virtual double GetLastRawInterferogramMaxPeakToPeakPosition()
		{
			return Module1.FTS_GetLastRawInterferogramProperty_MaxPeakToPeakPosition(m_spectrometerIndex, m_channelIndex);
		}

		public virtual double GetLastRawInterferogramContrast()
		{
			return Module1.FTS_GetLastRawInterferogramProperty_InterferogramContrast(m_spectrometerIndex, m_channelIndex);
		}

		public virtual float Read_Pressure()
		{
			// Pressure, temperature and humidity are per spectrometer, so every channel of the
			// same spectrometer gets the same reading.
			return Module1.FTS_GetInstrumentProperty_AtmosphericPressure(m_spectrometerIndex);
		}

		public virtual float Read_Temperature()
		{
			return Module1.FTS_GetInstrumentProperty_Temperature(m_spectrometerIndex);
		}

		public virtual float Read_RelativeHumidity()
		{
			return Module1.FTS_GetInstrumentProperty_RelativeHumidity(m_spectrometerIndex);
		}

		public virtual double GetPowerCalibrationCoefficient(uint index)
		{
			// The index is passed to the library unchecked; the count reported by
			// GetPowerCalibrationPointNum is its only bound shown here.
			return Module1.FTS_GetInstrumentProperty_CalibrationPower_ext(m_spectrometerIndex, m_channelIndex, index);
		}

		public virtual double GetPowerCalibrationWavenumber(uint index)
		{
			return Module1.FTS_GetInstrumentProperty_CalibrationWavenumber_ext(m_spectrometerIndex, m_channelIndex, index);
		}

		public virtual int GetPowerCalibrationPointNum()
		{
			uint result = Module1.FTS_GetInstrumentProperty_CalibrationCoefficients_ext(m_spectrometerIndex, m_channelIndex);
			// A count above int.MaxValue would come back negative after this cast.
			return (int)result;
		}


		public virtual int SetAttenuatorOnAndOff(byte attenuatorStatus)
		{
			// Returns the library's raw int code instead of wrapping it in an OperationResult as
			// the fetch methods do.
			return Module1.FTS_SetAttenuationFilterOnAndOff_std(m_spectrometerIndex, m_channelIndex, attenuatorStatus);
		}

		public virtual byte ReadAttenuatorStatus()
		{
			// The library result is narrowed to its low 8 bits.
			return (byte)Module1.FTS_GetAttenuationFilterStatus_std(m_spectrometerIndex, m_channelIndex);
		}



		public virtual bool GetIsAttenuatorOn()
		{
			return Module1.FTS_GetDetectorProperty_AttenuationFilterActive_std(m_spectrometerIndex, m_channelIndex);
		}

		public virtual bool GetIsAttenuatorAuto()
		{
			return Module1.FTS_GetDetectorProperty_AttenuationFilterAutomatic_std(m_spectrometerIndex, m_channelIndex);
		}

		public virtual bool GetIsAttenuatorAvailable()
		{
			return Module1.FTS_GetDetectorProperty_AttenuationFilterAvailable_std(m_spectrometerIndex, m_channelIndex);
		}
	
		public virtual string GetWavelengthRange()
		{
			// The minimum wavenumber gives the largest wavelength, since wavelength and wavenumber
			// are inversely related. Each bound is rounded to the nearest multiple of 5 nm, with
			// halves rounded away from zero: 1552.5 nm gives 310.5, which rounds to 311 and yields
			// 1555. If the maximum wavenumber converts to 1247.3 nm and the minimum to 1652.6 nm,
			// the result is "1245-1655 nm".
			int maxWavelength = (int)(Math.Round(Module1.FTS_Convert_WaveNumber_To_nm_vac_std(AcquisitionSettings.MinimumWavenumber) / 5.0, MidpointRounding.AwayFromZero) * 5.0);
			return ((int)(Math.Round(Module1.FTS_Convert_WaveNumber_To_nm_vac_std(AcquisitionSettings.MaximumWavenumber) / 5.0, MidpointRounding.AwayFromZero) * 5.0)).ToString() + "-" + maxWavelength.ToString() + " nm";
		}

		protected virtual void Dispose(bool disposing)
		{
			// Both branches end in the same ReleaseResources call, so disposing and non-disposing
			// paths behave identically.
			if (disposing)
			{
				ReleaseResources();
				return;
			}
			ReleaseResources();
		}

		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed after Dispose(true) has run, so the cleanup is not
			// repeated by the garbage collector.
			GC.SuppressFinalize(this);
		}
	}
}
