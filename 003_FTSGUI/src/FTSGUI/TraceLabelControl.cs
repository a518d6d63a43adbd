/*
 * Draws one trace's label, a square holding the trace letter followed by a colored section with
 * the label text, and offers a context menu for changing that trace's visibility, update option,
 * source device, averaging and derived math, and for copying, saving and loading its data. SetData
 * must run before painting or showing the menu, because it creates the TraceLabelControlViewModel
 * that almost every handler relies on. Handlers change state through the view model, then repaint
 * and raise one of the control's events with the trace number so the hosting view can react. The
 * menu is built on the first ShowTraceMenu call and its device submenus are refreshed on each
 * later call. The Resize handler creates the off-screen bitmap that Paint and PreferredWidth draw
 * into or measure with, and two per-view dictionaries make sure each view has at most one info
 * window and one math window open at a time.
 */
using FTSUserInterface;
using FTSUserInterface.Controllers;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Dialogs.Traces;
using FTSUserInterface.MainWindow;
using FTSGUIController;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;
using RalleLin.Plugins;
using RalleLin.Settings;
using RalleLin.Threading;
using RalleLin.TraceMath;

namespace FTSGUI {
	using System.Collections.Generic;
	/// <summary>Represents a trace label control in the GUI. The part of the user interface that displays the color, name, visibility, source, average etc. of a trace in the view.</summary>
	public partial class TraceLabelControl : UserControl, ITraceLabelControl {
		/// <summary> Initializes a new instance of the <see cref="TraceLabelControl" /> class. </summary>
		public TraceLabelControl(IUserInterface ui) {
			// The UI is stored first so that SetData can later hand it to the view model as an
			// ITraceFileIOInterface.
			UserInterface = ui;
			// A single 8 pt bold sans-serif font is used both for drawing the label text in Paint
			// and for measuring it in PreferredWidth, so the measured and drawn widths match.
			m_TraceLabelTextFont = new Font(FontFamily.GenericSansSerif, 8, System.Drawing.FontStyle.Bold);
			// The quick-set controller registers the devices now and receives the traces later in
			// SetData; the "Revert Instrument to These Settings" menu item calls it directly.
			m_quickSet = new InstrumentQuickSetController();
			m_quickSet.RegisterDevices(GlobalData.DeviceManager());
			// Both dictionaries are keyed by DisplayView, so each view holds at most one info
			// window and one math window for this trace.
			m_traceInfoWindowController = new Dictionary<DisplayView, TraceInfoWindowViewModel>();
			m_advancedMathWindow = new Dictionary<DisplayView, IAdvancedMathWindow>();
			InitializeComponent();
			// UserPaint together with AllPaintingInWmPaint and DoubleBuffer means the control does
			// all its own painting in TraceLabelControl_Paint, which draws into bmpDsp first and
			// then copies the image to the screen in one step.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			m_traces = null;
			m_inDragAndDrop = false;
			// The view model exists only after SetData, so the tooltip is refreshed here only when
			// one is already present.
			if (null != m_controller) {
				m_controller.UpdateTooltip();
			}
		}

		/// <summary> Gets the object that controls the display of the trace label. </summary>
		public virtual TraceLabelControlViewModel Controller => m_controller;

		#region ITraceLabelControl Members

		/// <summary> Gets or sets the user interface object. </summary>
		public IUserInterface UserInterface { get; set; }

		/// <summary> Handles the change of the trace list. </summary>
		public event EventHandler<TraceChangeEventArgs> TraceChange;


		/// <summary> Handles the begin of a dragging action </summary>
		public event EventHandler<TraceChangeEventArgs> OnDragBegin;

		/// <summary> Handles the change of the trace x-axis position (left or right) </summary>
		public event EventHandler<TraceChangeEventArgs> OnTraceAxisChange;

		/// <summary> Handles the change of the visibility of a trace. </summary>
		public event EventHandler<TraceChangeEventArgs> OnTraceVisibilityChange;

		/// <summary> Handles the call to clear a trace. </summary>
		public event EventHandler<TraceClearEventArgs> OnRequestClearTrace;

		/// <summary> Handles the change of the update option of a trace. </summary>
		public event EventHandler<TraceChangeEventArgs> OnTraceUpdateOptionChange;

		/// <summary> Handles the change of the active trace. </summary>
		public event EventHandler<TraceUpdateEventArgs> OnChangeActiveTrace;

		/// <summary> Fired when the current trace is to be removed </summary>
		public event System.EventHandler<FTSUserInterface.MainWindow.TraceBooleanEventArgs> OnRemoveTrace;

		/// <summary>
		/// Raised when an open info window reports a property change;
		/// SpecInfoWindow_PropertyChanged passes the change on with the info window's sender, not
		/// this control.
		/// </summary>
		public event EventHandler<TraceChangeEventArgs> OnTracePropertyChanged;
		#endregion
		#region ITraceLabelControl Members

		/// <summary>
		/// Shuts down every info window and advanced math window that is registered for any view,
		/// then detaches the view model from its trace collection. It reads m_controller without a
		/// null check, so SetData must have run before Close is called.
		/// </summary>
		public virtual void Close() {
			if (null != m_traceInfoWindowController) {
				// The loop covers every DisplayView value, not only the current one, because this
				// control can have windows open in several views.
				foreach (DisplayView view in Enum.GetValues(typeof(DisplayView))) {
					if (m_traceInfoWindowController.ContainsKey(view)) {
						m_traceInfoWindowController[view].Close();
					}
				}
			}
			if (null != m_advancedMathWindow) {
				foreach (DisplayView view in Enum.GetValues(typeof(DisplayView))) {
					if (m_advancedMathWindow.ContainsKey(view)) {
						m_advancedMathWindow[view].CloseWindow();
					}
				}
			}
			// Setting TraceCollection to null releases the view model from the trace collection.
			m_controller.TraceCollection = null;
		}

		/// <summary> Sets the data data and the index of the trace that we connect to. </summary>
		public virtual void SetData(IDataCollection data, uint index, DisplayView view) {
			// Binds the label to trace number index within the traces of one view. Calling it
			// again replaces the view model, so event subscribers should not keep a reference to
			// the old Controller.
			m_data = data;
			ITraceCollection traceCollection = data.GetTracesInView(view);
			// The previous view model, if there is one, is released from its collection before a
			// new view model takes its place.
			if(null!= m_controller) {
				m_controller.TraceCollection = null;
			}
			// Device manager, user experience level and file I/O interface are read from the
			// global settings at bind time; a later change to the experience level does not reach
			// this view model until SetData runs again.
			m_controller = new TraceLabelControlViewModel(this, traceCollection, view, index) {
				DeviceManager = GlobalData.DeviceManager(),
				UserExpLevel = GlobalData.UserSettings().UserExperienceLevel,
				FileIOInterface = UserInterface as ITraceFileIOInterface,
			};
			m_traces = traceCollection;
			m_displayView = view;
			// The quick-set controller receives this trace's number as an int, taken from the new
			// view model.
			m_quickSet.RegisterTraces(traceCollection, (int)m_controller.Number);
		}

		/// <summary> Shows a dialog for a custom update option. </summary>
		public virtual void ShowCustomUpdateDialog() {
			// At most one math window per view: if one is already registered for m_displayView it
			// is brought to the front instead of creating a second one.
			if (!m_advancedMathWindow.ContainsKey(m_displayView)) {
				AdvancedMathWindow dialog = new AdvancedMathWindow(this);
				// OnAdvancedMathWindowClosing removes the dictionary entry when the window closes,
				// which lets the next call create a new window.
				dialog.OnDialogClosing += OnAdvancedMathWindowClosing;
				// The math controller takes its display view from the global user settings, while
				// the dictionary entry is keyed by this control's m_displayView.
				RealTimeTraceMathController customOptionSetup = new RealTimeTraceMathController(dialog, m_controller.Number, GlobalData.DeviceManager(), GlobalData.UserSettings().DisplayView);
				customOptionSetup.RegisterUserInterface(UserInterface);
				ITraceCollection traces = m_traces;
				customOptionSetup.RegisterTraces(traces, GlobalData.UserSettings().DisplayView);
				customOptionSetup.Configuration = GlobalData.UserSettings().GetDialogConfiguration(customOptionSetup.GetType());
				// When the dialog chooses a new update option, OnUserChangedUpdateOption runs the
				// usual tooltip, repaint and event sequence.
				customOptionSetup.OnNewUpdateOptionSet += this.OnUserChangedUpdateOption;
				customOptionSetup.ShowDialog();
				// The window is registered only after ShowDialog returns.
				m_advancedMathWindow[m_displayView] = dialog;
			}
			else {
				m_advancedMathWindow[m_displayView].BringWindowToFront();
			}
		}

		/// <summary> Updates the display of the trace. </summary>
		public virtual void UpdateDisplay() {
			// Repaints only when the view model reports a change, so calling this often does not
			// trigger needless redraws.
			if (m_controller.NeedsUpdate()) {
				Invalidate();
			}
		}

		/// <summary> Sets to custom average. </summary>
		public virtual void SetToCustomAverage() {
			// When averaging is disabled for this trace the dialog is not shown at all.
			if (!m_controller.EnableAverage) {
				return;
			}
			SetupTraceAverageDialog aSetupTraceAverageDialog = new SetupTraceAverageDialog();
			FTSUserInterface.WindowsFormsUtil.SetOwnerOfWindow(this,aSetupTraceAverageDialog);
			// ShowDialog returns a nullable bool; only an explicit true applies the settings, and
			// both cancel and null leave the trace unchanged.
			bool? r = aSetupTraceAverageDialog.ShowDialog();
			if (r.HasValue && r.Value) {
				// The average count and the fix flag both come from the dialog, so the user can
				// also change the fix choice here.
				m_controller.SetToAverage(aSetupTraceAverageDialog.AverageNum, aSetupTraceAverageDialog.Fix);
				OnUpdateOptionChanged();
			}
		}

		/// <summary> Sets to custom average. </summary>
		/// <param name="fix"> true to fix. </param>
		public virtual void SetToCustomAverage(bool fix) {
			// Same flow as the parameterless overload, but it presets the dialog's Fix checkbox
			// from the argument and sets up a source before applying the average.
			if (!m_controller.EnableAverage) {
				return;
			}
			SetupTraceAverageDialog aSetupTraceAverageDialog = new SetupTraceAverageDialog();
			FTSUserInterface.WindowsFormsUtil.SetOwnerOfWindow(this,aSetupTraceAverageDialog);
			aSetupTraceAverageDialog.Fix = fix;
			bool? r = aSetupTraceAverageDialog.ShowDialog();
			if (r.HasValue && r.Value) {
				// The source is set up before SetToAverage runs, using the same device fallback
				// order as the numbered average menu items.
				UpdateOrSetSourceFromActiveDevice();
				m_controller.SetToAverage(aSetupTraceAverageDialog.AverageNum, aSetupTraceAverageDialog.Fix);
				OnUpdateOptionChanged();
			}
		}

		/// <summary> Gets or sets the tooltip for control. </summary>
		/// <value> The tooltip for control. </value>
		public virtual string ToolTipForControl {
			// Reads the tooltip text the shared ToolTip component currently holds for this
			// control.
			get {
				return toolTip.GetToolTip(this);
			}

			set {
				// ToolTip calls must run on the UI thread, so a call from another thread is sent
				// back through Invoke, which runs this same setter on the UI thread and takes the
				// else branch.
				if (!ThreadUtils.IsUiThread) {
					try {
						Invoke(new Action<string>(text => ToolTipForControl = text), value);
					}
					catch (Exception) { }//if something goes wrong here - just do not change the tooltip.
				}
				else {
					toolTip.SetToolTip(this, value);
				}
			}
		}

