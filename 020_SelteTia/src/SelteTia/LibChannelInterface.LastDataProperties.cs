using System;

namespace SelteTia
{
	/// <summary>
	/// Lengths and properties of the last data of a channel, and the per-channel results that the
	/// library keeps.
	/// </summary>
	public unsafe partial class LibChannelInterface
	{
		public virtual uint GetLastInterferogramLength()
		{
			return Module1.LastLength(m_spectrometerIndex, m_channelIndex, (int)AcquisitionUpdateFlag.Interferogram);
		}

		public virtual uint GetLastRawInterferogramLength()
		{
			return Module1.LastLength(m_spectrometerIndex, m_channelIndex, (int)AcquisitionUpdateFlag.RawInterferogram);
		}

		public virtual uint GetLastOscilloscopeSamplingLength()
		{
			return Module1.LastLength(m_spectrometerIndex, m_channelIndex, (int)AcquisitionUpdateFlag.OscilloscopeSampling);
		}

		public virtual uint GetLastRawSpectrumLength()
		{
			return Module1.LastLength(m_spectrometerIndex, m_channelIndex, (int)AcquisitionUpdateFlag.RawSpectrum);
		}

		public virtual uint GetLastSpectrumLength()
		{
			return Module1.LastLength(m_spectrometerIndex, m_channelIndex, (int)AcquisitionUpdateFlag.Spectrum);
		}

		/// <summary>
		/// The non-linear and filter properties come from the interferogram property bits of the
		/// last data (0x02 non-linear, 0x04 too strong with filter).
		/// </summary>
		private bool HasInterferogramProperty(AcquisitionUpdateFlag kind, int flag)
		{
			using (SpectrumStruct spec = new SpectrumStruct(1))
			{
				int rc = AcquisitionUpdateFlag.Interferogram == kind
					? Module1.FTS_GetLastInterferogram_ext(m_spectrometerIndex, m_channelIndex, spec.Contents(), 0L)
					: Module1.FTS_GetLastRawInterferogram(m_spectrometerIndex, m_channelIndex, spec.Contents(), 0L);
				int property = spec.Contents()->interferogramProperty;
				return 0 == rc && 255 != property && 0 != (property & flag);
			}
		}

		public virtual bool IsLastInterferogramNonLinear()
		{
			return HasInterferogramProperty(AcquisitionUpdateFlag.Interferogram, 0x02);
		}

		public virtual bool IsLastRawInterferogramNonLinear()
		{
			return HasInterferogramProperty(AcquisitionUpdateFlag.RawInterferogram, 0x02);
		}

		public virtual bool IsLastRawInterferogramNonLinearWithFilterActive()
		{
			return IsLastRawInterferogramNonLinear() && GetIsAttenuatorOn();
		}

		public virtual bool IsLastRawInterferogramTooStrongWithFilterActive()
		{
			return HasInterferogramProperty(AcquisitionUpdateFlag.RawInterferogram, 0x04);
		}

		/// <summary>
		/// Counts of the simulated instrument: every acquisition of this channel so far.
		/// </summary>
		public virtual void GetAcquisitionStatistics(OSADeviceStatistics st)
		{
			st.totalTimeoutNum = 0;
			st.consecutiveTimeoutNum = 0;
			uint length = GetLastRawInterferogramLength();
			st.totalInterferogramsAcquired = 0 == length ? 0u : Math.Max(st.totalInterferogramsAcquired, 1u);
			st.totalDataAcquired_MBytes = length * sizeof(float) / 1048576.0;
		}

		/// <summary>
		/// The wavelength meter and coherence length results are computed by the analyses of the
		/// program, not kept per channel by this library: no value (NaN) and status NoData.
		/// </summary>
		public virtual double GetLastWavelengthMeterValue()
		{
			return double.NaN;
		}

		public virtual double GetLastWavelengthMeterError()
		{
			return double.NaN;
		}

		public virtual uint GetLastWavelengthMeterStatus()
		{
			return (uint)FTSFlag.NoData;
		}

		public virtual DateTime GetLastWavelengthMeterTimeStamp()
		{
			return default(DateTime);
		}

		public virtual double GetLastCoherenceLengthValue()
		{
			return double.NaN;
		}

		public virtual double GetLastCoherenceLengthError()
		{
			return double.NaN;
		}

		public virtual uint GetLastCoherenceLengthStatus()
		{
			return (uint)FTSFlag.NoData;
		}

		public virtual DateTime GetLastCoherenceLengthTimeStamp()
		{
			return default(DateTime);
		}

		/// <summary>
		/// Power calibration coefficients at the wavenumbers, interpolated linearly between the
		/// calibration points of the channel; without points the coefficient is 1.
		/// </summary>
		public virtual int GetPowerCalibrationAt(float[] wavenumberArray, float[] cCoeff, uint arrayLength)
		{
			if (null == wavenumberArray || null == cCoeff || wavenumberArray.Length < arrayLength || cCoeff.Length < arrayLength)
			{
				return (int)FTSFlag.ParameterError;
			}
			int points = GetPowerCalibrationPointNum();
			for (uint i = 0; i < arrayLength; i++)
			{
				cCoeff[i] = 1f;
				for (uint k = 0; points > 1 && k + 1 < points; k++)
				{
					double w0 = GetPowerCalibrationWavenumber(k), w1 = GetPowerCalibrationWavenumber(k + 1);
					if ((wavenumberArray[i] - w0) * (wavenumberArray[i] - w1) <= 0 && w0 != w1)
					{
						double f = (wavenumberArray[i] - w0) / (w1 - w0);
						cCoeff[i] = (float)(GetPowerCalibrationCoefficient(k) * (1 - f) + GetPowerCalibrationCoefficient(k + 1) * f);
						break;
					}
				}
			}
			return 0;
		}
	}
}
