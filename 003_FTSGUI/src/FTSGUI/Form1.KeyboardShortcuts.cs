/*
 * Maps keyboard shortcuts on the main window to menu buttons, trace operations, view and axis
 * changes, zooming and panning. The same partial class also hands acquisition errors from worker
 * threads to the UI thread and connects a long-term test's controller to the data collection's
 * measurement events. Clearing trace data always asks the user first; a write trace also has its
 * stored data cleared on the active device. Status bar text comes from the last spectrum measured
 * on a channel. Before an acquisition starts, an OSA device's interval and channel selection are
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using DataPlot;
using FTSGUIController;
using FTSGUIController.LongTermTracking;
using FTSUserInterface;
using FTSUserInterface.Dialogs;
using FTSUserInterface.MainWindow;
using FTSUserInterface.MainWindow.Views;
using FTSUserInterface.Printing;
using GraphAxes;
using LinePlot;
using SelteTia;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using Trace = RalleLin.Data.Trace;
using RalleLin.Devices;
using RalleLin.LongTermTracking;
using RalleLin.Settings;
using RalleLin.Threading;
using DortaTo;

namespace FTSGUI {
   internal partial class Form1 : PrintableForm, FTSGUIMainUserInterface, ITraceFileIOInterface, IUserInterface {
      /// <summary>
      /// The analysis-area window is removed first, then all cursors are disabled and the
      /// controller is closed; each step checks the panel for null itself.
      /// </summary>
      void CloseCursorPanelFromView(object sender, EventArgs e) {
         if (null != this.movableMarkerPanel) {
            this.graphAndAnalysisAreaContainer.AnalysisArea.Remove(this.movableMarkerPanel.Controller.Window);
         }

         if (null != this.movableMarkerPanel) {
            this.movableMarkerPanel.Controller.DisableAllCursors();
            this.movableMarkerPanel.Controller.Close();
         }

         // Keeps the form reachable until this point; the same call ends most methods below.
         GC.KeepAlive(this);
      }
      
		/// <summary>
		/// Events may arrive on an acquisition thread. BeginInvoke queues the handler on the UI
		/// thread and returns at once. If BeginInvoke throws, for example when the window handle is
		/// missing, the exception is swallowed and the handler runs on the calling thread.
		/// </summary>
		private void OnTemporaryAcquisitionError(object sender, DeviceExceptionEventArgs args) {
			if(false == ThreadUtils.IsUiThread) {
				try {
               this.BeginInvoke(new EventHandler<DeviceExceptionEventArgs>(OnTemporaryErrorInAcquisition), new object[] { sender, args });
					return;
				} catch (Exception) {
				}
			}

			OnTemporaryErrorInAcquisition(sender, args);
		}

      /// <summary>
      /// Same thread hand-off as the temporary case, but the call is forwarded to the fatal-error
      /// handler.
      /// </summary>
      private void OnFatalAcquisitionError(object sender, DeviceExceptionEventArgs args) {
         if (false == ThreadUtils.IsUiThread) {
            try {
               this.BeginInvoke(new EventHandler<DeviceExceptionEventArgs>(OnFatalErrorInAcquisition), new object[] { sender, args });
               return;
            } catch (Exception) {
            }
         }

         OnFatalErrorInAcquisition(sender, args);
      }
      
		/// <summary>
		/// Keys pressed on the plot are handled as the shortcuts of the window.
		/// </summary>
		void OnProcessPressedKey(ref Message msg, Keys keyData) {
			// The bool result is dropped, so the plot does not learn whether the key was handled.
			ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Each combination is compared for exact equality with keyData, so the modifiers must
		/// match exactly: Ctrl+S, Ctrl+Shift+S and Ctrl+Alt+S each reach a different branch. A
		/// handled key returns true so it goes no further. Anything unmatched falls through to the
		/// base class.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
         // 0x100 and 0x104 are the Win32 WM_KEYDOWN and WM_SYSKEYDOWN messages. Other messages,
         // such as key-up, go straight to the base class.
         if (msg.Msg != 0x100 && msg.Msg != 0x104) {
            return base.ProcessCmdKey(ref msg, keyData);
         }

         // Open File
         if ((Keys.O | Keys.Control) == keyData) {
				// null and -1 are passed as-is to the loader.
				this.LoadTraceFromFile(null, -1);
				return true;
			}

         // Save
         if ((Keys.S | Keys.Control) == keyData) {
            this.SaveActiveTrace(this, EventArgs.Empty);
            return true;
         }

         // Undo
         if ((Keys.Z | Keys.Control) == keyData) {
				// Toolbar shortcuts call PerformClick, so they run the same handler as a mouse
				// click on the button.
				this.m_mainMenu.m_view.tsbUndo.PerformClick();
            GC.KeepAlive(this);
				return true;
			}

         // Redo
         if ((Keys.Y | Keys.Control) == keyData) {
            this.m_mainMenu.m_view.tsbRedo.PerformClick();
            GC.KeepAlive(this);
            return true;
         }

         // Print
         if ((Keys.P | Keys.Control) == keyData) {
            this.m_mainMenu.m_view.tsbPrint.PerformClick();
            GC.KeepAlive(this);
            return true;
         }

         // Info
         if ((Keys.I | Keys.Control) == keyData) {
            // Acts on the active trace index taken from m_traces when the key is pressed.
            this.traceLabelPanel.ShowTraceInfo(this.m_traces.ActiveTraceIdx);
            GC.KeepAlive(this);
            return true;
         }

         // Trace Menu
         if ((Keys.T | Keys.Control) == keyData) {
            this.traceLabelPanel.ShowTraceMenu(this.m_traces.ActiveTraceIdx);
            GC.KeepAlive(this);
            return true;
         }

         // Spectrum Math
         if ((Keys.M | Keys.Control) == keyData) {
            this.m_mainMenu.m_view.tsbSpectrumMath.PerformClick();
            GC.KeepAlive(this);
            return true;
         }

         // Switch Display View
         if ((Keys.D | Keys.Control) == keyData) {
				// Cycles the view: Spectrum goes to Interferogram only when enabled, otherwise
				// nothing changes. Interferogram goes to OscilloscopeSampling, else
				// RawInterferogram, else Spectrum. OscilloscopeSampling always goes to
				// RawSpectrum. RawInterferogram goes to RawSpectrum or Spectrum. RawSpectrum goes
				// to Spectrum. Any other view stays as it is, but the key is still consumed.
				if(DisplayView.Spectrum == this.CurrentDisplayView) {
					if(settingsBar.ShouldEnable_InterferogramView()) {
						this.CurrentDisplayView = DisplayView.Interferogram;
					}
				} else if(DisplayView.Interferogram == this.CurrentDisplayView) {
					if(settingsBar.ShouldEnable_OscilloscopeSamplingView()) {
                  this.CurrentDisplayView = DisplayView.OscilloscopeSampling;
               } else if(settingsBar.ShouldEnable_RawInterferogramView()) {
						this.CurrentDisplayView = DisplayView.RawInterferogram;
					} else {
						this.CurrentDisplayView = DisplayView.Spectrum;
					}
				} else if(DisplayView.OscilloscopeSampling == this.CurrentDisplayView) {
					this.CurrentDisplayView = DisplayView.RawSpectrum;
				} else if(DisplayView.RawInterferogram == this.CurrentDisplayView) {
               if(settingsBar.ShouldEnable_RawSpectrumView()) {
						this.CurrentDisplayView = DisplayView.RawSpectrum;
					} else {
						this.CurrentDisplayView = DisplayView.Spectrum;
					}
				} else if(DisplayView.RawSpectrum == this.CurrentDisplayView) {
					this.CurrentDisplayView = DisplayView.Spectrum;
				}

				return true;
			}

         // Update Trace
         if ((Keys.U | Keys.Control) == keyData) {
				this.traceLabelPanel.ShowUpdateDialog(this.m_traces.ActiveTraceIdx);
            GC.KeepAlive(this);
				return true;
			}

         // Custom Trace Average
         if ((Keys.A | Keys.Alt) == keyData) {
            this.traceLabelPanel.SetToCustomAverage(this.m_traces.ActiveTraceIdx);
            GC.KeepAlive(this);
            return true;
         }

         // Update Trace (Single)
         if ((Keys.N | Keys.Control) == keyData) {
            this.m_mainMenu.m_view.tsbSingle.PerformClick();
				GC.KeepAlive(this);
				return true;
			} 
         
         // Update Trace (Repeat)
         if ((Keys.R | Keys.Control) == keyData) {
            this.m_mainMenu.m_view.tsbRepeat.PerformClick();
				GC.KeepAlive(this);
				return true;
			}

         // Linear Y Scaling
         if ((Keys.L | Keys.Control) == keyData) {
				// Linear switches to Log. Any other scaling switches to Linear.
				if(AxisScaling.Linear == GlobalData.UserSettings().yAxisScaling) {
					this.m_controller.OnUserChangeYAxisScaling(AxisScaling.Log);
				} else {
					this.m_controller.OnUserChangeYAxisScaling(AxisScaling.Linear);
				}

            // The settings bar is refreshed so its scaling control matches the new setting.
            this.settingsBar.Update();
            GC.KeepAlive(this);
				return true;
			}

         // Open Log
         if ((Keys.E | Keys.Control | Keys.Shift) == keyData) {
            ShowTraceLogDialog();
            return true;
         }

         // Open Scripting Dialog
         if ((Keys.W | Keys.Control | Keys.Shift) == keyData) {
            ShowScriptingDialog();
            return true;
         }

			#region set markers

         // Set Marker1
         if ((Keys.Space | Keys.Control | Keys.ShiftKey | Keys.LButton) == keyData) {
            this.m_mainMenu.m_view.tsbMarker1.PerformClick();
            GC.KeepAlive(this);
            return true;
         }

			// Set Marker2
         if ((Keys.Space | Keys.Control | Keys.ShiftKey | Keys.RButton) == keyData) {
            this.m_mainMenu.m_view.tsbMarker2.PerformClick();
            GC.KeepAlive(this);
            return true;
         }

         // Set Marker3
         if ((Keys.Space | Keys.Control | Keys.LButton | Keys.ShiftKey | Keys.RButton) == keyData) {
            this.m_mainMenu.m_view.tsbMarker3.PerformClick();
            GC.KeepAlive(this);
            return true;
         }

         // Set Marker4
         if ((Keys.Space | Keys.Control | Keys.ShiftKey | Keys.MButton) == keyData) {
            this.m_mainMenu.m_view.tsbMarker4.PerformClick();
            GC.KeepAlive(this);
            return true;
         }

         #endregion

         #region zooming

         // Zoom Out Horizontal
         if ((Keys.Control | Keys.F17 | Keys.Space | Keys.ShiftKey | Keys.Back | Keys.RButton | Keys.LButton) == keyData) {
            this.display.Zoom_X(0.8f);
            GC.KeepAlive(this);
            return true;
         }

         // Zoom Out Horizontal
         if ((Keys.Control | Keys.Add) == keyData) {
            this.display.Zoom_X(0.8f);
            GC.KeepAlive(this);
            return true;
         }

         // Zoom In Horizontal
         if ((Keys.Control | Keys.F17 | Keys.Space | Keys.ShiftKey | Keys.Back | Keys.MButton | Keys.LButton) == keyData) {
            this.display.Zoom_X(1.25f);
            GC.KeepAlive(this);
            return true;
         }

         // Zoom In Horizontal
         if ((Keys.Control | Keys.Subtract) == keyData) {
            this.display.Zoom_X(1.25f);
            GC.KeepAlive(this);
            return true;
         }

         // Paning
         if ((Keys.Control | Keys.Space | Keys.MButton | Keys.LButton) == keyData) {
            this.display.StepLeft(0.1f);
            GC.KeepAlive(this);
            return true;
         }

         // Paning
         if ((Keys.Control | Keys.Space | Keys.MButton | Keys.LButton | Keys.RButton) == keyData) {
            this.display.StepRight(0.1f);
            GC.KeepAlive(this);
            return true;
         }

         #endregion

         #region activate traces

         // Change Active Trace
         if ((Keys.Control | Keys.Space | Keys.RButton) == keyData) {
            this.m_controller.GetTraceController().SetActiveTrace_NextTrace();
            this.traceLabelPanel.UpdateDisplay();
            GC.KeepAlive(this);
            return true;
         }

         if ((Keys.Control | Keys.Space | Keys.LButton) == keyData) {
            this.m_controller.GetTraceController().SetActiveTrace_PreviousTrace();
            this.traceLabelPanel.UpdateDisplay();
            GC.KeepAlive(this);
            return true;
         }

         #endregion

         #region toggle trace write status

         // Toggle write status of traces
         if ((Keys.Alt | Keys.W) == keyData) {
				this.ToggleActiveTraceWrite();
				return true;
			}

         // Set active trace to fix
         if ((Keys.Alt | Keys.F) == keyData) {
            this.SetActiveTraceToFix();
            return true;
         }

         #endregion

         #region Writing Traces To File

         // Write all traces to Files
         if ((Keys.Control | Keys.S | Keys.Shift) == keyData) {
            SaveAllTraces(this, EventArgs.Empty);
            return true;
         }

         // Write visible traces to Files
         if ((Keys.Alt | Keys.Control | Keys.S) == keyData) {
            SaveAllVisibleTraces(this, EventArgs.Empty);
            return true;
         }

         #endregion

         // Mode PopUp
         if ((Keys.Control | Keys.M | Keys.Shift) == keyData) {
            // Only Basic and Service are toggled, and each change is confirmed in a dialog. The
            // window title shows the mode. At any other level nothing changes, but the acquisition
            // controls and settings bar are still refreshed.
            if (UserExperienceLevel.Basic == GlobalData.UserSettings().UserExperienceLevel) {
               if (DialogResult.OK == MessageBox.Show("You are about to enable Service mode.", "Enable Service mode", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) {
					      GlobalData.UserSettings().UserExperienceLevel = UserExperienceLevel.Service;
						   this.Text = "DortaLia (Service mode)";
               } 
            } else if (UserExperienceLevel.Service == GlobalData.UserSettings().UserExperienceLevel) {
					if(DialogResult.OK == MessageBox.Show("You are about to disable Service mode.", "Disable Service mode", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) {
						GlobalData.UserSettings().UserExperienceLevel = UserExperienceLevel.Basic;
						this.Text = "DortaLia";
					}
            }

            this.m_controller.UpdateAcquisitionControls();
            this.settingsBar.Update();
            GC.KeepAlive(this);
            return true;
         }

         // Delete trace
         if (Keys.Delete == keyData) {
            // Consumed here even when OnKeyPressed_Delete chooses to do nothing.
            OnKeyPressed_Delete();
            return true;
         }

         // Show Calibration Assistant
         if((Keys.P | Keys.Control | Keys.Shift) == keyData) {
				// Distinct from Ctrl+P because the match is exact. At any other experience level
				// this branch does not return, and the key goes on to the base class.
				if(GlobalData.UserSettings().UserExperienceLevel == UserExperienceLevel.Basic ||
					GlobalData.UserSettings().UserExperienceLevel == UserExperienceLevel.Service
					) {
               this.m_controller.ShowCalibrationAssistant();
               GC.KeepAlive(this);
               return true;
            }
         }

         return base.ProcessCmdKey(ref msg, keyData);
      }
      
      /// <summary>
      /// Works on a clone of m_analysis, so the limit of one applies only to the manager returned
      /// for time series.
      /// </summary>
      IAnalysisManager GetAnalysisManagerForTimeSeries() {
         IAnalysisManager res = this.m_analysis.Clone();
         foreach (IAnalysisController controller in res) {
            Module1.LimitMaxNumbeOfControllerTo(controller, 1);
         }

         GC.KeepAlive(this);
         return res;
      }

      /// <summary>
      /// The start and exit handlers are attached before StartLongTermExperiment is called, so they
      /// can receive those events from it.
      /// </summary>
      void StartLongTermTest(LongTermTest longTermTest) {
         TimeSeriesController tsController = new TimeSeriesController(longTermTest);
         tsController.OnStartLongTermTest += OnStartLongTermTest;
         tsController.OnExitLongTermTest += OnExitLongTermTest;
         tsController.StartLongTermExperiment(this.ParentForm);
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Routes all four trace-measured events to the controller's spectrum handler, and single
      /// values to its own handler, for as long as the test runs.
      /// </summary>
      void OnStartLongTermTest(object sender, EventArgs e) {
         TimeSeriesController tsController = sender as TimeSeriesController;
         if (null != tsController) {
            this.m_dataCollection.NewSpectrumArrived += new EventHandler<TraceMeasuredEventArgs>(tsController.OnNewSpectrumArrived);
            this.m_dataCollection.NewInterferogramArrived += new EventHandler<TraceMeasuredEventArgs>(tsController.OnNewSpectrumArrived);
            this.m_dataCollection.NewRawInterferogramArrived += new EventHandler<TraceMeasuredEventArgs>(tsController.OnNewSpectrumArrived);
            this.m_dataCollection.NewRawSpectrumArrived += new EventHandler<TraceMeasuredEventArgs>(tsController.OnNewSpectrumArrived);
            this.m_dataCollection.NewValueMeasured += new EventHandler<SingleValueMeasuredEventArgs>(tsController.OnNewSingleValueMeasured);
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Delegate removal matches by target and method, so these new delegate instances remove the
      /// ones added in OnStartLongTermTest.
      /// </summary>
      void OnExitLongTermTest(object sender, EventArgs e) {
         TimeSeriesController tsController = sender as TimeSeriesController;
         if (null != tsController) {
            this.m_dataCollection.NewSpectrumArrived -= new EventHandler<TraceMeasuredEventArgs>(tsController.OnNewSpectrumArrived);
            this.m_dataCollection.NewInterferogramArrived -= new EventHandler<TraceMeasuredEventArgs>(tsController.OnNewSpectrumArrived);
            this.m_dataCollection.NewRawInterferogramArrived -= new EventHandler<TraceMeasuredEventArgs>(tsController.OnNewSpectrumArrived);
            this.m_dataCollection.NewRawSpectrumArrived -= new EventHandler<TraceMeasuredEventArgs>(tsController.OnNewSpectrumArrived);
            this.m_dataCollection.NewValueMeasured -= new EventHandler<SingleValueMeasuredEventArgs>(tsController.OnNewSingleValueMeasured);
         }
         GC.KeepAlive(this);
      }

      /// <summary>
      /// Toggles the active trace: a write trace becomes fixed, and any other trace is set to write
      /// from its update source. Only that trace's label is redrawn.
      /// </summary>
      void ToggleActiveTraceWrite() {
         Trace trace = this.m_traces.ActiveTrace() as Trace;
         if (trace.IsWrite()) {
            trace.SetToFix();                                      
         } else {
            trace.SetToWriteFromUpdateSource();      
         }

         this.traceLabelPanel.UpdateDisplay(this.m_traces.ActiveTraceIdx);
         GC.KeepAlive(this);
      }

      void SetActiveTraceToFix() {
         Trace trace = this.m_traces.ActiveTrace() as Trace;
         trace.SetToFix();
         this.traceLabelPanel.UpdateDisplay(this.m_traces.ActiveTraceIdx);
         GC.KeepAlive(this);
      }
      
      void SetNewPrimaryYAxisUnit(object sender, UnitChangeEventArgs e) {
         this.SetNewYAxisUnit(0, e.NewUnit);
      }

      void SetNewSecondaryYAxisUnit(object sender, UnitChangeEventArgs e) {
         this.SetNewYAxisUnit(1, e.NewUnit);
      }
      
      /// <summary>
      /// Axis 0 is the primary axis; any other value selects the secondary one. Each unit is stored
      /// both in the user settings and in their spectrum display settings.
      /// </summary>
      void SetNewYAxisUnit(byte axis, Unit newYAxisUnit) {
         if (0 == axis) {
            GlobalData.UserSettings().PrimaryYAxisUnit = newYAxisUnit;
            GlobalData.UserSettings().SpectrumDisplay.PrimaryYAxisUnit = newYAxisUnit;
         } else {
            GlobalData.UserSettings().SecondaryYAxisUnit = newYAxisUnit;
				GlobalData.UserSettings().SpectrumDisplay.SecondaryYAxisUnit = newYAxisUnit;
         }

         GC.KeepAlive(this);
      }
      
      /// <summary>
      /// An empty trace returns at once, without a prompt. The prompt calls the active trace "the
      /// active trace" and names any other trace by its letter for the current display view.
      /// </summary>
      void ClearTraceData(uint traceIdx) {
         if (this.m_traces[traceIdx].Empty) {
            GC.KeepAlive(this);
            return;
         }

         string message;
         if (traceIdx == this.m_traces.ActiveTraceIdx) {
            message = "This will clear all data in the active trace. Proceed?";
         } else {
            message = String.Format("This will clear all data in trace {0:S}. Proceed?", Trace.GetLetterStringFromIndex(traceIdx, GlobalData.UserSettings().DisplayView));
         }

         FTSMessageBox messageBox = new FTSMessageBox(message, "Confirmation needed");
         messageBox.AcceptButtonText = "Yes";
         messageBox.CancelButtonText = "No";
         if (DialogResult.OK == messageBox.ShowDialog()) {
            // For a write trace, the device data is cleared as well. If its channel is the
            // stitched channel, all collected data is cleared; otherwise only that channel's data
            // is cleared. Nothing is cleared on the device when no device with stored data is
            // active.
            if (this.m_traces[traceIdx].IsWrite()) { // if this is a write trace, also clear corresponding device data
               IDeviceWithStoredData deviceWithStoredData = GlobalData.DeviceManager().GetActive<IDeviceWithStoredData>();
               Source source = this.m_traces[traceIdx].UpdateSource;
               ushort channelIdx = source.ChannelIndex;
               if (null != deviceWithStoredData) {
                  IDeviceWithStitchedChannel stitchedChannel = GlobalData.DeviceManager().GetActive<IDeviceWithStitchedChannel>();
                  if ((null != stitchedChannel) && (channelIdx == stitchedChannel.GetStitchedChannelIndex())) {
                     deviceWithStoredData.ClearCollectedData();
                  } else {
                     deviceWithStoredData.ClearCollectedData(channelIdx);
                  }
               }
            }

            // The undo entry is pushed before the clear, so it holds the trace data from before
            // the clear.
            this.m_traces.PushUndo(traceIdx);
            this.m_traces.Clear(traceIdx);

				// Hiding or showing the secondary axis can toggle its auto-scaling, and
				// UpdateGraph receives that result.
				bool autoScalingOfSecondaryYAxisToggled = UpdateVisiblityOfSecondaryYAxis();
            this.UpdateGraph(false, false, autoScalingOfSecondaryYAxisToggled);
				this.m_controller.UpdateMenu();

         }

         GC.KeepAlive(this);
      }

      void ClearAllTracesButWithUserConfirmation(uint traceIdx) {
         string message = String.Format("This will clear the data in all traces except for trace {0:S}. Proceed?", Trace.GetLetterStringFromIndex(traceIdx, GlobalData.UserSettings().DisplayView));
         // Button2, which is No, is the default, so pressing Enter cancels.
         if (DialogResult.Yes == MessageBox.Show(message, "Confirmation needed", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2)) {
            // The set holds only the trace index named in the prompt and is passed to
            // ClearAllTraces.
            var cleared = new HashSet<uint>();
            cleared.Add(traceIdx);
            ClearAllTraces(cleared);
         }
      }

      /// <summary>
      /// A trace label asks to clear its trace, all the others, or all traces.
      /// </summary>
      void traceCtrl_OnRequestClearTrace(object sender, TraceClearEventArgs e) {
         // Any selection other than the two named ones takes the path that confirms clearing all
         // traces.
         if (TraceSelection.OnlyThisTrace == e.Selection) {
            ClearTraceData(e.TraceIndex);
         } else if (TraceSelection.AllButThisTrace == e.Selection) {
            ClearAllTracesButWithUserConfirmation(e.TraceIndex);
         } else {
            ClearAllTracesWithUserConfirmation(sender, e);
         }
      }

      void ClearAllTracesWithUserConfirmation(object sender, EventArgs e) {
         // Always passes 0 and true in the event arguments, whatever the sender and arguments
         // were.
         this.traceCtrl_ClearAllTracesWithUserConfirmation(sender, new TraceBooleanEventArgs(0, true));
      }
      
      void UpdateStatusbar() {
         ISpectrumDevice spectrumDevice = GlobalData.DeviceManager().GetActive<ISpectrumDevice>();
         if (null == spectrumDevice) { //No device, so no info to show
            this.statusBar.ShowLastSpectrumInfo(string.Empty);
            this.statusBar.ShowLastSpectrumInfoToolTip(string.Empty);
            GC.KeepAlive(this);
            return;
         }

         // Uses the channel of the active trace's update source.
         Source source = this.m_traces.ActiveTrace().UpdateSource;
         ushort channel = source.ChannelIndex;

         // A missing last spectrum blanks both the text and the tooltip, as the no-device case
         // does.
         if (null == this.m_dataCollection.GetLastMeasured(spectrumDevice, channel, DisplayView.Spectrum).GetSpectrum()) { //No spectrum, so nothing to show
            this.statusBar.ShowLastSpectrumInfo(string.Empty);
            this.statusBar.ShowLastSpectrumInfoToolTip(string.Empty);
            GC.KeepAlive(this);
            return;
         }

         CondensedSpectrumInfo condensedSpectrumInfo = new CondensedSpectrumInfo(
            this.m_dataCollection.GetLastMeasured(spectrumDevice, channel, DisplayView.Spectrum).GetSpectrum(),
            spectrumDevice,
            channel,
            GlobalData.UserSettings()
         );

         this.statusBar.ShowLastSpectrumInfo(condensedSpectrumInfo.Message);
         this.statusBar.ShowLastSpectrumInfoToolTip(condensedSpectrumInfo.ToolTip);
         // statusBarMessage is built as message, "; " and tooltip. For example, "A" and "B" give
         // "A; B". A null part skips its step.
         if (null != condensedSpectrumInfo.Message) {
            this.statusBarMessage = condensedSpectrumInfo.Message + "; ";
         }

         if (null != condensedSpectrumInfo.ToolTip) {
            this.statusBarMessage = this.statusBarMessage + condensedSpectrumInfo.ToolTip;
         }

         GC.KeepAlive(this);
      }
      
      void UpdateStatusbarWithChannel(short chIndex) {
         ISpectrumDevice spectrumDevice = GlobalData.DeviceManager().GetActive<ISpectrumDevice>();
         if (null == spectrumDevice) { //No device, so no info to show
            this.statusBar.ShowLastSpectrumInfo(string.Empty);
            this.statusBar.ShowLastSpectrumInfoToolTip(string.Empty);
            GC.KeepAlive(this);
            return;
         }

         // Casting short to ushort wraps negative values, so -1 becomes 65535.
         ushort channel = (ushort)chIndex;

         if (null == this.m_dataCollection.GetLastMeasured(spectrumDevice, channel, DisplayView.Spectrum).GetSpectrum()) { //No spectrum, so nothing to show
            this.statusBar.ShowLastSpectrumInfo(string.Empty);
            this.statusBar.ShowLastSpectrumInfoToolTip(string.Empty);
            GC.KeepAlive(this);
            return;
         }

         CondensedSpectrumInfo condensedSpectrumInfo = new CondensedSpectrumInfo(
				this.m_dataCollection.GetLastMeasured(spectrumDevice, channel, DisplayView.Spectrum).GetSpectrum(),
				spectrumDevice,
            channel,
            GlobalData.UserSettings()
         );

         // Same steps as UpdateStatusbar, except the channel comes from the argument instead of
         // the active trace.
         string message = condensedSpectrumInfo.Message;
         string toolTip = condensedSpectrumInfo.ToolTip;
         this.statusBar.ShowLastSpectrumInfo(message);
         this.statusBar.ShowLastSpectrumInfoToolTip(toolTip);
         if (null != message) {
            this.statusBarMessage = message + "; ";
         }

         if (null != toolTip) {
            this.statusBarMessage = this.statusBarMessage + toolTip;
         }

			GC.KeepAlive(this);
      }
      
      void OnKeyPressed_Delete() {
         // The deepest focused control decides what happens. In an up-down control or a text box
         // Delete does nothing here; anywhere else it clears the active trace, after confirmation.
         object focusedControl = FindFocusedControl(this.ActiveControl);
         if(null != focusedControl as UpDownBase) {
            GC.KeepAlive(this);
         } else if ((null == focusedControl as TextBox) && (null == focusedControl as ToolStripTextBox)) {
            this.ClearTraceData(this.m_traces.ActiveTraceIdx);
            GC.KeepAlive(this);
         }
      }

		/// <summary>
		/// Devices that are not OSA pass with no checks. Returns false when the user rejects a long
		/// interval or when no channel is selected.
		/// </summary>
		bool CheckSettingsBeforeAcquisition(IAcquisitionDevice device) {
			OSA osa = device as OSA;
			if (null == osa) {
				return true;
			} else {
				SystemSettings systemSettings = new SystemSettings();

				// Intervals over 10000 ms, that is over 10 s, need confirmation. For example,
				// 15000 asks, and No returns false.
				if (osa.AcquisitionInterval > 10000) {
					if (DialogResult.No == MessageBox.Show(
						String.Format("The settings specify an acquisition interval of {0:D} milli seconds, is this ok?", osa.AcquisitionInterval), "Verify settings", MessageBoxButtons.YesNo
						)
					 ) {
						GC.KeepAlive(this);
						return false;
					}
				}

				// An empty channel index list shows an error and returns false without asking
				// anything else.
				if (0 == osa.GetDeviceInterface().IndicesOfChannels.Length) {
					MessageBox.Show(
						"Select at least one channel to acquire data from.",
						"Error in Channel Selection",
						MessageBoxButtons.OK,
						MessageBoxIcon.Hand
					);

					GC.KeepAlive(this);
					return false;
				}
			}

			return true;
		}
	}
}
