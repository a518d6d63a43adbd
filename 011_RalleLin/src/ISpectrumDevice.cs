using RalleLin.Plugins;
using RalleLin.Data;
using SelteTia;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RalleLin
{
    // Base interface for all spectrometers. Concrete interfaces refer to ISpectrumDevice on how to determine how to
    // slice up the measuring range of an instrument for example when used in multipoint measurement mode
    public interface ISpectrumDevice : IDevice
    {
        string DeviceLabel { get; set; }
        bool ImplementsDeviceLabel { get; }
        IEnvironmentMeasuringDevice ExternalEnvironmentSource { get; set; }
        
        // Returns error messages that were recorded in any threads and then applicable for this device. This function may print new
        // messages into the returned value on each call.
        List<ErrorMessage> GetErrorMessage();
        bool AcceptsExternalEnvironmentMeasuringDevice { get; }

        DeviceStatus GetDeviceStatus();

        // Range will be spread across all channels if the instrument supports readout of multiple channels
        double MinimumWavelength();
        double MaximumWavelength();

        // For UI featurese. Contains the suffix added to the console/edit text branding identification above the graph,
        // such as "OSA201_C (NA, 0.0000625 nm)"
        string GetSeriesIdentifier();

        // This number is relevant to use as bound for GetChannel() polymorphic calls because the implementation always defines the
        // interface property to return null if the instrument is not a multichannel gain switchable device.
        ushort NumberOfChannels { get; } // False: Always returns 1, True: Varies between 1 and multiple (Make sure before calling GetChannel)

        // Pass in lower-case control to verify whether the channel exists, if it does, returns the proper human-readable string in localized mode, else returns the channelIdentifier
        string GetChannelIdentifier(ushort channelIndex);

        IDeviceSetupPanel GetDeviceSetupPanel(); // Use to embedd inside of a panel. This panel won't host real azi panel inside of it
        /// <summary>
        /// The small panel does not create its own update dialog.
        /// </summary>
        IDeviceSetupPanel GetSmallDeviceSetupPanel(); // Use it to embed inside of a panel (no automatic update panel dialog box is created when using this method
    }
}
