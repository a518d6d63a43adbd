/*
 * Adds a read-only list of connected single value devices to a device plugin.
 */
using System.Collections.Generic;

namespace RalleLin.Plugins
{
    public interface ISingleValueDevicePlugin : IDevicePlugin
    {
        IReadOnlyList<ISingleValueDevice> GetAllConnectedDevices();
    }
}
