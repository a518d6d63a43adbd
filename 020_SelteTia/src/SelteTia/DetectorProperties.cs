/*
 * Exposes one detector channel of one spectrometer by forwarding each getter and setter to
 * Module1. Record looks up the channel's detector record again on every access, so nothing is
 * cached here and values track the library. Gain levels come from the shared Module1.GainLevels
 * table, the same for every channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteTia
{
    /// <summary>
    /// Properties of one detector channel of a spectrometer, read from the library.
    /// </summary>
    internal class DetectorProperties : IOSAChannelProperties
    {
        private readonly ushort m_spectrometerIndex;

        private readonly ushort m_channelIndex;

        public DetectorProperties(ushort spectrometerIndex, ushort channelIndex)
        {
            m_spectrometerIndex = spectrometerIndex;
            m_channelIndex = channelIndex;
        }

        private unsafe Module1.DetectorRecord Record
        {
            get { return Module1.Detector(Module1.FTS_GetInstrumentData(m_spectrometerIndex), m_channelIndex); }
        }

        /// <summary>
        /// AdcBits goes straight to the record with no range check.
        /// </summary>
        public virtual uint GetAdcBits() { return Record.AdcBits; }
        public virtual void SetAdcBits(uint value) { Record.AdcBits = value; }
        public virtual string GetSerial() { return Module1.Serial(m_spectrometerIndex); }

        public virtual float MinimumWavenumber
        {
            get { return Record.MinWaveNumber; }
            set { Record.MinWaveNumber = value; }
        }

        public virtual float MaximumWavenumber
        {
            get { return Record.MaxWaveNumber; }
            set { Record.MaxWaveNumber = value; }
        }

        public virtual DateTime GetPowerCalibrationDate() { return Record.CalibrationDate; }
        public virtual uint GetCalibrationCoefficientNum() { return Record.CalibrationCount; }
        /// <summary>
        /// Counts above 32 are stored as 32.
        /// </summary>
        public virtual void SetCalibrationCoefficientNum(uint value) { Record.CalibrationCount = Math.Min(value, 32u); }
        /// <summary>
        /// The index is not checked here.
        /// </summary>
        public virtual void SetPowerCalibrationWavenumber(uint index, float value) { Record.CalibrationWaveNumber[index] = value; }
        public virtual float GetPowerCalibrationWavenumber(uint index) { return Record.CalibrationWaveNumber[index]; }
        public virtual void SetPowerCalibrationCoefficient(uint index, float value) { Record.CalibrationCoefficient[index] = value; }
        public virtual float GetPowerCalibrationCoefficient(uint index) { return Record.CalibrationCoefficient[index]; }
        /// <summary>
        /// The detector type is queried by spectrometer and channel index, not read from the
        /// record.
        /// </summary>
        public virtual int GetDetectorType() { return Module1.FTS_GetInstrumentProperty_DetectorType_std(m_spectrometerIndex, m_channelIndex); }

        public virtual bool IsReferenceChannel()
        {
            return GetDetectorIdentifier().Contains("REF");
        }

        /// <summary>
        /// "D1", "D2" ... for the channels of the instrument, "Unknown" for the others.
        /// </summary>
        public virtual string GetDetectorIdentifier()
        {
            // Channel 0 gives "D1" and channel 1 gives "D2"; an index at or above the instrument's
            // channel count gives "Unknown".
            return m_channelIndex < Module1.ChannelCount(m_spectrometerIndex) ? "D" + (m_channelIndex + 1) : "Unknown";
        }

        public virtual double ReferenceWavelength
        {
            // Read from the spectrometer-wide properties, so every channel of a spectrometer
            // reports the same value.
            get { return Module1.FTS_GetInstrumentProperty_ReferenceWavelength(m_spectrometerIndex); }
        }

        public virtual float SamplesPerReferenceWavel
        {
            get { return Module1.FTS_GetInstrumentProperty_SamplesPerReference(m_spectrometerIndex); }
        }

        public virtual double AmplificationAtGainLevel(int level)
        {
            // Levels outside 0 to GainLevels.Length - 1 give 0.0 instead of throwing.
            return level >= 0 && level < Module1.GainLevels.Length ? Module1.GainLevels[level] : 0.0;
        }

        public virtual IReadOnlyList<int> ListAvailableGainIndices()
        {
            // One index per level: with three levels, 0, 1 and 2.
            return Enumerable.Range(0, Module1.GainLevels.Length).ToList();
        }

        public virtual IReadOnlyList<double> ListAvailableGainLevels()
        {
            // Each call returns a new list copied from the table, so changing it leaves
            // Module1.GainLevels as it is.
            return Module1.GainLevels.ToList();
        }

        public virtual IReadOnlyList<double> ListAllGainLevels()
        {
            // Same list as ListAvailableGainLevels: every level of the table counts as available.
            return Module1.GainLevels.ToList();
        }
    }
}
