/*
 * Window for a pulsed-mode procedure run by a PulsedController. Its buttons forward start, stop
 * and close to the controller. The public update methods can be called from any thread. Off the UI
 * thread, each one calls itself again through Dispatcher.Invoke, so the caller waits until the UI
 * thread has applied the update. UpdateButtonAndTextBox turns a procedure state into button
 * enablement. The step event handlers refresh the step list or show a step's output message.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RalleLin.Threading;

using FTSUserInterface.Controllers.AutomaticProcedures;
using FTSUserInterface.Controllers.AutomaticProcedures.PulsedMode;

namespace FTSUserInterface.Dialogs.Pulsed
{
	public partial class PulsedMode : Window
	{
		private PulsedController controller;

		public PulsedMode(PulsedController controller)
		{
			this.controller = controller;
			InitializeComponent();
			// The window opens in the ready state: start and close are enabled, stop is disabled,
			// and the text is empty.
			UpdateButtonAndTextBox(States.readyToStart, string.Empty);

		}
		public void UpdateResultsText(string resultsText)
		{
			if (ThreadUtils.IsUiThread)
			{
                resultBox.Text = resultsText;
                resultBox.UpdateLayout();
            }
			else
			{
                try
                {
                    this.Dispatcher.Invoke(() => { UpdateResultsText(resultsText); });
                }
                catch (Exception ex) { throw new Exception(); }

            }
		}

		public void PulsedProcedure_StepStatusChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateStepStatusInGui();
		}
		public void PulsedProcedure_OutputMessageChanged(object sender, PropertyChangedEventArgs e)
		{
			// Senders that are not IStep are ignored.
			if (sender is IStep)
			{
                IStep step = sender as IStep;
                UpdateTextBox(step.OutputMessage);
            }
	    }

		void UpdateStepStatusInGui()
		{
			if (ThreadUtils.IsUiThread)
			{
				// Refresh re-reads the bound items, so changed step statuses appear without
				// replacing the list.
				StepsList.Items.Refresh();
				StepsList.UpdateLayout();
			}
			else
			{
                try
                {
                    this.Dispatcher.Invoke(() => { UpdateStepStatusInGui(); });
                }
                catch (Exception ex) { throw new Exception(); }
            }
		}

		private void startButton_Click(object sender, RoutedEventArgs e)
		{
			controller.StartProcess();
		}

		private void stopButton_Click(object sender, RoutedEventArgs e)
		{
			controller.CancelRoutine();
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			// The routine is cancelled before the controller is closed, in the same order as in
			// Window_Closed.
			controller.CancelRoutine();
			controller.CloseController();
		}

		public void UpdateTextBox(string messageToUser)
		{
			if (ThreadUtils.IsUiThread)
                resultBox.Text = messageToUser;
			else
			{
                try
                {
                    this.Dispatcher.Invoke(() => { UpdateTextBox(messageToUser); });
                }
                catch (Exception ex) { throw new Exception(); }
            }
		}

		/// <summary>
		/// The message is always written. Stop is enabled exactly when start is disabled. Only
		/// ongoingProcedure disables start and close; the other listed states enable both. A state
		/// not listed leaves the buttons as they are.
		/// </summary>
		public void UpdateButtonAndTextBox(States state, string messageToUser)
		{
			if (ThreadUtils.IsUiThread)
			{
				resultBox.Text = messageToUser;
				switch (state)
				{
					case States.readyToStart:
						startButton.IsEnabled = true;
						stopButton.IsEnabled = !startButton.IsEnabled;
						closeButton.IsEnabled = true;
						break;
					case States.ongoingProcedure:
						startButton.IsEnabled = false;
						stopButton.IsEnabled = !startButton.IsEnabled;
						closeButton.IsEnabled = false;
						break;
					case States.interruptedProcedure:
						startButton.IsEnabled = true;
						stopButton.IsEnabled = !startButton.IsEnabled;
						closeButton.IsEnabled = true;
						break;
					case States.failedProcedure:
						startButton.IsEnabled = true;
						stopButton.IsEnabled = !startButton.IsEnabled;
						closeButton.IsEnabled = true;
						break;
					case States.successfullyFinishedProcedure:
						startButton.IsEnabled = true;
						stopButton.IsEnabled = !startButton.IsEnabled;
						closeButton.IsEnabled = true;
						break;
				}
			}
			else
			{
                try
                {
                    this.Dispatcher.Invoke(() => { UpdateButtonAndTextBox(state, messageToUser); });
                }
                catch (Exception ex) { throw new Exception(); }
            }
		}

		/// <summary>
		/// Closing by any route cancels the routine and closes the controller, so a running
		/// procedure does not outlive the window.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			controller.CancelRoutine();
			controller.CloseController();
		}
    }
}
