/*
 * Shows a device's information in a window bound to a view model that also offers commands to view
 * the device's calibration, reboot it, power down an OSA motor and refresh the list. The dialog
 * passes itself to the view model as Owner, so the calibration window the view model opens can be
 * centred on it. The view model fills Properties from the device's key/value information when it
 * is constructed and on each refresh. Each fill replaces the whole collection and raises
 * PropertyChanged so bindings pick up the new instance. Reboot runs the device reset on a
 * background task and hides the optional please-wait overlay afterwards on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Settings;
using RalleLin.Data;
using FTSUserInterface.Dialogs.Components;
using System.Threading.Tasks;
using System.Threading;

namespace FTSUserInterface.Dialogs.Devices
{
  /// <summary>
  /// Interaction logic for DeviceInformationDialog.xaml
  /// </summary>
  public partial class DeviceInformationDialog : Window
  {
    private readonly DeviceInformationViewModel _viewModel;

    public DeviceInformationDialog(DeviceInformationViewModel view) {
      if (view == null) {
        throw new ArgumentNullException("view", "The view model must not be null when displaying a device information dialog.");
      }

      _viewModel = view;
      // Set before the bindings exist; ViewDeviceCalibration reads Owner to parent and centre the
      // calibration window.
      _viewModel.Owner = this;

      InitializeComponent();

      // data context...
      this.DataContext = _viewModel;

      // flexible height, fixed width. 
      this.SizeToContent = SizeToContent.Height;
    }
  }

  /// <summary>
  /// View model for the DeviceInformationDialog
  /// </summary>
  public class DeviceInformationViewModel : INotifyPropertyChanged
  {
    #region Construction

    private readonly IDevice _device;
    /// <summary>
    /// May be null; every use below checks for null before showing or hiding it.
    /// </summary>
    PleaseWaitOverlay pleaseWaitOverlay;

    public DeviceInformationViewModel(IDevice device, PleaseWaitOverlay guiOverlay) {
      if (device == null) {
        throw new ArgumentNullException("device", "Cannot view the information on a null device.");
      }

      _device = device;

      // Show the properties for device
      UpdateDeviceProperties();

      // Assigned after the first property load, which does not use the overlay.
      pleaseWaitOverlay = guiOverlay;
    }

    #endregion // Construction 

    #region Data binding

    public event PropertyChangedEventHandler PropertyChanged;

    public string DeviceTitle {
      get {
        return "Properties of " + StandardFormat.DeviceName(_device);
      }
    }

    /// <summary>
    /// The private setter exists because UpdateDeviceProperties replaces the collection as a whole
    /// instead of clearing it.
    /// </summary>
    public ObservableCollection<ItemProperty> Properties {
      get;
      private set;
    }

    /// <summary>
    /// The window which owns an instance of this class, set by DeviceInformationDialog
    /// </summary>
    public Window Owner {
      get;
      set;
    }
    #endregion // Data binding

    #region Commands

    public ICommand ViewCalibration {
      get {
        // Each read creates a new RelayCommand; the can-execute check matches the type test that
        // DeviceCalibrationViewModel enforces, so the command is disabled instead of that
        // constructor throwing.
        return new RelayCommand(ViewDeviceCalibration, CanViewDeviceCalibration);
      }
    }
    
    public ICommand RebootDevice {
      get {
        return new RelayCommand(RebootCurrentDevice, CanRebootCurrentDevice);
      }       
    }

    public ICommand PowerDownDevice {
      get {
        return new RelayCommand(PowerDownCurrentDevice, CanPowerDownCurrentDevice);
      }
    }

    public ICommand RefreshProperties {
      get {
        return new RelayCommand(UpdateDeviceProperties, CanUpdateDeviceProperties);
      }
    }
    #endregion // Commands

    #region Command actions [ViewDeviceCalibration, RebootDevice, PowerDown...]

    /// <summary>
    /// Display a device calibration in a new window (if possible)
    /// </summary>
    private void ViewDeviceCalibration() {
      // The calibration view model throws ArgumentException for a device that is neither power nor
      // wavelength calibrated; CanViewDeviceCalibration keeps such devices out.
      DeviceCalibrationDialog dialog = new DeviceCalibrationDialog(new DeviceCalibrationViewModel(_device));

      if (Owner != null) {
        dialog.Owner = Owner;
        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }

      // Show rather than ShowDialog, so the calibration window is modeless and this dialog stays
      // usable.
      dialog.Show();
    }

    private bool CanViewDeviceCalibration() {
      return _device is IPowerCalibratedChannel || _device is IWavelengthCalibratedDevice;
    }

    /// <summary>
    /// Call "Reboot" - softer than PowerOn (see below) for the device
    /// </summary>
    private void RebootCurrentDevice() {
      var ad = _device as IAcquisitionDevice;
      // Only acquisition devices can report a running acquisition; if the device is not one, this
      // check is skipped and the user goes straight to the confirmation.
      if (ad != null && ad.IsRunningAcquisition()) {
        MessageBox.Show("Cannot reboot while an acquisition is running. Please stop the acquisition and try again.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      // The default button is No, so pressing Enter does not reboot.
      MessageBoxResult result = MessageBox.Show("This will reboot the instrument. Continue?", "Reboot?", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
      if (result != MessageBoxResult.Yes) { 
        return;
      }

      try {
        if (pleaseWaitOverlay != null) {
          pleaseWaitOverlay.ShowPleaseWaitOverlay("Rebooting device, please wait.");
        }

        // Captured on the calling thread before the task starts; it throws
        // InvalidOperationException when that thread has no synchronization context, which the
        // catch below reports.
        TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        Task.Factory.StartNew(() => {
          // Runs on a thread-pool thread so the window stays responsive during the reset. The
          // continuation runs whether this task completes or faults, so the overlay is hidden in
          // both cases.
          _device.ResetDevice();
          Thread.Sleep(500); // allow the device to more or less reset, else we might hide the overlay too soon.
         }).ContinueWith((rebootTask) => {
           // This continuation runs on uiScheduler, so the overlay is touched only from the UI
           // thread.
           if (pleaseWaitOverlay != null) {
             pleaseWaitOverlay.Hide();
           }
        }, uiScheduler);               
      } catch (System.InvalidOperationException e) {
        TraceLogGUI.AddTrace(TraceLogLevel.Warning, "An invalid context was used for synchronization in RebootCurrentDevice(). Error was: " + e.Message);
        MessageBox.Show(e.Message, "Error", MessageBoxButton.OK);
      }
    }

    private bool CanRebootCurrentDevice() {
      // Reboot is offered only for acquisition devices, even though ResetDevice is called through
      // IDevice.
      return _device is IAcquisitionDevice;
    }

    /// <summary>
    /// For the OSA, power down the motor.
    /// </summary>
    private void PowerDownCurrentDevice() {
      (_device as OSA).MotorRunning = false;

      // Blocks the UI thread for half a second before the refresh.
      Thread.Sleep(500); // allow the device to (loosely) power down before updating the device info

      // Refreshes the list so it shows the device information as it is after the motor stops.
      UpdateDeviceProperties();
    }

    private bool CanPowerDownCurrentDevice() {
      // The cast to OSA in PowerDownCurrentDevice relies on this check.
      return _device is OSA;
    }

    #endregion // Command action [ViewDeviceCalibration, RebootDevice, PowerDown...]

    #region Helper functions [device information, property changes]

    private void UpdateDeviceProperties() {
      // A new collection instead of Clear, so listeners learn of the change through the
      // PropertyChanged event raised below, not through collection-change events.
      this.Properties = new ObservableCollection<ItemProperty>();

      // Add all properties given by the device to
      // this single Properties collection
      foreach(var property in _device.GetDeviceInformation()) {
        this.Properties.Add(new ItemProperty(property.Key, property.Value));
      }
      RaisePropertyChanged("Properties");
    }

    private bool CanUpdateDeviceProperties() {
      return true;
    }

    private void RaisePropertyChanged(string propertyName) {
      // Copying the handler to a local keeps a subscriber that leaves between the null check and
      // the call from causing a null invocation.
      PropertyChangedEventHandler tmp = PropertyChanged;
      if (tmp != null) {
        tmp(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion // Helper functions [device information, property changes]
  }
}
