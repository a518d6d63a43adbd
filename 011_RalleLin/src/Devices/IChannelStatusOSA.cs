using SelteTia;

namespace RalleLin.Devices
{
    /// <summary>
    /// Track status of the individual channel
    /// </summary>
    public interface IChannelStatusOSA
    {
        /// <summary>
        /// Channel index (number) of the channel for which we are reporting status.
        /// </summary>
        ushort ChannelIndex { get; set; }

        /// <summary>
        /// Flag indicating whether the last interferogram we acquired was saturated.
        /// </summary>
        bool LastRawInterferogramIsSaturated { get; set; }

        /// <summary>
        /// Flag indicating whether the last interferogram we acquired is considered "settled".
        /// "Settleness" is a criteria for the high-sensitivity mode of operation.
        /// </summary>
        bool LastRawInterferogramIsSettled { get; set; }

        /// <summary>
        /// Gain level that the last acquired interferogram was renormalized with.
        /// </summary>
        double LastGainLevelUsed { get; set; }

        /// <summary>
        /// Flag indicating whether gain/attenuation of this channel is operating in "auto" mode
        /// </summary>
        bool IsAutoGain { get; set; }

        /// <summary>
        /// If the auto gain mode is turned on, the next attenuation to be used.
        /// </summary>
        double NextGainLevel { get; set; }

        /// <summary>
        /// The running total of the number of interferograms that have been acquired by this
        /// channel.
        /// </summary>
        uint TotalInterferogramsAcquired { get; set; }

        /// <summary>
        /// The running total of the number of hardware timeout errors this channel has suffered.
        /// </summary>
        uint TotalTimeoutNum { get; set; }

        /// <summary>
        /// The running total of the amount of data that this channel has collected, in units of
        /// MBytes (thousand-kilobytes).
        /// </summary>
        double TotalDataAcquired_MBytes { get; set; }

        /// <summary>
        /// Offset value of the last acquired interferogram.
        /// </summary>
        double LastInterferogram_Offset { get; set; }

        /// <summary>
        /// Apodization power compensation of the last acquired interferogram.
        /// </summary>
        double LastInterferogram_ApodizationPowerCompensation { get; set; }

        /// <summary>
        /// Zero Fill factor applied to the last calculated spectrum.  The "Zero Fill" factor is
        /// an interpolation level tied to the Apodization factor used in the calculation of
        /// spectrum from the interferogram.
        /// </summary>
        float LastSpectrum_ZeroFillFactorUsed { get; set; }

        /// <summary>
        /// Summary value on the status of Automatic Gain for this channel, aggregating the various
        /// status-values of auto gain.
        /// </summary>
        AutomaticGainStatus AutoGainStatus { get; }

        /// <summary>
        /// DLL wrapper through this, channel status can be update.
        /// </summary>
        /// <param name="channelInterface"></param>
        void UpdateChannelStatus(IChannelInterface channelInterface);
    }
}