		/// <summary> Gets or sets the set width. </summary>
		/// <value> The set width. </value>
		public virtual double SetWidth {
			// The getter returns the control's integer Width as a double.
			get { return Width; }
			set {
				// The fraction is cut off, not rounded: 120.9 becomes a width of 120.
				this.Width = (int)value;
			}
		}

		/// <summary> Gets the preferred width of the trace label. </summary>
		public virtual double PreferredWidth {
			get {
				// Before the first Resize there is no Graphics to measure with, so only the letter
				// square is counted, which has the same width as the control's height.
				if (null == mdcDsp) return this.Height;
				// Width is the letter square (Height) plus the measured label text plus 8 px of
				// padding; for example Height 24 and text 60.5 px wide give 92.5.
				double value = this.Height + mdcDsp.MeasureString(m_controller.TraceLabelText, m_TraceLabelTextFont).Width + 8;
				return value;
			}
		}

		#endregion

		/// <summary> Stops a drag and drop action </summary>
		public void StopDragAndDrop() {
			// Clearing the flag lets the next left-button drag past the threshold raise
			// OnDragBegin again.
			m_inDragAndDrop = false;
		}


		/// <summary>
		/// Standard dispose pattern: managed resources are released only when disposing is true,
		/// and the base class is always called.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				DisposeManaged();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The components container owns the tooltip and the context menu, so disposing it disposes
		/// both.
		/// </summary>
		private void DisposeManaged() {
			if (components != null) {
				components.Dispose();
			}
		}

		#region Component Designer generated code

		/// <summary> Required method for Designer support - do not modify the contents of this method with the code editor. </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			toolTip = new ToolTip(components) {AutoPopDelay = 30000};

			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Name = "TraceLabelControl";
			Size = new Size(150, 24);
			Paint += TraceLabelControl_Paint;
			MouseMove += TraceLabelControl_MouseMove;
			MouseClick += TraceLabelControl_MouseClick;
			MouseDown += TraceLabelControl_MouseDown;
			Resize += TraceLabelControl_Resize;
			MouseUp += this.TraceLabelControl_MouseClick;
		}

		#endregion

