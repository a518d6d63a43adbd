/*
 * Hosts the wavelength calibration dialog for an OSA device. The constructor builds a view model
 * from the device, the supplied controller, a new file data controller and a calibration service,
 * and makes it the window's DataContext. It then shows the calibrate page in the frame. Pages
 * navigated to through GotoNextPage share that same view model as their DataContext, and Back pops
 * a page from a page stack.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FTSUserInterface.Controllers.AutomaticProcedures;
using FTSUserInterface.Controllers.FileIO;
using FTSUserInterface.Services;
using OSACalibrationTool;
using FTSUserInterface.Dialogs;

namespace FTSUserInterface.Dialogs.Calibration
{
	/// <summary>
	/// Interaction logic for WavelengthCalibrationOSA20xMainWindow.xaml
	/// </summary>
	public partial class WavelengthCalibrationOSA20xMainWindow : Window, IMainWindow
	{
		private readonly IWavelengthCalibrationDialogController wavelengthCalibrationController;
		private readonly WavelengthCalibrationOSA20xViewModel wavelengthCalibrationViewModel;

		public WavelengthCalibrationOSA20xMainWindow(RalleLin.OSA activeDevice, IWavelengthCalibrationDialogController controller)
		{
			InitializeComponent();

			_pagesShown = new Stack<Page> { };
			wavelengthCalibrationViewModel = new WavelengthCalibrationOSA20xViewModel(
				activeDevice,
				controller,
				new FileDataController(),
				new WavelengthCalibrationOSA20xService(activeDevice));
			// The view model closes the window through this action, which its Close command
			// invokes.
			wavelengthCalibrationViewModel.RequestClose += () => Close();
			this.DataContext = wavelengthCalibrationViewModel;
			// The view model must already exist here, because GotoNextPage assigns it to the page.
			GotoNextPage(new WavelengthCalibrationOSA20xCalibratePage());
			wavelengthCalibrationController = controller;

		}
		
		private Stack<Page> _pagesShown;

		public void Back()
		{
			if (_pagesShown.Count == 0)
				return;

			Page nextPage = _pagesShown.Pop();

			this.Content = nextPage;
		}

		public void GotoNextPage(Page nextPage)
		{
			nextPage.DataContext = wavelengthCalibrationViewModel;
			_mainFrame.Navigate(nextPage);
		}
	}
}
