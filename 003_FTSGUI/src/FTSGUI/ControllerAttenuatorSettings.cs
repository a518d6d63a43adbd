/*
 * Builds and runs a dialog for switching the attenuators of a multi-channel spectrum device, and
 * later writes the chosen settings back to the device. ShowDialog asks MakeControls for one label
 * and one button per non-reference channel that has an attenuator, and records each channel's
 * current state in a NewAttenuatorStatus entry in the output list. Mouse clicks change only those
 * staged entries and repaint the button. The device is untouched until UpdateDevice copies the
 * staged auto and on values into each channel, so ShowDialog must run before UpdateDevice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Devices;

namespace FTSGUI
{
	public class ControllerAttenuatorSettings
	{
		ISpectrumDevice curDevice;
		DialogAttenuatorSettings dialogSettings;
		/// <summary>
		/// Staged attenuator states; position n matches the button whose Tag is n, and each entry
		/// keeps a reference to its channel for UpdateDevice.
		/// </summary>
		List<NewAttenuatorStatus> output;

		public ControllerAttenuatorSettings(ISpectrumDevice curDevice)
		{
			this.curDevice = curDevice;
		}
		/// <summary>
		/// Shows the proper attenuator dialog depending on the device: device with attenuator, block filter, none.
		/// </summary>
		/// <returns>The dialog result from the attenuator dialog.</returns>
		public DialogResult ShowDialog()
		{
			IMultipleChannelInterferogramAcquiringDevice multChanDev = curDevice as IMultipleChannelInterferogramAcquiringDevice;
			if (multChanDev != null)
			{	// if the device is multiple channel
				List<Control> controlsToShow = MakeControls(multChanDev);
				// The list is empty when no non-reference channel implements
				// IChannelWithAttenuator, which falls through to the error message below.
				if (controlsToShow.Count > 0)
				{
					DialogAttenuatorSettings dialogSettings = new DialogAttenuatorSettings();
					this.dialogSettings = dialogSettings;
					dialogSettings.CustomizeDialogText
						(
						"Attenuator Settings",
						"Left-click to turn on/off.\nRight-click to switch between auto/manual.\nClick OK for changes to take effect.",
						"Note: The auto-gain algorithm might need the attenuators in auto mode " +
						"in order to find optimal settings.\nIf the \"High intensity on detector\" " +
						"warning has been triggered, the interferogram is likely distorted " +
						"by non-linear detector responses, which could result in secondary peaks " +
						"and reduced power accuracy. To resolve that situation, the attenuation " +
						"filter can be manually activated, which decreases the optical intensity " +
						"on the detector but might increase the signal to noise ratio.",
						controlsToShow
						);
					dialogSettings.ShowDialog();
					return dialogSettings.DialogResult;
				}
			}
			// Reached both for devices without multiple channels and for devices whose channels
			// have no attenuators.
			MessageBox.Show("Attenuators don't exist.", "Error in Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return System.Windows.Forms.DialogResult.Abort;
		}
		/// <summary>
		/// Call this method to update the current device (gets call when OK is pressed).
		/// </summary>
		/// <returns>False if there was errors in the process, true if everything went well.</returns>
		public bool UpdateDevice()
		{
			try
			{
				// Throws if output was never built, because MakeControls (called from ShowDialog)
				// is what creates it; the catch then reports the failure and returns false.
				foreach (NewAttenuatorStatus attStats in output)
				{
					// Entries are written in order, so an exception leaves earlier channels
					// already changed and later ones untouched.
					attStats.Original.IsAttenuatorAutomatic = attStats.IsAutoMode;
					attStats.Original.IsAttenuatorOn = attStats.IsOn;
				}
			}
			catch (Exception excep)
			{
				MessageBox.Show("One or more attenuators failed to be set: " + excep.Message + "\n" + excep.StackTrace,
					"Error in Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}
		/// <summary>
		/// This method is used to get the controls to the dialog
		/// </summary>
		private List<Control> MakeControls(IMultipleChannelInterferogramAcquiringDevice multChanDev)
		{
			List<Control> controlsToShow = new List<Control>();
			this.output = new List<NewAttenuatorStatus>();

			// Advances only when an attenuator entry is added, so its value is both the button Tag
			// and that entry's index in output.
			byte i = 0;
			// Starts at 4 and grows by 24 for every non-reference channel, including those without
			// an attenuator, so the second such channel gets 28.
			int offsetCounter = i * 24 + 4;
			IInterferogramAcquisitionChannel[] channels = multChanDev.InterferogramAcquisitionChannels;
			for (int n = 0; n < channels.Length; ++n)
			{
				IInterferogramAcquisitionChannel curChannel = channels[n];
				if (!curChannel.IsReferenceChannel())
				{
					IChannelWithAttenuator attChannel = curChannel as IChannelWithAttenuator;
					if (attChannel != null)
					{
						bool val = attChannel.IsAttenuatorOn;
						Button buttonStatus;
						buttonStatus = new Button();
						buttonStatus.Size = new Size(40, 25);
						buttonStatus.AutoSize = true;
						buttonStatus.TextAlign = ContentAlignment.MiddleCenter;
						buttonStatus.Tag = i;
						buttonStatus.MouseDown += new MouseEventHandler(buttonStatus_SingleClick);
						// A button for an unavailable attenuator is disabled, and
						// PaintCheckBoxOnAndOff shows it as "None".
						buttonStatus.Enabled = attChannel.IsAttenuatorAvailable;
						Label attenuatorLabel = new Label();
						attenuatorLabel.Location = new Point(0, offsetCounter);
						attenuatorLabel.Size = new Size(90, 25);
						attenuatorLabel.AutoSize = true;
						attenuatorLabel.Padding = new Padding(7);
						attenuatorLabel.TextAlign = ContentAlignment.MiddleLeft;
						string cur = multChanDev.GetChannelIdentifier(curChannel.ChannelIndex);
						// The first space becomes a colon, so an identifier like "Ch 2" is shown
						// as "Ch:2"; text without a space is kept as is.
						int k = cur.IndexOf(" ");
						string strText;
						if (k > -1)
							strText = cur.Substring(0, k) + ":" + cur.Substring(k + 1);
						else
							strText = cur;
						attenuatorLabel.Text = strText;
						controlsToShow.Add(attenuatorLabel);
						controlsToShow.Add(buttonStatus);
						// Added before painting because PaintCheckBoxOnAndOff looks up output by
						// the button's Tag.
						output.Add(new NewAttenuatorStatus(attChannel, attChannel.IsAttenuatorAvailable,
							attChannel.IsAttenuatorAutomatic, attChannel.IsAttenuatorOn));
						PaintCheckBoxOnAndOff(buttonStatus);
						++i;
					}
					offsetCounter += 24;
				}
			}
			return controlsToShow;
		}
		private void buttonStatus_SingleClick(object sender, MouseEventArgs e)
		{
			Button toggle = (Button)sender;
			if (toggle != null)
			{
				int currentIndex;
				bool isCurrentIndexAnInt = int.TryParse(toggle.Tag.ToString(), out currentIndex);
				NewAttenuatorStatus attenuator;
				// The Tag is a byte and is read back through its string form; a missing entry
				// raises an exception from inside the event handler.
				if (isCurrentIndexAnInt && output.Count > currentIndex)
				{
					attenuator = output[currentIndex];
					switch (e.Button)
					{
						case MouseButtons.Left:
							// In auto mode a left click is ignored, since the on state is left to
							// the device.
							if (attenuator.IsAutoMode == false)
								attenuator.IsOn = !attenuator.IsOn;
							break;
						case MouseButtons.Right:
							attenuator.IsAutoMode = !attenuator.IsAutoMode;
							// Switching modes resets the staged on value to the channel's current
							// one, discarding earlier left-click changes.
							attenuator.IsOn = attenuator.Original.IsAttenuatorOn;
							break;
						default:
							// Other mouse buttons change nothing and skip the repaint.
							return;
					}
					PaintCheckBoxOnAndOff(toggle);
				}
				else
					throw new Exception("Error updating attenuator status.");					
			}
		}
		private void PaintCheckBoxOnAndOff(Button toggle)
		{
			int currentIndex;
			bool isCurrentIndexAnInt = int.TryParse(toggle.Tag.ToString(), out currentIndex);
			// Checks run in priority order: unavailable, then auto, then on, then off, so an
			// unavailable attenuator shows "None" whatever its other flags.
			if (isCurrentIndexAnInt)
				if (output[currentIndex].IsAvailable == false)
				{
					toggle.Text = "None";
					toggle.BackColor = Color.Gray;
				}
				else if (output[currentIndex].IsAutoMode == true)
				{
					toggle.Text = "Auto";
					toggle.BackColor = Color.DodgerBlue;
				}
				else if (output[currentIndex].IsOn == true)
				{
					toggle.Text = "On";
					toggle.BackColor = Color.LawnGreen;
				}
				else if (output[currentIndex].IsOn == false)
				{
					toggle.Text = "Off";
					toggle.BackColor = Color.Tomato;
				}
				else
					throw new Exception("Error: unrecognized attenuator status.");
		}
	}
}