		/// <summary>
		/// Finds the view whose registered math window is the closing sender, unsubscribes from it
		/// and removes the entry so ShowCustomUpdateDialog can open a new one. A sender that is not
		/// an AdvancedMathWindow is ignored.
		/// </summary>
		void OnAdvancedMathWindowClosing(object sender, EventArgs e) {
			AdvancedMathWindow aWindow = sender as AdvancedMathWindow;
			if (null != aWindow) {
				foreach (DisplayView view in Enum.GetValues(typeof(DisplayView))) {
					if (m_advancedMathWindow.ContainsKey(view) && m_advancedMathWindow[view] == aWindow) {
						m_advancedMathWindow[view].OnDialogClosing -= OnAdvancedMathWindowClosing;
						m_advancedMathWindow.Remove(view);
						// A window is registered under only one view, so the search stops at the
						// first match.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Removes the info window's view model from the per-view dictionary so ShowInfoWindow
		/// creates a new one next time, then unsubscribes from the window and disposes it.
		/// </summary>
		void TraceInfoWindowClosing(object sender, EventArgs e) {
			TraceInfoWindow aWindow = sender as TraceInfoWindow;
			if (null != aWindow) {
				foreach (DisplayView view in Enum.GetValues(typeof(DisplayView))) {
					if (aWindow.Controller != null && m_traceInfoWindowController.ContainsKey(view)) {
						// Windows are matched by their view model, not by the window object,
						// because the dictionary stores view models.
						if(aWindow.Controller.Equals(m_traceInfoWindowController[view])) {
							m_traceInfoWindowController.Remove(view);
							break;
						}
					}
				}
				// The window is unsubscribed and disposed even when no dictionary entry matched.
				aWindow.CloseCallback -= TraceInfoWindowClosing;
				aWindow?.Dispose();
			}
		}

		/// <summary>
		/// Builds the context menu once; the null check on menu makes later calls do nothing. The
		/// menu is created inside the components container, so it is disposed together with the
		/// control.
		/// </summary>
		private void CreateMenuItems() {
			if (null == menu) {
				menu = new ContextMenuStrip(components);
				this.menu_name = new ToolStripMenuItem();
				this.menu_Show = new ToolStripMenuItem();
				this.menu_ShowOnlyThis = new ToolStripMenuItem();
				this.menu_ShowAllButThis = new ToolStripMenuItem();
				this.menu_ShowAll = new ToolStripMenuItem();
				this.menu_Clear = new ToolStripMenuItem();
				this.menu_ClearOnlyThis = new ToolStripMenuItem();
				this.menu_ClearAllButThis = new ToolStripMenuItem();
				this.menu_ClearAll = new ToolStripMenuItem();
				this.menu_Active = new ToolStripMenuItem();
				this.menu_ChangeColor = new ToolStripMenuItem();
				this.menu_Axis = new ToolStripMenuItem();
				this.toolStripSeparator2 = new ToolStripSeparator();
				this.menu_Source = new ToolStripMenuItem();
				this.menu_Write = new ToolStripMenuItem();
				this.menu_Fix = new ToolStripMenuItem();
				this.menu_Min = new ToolStripMenuItem();
				this.menu_Max = new ToolStripMenuItem();
				this.menu_Envelope = new ToolStripMenuItem();
				this.menu_Calculate = new ToolStripMenuItem();
				this.menu_CalcDiff = new ToolStripMenuItem();
				this.menu_CalcQuotient = new ToolStripMenuItem();
				this.menu_CalcTransmission = new ToolStripMenuItem();
				this.menu_CalcAbsorbance = new ToolStripMenuItem();
				this.menu_CalcDerivative = new ToolStripMenuItem();
				this.menu_CalcOther = new ToolStripMenuItem();
				this.toolStripSeparator4 = new ToolStripSeparator();
				this.menu_Copy = new ToolStripMenuItem();
				this.toolStripSeparator3 = new ToolStripSeparator();
				this.toolStripSeparator5 = new ToolStripSeparator();
				this.menu_Info = new ToolStripMenuItem();
				this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
				this.revertInstrumentToTheseSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
				this.toolStripSeparator1 = new ToolStripSeparator();
				this.menu_Save = new ToolStripMenuItem();
				this.menu_SaveAll = new ToolStripMenuItem();
				this.menu_SaveAllVisible = new ToolStripMenuItem();
				this.menu_SaveOnlyThis = new ToolStripMenuItem();
				this.menu_Load = new ToolStripMenuItem();
				this.menu_Remove = new ToolStripMenuItem();
				this.menu_Average = new ToolStripMenuItem();
				this.menu_AverageNone = new ToolStripMenuItem();
				this.menu_AverageAndFix = new ToolStripMenuItem();
				this.menu_AverageAndFixNone = new ToolStripMenuItem();
				this.menu_CopyToClipboard = new ToolStripMenuItem();
				this.menu_CopyToClipboard_Semicolon = new ToolStripMenuItem();
				this.menu_CopyToClipboard_Tab = new ToolStripMenuItem();
				// The device submenu caches start as empty arrays, so the length checks in the
				// SetupMenu methods build them on first use.
				this.menu_source_Elements_InterferogramView = new ToolStripMenuItem[0];
				this.menu_source_Elements_SpectrumView = new ToolStripMenuItem[0];
				this.menu_average_Elements_InterferogramView = new ToolStripMenuItem[0];
				this.menu_average_Elements_SpectrumView = new ToolStripMenuItem[0];
				this.menu_AverageAndFix_Elements_InterferogramView = new ToolStripMenuItem[0];
				this.menu_AverageAndFix_Elements_SpectrumView = new ToolStripMenuItem[0];
				// Layout is suspended while items are added and configured, and resumed at the end
				// of this method.
				this.menu.SuspendLayout();
				this.SuspendLayout();
				// The order of this array sets the order of the top-level menu items.
				menu.Items.AddRange(new ToolStripItem[] {
				this.menu_name,
				this.menu_Show,
				this.menu_Active,
				this.menu_ChangeColor,
				this.menu_Axis,
				this.toolStripSeparator2,
				this.menu_Source,
				this.toolStripSeparator5,
				this.menu_Write,
				this.menu_Average,
				this.menu_AverageAndFix,
				this.menu_Fix,
				this.menu_Min,
				this.menu_Max,
				this.menu_Envelope,
				this.menu_Calculate,
				this.toolStripSeparator4,
				this.menu_Copy,
				this.toolStripSeparator3,
				this.menu_Info,
				this.settingsToolStripMenuItem,
				this.toolStripSeparator1,
				this.menu_Clear,
				this.menu_Load,
				this.menu_Save,
				this.menu_CopyToClipboard,
				this.menu_Remove});
				menu.Name = "menu";
				menu.Size = new Size(198, 446);
				//
				// menu_Name
				//
				this.menu_name.BackColor = SystemColors.GradientActiveCaption;
				// The header item only shows the trace name, so it is disabled and highlighted
				// with the caption color.
				this.menu_name.Enabled = false;
				this.menu_name.Name = "menu_name";
				this.menu_name.Size = new System.Drawing.Size(197, 22);
				this.menu_name.Text = "Trace A";
				//
				// menu_Show
				//
				this.menu_Show.Checked = true;
				this.menu_Show.CheckState = CheckState.Checked;
				this.menu_Show.Name = "menu_Show";
				this.menu_Show.Size = new System.Drawing.Size(197, 22);
				this.menu_Show.Text = "Show";
				// Clicking the parent Show item toggles this trace; its sub-items offer the bulk
				// visibility choices.
				this.menu_Show.Click += new System.EventHandler(this.menu_Show_Click);
				this.menu_Show.ToolTipText = "Show or Hide this Trace";
				this.menu_Show.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.menu_ShowOnlyThis,
				this.menu_ShowAllButThis,
				this.menu_ShowAll});
				//
				// menu_ShowOnlyThis
				//
				this.menu_ShowOnlyThis.Name = "menu_ShowOnlyThis";
				this.menu_ShowOnlyThis.Size = new System.Drawing.Size(197, 22);
				this.menu_ShowOnlyThis.Text = "Show Only This Trace";
				this.menu_ShowOnlyThis.Click += new System.EventHandler(this.menu_ShowOnlyThis_Click);
				this.menu_ShowOnlyThis.ToolTipText = "Show Only this Trace";
				//
				// menu_ShowAllButThis
				//
				this.menu_ShowAllButThis.Name = "menu_ShowAllButThis";
				this.menu_ShowAllButThis.Size = new System.Drawing.Size(197, 22);
				this.menu_ShowAllButThis.Text = "Show All But This Trace";
				this.menu_ShowAllButThis.Click += new System.EventHandler(this.menu_ShowAllButThis_Click);
				this.menu_ShowAllButThis.ToolTipText = "Show All Traces Except this Trace";
				//
				// menu_ShowAll
				//
				this.menu_ShowAll.Name = "menu_ShowAll";
				this.menu_ShowAll.Size = new System.Drawing.Size(197, 22);
				this.menu_ShowAll.Text = "Show All Traces";
				this.menu_ShowAll.Click += new System.EventHandler(this.menu_ShowAll_Click);
				this.menu_ShowAll.ToolTipText = "Show All Traces";
				//
				// menu_Clear
				//
				this.menu_Clear.DropDownItems.AddRange(new ToolStripItem[] {
				this.menu_ClearOnlyThis,
				this.menu_ClearAllButThis,
				this.menu_ClearAll});
				this.menu_Clear.Name = "menu_Clear";
				this.menu_Clear.Size = new System.Drawing.Size(197, 22);
				this.menu_Clear.Text = "Clear";
				// Clicking the parent Clear item behaves like "Clear Only This Trace" and also
				// closes the menu.
				this.menu_Clear.Click += new System.EventHandler(this.menu_Clear_Click);
				this.menu_Clear.ToolTipText = "Clear the Contents of this Trace";
				//
				// menu_ClearOnlyThis
				//
				this.menu_ClearOnlyThis.Name = "menu_ClearOnlyThis";
				this.menu_ClearOnlyThis.Size = new System.Drawing.Size(197, 22);
				this.menu_ClearOnlyThis.Text = "Clear Only This Trace";
				this.menu_ClearOnlyThis.Click += new System.EventHandler(this.menu_ClearOnlyThis_Click);
				this.menu_ClearOnlyThis.ToolTipText = "Clear Only this Trace";
				//
				// menu_ClearAllButThis
				//
				this.menu_ClearAllButThis.Name = "menu_ClearAllButThis";
				this.menu_ClearAllButThis.Size = new System.Drawing.Size(197, 22);
				this.menu_ClearAllButThis.Text = "Clear All But This Trace";
				this.menu_ClearAllButThis.Click += new System.EventHandler(this.menu_ClearAllButThis_Click);
				this.menu_ClearAllButThis.ToolTipText = "Clear All Traces Except this Trace";
				//
				// menu_ClearAll
				//
				this.menu_ClearAll.Name = "menu_ClearAll";
				this.menu_ClearAll.Size = new System.Drawing.Size(197, 22);
				this.menu_ClearAll.Text = "Clear All Traces";
				this.menu_ClearAll.Click += new System.EventHandler(this.menu_ClearAll_Click);
				this.menu_ClearAll.ToolTipText = "Clear All Traces";
				//
				// menu_Active
				//
				this.menu_Active.Name = "menu_Active";
				this.menu_Active.Size = new System.Drawing.Size(197, 22);
				this.menu_Active.Text = "Set as Active";
				this.menu_Active.Click += new System.EventHandler(this.menu_Active_Click);
				this.menu_Active.ToolTipText = "Set this Trace to be the Active Trace";
				//
				// menu_ChangeColor
				//
				this.menu_ChangeColor.Name = "menu_ChangeColor";
				this.menu_ChangeColor.Size = new System.Drawing.Size(197, 22);
				this.menu_ChangeColor.Text = "Change Color";
				this.menu_ChangeColor.Click += new System.EventHandler(this.menu_ChangeColor_Click);
				this.menu_ChangeColor.ToolTipText = "Change the Color of this Trace";
				//
				// menu_Axis
				//
				this.menu_Axis.Name = "menu_Axis";
				this.menu_Axis.Size = new System.Drawing.Size(197, 22);
				this.menu_Axis.Text = "Move to secondary axis";
				this.menu_Axis.Click += new System.EventHandler(this.menu_Axis_Click);
				this.menu_Axis.ToolTipText = "Make this Trace Display on the Secondary y-Axis (Shown on the Right)";
				//
				// toolStripSeparator5
				//
				this.toolStripSeparator5.Name = "toolStripSeparator5";
				this.toolStripSeparator5.Size = new System.Drawing.Size(194, 6);
				//
				// menu_Source
				//
				this.menu_Source.Name = "menu_Source";
				this.menu_Source.Size = new System.Drawing.Size(197, 22);
				this.menu_Source.Text = "Detector";
				// The Tag is a plain string here; the source sub-items added later by
				// SetupMenu_Source carry "serial channel" tags instead.
				this.menu_Source.Tag = "Detector";
				this.menu_Source.ToolTipText = "Sets the Detector to Update on the Next Spectrum Update on this Trace";
				//
				// toolStripSeparator2
				//
				this.toolStripSeparator2.Name = "toolStripSeparator2";
				this.toolStripSeparator2.Size = new System.Drawing.Size(194, 6);
				//
				// menu_Write
				//
				this.menu_Write.Name = "menu_Write";
				this.menu_Write.Size = new System.Drawing.Size(197, 22);
				this.menu_Write.Text = "Write";
				// menu_Write_Click checks for the "Write" Tag to tell a direct click on this item
				// apart from other callers.
				this.menu_Write.Tag = "Write";
				this.menu_Write.Click += new System.EventHandler(this.menu_Write_Click);
				this.menu_Write.ToolTipText = "Sets this Trace to Update on the Next Spectrum Update";
				//
				// menu_Fix
				//
				this.menu_Fix.Name = "menu_Fix";
				this.menu_Fix.Size = new System.Drawing.Size(197, 22);
				this.menu_Fix.Text = "Fix";
				this.menu_Fix.Click += new System.EventHandler(this.menu_Fix_Click);
				this.menu_Fix.ToolTipText = "Fixes the Contents of this Trace";
				//
				// menu_Min
				//
				this.menu_Min.Name = "menu_Min";
				this.menu_Min.Size = new System.Drawing.Size(197, 22);
				this.menu_Min.Text = "Min Hold";
				this.menu_Min.Click += new System.EventHandler(this.menu_Min_Click);
				this.menu_Min.ToolTipText = "Update this Trace Only when Measured Data is Lower than Current Data";
				//
				// menu_Max
				//
				this.menu_Max.Name = "menu_Max";
				this.menu_Max.Size = new System.Drawing.Size(197, 22);
				this.menu_Max.Text = "Max Hold";
				this.menu_Max.Click += new System.EventHandler(this.menu_Max_Click);
				this.menu_Max.ToolTipText = "Update this Trace only when Measured Data is Higher than Current Data";
				//
				// menu_Envelope
				//
				this.menu_Envelope.Name = "menu_Envelope";
				this.menu_Envelope.Size = new System.Drawing.Size(197, 22);
				this.menu_Envelope.Text = "Envelope";
				this.menu_Envelope.Click += new System.EventHandler(this.menu_Envelope_Click);
				this.menu_Envelope.ToolTipText = "Update this Trace as the Envelope of the Current Data";
				//
				// menu_Calculate
				//
				this.menu_Calculate.DropDownItems.AddRange(new ToolStripItem[] {
				this.menu_CalcOther,
				this.menu_CalcDiff,
				this.menu_CalcQuotient,
				this.menu_CalcTransmission,
				this.menu_CalcAbsorbance,
				this.menu_CalcDerivative});
				this.menu_Calculate.Name = "menu_Calculate";
				this.menu_Calculate.Size = new System.Drawing.Size(197, 22);
				// Calculate has no click handler of its own; its Difference, Quotient,
				// Transmission, Absorbance and Derivative submenus are filled by
				// SetupMenu_Calculate each time the menu is prepared.
				this.menu_Calculate.Text = "Calculate";
				//
				// menu_CalcDiff
				//
				this.menu_CalcDiff.Name = "menu_CalcDiff";
				this.menu_CalcDiff.Size = new System.Drawing.Size(144, 22);
				this.menu_CalcDiff.Text = "Difference";
				//
				// menu_CalcQuotient
				//
				this.menu_CalcQuotient.Name = "menu_CalcQuotient";
				this.menu_CalcQuotient.Size = new System.Drawing.Size(144, 22);
				this.menu_CalcQuotient.Text = "Quotient";
				//
				// menu_CalcTransmission
				//
				this.menu_CalcTransmission.Name = "menu_CalcTransmission";
				this.menu_CalcTransmission.Size = new System.Drawing.Size(144, 22);
				this.menu_CalcTransmission.Text = "Transmission";
				//
				// menu_CalcAbsorbance
				//
				this.menu_CalcAbsorbance.Name = "menu_CalcAbsorbance";
				this.menu_CalcAbsorbance.Size = new System.Drawing.Size(144, 22);
				this.menu_CalcAbsorbance.Text = "Absorbance";
				//
				// menu_CalcDerivative
				//
				this.menu_CalcDerivative.Name = "menu_CalcDerivative";
				this.menu_CalcDerivative.Size = new System.Drawing.Size(144, 22);
				this.menu_CalcDerivative.Text = "Derivative";
				//
				// menu_CalcOther
				//
				this.menu_CalcOther.Name = "menu_CalcOther";
				this.menu_CalcOther.Size = new System.Drawing.Size(144, 22);
				this.menu_CalcOther.Text = "User Defined";
				// User Defined opens the advanced math window through ShowCustomUpdateDialog.
				this.menu_CalcOther.Click += new System.EventHandler(this.menu_CalcOther_Click);
				this.menu_CalcOther.ToolTipText = "Specify how the Trace should be Updated (Ctrl+U)";
				//
				// toolStripSeparator4
				//
				this.toolStripSeparator4.Name = "toolStripSeparator4";
				this.toolStripSeparator4.Size = new System.Drawing.Size(194, 6);
				//
				// menu_Copy
				//
				this.menu_Copy.Name = "menu_Copy";
				this.menu_Copy.Size = new System.Drawing.Size(197, 22);
				this.menu_Copy.Text = "Copy From";
				// Copy From is filled with one entry per other trace by SetupMenu_CopyFrom.
				this.menu_Copy.ToolTipText = "Copy Data to this Trace from another Trace";
				//
				// toolStripSeparator3
				//
				this.toolStripSeparator3.Name = "toolStripSeparator3";
				this.toolStripSeparator3.Size = new System.Drawing.Size(194, 6);
				//
				// menu_Info
				//
				this.menu_Info.Name = "menu_Info";
				this.menu_Info.Size = new System.Drawing.Size(197, 22);
				this.menu_Info.Text = "View Info";
				this.menu_Info.Click += new System.EventHandler(this.menu_Info_Click);
				this.menu_Info.ToolTipText = "View more Detailed Information on this Trace";
				//
				// settingsToolStripMenuItem
				//
				this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.revertInstrumentToTheseSettingsToolStripMenuItem});
				this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
				this.settingsToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
				this.settingsToolStripMenuItem.Text = "Settings";
				//
				// revertInstrumentToTheseSettingsToolStripMenuItem
				//
				this.revertInstrumentToTheseSettingsToolStripMenuItem.Name = "revertInstrumentToTheseSettingsToolStripMenuItem";
				this.revertInstrumentToTheseSettingsToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
				this.revertInstrumentToTheseSettingsToolStripMenuItem.Text = "Revert Instrument to These Settings";
				// This item calls the quick-set controller's handler directly, without going
				// through the view model.
				this.revertInstrumentToTheseSettingsToolStripMenuItem.Click += new System.EventHandler(m_quickSet.OnRevert_click);
				//
				// toolStripSeparator1
				//
				this.toolStripSeparator1.Name = "toolStripSeparator1";
				this.toolStripSeparator1.Size = new System.Drawing.Size(194, 6);
				//
				// menu_Load
				//
				this.menu_Load.Name = "menu_Load";
				this.menu_Load.Size = new System.Drawing.Size(197, 22);
				this.menu_Load.Text = "Load";
				this.menu_Load.Click += new System.EventHandler(this.menu_Load_Click);
				this.menu_Load.ToolTipText = "Load Data from File into this Trace";
				//
				// menu_Save
				//
				this.menu_Save.DropDownItems.AddRange(new ToolStripItem[] {
				this.menu_SaveOnlyThis,
				this.menu_SaveAll,
				this.menu_SaveAllVisible});
				this.menu_Save.Name = "menu_Save";
				this.menu_Save.Size = new System.Drawing.Size(197, 22);
				this.menu_Save.Text = "Save";
				// The parent Save item and "Save Only This Trace" share one handler, so both save
				// only this trace.
				this.menu_Save.Click += new System.EventHandler(this.menu_Save_Click);
				this.menu_Save.ToolTipText = "Save the Data of this Trace to File";
				//
				// menu_SaveOnlyThis
				//
				this.menu_SaveOnlyThis.Name = "menu_SaveOnlyThis";
				this.menu_SaveOnlyThis.Size = new System.Drawing.Size(197, 22);
				this.menu_SaveOnlyThis.Text = "Save Only This Trace";
				this.menu_SaveOnlyThis.Click += new System.EventHandler(this.menu_Save_Click);
				this.menu_SaveOnlyThis.ToolTipText = "Save the Data of this Trace to File";
				//
				// menu_SaveAll
				//
				this.menu_SaveAll.Name = "menu_SaveAll";
				this.menu_SaveAll.Size = new System.Drawing.Size(197, 22);
				this.menu_SaveAll.Text = "Save All Traces";
				this.menu_SaveAll.Click += new System.EventHandler(this.menu_Save_All_Click);
				this.menu_SaveAll.ToolTipText = "Save the Data of all Traces to File";
				//
				// menu_SaveAllVisible
				//
				this.menu_SaveAllVisible.Name = "menu_SaveAllVisible";
				this.menu_SaveAllVisible.Size = new System.Drawing.Size(197, 22);
				this.menu_SaveAllVisible.Text = "Save All Visible Traces";
				this.menu_SaveAllVisible.Click += new System.EventHandler(this.menu_Save_All_Visible_Click);
				this.menu_SaveAllVisible.ToolTipText = "Save the Data of all visible Traces to File";
				//
				// menu_Remove
				//
				this.menu_Remove.Name = "menu_Remove";
				this.menu_Remove.Size = new System.Drawing.Size(197, 22);
				this.menu_Remove.Text = "Remove";
				this.menu_Remove.Click += new System.EventHandler(this.menu_Remove_Click);
				this.menu_Remove.ToolTipText = "Remove this Trace altogether";
				//
				// menu_Average
				//
				this.menu_Average.DropDownItems.AddRange(new ToolStripItem[] {
				this.menu_AverageNone});
				// menu_Average starts with only a None entry; SetupMenu_Average replaces its items
				// with device entries whenever a spectrum device is present.
				this.menu_Average.Name = "menu_Average";
				this.menu_Average.Size = new System.Drawing.Size(197, 22);
				this.menu_Average.Text = "Average";
				//
				// menu_AverageNone
				//
				this.menu_AverageNone.Name = "menu_AverageNone";
				this.menu_AverageNone.Size = new System.Drawing.Size(152, 22);
				this.menu_AverageNone.Text = "None";
				// Tagged "Write" like menu_Write, but its click goes through menu_None_Click,
				// which sets m_averageNone first.
				this.menu_AverageNone.Tag = "Write";
				this.menu_AverageNone.Click += new System.EventHandler(this.menu_None_Click);
				this.menu_AverageNone.ToolTipText = "Stops Averaging the Data of this Trace";
				//
				// menu_AverageAndFix
				//
				this.menu_AverageAndFix.DropDownItems.AddRange(new ToolStripItem[] {
				this.menu_AverageAndFixNone});
				this.menu_AverageAndFix.Name = "menu_AverageAndFix";
				this.menu_AverageAndFix.Size = new System.Drawing.Size(197, 22);
				this.menu_AverageAndFix.Text = "Average and Fix";
				//
				// menu_AverageAndFixNone
				//
				this.menu_AverageAndFixNone.Name = "menu_AverageAndFixNone";
				this.menu_AverageAndFixNone.Size = new System.Drawing.Size(152, 22);
				this.menu_AverageAndFixNone.Text = "None";
				this.menu_AverageAndFixNone.Tag = "Write";
				// Both None items share menu_None_Click, which turns averaging off by switching
				// the trace back to Write.
				this.menu_AverageAndFixNone.Click += new System.EventHandler(this.menu_None_Click);
				this.menu_AverageAndFixNone.ToolTipText = "Stops Averaging the Data of this Trace";
				//
				// menu_CopyToClipboard
				//
				this.menu_CopyToClipboard.DropDownItems.AddRange(new ToolStripItem[] {
				this.menu_CopyToClipboard_Semicolon,
				this.menu_CopyToClipboard_Tab});
				this.menu_CopyToClipboard.Name = "menu_CopyToClipboard";
				this.menu_CopyToClipboard.Size = new System.Drawing.Size(197, 22);
				this.menu_CopyToClipboard.Text = "Copy to Clipboard";
				this.menu_CopyToClipboard.ToolTipText = "Copy the Data of this Trace to Clipboard";
				//
				// menu_CopyToClipboard_Semicolon
				//
				this.menu_CopyToClipboard_Semicolon.Name = "menu_CopyToClipboard_Semicolon";
				this.menu_CopyToClipboard_Semicolon.Size = new System.Drawing.Size(152, 22);
				this.menu_CopyToClipboard_Semicolon.Text = "Semicolon separated";
				this.menu_CopyToClipboard_Semicolon.Click += new System.EventHandler(this.menu_CopyToClipboard_Semicolon_Click);
				this.menu_CopyToClipboard_Semicolon.ToolTipText = "Copy the Data of this Trace as Semicolon Separated Data to Clipboard";
				//
				// menu_CopyToClipboard_Tab
				//
				this.menu_CopyToClipboard_Tab.Name = "menu_CopyToClipboard_Tab";
				this.menu_CopyToClipboard_Tab.Size = new System.Drawing.Size(152, 22);
				this.menu_CopyToClipboard_Tab.Text = "Tab separated";
				this.menu_CopyToClipboard_Tab.Click += new System.EventHandler(this.menu_CopyToClipboard_Tab_Click);
				this.menu_CopyToClipboard_Tab.ToolTipText = "Copy the Data of this Trace as Tabs Separated Data to Clipboard";
				// Resumes the layout that was suspended before the items were configured.
				this.menu.ResumeLayout(false);
				this.ResumeLayout(false);

			}
		}

