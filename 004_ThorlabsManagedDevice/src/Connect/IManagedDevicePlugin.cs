/*
 * Plugin contract exposing one device manager, an initialization step, a string-to-string device
 * listing, a per-id annotation lookup and a string-carrying change event.
 */
namespace Thorlabs.ManagedDevice.Connect
{
	using System;
	using System.Collections.Generic;

    public interface IManagedDevicePlugin
    {
        void Initialize();

        IConnectDevices DeviceManager
        {
            get;
        }

        IReadOnlyDictionary<string, string> GetAnnotatedListOfDevices();

        string GetDeviceAnnotation(string deviceId);

        event EventHandler<string> DeviceChanged;
    }
}
