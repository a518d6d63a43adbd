/*
 * Generic tree node holding a device value of type T, the manager it belongs to, and its child
 * nodes.
 */
namespace Thorlabs.ManagedDevice.Connect
{
    using System.Collections.Generic;

    public interface IDeviceHierarchy<T> where T : class
    {
        T Device { get; }

        IConnectDevices Manager { get; }

        IEnumerable<IDeviceHierarchy<T>> ComponentDevices { get; }
    }
}