		/// <summary>
		/// Paint flow: refresh the view model from its trace, push its state into the display
		/// controller, clear the off-screen buffer, fill the label section, draw the trace letter
		/// and the label text, then copy the buffer to the screen. It depends on mdcDsp, which
		/// exists only after the first Resize with a non-zero size.
		/// </summary>
		private void TraceLabelControl_Paint(object sender, PaintEventArgs e) {
			SolidBrush brushf = null;
			m_controller.ReadPropertiesFromTrace();
			// The display controller is created on the first paint, with the screen DPI taken from
			// the user settings at that moment.
			if(null == m_displayController) {
				m_displayController = new TraceLabelDisplayController();
				int dpi = (int)GlobalData.UserSettings().ScreenDPI;
				m_displayController.ScreenDPI = dpi;
			}
			m_displayController.LastErrorMessage = m_controller.ErrorMessage;
			m_displayController.IsActiveTrace = m_controller.IsActiveTrace;
			m_displayController.ControlHeight = Height;
			m_displayController.TraceName = m_controller.Letter;
			Color traceColor = m_controller.TraceColor;
			m_displayController.TraceColor = traceColor;
			m_displayController.TraceIsShown = m_controller.IsTraceShown;
			Color backColorOfControl = BackColor;
			// The whole buffer is cleared to the control's back color first, so nothing from the
			// previous paint remains.
			mdcDsp.Clear(backColorOfControl);
			Color sectionEdgeColor = m_displayController.UpdateSectionEdgeColor();
			Color sectionFillColor = m_displayController.UpdateSectionFillColor();
			FillWithColor(sectionFillColor, sectionEdgeColor);
			mdcDsp.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			Point textPosition = new Point(0, -1);
			// The letter is drawn at (0, -1), and the rectangle it returns positions the label
			// text to its right.
			RectangleF rectTextTrace = m_displayController.DrawTraceLetter(mdcDsp, textPosition);
			Color labelColor = Color.Black;
			// The text alpha comes from TraceTransparency, so the label text is drawn with the
			// transparency the display controller sets for this trace.
			using(SolidBrush brush = new SolidBrush(Color.FromArgb(m_displayController.TraceTransparency, labelColor))) {
				brushf = brush;
				double height = Height;
				// The text is centered vertically after subtracting a DPI-scaled margin: Height 24
				// and 96 DPI give (24 - 9.6) / 2 = 7.2.
				float textY = (float)((height - GlobalData.UserSettings().ScreenDPI * 0.1) * 0.5);
				// The label text starts 2 px to the right of the trace letter's bounds.
				float textX = rectTextTrace.Right + 2;
				Font textLabelFont = m_TraceLabelTextFont;
				mdcDsp.DrawString(m_controller.TraceLabelText, textLabelFont, brushf, textX, textY);
				// The tooltip is refreshed on every paint, so it follows the values that
				// ReadPropertiesFromTrace just read.
				m_controller.UpdateTooltip();
				Bitmap drawingBuffer = bmpDsp;
				// The buffer is drawn at the same (0, -1) offset that was used for the letter.
				e.Graphics.DrawImage(drawingBuffer, textPosition);
			}
			brushf.Dispose();
		}

		private void TraceLabelControl_Resize(object sender, EventArgs e) {
			// Bitmap cannot be created with a zero width or height, so a collapsed control keeps
			// its previous buffer.
			if (Width > 0 && Height > 0) {
				// A new buffer matching the new size replaces the old one, and mdcDsp now draws
				// into it.
				bmpDsp = new Bitmap(Width, Height);
				mdcDsp = Graphics.FromImage(bmpDsp);
			}
		}

		/// <summary>
		/// The Show handlers share one pattern: change visibility through the view model, close the
		/// menu, repaint, and raise OnTraceVisibilityChange with this trace's number, even when the
		/// change affects other traces.
		/// </summary>
		private void menu_Show_Click(object sender, EventArgs e) {
			m_controller.ToggleDisplay_Show.Execute(null);
			menu.Hide();
			Invalidate();
			OnTraceVisibilityChange?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
		}

		/// <summary>
		/// Shows only this trace and hides the others through the view model.
		/// </summary>
		private void menu_ShowOnlyThis_Click(object sender, EventArgs e) {
			m_controller.ShowOnlyThisTrace();
			menu.Hide();
			Invalidate();
			OnTraceVisibilityChange?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
		}

		/// <summary>
		/// Shows every trace except this one.
		/// </summary>
		private void menu_ShowAllButThis_Click(object sender, EventArgs e) {
			m_controller.ShowAllButThisTrace();
			menu.Hide();
			Invalidate();
			OnTraceVisibilityChange?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
		}

		/// <summary>
		/// Shows all traces; the event still carries only this trace's number.
		/// </summary>
		private void menu_ShowAll_Click(object sender, EventArgs e) {
			m_controller.ShowAllTraces();
			menu.Hide();
			Invalidate();
			OnTraceVisibilityChange?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
		}

		/// <summary>
		/// The parent Clear item clears only this trace and closes the menu itself.
		/// </summary>
		private void menu_Clear_Click(object sender, EventArgs e) {
			RequestClearTrace(TraceSelection.OnlyThisTrace);
			menu.Hide();
		}

		/// <summary>
		/// The three Clear sub-items differ only in the TraceSelection they pass to
		/// RequestClearTrace.
		/// </summary>
		private void menu_ClearOnlyThis_Click(object sender, EventArgs e) {
			RequestClearTrace(TraceSelection.OnlyThisTrace);
		}

		private void menu_ClearAllButThis_Click(object sender, EventArgs e) {
			RequestClearTrace(TraceSelection.AllButThisTrace);
		}

		private void menu_ClearAll_Click(object sender, EventArgs e) {
			RequestClearTrace(TraceSelection.AllTraces);
		}

		private void menu_Active_Click(object sender, EventArgs e) {
			// The command's CanExecute check comes first, so nothing is repainted or raised when
			// this trace cannot become active.
			if (m_controller.SetOption_ActiveTrace.CanExecute(null)) {
				m_controller.SetOption_ActiveTrace.Execute(null);
				Invalidate();
				ITraceCollection traceCollection = m_traces;
				// The new active trace is reported with the trace collection and this trace's
				// number; both boolean flags are false.
				OnChangeActiveTrace?.Invoke(this, new TraceUpdateEventArgs(traceCollection, (int)m_controller.Number, false, false));
			}
		}

