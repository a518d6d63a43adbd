/*
 * Guards the zero-fill factor of the acquisition options. It also passes a channel's averaging
 * options through to a channel settings object that is built on demand from the options'
 * spectrometer index.
 */
namespace SelteTia
{
    public sealed partial class FTSAcquisitionSettings
    {
        /// <summary>
        /// The interferogram is zero-filled to 2^ZeroFillFactor times its length (0 to 2).
        /// </summary>
        public unsafe int ZeroFillFactor
        {
            get { return Module1.Options(options).ZeroFillFactor; }
            set
            {
                // Only 0, 1 and 2 pass; factor 2 turns 1024 points into 4096.
                if (value < 0 || value > 2)
                {
                    throw new System.ArgumentException("Zero fill can only be 0, 1 or 2.", "value");
                }
                Module1.Options(options).ZeroFillFactor = value;
            }
        }
    }

    public sealed partial class FTSChannelAcquisitionSettings
    {
        private unsafe ChannelAcquisitionSettings Channel
        {
            get { return new ChannelAcquisitionSettings((ushort)Module1.Options(options).SpectrometerIndex, m_channelIndex); }
        }

        public int AverageSpecNum
        {
            // The cast reaches the explicit interface getter, which reads the library's channel
            // record; the setter goes to the class's public property instead.
            get { return ((IChannelAcquisitionSettings)Channel).AverageSpecNum; }
            set { Channel.AverageSpecNum = value; }
        }

        public bool RollingAverage
        {
            get { return ((IChannelAcquisitionSettings)Channel).RollingAverage; }
            set { Channel.RollingAverage = value; }
        }
    }
}
