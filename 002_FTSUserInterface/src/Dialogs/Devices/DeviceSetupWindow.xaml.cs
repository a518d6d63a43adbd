/*
 * Hosts a device's own Windows Forms setup panel inside a WPF window. The constructor gets the
 * panel from either a single- or multiple-channel spectrum device, registers a fresh
 * Advanced-level settings object with it and docks it into the host when it is a Forms control. OK
 * applies the panel's settings and then disposes of it; Cancel disposes without applying. Both set
 * DialogResult and close.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using RalleLin;
using RalleLin.Plugins;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace FTSUserInterface.Dialogs.Devices
{
  /// <summary>
  /// Interaction logic for DeviceSetupWindow.xaml
  /// </summary>
  public partial class DeviceSetupWindow : Window
  {
    IDeviceSetupPanel _setupPanel;

    public DeviceSetupWindow(ISpectrumDevice device) {

      InitializeComponent();

      // The panel is registered with this new instance, with its level forced to Advanced, rather
      // than with any shared settings.
      RalleLin.SoftwareSettings settingsForSetupWindow = new RalleLin.SoftwareSettings();
      settingsForSetupWindow.UserExperienceLevel = RalleLin.Settings.UserExperienceLevel.Advanced;

      {
        ISingleChannelSpectrumDevice d = device as ISingleChannelSpectrumDevice;
        if (d != null) {
          _setupPanel = d.GetDeviceSetupPanel();
        } else {
          IMultipleChannelSpectrumDevice dm = device as IMultipleChannelSpectrumDevice;
          if (dm != null) {

            _setupPanel = dm.GetDeviceSetupPanel();
          } else {
            // Any other ISpectrumDevice is rejected here, after InitializeComponent has already
            // run.
            throw new System.ArgumentException("Device used in DeviceSetupWindow needs to be of either single or multiple channel type", "device");
          }
        }

        _setupPanel.RegisterUserSettings(settingsForSetupWindow);

        // A panel that is not a Forms control is still registered but is never shown.
        var panel = _setupPanel as System.Windows.Forms.Control;
        if (panel != null) {
          panel.Dock = DockStyle.Fill;
          SetupPanelHost.Child = panel;
        }        
      }
    }

    private void DisposeOfSetupPanel() {
      var disposable = _setupPanel as IDisposable;
      if (disposable != null) {
        disposable.Dispose();
      }
      _setupPanel = null;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e) {
      // Must run before DisposeOfSetupPanel, which disposes the panel and nulls the field.
      this._setupPanel.ApplySettings();
      
      DisposeOfSetupPanel();
      
      DialogResult = true;
      Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) {
      DisposeOfSetupPanel();
      DialogResult = false;
      Close();
    }
  }
}
