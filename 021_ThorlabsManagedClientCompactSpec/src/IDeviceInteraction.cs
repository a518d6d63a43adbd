/*
 * Contract for a component bound to a spectrometer core or an Ethernet connectivity object, which
 * refreshes data, applies settings and can be made read-only.
 */
using System.ComponentModel;

namespace Thorlabs.ManagedClient.CompactSpectrograph
{
    public interface IDeviceInteraction
    {
        bool ReadOnly { get; set; }

        void UpdateData();

        void ApplySettings();

        void RegisterCoreDevice(Device.SpectrometerCore compact);
        void RegisterCoreDevice(Device.EthernetConnectivity compact);
    }
}
