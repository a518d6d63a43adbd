/*
 * Reads and writes one channel's detector record through Record, and answers instrument and gain
 * questions from the library. Record fetches the record again on every access and uses channel 0
 * when the channel index is negative. Instrument values fall back to zero when there is no
 * instrument index. The gain lists are built from the library's gain table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteTia
{
    /// <summary>
    /// Detector record of the instrument block, per channel (an owned block uses channel 0).
    /// </summary>
    public partial class FTSDetectorSettings
    {
        private unsafe Module1.DetectorRecord Record
        {
            get { return Module1.Detector(instrumentData, Math.Max(0, channelIndex)); }
        }

        public virtual uint GetAdcBits() { return Record.AdcBits; }
        public virtual void SetAdcBits(uint value) { Record.AdcBits = value; }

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
        /// The count is capped at 32, so asking for 40 stores 32.
        /// </summary>
        public virtual void SetCalibrationCoefficientNum(uint value) { Record.CalibrationCount = Math.Min(value, 32u); }
        /// <summary>
        /// Callers keep the index below the coefficient count, since these accessors pass it
        /// straight to the record's arrays.
        /// </summary>
        public virtual void SetPowerCalibrationWavenumber(uint index, float value) { Record.CalibrationWaveNumber[index] = value; }
        public virtual float GetPowerCalibrationWavenumber(uint index) { return Record.CalibrationWaveNumber[index]; }
        public virtual void SetPowerCalibrationCoefficient(uint index, float value) { Record.CalibrationCoefficient[index] = value; }
        public virtual float GetPowerCalibrationCoefficient(uint index) { return Record.CalibrationCoefficient[index]; }
        public virtual int GetDetectorType() { return Record.DetectorType; }
        public virtual bool IsReferenceChannel() { return false; }

        public virtual double ReferenceWavelength
        {
            // A negative instrument index gives 0.0 without asking the library; otherwise the
            // index is narrowed to ushort for the call.
            get { return instrumentIndex < 0 ? 0.0 : Module1.FTS_GetInstrumentProperty_ReferenceWavelength((ushort)instrumentIndex); }
        }

        public virtual float SamplesPerReferenceWavel
        {
            get { return instrumentIndex < 0 ? 0f : Module1.FTS_GetInstrumentProperty_SamplesPerReference((ushort)instrumentIndex); }
        }

        public virtual double AmplificationAtGainLevel(int level)
        {
            // Outside the table the amplification is 0.0, for example at level -1, or at level 4
            // with four levels.
            return level >= 0 && level < Module1.GainLevels.Length ? Module1.GainLevels[level] : 0.0;
        }

        public virtual IReadOnlyList<int> ListAvailableGainIndices()
        {
            // Every index of the gain table, from 0 to the length minus one, counts as available,
            // and each call builds a new list.
            return Enumerable.Range(0, Module1.GainLevels.Length).ToList();
        }

        public virtual IReadOnlyList<double> ListAvailableGainLevels()
        {
            return Module1.GainLevels.ToList();
        }

        public virtual IReadOnlyList<double> ListAllGainLevels()
        {
            return Module1.GainLevels.ToList();
        }
    }
}
