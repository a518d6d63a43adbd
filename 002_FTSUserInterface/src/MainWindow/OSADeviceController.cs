/*
 * Subscribes to events of a set of OSA devices and reacts to them in the UI. Before a device mode
 * change (when enabled in settings) or an automatic setup, it clears every trace in each affected
 * display view whose update operation draws on that device's channels, directly or through other
 * traces, and then redraws the graph frozen empty. Mode changes also refresh the settings row,
 * moved onto the UI thread through UIControl when needed. Power-down messages go to the status
 * message. None of this happens until RegisterOSADevices is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Threading;
using RalleLin.TraceMath;
using RalleLin.UserInterface;
namespace FTSUserInterface.MainWindow
{
	public class OSADeviceController
	{
		/// <summary>
		/// Used to move settings-row updates onto the UI thread; when null, the update runs on
		/// whichever thread raised the event.
		/// </summary>
		public Control UIControl
		{
			get;
			set;
		}

		/// <summary>
		/// Any null collaborator is rejected with ArgumentNullException, so the fields are never
		/// null after construction.
		/// </summary>
		public OSADeviceController(SoftwareSettings settings, IDataCollection data, IDisplay display, ISettingsRowController settingsRow, IUserInteractionInterface userInterface)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings", "The settings must not be null when creating the OSA Device Controller.");
			}
			if (data == null)
			{
				throw new ArgumentNullException("data", "The data must not be null when creating the OSA Device Controller.");
			}
			if (display == null)
			{
				throw new ArgumentNullException("display", "The display must not be null when creating the OSA Device Controller.");
			}
			if (settingsRow == null)
			{
				throw new ArgumentNullException("settingsRow", "The settings row must not be null when creating the OSA Device Controller.");
			}
			if (userInterface == null)
			{
				throw new ArgumentNullException("userInterface", "The user interface must not be null when creating the OSA Device Controller.");
			}
			_settings = settings;
			_data = data;
			_display = display;
			_settingsRow = settingsRow;
			_userInterface = userInterface;
		}

		public void RegisterOSADevices(IEnumerable<OSA> devices)
		{
			// Handlers are removed from the previously registered devices first, so calling this
			// again, even with the same devices, leaves one subscription per event on each device.
			// Passing null drops all registrations.
			if (_allOSAs != null)
			{
				foreach (OSA item in _allOSAs)
				{
					item.PowerDownNotification -= OnOSAPowerDownMessage;
					item.ModeChanging -= OnOSAModeAboutToChange;
					item.ModeChanged -= OnOSAModeChanged;
					item.OnSetupStart -= OnOSASetupStart;
					item.OnSetupDone -= OnOSASetupDone;
				}
			}
			_allOSAs = devices;
			if (devices == null)
			{
				return;
			}
			foreach (OSA device in devices)
			{
				device.PowerDownNotification += OnOSAPowerDownMessage;
				device.ModeChanging += OnOSAModeAboutToChange;
				device.ModeChanged += OnOSAModeChanged;
				device.OnSetupStart += OnOSASetupStart;
				device.OnSetupDone += OnOSASetupDone;
			}
		}

		/// <summary>
		/// True when the trace's own update operation writes from the given device serial and
		/// channel, or when any other trace it depends on is, recursively, directly updated.
		/// </summary>
		private bool IsTraceDirectlyUpdated(Trace singleTrace, ITraceCollection allTraces, string serialOfDevice, ushort channelIndex, int depth)
		{
			// Recursion stops after 25 levels and answers false, so cyclic dependencies between
			// traces end instead of overflowing the stack.
			if (depth > 25)
			{
				return false;
			}
			IOperation updateOption = singleTrace.GetUpdateOption();
			if (updateOption.IsDirectlyUpdated(serialOfDevice, channelIndex))
			{
				return true;
			}
			for (uint traceIndex = 0u; traceIndex < allTraces.Number; traceIndex++)
			{
				if (traceIndex != singleTrace.Index && updateOption.DependsOn(traceIndex) && IsTraceDirectlyUpdated(allTraces[traceIndex] as Trace, allTraces, serialOfDevice, channelIndex, depth + 1))
				{
					return true;
				}
			}
			return false;
		}

		private void OnOSAModeAboutToChange(object sender, DeviceModeChangeEventArgs args)
		{
			if (!_settings.ClearDataOnDeviceModeChange)
			{
				return;
			}
			OSA osa = sender as OSA;
			if (osa == null)
			{
				return;
			}
			string serial = osa.GetSerial();
			bool anyCleared = false;
			// Each display view is checked in turn; views the changed setting cannot affect keep
			// their traces.
			foreach (DisplayView displayView in (DisplayView[])Enum.GetValues(typeof(DisplayView)))
			{
				if (!ViewChangeAffects(args, displayView))
				{
					continue;
				}
				foreach (OSAChannel channel in osa.OSAChannels)
				{
					anyCleared |= ClearDependentTracesInView(displayView, serial, channel.ChannelIndex);
				}
				// The default Spectrum write channel is cleared too; the call sits before || so it
				// runs even when anyCleared is already true.
				anyCleared = (ClearDependentTracesInView(displayView, serial, osa.GetDefaultWriteChannel(DisplayView.Spectrum)) || anyCleared);
			}
			if (anyCleared)
			{
				_display.FreezeEmptyGraph = true;
				_display.UpdateGraph(false, false);
			}
		}

		private bool ClearDependentTracesInView(DisplayView view, string serialOfSendingDevice, ushort channelIndex)
		{
			bool result = false;
			ITraceCollection tracesInView = _data.GetTracesInView(view);
			foreach (ITrace item in tracesInView)
			{
				Trace entry = item as Trace;
				if (IsTraceDirectlyUpdated(entry, tracesInView, serialOfSendingDevice, channelIndex, 0))
				{
					result = true;
					entry.Clear(false);
				}
			}
			return result;
		}

		private void OnOSAModeChanged(object sender, DeviceModeChangeEventArgs args)
		{
			// Off the UI thread the update is queued with BeginInvoke and not awaited; if the
			// control cannot accept it, the failure is only logged.
			if (UIControl != null && !ThreadUtils.IsUiThread)
			{
				try
				{
					UIControl.BeginInvoke(new Action(UpdateSettingsRow));
				}
				catch (InvalidOperationException)
				{
					TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to invoke an update call on the settings row.");
				}
			}
			else
			{
				UpdateSettingsRow();
			}
		}

		private void OnOSAPowerDownMessage(object sender, MessageEventArgs args)
		{
			_userInterface.ShowStatusMessage(args.Message);
		}

		private void OnOSASetupStart(object sender, DeviceSetupEventArgs args)
		{
			// Only automatic setup clears traces. Unlike a mode change, this ignores
			// ClearDataOnDeviceModeChange and clears in every view.
			if (DeviceSetupEventType.AutoSetup == args.SetupType)
			{
				OSA osa = sender as OSA;
				if (osa != null)
				{
					string serial = osa.GetSerial();
					bool anyCleared = false;
					foreach (DisplayView view in (DisplayView[])Enum.GetValues(typeof(DisplayView)))
					{
						foreach (OSAChannel channel in osa.OSAChannels)
						{
							anyCleared |= ClearDependentTracesInView(view, serial, channel.ChannelIndex);
						}
					}
					if (anyCleared)
					{
						_display.FreezeEmptyGraph = true;
						_display.UpdateGraph(false, false);
					}
				}
			}
		}

		private void OnOSASetupDone(object sender, DeviceSetupEventArgs args)
		{
		}

		/// <summary>
		/// Spectrum is always affected. Other views are affected unless the changed mode is one of
		/// five spectrum-processing settings; for example a change of "ZeroFill" clears only
		/// Spectrum traces, while any other name clears in all views.
		/// </summary>
		private static bool ViewChangeAffects(DeviceModeChangeEventArgs changedMode, DisplayView queriedMode)
		{
			if (DisplayView.Spectrum == queriedMode)
			{
				return true;
			}
			return !new HashSet<string>{ "SpectrumSmooth", "Apodization", "ZeroFill", "CropSpectrumFrom", "CropSpectrumTo" }.Contains(changedMode.NameOfDeviceModeChanged);
		}

		private void UpdateSettingsRow()
		{
			_settingsRow.Update();
		}

		private SoftwareSettings _settings;
		private IDataCollection _data;
		private IDisplay _display;
		private IUserInteractionInterface _userInterface;
		private ISettingsRowController _settingsRow;
		private IEnumerable<OSA> _allOSAs;
	}
}
