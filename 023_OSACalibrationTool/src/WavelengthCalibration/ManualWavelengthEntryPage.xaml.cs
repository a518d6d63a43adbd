/*
 * Entry page for a manual calibration point. OK hands both typed values to the controller, raises
 * completion and navigates back; Cancel only navigates back.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OSACalibrationTool.WavelengthCalibration
{
    /// <summary>
    /// Interaction logic for ManualWavelengthEntryPage.xaml
    /// </summary>
    public partial class ManualWavelengthEntryPage : Page
    {
        IMainWindow _mainWindow;

        Page _previousPage;

        ManualEntryController _controller;

        public ManualWavelengthEntryPage(IMainWindow main, Page previousPage, ManualEntryController controller)
        {
            _mainWindow = main;
            _previousPage = previousPage;
            _controller = controller;

            this.InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            try
            {
                // The OSA value is stored first. If the nominal value then fails, the OSA value
                // remains in the reading, but completion is not raised and the page stays open.
                _controller.UpdateOSAWavelength(this.Input_OSA_Reading.Text);
                _controller.UpdateNominalWavelength(this.Input_Nominal_Reading.Text);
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
            // No controller call is made, so OnReadingComplete is not raised.
            _mainWindow.Back();
        }
    }
}
