/*
 * Adapts a device interaction object to the host's setup panel interface. When that object is also
 * a WinForms control, it is embedded as the only child, sized to match, and its own Update runs
 * after each data refresh. Settings, read-only state and device registration are forwarded to it.
 */
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Thorlabs.ManagedClient.CompactSpectrograph;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedClient.CompactSpectrograph.WinForms;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;

namespace RalleLin.Plugins.CCT
{
    internal class SpectrometerControlHost : Control, IDeviceSetupPanel
    {
        private readonly IDeviceInteraction _deviceControl;
        private readonly UpdateCallback _update;
        /// <summary>
        /// If deviceControl is not a Control, nothing is embedded and _update stays null.
        /// </summary>
        public SpectrometerControlHost(IDeviceInteraction deviceControl)
        {
            _deviceControl = deviceControl;
            if (deviceControl is Control host)
            {
                Padding = new Padding(0);
                Margin = new Padding(0);
                Size = host.Size;
                AutoSize = true;
                Dock = DockStyle.None;
                Controls.Add(host);
                _update = delegate ()
                {
                    host.Update();
                };
            }
        }

        public bool ReadOnly { get => _deviceControl.ReadOnly; set => _deviceControl.ReadOnly = value; }
        public bool OscilloscopeMasterSwitchEnabled { get; set; }

        public void ApplySettings()
        {
            _deviceControl.ApplySettings();
        }

        /// <summary>
        /// Only spectrometer devices and the Ethernet discovery entry pass their core device on;
        /// any other device is ignored.
        /// </summary>
        public void RegisterDevice(ISpectrumDevice device)
        {
            if (device is CompactSpectrometerDevice spec)
            {
                _deviceControl.RegisterCoreDevice(spec.CoreDevice);
            }
            if (device is EthernetDiscovery disc)
            {
                _deviceControl.RegisterCoreDevice(disc.CoreDevice);
            }
        }

        public void RegisterUserSettings(SoftwareSettings settings)
        {
            // Zero and double.MaxValue both count as unset and are replaced with the spectrometer
            // default.
            if (settings.ExcitationWavelengthRaman_nm == 0 || settings.ExcitationWavelengthRaman_nm == double.MaxValue)
            {
                settings.ExcitationWavelengthRaman_nm = SpectrometerCore.DefaultExcitationWavelength_nm;
            }
        }

        public void ToggleUserXPLevel()
        {
        }

        public void Update()
        {
            // Any exception from the data refresh or the child redraw is absorbed, and the finally
            // block still updates this control.
            try
            {
                _deviceControl.UpdateData();
                _update();
            }
            catch { }
            finally
            {
                base.Update();
            }
        }
    }
}
