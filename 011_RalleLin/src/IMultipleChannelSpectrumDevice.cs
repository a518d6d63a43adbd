using RalleLin.Plugins;
using System;
using RalleLin.Data;

namespace RalleLin
{
    public interface IMultipleChannelSpectrumDevice : IMultipleChannelDevice, ISpectrumDevice, IDevice
    {
        // get stitched gets the stitching of the channels
        void GetStitchedSpectrum(TraceData_Spectrum spectrum);

        // A device has '_StitchedChannel' option if IsStitchedChannel( GetStitchedIndex( GetDevice(n) ) ) == true
        bool IsStitchedChannel(ushort channelIndex);

        ISpectrumChannel[] SpectrumChannels { get; }

        ushort GetDefaultWriteChannel(DisplayView displayView);

        /// <summary>
        /// For an unknown identifier the result is not defined here. Validate identifiers with
        /// GetChannelIdentifier first.
        /// </summary>
        ushort GetChannelIndexFromChannelIdentifer(String channelIdentifier, DisplayView displayView);
        String GetDefaultChannelIdentifier(DisplayView displayView); // Based on the number of channels, this gets the default channel
        String GetShortChannelIdentifier(ushort channelIndex); // Human-Readable short form of the passed channel index
        IDeviceSetupPanel GetSmallDeviceSetupPanel(bool isOscilloscopeMasterSwitchEnabled, Settings.UserExperienceLevel userExperienceLevel);
    }
}