		/// <summary>
		/// Outcome of choosing a source from the Detector submenu. Inside this class the name
		/// Action refers to this enum, but Action&lt;string&gt; in ToolTipForControl still resolves
		/// to System.Action&lt;T&gt;, because the number of type arguments differs.
		/// </summary>
		private enum Action {
			TraceIsEmpty,
			SameSourceSelected,
			AnotherSourceSelected,
			SourceChangeCanceled
		}

		/// <summary>
		/// Checks run in order: an empty trace needs no confirmation; re-selecting the current
		/// source changes nothing; otherwise the user must confirm that the trace's data will be
		/// cleared.
		/// </summary>
		private Action AfterClickingSomeTraceSource(string serial, ushort channelIndex, string channelIdentifier, string wavelengthRange) {
			string messageString = "This will clear all data in the active trace. Proceed?";
			string captionString = "Confirmation needed";
			// An empty trace has no data to lose, so it never asks for confirmation.
			if (m_controller.Trace.Empty) {
				return Action.TraceIsEmpty;
			}
			if (CompareCurrentAndSelectedSources(serial, channelIndex, channelIdentifier, wavelengthRange)) {
				return Action.SameSourceSelected;
			}
			// Any answer other than Yes counts as cancelling the change.
			if (MessageBox.Show(messageString, captionString, MessageBoxButtons.YesNo) == DialogResult.Yes) {
				return Action.AnotherSourceSelected;
			}
			return Action.SourceChangeCanceled;
		}

		/// <summary>
		/// Returns true only when the trace already has a non-empty source equal to the selection
		/// built from the same four values; with no view model or no current source, any selection
		/// counts as different.
		/// </summary>
		private bool CompareCurrentAndSelectedSources(string serial, ushort channelIndex, string channelIdentifier, string wavelengthRange) {
			if (null == m_controller) {
				return false;
			}
			Source currentSource = m_controller.GetCurrentSource();
			if (Source.IsEmptySource(currentSource)) {
				return false;
			}
			Source selectedSource = new Source(serial, channelIndex, channelIdentifier, wavelengthRange);
			bool status = currentSource.Equals(selectedSource);
			return status;
		}

