using System;
using System.Collections.Generic;
using RalleLin.Devices;
using RalleLin.Settings;

namespace RalleLin.Plugins
{
    /// <summary>
    /// Device manager that also loads device plugins, holds virtual devices and decides which
    /// channels get processed.
    /// </summary>
    public interface IDeviceManagerWithPlugins : IDeviceManager
    {
        /// <summary>
        /// Registers a single value device from a plugin.
        /// </summary>
        /// <param name="singleValuePlugins">Single value device plugins</param>
        void RegisterSingleValueDevicePlugins(IEnumerable<ISingleValueDevicePlugin> singleValuePlugins);
        

        /// <summary>
        /// Registers a spectrum device from a plugin.
        /// </summary>
        /// <param name="spectrometerPlugins">Spectrum device plugins</param>
        void RegisterSpectrumDevicePlugins(IEnumerable<ISpectrumDevicePlugin> spectrometerPlugins);

        uint InitializeDeviceList(PluginsSettings settings);
        event EventHandler<DeviceInitializationEventArgs> OnInstrumentInitializationStarted;
        event EventHandler<DeviceInitializationEventArgs> OnInstrumentInitializationProgress;
        event EventHandler<DeviceInitializationEventArgs> OnInstrumentInitializationDone;

        /// <summary>
        /// Clean all devices
        /// </summary>
        void CleanupAllDevices();
        
        
        void SetActiveInstrument(ISpectrumDevice newActiveDevice);
        void SetActiveInstrument(string serialNumberOfNewActiveDevice);

        List<IDevicePlugin> GetAllLoadedPluginInterfaces();
        List<ISpectrumDevicePlugin> GetAllLoadedSpectrumPluginInterfaces();
        ISpectrumDevicePlugin GetSpectrumPluginForIdentifier(string seriesIdentifer);
        string GetPluginsDirectory();
        /// <summary>
        /// Example: with four channels across the connected devices, GetNumberOfChannelsToProcess
        /// gives 4 under multichannel processing and 1 without it, and IsChannelProcessed is then
        /// true for only one index. Channel indices are ushort in these calls, while counts are int
        /// or uint.
        /// </summary>
        int GetNumberOfTotalChannels();
        /// <summary>
        /// Return a list of indices of connected channels that should be processed;
        /// This means the list depends on whether multiple channels should be processed or not.
        /// </summary>
        List<ushort> GetChannelsToProcess();

        /// <summary>
        /// Return the number of channels that are currently being processed.
        /// This means it returns the same as GetTotalChannelNum() if the user enabled 'Multichannel Processing',
        /// or it returns '1' if multichannel processing is disabled.
        /// </summary>
        /// <returns>0 if no device is connected, 1 if only a single channel should be processed, NumberOfAllChannels if all active channels of all virtual devices should be processed.</returns>
        int GetNumberOfChannelsToProcess();

        /// <summary>
        /// Return whether the channel with the given index is currently being processed or ignored due to the user selecting '1 Channel Processing'
        /// </summary>
        /// <param name="channelIndex">Index of the channel to check</param>
        /// <returns>True if the channel is processed, false otherwise</returns>
        bool IsChannelProcessed(ushort channelIndex);

        PluginsSettings GetConfigurationOfPlugins();
        void UpdatePluginConfigurations(PluginsSettings settings);

        /// <summary>
        /// Create returns a uint and the Configure calls take a uint specIndex. Configure a virtual
        /// OSA with the index its creation returned.
        /// </summary>
        uint CreateVirtualOSA(SelteTia.InstrumentModel model, Series series);
        void ConfigureVirtualOSA(uint specIndex, SelteTia.VirtualSpectrometerConfiguration conf);
        void ConfigureVirtualOSA300(uint specIndex, string sourceType);
        void ConfigureVirtualOSA300FromSPF2(uint specIndex, string fileFullPath);
        string ValidateAndGetModelNameFromRawInterferogramsInSPF2(string fileFullPath);
        /// <summary>
        /// Unlike ISpectrumDevicePlugin.AddVirtualDevice, this overload also takes the plugin
        /// settings. Both report success as a bool.
        /// </summary>
        bool AddVirtualDevice(ISpectrumDevice specDevice, PluginsSettings pluginsettings);

