/*
 * Shows the progress of one PowerReadingController and collects the external power meter entry.
 * Status and completion events from the controller may arrive off the UI thread, so both are
 * passed to the UI thread through the label's dispatcher before any control is touched. When the
 * OSA readout completes with a valid result, the hidden external-reading group is revealed and
 * prefilled with the OSA power in a readable unit. OK hands the entry to the controller and
 * returns to the previous page; Cancel stops the controller and returns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleLin;
using RalleLin.Formatting;

namespace OSACalibrationTool.PowerCalibration
{
    /// <summary>
    /// Interaction logic for PowerReadingPage.xaml
    /// </summary>
    public partial class PowerReadingPage : Page
    {
        private PowerReadingController _controller;

        private IMainWindow _mainWindow;
        private Page _previousPage;

        public PowerReadingPage(IMainWindow main, Page previousPage, PowerReadingController controller)
        {
            _mainWindow = main;
            _previousPage = previousPage;

            _controller = controller;
            _controller.OnOSAReadingStatusChanged += OnOSAStatusChanged;
            _controller.OnOSAReadingComplete += OnOSAReadoutComplete;

            InitializeComponent();

            // The external-reading controls stay hidden until the OSA readout succeeds;
            // Input_Reading starts with a placeholder.
            GroupBox_ExternalReading.Visibility = Visibility.Hidden;
            Input_Reading.Text = "0.0";
            // Defaults come from the controller's new reading: an empty serial and an uncertainty
            // of 5 %.
            Input_Serial.Text = _controller.FinalPowerReading.ReferencePowerMeterSerial;
            Input_Uncertainty.Text = _controller.FinalPowerReading.ReferencePowerUncertainty_percent.ToString();
        }

        void OnOSAStatusChanged(object sender, EventArgs e)
        {
            // Invoke runs synchronously, so the controller's thread waits until the label is
            // updated.
            Label_OSAStatus.Dispatcher.Invoke( new Action(UpdateStatus) );
        }

        void OnOSAReadoutComplete(object sender, EventArgs e)
        {
            Label_OSAStatus.Dispatcher.Invoke(new Action(StartExternalPowerMeterReading) );
        }

        private void UpdateStatus()
        {
            Label_OSAStatus.Content = _controller.OSAReadoutStatus;
        }

        void OnInvalidMeasurement()
        {
            MessageBox.Show("Failed to read a valid power value from the OSA. Please connect another source and try again.",
                                 "Failed to read power value from OSA.", MessageBoxButton.OK,
                                  MessageBoxImage.Exclamation);
        }

        // The OSA power reading is done
        void StartExternalPowerMeterReading()
        {
            // On an invalid readout only a warning is shown; the external group stays hidden and
            // Button_Ok is not enabled here.
            if (!_controller.IsReadoutValid())
            {
                OnInvalidMeasurement();
                return;
            }
            GroupBox_ExternalReading.Visibility = Visibility.Visible;
            GroupBox_ExternalReading.IsEnabled = true;
            Button_Ok.IsEnabled = true;

            // Offer the power reading 
            var powerFormatingResult = NumberFormat.FormatValueSeparateUnit(_controller.FinalPowerReading.OSAPowerReading_mW, 
                                                          new RalleLin.MilliWatt() );
            Input_Reading.Text = powerFormatingResult[0];
            Input_Reading_Unit.Content = "[" + powerFormatingResult[1] + "]" ;
            MessageBox.Show("OSA Reading Complete. Please connect the source to the external power meter and enter the read out values.", "Starting External Power Reading", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// The entry is checked and stored first, then completion is raised and the page returns.
        /// Any of the three caught exceptions stops this before completion and keeps the page open
        /// for correction.
        /// </summary>
        void OnOK(object sender, RoutedEventArgs e)
        {
            try
            {
                _controller.UpdateExternalPowerMeterReading(Input_Reading.Text, Input_Uncertainty.Text, Input_Serial.Text);
                _controller.OnReadComplete();
                _mainWindow.Back();
            }
           catch (System.ArgumentException except)
            {
                MessageBox.Show(except.Message, "Error in Input", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            }
           catch (System.FormatException except)
           {
               MessageBox.Show(except.Message, "Error in Input", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
           }
            catch (System.InvalidOperationException except)
            {
                MessageBox.Show(except.Message, "Error in Input", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            _controller.Cancel();
            _mainWindow.Back();
        }

    }
}
