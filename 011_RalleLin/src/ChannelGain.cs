/*
 * Channel gain access: automatic flag, allowed levels, current level and amplification for each
 * level.
 */
using System.Collections.Generic;

namespace RalleLin
{
    public interface ChannelGain
    {
        bool Automatic { get; set; }

        IReadOnlyCollection<int> ListAllowedGainLevels();
        int CurrentGain { get; set; }
        double AmplificationAtGainLevel(int level);
    }
}
