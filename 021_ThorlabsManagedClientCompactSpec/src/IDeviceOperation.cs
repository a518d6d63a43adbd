/*
 * Minimal view of a device: its name, its open, offline and virtual states, and a call to activate
 * it.
 */
namespace Thorlabs.ManagedClient.CompactSpectrograph
{
    public interface IDeviceOperation
    {
        string Name { get; }

        bool IsOpen { get;  }

        bool IsOffline { get; }

        bool IsVirtual { get;  }

        void Activate();
    }
}
