using SelteTia;

namespace RalleLin {
	namespace Devices {
		namespace OSA30X {
			/// <summary>
			/// Denotes the gain settings of an OSA30X device channel.
			/// </summary>
			public class ChannelGainOSA30X : OSAGeneric.ChannelGainOSAGeneric {

				/// <summary>
				/// Constructor for a OSA30X gain object.
				/// </summary>
				public ChannelGainOSA30X(IChannelInterface deviceInterface, IOSAChannelProperties channelProperties) : base(deviceInterface, channelProperties) {
				}
			}
		}
	}
}
