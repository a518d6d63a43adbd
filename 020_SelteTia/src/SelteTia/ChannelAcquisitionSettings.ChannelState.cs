/*
 * Answers the interface's channel options from the channel record that the library holds for this
 * spectrometer and channel, and keeps a gain index and a DC reading beside them. Each interface
 * getter looks the record up again through State and falls back to zero or false when the library
 * has none. Each interface setter hands the value to the class's own property of the same name.
 * The gain members check an index into the library's gain table and step through it.
 */
using System;

namespace SelteTia
{
    /// <summary>
    /// Readers of the channel options that the library keeps for the channel.
    /// </summary>
    internal partial class ChannelAcquisitionSettings
    {
        private Module1.ChannelState State
        {
            // The record is looked up on every access, so each getter below asks the library
            // twice: once for the null test and once for the value.
            get { return Module1.GetChannel(m_spectrometerIndex, m_channelIndex); }
        }

        bool IChannelAcquisitionSettings.AutomaticGain
        {
            get { return null != State && State.AutoGain; }
            // An explicit interface member can't be reached by its simple name, so this assignment
            // goes to the class's own AutomaticGain, not back into this setter.
            set { AutomaticGain = value; }
        }

        int IChannelAcquisitionSettings.CurrentSignalOffset
        {
            get { return null == State ? 0 : State.SignalOffset; }
            set { CurrentSignalOffset = value; }
        }

        int IChannelAcquisitionSettings.AverageSpecNum
        {
            // The library's average count is narrowed to int here.
            get { return null == State ? 0 : (int)State.AverageNum; }
            set { AverageSpecNum = value; }
        }

        bool IChannelAcquisitionSettings.RollingAverage
        {
            get { return null != State && State.RollingAverage; }
            set { RollingAverage = value; }
        }

        int IChannelAcquisitionSettings.SpectrumSmoothType
        {
            get { return null == State ? 0 : State.SpectrumSmoothType; }
            set { SpectrumSmoothType = value; }
        }

        int IChannelAcquisitionSettings.SpectrumSmoothParameter0
        {
            get { return null == State ? 0 : State.SpectrumSmooth1; }
            set { SpectrumSmoothParameter0 = value; }
        }

        int IChannelAcquisitionSettings.SpectrumSmoothParameter1
        {
            get { return null == State ? 0 : State.SpectrumSmooth2; }
            set { SpectrumSmoothParameter1 = value; }
        }

        int IChannelAcquisitionSettings.InterferogramSmoothType
        {
            get { return null == State ? 0 : State.InterferogramSmoothType; }
            set { InterferogramSmoothType = value; }
        }

        int IChannelAcquisitionSettings.InterferogramSmoothParameter0
        {
            get { return null == State ? 0 : State.InterferogramSmooth1; }
            set { InterferogramSmoothParameter0 = value; }
        }

        int IChannelAcquisitionSettings.InterferogramSmoothParameter1
        {
            get { return null == State ? 0 : State.InterferogramSmooth2; }
            set { InterferogramSmoothParameter1 = value; }
        }

        private int m_currentGainIndex;

        /// <summary>
        /// Index into the gain levels of the detector.
        /// </summary>
        public virtual int CurrentGainIndex
        {
            get { return m_currentGainIndex; }
            set
            {
                // Valid indices run from 0 to the table length minus one; with four levels, 0 to 3
                // pass and 4 throws.
                if (value < 0 || value >= Module1.GainLevels.Length)
                {
                    throw new ArgumentException("Invalid gain index.", "value");
                }
                m_currentGainIndex = value;
            }
        }

        /// <summary>
        /// Mean of the last raw interferogram, the DC part of the detector signal.
        /// </summary>
        public virtual unsafe double CurrentDCSignal
        {
            get
            {
                using (SpectrumStruct spec = new SpectrumStruct(1))
                {
                    // The buffer is disposed when the using block ends; a nonzero return code or a
                    // zero length yields 0.0 instead of a mean.
                    if (0 != Module1.FTS_GetLastRawInterferogram(m_spectrometerIndex, m_channelIndex, spec.Contents(), 0L) || 0 == spec.Length)
                    {
                        return 0.0;
                    }
                    return Module1.FTS_CalculateMean(spec.Contents()->I, spec.Length);
                }
            }
        }

        public virtual bool DCSignalIsUpToDate
        {
            // True once the library has stored a nonzero length for the last raw interferogram of
            // this channel.
            get { return 0 != Module1.LastLength(m_spectrometerIndex, m_channelIndex, (int)AcquisitionUpdateFlag.RawInterferogram); }
        }

        /// <summary>
        /// The gain level above the current one, or the current one at the top.
        /// </summary>
        public virtual double GetNextGainLevel()
        {
            // The index is capped at the last entry: with four levels and index 3, Min(4, 3) picks
            // level 3 again.
            return Module1.GainLevels[Math.Min(m_currentGainIndex + 1, Module1.GainLevels.Length - 1)];
        }
    }
}
