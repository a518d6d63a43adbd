/*
 * Shows the old and new device power calibrations on one plot so they can be compared before going
 * on. The constructor only stores the window, the device and the calibrations, and plotting waits
 * for the Loaded event. Back returns through the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using RalleLin;

using RalleLin.Devices;

namespace OSACalibrationTool.PowerCalibration
{
    /// <summary>
    /// Interaction logic for CalibrationReviewPage.xaml
    /// </summary>
    public partial class CalibrationReviewPage : Page
    {
        private IMainWindow _mainWindow;

        private OSADeviceBase _osaDevice;
        private DevicePowerCalibration _existingCalibration;
        private DevicePowerCalibration _newCalibration;
        private UserPowerCalibration _userCalibration;

        public CalibrationReviewPage(IMainWindow main, OSADeviceBase osa, DevicePowerCalibration oldCalibration, UserPowerCalibration measurement, DevicePowerCalibration newCalibration)
        {
            _mainWindow = main;
            _osaDevice = osa;

            _existingCalibration = oldCalibration;
            _newCalibration = newCalibration;
            _userCalibration = measurement;

            InitializeComponent();
            this.Loaded += On_Loaded;
        }

        void On_Loaded(object sender, EventArgs e) 
        { 
            Plot.Title = "Calibration Data";
            Plot.XAxisLabel = "Wavelength [nm(vac)]";
            Plot.YAxisLabel = "Coefficient [mW/counts]";
            Color old_color = Brushes.Black.Color;
            // The old calibration appears both as its scaled points and as its stored interpolated
            // curve, in black. The new calibration is drawn only as points, in green. Both sets of
            // circles use size 5.
            Plot.AddCircles(_existingCalibration.CalibrationPoints(), old_color, 5, "Original Calibration");

            Plot.AddLine(_existingCalibration.InterpolatedCurve, old_color, 1, "Original Spline");

            Color new_color = Brushes.Green.Color;
            Plot.AddCircles(_newCalibration.CalibrationPoints(), new_color, 5, "New Calibration");
        }

        #region Event handlers

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            

        }

        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.Back();
        }

        #endregion
    }
}
