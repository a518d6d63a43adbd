/*
 * Wraps the acquisition settings of one channel on one spectrometer, sending each write to a
 * Module1 native call keyed by the two indexes given to the constructor. Most setters check the
 * native return code and throw ArgumentException when it is nonzero; the wavenumber setters and
 * SetToDefault do not. Each smoothing property changes one of three values and reads the other two
 * back through the IChannelAcquisitionSettings interface, so the native call always gets a full
 * type-and-parameters triple.
 */
using System;
using SelteTia;

namespace SelteTia
{
    
    internal partial class ChannelAcquisitionSettings
    : IChannelAcquisitionSettings
    {
        /// <summary>
        /// First argument of every native call in this class, assigned in the constructor.
        /// </summary>
        private ushort m_spectrometerIndex;

        /// <summary>
        /// Paired with m_spectrometerIndex to pick the channel; the constructor stores both values
        /// without checking them.
        /// </summary>
        private ushort m_channelIndex;

        public ChannelAcquisitionSettings(ushort spectrometerIndex, ushort channelIndex)
        {
            m_spectrometerIndex = spectrometerIndex;
            m_channelIndex = channelIndex;
        }

        /// <summary>
        /// A nonzero native return code becomes an ArgumentException; the other checked setters and
        /// smoothing methods follow the same pattern.
        /// </summary>
        public virtual bool AutomaticGain { set {
            int returnCode = Module1.FTS_SetAcquisitionOption_AutoGain_ext(m_spectrometerIndex, m_channelIndex, value);
            if (returnCode != 0)
            {
                throw new ArgumentException("Failed to change automatic gain.");
            }
        } }

        public virtual int CurrentSignalOffset { set {
            // The cast has no range check and, in an unchecked context, truncates: 70000 becomes
            // 4464 (70000 - 65536) and -1 becomes 65535 before the native call.
            ushort sSignalOffset = (ushort)value;
            int returnCode = Module1.FTS_SetAcquisitionOption_SignalOffset(m_spectrometerIndex, m_channelIndex, sSignalOffset);
            if (returnCode != 0)
            {
                throw new ArgumentException("Failed to change signal offset.");
            }
        } }

        public virtual float MinimumWavenumber { set {
            // No return code is checked here, so a rejected value raises no exception; reading the
            // getter back is the way to see what the channel holds.
            Module1.FTS_SetAcquisitionOption_MinWaveNr_ext(m_spectrometerIndex, m_channelIndex, value);
        } get {
            float sMinWaveNr_ = Module1.FTS_GetAcquisitionOption_MinWaveNr_ext(m_spectrometerIndex, m_channelIndex);
    // Keeps this instance reachable until the native call has returned, so it cannot be finalized
    // during the call.
    GC.KeepAlive(this);
            return sMinWaveNr_;
        } }

        /// <summary>
        /// Same set and get pattern as MinimumWavenumber; nothing here checks that the maximum
        /// stays above the minimum.
        /// </summary>
        public virtual float MaximumWavenumber { set {
            Module1.FTS_SetAcquisitionOption_MaxWaveNr_ext(m_spectrometerIndex, m_channelIndex, value);
        } get {
            float sMaxWaveNr_ = Module1.FTS_GetAcquisitionOption_MaxWaveNr_ext(m_spectrometerIndex, m_channelIndex);
    GC.KeepAlive(this);
            return sMaxWaveNr_;
        } }

        public virtual int AverageSpecNum { set {
            // No range check before the cast: 0 stays 0 but -1 becomes 4294967295, and any
            // rejection shows up only through the return code.
            uint sAverageSpecNum = (uint)value;
            int returnCode = Module1.FTS_SetAcquisitionOption_AverageSpectrum_ext(m_spectrometerIndex, m_channelIndex, sAverageSpecNum);
            if (returnCode != 0)
            {
                throw new ArgumentException("Failed to change averageSpecNum.");
            }
        } }

        public virtual bool RollingAverage { set {
            int returnCode = Module1.FTS_SetAcquisitionOption_RollingAverage_ext(m_spectrometerIndex, m_channelIndex, value);
            if (returnCode != 0)
            {
                throw new ArgumentException("Failed to change RollingAverage.");
            }
        } }

        /// <summary>
        /// Casts all three ints to ushort without checking them, so a direct caller passing 65536
        /// would send 0; the SpectrumSmooth* setters range-check before calling.
        /// </summary>
        public virtual void SetSpectrumSmoothing(int sSmoothingType, int param1, int param2)
        {
            ushort param_ = (ushort)param1;
            ushort param_2=(ushort) param2;
            int returnCode =
                Module1.FTS_SetAcquisitionOption_SpectrumSmoothing_ext(m_spectrometerIndex, m_channelIndex, (ushort)sSmoothingType, param_, param_2);
            if (returnCode != 0)
            {
                throw new ArgumentException("Failed to change Spectrum smoothing.");
            }
        }

        /// <summary>
        /// Accepts 0 to 6; the uint cast also sends negatives to the throw branch, since -1 becomes
        /// 4294967295. A valid value is sent to the native layer with the channel's current
        /// smoothing parameters.
        /// </summary>
        public unsafe virtual int SpectrumSmoothType { set {
            if ((uint)value <= 6u)
            {
                SetSpectrumSmoothing(value, ((IChannelAcquisitionSettings)this).SpectrumSmoothParameter0, ((IChannelAcquisitionSettings)this).SpectrumSmoothParameter1);
                return;
            }
            throw new ArgumentException(string.Format("Invalid spectrum smooth type. This must be between zero and {0:D}.", 6), "value");
        } }

        /// <summary>
        /// Accepts 0 to 65535; negatives fail through the uint cast. A valid value is sent to the
        /// native layer with the channel's current smoothing type and other parameter.
        /// </summary>
        public unsafe virtual int SpectrumSmoothParameter0 { set {
            if ((uint)value <= 65535u)
            {
                SetSpectrumSmoothing(((IChannelAcquisitionSettings)this).SpectrumSmoothType, value, ((IChannelAcquisitionSettings)this).SpectrumSmoothParameter1);
                return;
            }
            throw new ArgumentException(string.Format("Invalid spectrum smooth parameter. This must be between zero and {0:D}.", 65535), "value");
        } }

        /// <summary>
        /// Accepts the same 0 to 65535 range as parameter 0 and keeps the current type and
        /// parameter 0, so setting 10 sends (type, parameter 0, 10).
        /// </summary>
        public unsafe virtual int SpectrumSmoothParameter1 { set {
            if ((uint)value <= 65535u)
            {
                SetSpectrumSmoothing(((IChannelAcquisitionSettings)this).SpectrumSmoothType, ((IChannelAcquisitionSettings)this).SpectrumSmoothParameter0, value);
                return;
            }
            throw new ArgumentException(string.Format("Invalid spectrum smooth parameter. This must be between zero and {0:D}.", 65535), "value");
        } }

        /// <summary>
        /// Takes ushort arguments directly, so the type is not limited to 0 to 6 here; the
        /// InterferogramSmooth* setters apply that limit before calling.
        /// </summary>
        public virtual void SetInterferogramSmoothing(ushort sSmoothingType, ushort param1, ushort param2)
        {
            int returnCode =
                Module1.FTS_SetAcquisitionOption_InterferogramSmoothing_ext(m_spectrometerIndex, m_channelIndex, sSmoothingType, param1, param2);
            if (returnCode != 0)
            {
                throw new ArgumentException("Failed to change Interferogram smoothing.");
            }
        }

        /// <summary>
        /// Same 0 to 6 check as SpectrumSmoothType; the current parameters are read as int through
        /// the interface and then cast to ushort.
        /// </summary>
        public unsafe virtual int InterferogramSmoothType { set {
            if ((uint)value <= 6u)
            {
                SetInterferogramSmoothing((ushort)value, (ushort)((IChannelAcquisitionSettings)this).InterferogramSmoothParameter0, (ushort)((IChannelAcquisitionSettings)this).InterferogramSmoothParameter1);
                return;
            }
            throw new ArgumentException(string.Format("Invalid interferogram smooth type. This must be between zero and {0:D}.", 6), "value");
        } }

        /// <summary>
        /// Changes parameter 0 and keeps the current interferogram type and parameter 1; -5 fails
        /// the uint check instead of wrapping.
        /// </summary>
        public unsafe virtual int InterferogramSmoothParameter0 { set {
            if ((uint)value <= 65535u)
            {
                SetInterferogramSmoothing((ushort)((IChannelAcquisitionSettings)this).InterferogramSmoothType, (ushort)value, (ushort)((IChannelAcquisitionSettings)this).InterferogramSmoothParameter1);
                return;
            }
            throw new ArgumentException(string.Format("Invalid interferogram smooth parameter. This must be between zero and {0:D}.", 65535), "value");
        } }

        /// <summary>
        /// Changes parameter 1 and keeps the current type and parameter 0.
        /// </summary>
        public unsafe virtual int InterferogramSmoothParameter1 { set {
            if ((uint)value <= 65535u)
            {
                SetInterferogramSmoothing((ushort)((IChannelAcquisitionSettings)this).InterferogramSmoothType, (ushort)((IChannelAcquisitionSettings)this).InterferogramSmoothParameter0, (ushort)value);
                return;
            }
            throw new ArgumentException(string.Format("Invalid interferogram smooth parameter. This must be between zero and {0:D}.", 65535), "value");
        } }

        /// <summary>
        /// Resets this channel's acquisition options in the native layer; no return code is
        /// checked, so a failed reset raises nothing.
        /// </summary>
        public virtual void SetToDefault()
        {
            Module1.FTS_SetAcquisitionOptions_Default_ext(m_spectrometerIndex, m_channelIndex);
        }

        
    }
}
