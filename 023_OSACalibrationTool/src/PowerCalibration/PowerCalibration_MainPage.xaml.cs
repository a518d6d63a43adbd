/*
 * Runs the first power calibration page. When it is constructed it loads the device's stored power
 * calibration. It then collects user calibration points one at a time through
 * PowerReadingController dialogs, keeping them in a UserPowerCalibration that also serves as the
 * page's data context. Next becomes enabled once the settings' minimum point count is reached.
 * Clicking it generates a new OSA20X calibration from the stored one plus the user points, then
 * hands all three to a CalibrationReviewPage. If generation throws ArgumentException or
 * InvalidOperationException, the message is shown and the page stays where it is.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Devices.OSA20X;
using RalleLin.Formatting;

namespace OSACalibrationTool.PowerCalibration
{
    /// <summary>
    /// Interaction logic for PowerCalibration_MainPage.xaml
    /// </summary>
    public partial class PowerCalibration_MainPage : Page
    {
        PowerCalibrationSettings _settings;
        UserPowerCalibration _userCalibration;

        /// <summary>
        /// Calibration read from the device in the constructor; it is both the base for the new
        /// calibration and the comparison shown on the review page.
        /// </summary>
        DevicePowerCalibration _existingCalibration;

        OSADeviceBase _osaDevice;
        UInt16 _channelIndex;

        IMainWindow _mainWindow;

        public PowerCalibration_MainPage(IMainWindow main, OSADeviceBase osaDevice, UInt16 channelIndex, PowerCalibrationSettings settings)
        {
            _mainWindow = main;

            _osaDevice = osaDevice;
            _channelIndex = channelIndex;

            _settings = settings;

            InitializeComponent();
            _userCalibration = new UserPowerCalibration();
            // Binding goes to the UserPowerCalibration object, so the grid shows its Calibration
            // list.
            this.DataContext = _userCalibration;
            // The stored calibration is read before any point can be collected; the constructor
            // does not return until the read finishes.
            ReadExistingCalibration();
        }

        public List<UserPowerCalibrationPoint> CalibrationData
        {
            get{ return _userCalibration.Calibration; }
        }

        private void ReadExistingCalibration()
        {
            // The read runs on a pool thread, but task.Result below blocks the UI thread until it
            // completes; if the read throws, the exception surfaces at task.Result wrapped in an
            // AggregateException.
            Task<DevicePowerCalibration> task = Task<DevicePowerCalibration>.Factory.StartNew(() =>
            {
                OSA20X_CalibrationSynchronization sync = new OSA20X_CalibrationSynchronization(_osaDevice as OSA);
                return sync.ReadPowerCalibration();
            });

            _existingCalibration = task.Result;
        }

        /// <summary>
        /// Handles completion from a reading controller, so the sender must be a
        /// PowerReadingController. Its final point is inserted in wavelength order. The grid is
        /// refreshed by hand because a List&lt;T&gt; raises no change notifications.
        /// </summary>
        private void OnNewReading(object sender, EventArgs e)
        {
            PowerReadingController controller = sender as PowerReadingController;
            _userCalibration.InsertCalibrationPoint(controller.FinalPowerReading);
            DataGrid_Readings.Items.Refresh();
            // With the minimum of 2, the second inserted point enables Next; nothing on this page
            // disables it again.
            if (_userCalibration.Calibration.Count >= _settings.MinimumNumberOfCalibrationPoints)
            {
                Button_Next.IsEnabled = true;
            }
        }

        /// <summary>
        /// Asks the user to connect the source. On OK it subscribes to the controller's completion
        /// event before showing the controller's page, then starts the measurement on a pool thread
        /// so the UI thread stays free.
        /// </summary>
        private void AddPowerReading_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageResult = MessageBox.Show("This will start reading the power using the OSA. Please connect your calibration source to the OSA and click Ok when ready.",
                                              "Starting Power Reading",  System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Asterisk);
            if (MessageBoxResult.OK == messageResult)
            {
                PowerReadingController powerController = new PowerReadingController(_osaDevice as OSA, _channelIndex);
                powerController.OnReadingComplete += new System.EventHandler(OnNewReading);
                powerController.ShowDialog(_mainWindow, this);
                Task.Factory.StartNew(() =>
                {
                    powerController.Start();
                });
            }
        }

        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The cast works on what ReadPowerCalibration returns, an OSA20XPowerCalibration.
                // Generation failures of the two exception types caught below become a message
                // box.
                OSA20X_CalibrationGenerator generator = new OSA20X_CalibrationGenerator((OSA20XPowerCalibration)_existingCalibration, _userCalibration);
                OSA20XPowerCalibration newCalibration = generator.GenerateNewCalibration();

                // The review page will find out how the new calibration will impact the values, and finally write the calibration
                CalibrationReviewPage review = new CalibrationReviewPage(_mainWindow, _osaDevice, _existingCalibration, _userCalibration, newCalibration);
                _mainWindow.GotoNextPage(review);
            }
            catch (System.ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Calibration Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (System.InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message, "Calibration Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.Back();
        }
    }
}