        /// <summary>
        /// Return the total number of single value devices.
        /// </summary>
        uint SingleValueDeviceNum { get; }

        /// <summary>
        /// Return total number of spectrum devices.
        /// </summary>
        uint SpectrumDeviceNum { get; }

        /// <summary>
        /// Return the number of channels on the details of the active instrument.
        /// </summary>
        uint ActiveDeviceChannelNum { get; }
        
        ISingleValueDevicePlugin GetSingleValueDeviceType(uint typeIdx);
        ISpectrumDevicePlugin GetSpectrumDeviceType(uint typeIdx);

        /// <summary>
        /// Return the total number of available single value device type.
        /// </summary>
        uint SingleValueDeviceTypeNum { get; }
        /// <summary>
        /// Return the total number of available spectrum device type.
        /// </summary>
        uint SpectrumDeviceTypeNum { get; }

        List<ISpectrumDevice> GetAllAvailableVirtualSpectrumDevices();

        /// <summary>
        /// Return true if the device is currently running
        /// </summary>
        bool IsSpectrumDeviceInList(string modelName, string serialNumber);
        
        /// <summary>
        /// Return true if any device is running
        /// </summary>
        bool AnyExistingDeviceIsRunningAcquisition();

        /// <summary>
        /// Check whether the serial of the device is valid (= whether a device with the specified serial is connected)
        /// </summary>
        /// <param name="displayView">View in which the device is being displayed</param>
        /// <param name="serial">Serial number of the device</param>
        /// <param name="channelIdentifier">(Optional)Serial of channel if ommitted the default channel of the device is used</param>
        /// <returns>Index of the channel if the serial-channel combination identifies a device. SelteTia.Constants.INVALID_IDX before connect or when the device with the given serial is not connected.</returns>
        ushort VerifyDevice(DisplayView displayView, string serial, ref string channelIdentifier);

        /// <summary>
        /// Return true if a device is connected that has only one channel.
        /// This indicates that if a second channel should be detected, a column with channel names will be added to the user interface instead.
        /// </summary>
        /// <returns>True if at least one device is connected with hardware channels but no virtual channels.</returns>
        bool IsTrulySingleChannelInstrumentConnected();

        /// <summary>
        /// Return true if a device is connected that has at least one channel more than SelteTia.Constants.RedundantChannels.
        /// </summary>
        /// <returns>True if at least one device is connected with hardware channels and a virtual channel.</returns>
        bool IsTrulyMultiChannelInstrumentConnected();
        /// <summary>
        /// When nothing is connected, the default-channel queries below fall back to fixed values.
        /// The identifier becomes a standard 'no device connected' string, and the index becomes
        /// SelteTia.Constants.INVALID_IDX, which VerifyDevice also returns. Check the
        /// index before using it to address a channel.
        /// </summary>
        string GetSerialForActiveDevice();
        /// <summary>
        /// Return the identifier which should be used by default when accessing data from the device. When no device is connected, a default string is returned.
        /// </summary>
        /// <param name="displayedView">Display view in which the device is being shown.</param>
        /// <returns>Serial number, or standardized 'no device connected' string.</returns>
        string GetDefaultChannelIdentifierForActiveDevice(DisplayView displayedView);
        /// <summary>
        /// Return the index of the device which should be used by default when accessing data from the device. When no device is connected, SelteTia.Constants.INVALID_IDX is returned.
        /// </summary>
        /// <param name="displayedView">Display view in which the device is being shown.</param>
        /// <returns>Index of the useful default channel.</returns>
        ushort GetDefaultChannelIndexForActiveDevice(DisplayView displayedView);

        /// <summary>
        /// Returns whether this is the first running instance
        /// </summary>
        bool IsFirstSoftwareInstance { get; }

        /// <summary>
        /// Returns the skipped plugin names
        /// </summary>
        IEnumerable<string> PluginLoadFailures { get; set; }
    }
}
