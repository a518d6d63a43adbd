/*
 * Code-behind for a WPF page that only loads its XAML; the hosting window sets its DataContext to
 * the calibration view model before navigating to it.
 */
using System.Windows.Controls;

namespace FTSUserInterface.Dialogs.Calibration
{
	/// <summary>
    /// Interaction logic for WavelengthCalibrationOSA20xCalibratePage.xaml
    /// </summary>
    public partial class WavelengthCalibrationOSA20xCalibratePage : Page
    {
        public WavelengthCalibrationOSA20xCalibratePage()
        {
            InitializeComponent();
        }
    }
}
