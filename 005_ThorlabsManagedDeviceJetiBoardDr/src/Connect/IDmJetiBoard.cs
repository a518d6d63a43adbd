/*
 * Device manager contract: beside the shared connect interface, it returns a board's connection
 * config or its driver by device id, and it is disposable.
 */
using System;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;

namespace Thorlabs.ManagedDevice.JetiBoardDriver.Connect {
    public interface IDmJetiBoard : IConnectDevices, IDisposable
    {
        bool IgnoreEmptyVendorId
        {
            get;
            set;
        }
        IConfigJetiBoardDriver GetJetiBoardConfig(string deviceId);
        IJetiBoardDriver GetJetiBoardDriverById(string deviceId);
    }
}
