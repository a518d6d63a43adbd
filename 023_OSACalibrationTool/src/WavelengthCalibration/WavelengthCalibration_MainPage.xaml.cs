/*
 * Collects wavelength readings for one OSA and moves on to the update page with a generated
 * calibration. For a real device the constructor first reads the device's current calibration. A
 * virtual device leaves it null, so the generator treats readings as uncorrected and copies no
 * serial or range. Readings from the laser or manual-entry dialogs arrive through OnNewReading,
 * which inserts them in wavelength order, refreshes the grid and enables Next once enough points
 * exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using RalleLin.Devices;
using OSACalibrationTool.PowerCalibration;

namespace OSACalibrationTool.WavelengthCalibration
{
    public partial class WavelengthCalibration_MainPage : Page
    {
        private DeviceWavelengthCalibration _existingCalibration;
        private UserWavlengthCalibrationMeasurement _userMeasurement;
        private RalleLin.Devices.OSADeviceBase _osaDevice;
        private IMainWindow _mainWindow;
        private WavelengthCalibrationSettings _settings;
        
        public WavelengthCalibration_MainPage(IMainWindow main, RalleLin.Devices.OSADeviceBase osaDevice, WavelengthCalibrationSettings settings)
        {
            _mainWindow = main;
            _osaDevice = osaDevice;
            InitializeComponent();
            _settings = settings;

            _userMeasurement = new UserWavlengthCalibrationMeasurement() { CalibrationInfoText = "Calibrating " + osaDevice.GetDeviceModel() + " (" + _osaDevice.GetSerial() + ")" };
            // The measurement is set as the page's DataContext, so XAML bindings on the page
            // resolve against it.
            this.DataContext = _userMeasurement;

            if (!_osaDevice.IsVirtual)
            {
                _existingCalibration = ReadExistingCalibration(_osaDevice);
            }
        }

        /// <summary>
        /// Uses default settings, with a minimum of 50 readings per point, and hides the Back
        /// button.
        /// </summary>
        public WavelengthCalibration_MainPage(IMainWindow main, RalleLin.Devices.OSADeviceBase osaDevice) : this(main, osaDevice, new WavelengthCalibrationSettings())
        {
            Button_Back.Visibility = Visibility.Collapsed;
        }

        #region Event handlers

        public static DeviceWavelengthCalibration ReadExistingCalibration(RalleLin.Devices.OSADeviceBase device)
        {
            // The read runs on a thread-pool task, but Result blocks the caller until it finishes;
            // a failure inside surfaces from Result as an AggregateException.
            DeviceWavelengthCalibration calibration = System.Threading.Tasks.Task<DeviceWavelengthCalibration>.Factory.StartNew(() =>
            {
                OSA20X_CalibrationSynchronization reader = new OSA20X_CalibrationSynchronization(device);
                return reader.ReadWavelengthCalibration();
            }).Result;
            return calibration;
        }

        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.Back();
        }

        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            // If generation throws ArgumentException or InvalidOperationException, for example
            // with an invalid reading, both are caught below and the page stays without
            // navigating.
            try
            {
                OSA20X_WavelengthCalibrationGenerator generator = new OSA20X_WavelengthCalibrationGenerator(_existingCalibration, _userMeasurement);
                DeviceWavelengthCalibration newCalibration = generator.GenerateNewCalibration();

                // The old calibration is passed on as well and is null for a virtual device.
                CalibrationUpdatePage updatePage = new CalibrationUpdatePage(_mainWindow, this._osaDevice, this._existingCalibration, newCalibration);
                _mainWindow.GotoNextPage(updatePage);
            }
            catch (ArgumentException) { }
            catch (InvalidOperationException) { }
        }

        private void ReadLaserLine_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult res = MessageBox.Show("This will start reading the wavelength using the OSA. Please connect your calibration source to the OSA and click Ok when ready.",
                "Starting Power Reading", MessageBoxButton.OKCancel, MessageBoxImage.Information);

            if (MessageBoxResult.OK == res)
            {
                LaserWavelengthReadingController laserReadingController = new LaserWavelengthReadingController(_osaDevice, _settings, 0);
                laserReadingController.OnReadingComplete += new EventHandler(OnNewReading); // This handler is called after the dialog has been closed, for stuff like updating the results table.

                laserReadingController.ShowDialog(_mainWindow, this);
                // Start runs on a thread-pool task once ShowDialog has returned, and results come
                // back through OnReadingComplete into OnNewReading.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    laserReadingController.Start();
                });
            }

        }

        private void ManuallyEnterMeasurement_Click(object sender, RoutedEventArgs e)
        {
            ManualEntryController manualEntry = new ManualEntryController(_osaDevice, _settings);
            manualEntry.OnReadingComplete += OnNewReading;
            manualEntry.ShowDialog(_mainWindow, this);
        }

        private void OnNewReading(object sender, EventArgs e)
        {
            // The sender is the controller that raised OnReadingComplete, and its FinalReading is
            // the reading to keep.
            IWavlengthMeasurementController controller = sender as IWavlengthMeasurementController;
            _userMeasurement.InsertCalibrationPoint(controller.FinalReading);
            // The reading list is changed in place, so the grid is told to re-read its items.
            DataGrid_Readings.Items.Refresh();

            // With the default settings the minimum is 1, so the first reading enables Next.
            if (_userMeasurement.Calibration.Count >= _settings.MinimumNumberOfCalibrationPoints)
            {
                Button_Next.IsEnabled = true;
            }
        }

        #endregion
    }
}
