/*
 * Opens the calibration wizard: it starts the device manager, accepts the OSA only when exactly
 * one is found, shows that device's model and serial, and starts the wavelength calibration page
 * for it through the main window's page stack. Power calibration stays disabled in every case, and
 * with zero or several OSAs both calibration buttons stay off.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Plugins;

namespace OSACalibrationTool
{
    /// <summary>
    /// Interaktionslogik für WelcomePage.xaml
    /// </summary>
    public partial class WelcomePage : Page
    {
        private IDeviceManagerWithPlugins _deviceManager;
        private OSADeviceBase _osaDevice;

        private MainWindow _mainWindow;

        public WelcomePage(MainWindow main)
        {
            _mainWindow = main;
            InitializeComponent();

            // InitializeDevices runs on a pool task, but reading Result blocks the constructor,
            // and so the UI thread, until it finishes; an exception thrown there surfaces here
            // wrapped in an AggregateException.
            Task<IDeviceManagerWithPlugins> initializeDevicesTask = 
                Task<IDeviceManagerWithPlugins>.Factory.StartNew(() => { return InitializeDevices(); });

            _deviceManager = initializeDevicesTask.Result;

            OSA[] osas = _deviceManager.ListAll<OSA>();

            // Handle correct OSA.
            if (osas.Length == 0)
            {
                OSANameLabel.Content = "No OSA Found.";
                Button_Wavelength.IsEnabled = false;
                Button_Power.IsEnabled = false;
                return;
            }

            // Several OSAs are refused rather than picking one, since the page holds a single
            // device.
            if (osas.Length > 1)
            {
                OSANameLabel.Content = "More than one OSA Found.";
                Button_Wavelength.IsEnabled = false;
                Button_Power.IsEnabled = false;
                return;
            }

            _osaDevice = osas[0] as OSADeviceBase;

            Button_Wavelength.IsEnabled = true;
            Button_Power.IsEnabled = false; // No more power calibration.
            OSANameLabel.Content = "Calibrating " + _osaDevice.GetDeviceModel () + "(" + _osaDevice.GetSerial() + ")";
        }

        private static IDeviceManagerWithPlugins InitializeDevices()
        {
            var deviceManager = new DeviceManager(true);
            deviceManager.InitializeDevices();
            return deviceManager;
        }

        private void StartPowerCalibration_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.GotoNextPage(new PowerCalibration.PowerCalibration_MainPage(_mainWindow, _osaDevice, 0, new PowerCalibration.PowerCalibrationSettings()));
        }

        private void StartWavelengthCalibration_Click(object sender, RoutedEventArgs e)
        {
            // The button is enabled only when exactly one OSA was found, so _osaDevice is set
            // here; the new page gets fresh default settings and the window to navigate with.
            _mainWindow.GotoNextPage(new WavelengthCalibration.WavelengthCalibration_MainPage (_mainWindow, _osaDevice, new WavelengthCalibration.WavelengthCalibrationSettings ()));
        }
    }
}
