/*
 * Page for a laser wavelength reading. It shows the controller's status while spectra are
 * collected. After completion it checks validity, reveals the nominal wavelength input prefilled
 * with the rounded OSA value, and passes the user's entry back to the controller. Controller
 * events are marshalled to the UI thread before any control is touched.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OSACalibrationTool.WavelengthCalibration
{
    /// <summary>
    /// Interaction logic for LaserWavelengthReadingPage.xaml
    /// </summary>
    public partial class LaserWavelengthReadingPage : Page
    {
        IMainWindow _mainWindow;

        Page _previousPage;

        LaserWavelengthReadingController _controller;

        public LaserWavelengthReadingPage(IMainWindow main, Page previousPage, LaserWavelengthReadingController controller)
        {
            _mainWindow = main;
            _previousPage = previousPage;
            _controller = controller;

            _controller.OnOSAReadingStatusChanged += OnOSAStatusChanged;

            _controller.OnOSAReadingComplete += OnOSAReadoutComplete;

            this.InitializeComponent();
        }

        private void OnOSAStatusChanged(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the update synchronously on the label's UI thread, since the
            // events are raised from acquisition callbacks.
            this.Label_OSAStatus.Dispatcher.Invoke(new Action(UpdateStatus));
        }

        private void OnOSAReadoutComplete(object sender, EventArgs e)
        {
            this.Label_OSAStatus.Dispatcher.Invoke(new Action(StartNominalWavelengthReading));
        }


        private void UpdateStatus()
        {
            this.Label_OSAStatus.Content = _controller.OSAReadoutStatus;
        }

        private void OnInvalidMeasurement()
        {
            MessageBox.Show("Failed to read a valid wavelength value from the OSA. Please connect another source and try again.", 
                "Failed to read wavelength value from OSA.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }


        private void StartNominalWavelengthReading()
        {
            // On an invalid readout this method returns before enabling the nominal input group
            // and the OK button.
            if (!_controller.IsReadoutValid())
            {
                OnInvalidMeasurement();
                return;
            }

            this.GroupBox_NominalWavelength.Visibility = System.Windows.Visibility.Visible;
            this.GroupBox_NominalWavelength.IsEnabled = true;

            this.Button_Ok.IsEnabled = true;

            // F0 with the invariant culture rounds to a whole number, so 1550.37 becomes "1550".
            // Focus and SelectAll let the user's typing replace it.
            this.Input_Reading.Text = (_controller.FinalReading.OSAWavelength_nm_vac).ToString("F0", System.Globalization.CultureInfo.InvariantCulture);
            this.Input_Reading.Focus();
            this.Input_Reading.SelectAll();

            MessageBox.Show("OSA Reading Complete. Please enter the expected wavelength.", "OSA Reading Complete", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the entry is rejected, OnReadComplete and Back are skipped and the page stays
                // open for correction.
                _controller.UpdateNominalWavelength(this.Input_Reading.Text);
                _controller.OnReadComplete();
                _mainWindow.Back();
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Error in Input", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (FormatException ex)
            {
                MessageBox.Show(ex.Message, "Error in Input", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show(ex.Message, "Error in Input", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Acquisition is cancelled before leaving so that it does not keep running behind the
            // previous page.
            _controller.Cancel();
            _mainWindow.Back();
        }
    }
}