		/// <summary>
		/// Reads the clicked item's Tag as "serial channel", for example "S1 2" gives serial "S1"
		/// and channelIndex 2, which is the format SetupMenu_Source compares against. It then makes
		/// that serial the active device and reads the channel identifier and wavelength range from
		/// it.
		/// </summary>
		private void GetSelectedSourceParameters(object sender, out string serial, out ushort channelIndex, out string channelIdentifier, out string wavelengthRange) {
			// Every out parameter gets a default first, so an early return still leaves them all
			// assigned.
			serial = null;
			channelIndex = 0;
			channelIdentifier = null;
			wavelengthRange = null;
			ToolStripMenuItem mi = null;
			if (null != sender) {
				mi = sender as ToolStripMenuItem;
			}
			string tags = null != mi ? mi.Tag as string : null;
			// Only the first space is used to split the tag, so everything after it must parse as
			// a ushort.
			int index = tags.IndexOf(" ");

			if (index != 0) {
				serial = tags.Substring(0, index);
				channelIndex = ushort.Parse(tags.Substring(index + 1));

				var deviceManager = GlobalData.DeviceManager();
				try {
					// The selected serial becomes the active device, so the GetActive calls below
					// read from that device.
					deviceManager.SetActiveInstrument(serial);
				}
				catch (ArgumentException) {
					string errMes = string.Format("The device {0:S} cannot be found by the system. Please check the spectrometer and the USB-link and try again.", serial);
					MessageBox.Show(this, errMes, "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				var channelId = channelIndex;
				channelIdentifier = deviceManager.GetActive<ISpectrumDevice>().GetChannelIdentifier(channelId);
				// The wavelength range stays empty unless the active device has multiple channels
				// and the index is inside its channel array.
				wavelengthRange = string.Empty;
				var osa = GlobalData.DeviceManager().GetActive<IMultipleChannelSpectrumDevice>();
				if (null != osa) {
					if (osa.OSAChannels.Length > channelIndex) {
						wavelengthRange = osa.OSAChannels[channelIndex].GetWavelengthRange();
					}
				}
			}

			return;
		}

		/// <summary>
		/// Sets the new source, clears the trace's data, then applies the update option again so
		/// the trace keeps its current mode with the new source. This step is needed because
		/// clearing the data alone does not restore the update option.
		/// </summary>
		private void SelectNewSource(string serial, ushort channelIndex, string channelIdentifier, string wavelengthRange) {
			m_controller.SetAsSource(serial, channelIndex, channelIdentifier, wavelengthRange);
			// The data must be cleared because values from the old source cannot be mixed with
			// values from the new one.
			m_controller.Trace.Clear(false);
			// The mode is taken from the menu check marks: Write or Fix gives Write; otherwise the
			// first checked item in the order Average, Average and Fix, Min, Max, Envelope is
			// applied again, with averages using the stored count.
			if (!menu_Write.Checked && !menu_Fix.Checked) {
				if (menu_Average.Checked)
					m_controller.SetToAverage(m_controller.NumberOfSpectraToAverage, false);
				else if (menu_AverageAndFix.Checked)
					m_controller.SetToAverage(m_controller.NumberOfSpectraToAverage, true);
				else if (menu_Min.Checked)
					m_controller.SetToMin();
				else if (menu_Max.Checked)
					m_controller.SetToMax();
				else if (menu_Envelope.Checked)
					m_controller.SetToEnvelope();
			}
			else {
				// A fixed trace with a new source goes back to Write, so it starts receiving data
				// from that source.
				m_controller.SetToWrite();
			}

			menu.Hide();
			OnUpdateOptionChanged();
		}

		/// <summary>
		/// Clicking Write while the trace is already in Write switches it to Fix. In every other
		/// case the trace gets a source (current device, then the default channel of the active
		/// multi-channel device, then a CCS device, then any single-channel device) and is set to
		/// Write.
		/// </summary>
		private void menu_Write_Click(object sender, EventArgs e) {
			ToolStripMenuItem parent = null;
			if (null != sender) {
				parent = sender as ToolStripMenuItem;
			}
			// The switch to Fix needs all of these: Write already checked, the call not coming
			// from a None item, and a sender tagged "Write".
			if (menu_Write.Checked && !m_averageNone && (null != parent) && ("Write".Equals(parent.Tag))) {
				menu_Fix_Click(null, null);
			}
			else {
				// If the device of the current source is still known, the source is set again to
				// itself, and the rest of the fallback order is skipped.
				if (null != GlobalData.DeviceManager().GetDevice<ISpectrumDevice>(m_controller.GetCurrentSource().Serial)) {
					var s = m_controller.GetCurrentSource();
					m_controller.SetAsSource(s);
				}
				else {
					var osa = GlobalData.DeviceManager().GetActive<IMultipleChannelSpectrumDevice>();
					if (null != osa) {
						// The multi-channel device picks its default write channel for this view;
						// the wavelength range is filled only when that channel index is inside
						// its channel array.
						var channelId = osa.GetDefaultWriteChannel(m_displayView);
						var rangeString = string.Empty;
						if (channelId < osa.OSAChannels.Length) {
							rangeString = osa.OSAChannels[channelId].GetWavelengthRange();
						}
						var source = new Source(osa.GetSerial(), channelId, osa.GetChannelIdentifier(channelId), rangeString);
						m_controller.SetAsSource(source);
					}
					else {
						var ccs = GlobalData.DeviceManager().GetActive<CCS>();
						if (null != ccs) {
							// CCS and single-channel devices always use channel 0 with an empty
							// wavelength range.
							Source source = new Source(ccs.GetSerial(), 0, ccs.GetChannelIdentifier(0),string.Empty);
							m_controller.SetAsSource(source);
						}
						else {
							var cdi = GlobalData.DeviceManager().GetActive<ISingleChannelSpectrumDevice>();
							if (null != cdi) {
								Source source = new Source(cdi.GetSerial(), 0, cdi.GetChannelIdentifier(0),string.Empty);
								m_controller.SetAsSource(source);
							}
						}
					}
				}
				// If none of the device checks found a device, the source is left unchanged and
				// the trace is still set to Write.
				m_controller.SetToWrite();
			}
			// The None flag lasts for exactly one call, so it is reset here whichever branch ran.
			m_averageNone = false;
			menu.Hide();
			OnUpdateOptionChanged();
		}

		/// <summary>
		/// Setting m_averageNone makes menu_Write_Click skip the switch to Fix, so choosing None
		/// always returns the trace to Write. The owning Average or Average and Fix item is passed
		/// as the sender.
		/// </summary>
		private void menu_None_Click(object sender, EventArgs e) {
			m_averageNone = true;
			var pitem = sender as ToolStripMenuItem;
			this.menu_Write_Click(pitem.OwnerItem, null);
		}

		/// <summary>
		/// The save, load and clipboard handlers pass straight through to view model commands or
		/// methods.
		/// </summary>
		private void menu_Save_Click(object sender, EventArgs e) {
			m_controller.SaveDataToFile.Execute(null);
		}

		private void menu_Save_All_Click(object sender, EventArgs e) {
			m_controller.SaveAllDataToFile.Execute(null);
		}

		private void menu_Save_All_Visible_Click(object sender, EventArgs e) {
			m_controller.SaveAllVisibleDataToFile.Execute(null);
		}

		private void menu_Load_Click(object sender, EventArgs e) {
			m_controller.LoadDataFromFile.Execute(null);
		}

		/// <summary>
		/// Moves the trace between the primary and secondary y-axis through the view model and
		/// tells the host; unlike the visibility handlers it does not repaint the label.
		/// </summary>
		private void menu_Axis_Click(object sender, EventArgs e) {
			m_controller.ToggleDisplay_Axis.Execute(null);
			OnTraceAxisChange?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
		}

		/// <summary>
		/// Also called by menu_Write_Click with null arguments when Write is clicked a second time.
		/// </summary>
		private void menu_Fix_Click(object sender, EventArgs e) {
			m_controller.SetUpdateOptionFix.Execute(null);
			OnUpdateOptionChanged();
		}

		private void menu_CalcOther_Click(object sender, EventArgs e) {
			ShowCustomUpdateDialog();
		}

		/// <summary>
		/// Min, Max and Envelope set up a source first, using the same fallback order as Write, and
		/// then apply their update option.
		/// </summary>
		private void menu_Min_Click(object sender, EventArgs e) {
			UpdateOrSetSourceFromActiveDevice();
			m_controller.SetUpdateOptionMinHold.Execute(null);
			OnUpdateOptionChanged();
		}

		private void menu_Max_Click(object sender, EventArgs e) {
			UpdateOrSetSourceFromActiveDevice();
			m_controller.SetUpdateOptionMaxHold.Execute(null);
			OnUpdateOptionChanged();
		}

		private void menu_Envelope_Click(object sender, EventArgs e) {
			UpdateOrSetSourceFromActiveDevice();
			m_controller.SetUpdateOptionEnvelope.Execute(null);
			OnUpdateOptionChanged();
		}

		/// <summary>
		/// Opens the information window of this trace, unless it is already open for the current
		/// view.
		/// </summary>
		public virtual void ShowInfoWindow() {
			// If an info window for this view is registered and still showing, nothing happens; a
			// registered window that is no longer showing is replaced by a new one.
			if (m_traceInfoWindowController.ContainsKey(m_displayView) && m_traceInfoWindowController[m_displayView].IsShowing()) {
				return;
			}
			var viewModel = new TraceInfoWindowViewModel(m_traces, m_controller.Number, m_displayView, GlobalData.UserSettings().UserExperienceLevel, GlobalData.DeviceManager());
			// Property changes from the info window are passed on through this control's
			// OnTracePropertyChanged event.
			viewModel.OnTracePropertyChanged += SpecInfoWindow_PropertyChanged;
			var window = new TraceInfoWindow { Controller = viewModel };
			viewModel.RegisterWindow(window);
			// TraceInfoWindowClosing removes the registration and disposes the window when it
			// closes.
			window.CloseCallback += TraceInfoWindowClosing;
			m_traceInfoWindowController[m_displayView] = viewModel;
			window.Show();
		}

		/// <summary>
		/// Shows the trace menu below the label.
		/// </summary>
		public virtual void ShowTraceMenu() {
			// The menu items are built on first use, updated for the current state, then shown
			// just below the label.
			CreateMenuItems();
			SetupMenu();
			menu.Show(this, new Point(0, Height));
		}

		private void menu_Info_Click(object sender, EventArgs e) {
			ShowInfoWindow();
		}

		/// <summary>
		/// Handles every binary Calculate item. The Tag holds {A, B} trace indices, and the item
		/// text selects the operation; the trace is made visible before the option is applied.
		/// </summary>
		private void menu_dq_Click(object sender, EventArgs e) {
			try {
				if (sender is ToolStripMenuItem composite) {
					m_traces[m_controller.Number].Show = true;
					string description = composite.Text;
					uint[] encodedIndices = composite.Tag as uint[];
					// The order of these checks matters: "-Log10(A/B)" also contains "-" and "/",
					// so absorbance is tested first, and "A/B [%]" is tested before plain
					// division.
					if (description.Contains("-Log10")) {
						uint indexB = encodedIndices[1];
						uint indexA = encodedIndices[0];
						m_controller.SetToBinaryUpdateOption(new Absorbance(), indexA, indexB);
					}
					else if (description.Contains("-")) {
						uint indexB = encodedIndices[1];
						uint indexA = encodedIndices[0];
						m_controller.SetToBinaryUpdateOption(new Subtraction(), indexA, indexB);
					}
					else if (description.Contains("+")) {
						uint indexB = encodedIndices[1];
						uint indexA = encodedIndices[0];
						m_controller.SetToBinaryUpdateOption(new Addition(), indexA, indexB);
					}
					else if (description.Contains("/")) {
						if (description.Contains("[%]")) {
							uint indexB = encodedIndices[1];
							uint indexA = encodedIndices[0];
							m_controller.SetToBinaryUpdateOption(new Transmission(), indexA, indexB);
						}
						else {
							uint indexB = encodedIndices[1];
							uint indexA = encodedIndices[0];
							m_controller.SetToBinaryUpdateOption(new Division(), indexA, indexB);
						}
					}
					else if (description.Contains("*")) {
						uint indexB = encodedIndices[1];
						uint indexA = encodedIndices[0];
						m_controller.SetToBinaryUpdateOption(new Multiplication(), indexA, indexB);
					}
				}
				else {
					return;
				}
			}
			catch (Exception ex) {
				MessageBox.Show("Failed to set update option. Error given was: " + ex.Message, "Failed to change update option", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			OnUpdateOptionChanged();
		}

		/// <summary>
		/// No action is taken here; this handler fills the fourth handler slot passed to
		/// BuildDeviceMenuWithAverages.
		/// </summary>
		private void menu_Channel_Click(object sender, System.EventArgs e) {
		}

		private void menu_CopyToClipboard_Semicolon_Click(object sender, EventArgs e) {
			// The clipboard copies differ only in the separator passed to the view model: a
			// semicolon or a tab.
			m_controller.CopyToClipBoard(";");
		}

		private void menu_CopyToClipboard_Tab_Click(object sender, EventArgs e) {
			m_controller.CopyToClipBoard("\t");
		}


		/// <summary>
		/// Rebuilds the Calculate submenus from traces whose index is lower than this trace's
		/// number. Difference and quotient items are made for every ordered pair of different
		/// traces whose data has the same runtime type. Absorbance and transmission items are made
		/// for the pairs whose first trace is a spectrum, and derivative items for traces that are
		/// not empty and not functions.
		/// </summary>
		private void SetupMenu_Calculate() {
			menu_CalcDiff.DropDown.Items.Clear();
			menu_CalcQuotient.DropDown.Items.Clear();
			menu_CalcAbsorbance.DropDown.Items.Clear();
			menu_CalcTransmission.DropDown.Items.Clear();
			menu_CalcDerivative.DropDown.Items.Clear();
			// The collection stays locked through both the counting pass and the building pass, so
			// the array sizes and the items match; the finally block unlocks it even if an
			// exception is thrown.
			m_traces.Lock();
			try {
				//getting existing traces for difference meadows
				int allNumber = 0;
				int absorbanceNumber = 0;
				// Indices run from this trace's number minus one down to zero, so traces with a
				// higher number are never offered as inputs.
				int iFor = (int)m_controller.Number - 1;
				while (iFor >= 0) {
					int iForInt = (int)m_controller.Number - 1;
					while (iForInt >= 0) {
						// Counts ordered pairs: with this trace at number 3 and traces 0, 1 and 2
						// of the same data type, there are 3 × 2 = 6 pairs, so 6 difference and 6
						// quotient items.
						if (iForInt != iFor && m_traces[iFor].data.GetType() == m_traces[iForInt].data.GetType()) {
							allNumber += 1;
							// Absorbance and transmission are counted only when the first trace of
							// the pair is a spectrum.
							if (m_traces[iFor].TypeOfTrace == TraceType.Spectrum) {
								absorbanceNumber += 1;
							}
						}
						iForInt -= 1;
					}
					iFor -= 1;
				}
				//getting existing traces for derivative meadows
				int derivativeNumber = 0;
				int iFor2 = (int)m_controller.Number - 1;
				while (iFor2 >= 0) {
					// Empty traces and function traces are left out of the derivative list.
					if (!m_traces[iFor2].Empty && !m_traces[iFor2].IsFunction) {
						derivativeNumber += 1;
					}
					iFor2 -= 1;
				}
				//building difference menu
				if (allNumber > 0) {
					ToolStripMenuItem[] differenceMenuPosA = new ToolStripMenuItem[allNumber];
					ToolStripMenuItem[] differenceMenuPosB = new ToolStripMenuItem[allNumber];
					ToolStripMenuItem[] absorbanceMenu = new ToolStripMenuItem[absorbanceNumber];
					ToolStripMenuItem[] transmissionMenu = new ToolStripMenuItem[absorbanceNumber];
					int allCurrent = 0;
					int absorbanceCurrent = 0;
					// The building loops walk the indices in the same order as the counting loops,
					// so every array slot is filled; with number 3 the pairs come out as (2,1),
					// (2,0), (1,2), (1,0), (0,2), (0,1).
					int iFor3 = (int)m_controller.Number - 1;
					while (iFor3 >= 0) {
						string letterFor = Trace.GetLetterStringFromIndex((uint)iFor3, m_displayView);
						int iForInt = (int)m_controller.Number - 1;
						while (iForInt >= 0) {
							if (iForInt != iFor3 && m_traces[iFor3].data.GetType() == m_traces[iForInt].data.GetType()) {
								string letterForInt = Trace.GetLetterStringFromIndex((uint)iForInt, m_displayView);
								 // the difference actually calculates the difference (A-B)
								ToolStripMenuItem calcDifference = new ToolStripMenuItem(letterFor + "-" + letterForInt, null, menu_dq_Click);
								// The first index of the Tag is A and the second is B, matching
								// how menu_dq_Click reads encodedIndices[0] and [1].
								calcDifference.Tag = new uint[]{ (uint) iFor3,(uint) iForInt };
								differenceMenuPosA[allCurrent] = calcDifference;
								
								ToolStripMenuItem quotient = new ToolStripMenuItem(letterFor + "/" + letterForInt, null, menu_dq_Click);
								quotient.Tag = new uint[] { (uint)iFor3, (uint)iForInt };
								differenceMenuPosB[allCurrent] = quotient;
								allCurrent += 1;
								if (m_traces[iFor3].TypeOfTrace == TraceType.Spectrum) {
									ToolStripMenuItem calcAbsorbance = new ToolStripMenuItem("-Log10(" + letterFor + "/" + letterForInt + ")", null, menu_dq_Click);
									calcAbsorbance.Tag = new uint[] { (uint)iFor3, (uint)iForInt };
									absorbanceMenu[absorbanceCurrent] = calcAbsorbance;
									ToolStripMenuItem calcTransmission = new ToolStripMenuItem(letterFor + "/" + letterForInt + " [%]", null, menu_dq_Click);
									calcTransmission.Tag = new uint[] { (uint)iFor3, (uint)iForInt };
									transmissionMenu[absorbanceCurrent] = calcTransmission;
									calcAbsorbance.ToolTipText = "Absorbance with Trace " + letterFor
										+ " as Sample and Trace " + letterForInt + " as Background";
									calcTransmission.ToolTipText = "Transmission with Trace " + letterFor
										+ " as Sample and Trace " + letterForInt + " as Background";
									absorbanceCurrent += 1;
								}
							}
							iForInt -= 1;
						}
						iFor3 -= 1;
					}
					if (allNumber > 0) {
						menu_CalcDiff.DropDown.Items.AddRange(differenceMenuPosA);
						menu_CalcQuotient.DropDown.Items.AddRange(differenceMenuPosB);
					}
					if (absorbanceNumber > 0) {
						menu_CalcAbsorbance.DropDown.Items.AddRange(absorbanceMenu);
						menu_CalcTransmission.DropDown.Items.AddRange(transmissionMenu);
					}
				}
				if (derivativeNumber > 0) {
					ToolStripMenuItem[] derivativeMenu = new ToolStripMenuItem[derivativeNumber];
					int derivativeCurrent = 0;
					int iFor4 = (int)m_controller.Number - 1;
					while (iFor4 >= 0) {
						if (!m_traces[iFor4].Empty && !m_traces[iFor4].IsFunction) {
							string traceLetter = "Trace " + Trace.GetLetterStringFromIndex((uint)iFor4, m_displayView);
							ToolStripMenuItem derivative = new ToolStripMenuItem(traceLetter, null, menu_derivative_Click);
							// A derivative item's Tag is a single uint index, not an array, and
							// its clicks go to menu_derivative_Click.
							derivative.Tag = (uint)iFor4;
							derivative.ToolTipText = "Derivative of " + traceLetter;
							derivativeMenu[derivativeCurrent] = derivative;
							derivativeCurrent += 1;
						}
						iFor4 -= 1;
					}
					menu_CalcDerivative.DropDown.Items.AddRange(derivativeMenu);
				}
				// A submenu with nothing to offer is hidden rather than shown empty.
				menu_CalcDiff.Visible = allNumber > 0;
				menu_CalcQuotient.Visible = allNumber > 0;
				menu_CalcAbsorbance.Visible = absorbanceNumber > 0;
				menu_CalcTransmission.Visible = absorbanceNumber > 0;
				menu_CalcDerivative.Visible = derivativeNumber > 0;
			}
			finally {
				m_traces.Unlock();
			}
		}

		/// <summary>
		/// Fills Copy From with one item per other trace in the collection, in index order, with
		/// the trace index as a uint Tag. With fewer than two traces the submenu stays empty.
		/// </summary>
		private void SetupMenu_CopyFrom() {
			menu_Copy.DropDown.Items.Clear();
			if (m_traces.Number > 1) {
				// The array has one slot fewer than the trace count, because this trace's own
				// index is skipped.
				ToolStripItem[] traceMenuItems = new ToolStripItem[m_traces.Number - 1];
				int idex = 0;
				uint i = 0;
				while (i < m_traces.Number) {
					if (i != m_controller.Number) {
						ToolStripMenuItem toolStrip = new ToolStripMenuItem("Trace " + Trace.GetLetterStringFromIndex(i, m_displayView), null, new System.EventHandler(menu_copyTrace_Click));
						toolStrip.Tag = i;
						traceMenuItems[idex] = toolStrip;
						idex += 1;
					}
					i += 1;
				}
				menu_Copy.DropDown.Items.AddRange(traceMenuItems);
			}
		}

		/// <summary>
		/// Fills the Average submenu with per-device entries and sets the check marks from the
		/// trace's current update option. It is hidden entirely when averaging is disabled.
		/// </summary>
		private void SetupMenu_Average() {
			if (!m_controller.EnableAverage) {
				menu_Average.Visible = false;
				return;
			}
			menu_Average.Visible = true;
			// The handler order (numbered average, None, custom average, channel) is the order
			// BuildDeviceMenuWithAverages receives them in.
			EventHandler[] tags = new EventHandler[] {
				new EventHandler(menu_AverageNumber_Click),
				new EventHandler(menu_None_Click),
				new EventHandler(menu_AverageCustom_Click),
				new EventHandler(menu_Channel_Click)
			};
			IDeviceManagerWithPlugins devMan = GlobalData.DeviceManager();
			// With no spectrum device the submenu and both caches are emptied, so they are rebuilt
			// when a device appears.
			if (devMan.SpectrumDeviceNum < 1) {
				if (menu_Average.DropDownItems != null && menu_Average.DropDownItems.Count > 0) {
					menu_Average.DropDownItems.Clear();
					this.menu_average_Elements_InterferogramView = new ToolStripMenuItem[0];
					this.menu_average_Elements_SpectrumView = new ToolStripMenuItem[0];
				}
			}
			else {
				// When envelope mode is enabled the interferogram devices are listed; otherwise
				// the spectrum devices are listed.
				if (m_controller.EnvelopeEnabled) {
					ISpectrumDevice[] interferometerDevices = m_controller.ListAllInterferogramDevices();
					// The cached items are rebuilt only when the device count changes; with the
					// same count the existing items are reused.
					if (this.menu_average_Elements_InterferogramView.Length != interferometerDevices.Length) {
						this.menu_average_Elements_InterferogramView = TraceLabelControlViewModel.BuildDeviceMenuWithAverages(interferometerDevices, tags);
					}
					menu_Average.DropDown.Items.Clear();
					ToolStripMenuItem[] interferometers = this.menu_average_Elements_InterferogramView;
					menu_Average.DropDown.Items.AddRange(interferometers);
				}
				else {
					if (this.menu_average_Elements_SpectrumView.Length != devMan.SpectrumDeviceNum) {
						this.menu_average_Elements_SpectrumView = TraceLabelControlViewModel.BuildDeviceMenuWithAverages(m_controller.ListAllSpectrumDevices(), tags);
					}
					menu_Average.DropDown.Items.Clear();
					ToolStripMenuItem[] spectrumDevices = this.menu_average_Elements_SpectrumView;
					menu_Average.DropDown.Items.AddRange(spectrumDevices);
				}
			}
			// Average and Average and Fix share the AverageFromDevice option and differ only in
			// AutoFix: this menu is checked when AutoFix is false.
			AverageFromDevice update = m_controller.Trace.GetUpdateOption() as AverageFromDevice;
			if (null == update) {
				menu_Average.Checked = false;
				foreach (ToolStripItem item in menu_Average.DropDownItems) {
					ToolStripMenuItem check = item as ToolStripMenuItem;
					if (null != check) {
						check.Checked = false;
					}
				}
			}
			else {
				menu_Average.Checked = !update.AutoFix;
				foreach (ToolStripItem item in menu_Average.DropDownItems) {
					ToolStripMenuItem check = item as ToolStripMenuItem;
					if (null != check) {
						var TagString = check.Tag as string;
						// A device item is checked when its string Tag equals the serial being
						// averaged; numbered items, whose Tags are not strings, end up unchecked.
						if (null != TagString && TagString.Equals(update.Serial))
							check.Checked = true;
						else
							check.Checked = false;
					}
				}
			}
			return;
		}

		/// <summary>
		/// Mirrors SetupMenu_Average for the Average and Fix submenu, using its own caches and the
		/// AndFix click handlers.
		/// </summary>
		private void Setupmenu_AverageAndFix() {
			if (!m_controller.EnableAverage) {
				menu_AverageAndFix.Visible = false;
				return;
			}
			menu_AverageAndFix.Visible = true;
			EventHandler[] tags = new EventHandler[] {
				new EventHandler(menu_AverageAndFixNumber_Click),
				new EventHandler(menu_None_Click),
				new EventHandler(menu_AverageAndFixCustom_Click),
				new EventHandler(menu_Channel_Click)
			};
			IDeviceManagerWithPlugins devMan = GlobalData.DeviceManager();
			if (devMan.SpectrumDeviceNum < 1) {
				if (menu_AverageAndFix.DropDownItems != null && menu_AverageAndFix.DropDownItems.Count > 0) {
					menu_AverageAndFix.DropDownItems.Clear();
					this.menu_AverageAndFix_Elements_InterferogramView = new ToolStripMenuItem[0];
					this.menu_AverageAndFix_Elements_SpectrumView = new ToolStripMenuItem[0];
				}
			}
			else {
				if (m_controller.EnvelopeEnabled) {
					ISpectrumDevice[] interferometerDevices = m_controller.ListAllInterferogramDevices();
					if (this.menu_AverageAndFix_Elements_InterferogramView.Length != interferometerDevices.Length) {
						this.menu_AverageAndFix_Elements_InterferogramView = TraceLabelControlViewModel.BuildDeviceMenuWithAverages(interferometerDevices, tags);

					}
					menu_AverageAndFix.DropDown.Items.Clear();
					ToolStripMenuItem[] interferometers = this.menu_AverageAndFix_Elements_InterferogramView;
					menu_AverageAndFix.DropDown.Items.AddRange(interferometers);
				}
				else {
					if (this.menu_AverageAndFix_Elements_SpectrumView.Length != devMan.SpectrumDeviceNum) {
						this.menu_AverageAndFix_Elements_SpectrumView = TraceLabelControlViewModel.BuildDeviceMenuWithAverages(m_controller.ListAllSpectrumDevices(), tags);

					}
					menu_AverageAndFix.DropDown.Items.Clear();
					ToolStripMenuItem[] spectrumDevices = this.menu_AverageAndFix_Elements_SpectrumView;
					menu_AverageAndFix.DropDown.Items.AddRange(spectrumDevices);
				}
			}
			AverageFromDevice update = m_controller.Trace.GetUpdateOption() as AverageFromDevice;
			if (null == update) {
				menu_AverageAndFix.Checked = false;
				foreach (ToolStripItem item in menu_AverageAndFix.DropDownItems) {
					ToolStripMenuItem check = item as ToolStripMenuItem;
					if (null != check) {
						check.Checked = false;
					}
				}
			}
			else {
				// Checked when the trace averages with AutoFix set, which is the opposite
				// condition from SetupMenu_Average.
				menu_AverageAndFix.Checked = update.AutoFix;
				foreach (ToolStripItem item in menu_AverageAndFix.DropDownItems) {
					ToolStripMenuItem check = item as ToolStripMenuItem;
					if (null != check) {
						var TagString = check.Tag as string;
						if (null != TagString && TagString.Equals(update.Serial))
							check.Checked = true;
						else
							check.Checked = false;
					}
				}
			}
			return;
		}

		/// <summary>
		/// Enables the Detector submenu only when there is more than one spectrum device, or the
		/// active device has more than one channel. It then lists the devices for the current view
		/// and checks the item matching the trace's update source.
		/// </summary>
		private void SetupMenu_Source() {
			IDeviceManagerWithPlugins devMan = GlobalData.DeviceManager();
			UserExperienceLevel userExp = GlobalData.UserSettings().UserExperienceLevel;
			if (devMan.SpectrumDeviceNum > 1 || devMan.ActiveDeviceChannelNum > 1) {
				menu_Source.Enabled = true;
				// The experience level is kept as a number, and only the Service level lets items
				// whose text contains "REF" appear.
				long elements = (int)userExp;
				// Spectrum views rebuild their items on every call, using the basic builder at the
				// Basic level. Envelope mode and the two interferogram views use the interferogram
				// list, which is cached and rebuilt only when the device count changes.
				if (!m_controller.EnvelopeEnabled && m_displayView != DisplayView.Interferogram && m_displayView != DisplayView.RawInterferogram)
				{
					var vm = m_controller;
					switch (userExp) {
						case UserExperienceLevel.Basic:
							menu_source_Elements_SpectrumView = TraceLabelControlViewModel.BuildDeviceMenuSpectrumBasic(vm.ListAllSpectrumDevices(), menu_Source_Click);
							break;
						default:
							menu_source_Elements_SpectrumView = TraceLabelControlViewModel.BuildDeviceMenuSpectrum(vm.ListAllSpectrumDevices(), menu_Source_Click);
							break;
					}
					menu_Source.DropDown.Items.Clear();
					ToolStripMenuItem[] spectrumDevices = menu_source_Elements_SpectrumView;
					foreach (var dev in spectrumDevices) {
						if (null != dev) {
							if (elements != (int)UserExperienceLevel.Service && dev.Text.Contains("REF")) continue;
							menu_Source.DropDown.Items.Add(dev);
						}
					}
				}
				else {
					ISpectrumDevice[] interferometerDevices = m_controller.ListAllInterferogramDevices();
					if (menu_source_Elements_InterferogramView.Length != interferometerDevices.Length) {
						menu_source_Elements_InterferogramView = TraceLabelControlViewModel.BuildDeviceMenuInterferogram(interferometerDevices, menu_Source_Click);
					}
					menu_Source.DropDown.Items.Clear();
					var interferometers = menu_source_Elements_InterferogramView;
					foreach (var dev in interferometers) {
						if (null != dev) {
							if (elements != (int)UserExperienceLevel.Service && dev.Text.Contains("REF")) continue;
							menu_Source.DropDown.Items.Add(dev);
						}
					}
				}
			}
			else {
				// When there is nothing to choose from, the submenu and both caches are cleared
				// and the item is disabled.
				if (menu_Source.DropDownItems != null && menu_Source.DropDownItems.Count > 0) {
					menu_Source.DropDownItems.Clear();
					this.menu_source_Elements_InterferogramView = new ToolStripMenuItem[0];
					this.menu_source_Elements_SpectrumView = new ToolStripMenuItem[0];
				}
				menu_Source.Enabled = false;
			}
			// A fixed trace is not following any source, so none of the items is checked.
			Fix updateFix = m_controller.Trace.GetUpdateOption() as Fix;
			if (null != updateFix) {
				foreach (ToolStripItem item in menu_Source.DropDownItems) {
					ToolStripMenuItem check = item as ToolStripMenuItem;
					if (null != check) {
						check.Checked = false;
					}
				}
			}
			else {
				foreach (ToolStripItem item in menu_Source.DropDownItems) {
					Source test = m_traces[m_controller.Number].UpdateSource;
					ToolStripMenuItem check = item as ToolStripMenuItem;
					if (null != check) {
						string TagString = check.Tag as string;
						// Tags have the form "serial channelIndex", for example "S1 2", which is
						// the same format GetSelectedSourceParameters splits.
						if (null != TagString && TagString.Equals(string.Format("{0} {1}", test.Serial, test.ChannelIndex)))
							check.Checked = true;
						else
							check.Checked = false;
					}
				}
			}
		}

		private void TraceLabelControl_MouseDown(object sender, MouseEventArgs e) {
			Point currentClickPos = e.Location;
			// The press position is the reference point for measuring a drag in MouseMove.
			m_lastMouseDownPosition = currentClickPos;
		}

		private void TraceLabelControl_MouseMove(object sender, MouseEventArgs e) {
			// A drag starts at most once, and only while the left button is held, until
			// StopDragAndDrop clears the flag.
			if (!m_inDragAndDrop && MouseButtons.Left == e.Button) {
				Point currentClickPos = e.Location;
				// Only horizontal movement counts: pressing at x = 10 and moving to x = 45 gives
				// 35, which is over 30 and starts the drag.
				if (GetDraggedDistance(currentClickPos) > 30) {
					m_inDragAndDrop = true;
					OnDragBegin?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
				}
			}
		}

		private double GetDraggedDistance(Point p1) {
			// Vertical movement is ignored; only the X distance from the last press is returned.
			double distance = Math.Abs(p1.X - m_lastMouseDownPosition.X);
			return distance;
		}

		/// <summary>
		/// Fills and outlines the label section to the right of the letter square; with Height 24
		/// the section starts at x = 25.
		/// </summary>
		private void FillWithColor(Color fillColor, Color edgeColor) {
			SolidBrush brushf = null;
			Pen penf = null;
			using(SolidBrush brush = new SolidBrush(fillColor)) {
				brushf = brush;
				using(Pen pen = new Pen(edgeColor, 1)) {
					penf = pen;
					mdcDsp.FillRectangle(brushf, Height + 1, 0, Width, Height);
					// The outline is one pixel smaller than the fill in width and height, so its
					// bottom line falls inside the bitmap.
					mdcDsp.DrawRectangle(penf, Height + 1, 0, Width - 1, Height - 1);
				}
				return;
			}
		}

		// Dispatches handling of custom averaging.
		private void menu_AverageCustom_Click(object sender, EventArgs e) {
			// Opens the average dialog with Fix preset to false.
			SetToCustomAverage(false);
		}

		/// <summary>
		/// Handles a numbered average item; the Tag must be a boxed int average count, and a
		/// negative value would make Convert.ToUInt32 throw OverflowException.
		/// </summary>
		public void menu_AverageNumber_Click(object sender, EventArgs e) {
			ToolStripMenuItem composite = null;
			if (null != sender) {
				composite = sender as ToolStripMenuItem;
			}
			// A source is set up before the average is applied, so the trace has a device to
			// average from.
			UpdateOrSetSourceFromActiveDevice();
			int averageValue = (int)composite.Tag;
			SetAverage(Convert.ToUInt32(averageValue));
		}

		private void menu_AverageAndFixCustom_Click(object sender, EventArgs e) {
			// Opens the average dialog with Fix preset to true.
			SetToCustomAverage(true);
		}

		/// <summary>
		/// Same as menu_AverageNumber_Click but applies the average with the fix flag set.
		/// </summary>
		private void menu_AverageAndFixNumber_Click(object sender, EventArgs e) {
			ToolStripMenuItem composite = null;
			if (null != sender) {
				composite = sender as ToolStripMenuItem;
			}
			UpdateOrSetSourceFromActiveDevice();
			int averageValue = (int)composite.Tag;
			SetAverageAndFix(Convert.ToUInt32(averageValue));
		}

		private void SetAverage(uint number) {
			// False keeps averaging without fixing the result; SetAverageAndFix passes true
			// instead.
			m_controller.SetToAverage(number, false);
			OnUpdateOptionChanged();
		}

		private void SetAverageAndFix(uint number) {
			m_controller.SetToAverage(number, true);
			OnUpdateOptionChanged();
		}

		/// <summary>
		/// Keeps the current source if its device is still known. Otherwise it picks the default
		/// write channel of the active multi-channel device for this view, then channel 0 of an
		/// active CCS device, then channel 0 of any active single-channel device. If none is
		/// active, the source is left as it was.
		/// </summary>
		private void UpdateOrSetSourceFromActiveDevice() {
			if (null != GlobalData.DeviceManager().GetDevice<ISpectrumDevice>(m_controller.GetCurrentSource().Serial)) {
				var s = m_controller.GetCurrentSource();
				m_controller.SetAsSource(s);
			}
			else {
				var osa = GlobalData.DeviceManager().GetActive<IMultipleChannelSpectrumDevice>();
				if (null != osa) {
					var channelId = osa.GetDefaultWriteChannel(m_displayView);
					var rangeString = string.Empty;
					// The wavelength range is read only when the default channel index is inside
					// the channel array; otherwise it stays empty.
					if (channelId < osa.OSAChannels.Length) {
						rangeString = osa.OSAChannels[channelId].GetWavelengthRange();
					}
					var source = new Source(osa.GetSerial(), channelId, osa.GetChannelIdentifier(channelId), rangeString);
					m_controller.SetAsSource(source);
				}
				else {
					var ccs = GlobalData.DeviceManager().GetActive<CCS>();
					if (null != ccs) {
						m_controller.SetAsSource(new Source(ccs.GetSerial(), 0, ccs.GetChannelIdentifier(0),string.Empty));
					}
					else {
						var cdi = GlobalData.DeviceManager().GetActive<ISingleChannelSpectrumDevice>();
						if (null != cdi) {
							m_controller.SetAsSource(new Source(cdi.GetSerial(), 0, cdi.GetChannelIdentifier(0),string.Empty));
						}
					}
				}
			}
		}

		/// <summary>
		/// Called by the math window controller when it sets a new update option.
		/// </summary>
		private void OnUserChangedUpdateOption(object sender, EventArgs e) {
			OnUpdateOptionChanged();
		}

		#region Implementation of IUpdateOption Members


		/// <summary>
		/// Every update-option change goes through here: the tooltip is refreshed, the label
		/// repainted, and the host told which trace number changed.
		/// </summary>
		private void OnUpdateOptionChanged() {
			m_controller.UpdateTooltip();
			Invalidate();
			OnTraceUpdateOptionChange?.Invoke(this, new TraceChangeEventArgs(m_controller.Number));
		}

		#endregion



		/// <summary> Relays the information window that some property has changed. </summary>
		private void SpecInfoWindow_PropertyChanged(object sender, TraceChangeEventArgs e) {
			// The original sender is passed on, so subscribers receive the info window's view
			// model rather than this control.
			OnTracePropertyChanged?.Invoke(sender, e);
		}



		#region member variables

		/// <summary>
		/// Owns the tooltip and the context menu and disposes them in DisposeManaged.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private ToolStripMenuItem menu_Copy;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem menu_name;
		private ToolStripMenuItem settingsToolStripMenuItem;
		private ToolStripMenuItem revertInstrumentToTheseSettingsToolStripMenuItem;
		private ToolStripMenuItem menu_Average;
		private ToolStripMenuItem menu_AverageNone;
		private ToolStripMenuItem menu_AverageAndFix;
		private ToolStripMenuItem menu_AverageAndFixNone;
		private ToolStripMenuItem menu_CopyToClipboard;
		private ToolStripMenuItem menu_CopyToClipboard_Semicolon;
		private ToolStripMenuItem menu_CopyToClipboard_Tab;
		private ToolStripMenuItem menu_Remove;
		/// <summary>
		/// Cached device submenu items per menu and view type; the SetupMenu methods rebuild them
		/// when their length differs from the current device count.
		/// </summary>
		private ToolStripMenuItem[] menu_source_Elements_InterferogramView;
		private ToolStripMenuItem[] menu_source_Elements_SpectrumView;
		private ToolStripMenuItem[] menu_write_Elements_InterferogramView;
		private ToolStripMenuItem[] menu_write_Elements_SpectrumView;
		private ToolStripMenuItem[] menu_average_Elements_InterferogramView;
		private ToolStripMenuItem[] menu_average_Elements_SpectrumView;
		private ToolStripMenuItem[] menu_AverageAndFix_Elements_InterferogramView;
		private ToolStripMenuItem[] menu_AverageAndFix_Elements_SpectrumView;
		/// <summary>
		/// Off-screen buffer recreated on every non-empty Resize; Paint draws into it through
		/// mdcDsp.
		/// </summary>
		private Bitmap bmpDsp;
		/// <summary>
		/// Graphics for bmpDsp; null until the first Resize, which PreferredWidth checks for.
		/// </summary>
		private Graphics mdcDsp;
		/// <summary>
		/// Null until the first ShowTraceMenu call; CreateMenuItems uses the null check to build it
		/// only once.
		/// </summary>
		private ContextMenuStrip menu;
		private ToolStripMenuItem menu_Write;
		private ToolStripMenuItem menu_Fix;
		private ToolStripMenuItem menu_Calculate;
		private ToolStripMenuItem menu_Source;
		private ToolStripMenuItem menu_CalcDiff;
		private ToolStripMenuItem menu_CalcQuotient;
		private ToolStripMenuItem menu_CalcTransmission;
		private ToolStripMenuItem menu_CalcAbsorbance;
		private ToolStripMenuItem menu_CalcDerivative;
		private ToolStripMenuItem menu_CalcOther;
		private ToolStripMenuItem menu_Min;
		private ToolStripMenuItem menu_Max;
		private ToolStripMenuItem menu_Envelope;
		private ToolStripMenuItem menu_Info;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem menu_ChangeColor;
		private ToolStripMenuItem menu_Clear;
		private ToolStripMenuItem menu_ClearOnlyThis;
		private ToolStripMenuItem menu_ClearAllButThis;
		private ToolStripMenuItem menu_ClearAll;
		private ToolStripMenuItem menu_Show;
		private ToolStripMenuItem menu_ShowOnlyThis;
		private ToolStripMenuItem menu_ShowAllButThis;
		private ToolStripMenuItem menu_ShowAll;
		private ToolStripMenuItem menu_Save;
		private ToolStripMenuItem menu_SaveAll;
		private ToolStripMenuItem menu_SaveAllVisible;
		private ToolStripMenuItem menu_SaveOnlyThis;
		private ToolStripMenuItem menu_Active;
		private ToolStripMenuItem menu_Load;
		private ToolStripMenuItem menu_Axis;
		private ToolTip toolTip;
		/// <summary>
		/// The traces of the bound view, set by SetData; the menu setup code indexes it by trace
		/// number.
		/// </summary>
		private ITraceCollection m_traces;
		private IDataCollection m_data;
		private DisplayView m_displayView;
		/// <summary>
		/// Info window view models per view; entries are added by ShowInfoWindow and removed by
		/// TraceInfoWindowClosing.
		/// </summary>
		private Dictionary<DisplayView, TraceInfoWindowViewModel> m_traceInfoWindowController;
		/// <summary>
		/// Math windows per view; entries are added by ShowCustomUpdateDialog and removed by
		/// OnAdvancedMathWindowClosing.
		/// </summary>
		private Dictionary<DisplayView, IAdvancedMathWindow> m_advancedMathWindow;
		/// <summary>
		/// Created in SetData and replaced on each later call; most handlers use it without a null
		/// check.
		/// </summary>
		private TraceLabelControlViewModel m_controller;
		private InstrumentQuickSetController m_quickSet;
		/// <summary>
		/// Created on the first paint with the screen DPI of that moment, then reused.
		/// </summary>
		private TraceLabelDisplayController m_displayController;
		/// <summary>
		/// Set when a drag starts and cleared by StopDragAndDrop, so OnDragBegin fires once per
		/// drag.
		/// </summary>
		private bool m_inDragAndDrop;
		private Point m_lastMouseDownPosition;
		private UserExperienceLevel userExp;
		/// <summary>
		/// Set by menu_None_Click for exactly one menu_Write_Click call, so that call never
		/// switches the trace to Fix.
		/// </summary>
		private bool m_averageNone;
		/// <summary>
		/// The same font is used for drawing the label in Paint and measuring it in PreferredWidth.
		/// </summary>
		private Font m_TraceLabelTextFont;

		#endregion

	}
}
