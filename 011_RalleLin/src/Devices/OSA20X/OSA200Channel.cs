/*
 * Adapts one OSA200 hardware channel to the OSAChannelBase contract. Almost every property reads
 * live from the channel interface on each access, so values always reflect the most recent
 * interferogram or spectrum and nothing is cached here.
 */
using SelteTia;

namespace RalleLin.Devices.OSA20X
{
    internal class OSA200Channel : OSAChannelBase
    {
        public OSA200Channel(IChannelInterface channelInterface) : base(channelInterface)
        {
            // The status object is keyed by the channel's index, narrowed to ushort.
            _status = new ChannelStatusOSA((ushort)channelInterface.IndexOfChannel);
        }

        /// <summary>
        /// Each read builds a new gain object and new detector settings from the spectrometer and
        /// channel indices. Callers therefore get a fresh instance every time rather than a shared
        /// one.
        /// </summary>
        public override ChannelGain Gain { get { return new ChannelGainOSA20X(_channelInterface, new FTSDetectorSettings((int)_channelInterface.IndexOfSpectrometer, (int)_channelInterface.IndexOfChannel)); } }
        public override ChannelSignalOffset SignalOffset { get; }

        /// <summary>
        /// This property and the ones after it each make one interface call per read. Reading
        /// several of them therefore queries the device several times.
        /// </summary>
        public override double LastMeasurementMaxPeakToPeakPosition
        {
            get { return _channelInterface.GetLastInterferogramMaxPeakToPeakPosition(); }
        }

        public override double LastMeasurementMaxPeakToPeakSignal_counts
        {
            get { return _channelInterface.GetLastInterferogramMaxPeakToPeakSignal(); }
        }

        public override bool IsLastMeasurementSaturated
        {
            get { return _channelInterface.IsLastInterferogramSaturated(); }
        }

        public override bool IsLastMeasurementNonLinear
        {
            get { return _channelInterface.IsLastInterferogramNonLinear(); }
        }

        public override double LastMeasurementGainLevel
        {
            get { return _channelInterface.GetLastInterferogramGainLevel(); }
        }

        public override double LastMeasurementGainIndex
        {
            get { return _channelInterface.GetLastInterferogramGainIndex(); }
        }

        public override uint LastMeasurementSignalOffset
        {
            get { return _channelInterface.GetLastInterferogramSignalOffset(); }
        }

        public override bool IsLastSpectrumBroadband
        {
            get { return _channelInterface.IsLastSpectrumBroadband(); }
        }

        public override bool IsLastSpectrumMonochromatic
        {
            get { return _channelInterface.IsLastSpectrumMonochromatic(); }
        }
    }
}
