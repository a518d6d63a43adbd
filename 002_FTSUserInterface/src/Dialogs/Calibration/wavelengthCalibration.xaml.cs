/*
 * WPF window for the wavelength calibration procedure: button clicks are forwarded to the
 * controller given at construction, and the controller pushes states, messages and step changes
 * back through the public update methods. Those methods may be called from worker threads, so each
 * one re-invokes itself on the UI thread through the Dispatcher before it touches any control.
 */
namespace FTSUserInterface.Dialogs.Calibration
{
	using FTSUserInterface.Controllers.AutomaticProcedures;
	using FTSUserInterface.Controllers.AutomaticProcedures.WavelengthCalibration;
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using RalleLin.Threading;

	/// <summary>
	/// interaction logic for wavelengthCalibration.xaml
	/// </summary>
	public partial class WavelengthCalibration : Window
	{
		private WavelengthCalibrationOSA30xDialogController controller;

		public WavelengthCalibration(WavelengthCalibrationOSA30xDialogController controller)
		{
			this.controller = controller;
			InitializeComponent();
			// Must follow InitializeComponent, since the buttons and result box exist only
			// afterwards; the window starts with Start enabled and Calibrate disabled.
			UpdateButtonAndTextBox(States.readyToStart, string.Empty, false);
		}

		/// <summary>
		/// Sets the passed text as the results text of the dialog.
		/// </summary>
		public void UpdateResultsText(string resultsText)
		{
#pragma warning disable S2259
			// Off the UI thread the method calls itself again through Dispatcher.Invoke, which
			// blocks until the UI thread has run it. Any exception from that call is rethrown as a
			// new Exception without the original.
			if (!ThreadUtils.IsUiThread)
			{
				try
				{
					Dispatcher.Invoke(() =>
									{
										this.UpdateResultsText(resultsText);
									}
					);
				}
				catch (Exception)
				{
					throw new Exception();
				}
			}
			else
			{
				resultBox.Text = resultsText;
				resultBox.UpdateLayout();
			}
#pragma warning restore S2259
		}

		public void CalibrationProcedure_StepStatusChanged(
					object sender, PropertyChangedEventArgs e)
		{
			UpdateStepStatusInGui();
		}

		private void UpdateStepStatusInGui()
		{
#pragma warning disable S2259
			if (!ThreadUtils.IsUiThread)
			{
				try
				{
					Dispatcher.Invoke(() =>
									{
										this.UpdateStepStatusInGui();
									}
					);
				}
				catch (Exception)
				{
					throw new Exception();
				}
			}
			else
			{
				// Refresh redraws the existing step items, so their changed status shows without
				// the list being replaced.
				StepsList.Items.Refresh();
				StepsList.UpdateLayout();
			}
#pragma warning restore S2259
		}

		private void startButton_Click(object sender, RoutedEventArgs e)
		{
			controller.StartProcess();
		}

		private void calibrateButton_Click(object sender, RoutedEventArgs e)
		{
			bool interactionPossible = controller.CalibrateInstrument();
			// A true result disables Calibrate, so it cannot be clicked again until a state update
			// re-enables it.
			calibrateButton.IsEnabled = !(interactionPossible);
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			controller.CancelCalibration();
		}

		public void UpdateButtonAndTextBox(States state,
											string messageToUser,
											bool showCalibrationOption)
		{
#pragma warning disable S2259
			if (!ThreadUtils.IsUiThread)
			{
				try
				{
					Dispatcher.Invoke(() =>
									{
										this.UpdateButtonAndTextBox(state, messageToUser, showCalibrationOption);
										}
					);
				}
				catch(Exception)
				{
					throw new Exception();
				}
			}
			else
			{
				resultBox.Text = messageToUser;
				// Start is disabled only while a procedure is ongoing, and Calibrate is enabled
				// only after a successfully finished procedure.
				switch (state)
				{
					case States.ongoingProcedure:
						calibrateButton.IsEnabled = false;
						startButton.IsEnabled = false;
						break;
					case States.interruptedProcedure:
						calibrateButton.IsEnabled = false;
						startButton.IsEnabled = true;
						break;
					case States.readyToStart:
						calibrateButton.IsEnabled = false;
						startButton.IsEnabled = true;
						break;
					case States.failedProcedure:
						startButton.IsEnabled = true;
						calibrateButton.IsEnabled = false;
						break;
					case States.successfullyFinishedProcedure:
						startButton.IsEnabled = true;
						calibrateButton.IsEnabled = true;
						break;

				}
			}
#pragma warning restore S2259
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			this.controller.CloseController();
		}
	}
}
