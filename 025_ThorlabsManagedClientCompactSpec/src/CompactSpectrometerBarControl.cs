/*
 * A WinForms toolbar for a spectrometer device: dark-spectrum update and delete buttons with a
 * status label, a two-position shutter slider, and an exposure entry paired with a logarithmic
 * slider. Device state flows into the controls through UpdateData and SetExposureLimits, while
 * user edits flow out through handlers that call SetManualExposure, SetShutter or
 * AcquireDarkSpectrum_Schedule. The numeric box and exposure slider drive each other, so
 * _changedExposure and two priority flags stop a change from echoing back and being applied twice.
 * Most UI work is passed as lambdas to CarefulDispatcherInvoke, and after item widths or fonts
 * change the exposure slider is resized to fill the remaining bar width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using System.Runtime;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
	public class CompactSpectrometerBarControl : SpectrometerCommonControl
	{
		#region private fields

		/// <summary>
		/// Every bar item in display order; InitializeComponent fills the bar from it, and font
		/// rescaling removes and re-adds items through it.
		/// </summary>
		readonly List<ToolStripItem> _toolStripItems = new List<ToolStripItem>();

		/// <summary>
		/// Set by either exposure control, or by clamping; ApplyChange_Exposure does nothing unless
		/// it is set, and clears it once the slider is synced.
		/// </summary>
		bool _changedExposure = false;
		/// <summary>
		/// True while a box edit is processed, so the slider event it triggers does not write the
		/// slider's value back into the box.
		/// </summary>
		private bool _controlUpDownExposurePriority = false;
		/// <summary>
		/// True while a slider move is processed, so the box change it causes applies exposure
		/// without pushing a position back to the slider.
		/// </summary>
		private bool _controlTrackBarExposurePriority = false;

		// geometry of ToolStrip control aware of screen DPI scaling
		int _initialWidthStaticLabels = 0;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolStripCompactSpectrometerBar;
		private System.Windows.Forms.ToolStripLabel tsLabelExposure;
		private NumericUpDownControlHost tsNumericUpDoHostExposure;
		private System.Windows.Forms.ToolStripLabel tsLabelRange;
		private System.Windows.Forms.ToolStripLabel tsLabelInterlock;
		private System.Windows.Forms.ToolStripSeparator tsSeparatorInterlock;
		private TrackBarControlHost trackBarHostShutter;
		private TrackBarLogarithmicControlHost trackBarLogHostExposure;
		private System.Windows.Forms.ToolStripButton tsButtonDark;
		private System.Windows.Forms.ToolStripSeparator tsSeparatorDark;
		private System.Windows.Forms.ToolStripLabel tsLabelShutterClose;
		private System.Windows.Forms.ToolStripLabel tsLabelShutterOpen;
		private System.Windows.Forms.ToolStripButton tsButtonDarkDelete;
		#endregion

		#region general control states
		/// <summary>
		/// Pulls device state into the controls: exposure limits and value, shutter position (1
		/// open, 0 closed) and whether Delete is shown.
		/// </summary>
		public override void UpdateData()
		{
			base.UpdateData();

			if (_device == null)
				return;

			CarefulDispatcherInvoke(() =>
			{
				SetExposureLimits();
				trackBarHostShutter.Value = (_device.Shutter == false ? 0 : 1);
				tsButtonDarkDelete.Visible = _device.DarkSpectrumAcquired;

			}, withReport: false);
		}

		/// <summary>
		/// Moves the device's exposure limits into the box and the slider range, clamping the
		/// current exposure to them.
		/// </summary>
		private void SetExposureLimits()
		{
			if (_device == null)
				return;

			float setExposure = _device.Exposure;
			float limitExpMin = _device.LimitExposureMin;
			float limitExpMax = _device.LimitExposureMax;
			bool bAdjustClampingNeeded = (setExposure < limitExpMin || setExposure > limitExpMax);

			// The slider Maximum is ten times the ceiling of log10 of the top limit: 65000 gives
			// 4.81, ceiling 5, so Maximum 50.
			double doubleLimit = Math.Log10(limitExpMax);
			int truncatedPowerOf10 = (int)Math.Ceiling(doubleLimit);
			int order = truncatedPowerOf10 * 10;

			CarefulDispatcherInvoke(() =>
			{
				decimal newValue = (decimal)setExposure;
				decimal newMin = (decimal)(limitExpMin);
				decimal newMax = (decimal)(limitExpMax);
				// Only Maximum is compared, so a new Minimum with an unchanged Maximum takes the
				// short path below.
				bool redundantMinMax = (newMax == tsNumericUpDoHostExposure.Maximum);

				if (!redundantMinMax)
				{
					// Widths are taken before the range changes so the slider can be refitted to
					// the same bar width afterwards.
					int origOverallWidth = this.toolStripCompactSpectrometerBar.Size.Width; // obtain current width
					int origSliderWidth = this.trackBarLogHostExposure.Size.Width; // obtain current width
					int origSliderHeight = this.trackBarLogHostExposure.Size.Height; // obtain current height

					// An exposure outside the limits is clamped to the nearer one, e.g. 80000 with
					// a 65000 maximum becomes 65000, and is flagged as changed.
					if (setExposure < limitExpMin)
					{
						newValue = newMin;
						_changedExposure = true;
					}

					if (setExposure > limitExpMax)
					{
						newValue = newMax;
						_changedExposure = true;
					}

					trackBarLogHostExposure.Maximum = order;

					// Setting Value outside the current Minimum and Maximum would throw, so a value
					// outside the old range takes the new limits first.
					if (tsNumericUpDoHostExposure.Minimum > newValue
						|| tsNumericUpDoHostExposure.Maximum < newValue)
					{
						tsNumericUpDoHostExposure.Minimum = newMin;
						tsNumericUpDoHostExposure.Maximum = newMax;
					}

					// Otherwise Value is set before the new limits, so it fits the old range; a
					// new Minimum above it would be clamped by the control itself.
					tsNumericUpDoHostExposure.Value = newValue;
					tsNumericUpDoHostExposure.Minimum = newMin;
					tsNumericUpDoHostExposure.Maximum = newMax;

					AmendSliderWidth_STA(origOverallWidth, origSliderWidth, origSliderHeight);
				}
				else {
					// Limits unchanged: the value is refreshed only when it fits the current
					// range, otherwise the box keeps its value.
					if (tsNumericUpDoHostExposure.Minimum <= newValue
						&& tsNumericUpDoHostExposure.Maximum >= newValue)
						tsNumericUpDoHostExposure.Value = newValue;
				}
			}, withReport: false);
		}

		/// <summary>
		/// With a dark spectrum, exposure 20 and average 3 give "Dark Spectrum at 20 ms x 3";
		/// otherwise a fixed no-dark text.
		/// </summary>
		private static string GetDarkAndBackgroundStatusString(bool dark, bool background, float darkExp, Int32 hwAve)
		{
			if (dark)
				return String.Format("Dark Spectrum at {0} ms x {1}", darkExp, hwAve);
			else
				return "No Dark Spectrum";
		}
		#endregion

		#region other methods
		public override void ApplySettings()
		{
		}
		#endregion

		#region GUI event handlers
		/// <summary>
		/// Both the box's ValueChanged and TextChanged call this; when the device already holds the
		/// value, ApplyChange_Exposure only re-syncs the slider.
		/// </summary>
		private void tsNumericUpDoHostExposure_Changed()
		{
			_controlUpDownExposurePriority = true;
			_changedExposure = true;

			CarefulDispatcherInvoke(() =>
			{
				// A box change caused by a slider move must not push a position back to the
				// slider.
				bool bTryApply = !_controlTrackBarExposurePriority;
				if (tsNumericUpDoHostExposure != null)
				{
					ApplyChange_Exposure((float)(tsNumericUpDoHostExposure.Value), upDownHost: bTryApply);
					// Tooltips are rebuilt after the apply, so the dark tooltip quotes the
					// exposure the device now reports.
					string tooltip = trackBarLogHostExposure.ToolTipFormat((double)(tsNumericUpDoHostExposure.Value), trackBarLogHostExposure.Units);
					trackBarLogHostExposure.ToolTipText = tooltip;
					tsLabelExposure.ToolTipText = tooltip;
					tsButtonDark.ToolTipText = UpdateDarkToolTipText(_device);
				}
				else
					ApplyChange_Exposure(0.01f, upDownHost: bTryApply);  // default fallback - exposure must be a positive value
			}, withReport: false);

			// Cleared only after the dispatch, so a re-entrant slider event inside it is still
			// seen as slider-driven, and the box's priority does not outlast its change when the
			// slider did not move.
			_controlTrackBarExposurePriority = false;
			_controlUpDownExposurePriority = false;
		}
		private void tsNumericUpDoHostExposure_ValueChanged(object sender, EventArgs e)
		{
			tsNumericUpDoHostExposure_Changed();
		}
		private void tsNumericUpDoHostExposure_TextChanged(object sender, EventArgs e)
		{
			tsNumericUpDoHostExposure_Changed();
		}

		// simplified method for exposure controller
		private void trackBarLogHostExposure_ValueChanged(object sender, System.EventArgs e)
		{
			// Marks the slider as the source, so the box change below reaches the device without
			// moving the slider again.
			_changedExposure = true;
			_controlTrackBarExposurePriority = true;

			CarefulDispatcherInvoke(() =>
			{
				// The box's arrow step is taken from the slider's RangeValue at its new position.
				tsNumericUpDoHostExposure.Increment = trackBarLogHostExposure.RangeValue;
				// Skipped when the box started this chain, so the slider's value cannot overwrite
				// the value typed into the box.
				if (!_controlUpDownExposurePriority)
				{
					decimal newVal = (decimal)trackBarLogHostExposure.LogarithmicValue;
					if (tsNumericUpDoHostExposure.Minimum <= newVal
						&& tsNumericUpDoHostExposure.Maximum >= newVal)
						tsNumericUpDoHostExposure.Value = (decimal)(trackBarLogHostExposure.LogarithmicValue);
				}
			}, withReport: false);

			// Cleared here as well, so a box-driven priority ends once its slider echo has been
			// ignored.
			_controlUpDownExposurePriority = false;
		}
		/// <summary>
		/// applies the requested exposure to the device and synchronizes the exposure slider
		/// </summary>
		/// <param name="targetVal"></param>
		/// <param name="upDownHost"></param>
		private void ApplyChange_Exposure(float targetVal, bool upDownHost)
		{
			// Moves the slider to the counts for rangeTarget only for a box-driven change whose
			// position differs and lies in range; in every case it clears _changedExposure.
			void UpdateExposureRangeSelector(decimal rangeTarget)
			{
				if (upDownHost)
				{
					double converted = (double)rangeTarget;
					int targetPosn = trackBarLogHostExposure.ConvertLogToCounts(converted);
					if (targetPosn != trackBarLogHostExposure.Value
						&& targetPosn >= trackBarLogHostExposure.Minimum
						&& targetPosn <= trackBarLogHostExposure.Maximum)
						trackBarLogHostExposure.Value = targetPosn;
				}
				_changedExposure = false;
			}

			// No pending edit means nothing to apply, which stops repeated events from
			// re-applying.
			if (!_changedExposure)
				return;

			// Non-positive values, no device, or a value already set skip the device call but
			// still re-sync the slider.
			if (targetVal <= 0 || _device == null || targetVal == _device.Exposure)
			{
				UpdateExposureRangeSelector((decimal)(targetVal));
				return;
			}

			// The slider follows the exposure the device reports after the call, which may differ
			// from the request.
			bool success = _device.SetManualExposure(targetVal);
			decimal currentExposure = (decimal)(_device.Exposure);
			// On failure the box is reset to the device's exposure when in range, and
			// _changedExposure stays set because the slider is not synced.
			if (success)
			{
				UpdateExposureRangeSelector(currentExposure);
			}
			else if (tsNumericUpDoHostExposure.Minimum <= currentExposure
						&& tsNumericUpDoHostExposure.Maximum >= currentExposure)
				tsNumericUpDoHostExposure.Value = currentExposure;                    // restore UpDownControl value to current exposure
		}
		#endregion

		/// <summary>
		/// Dark-spectrum status text for the label, with the no-dark text when there is no device.
		/// </summary>
		private readonly Func<CompactSpectrograph.Device.SpectrometerCore, string> ShutterText =
			(device) =>
		{
			return device == null ? "No Dark Spectrum" : GetDarkAndBackgroundStatusString(device.DarkSpectrumAcquired, device.BackgroundSpectrumAcquired, device.DarkSpectrumExposure, device.DarkSpectrumAverage);
		};
		/// <summary>
		/// Tooltip for Update Dark, quoting the exposure and hardware average a new dark spectrum
		/// would use.
		/// </summary>
		private readonly Func<CompactSpectrograph.Device.SpectrometerCore, string> UpdateDarkToolTipText =
			(device) =>
		{
			return device == null ? "Update Dark Spectrum" : String.Format("Update Dark Spectrum for {0} ms x {1}", device.Exposure, device.HardwareAverage);
		};
		/// <summary>
		/// Shutter slider value 1 means open, any other value closed.
		/// </summary>
		private readonly Func<int, string> ShutterToolTip =
			(state) =>
		{
			return state == 1 ? "Shutter is open: switch to close - applied on next acquisition" : "Shutter closed: switch to open - applied on next acquisition";
		};

		#region Constructor / Destructor
		public CompactSpectrometerBarControl()
		{
			// Exceptions during construction are kept in _postponedException instead of
			// propagating.
			try
			{
				InitializeComponent();

				// Starting state before any device: no-dark text, Delete hidden, and the whole bar
				// hidden by ShowDeviceControls(false).
				trackBarHostShutter.ToolTipText = ShutterToolTip(trackBarHostShutter.Value);
				tsLabelInterlock.Text = ShutterText(null);
				tsButtonDarkDelete.Visible = false;

				// Update control states
				ShowDeviceControls(false);
			}
			catch (Exception ex)
			{
				_postponedException = ex;
			}
		}
		#endregion

		/// <summary>
		/// Summed width of the four fixed-text labels; compared with the width taken in
		/// InitializeComponent, it gives the scale in effect.
		/// </summary>
		private int EvaluateWidthStaticLabels()
		{
			var sum = 0;
			sum += tsLabelShutterClose.Width;
			sum += tsLabelShutterOpen.Width;
			sum += tsLabelExposure.Width;
			sum += tsLabelRange.Width; 
			return sum; 
		}

		/// <summary>
		/// Only for a scale of 1.1 or more: items leave the bar, get a font of 9/coef points (coef
		/// 1.5 gives 6) and return in the list's order.
		/// </summary>
		private bool AmendFontsAtDpiScale_STA(float coef)
		{
			bool changed = false;
			if (coef < 1.1)
				return false;

			foreach (ToolStripItem item in _toolStripItems)
			{
				toolStripCompactSpectrometerBar.Items.Remove(item);
			}

			float valSize = 9 / coef;

			foreach (ToolStripItem item in _toolStripItems)
			{
				// Items already at the target size are left alone; the result reports whether any
				// font was replaced.
				if (item.Font.Size != valSize)
				{
					Font defFont = item.Font.Clone() as Font;
					if (defFont != null)
					{
						item.Font = new Font(defFont.FontFamily, valSize, defFont.Style, defFont.Unit, defFont.GdiCharSet, defFont.GdiVerticalFont);
						changed = true;
					}
				}
			}

			foreach (ToolStripItem item in _toolStripItems)
			{
				toolStripCompactSpectrometerBar.Items.Add(item);
			}

			return changed;
		}

		/// <summary>
		/// Adjusts fonts and slider width to the screen DPI scaling.
		/// </summary>
		/// <returns>back-calculated scaling coefficient </returns>
		protected override float ShapeGeometryAtDpiScale_STA()
		{
			// Labels at 200 px in InitializeComponent and 300 px now give coef 1.5; ratios of 1.12
			// or less leave coef at 1.
			int currWidthStaticLabels = EvaluateWidthStaticLabels();
			float coef = 1;
			if (_initialWidthStaticLabels > 0 && currWidthStaticLabels > 0)
			{
				float ratio = (float)currWidthStaticLabels / (float)_initialWidthStaticLabels;
				if (ratio > 1.12)
					coef = ratio;
			}

			var totalWidth = this.Width;
			var totalHeight = this.Height;
			var collWidth = this.toolStripCompactSpectrometerBar.Size.Width;
			var sldrWidth = this.trackBarLogHostExposure.Size.Width;
			var sldrHeight = this.trackBarLogHostExposure.Size.Height;

			var prefWidth = toolStripCompactSpectrometerBar.PreferredSize;

			// Fonts change first so the slider is fitted to the item widths they produce.
			AmendFontsAtDpiScale_STA(coef);
			AmendSliderWidth_STA(collWidth, sldrWidth, sldrHeight);
			return coef;
		}

		private void DebugLogTraceDimensions()
		{
			// trace info: dimensions and sizes

			var totalWidth = this.Width;
			var totalHeight = this.Height;
			var collWidth = this.toolStripCompactSpectrometerBar.Size.Width;
			var sldrWidth = this.trackBarLogHostExposure.Size.Width;
			var sldrHeight = this.trackBarLogHostExposure.Size.Height;

			var prefWidth = toolStripCompactSpectrometerBar.PreferredSize;
		}

		/// <summary>
		/// Non-empty messages, other than the placeholder text, go to the device's error register;
		/// empty ones are dropped, as is everything without a device.
		/// </summary>
		protected override void UpdateStatusBar(string message, bool printToAdvancedTab = false)
		{
			if (_device == null)
				return;

			bool bMessageTransient = string.IsNullOrEmpty(message);
			bool bMessageFake = !bMessageTransient && message.Contains("No additional information available.");

			if (!bMessageTransient && !bMessageFake)
			{   // specrometer operation warnings not linked to any Log Viewer
				CarefulDispatcherInvoke(() =>
				{
					_device.RegisterErrorMessage(message);
				}, withReport: false);
			}
		}

		/// <summary>
		/// Shows or hides the whole bar, then refreshes the dark status, which needs a device.
		/// </summary>
		protected override void ShowDeviceControls(bool show)
		{
			CarefulDispatcherInvoke(() =>
			{
				# region hide all controls if not configured
				toolStripCompactSpectrometerBar.Visible = show;
				#endregion
			}, withReport: false);

			UpdateDarkSpectrumState();
		}

		private void trackBarHostShutter_ValueChanged(object sender, EventArgs e)
		{
			if (_device == null)
				return;

			CarefulDispatcherInvoke(() =>
			{
				int state = trackBarHostShutter.Value;
				trackBarHostShutter.ToolTipText = ShutterToolTip(state);

				_device.SetShutter(state);
			}, withReport: false);
		}
		protected override void DisplayInterlockAllowStart(bool allows)
		{
			CarefulDispatcherInvoke(() =>
			{
				// An interlock that allows start puts the shutter slider at open, otherwise at
				// closed.
				trackBarHostShutter.Value = allows == true ? 1 : 0;
			}, withReport: false);
		}

		private void tsButtonDark_Click(object sender, EventArgs e)
		{
			if (_device == null)
				return;

			CarefulDispatcherInvoke(() =>
			{
				// Attached before scheduling so the finish notification refreshes the dark label;
				// the handler detaches itself.
				_device.FinishedAcquireDarkSpectrum += this.OnFinishedDarkSpectrumAcquire;
				_device.AcquireDarkSpectrum_Schedule(false, false, true);

			}, withReport: false);
		}

		private void tsButtonDarkDelete_Click(object sender, EventArgs e)
		{
			if (_device == null)
				return;

			CarefulDispatcherInvoke(() =>
			{
				_device.FinishedAcquireDarkSpectrum += this.OnFinishedDarkSpectrumAcquire;
				// The same scheduling call with isDrop set, so the finish handler also refreshes
				// the label after a delete.
				_device.AcquireDarkSpectrum_Schedule(isDrop: true, isManual: false, withUi: false);

			}, withReport: false);
		}

		private void OnFinishedDarkSpectrumAcquire(object sender, OperationResultNotify e)
		{
			if (_device == null)
				return;

			// Detaching first keeps the handler one-shot; the next request attaches it again.
			_device.FinishedAcquireDarkSpectrum -= this.OnFinishedDarkSpectrumAcquire;
			UpdateDarkSpectrumState();
		}

		/// <summary>
		/// Rewrites the dark label, tooltips and Delete visibility; these change item widths, so
		/// the slider is refitted to the bar width taken first.
		/// </summary>
		private void UpdateDarkSpectrumState()
		{
			if (_device == null)
				return;

			CarefulDispatcherInvoke(() =>
			{
				int origOverallWidth = this.toolStripCompactSpectrometerBar.Size.Width; // obtain current width
				int origSliderWidth = this.trackBarLogHostExposure.Size.Width; // obtain current width
				int origSliderHeight = this.trackBarLogHostExposure.Size.Height; // obtain current height

				String darkInfo = ShutterText(_device);
				tsLabelInterlock.Text = "(" + darkInfo + ")";
				tsLabelInterlock.ToolTipText = darkInfo;
				tsButtonDarkDelete.ToolTipText = "Delete " + darkInfo;
				tsButtonDarkDelete.Visible = _device.DarkSpectrumAcquired;

				AmendSliderWidth_STA(origOverallWidth, origSliderWidth, origSliderHeight);
			}, withReport: false);
		}

		/// <summary>
		/// Gives the exposure slider the bar width left by the other visible items, minus 2 px: a
		/// 854 px bar with 560 px of other items gives 292 px.
		/// </summary>
		private bool AmendSliderWidth_STA(int origOverallWidth, int origSliderWidth, int origSliderHeight)
		{
			bool widthAmended = false;
			TrackBarLogarithmicControlHost trackBar = this.trackBarLogHostExposure; // contol to be adjusted

			// post-layout calculation of the bar width total occupation 
			int sumVisibleItems = 0;
			foreach (ToolStripItem item in toolStripCompactSpectrometerBar.Items)
			{
				if (!object.ReferenceEquals(item, trackBar) && item.Visible)
					sumVisibleItems += item.Width;
			}

			int newWidth = origOverallWidth - sumVisibleItems - 2;
			// Non-positive or unchanged widths leave the slider alone; otherwise it is removed,
			// resized and added back at the end of the bar.
			if (newWidth > 0 && newWidth != trackBar.Width)
			{
				toolStripCompactSpectrometerBar.Items.Remove(trackBar);
				trackBar.Size = new Size(newWidth, origSliderHeight);
				toolStripCompactSpectrometerBar.Items.Add(trackBar);
				widthAmended = true;
			}
			return widthAmended;
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompactSpectrometerBarControl));
			this.toolStripCompactSpectrometerBar = new System.Windows.Forms.ToolStrip();

			this.tsButtonDark = new System.Windows.Forms.ToolStripButton();
			this.tsLabelInterlock = new System.Windows.Forms.ToolStripLabel();
			this.tsButtonDarkDelete = new System.Windows.Forms.ToolStripButton();
			this.tsSeparatorDark = new System.Windows.Forms.ToolStripSeparator();
			this.tsLabelShutterClose = new System.Windows.Forms.ToolStripLabel();
			this.trackBarHostShutter = new TrackBarControlHost();
			this.tsLabelShutterOpen = new System.Windows.Forms.ToolStripLabel();
			this.tsSeparatorInterlock = new System.Windows.Forms.ToolStripSeparator();
			this.tsLabelExposure = new System.Windows.Forms.ToolStripLabel();
			this.tsNumericUpDoHostExposure = new NumericUpDownControlHost(new LogConnectedNumericUpDown());
			this.tsLabelRange = new System.Windows.Forms.ToolStripLabel();
			this.trackBarLogHostExposure = new TrackBarLogarithmicControlHost();

			this.toolStripCompactSpectrometerBar.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripCompactSpectrometerBar
			// 
			this.toolStripCompactSpectrometerBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStripCompactSpectrometerBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			#region controls added for the sake of GUI adjustments
			_toolStripItems.Add(tsButtonDark);
			_toolStripItems.Add(tsLabelInterlock);
			_toolStripItems.Add(tsButtonDarkDelete);
			_toolStripItems.Add(tsSeparatorDark);
			_toolStripItems.Add(tsLabelShutterClose);
			_toolStripItems.Add(trackBarHostShutter);
			_toolStripItems.Add(tsLabelShutterOpen);
			_toolStripItems.Add(tsSeparatorInterlock);

			_toolStripItems.Add(tsLabelExposure);
			_toolStripItems.Add(tsNumericUpDoHostExposure);
			_toolStripItems.Add(tsLabelRange);
			_toolStripItems.Add(trackBarLogHostExposure);
			#endregion
			this.toolStripCompactSpectrometerBar.Location = new System.Drawing.Point(0, 0);
			this.toolStripCompactSpectrometerBar.Name = "toolStripCompactSpectrometerBar";
			this.toolStripCompactSpectrometerBar.Padding = new System.Windows.Forms.Padding(0);
			this.toolStripCompactSpectrometerBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStripCompactSpectrometerBar.Size = new System.Drawing.Size(854, 30);
			this.toolStripCompactSpectrometerBar.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.toolStripCompactSpectrometerBar.TabIndex = 0;
			this.toolStripCompactSpectrometerBar.Text = "CompactSpectrometerBar";
			this.toolStripCompactSpectrometerBar.AutoSize = false;
			// 
			// tsButtonDark
			// 
			this.tsButtonDark.Image = ((System.Drawing.Image)(resources.GetObject("tsButtonDark.Image")));
			this.tsButtonDark.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsButtonDark.Name = "tsButtonDark";
			this.tsButtonDark.AutoSize = false;
			this.tsButtonDark.Size = new System.Drawing.Size(92, 27);
			this.tsButtonDark.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.tsButtonDark.Text = "Update Dark";
			this.tsButtonDark.Click += new System.EventHandler(tsButtonDark_Click);
			// 
			// tsLabelInterlock
			// 
			this.tsLabelInterlock.Name = "tsLabelInterlock";
			this.tsLabelInterlock.Size = new System.Drawing.Size(112, 27);
			this.tsLabelInterlock.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.tsLabelInterlock.Text = "(No Dark Spectrum)";
			this.tsLabelInterlock.ToolTipText = "Status of the acquired Dark Spectrum.";
			// 
			// tsButtonDarkDelete
			// 
			this.tsButtonDarkDelete.Image = ((System.Drawing.Image)(resources.GetObject("tsButtonDarkDelete.Image")));
			this.tsButtonDarkDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsButtonDarkDelete.Name = "tsButtonDarkDelete";
			this.tsButtonDarkDelete.AutoSize = false;
			this.tsButtonDarkDelete.Size = new System.Drawing.Size(60, 27);
			this.tsButtonDarkDelete.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.tsButtonDarkDelete.Text = "Delete";
			this.tsButtonDarkDelete.Click += new System.EventHandler(tsButtonDarkDelete_Click);
			// 
			// tsSeparatorDark
			// 
			this.tsSeparatorDark.Name = "tsSeparatorDark";
			this.tsSeparatorDark.Size = new System.Drawing.Size(6, 33);
			// 
			// tsLabelShutterClose
			// 
			this.tsLabelShutterClose.Name = "tsLabelShutterClose";
			this.tsLabelShutterClose.Size = new System.Drawing.Size(80, 27);
			this.tsLabelShutterClose.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.tsLabelShutterClose.Text = "Shutter: Close";
			// 
			// trackBarHostShutter
			// 
			this.trackBarHostShutter.AutoSize = false;
			this.trackBarHostShutter.Maximum = 1;
			this.trackBarHostShutter.Minimum = 0;
			this.trackBarHostShutter.Name = "trackBarHostShutter";
			this.trackBarHostShutter.Size = new System.Drawing.Size(63, 30);
			this.trackBarHostShutter.Text = "Shutter";
			this.trackBarHostShutter.ToolTipText = "Switch Shutter position";
			this.trackBarHostShutter.Value = 0;
			this.trackBarHostShutter.ValueChanged += new System.EventHandler(this.trackBarHostShutter_ValueChanged);
			// 
			// tsLabelShutterOpen
			// 
			this.tsLabelShutterOpen.Name = "tsLabelShutterOpen";
			this.tsLabelShutterOpen.Size = new System.Drawing.Size(36, 27);
			this.tsLabelShutterOpen.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.tsLabelShutterOpen.Text = "Open";
			// 
			// tsSeparatorInterlock
			// 
			this.tsSeparatorInterlock.Name = "tsSeparatorInterlock";
			this.tsSeparatorInterlock.Size = new System.Drawing.Size(6, 33);
			// 
			// tsLabelExposure
			// 
			this.tsLabelExposure.Name = "tsLabelExposure";
			this.tsLabelExposure.Size = new System.Drawing.Size(97, 27);
			this.tsLabelExposure.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.tsLabelExposure.Text = "Integration Time:";
			this.tsLabelExposure.ToolTipText = "Changes are applied to a next acquisition";
			// 
			// tsNumericUpDoHostExposure
			// 
			this.tsNumericUpDoHostExposure.DecimalPlaces = 2;
			this.tsNumericUpDoHostExposure.Increment = new decimal(new int[] {
			100,
			0,
			0,
			0});
			this.tsNumericUpDoHostExposure.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
			this.tsNumericUpDoHostExposure.Maximum = new decimal(new int[] {
			65000,
			0,
			0,
			0});
			this.tsNumericUpDoHostExposure.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			131072});
			this.tsNumericUpDoHostExposure.Name = "tsNumericUpDoHostExposure";
			this.tsNumericUpDoHostExposure.ReadOnly = false;
			this.tsNumericUpDoHostExposure.AutoSize = false;
			this.tsNumericUpDoHostExposure.Size = new System.Drawing.Size(68, 27);
			this.tsNumericUpDoHostExposure.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.tsNumericUpDoHostExposure.Text = "200";
			this.tsNumericUpDoHostExposure.Value = new decimal(new int[] {
			20000,
			0,
			0,
			131072});
			this.tsNumericUpDoHostExposure.ValueChanged += new System.EventHandler(this.tsNumericUpDoHostExposure_ValueChanged);
			this.tsNumericUpDoHostExposure.TextChanged += new System.EventHandler(this.tsNumericUpDoHostExposure_TextChanged);
			// 
			// tsLabelRange
			// 
			this.tsLabelRange.Name = "tsLabelRange";
			this.tsLabelRange.Size = new System.Drawing.Size(23, 27);
			this.tsLabelRange.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.tsLabelRange.Text = "ms";
			this.tsLabelRange.ToolTipText = "Changes are applied to a next acquisition";
			// 
			// trackBarLogHostExposure
			// 
			this.trackBarLogHostExposure.AutoSize = false;
			this.trackBarLogHostExposure.Maximum = 50;
			this.trackBarLogHostExposure.Minimum = -20;
			this.trackBarLogHostExposure.Name = "trackBarLogHostExposure";
			this.trackBarLogHostExposure.Size = new System.Drawing.Size(268, 30);
			this.trackBarLogHostExposure.Text = "Exposure, ms";
			this.trackBarLogHostExposure.Value = 20;
			this.trackBarLogHostExposure.ValueChanged += new System.EventHandler(this.trackBarLogHostExposure_ValueChanged);
			// 
			_initialWidthStaticLabels = EvaluateWidthStaticLabels();

			foreach (ToolStripItem item in _toolStripItems)
				this.toolStripCompactSpectrometerBar.Items.Add(item);

			this.AutoScaleMode = AutoScaleMode.None;
			// CompactSpectrometerBarControl
			// 
			this.Controls.Add(this.toolStripCompactSpectrometerBar);
			this.Name = "CompactSpectrometerBarControl";
			this.Size = new System.Drawing.Size(860, 30);
			this.toolStripCompactSpectrometerBar.ResumeLayout(false);
			this.toolStripCompactSpectrometerBar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
