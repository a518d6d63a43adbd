/*
 * Declares the device-manager contract for Ethernet ports: per-device configuration and driver
 * lookup by id, a list of discovery IP addresses that can be added or removed, and upload or
 * retrieval of the whole ConnectSettings.
 */
using System;
using System.Collections.Generic;

using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Connect;


public interface IDmEthernetPort : IConnectDevices, IDisposable {
    public SupportedMode Mode { get; set; }

    IConfigEthernetPortDriver? GetEthernetPortConfig(string deviceId);
    IEthernetPortDriver? GetEthernetPortDriverById(string deviceId);

    IEnumerable<string> DiscoveryIpAddresses { get; }

    bool RegisterDeviceIpAddress(string ipAddress);
    bool UnregisterDeviceIpAddress(string ipAddress);

    bool UploadConfiguration(Config.Storage.ConnectSettings configUri);
    Config.Storage.ConnectSettings GetConfiguration();


} // IDmEthernetPortDriver
