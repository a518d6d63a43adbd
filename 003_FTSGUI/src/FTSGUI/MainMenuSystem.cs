/*
 * Builds a two-level touch-screen menu bar as a UserControl. It has one top strip of category
 * buttons and nine second-level strips of larger buttons, all created in code and sized from the
 * screen DPI in the user settings. The constructor runs InitializeComponent, which creates every
 * item, loads button images from this type's resources, wires the handlers this class owns, and
 * lists the buttons to disable during a sweep. SetMainMenuToolbar, given a category button as
 * sender, hides the strip shown before and shows the matching one, keeping track of them in
 * m_curToolStrip and m_curToolStripButton. Most click handlers only forward to public events. The
 * File actions also rebuild a recent-files drop-down from the application history.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using FTSUserInterface;
using FTSUserInterface.Settings;
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs;
using FTSUserInterface.MainWindow;
using FTSUserInterface.Network;
using System.Collections.Generic;
using System.Linq;

namespace FTSGUI
{
	/// <summary>
	/// A UserControl that exposes every strip, button and separator as a public field, so owning
	/// code can read or change them directly. The state shared between methods is the current strip
	/// and button pair, the owner form and file-load interface assigned from outside, and three
	/// lazily loaded icons that SetButtonTo must never dispose. Apart from the Dispose override,
	/// the only public methods are small state setters, size helpers, SetupOverlay and the
	/// recent-list rebuild.
	/// </summary>
	class MainMenuSystem : UserControl
	{
		/// <summary>
		/// Assigned from outside. tsbLoad_Click and the recent-file item handler both call
		/// LoadTraceFromFile on it with no null check, so it must be set before either Load action
		/// is clicked. Otherwise the click throws a NullReferenceException inside the handler.
		/// </summary>
		public FTSUserInterface.MainWindow.ITraceFileIOInterface     m_fileLoadUI = null;
		/// <summary>
		/// Owner window handed to the About dialog, the update check and the unit conversion
		/// controller. It is null until outside code assigns it, and each handler reads whatever
		/// value it holds at click time rather than a copy taken at construction.
		/// </summary>
		public System.Windows.Forms.Form        m_owner            = null;

		/// <summary>
		/// Events in this block that this class raises come from the private click handlers further
		/// down. Each handler tests the event for null first, so a click with no subscriber does
		/// nothing. Each handler passes the clicked button on as sender, together with the
		/// EventArgs it received unchanged.
		/// </summary>
		public event EventHandler OnShowSetupDialog      = null;        /** Called when the Settings button is pressed. */
		public event EventHandler OnExpandMenus          = null;
		public event EventHandler OnToggleFullScreen     = null;        /** Called when the Full Screen button is pressed. */
		public event EventHandler OnSaveActiveTrace      = null;        /** Called when the Save button is pressed. */
		public event EventHandler OnExportActiveTrace    = null;        /** Called when the Export button is pressed. */
		public event EventHandler OnSaveAllTraces        = null;        /** Called when the Save All button is pressed. */
		public event EventHandler OnSaveAllVisibleTraces = null;        /** Called when the Save All Visible button is pressed. */
		public event EventHandler OnClearAllTraces       = null;
		public event EventHandler OnResetAllTraces       = null;
		public event EventHandler OnPrintScreen          = null;
		public event EventHandler SaveScreenShot         = null;
		public event EventHandler OnShowReplayDialog     = null;
		public event EventHandler OnAutoSave             = null;    /** Called when user request Autosave dialog. */
		
		/// <summary>
		/// Create a new instance
		/// </summary>
		public MainMenuSystem()
		{
			// Construction is guarded so that a failure anywhere in building the strips does not
			// leave a half-built control holding resources.
			try
			{
				InitializeComponent();
			}
			catch
			{
				// Dispose releases whatever the control already owns at the point of failure,
				// including child controls added so far, before the exception leaves the
				// constructor.
				Dispose();
				// A bare throw rethrows the original exception with its stack trace intact, so the
				// caller sees where construction actually failed.
				throw;
			}
		}

        /// <summary>
        /// Puts tsbRepeat into its start state: the text 'Repeat', the Ctrl+R tooltip and the
        /// cached start icon. SetButtonTo compares the text first, so a call while the button
        /// already reads 'Repeat' changes nothing. Switching from 'Sto&amp;p' swaps the text,
        /// tooltip and image together and leaves the stop icon undisposed, because it is one of the
        /// three cached images.
        /// </summary>
        public void SetTSBRepeatToStartButton()
        {
            string expectedText = "Repeat";
            string expectedToolTip = "Start repeated measurements (Ctrl+R)";
            FTSUserInterface.Controls.TouchScreenMenuButton button = this.tsbRepeat;
            SetButtonTo(button, expectedText, expectedToolTip, GetStartRepeatIcon());
        }

        public void SetTSBRepeatToStopButton()
        {
            // The '&' marks P as the access key and is not drawn. The text compare in SetButtonTo
            // still sees 'Sto&p' and 'Repeat' as different strings and performs the swap. The stop
            // image comes from GetStopIcon and is the same object that SetTSBSingleToCancelButton
            // uses, so both buttons can show it at once.
            string expectedText = "Sto&p";
            string expectedToolTip = "Stop repeated measurements";
            FTSUserInterface.Controls.TouchScreenMenuButton button = this.tsbRepeat;
            SetButtonTo(button, expectedText, expectedToolTip, GetStopIcon());
        }

        /// <summary>
        /// Restores tsbSingle to its acquisition-start state with the cached single icon. As with
        /// the repeat button, nothing happens when the text already reads 'Single', so calling this
        /// repeatedly is harmless.
        /// </summary>
        public void SetTSBSingleToStartButton()
        {
            string expectedText = "Single";
            string expectedToolTip = "Acquire a single spectrum (Ctrl+N)";
            FTSUserInterface.Controls.TouchScreenMenuButton button = this.tsbSingle;
            SetButtonTo(button, expectedText, expectedToolTip, GetStartSingleIcon());
        }

        public void SetTSBSingleToCancelButton()
        {
            // '&Cancel' gives C as the access key. This state shares the stop icon with the repeat
            // button's stop state. When either button later switches back, SetButtonTo recognises
            // the shared image as cached and does not dispose it.
            string expectedText = "&Cancel";
            string expectedToolTip = "Cancel single measurement";
            FTSUserInterface.Controls.TouchScreenMenuButton button = this.tsbSingle;
            SetButtonTo(button, expectedText, expectedToolTip, GetStopIcon());
        }

        public void SetTSBAutoSetupToStartButton()
        {
            // Uses the overload that takes a resource name, so 'AutoSetup_32' is loaded only if
            // the current text differs from 'Auto\r\nSetup'. SetupControls already gives
            // tsbRunAutoSetup exactly that text, so a call straight after construction leaves the
            // button and its image untouched.
            SetButtonTo(this.tsbRunAutoSetup, "Auto\r\nSetup", "Automatically Adjusts the Device Settings", "AutoSetup_32");
        }

		public void RebuildRecentFileListMenu()
		{
			// A public wrapper so outside code can rebuild the Load drop-down from the current
			// application history. The five-entry limit and the empty-history case are handled
			// inside Update_QuickLoadRecentSpectrumFilesMenu.
			Update_QuickLoadRecentSpectrumFilesMenu();
		}

        /// <summary>
        /// Enables or disables the save and export group as one unit. All four buttons start
        /// disabled in SetupControls, so none of them can be clicked until this is called with
        /// true. Load, Auto Save, Replay, Save Image, Print and Script are not touched by this
        /// switch.
        /// </summary>
        public void EnableFileSaving(bool enable)
        {
            tsbSaveSingleTrace.Enabled    = enable;
            tsbExportSingleTrace.Enabled  = enable;
            tsbSaveAll.Enabled            = enable;
            tsbSaveAllVisible.Enabled     = enable;
        }

        public double TopLevelMenuHeight()
        {
            // Scales a base of 24 by the ratio of the user's ScreenDPI to the default DPI. The
            // multiplication happens in double, so nothing is lost before the division. Example:
            // with ScreenDPI at 1.5 times DefaultScreenDPI the result is 36.0, and at equal DPI it
            // is 24.0. The value is returned unrounded, so any rounding is left to the caller.
            var menuSizeAtDefaultDPI = (GlobalData.UserSettings().ScreenDPI * 24.0);
            var menuHeight = menuSizeAtDefaultDPI / RalleLin.SoftwareSettings.DefaultScreenDPI;
            return menuHeight;
        }

        public System.Drawing.Size SecondLevelMenuSize()
        {
            // Same DPI ratio with a base of 63. The int cast truncates, and the one value is used
            // for both width and height of a square size. Example: a ratio of 1.5 gives 94.5, cast
            // to 94, returned as Size(94, 94); a ratio of 1.25 gives 78.75, which becomes 78.
            var secondMenuSizeAtDefaultDPI = (GlobalData.UserSettings().ScreenDPI * 63.0);
            var secondMenuHeight = (int)(secondMenuSizeAtDefaultDPI / RalleLin.SoftwareSettings.DefaultScreenDPI);
            return new System.Drawing.Size(secondMenuHeight, secondMenuHeight);
        }

		#region ComponentDesigner
		/// <summary>
		/// The attribute lets this method observe corrupted-state exceptions under the .NET
		/// Framework policy; the body itself only has try/finally. When called with disposing true,
		/// the component container is disposed if it exists. On the finalizer path, only the base
		/// implementation runs.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// components starts as null, and only a non-null container is disposed.
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				// The finally block ensures that Control.Dispose, which also disposes child
				// controls such as the strips, runs even if disposing the container throws.
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Builds the whole control between one SuspendLayout and ResumeLayout pair. The order
		/// matters. SetupControls must create the items before SetupIcons assigns their images and
		/// SetupConnections subscribes their events. buttonsToDisableDuringSweep is built last, so
		/// its five entries refer to the created buttons rather than to still-null fields.
		/// ResumeLayout(false) resumes without forcing an immediate layout pass.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            SetupControls();
            SetupIcons();
            SetupConnections();
            buttonsToDisableDuringSweep = new FTSUserInterface.Controls.TouchScreenMenuButton[]
            {
                tsbSetPiezoAlignment,
                tsbRedoPiezoAlignment,
                tsbPowerCalibration,
                tsbWavelengthCalibration,
                tsbMotorCalibration
            };

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "MainMenuSystem";
            this.Size = new System.Drawing.Size(1080, 152);
			this.ResumeLayout(false);
		}

        /// <summary>
        /// Creates every strip and item, then configures them strip by strip. Each strip's layout
        /// stays suspended while items are added and is resumed once at the end. Most buttons take
        /// their size from TouchScreenMenuButton's DefaultSize, WideSize or ExtraWideSize, fed with
        /// the user's ScreenDPI, so they follow that setting. The combo boxes, numeric inputs and
        /// labels use fixed pixel sizes instead.
        /// </summary>
        private void SetupControls()
        {
            // Ten strips are created: tb_MainMenu holds the categories, and the other nine are
            // second-level strips stacked in the same place below it.
            this.tb_MainMenu = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_File = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_Instrument = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_Display = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_Level = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_Marker = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_Analysis = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_Math = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_Spectroscopy = new FTSUserInterface.Controls.ToolStripEx();
            this.tb_Help = new FTSUserInterface.Controls.ToolStripEx();
            // The category buttons and the three right-hand image buttons on tb_MainMenu are plain
            // ToolStripButtons. They get their look from the static TopMenuButtonDisplayStyle
            // helper rather than from being TouchScreenMenuButtons.
            this.tsbFile = new System.Windows.Forms.ToolStripButton();
            this.tsbInstrument = new System.Windows.Forms.ToolStripButton();
            this.tsbDisplay = new System.Windows.Forms.ToolStripButton();
            this.tsbLevel = new System.Windows.Forms.ToolStripButton();
            this.tsbMarker = new System.Windows.Forms.ToolStripButton();
            this.tsbAnalysis = new System.Windows.Forms.ToolStripButton();
            this.tsbMath = new System.Windows.Forms.ToolStripButton();
            this.tsbSpectroscopy = new System.Windows.Forms.ToolStripButton();
            this.tsbSetup = new System.Windows.Forms.ToolStripButton();
            this.tsbHelp = new System.Windows.Forms.ToolStripButton();
            this.tsbCollapseMenu = new System.Windows.Forms.ToolStripButton();
            this.tsbFullScreen = new System.Windows.Forms.ToolStripButton();
            this.tsbThorlabsLogo = new System.Windows.Forms.ToolStripButton();
            // The second-level items are mostly TouchScreenMenuButtons. The exceptions are the
            // split and drop-down buttons that carry sub-lists (tsbLoad holds the recent files),
            // separators kept in fields so their Visible flag can be set, and the numeric input
            // boxes for the axis limits.
            this.tsbSaveSingleTrace = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSaveAll = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSaveAllVisible = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbExportSingleTrace = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbLoad = new System.Windows.Forms.ToolStripSplitButton();
            this.tsbAutoSaveConfig = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbReplay = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSaveImage = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPrint = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbScript = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbRepeat = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSingle = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbConnectDevices = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbViewDeviceDialog = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSingleValueDeviceDialog = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbRunAutoSetup = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbLoadAcquisitionSettings = new System.Windows.Forms.ToolStripSplitButton();
            this.tsbSaveAcquisitionSettings = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.sepDetectorSignal = new System.Windows.Forms.ToolStripSeparator();
            this.tsbDetectorSignal = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPulsedAcquisition = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbCollectBackground = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.sepFreeSpaceAlign = new System.Windows.Forms.ToolStripSeparator();
            this.tsbFreeSpaceAlign = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSetPiezoAlignment = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbRedoPiezoAlignment = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.sepWavelengthCalibration = new System.Windows.Forms.ToolStripSeparator();
            this.tsbWavelengthCalibration = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPowerCalibration = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbMotorCalibration = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbUpdateAvailableNotification = new System.Windows.Forms.ToolStripButton();
            this.cbSplitView = new System.Windows.Forms.ToolStripComboBox();
            this.tslXRange = new System.Windows.Forms.ToolStripLabel();
            this.tsbXMin = new ToolStripNumericInputBox();
            this.tsbXMax = new ToolStripNumericInputBox();
            this.tslXUnit = new System.Windows.Forms.ToolStripLabel();
            this.tsbGetXRangeFromMarkers = new System.Windows.Forms.ToolStripButton();
            this.tsbGetFullXRange = new System.Windows.Forms.ToolStripButton();
            this.tsbTogglePersistence = new System.Windows.Forms.ToolStripButton();
            this.tsbLegend = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbDarkRoomMode = new System.Windows.Forms.ToolStripButton();
            this.cbYRangeOption = new System.Windows.Forms.ToolStripComboBox();
            this.tsbYMin = new ToolStripNumericInputBox();
            this.tsbYMax = new ToolStripNumericInputBox();
            this.refLevelUnitLabel = new System.Windows.Forms.ToolStripLabel();
            this.tsbGetYRangeFromMarkers = new System.Windows.Forms.ToolStripButton();
            this.tsbMarker1 = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbMarker2 = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbMarker3 = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbMarker4 = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPeakFindMovableMarker = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbValleyFindMovableMarker = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbMovableMarkerSearchLeft = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbMovableMarkerSearchRight = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbAddFixedMarker = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbRemoveFixedMarker = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbClearFixedMarkers = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPeakFindMarker = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbValleyFindMarker = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbWavemeter = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbCoherence = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbOSNR = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbORR = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPeakTracking = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbValleyTracking = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbColor = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbCurveFitAnalysis = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPower = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbStatistics = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbTimeSeries = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPassFail = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSpectrumMath = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbUnitConversion = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbCutTrace = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbZeroOut = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSmooth = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbDerivative = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbInvert = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbAddNoise = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbResample = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.sepSpectrumMath = new System.Windows.Forms.ToolStripSeparator();
            this.tsbCalculateInterferogram = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbCreateBlackbody = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbStitch = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbCurveFit = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbConvolveTrace = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.sepIgramMath = new System.Windows.Forms.ToolStripSeparator();
            this.tsbCalculateSpectrum = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbApodize = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbPhaseCorrectInterferogram = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.sepUndoRedo = new System.Windows.Forms.ToolStripSeparator();
            this.tsbUndo = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbRedo = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbReferenceDatabase = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbReferenceFit = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbBaseline = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbMeasurementAssistant = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbLineSearch = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbCheckForUpdates = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbShowHelp = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbAbout = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();

            this.m_secondaryMenu = new System.Windows.Forms.ToolStrip[] {
            this.tb_File,
            this.tb_Instrument,
            this.tb_Level,
            this.tb_Display,
            this.tb_Marker,
            this.tb_Marker,
            this.tb_Analysis,
            this.tb_Help};

            // Suspending each strip means adding many items does not trigger a relayout per item.
            // Every strip is resumed with ResumeLayout(false) followed by PerformLayout at the end
            // of this method, after all properties are set.
            this.tb_MainMenu.SuspendLayout();
            this.tb_File.SuspendLayout();
            this.tb_Instrument.SuspendLayout();
            this.tb_Display.SuspendLayout();
            this.tb_Level.SuspendLayout();
            this.tb_Marker.SuspendLayout();
            this.tb_Analysis.SuspendLayout();
            this.tb_Math.SuspendLayout();
            this.tb_Spectroscopy.SuspendLayout();
            this.tb_Help.SuspendLayout();

            // 
            // tb_MainMenu
            // 
            this.tb_MainMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            // The category buttons in display order, followed by the logo, collapse and
            // full-screen buttons. Those three are given Alignment Right further down, so they sit
            // at the far end of the strip.
            this.tb_MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbFile,
            this.tsbInstrument,
            this.tsbDisplay,
            this.tsbLevel,
            this.tsbMarker,
            this.tsbAnalysis,
            this.tsbMath,
            this.tsbSpectroscopy,
            this.tsbSetup,
            this.tsbHelp,
            this.tsbThorlabsLogo,
            this.tsbCollapseMenu,
            this.tsbFullScreen});
            this.tb_MainMenu.Location = new System.Drawing.Point(0, 0);
            this.tb_MainMenu.Name = "tb_MainMenu";
            this.tb_MainMenu.RenderMode = ToolStripRenderMode.ManagerRenderMode;
            // Assigning a Renderer makes FlatToolStripRenderer draw tb_MainMenu. The second-level
            // strips are drawn differently: SetupMenu gives them RenderMode.System.
            this.tb_MainMenu.Renderer   = new FlatToolStripRenderer();

            // Here the strip width, not its height, is DPI-scaled. The width is 1059 times
            // ScreenDPI over DefaultScreenDPI, truncated by the int cast, and the height stays
            // fixed at 63. Example: a ratio of 1.25 gives 1323.75, so the size becomes Size(1323,
            // 63).
            var menuSizeAtDefaultDPI = (GlobalData.UserSettings().ScreenDPI * 1059.0);
            var menuHeight = menuSizeAtDefaultDPI / RalleLin.SoftwareSettings.DefaultScreenDPI;
            this.tb_MainMenu.Size= new System.Drawing.Size((int)menuHeight, 63);
            this.tb_MainMenu.TabIndex = 3;
            this.tb_MainMenu.Text = "toolStrip1";
            // 
            // tsbFile
            // 
            this.tsbFile.AutoSize = false;
            // AutoSize is switched off on the line above, so the DPI-based Size below is kept
            // instead of being recomputed from the text. The '&' in 'Fil&e' makes E the access key
            // for this category.
            this.tsbFile.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbFile.Name = "tsbFile";
            this.tsbFile.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbFile.Text = "Fil&e";
            this.tsbFile.ToolTipText = "Load or Save Traces to Disk";
            // 
            // tsbInstrument
            // 
            this.tsbInstrument.AutoSize = true;
            this.tsbInstrument.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbInstrument.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbInstrument.Name = "tsbInstrument";
            this.tsbInstrument.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbInstrument.Text = "&Instrument";
            this.tsbInstrument.ToolTipText = "Handle the Instrument";
            // 
            // tsbDisplay
            // 
            this.tsbDisplay.AutoSize = false;
            this.tsbDisplay.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbDisplay.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDisplay.Name = "tsbDisplay";
            this.tsbDisplay.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbDisplay.Text = "&Display";
            this.tsbDisplay.ToolTipText = "Change the Settings for the Display";
            // 
            // tsbLevel
            // 
            this.tsbLevel.AutoSize = false;
            this.tsbLevel.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbLevel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbLevel.Name = "tsbLevel";
            this.tsbLevel.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbLevel.Text = "&Level";
            this.tsbLevel.ToolTipText = "Set the Properties of the Vertical Axis";
            // 
            // tsbMarker
            // 
            this.tsbMarker.AutoSize = false;
            this.tsbMarker.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbMarker.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbMarker.Name = "tsbMarker";
            this.tsbMarker.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbMarker.Text = "&Marker";
            this.tsbMarker.ToolTipText = "View/Hide the Markers";
            // 
            // tsbAnalysis
            // 
            this.tsbAnalysis.AutoSize = false;
            this.tsbAnalysis.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbAnalysis.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAnalysis.Name = "tsbAnalysis";
            this.tsbAnalysis.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbAnalysis.Text = "A&nalysis";
            this.tsbAnalysis.ToolTipText = "Spectrum and Interferogram Analysis";
            // 
            // tsbMath
            // 
            this.tsbMath.AutoSize = false;
            this.tsbMath.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbMath.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbMath.Name = "tsbMath";
            this.tsbMath.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbMath.Text = "Ma&th";
            this.tsbMath.ToolTipText = "Do Math Operations on Trace(s)";
            // 
            // tsbSpectroscopy
            // 
            this.tsbSpectroscopy.AutoSize = false;
            this.tsbSpectroscopy.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbSpectroscopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSpectroscopy.Name = "tsbSpectroscopy";
            // The Reference category takes WideSize, while the other category buttons take
            // DefaultSize for the same ScreenDPI.
            this.tsbSpectroscopy.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbSpectroscopy.Text = "&Reference";
            this.tsbSpectroscopy.ToolTipText = "Perform Spectroscopic Measurements";
            // 
            // tsbSetup
            // 
            this.tsbSetup.AutoSize = false;
            this.tsbSetup.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbSetup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSetup.Name = "tsbSetup";
            this.tsbSetup.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbSetup.Text = "&Settings";
            this.tsbSetup.ToolTipText = "Adjust Operation Settings";
            // 
            // tsbHelp
            // 
            this.tsbHelp.AutoSize = false;
            this.tsbHelp.DisplayStyle = TouchScreenMenuButton.TopMenuButtonDisplayStyle();
            this.tsbHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbHelp.Name = "tsbHelp";
            this.tsbHelp.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbHelp.Text = "&Help";
            this.tsbHelp.ToolTipText = "Help on Using this Software";

            // 
            // tb_File
            // 
            this.SetupMenu(this.tb_File);
            // File strip contents: the save and export group, Load, auto-save and replay, image
            // and print, then Script, with unnamed separators between groups. SetupMenu, called
            // just before this, has already rebuilt tsbLoad's recent-files drop-down. That works
            // only because tsbLoad was created earlier in this method.
            this.tb_File.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsbSaveSingleTrace,
			this.tsbSaveAll,
            this.tsbSaveAllVisible,
            this.tsbExportSingleTrace,
			this.tsbLoad,
			new System.Windows.Forms.ToolStripSeparator(),
            this.tsbAutoSaveConfig,
			this.tsbReplay,
            new System.Windows.Forms.ToolStripSeparator(),
			this.tsbSaveImage,
            this.tsbPrint,
            new System.Windows.Forms.ToolStripSeparator(),
            this.tsbScript});
            this.tb_File.Name = "tb_File";
            this.tb_File.Text = "toolStrip1";
            // Second-level strips start hidden, except tb_Instrument, which is the one shown after
            // construction.
            this.tb_File.Visible = false;
            // 
            // tsbSaveSingleTrace
            // 
            this.tsbSaveSingleTrace.Name = "tsbSaveSingleTrace";
            // '\r\n' splits a button label over two lines under its icon. The same pattern is used
            // for most two-word labels in this method.
            this.tsbSaveSingleTrace.Text = "Save\r\nTrace";
            // ButtonHideTag gives this button the ButtonHideIdentifier.SaveSingle value. Some
            // buttons, such as tsbReplay, get NeverHidden instead, and others, such as the marker
            // and help buttons, get no tag in this class.
            this.tsbSaveSingleTrace.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.SaveSingle;
            // The save button starts disabled. In this class, EnableFileSaving(true) is what turns
            // the save and export group on.
            this.tsbSaveSingleTrace.Enabled = false;
            this.tsbSaveSingleTrace.ToolTipText = "Save the Contents of the Active Trace to File (Ctrl+S)";
            this.tsbSaveSingleTrace.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbSaveAll
            // 
            this.tsbSaveAll.Name = "tsbSaveAll";
            this.tsbSaveAll.Text = "Save\r\nAll";
            this.tsbSaveAll.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.SaveAll;
            this.tsbSaveAll.Enabled = false;
            this.tsbSaveAll.ToolTipText = "Save All Traces (Ctrl+Shift+S)";
            this.tsbSaveAll.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbSaveAllVisible
            // 
            this.tsbSaveAllVisible.Name = "tsbSaveAllVisible";
            this.tsbSaveAllVisible.Text = "Save All\r\nVisible";
            this.tsbSaveAllVisible.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.SaveAllVisible;
            this.tsbSaveAllVisible.Enabled = false;
            this.tsbSaveAllVisible.ToolTipText = "Save All Visible Traces (Ctrl+Alt+S)";
            this.tsbSaveAllVisible.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbExportSingleTrace
            // 
            this.tsbExportSingleTrace.Name = "tsbExportSingleTrace";
            this.tsbExportSingleTrace.Text = "Export\r\nTrace";
            this.tsbExportSingleTrace.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.ExportTrace;
            this.tsbExportSingleTrace.Enabled = false;
            this.tsbExportSingleTrace.ToolTipText = "Export the Contents of the Active Trace to File";
            this.tsbExportSingleTrace.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbLoad
            //
            this.tsbLoad.Name = "tsbLoad";
            // tsbLoad is a split button. Its main part raises ButtonClick, which SetupConnections
            // wires to open a file. Its arrow shows the recent-file items built by
            // Update_QuickLoadRecentSpectrumFilesMenu.
            this.tsbLoad.Text = "Load";
            this.tsbLoad.ToolTipText = "Load a Spectrum into Trace (Ctrl+O)";
            this.tsbLoad.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbAutoSaveConfig
            // 
            this.tsbAutoSaveConfig.Name = "tsbAutoSaveConfig";
            this.tsbAutoSaveConfig.Text = "Auto\r\nSave";
            this.tsbAutoSaveConfig.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.AutoSaveConfig;
            this.tsbAutoSaveConfig.Enabled = false;
            this.tsbAutoSaveConfig.ToolTipText = "Configure and Enable Automatically Storing Spectra/Interferograms as They Are Acquired";
            this.tsbAutoSaveConfig.Enabled = true;
            this.tsbAutoSaveConfig.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbReplay
            // 
            this.tsbReplay.Name = "tsbReplay";
            this.tsbReplay.Text = "Replay";
            this.tsbReplay.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.NeverHidden;
            this.tsbReplay.ToolTipText = "Replays a Measurement Series Previously Saved Using Autosave";
            this.tsbReplay.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);

            // 
            // tsbScript
            //
            this.tsbScript.Name = "tsbScript";
            // Script sits alone in the last group of the File strip, after the separator that
            // follows Print.
            this.tsbScript.Text = "Script";
            this.tsbScript.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Script;
            this.tsbScript.ToolTipText = "Run a Script";
            this.tsbScript.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbSaveImage
            //
            this.tsbSaveImage.Name = "tsbSaveImage";
            this.tsbSaveImage.Text = "Save\r\nImage";
            this.tsbSaveImage.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.SaveImage;
            this.tsbSaveImage.ToolTipText = "Save the Current View as an Image";
            this.tsbSaveImage.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbPrint
            //
            this.tsbPrint.Name = "tsbPrint";
            this.tsbPrint.Text = "Print";
            this.tsbPrint.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Print;
            this.tsbPrint.ToolTipText = "Print the Current View (Ctrl+P)";
            this.tsbPrint.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);

            // 
            // tb_Instrument
            // 
            this.SetupMenu(this.tb_Instrument);
            // Instrument strip contents: acquisition control, device handling, auto setup and
            // settings files, signal view, pulsed and background, alignment and calibration, and
            // the update notice. The notice is right-aligned, so it sits at the far end of the
            // strip.
            this.tb_Instrument.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsbRepeat,
			this.tsbSingle,
			new System.Windows.Forms.ToolStripSeparator(),
            this.tsbConnectDevices,
			this.tsbViewDeviceDialog,
			this.tsbSingleValueDeviceDialog,
			new System.Windows.Forms.ToolStripSeparator(),
			this.tsbRunAutoSetup,
            this.tsbLoadAcquisitionSettings,
            this.tsbSaveAcquisitionSettings,
            this.sepDetectorSignal,
            this.tsbDetectorSignal,
            new System.Windows.Forms.ToolStripSeparator(),
            this.tsbPulsedAcquisition,
            this.tsbCollectBackground,
			this.sepFreeSpaceAlign,
			this.tsbFreeSpaceAlign,
			this.tsbSetPiezoAlignment,
			this.tsbRedoPiezoAlignment,
			this.sepWavelengthCalibration,
            this.tsbWavelengthCalibration,
            this.tsbPowerCalibration,
            this.tsbMotorCalibration, 
			this.tsbUpdateAvailableNotification});
            this.tb_Instrument.Name = "tb_Instrument";
            // This is the only second-level strip left visible when construction ends.
            this.tb_Instrument.Visible = true;

            // The state method is called instead of setting Text directly. On the freshly created
            // button the text differs from 'Repeat' (unless the button's constructor sets it), so
            // SetButtonTo sets the text, tooltip, DefaultSize and start icon. This also loads and
            // caches m_startRepeatIcon. The old image is null, so nothing is disposed.
            SetTSBRepeatToStartButton();
            // The tag is assigned separately because SetButtonTo only touches text, tooltip, image
            // and size.
            tsbRepeat.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Repeat;
            // Same pattern for tsbSingle; this first call loads and caches m_startSingleIcon.
            SetTSBSingleToStartButton();
            tsbSingle.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Single;
            // 
            // tsbConnectDevices
            // 
            this.tsbConnectDevices.Name = "tsbConnectDevices";
            // '&Connect' gives C as the access key. The tooltip notes that this action removes
            // virtual OSAs as well as initialising USB devices.
            this.tsbConnectDevices.Text = "&Connect\r\nDevices";
            this.tsbConnectDevices.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.ConnectDevices;
            this.tsbConnectDevices.ToolTipText = "Initialize All USB-Connected Devices (Removes Virtual OSAs)";
            this.tsbConnectDevices.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbViewDeviceDialog
            // 
            this.tsbViewDeviceDialog.Name = "tsbViewDeviceDialog";
            this.tsbViewDeviceDialog.Text = "De&vices";
            this.tsbViewDeviceDialog.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Devices;
            this.tsbViewDeviceDialog.ToolTipText = "View Connected Devices or Add Virtual Device";
            this.tsbViewDeviceDialog.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbSingleValueDeviceDialog
            // 
            this.tsbSingleValueDeviceDialog.Name = "tsbViewSingleValueDeviceDialog";
            this.tsbSingleValueDeviceDialog.Text = "Sensors";
            this.tsbSingleValueDeviceDialog.ToolTipText = "View Additional Sensors";
            // This is a plain drop-down button, so it copies the touch-screen look by hand: image
            // above text, a DPI-based size, and AutoSize off so that size is kept.
            this.tsbSingleValueDeviceDialog.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsbSingleValueDeviceDialog.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbSingleValueDeviceDialog.AutoSize = false;
            // 
            // tsbRunAutoSetup
            // 
            this.tsbRunAutoSetup.Name = "tsbRunAutoSetup";
            this.tsbRunAutoSetup.Text = "Auto\r\nSetup";
            this.tsbRunAutoSetup.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.AutoSetup;
            this.tsbRunAutoSetup.ToolTipText = "Automatically Adjusts the Device Settings";
            this.tsbRunAutoSetup.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbLoadAcquisitionSettings
            // 
            this.tsbLoadAcquisitionSettings.AutoSize = false;
            // A split button built by hand from TouchScreenMenuButton's static display style,
            // transparent colour, text alignment and text-image relation, so it matches the
            // TouchScreenMenuButtons beside it. It takes WideSize because of its two-line label.
            this.tsbLoadAcquisitionSettings.DisplayStyle = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultDisplayStyle();
            this.tsbLoadAcquisitionSettings.ImageTransparentColor = FTSUserInterface.Controls.TouchScreenMenuButton.TransparentColor();
            this.tsbLoadAcquisitionSettings.TextAlign = FTSUserInterface.Controls.TouchScreenMenuButton.Alignment();
            this.tsbLoadAcquisitionSettings.TextImageRelation = FTSUserInterface.Controls.TouchScreenMenuButton.TextToImageAlignment();
            this.tsbLoadAcquisitionSettings.Name = "tsbLoadAcquisitionSettings";
            this.tsbLoadAcquisitionSettings.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbLoadAcquisitionSettings.Text = "Load\r\nSettings";
            this.tsbLoadAcquisitionSettings.ToolTipText = "Loads a Set of Acquisition Settings";
            // 
            // tsbSaveAcquisitionSettings
            // 
            this.tsbSaveAcquisitionSettings.Name = "tsbSaveAcquisitionSettings";
            // Save Settings uses WideSize like Load Settings, so the pair lines up. Its tag is
            // NeverHidden.
            this.tsbSaveAcquisitionSettings.Text = "Save\r\nSettings";
            this.tsbSaveAcquisitionSettings.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.NeverHidden;
            this.tsbSaveAcquisitionSettings.ToolTipText = "Saves the Currently Used Acquisition Settings";
            this.tsbSaveAcquisitionSettings.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // sepDetectorSignal
            //
            this.sepDetectorSignal.Visible = true;
            // 
            // tsbDetectorSignal
            // 
            this.tsbDetectorSignal.Name = "tsbDetectorSignal";
            // The signal button takes WideSize and the SignalAnalysis tag.
            this.tsbDetectorSignal.Text = "Signal";
            this.tsbDetectorSignal.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.SignalAnalysis;
            this.tsbDetectorSignal.ToolTipText = "Views the Interferogram Signal, Gain, and Filter Control";
            this.tsbDetectorSignal.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbPulsedAcquisition
            // 
            this.tsbPulsedAcquisition.Name = "tsbPulsedAcquisition";
            // '&Pulsed' gives P as the access key; the button uses DefaultSize.
            this.tsbPulsedAcquisition.Text = "&Pulsed";
            this.tsbPulsedAcquisition.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Pulsed;
            this.tsbPulsedAcquisition.ToolTipText = "Run a Pulsed Measurement";
            this.tsbPulsedAcquisition.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbCollectBackground
            // 
            this.tsbCollectBackground.Name = "tsbCollectBackground";
            // '&Background' gives B as the access key. The label is two lines, so the button takes
            // WideSize.
            this.tsbCollectBackground.Text = "&Background\r\nCorrect";
            this.tsbCollectBackground.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.BackgroundCorrect;
            this.tsbCollectBackground.ToolTipText = "Collect a Background Spectrum. Subsequent Spectra Collected will be the Difference between the New Data and the Background";
            this.tsbCollectBackground.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // sepFreeSpaceAlign
            // 
            this.sepFreeSpaceAlign.Visible = false;
            // 
            // tsbAlign
            // 
            this.tsbFreeSpaceAlign.Name = "tsbAlign";
            // The free-space alignment button starts visible, while its separator field is set
            // invisible above.
            this.tsbFreeSpaceAlign.Text = "Free-Space\r\nAlignment";
            this.tsbFreeSpaceAlign.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.FreeSpaceAlign;
            this.tsbFreeSpaceAlign.ToolTipText = "Open the Window that Controls the Alignment Beam Exiting from the Free-space Port";
            this.tsbFreeSpaceAlign.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbSetPiezoAlignment
            // 
            this.tsbSetPiezoAlignment.Name = "tsbSetPiezoAlignment";
            // Set Piezo and Redo Auto Alignment are two of the five buttons placed in
            // buttonsToDisableDuringSweep at the end of InitializeComponent.
            this.tsbSetPiezoAlignment.Text = "Set Piezo\r\nAlignment";
            this.tsbSetPiezoAlignment.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.SetPiezo;
            this.tsbSetPiezoAlignment.ToolTipText = "Manually Set the Piezo Alignment";
            this.tsbSetPiezoAlignment.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbRedoPiezoAlignment
            // 
            this.tsbRedoPiezoAlignment.Name = "tsbRedoPiezoAlignment";
            this.tsbRedoPiezoAlignment.Text = "Redo Auto\r\nAlignment";
            this.tsbRedoPiezoAlignment.ToolTipText = "Rerun the Startup Automatic Piezo Alignment Algorithm";
            this.tsbRedoPiezoAlignment.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.RedoPiezo;
            this.tsbRedoPiezoAlignment.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // sepWavelengthCalibration
            // 
            this.sepWavelengthCalibration.Visible = false;
            // 
            // tsbWavelengthCalibration
            // 
            this.tsbWavelengthCalibration.Name = "tsbWavelengthCalibration";
            this.tsbWavelengthCalibration.Text = "Wavelength\r\nCalibration";
            this.tsbWavelengthCalibration.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.WavelengthCalibration;
            this.tsbWavelengthCalibration.ToolTipText = "Open the Wavelength Calibration Assistant";
            this.tsbWavelengthCalibration.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // Visible is set explicitly for the three calibration buttons. These three and the two
            // piezo buttons make up buttonsToDisableDuringSweep.
            this.tsbWavelengthCalibration.Visible = true;
            // 
            // tsbPowerCalibration
            // 
            this.tsbPowerCalibration.Name = "tsbPowerCalibration";
            this.tsbPowerCalibration.Text = "Power\r\nCalibration";
            this.tsbPowerCalibration.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.PowerCalibration;
            this.tsbPowerCalibration.ToolTipText = "Open the Power Calibration Assistant";
            this.tsbPowerCalibration.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbPowerCalibration.Visible = true;
            // 
            // tsbMotorCalibration
            // 
            this.tsbMotorCalibration.Name = "tsbMotorCalibration";
            this.tsbMotorCalibration.Text = "Motor\r\nCalibration";
            this.tsbMotorCalibration.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.MotorCalibration;
            this.tsbMotorCalibration.ToolTipText = "Open the Motor Calibration Assistant";
            this.tsbMotorCalibration.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbMotorCalibration.Visible = true;
            // 
            // tsbUpdateAvailableNotification
            //
            this.tsbUpdateAvailableNotification.AutoSize = true;
            // The update notice is text-only and right-aligned. It starts hidden (see below), and
            // nothing in this class sets it visible.
            this.tsbUpdateAvailableNotification.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.tsbUpdateAvailableNotification.Name = "tsbUpdateAvailableNotification";
            this.tsbUpdateAvailableNotification.Alignment = ToolStripItemAlignment.Right;
            this.tsbUpdateAvailableNotification.TextAlign = ContentAlignment.TopRight;
            this.tsbUpdateAvailableNotification.Text = "Update Available";
            this.tsbUpdateAvailableNotification.ToolTipText = "There is an Update Available of the DortaLia Software";
            // The notice uses the system Highlight colour and a font built from the inherited one.
            tsbUpdateAvailableNotification.ForeColor = System.Drawing.SystemColors.Highlight;
            // The new font is 4 units larger than the inherited font in that font's own unit,
            // which is points by default; for example, a 9-point font becomes 13-point. The family
            // is kept, but the style is replaced by Underline alone, so any inherited bold or
            // italic is dropped.
            float newFontSize = tsbUpdateAvailableNotification.Font.Size + 4;
            tsbUpdateAvailableNotification.Font = new System.Drawing.Font(tsbUpdateAvailableNotification.Font.FontFamily, newFontSize, FontStyle.Underline);
            tsbUpdateAvailableNotification.Visible = false;

            // 
            // tb_Display
            // 
            this.SetupMenu(this.tb_Display);
            // Display strip contents: the view-mode combo, the x-range label, the min and max
            // inputs with their unit label, two zoom buttons, then persistence, legend and
            // dark-room mode.
            this.tb_Display.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cbSplitView,
            new System.Windows.Forms.ToolStripSeparator(),
            this.tslXRange,
            this.tsbXMin,
            this.tsbXMax,
            this.tslXUnit,
            this.tsbGetXRangeFromMarkers,
            this.tsbGetFullXRange,
            new System.Windows.Forms.ToolStripSeparator(),
            this.tsbTogglePersistence,
            this.tsbLegend,
            this.tsbDarkRoomMode
            });
            this.tb_Display.Name = "tb_Display";
            this.tb_Display.Text = "toolStrip_Display";
            this.tb_Display.Visible = false;
            // 
            // cbSplitView
            // 
            this.cbSplitView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // DropDownList lets the user pick only one of these entries, with no free text. Any
            // code that reads SelectedIndex sees 0 for normal, 1 for split and 2 for interferogram
            // view, in this order.
            this.cbSplitView.Items.AddRange(new object[] {
            "Normal View",
            "Split View",
            "Interferogram View"
            });
            this.cbSplitView.Name = "cbSplitView";
            this.cbSplitView.Size = new System.Drawing.Size(121, 63);
            // 
            // tslXRange
            // 
            this.tslXRange.Name = "tslXRange";
            this.tslXRange.Size = new System.Drawing.Size(39, 60);
            this.tslXRange.Text = "Zoom Wavelength Range";
            // 
            // tsbXMin
            // 
            this.tsbXMin.Name = "tsbXMin";
            // The numeric inputs and labels use fixed pixel sizes (70 and 39 wide) and do not
            // follow ScreenDPI, unlike the buttons on the same strip.
            this.tsbXMin.Size = new System.Drawing.Size(70, 60);
            this.tsbXMin.ToolTipText = "The Minimum Value to Show on the x-Axis";
            // 
            // tsbXMax
            // 
            this.tsbXMax.Name = "tsbXMax";
            this.tsbXMax.Size = new System.Drawing.Size(70, 60);
            this.tsbXMax.ToolTipText = "The Maximum Value to Show on the x-Axis";
            // 
            // tslXUnit
            // 
            this.tslXUnit.Name = "tslXUnit";
            this.tslXUnit.Size = new System.Drawing.Size(39, 60);
            // The x unit label starts as 'nm'; no method in this class changes it.
            this.tslXUnit.Text = "nm";
            // 
            // tsbGetXRangeFromMarkers
            // 
            this.tsbGetXRangeFromMarkers.AutoSize = false;
            this.tsbGetXRangeFromMarkers.DisplayStyle = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultDisplayStyle();
            this.tsbGetXRangeFromMarkers.ImageTransparentColor = FTSUserInterface.Controls.TouchScreenMenuButton.TransparentColor();
            this.tsbGetXRangeFromMarkers.TextAlign = FTSUserInterface.Controls.TouchScreenMenuButton.Alignment();
            this.tsbGetXRangeFromMarkers.TextImageRelation = FTSUserInterface.Controls.TouchScreenMenuButton.TextToImageAlignment();
            this.tsbGetXRangeFromMarkers.Name = "tsbGetXRangeFromMarkers";
            // ExtraWideSize is used for the longest two-line labels. According to the tooltip,
            // both line markers must be visible for this zoom action.
            this.tsbGetXRangeFromMarkers.Size = FTSUserInterface.Controls.TouchScreenMenuButton.ExtraWideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbGetXRangeFromMarkers.Text = "Get From\r\nLine Markers";
            this.tsbGetXRangeFromMarkers.ToolTipText = "Zoom In/Out the Display to the x-Axis Range Defined by the Displayed Line Markers\r\nBoth Line Markers Need to be Visible";
            // 
            // tsbGetFullXRange
            // 
            this.tsbGetFullXRange.AutoSize = false;
            this.tsbGetFullXRange.DisplayStyle = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultDisplayStyle();
            this.tsbGetFullXRange.ImageTransparentColor = FTSUserInterface.Controls.TouchScreenMenuButton.TransparentColor();
            this.tsbGetFullXRange.TextAlign = FTSUserInterface.Controls.TouchScreenMenuButton.Alignment();
            this.tsbGetFullXRange.TextImageRelation = FTSUserInterface.Controls.TouchScreenMenuButton.TextToImageAlignment();
            this.tsbGetFullXRange.Name = "tsbGetFullXRange";
            // Zoom Out takes WideSize and has a two-line label; its tooltip describes a return to
            // the full x-axis range.
            this.tsbGetFullXRange.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbGetFullXRange.Text = "Zoom\r\nOut";
            this.tsbGetFullXRange.ToolTipText = "Zoom Out Completely to the Full x-Axis Range";
            // 
            // tsbTogglePersistence
            // 
            this.tsbTogglePersistence.AutoSize = false;
            this.tsbTogglePersistence.DisplayStyle = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultDisplayStyle();
            this.tsbTogglePersistence.ImageTransparentColor = FTSUserInterface.Controls.TouchScreenMenuButton.TransparentColor();
            this.tsbTogglePersistence.TextAlign = FTSUserInterface.Controls.TouchScreenMenuButton.Alignment();
            this.tsbTogglePersistence.TextImageRelation = FTSUserInterface.Controls.TouchScreenMenuButton.TextToImageAlignment();
            this.tsbTogglePersistence.Name = "tsbTogglePersistence";
            this.tsbTogglePersistence.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbTogglePersistence.Text = "Persistence";
            this.tsbTogglePersistence.ToolTipText = "Enable/Disable Persistence in the Graph";
            // 
            // tsbLegend
            // 
            this.tsbLegend.Name = "tsbLegend";
            this.tsbLegend.Text = "Legend";
            this.tsbLegend.ToolTipText = "Toggle the state of the Legend of the Graph";
            this.tsbLegend.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbDarkRoomMode
            // 
            this.tsbDarkRoomMode.AutoSize = false;
            this.tsbDarkRoomMode.DisplayStyle = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultDisplayStyle();
            this.tsbDarkRoomMode.ImageTransparentColor = FTSUserInterface.Controls.TouchScreenMenuButton.TransparentColor();
            this.tsbDarkRoomMode.TextAlign = FTSUserInterface.Controls.TouchScreenMenuButton.Alignment();
            this.tsbDarkRoomMode.TextImageRelation = FTSUserInterface.Controls.TouchScreenMenuButton.TextToImageAlignment();
            this.tsbDarkRoomMode.Name = "tsbDarkRoomMode";
            this.tsbDarkRoomMode.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbDarkRoomMode.Text = "Dark Room\r\nMode";
            this.tsbDarkRoomMode.ToolTipText = "Enable/Disable Dark Room Mode";

            // 
            // tb_Level
            // 
            this.SetupMenu(this.tb_Level);
            // Level strip contents: the mode combo, y min and max inputs, a unit label that starts
            // as '-', and the button that takes the y limits from the level markers.
            this.tb_Level.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cbYRangeOption,
            this.tsbYMin,
            this.tsbYMax,
            this.refLevelUnitLabel,
            this.tsbGetYRangeFromMarkers
            });
            this.tb_Level.Name = "tb_Level";
            this.tb_Level.Text = "toolStrip_Level";
            this.tb_Level.Visible = false;
            //
            // cbYRangeOption
            // 
            this.cbYRangeOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // In a ToolStripComboBox the '&' in these entries is shown literally. On button text,
            // by contrast, it marks an access key.
            this.cbYRangeOption.Items.AddRange(new object[] {
            "Intensity Min & Max",
            "Intensity Min & Division"});
            this.cbYRangeOption.Name = "cbYRangeOption";
            this.cbYRangeOption.Size = new System.Drawing.Size(150, 63);
            this.cbYRangeOption.ToolTipText = "Select how to Manually Set the Zoomed Signal Range";
            // SelectedIndex is set after the items are added. Setting it on the empty list would
            // throw ArgumentOutOfRangeException.
            this.cbYRangeOption.SelectedIndex = 0;    //Defaults to Intensity Min & Max
            // 
            // tsbYMin
            // 
            this.tsbYMin.Name = "tsbYMin";
            this.tsbYMin.Size = new System.Drawing.Size(70, 60);
            // 
            // tsbYMax
            // 
            this.tsbYMax.Name = "tsbYMax";
            this.tsbYMax.Size = new System.Drawing.Size(70, 60);
            // 
            // refLevelUnitLabel
            // 
            this.refLevelUnitLabel.Name = "refLevelUnitLabel";
            this.refLevelUnitLabel.Size = new System.Drawing.Size(39, 60);
            this.refLevelUnitLabel.Text = "-";
            // 
            // tsbGetYRangeFromMarkers
            //             
            this.tsbGetYRangeFromMarkers.AutoSize = false;
            this.tsbGetYRangeFromMarkers.DisplayStyle = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultDisplayStyle();
            this.tsbGetYRangeFromMarkers.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbGetYRangeFromMarkers.TextAlign = FTSUserInterface.Controls.TouchScreenMenuButton.Alignment();
            this.tsbGetYRangeFromMarkers.TextImageRelation = FTSUserInterface.Controls.TouchScreenMenuButton.TextToImageAlignment();
            this.tsbGetYRangeFromMarkers.Name = "tsbGetYRangeFromMarkers";
            // This is the second ExtraWideSize button. Its tooltip requires both level markers to
            // be visible.
            this.tsbGetYRangeFromMarkers.Size = FTSUserInterface.Controls.TouchScreenMenuButton.ExtraWideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbGetYRangeFromMarkers.Text = "Get From\r\nLevel Markers";
            this.tsbGetYRangeFromMarkers.ToolTipText = "Get y-Axis Min and Max from Level Markers\r\nBoth Level Markers Need to be Visible";

            // 
            // tb_Marker
            // 
            this.SetupMenu(this.tb_Marker);
            // Marker strip contents: four movable markers, search tools for the movable marker,
            // then fixed-marker tools. None of the marker buttons get a ButtonHideTag in this
            // class.
            this.tb_Marker.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsbMarker1,
			this.tsbMarker2,
			this.tsbMarker3,
			this.tsbMarker4,
            new System.Windows.Forms.ToolStripSeparator(),
            this.tsbPeakFindMovableMarker,
            this.tsbValleyFindMovableMarker,
            this.tsbMovableMarkerSearchLeft,
            this.tsbMovableMarkerSearchRight,
			new System.Windows.Forms.ToolStripSeparator(),
			this.tsbAddFixedMarker,
			this.tsbRemoveFixedMarker,
			this.tsbClearFixedMarkers,
			this.tsbPeakFindMarker,
			this.tsbValleyFindMarker});
            this.tb_Marker.Name = "tb_Marker";
            this.tb_Marker.Text = "toolStrip1";
            this.tb_Marker.Visible = false;
            // 
            // tsbMarker1
            // 
            this.tsbMarker1.Name = "tsbMarker1";
            // Per their tooltips, markers 1 and 2 are line markers and markers 3 and 4 are level
            // markers. tsbGetXRangeFromMarkers and tsbGetYRangeFromMarkers refer to these two
            // pairs.
            this.tsbMarker1.Text = "Marker 1";
            this.tsbMarker1.ToolTipText = "Show/Hide Movable Marker 1 (Line Marker, Ctrl+1)";
			this.tsbMarker1.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbMarker2
            // 
            this.tsbMarker2.Name = "tsbMarker2";
            this.tsbMarker2.Text = "Marker 2";
            this.tsbMarker2.ToolTipText = "Show/Hide Movable Marker 2 (Line Marker, Ctrl+2)";
			this.tsbMarker2.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbMarker3
            // 
            this.tsbMarker3.Name = "tsbMarker3";
            this.tsbMarker3.Text = "Marker 3";
            this.tsbMarker3.ToolTipText = "Show/Hide Movable Marker 3 (Level Marker, Ctrl+3)";
			this.tsbMarker3.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbMarker4
            // 
            this.tsbMarker4.Name = "tsbMarker4";
            this.tsbMarker4.Text = "Marker 4";
            this.tsbMarker4.ToolTipText = "Show/Hide Movable Marker 4 (Level Marker, Ctrl+4)";
			this.tsbMarker4.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbPeakFindMovableMarker
            // 
            this.tsbPeakFindMovableMarker.Name = "tsbPeakFindMovableMarker";
            this.tsbPeakFindMovableMarker.Text = "Peak\r\nSearch";
            // The tooltip describes repeated presses stepping through peaks from highest
            // downwards. The stepping itself is done by whoever handles this button.
            this.tsbPeakFindMovableMarker.ToolTipText = "First Press Puts Line Marker 1 on the Highest Peak. Second Press Moves the Marker to the Second Highest Peak, etc.";
			this.tsbPeakFindMovableMarker.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbValleyFindMovableMarker
            // 
            this.tsbValleyFindMovableMarker.Name = "tsbValleyFindMovableMarker";
            this.tsbValleyFindMovableMarker.Text = "Valley\r\nSearch";
            this.tsbValleyFindMovableMarker.ToolTipText = "First Press Puts Line Marker 1 on the Deepest Valley. Second Press Moves the Marker to the Second Deepest Valley, etc.";
			this.tsbValleyFindMovableMarker.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbMovableMarkerSearchLeft
            // 
            this.tsbMovableMarkerSearchLeft.AutoSize = false;
            this.tsbMovableMarkerSearchLeft.Name = "tsbMovableMarkerSearchLeft";
            this.tsbMovableMarkerSearchLeft.Text = "Search\r\nLeft";
            // Search Left and Search Right start disabled, and nothing in this class enables them.
            this.tsbMovableMarkerSearchLeft.Enabled = false;
            this.tsbMovableMarkerSearchLeft.ToolTipText = "Puts Line Marker 1 on Next Peak/Valley to the Left of its Current Position";
			this.tsbMovableMarkerSearchLeft.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbMovableMarkerSearchRight
            // 
            this.tsbMovableMarkerSearchRight.Name = "tsbMovableMarkerSearchRight";
            this.tsbMovableMarkerSearchRight.Text = "Search\r\nRight";
            this.tsbMovableMarkerSearchRight.Enabled = false;
            this.tsbMovableMarkerSearchRight.ToolTipText = "Puts Line Marker 1 on Next Peak/Valley to the Right of its Current Position";
			this.tsbMovableMarkerSearchRight.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbAddFixedMarker
            // 
            this.tsbAddFixedMarker.AutoSize = false;
            this.tsbAddFixedMarker.Name = "tsbAddFixedMarker";
            this.tsbAddFixedMarker.Text = "Add\r\nFixed";
            this.tsbAddFixedMarker.ToolTipText = "Add a Fixed Marker at the location of Line Marker 1";
			this.tsbAddFixedMarker.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbRemoveFixedMarker
            // 
            this.tsbRemoveFixedMarker.Name = "tsbRemoveFixedMarker";
            this.tsbRemoveFixedMarker.Text = "Remove\r\nFixed";
            this.tsbRemoveFixedMarker.ToolTipText = "Remove the Fixed Marker at the location of Line Marker 1";
			this.tsbRemoveFixedMarker.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbClearFixedMarkers
            // 
            this.tsbClearFixedMarkers.Name = "tsbClearFixedMarkers";
            this.tsbClearFixedMarkers.Text = "Clear\r\nFixed";
            this.tsbClearFixedMarkers.ToolTipText = "Remove All Fixed Markers";
			this.tsbClearFixedMarkers.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbClearFixedMarkers.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbPeakFindMarker
            // 
            this.tsbPeakFindMarker.Name = "tsbPeakFindMarker";
            this.tsbPeakFindMarker.Text = "Mark\r\nPeaks";
            this.tsbPeakFindMarker.ToolTipText = "Place Fixed Markers at All Peaks";
			this.tsbPeakFindMarker.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbValleyFindMarker
            // 
            this.tsbValleyFindMarker.Name = "tsbValleyFindMarker";
            this.tsbValleyFindMarker.Text = "Mark\r\nValleys";
            this.tsbValleyFindMarker.ToolTipText = "Place Fixed Markers at All Valleys";
			this.tsbValleyFindMarker.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);

            // 
            // tb_Analysis
            // 
            this.SetupMenu(this.tb_Analysis);
            // Analysis strip contents: interferogram tools, spectrum analyses, then statistics and
            // long-term measurement, split by two unnamed separators. tsbCoherence and tsbORR are
            // in the list but start hidden.
            this.tb_Analysis.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbWavemeter,
            this.tsbCoherence,
            new System.Windows.Forms.ToolStripSeparator(),
			this.tsbOSNR,
			this.tsbORR,
            this.tsbPeakTracking,
            this.tsbValleyTracking,
            this.tsbColor,
            this.tsbCurveFitAnalysis,
            this.tsbPower,
            new System.Windows.Forms.ToolStripSeparator(),
            this.tsbStatistics,
            this.tsbTimeSeries
            });
            this.tb_Analysis.Name = "tb_Analysis";
            this.tb_Analysis.Text = "toolStrip1";
            this.tb_Analysis.Visible = false;
            // 
            // tsbWavemeter
            // 
            this.tsbWavemeter.Name = "tsbWavemeter";
            this.tsbWavemeter.Text = "Wavelength\r\nMeter";
            this.tsbWavemeter.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Wavemeter;
            // The wavelength meter takes WideSize for its two-line label. Its tooltip ties it to
            // interferogram analysis rather than the spectrum.
            this.tsbWavemeter.ToolTipText = "Wavelength Meter Analysis, Calculates the Center Wavelength of a Monochromatic Input by Analyzing the Interferogram";
            this.tsbWavemeter.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbCoherence
            // 
            this.tsbCoherence.Name = "tsbCoherence";
            this.tsbCoherence.Text = "Coherence";
            this.tsbCoherence.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Coherence;
            this.tsbCoherence.ToolTipText = "Coherence Length Analysis, Calculates the Coherence Length of the Source by Analyzing the Interferogram";
            this.tsbCoherence.Visible = false;
            this.tsbCoherence.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbOSNR
            // 
            this.tsbOSNR.Name = "tsbOSNR";
            this.tsbOSNR.Text = "OSNR";
            this.tsbOSNR.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.OSNR;
            this.tsbOSNR.ToolTipText = "Optical Signal to Noise Ratio determination in a Power Calibrated Spectrum";
			this.tsbOSNR.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbORR
            // 
            this.tsbORR.Name = "tsbORR";
            this.tsbORR.Text = "ORR";
            this.tsbORR.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.ORR;
            this.tsbORR.ToolTipText = "Perform Optical Rejection Ratio analysis on a spectrum";
			this.tsbORR.Visible = false;
			this.tsbORR.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbPeakTracking
            // 
            this.tsbPeakTracking.Name = "tsbPeakTracking";
            this.tsbPeakTracking.Text = "Peak Track";
            this.tsbPeakTracking.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.PeakTrack;
            this.tsbPeakTracking.ToolTipText = "Automatic Finding and Characterization of Peaks in Spectra";
            this.tsbPeakTracking.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbValleyTracking
            // 
            this.tsbValleyTracking.Name = "tsbPeakTracking";
            this.tsbValleyTracking.Text = "Valley Track";
            this.tsbValleyTracking.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.ValleyTrack;
            this.tsbValleyTracking.ToolTipText = "Automatic Finding and Characterization of Valleys in Spectra";
            this.tsbValleyTracking.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbColor
            // 
            this.tsbColor.Name = "tsbColor";
            this.tsbColor.Text = "Color";
            this.tsbColor.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Color;
            this.tsbColor.ToolTipText = "Chromaticity Analysis Mode";
			this.tsbColor.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbStatistics
            // 
            this.tsbStatistics.Name = "tsbStatistics";
            this.tsbStatistics.Text = "Statistics";
            this.tsbStatistics.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Statistics;
            this.tsbStatistics.ToolTipText = "Calculates Common Statistics Metrics on a Trace";
			this.tsbStatistics.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbCurveFitAnalysis
            // 
            this.tsbCurveFitAnalysis.Name = "tsbCurveFitAnalysis";
            this.tsbCurveFitAnalysis.Text = "Curve Fit";
            this.tsbCurveFitAnalysis.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.CurveFit;
            this.tsbCurveFitAnalysis.ToolTipText = "Fits a Mathematical Function to a Trace";
            this.tsbCurveFitAnalysis.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbPower
            //
            this.tsbPower.Name = "tsbPower";
            this.tsbPower.Text = "Power";
            this.tsbPower.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.PowerAnalysis;
            this.tsbPower.ToolTipText = "Calculates the Power of a Power Calibrated Spectrum";
            this.tsbPower.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbTimeSeries
            // 
            this.tsbTimeSeries.Name = "tsbTimeSeries";
            // Long Term carries the NeverHidden tag, like Replay, Save Settings, Convert and
            // References.
            this.tsbTimeSeries.Text = "Long\r\nTerm";
            this.tsbTimeSeries.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.NeverHidden;
            this.tsbTimeSeries.ToolTipText = "Turns on Long Term Measurement";
            this.tsbTimeSeries.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbPassFail
            // 
            this.tsbPassFail.Name = "tsbPassFail";
            this.tsbPassFail.Text = "Pass/Fail\r\nTest";
            this.tsbPassFail.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.NeverHidden;
            this.tsbPassFail.ToolTipText = "Tests if Spectrum is within Specific y-Limits";
            this.tsbPassFail.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tb_Math
            // 
            this.SetupMenu(this.tb_Math);
            // Math strip items in order. The three separator fields divide the list into per-trace
            // operations, spectrum generation and fitting, interferogram-to-spectrum operations,
            // and undo and redo.
            this.tb_Math.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsbSpectrumMath,
			this.tsbUnitConversion,
            this.tsbCutTrace,
            this.tsbZeroOut,
            this.tsbSmooth,
            this.tsbDerivative,
            this.tsbInvert,
			this.tsbAddNoise,
            this.tsbResample,
            this.sepSpectrumMath,
            this.tsbCreateBlackbody,
            this.tsbStitch,
            this.tsbCurveFit,
			this.sepIgramMath,
            this.tsbCalculateSpectrum,
            this.tsbApodize,
            this.sepUndoRedo,
			this.tsbUndo,
			this.tsbRedo});
            this.tb_Math.Name = "tb_Math";
            this.tb_Math.Text = "toolStrip1";
            this.tb_Math.Visible = false;
            // 
            // tsbSpectrumMath
            // 
            this.tsbSpectrumMath.Name = "tsbSpectrumMath";
            this.tsbSpectrumMath.Text = "Math";
            // Tooltips that mention shortcuts, such as Ctrl+M here, only describe them; no key
            // handling is done in this class.
            this.tsbSpectrumMath.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Math;
            this.tsbSpectrumMath.ToolTipText = "Enter a Mathematical Expression to Calculate (Ctrl+M)";
            this.tsbSpectrumMath.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbUnitConversion
            // 
            this.tsbUnitConversion.Name = "tsbUnitConversion";
            this.tsbUnitConversion.Text = "Convert";
            this.tsbUnitConversion.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.NeverHidden;
            this.tsbUnitConversion.ToolTipText = "Converts Values Between Units";
            this.tsbUnitConversion.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbCutTrace
            // 
            this.tsbCutTrace.Name = "tsbCutTrace";
            this.tsbCutTrace.Text = "Cut";
            this.tsbCutTrace.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.CutTrace;
            this.tsbCutTrace.ToolTipText = "Cuts a Trace Down to a Smaller x-Axis Range";
			this.tsbCutTrace.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbZeroOut
            // 
            this.tsbZeroOut.Name = "tsbZeroOut";
            this.tsbZeroOut.Text = "Zero Out";
            this.tsbZeroOut.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.ZeroOut;
            this.tsbZeroOut.ToolTipText = "Sets a Part of a Trace to Zero";
			this.tsbZeroOut.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbSmooth
            // 
            this.tsbSmooth.Name = "tsbSmooth";
            this.tsbSmooth.Text = "Smooth";
            this.tsbSmooth.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Smooth;
            this.tsbSmooth.ToolTipText = "Smooths (Low Pass Filters) a Trace";
			this.tsbSmooth.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbDerivative
            // 
            this.tsbDerivative.Name = "tsbDerivative";
            this.tsbDerivative.Text = "Derivative";
            this.tsbDerivative.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Derivative;
            this.tsbDerivative.ToolTipText = "Calculates the First or Higher Order Derivative of a Trace";
            // Derivative and Resample take WideSize, while most other math buttons take
            // DefaultSize.
            this.tsbDerivative.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbInvert
            // 
            this.tsbInvert.Name = "tsbInvert";
            this.tsbInvert.Text = "Invert";
            this.tsbInvert.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Invert;
            this.tsbInvert.ToolTipText = "Inverts the Active Trace";
			this.tsbInvert.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbAddNoise
            // 
            this.tsbAddNoise.Name = "tsbAddNoise";
            this.tsbAddNoise.Text = "Noise";
            this.tsbAddNoise.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.AddNoise;
            this.tsbAddNoise.ToolTipText = "Adds Noise to the Active Trace";
			this.tsbAddNoise.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbResample
            // 
            this.tsbResample.Name = "tsbResample";
            this.tsbResample.Text = "Resample";
            this.tsbResample.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Resample;
            this.tsbResample.ToolTipText = "Resamples the Contents of the Active Trace";
            this.tsbResample.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // sepSpectrumMath
            //
            this.sepSpectrumMath.Visible = true;
            // 
            // tsbCalculateInterferogram
            // 
            this.tsbCalculateInterferogram.Name = "tsbCalculateInterferogram";
            // The label contains a Unicode arrow, which the strip draws as ordinary text.
            this.tsbCalculateInterferogram.Text = "Spec→Int";
            this.tsbCalculateInterferogram.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.CalculateInterferogram;
            this.tsbCalculateInterferogram.ToolTipText = "Converts the Current Spectrum Back to an Interferogram";
            this.tsbCalculateInterferogram.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbCreateBlackbody
            //
            this.tsbCreateBlackbody.Name = "tsbCreateBlackbody";
            this.tsbCreateBlackbody.Text = "Blackbody";
            this.tsbCreateBlackbody.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.CalculateInterferogram;
            this.tsbCreateBlackbody.ToolTipText = "Calculates a New Spectrum from an Ideal Blackbody Emitter";
            this.tsbCreateBlackbody.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbStitch
            // 
            this.tsbStitch.Name = "tsbStitch";
            this.tsbStitch.Text = "Stitch";
            this.tsbStitch.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Stitch;
            this.tsbStitch.ToolTipText = "Combines Two Traces into One";
			this.tsbStitch.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbCurveFit
            // 
            this.tsbCurveFit.Name = "tsbCurveFit";
            this.tsbCurveFit.Text = "Curve Fit";
            this.tsbCurveFit.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.MathCurveFit;
            this.tsbCurveFit.ToolTipText = "Fits a Curve to a Trace";
			this.tsbCurveFit.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbConvolveTrace
            // 
            this.tsbConvolveTrace.Name = "tsbConvolveTrace";
            this.tsbConvolveTrace.Text = "Convolution";
            this.tsbConvolveTrace.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Convolve;
            this.tsbConvolveTrace.ToolTipText = "Calculates the Convolution between a Trace and a Kernel";
            this.tsbConvolveTrace.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // sepIgramMath
            //
            this.sepIgramMath.Visible = true;
            // 
            // tsbCalculateSpectrum
            // 
            this.tsbCalculateSpectrum.Name = "tsbCalculateSpectrum";
            // Int→Spec takes WideSize, like its Spec→Int counterpart.
            this.tsbCalculateSpectrum.Text = "Int→Spec";
            this.tsbCalculateSpectrum.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.CalculateSpectrum;
            this.tsbCalculateSpectrum.ToolTipText = "Converts the Current Interferogram to a Spectrum";
            this.tsbCalculateSpectrum.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbApodize
            // 
            this.tsbApodize.Name = "tsbApodize";
            this.tsbApodize.Text = "Apodize";
            this.tsbApodize.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Apodize;
            this.tsbApodize.ToolTipText = "Performs an Apodization on an Interferogram";
			this.tsbApodize.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbPhaseCorrectInterferogram
            // 
            this.tsbPhaseCorrectInterferogram.Name = "tsbPhaseCorrectInterferogram";
            this.tsbPhaseCorrectInterferogram.Text = "Phase I";
            this.tsbPhaseCorrectInterferogram.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.PhaseCorrection;
            this.tsbPhaseCorrectInterferogram.ToolTipText = "Performs a Phase Correction on the Current Interferogram";
            this.tsbPhaseCorrectInterferogram.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // sepUndoRedo
            //
            this.sepUndoRedo.Visible = true;
            // 
            // tsbUndo
            // 
            this.tsbUndo.Name = "tsbUndo";
            // Undo and redo come last on the Math strip, after sepUndoRedo. Their tooltips name
            // Ctrl+Z and Ctrl+Y.
            this.tsbUndo.Text = "Undo";
            this.tsbUndo.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Undo;
            this.tsbUndo.ToolTipText = "Undo the Last Operation (Ctrl+Z)";
			this.tsbUndo.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbRedo
            // 
            this.tsbRedo.Name = "tsbRedo";
            this.tsbRedo.Text = "Redo";
            this.tsbRedo.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Redo;
            this.tsbRedo.ToolTipText = "Redo the Last Operation (Ctrl+Y)";
			this.tsbRedo.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);

            // 
            // tb_Spectroscopy
            // 
            this.SetupMenu(this.tb_Spectroscopy);
            // Reference strip contents: database, fit, baseline, measurement assistant and line
            // search. Line search starts hidden.
            this.tb_Spectroscopy.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbReferenceDatabase,
            this.tsbReferenceFit,
            this.tsbBaseline,
            this.tsbMeasurementAssistant,
            this.tsbLineSearch
            });
            this.tb_Spectroscopy.Name = "tb_Spectroscopy";
            this.tb_Spectroscopy.Text = "Reference";
            this.tb_Spectroscopy.Visible = false;
            // 
            // tsbReferenceDatabase
            // 
            this.tsbReferenceDatabase.Name = "tsbReferenceDatabase";
            this.tsbReferenceDatabase.Text = "References";
            this.tsbReferenceDatabase.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.NeverHidden;
            this.tsbReferenceDatabase.ToolTipText = "Shows the Reference Database";
            this.tsbReferenceDatabase.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbReferenceFit
            // 
            this.tsbReferenceFit.Name = "tsbReferenceFit";
            this.tsbReferenceFit.Text = "Fit";
            this.tsbReferenceFit.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.ReferenceFit;
            this.tsbReferenceFit.ToolTipText = "Fits a Number of References to a Trace";
			this.tsbReferenceFit.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbBaseline
            // 
            this.tsbBaseline.Name = "tsbBaseline";
            this.tsbBaseline.Text = "Baseline";
            this.tsbBaseline.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.Baseline;
            this.tsbBaseline.ToolTipText = "Fits and Subtracts a Baseline from a Trace";
			this.tsbBaseline.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbMeasurementAssistant
            // 
            this.tsbMeasurementAssistant.Name = "tsbMeasurementAssistant";
            this.tsbMeasurementAssistant.Text = "Measurement\r\nAssistant";
            this.tsbMeasurementAssistant.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.MeasurementAssistant;
            this.tsbMeasurementAssistant.ToolTipText = "Runs a Transmission/Absorption Measurement";
            // The measurement assistant has the longest two-line label on this strip and takes
            // ExtraWideSize.
            this.tsbMeasurementAssistant.Size = FTSUserInterface.Controls.TouchScreenMenuButton.ExtraWideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbLineSearch
            // 
            this.tsbLineSearch.Name = "tsbLineSearch";
            this.tsbLineSearch.Text = "Line Search";
            this.tsbLineSearch.ButtonHideTag = RalleLin.Plugins.ButtonHideIdentifier.LineSearch;
            this.tsbLineSearch.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            this.tsbLineSearch.Visible = false;
            // 
            // tb_Help
            // 
            this.SetupMenu(this.tb_Help);
            // Help strip contents: the update check, a help drop-down button and About.
            // tsbShowHelp is a drop-down whose items are not filled in this class.
            this.tb_Help.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsbCheckForUpdates,
			this.tsbShowHelp,
			this.tsbAbout});
            this.tb_Help.Name = "tb_Help";
            this.tb_Help.Text = "toolStrip1";
            this.tb_Help.Visible = false;
            // 
            // tsbCheckForUpdates
            // 
            this.tsbCheckForUpdates.Name = "tsbCheckForUpdates";
            // The update check takes WideSize for its two-line label; clicking it runs
            // tsbCheckForUpdates_Click.
            this.tsbCheckForUpdates.Text = "Check for\r\nUpdates";
            this.tsbCheckForUpdates.ToolTipText = "Check for Updates on lumeno.example";
            this.tsbCheckForUpdates.Size = FTSUserInterface.Controls.TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbShowHelp
            // 
            this.tsbShowHelp.Name = "tsbShowHelp";
            this.tsbShowHelp.Text = "Help";
            this.tsbShowHelp.ToolTipText = "Help on Using this Software";
            this.tsbShowHelp.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
            // 
            // tsbAbout
            // 
            this.tsbAbout.Name = "tsbAbout";
            this.tsbAbout.Text = "About";
            this.tsbAbout.ToolTipText = "About this Software";
			this.tsbAbout.Size = FTSUserInterface.Controls.TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);

            // 
            // tsbThorlabsLogo
            // 
            this.tsbThorlabsLogo.AutoSize = false;
            // The logo button is image-only with no scaling. White is drawn transparent, and the
            // button has a fixed 148×24 size. Because DisplayStyle is Image, its Text is not
            // drawn; only the tooltip shows text.
            this.tsbThorlabsLogo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbThorlabsLogo.ImageTransparentColor = System.Drawing.Color.White;
            this.tsbThorlabsLogo.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbThorlabsLogo.Name = "tsbThorlabsLogo";
            this.tsbThorlabsLogo.Alignment = ToolStripItemAlignment.Right;
            this.tsbThorlabsLogo.Size = new System.Drawing.Size(148, 24);
            this.tsbThorlabsLogo.Text = "Lumeno";
            this.tsbThorlabsLogo.ToolTipText = "Visit Lumeno Website for more Information";
            // 
            // tsbCollapseMenu
            // 
            this.tsbCollapseMenu.AutoSize = false;
            // The collapse and full-screen buttons use the same image-only, unscaled, fixed 24×24
            // setup as the logo. All three are right-aligned on tb_MainMenu.
            this.tsbCollapseMenu.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbCollapseMenu.ImageTransparentColor = System.Drawing.Color.White;
            this.tsbCollapseMenu.ImageScaling = ToolStripItemImageScaling.None;
            this.tsbCollapseMenu.Name = "tsbCollapseMenu";
            this.tsbCollapseMenu.Alignment = ToolStripItemAlignment.Right;
            this.tsbCollapseMenu.Size = new System.Drawing.Size(24, 24);
            this.tsbCollapseMenu.Text = "Minimize Menu";
            this.tsbCollapseMenu.ToolTipText = "Minimize the Menu";
				
            // 
            // tsbFullScreen
            // 
            this.tsbFullScreen.AutoSize = false;
            this.tsbFullScreen.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbFullScreen.ImageTransparentColor = System.Drawing.Color.White;
			this.tsbFullScreen.ImageScaling = ToolStripItemImageScaling.None;
			this.tsbFullScreen.Name = "tsbFullScreen";
            this.tsbFullScreen.Alignment = ToolStripItemAlignment.Right;
            this.tsbFullScreen.Size = new System.Drawing.Size(24, 24);
            this.tsbFullScreen.Text = "Toggle Full Screen mode";
            this.tsbFullScreen.ToolTipText = "Toggle Full Screen mode";

            toolStripLabel1.Name = "toolStripLabel1";
            toolStripLabel1.Size = new System.Drawing.Size(40, 60);
            toolStripLabel1.Text = "x-Axis unit";
            toolStripLabel2.Name = "toolStripLabel2";
            toolStripLabel2.Size = new System.Drawing.Size(40, 60);
            toolStripLabel2.Text = "y-Axis";
            // Add controls to container
            this.Controls.Add(this.tb_Display);
            this.Controls.Add(this.tb_Level);
            this.Controls.Add(this.tb_Analysis);
            this.Controls.Add(this.tb_Math);
            this.Controls.Add(this.tb_Spectroscopy);
            this.Controls.Add(this.tb_File);
            this.Controls.Add(this.tb_Instrument);
            this.Controls.Add(this.tb_Marker);
            this.Controls.Add(this.tb_Help);
            this.Controls.Add(this.tb_MainMenu);
            // Each strip's layout is resumed without an immediate pass, then laid out once with
            // PerformLayout, after all items and properties are in place.
            this.tb_MainMenu.ResumeLayout(false);
            this.tb_MainMenu.PerformLayout();
            this.tb_Instrument.ResumeLayout(false);
            this.tb_Instrument.PerformLayout();
            this.tb_Display.ResumeLayout(false);
            this.tb_Display.PerformLayout();
            this.tb_Level.ResumeLayout(false);
            this.tb_Level.PerformLayout();
            this.tb_Marker.ResumeLayout(false);
            this.tb_Marker.PerformLayout();
            this.tb_Analysis.ResumeLayout(false);
            this.tb_Analysis.PerformLayout();
            this.tb_Math.ResumeLayout(false);
            this.tb_Math.PerformLayout();
            this.tb_Spectroscopy.ResumeLayout(false);
            this.tb_Spectroscopy.PerformLayout();
            this.tb_File.ResumeLayout(false);
            this.tb_File.PerformLayout();
            this.tb_Help.ResumeLayout(false);
            this.tb_Help.PerformLayout();
        }

        /// <summary>
        /// Stores the wait overlay that tsbCheckForUpdates_Click hands to each update check. Until
        /// this is called, the check receives null as its overlay.
        /// </summary>
        public void SetupOverlay(PleaseWaitOverlay pleaseWaitOverlay)
        {
            this.pleaseWaitOverlay = pleaseWaitOverlay;
        }

        /// <summary>
        /// Loads the start-repeat image from this type's resources on first use and caches it in
        /// m_startRepeatIcon. The cache matters because SetButtonTo never disposes any of the three
        /// cached images, so the same object can be restored each time the button toggles. If the
        /// lookup yields null, the field stays null and the lookup runs again on the next call.
        /// </summary>
        private System.Drawing.Image GetStartRepeatIcon()
        {
            if (null == m_startRepeatIcon)
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTSGUI.MainMenuSystem));
                m_startRepeatIcon = ((System.Drawing.Image)(resources.GetObject("tsbRepeat.Image")));
            }
            return m_startRepeatIcon;
        }

        /// <summary>
        /// Same lazy load for the single-acquisition start image, which is cached in
        /// m_startSingleIcon and protected from disposal in SetButtonTo.
        /// </summary>
        private System.Drawing.Image GetStartSingleIcon()
        {
            if (null == m_startSingleIcon)
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTSGUI.MainMenuSystem));
                m_startSingleIcon = ((System.Drawing.Image)(resources.GetObject("tsbSingle.Image")));
            }
            return m_startSingleIcon;
        }

        /// <summary>
        /// The stop image is shared by tsbRepeat's stop state and tsbSingle's cancel state. Keeping
        /// one cached instance lets both buttons show it at once. SetButtonTo's cache check then
        /// stops one button's switch back from disposing the image the other still shows.
        /// </summary>
        private System.Drawing.Image GetStopIcon()
        {
            if (null == m_stopIcon)
            {
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTSGUI.MainMenuSystem));
                m_stopIcon = ((System.Drawing.Image)(resources.GetObject("M_OCT_Stop")));
            }
            return m_stopIcon;
        }

		/// <summary>
		/// Returns a fixed 22×22, not DPI-scaled. SetupMenu applies it to every second-level strip,
		/// so items with the default ImageScaling.SizeToFit are drawn at this size.
		/// </summary>
		private System.Drawing.Size ImageScalingSize()
		{
			return new Size(22, 22);
		}

        /// <summary>
        /// Shared setup for the nine second-level strips: hidden grip, system rendering, the same
        /// location just below the 63-high main strip, a fixed 1059×63 size, tab index 4 and 22×22
        /// image scaling. All of them occupy one place, and SetMainMenuToolbar hides the old strip
        /// whenever it shows a new one.
        /// </summary>
        private void SetupMenu(System.Windows.Forms.ToolStrip tb)
        {
            tb.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            tb.Location = new System.Drawing.Point(0, 63);
            tb.RenderMode = ToolStripRenderMode.System;
            tb.Size = new System.Drawing.Size(1059, 63);
            tb.TabIndex = 4;
			tb.ImageScalingSize = ImageScalingSize();
            // The Load drop-down is rebuilt on every call. Because the rebuild clears the
            // drop-down first, the nine calls leave a single set of entries. This requires tsbLoad
            // to exist before the first SetupMenu call.
            Update_QuickLoadRecentSpectrumFilesMenu();
        }

        /// <summary>
        /// Assigns images to most buttons, using one ComponentResourceManager for this type.
        /// tsbRepeat and tsbSingle are absent because SetupControls already gave them icons through
        /// their start-state methods. A name missing from the resource set yields a null image, not
        /// an exception.
        /// </summary>
        private void SetupIcons()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FTSGUI.MainMenuSystem));
            // Logo on Top menu strip right side
            this.tsbThorlabsLogo.Image       = ((System.Drawing.Image)(resources.GetObject("tsbThorlabsLogo.Image")));
			// The resource names follow no single pattern ('icon_collapse', 'FullScreen', names
			// ending in '.Image', names ending in a size), so each string must match its entry in
			// the resource file exactly.
			this.tsbCollapseMenu.Image = ((System.Drawing.Image)(resources.GetObject("icon_collapse")));
			this.tsbFullScreen.Image   = ((System.Drawing.Image)(resources.GetObject("FullScreen")));
            // Icons for Menu File
            this.tsbSaveSingleTrace.Image   = ((System.Drawing.Image)(resources.GetObject("tsbSaveSingleTrace.Image")));
            this.tsbSaveAll.Image           = ((System.Drawing.Image)(resources.GetObject("tsbSaveAll.Image")));
            this.tsbSaveAllVisible.Image    = ((System.Drawing.Image)(resources.GetObject("tsbSaveAllVisible.Image")));
            this.tsbExportSingleTrace.Image = ((System.Drawing.Image)(resources.GetObject("tsbExportSingleTrace.Image")));
            this.tsbLoad.Image              = ((System.Drawing.Image)(resources.GetObject("tsbLoad.Image")));
            this.tsbAutoSaveConfig.Image    = ((System.Drawing.Image)(resources.GetObject("tsbAutoSaveConfig.Image")));
            this.tsbReplay.Image            = ((System.Drawing.Image)(resources.GetObject("tsbReplay.Image")));
            this.tsbSaveImage.Image         = ((System.Drawing.Image)(resources.GetObject("tsbSaveImage.Image")));
            this.tsbPrint.Image             = ((System.Drawing.Image)(resources.GetObject("tsbPrint.Image")));
            this.tsbScript.Image            = ((System.Drawing.Image)(resources.GetObject("tsbScript.Image")));
            // Icons for Menu Instrument
            this.tsbConnectDevices.Image      = ((System.Drawing.Image)(resources.GetObject("tsbConnectDevices.Image")));
            this.tsbViewDeviceDialog.Image    = ((System.Drawing.Image)(resources.GetObject("tsbViewDeviceDialog.Image")));
            // The sensors drop-down and auto setup use resource names that are not derived from
            // the field names. SetTSBAutoSetupToStartButton loads 'AutoSetup_32' again by the same
            // name.
            this.tsbSingleValueDeviceDialog.Image = ((System.Drawing.Image)(resources.GetObject("Generic_Device")));
            this.tsbRunAutoSetup.Image        = ((System.Drawing.Image)(resources.GetObject("AutoSetup_32")));
            this.tsbLoadAcquisitionSettings.Image = ((System.Drawing.Image)(resources.GetObject("tsbLoadAcquisitionSettings.Image")));
            this.tsbSaveAcquisitionSettings.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveAcquisitionSettings.Image")));
            this.tsbPulsedAcquisition.Image   = ((System.Drawing.Image)(resources.GetObject("tsbPulsedAcquisition.Image")));
            this.tsbCollectBackground.Image   = ((System.Drawing.Image)(resources.GetObject("tsbCollectBackground.Image")));
            this.tsbFreeSpaceAlign.Image      = ((System.Drawing.Image)(resources.GetObject("FreeSpaceAlignment.Image")));
            this.tsbSetPiezoAlignment.Image   = ((System.Drawing.Image)(resources.GetObject("SetPiezoAlignment.Image")));
            this.tsbRedoPiezoAlignment.Image  = ((System.Drawing.Image)(resources.GetObject("RedoPiezoAlignment.Image")));
            this.tsbPowerCalibration.Image    = ((System.Drawing.Image)(resources.GetObject("tsbPowerCalibration.Image")));
            this.tsbMotorCalibration.Image    = ((System.Drawing.Image)(resources.GetObject("tsbMotorCalibration.Image")));
            this.tsbWavelengthCalibration.Image = ((System.Drawing.Image)(resources.GetObject("tsbWavelengthCalibration.Image")));
            // Menu Display
            this.tsbGetXRangeFromMarkers.Image = ((System.Drawing.Image)(resources.GetObject("tsbGetXRangeFromMarkers.Image")));
            this.tsbGetFullXRange.Image        = ((System.Drawing.Image)(resources.GetObject("tsbGetFullXRange.Image")));
            this.tsbTogglePersistence.Image    = ((System.Drawing.Image)(resources.GetObject("Persistence.Image")));
            this.tsbDarkRoomMode.Image         = ((System.Drawing.Image)(resources.GetObject("DarkRoomMode.Image")));
            // Menu Level
            this.tsbGetYRangeFromMarkers.Image = ((System.Drawing.Image)(resources.GetObject("tsbGetYRangeFromMarkers.Image")));
            // Menu Marker
            this.tsbMarker1.Image                  = ((System.Drawing.Image)(resources.GetObject("tsbMarker1.Image")));
            this.tsbMarker2.Image                  = ((System.Drawing.Image)(resources.GetObject("tsbMarker1.Image")));
            this.tsbMarker3.Image                  = ((System.Drawing.Image)(resources.GetObject("tsbMarker3.Image")));
            this.tsbMarker4.Image                  = ((System.Drawing.Image)(resources.GetObject("tsbMarker3.Image")));
            this.tsbPeakFindMovableMarker.Image    = ((System.Drawing.Image)(resources.GetObject("tsbPeakFindMovableMarker.Image")));
            this.tsbValleyFindMovableMarker.Image  = ((System.Drawing.Image)(resources.GetObject("tsbValleyFindMovableMarker.Image")));
            this.tsbMovableMarkerSearchLeft.Image  = ((System.Drawing.Image)(resources.GetObject("tsbMovableMarkerSearchLeft.Image")));
            this.tsbMovableMarkerSearchRight.Image = ((System.Drawing.Image)(resources.GetObject("tsbMovableMarkerSearchRight.Image")));
            this.tsbAddFixedMarker.Image           = ((System.Drawing.Image)(resources.GetObject("tsbAddFixedMarker.Image")));
            this.tsbRemoveFixedMarker.Image        = ((System.Drawing.Image)(resources.GetObject("tsbRemoveFixedMarker.Image")));
            this.tsbClearFixedMarkers.Image        = ((System.Drawing.Image)(resources.GetObject("tsbClearFixedMarkers.Image")));
            this.tsbPeakFindMarker.Image           = ((System.Drawing.Image)(resources.GetObject("tsbPeakFindMarker.Image")));
            this.tsbValleyFindMarker.Image         = ((System.Drawing.Image)(resources.GetObject("tsbValleyFindMarker.Image")));

            // Icon for analysis
            this.tsbTimeSeries.Image    = ((System.Drawing.Image)(resources.GetObject("tsbTimeSeries.Image")));
            // Icon for math
            this.tsbSpectrumMath.Image                     = ((System.Drawing.Image)(resources.GetObject("tsbSpectrumMath.Image")));
			this.tsbCutTrace.Image                         = ((System.Drawing.Image)(resources.GetObject("tsbCutSpectrum.Image")));
			this.tsbApodize.Image                          = ((System.Drawing.Image)(resources.GetObject("apodize2_24")));
			this.tsbInvert.Image                           = ((System.Drawing.Image)(resources.GetObject("tsbInvert.Image")));
			this.tsbZeroOut.Image                          = ((System.Drawing.Image)(resources.GetObject("tsbZeroOut.Image")));
			this.tsbSmooth.Image                           = ((System.Drawing.Image)(resources.GetObject("tsbSmooth.Image")));
			this.tsbCurveFit.Image                         = ((System.Drawing.Image)(resources.GetObject("tsbCurveFit.Image")));
			this.tsbDerivative.Image                       = ((System.Drawing.Image)(resources.GetObject("Derivative_24")));
			this.tsbAddNoise.Image                         = ((System.Drawing.Image)(resources.GetObject("tsbAddNoise.Image")));
			this.tsbUnitConversion.Image                   = ((System.Drawing.Image)(resources.GetObject("tsbUnitConversion.Image")));
			this.tsbResample.Image                         = ((System.Drawing.Image)(resources.GetObject("tsbResample.Image")));
			this.tsbStitch.Image                           = ((System.Drawing.Image)(resources.GetObject("tsbStitch.Image")));
			this.tsbCalculateSpectrum.Image                = ((System.Drawing.Image)(resources.GetObject("CalculateSpectrum_24")));
			this.tsbCalculateInterferogram.Image           = ((System.Drawing.Image)(resources.GetObject("CalculateInterferogram_24")));
			this.tsbPhaseCorrectInterferogram.Image        = ((System.Drawing.Image)(resources.GetObject("tsbPhaseCorrectInterferogram.Image")));
			this.tsbCreateBlackbody.Image                  = ((System.Drawing.Image)(resources.GetObject("tsbCreateBlackbody.Image")));
            this.tsbUndo.Image                             = ((System.Drawing.Image)(resources.GetObject("tsbUndo.Image")));
            this.tsbRedo.Image                             = ((System.Drawing.Image)(resources.GetObject("tsbRedo.Image")));

			// Icon for spectroscopy
            this.tsbReferenceDatabase.Image       = ((System.Drawing.Image)(resources.GetObject("ReferenceDatabase_32")));
            this.tsbReferenceFit.Image             = ((System.Drawing.Image)(resources.GetObject("ReferenceFit_32")));
            this.tsbBaseline.Image                 = ((System.Drawing.Image)(resources.GetObject("BaselineCorrection_32")));
            this.tsbMeasurementAssistant.Image     = ((System.Drawing.Image)(resources.GetObject("tsbMeasurementAssistant.Image")));

            // Icons for Menu Help
            this.tsbCheckForUpdates.Image = ((System.Drawing.Image)(resources.GetObject("SoftwareUpdate.Image")));
            this.tsbShowHelp.Image        = ((System.Drawing.Image)(resources.GetObject("tsbShowHelp.Image")));
            this.tsbAbout.Image           = ((System.Drawing.Image)(resources.GetObject("tsbAbout.Image")));
        }

        /// <summary>
        /// Subscribes the handlers this class owns: settings, About, update check, full screen,
        /// logo, unit conversion and the File strip actions. It must run once, after SetupControls,
        /// because subscribing a second time would run each handler twice per click.
        /// </summary>
        private void SetupConnections()
        {
            // Events for the toplevel menu buttons
            
            // Menu Help
            this.tsbSetup.Click               += new System.EventHandler(this.tsbSetup_Click);
            this.tsbAbout.Click               += new System.EventHandler(this.tsbAbout_Click);
            this.tsbCheckForUpdates.Click += new System.EventHandler(this.tsbCheckForUpdates_Click);

            // Menu Right Side
            this.tsbFullScreen.Click          += new System.EventHandler(this.tsbFullScreen_Click);
            this.tsbThorlabsLogo.Click        += new System.EventHandler(this.tsbThorlabsLogo_Click);

            // Menu math
            this.tsbUnitConversion.Click      += new System.EventHandler(this.tsbUnitConversion_Click);
            // Menu File
            this.tsbSaveSingleTrace.Click += new System.EventHandler(this.tsbSaveSingleTrace_Click);
            this.tsbExportSingleTrace.Click += new System.EventHandler(this.tsbExportSingleTrace_Click);
            // ButtonClick fires only for the main part of the split button. Clicking the arrow
            // opens the recent-file drop-down instead.
            this.tsbLoad.ButtonClick          += new System.EventHandler(this.tsbLoad_Click);
            this.tsbSaveAll.Click         += new System.EventHandler(this.tsbSaveAllTraces_Click);
            this.tsbSaveAllVisible.Click  += new System.EventHandler(this.tsbSaveAllVisibleTraces_Click);
            this.tsbAutoSaveConfig.Click += new System.EventHandler(this.tsbAutoSaveConfig_Click);
        }

        /// <summary>
        /// Selects the Main Menu to display.
        /// </summary>
        /// <param name="sender">The sender of the event, also the ToolStripButton to be selected</param>
        /// <param name="e">Additional EventArgs</param>
        private void SetMainMenuToolbar(object sender, EventArgs e)
        {
            // The sender must be a ToolStripButton; anything else throws InvalidCastException
            // here.
            ToolStripButton newBtn = (ToolStripButton)sender;
            // Buttons without a strip, such as settings, logo, collapse or full screen, map to
            // null, and the current selection stays as it is.
            ToolStrip correspondingMenu = GetAssociatedToolStrip(newBtn);
            if (correspondingMenu != null)
            {
                // Selecting the category already shown does nothing, so a second click never
                // toggles the menu off. Example: with tb_File shown, clicking tsbDisplay hides
                // tb_File, unchecks tsbFile, then shows tb_Display and checks tsbDisplay. Clicking
                // tsbDisplay again changes nothing.
                if (m_curToolStrip != correspondingMenu)
                {
                    // Hide the old Menu
                    if (m_curToolStrip != null)
                    {
                        // On the first selection m_curToolStrip is null, and there is nothing to
                        // hide. This method assigns the strip and the button together, so a
                        // non-null strip set here comes with its button.
                        m_curToolStrip.Visible = false;
                        m_curToolStripButton.Checked = false;
                    }
                    // Show the new Menu and Button
                    m_curToolStrip = correspondingMenu;
                    correspondingMenu.Visible = true;
                    m_curToolStripButton = newBtn;
                    newBtn.Checked = true;
                }
            }
        }

        private ToolStrip GetAssociatedToolStrip(ToolStripButton btn)
        {
            // Maps a category button to its strip by reference comparison in a fixed if-chain. A
            // new category needs both an entry here and a strip set up through SetupMenu.
            if (btn == this.tsbInstrument)
                return tb_Instrument;
            else if (btn == this.tsbFile)
                return tb_File;
            else if (btn == this.tsbDisplay)
                return tb_Display;
            else if (btn == this.tsbLevel)
                return tb_Level;
            else if (btn == this.tsbMarker)
                return tb_Marker;
            else if (btn == this.tsbMath)
                return tb_Math;
            else if (btn == this.tsbSpectroscopy)
                return tb_Spectroscopy;
            else if (btn == this.tsbAnalysis)
                return tb_Analysis;
            else if (btn == this.tsbHelp)
                return tb_Help;
            else
                return null;
        }

		private void tsbSetup_Click(object sender, EventArgs e)
		{
            if (OnShowSetupDialog != null)
            {
                // Only forwards the click. Opening the settings dialog is left to whoever
                // subscribes to OnShowSetupDialog.
                OnShowSetupDialog(sender, e);
            }
		}

		private void tsbAbout_Click(object sender, EventArgs e)
		{
			// SetOwnerOfWindow attaches the dialog to m_owner first. ShowDialog then blocks this
			// handler until the About dialog closes.
			AboutDialog aboutDialog = new AboutDialog();
				FTSUserInterface.WindowsFormsUtil.SetOwnerOfWindow(m_owner, aboutDialog);
			aboutDialog.ShowDialog();
		}

		/// <summary>
		/// Check for updates on the web server
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Additional EventArgs</param>
		private void tsbCheckForUpdates_Click(object sender, EventArgs e)
		{
            // A new update check is built on every click from the global device manager and user
            // settings. The overlay and owner are set on it before Run is called.
            var softwareUpdateCheck = new SoftwareUpdateCheck(GlobalData.DeviceManager(), GlobalData.UserSettings());
            softwareUpdateCheck.Overlay = this.pleaseWaitOverlay;
            softwareUpdateCheck.OwningWindow = m_owner;
            softwareUpdateCheck.Run();      
		}

		private void tsbFullScreen_Click(object sender, EventArgs e)
		{
            if (OnToggleFullScreen != null)
            {
                OnToggleFullScreen(sender, e);
            }
		}

		private void tsbThorlabsLogo_Click(object sender, EventArgs e)
		{
			// Process.Start with a web address asks the shell to open it in the default browser.
			// Any exception is caught and reported in a message box that includes the exception
			// message, so a failure never escapes the click handler.
			try
			{
				System.Diagnostics.Process.Start("https://www.lumeno.example/");
			}
			catch (Exception expt)
			{
				MessageBox.Show(string.Format("Failed to open web browser, please open a web browser and visit https://www.lumeno.example. Error Message retrieved was {0:S}", expt.Message), "Sorry!", MessageBoxButtons.OK);
			}
		}

		private void tsbUnitConversion_Click(object sender, EventArgs e)
		{
			// Creates a fresh UnitConversionDialogController on every click and calls its Show
			// with m_owner.
			new FTSGUIController.MathDialog.UnitConversionDialogController().Show(m_owner);
		}

		private void tsbSaveSingleTrace_Click(object sender, EventArgs e)
		{
            // Subscribers perform the save. The drop-down is rebuilt afterwards, so a file that
            // the save recorded in the application history shows up at once.
            if (OnSaveActiveTrace != null)
            {
                OnSaveActiveTrace(sender, e);
            }
            Update_QuickLoadRecentSpectrumFilesMenu();
		}

		private void tsbExportSingleTrace_Click(object sender, EventArgs e)
		{
            // Export only forwards the click and, unlike the save actions, does not rebuild the
            // recent-file list.
            if (OnExportActiveTrace != null)
            {
                OnExportActiveTrace(sender, e);
            }
		}

		private void tsbSaveAllTraces_Click(object sender, EventArgs e)
		{
            if (OnSaveAllTraces != null)
            {
                // Same pattern as the single save: first forward to subscribers, then rebuild the
                // recent-file list from the history they may have updated.
                OnSaveAllTraces(sender, e);
            }
            Update_QuickLoadRecentSpectrumFilesMenu();
		}

		private void tsbSaveAllVisibleTraces_Click(object sender, EventArgs e)
		{
            if (OnSaveAllVisibleTraces != null)
            {
                // Save All Visible follows the same forward-then-rebuild order as the other save
                // handlers.
                OnSaveAllVisibleTraces(sender, e);
            }
            Update_QuickLoadRecentSpectrumFilesMenu();
		}

        private void tsbAutoSaveConfig_Click(object sender, EventArgs e)
        {
            if (OnAutoSave != null)
            {
                // Auto Save only forwards the click; configuring auto-save is left to the
                // subscriber.
                OnAutoSave(sender, e);
            }
        }

        private void tsbLoad_Click(object sender, EventArgs e)
        {
            // Passes null and -1 to LoadTraceFromFile; the recent-file items pass the same -1 but
            // with a path. The list is rebuilt afterwards, so a newly loaded file appears in the
            // drop-down.
            this.m_fileLoadUI.LoadTraceFromFile(null, -1);
            Update_QuickLoadRecentSpectrumFilesMenu();
        }


        private void tsbLoadSpectrumSettings_QuickSetItem_Click(object sender, EventArgs e)
        {
            // Reads back the full path that Update_QuickLoadRecentSpectrumFilesMenu stored in Tag.
            // The sender is normally one of those menu items. For any other sender the as-cast
            // gives null and the Tag access throws.
            string pathToLoad = (sender as ToolStripMenuItem).Tag as string;
            this.m_fileLoadUI.LoadTraceFromFile(pathToLoad, -1);
            Update_QuickLoadRecentSpectrumFilesMenu();
        }

        private void Update_QuickLoadRecentSpectrumFilesMenu()
        {
            // The drop-down is cleared first, so each rebuild replaces the entries rather than
            // adding to them. With an empty history, the drop-down simply stays empty.
            tsbLoad.DropDownItems.Clear();

            // Rebuild the Recently Loaded File list
            var appHistory = GlobalData.ApplicationHistory();
            // At most five entries, taken from the front of the history list. Example: 8 recent
            // files give a count of 5 and items for list indexes 0 to 4, and 3 files give 3 items.
            // With 0 files the method returns before the array is replaced, so the field keeps
            // whatever array it held before.
            uint count = Math.Min(5u, (uint)appHistory.RecentSpectrumFiles.List.Count);
            if (count < 1)
                return;

            // Each rebuild creates a fresh array and fresh items, each with exactly one Click
            // subscription, so handlers never stack up on an existing item.
            tsbRecentSpectrumFilesSettings_QuickSetItem = new System.Windows.Forms.ToolStripMenuItem[count];
            for (uint group = 0; group < count; ++group)
            {
                tsbRecentSpectrumFilesSettings_QuickSetItem[group] = new System.Windows.Forms.ToolStripMenuItem();
                // Item names end in their index; the first is
                // tsbLoadSpectrumSettings_QuickSetItem0.
                tsbRecentSpectrumFilesSettings_QuickSetItem[group].Name = "tsbLoadSpectrumSettings_QuickSetItem" + group;

                string determinedFileName = appHistory.RecentSpectrumFiles.List[(int)group];
                // The item shows only the file name. The tooltip and Tag keep the full path, and
                // the Tag is what the click handler loads.
                tsbRecentSpectrumFilesSettings_QuickSetItem[group].Text = RalleLin.FileIO.FileSystem.GetFileName(determinedFileName);
                tsbRecentSpectrumFilesSettings_QuickSetItem[group].ToolTipText = determinedFileName;
                tsbRecentSpectrumFilesSettings_QuickSetItem[group].Click += new System.EventHandler(tsbLoadSpectrumSettings_QuickSetItem_Click);
                tsbRecentSpectrumFilesSettings_QuickSetItem[group].Tag = determinedFileName;
            }

            // Items are added in history order, so the first history entry appears at the top of
            // the drop-down.
            tsbLoad.DropDownItems.AddRange(tsbRecentSpectrumFilesSettings_QuickSetItem);
        }

        /// <summary>
        /// Switches a button's text, tooltip, image and size together, keyed on the text. If the
        /// text already equals expectedText, nothing changes, including the image. On a real change
        /// the button gets DefaultSize for the current ScreenDPI. The previous image is disposed
        /// unless it is null or one of the three cached icons, which are reused across toggles and
        /// must stay valid.
        /// </summary>
        private void SetButtonTo(TouchScreenMenuButton button, string expectedText, string expectedtooltip, System.Drawing.Image expectedImage)
        {
            // String.Equals is an ordinal, case-sensitive compare, so 'Sto&p' and 'Stop' count as
            // different texts.
            if (!button.Text.Equals(expectedText))
            {
                button.Text = expectedText;
                button.ToolTipText = expectedtooltip;
                // The old image is read before the new one is assigned, so it can be disposed once
                // the button no longer refers to it.
                var oldImage = button.Image;
                button.Image = expectedImage;
                button.Size = TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);

                // Example: when tsbRepeat goes from start to stop, the old image is
                // m_startRepeatIcon and is kept. When tsbRunAutoSetup holds an image loaded from
                // resources and its text changes through the string overload, that old image is
                // not cached and is disposed.
                if (null != oldImage &&
                    oldImage != m_startRepeatIcon &&
                    oldImage != m_stopIcon &&
                    oldImage != m_startSingleIcon)
                {
                    oldImage.Dispose();
                }
            }
        }

        /// <summary>
        /// Resource-name overload. The image is looked up only when the text differs, so an
        /// unchanged button costs no resource load. The freshly loaded image goes to the other
        /// overload, which may dispose it on a later switch because it is not one of the cached
        /// icons.
        /// </summary>
        private void SetButtonTo(TouchScreenMenuButton button, string expectedText, string expectedtooltip, String expectedImage)
        {
            if (!button.Text.Equals(expectedText))
            {
                System.Drawing.Image actualImage = ((System.Drawing.Image)(new System.ComponentModel.ComponentResourceManager(typeof(FTSGUI.MainMenuSystem)).GetObject(expectedImage)));
                SetButtonTo(button, expectedText, expectedtooltip, actualImage);
            }
        }
		#endregion

        /// <summary>
        /// The strip fields are public so owning code can reach them directly. All are created and
        /// added to Controls in SetupControls.
        /// </summary>
        public FTSUserInterface.Controls.ToolStripEx tb_MainMenu;
        public FTSUserInterface.Controls.ToolStripEx tb_File;
        public FTSUserInterface.Controls.ToolStripEx tb_Instrument;
        public FTSUserInterface.Controls.ToolStripEx tb_Display;
        public FTSUserInterface.Controls.ToolStripEx tb_Level;
        public FTSUserInterface.Controls.ToolStripEx tb_Marker;
        public FTSUserInterface.Controls.ToolStripEx tb_Analysis;
        public FTSUserInterface.Controls.ToolStripEx tb_Math;
        public FTSUserInterface.Controls.ToolStripEx tb_Spectroscopy;
        public FTSUserInterface.Controls.ToolStripEx tb_Help;
        public System.Windows.Forms.ToolStripButton tsbFile;
        public System.Windows.Forms.ToolStripButton tsbInstrument;
        public System.Windows.Forms.ToolStripButton tsbDisplay;
        public System.Windows.Forms.ToolStripButton tsbLevel;
        public System.Windows.Forms.ToolStripButton tsbMarker;
        public System.Windows.Forms.ToolStripButton tsbAnalysis;
        public System.Windows.Forms.ToolStripButton tsbMath;
        public System.Windows.Forms.ToolStripButton tsbSpectroscopy;
        public System.Windows.Forms.ToolStripButton tsbSetup;
        public System.Windows.Forms.ToolStripButton tsbHelp;
        public System.Windows.Forms.ToolStripButton tsbCollapseMenu;
        public System.Windows.Forms.ToolStripButton tsbFullScreen;
        public System.Windows.Forms.ToolStripButton tsbThorlabsLogo;
        public System.Windows.Forms.ToolStripButton tsbUpdateAvailableNotification;
        public System.Windows.Forms.ToolStrip[] m_secondaryMenu;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSaveSingleTrace;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSaveAll;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSaveAllVisible;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbExportSingleTrace;
        public System.Windows.Forms.ToolStripSplitButton tsbLoad;
        /// <summary>
        /// Holds the recent-file items from the last non-empty rebuild; each rebuild replaces the
        /// whole array.
        /// </summary>
        public System.Windows.Forms.ToolStripMenuItem[] tsbRecentSpectrumFilesSettings_QuickSetItem;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbAutoSaveConfig;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbReplay;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSaveImage;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPrint;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbScript;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbRepeat;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSingle;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbConnectDevices;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbViewDeviceDialog;
        public System.Windows.Forms.ToolStripDropDownButton tsbSingleValueDeviceDialog;
        public System.Windows.Forms.ToolStripMenuItem[] tsbSingleValueDevice_QuickSetItem;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbRunAutoSetup;
        public System.Windows.Forms.ToolStripSplitButton tsbLoadAcquisitionSettings;
        public System.Windows.Forms.ToolStripMenuItem[] tsbLoadAcquisitionSettings_QuickSetItem;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSaveAcquisitionSettings;
        public System.Windows.Forms.ToolStripSeparator sepDetectorSignal;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbDetectorSignal;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPulsedAcquisition;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCollectBackground;
        public System.Windows.Forms.ToolStripSeparator sepFreeSpaceAlign;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbFreeSpaceAlign;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSetPiezoAlignment;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbRedoPiezoAlignment;
        public System.Windows.Forms.ToolStripSeparator sepWavelengthCalibration;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbWavelengthCalibration;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPowerCalibration;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbMotorCalibration;
        public System.Windows.Forms.ToolStripComboBox cbSplitView;
        public System.Windows.Forms.ToolStripLabel tslXRange;
        public ToolStripNumericInputBox tsbXMin;
        public ToolStripNumericInputBox tsbXMax;
        public System.Windows.Forms.ToolStripLabel tslXUnit;
        public System.Windows.Forms.ToolStripButton tsbGetXRangeFromMarkers;
        public System.Windows.Forms.ToolStripButton tsbGetFullXRange;
        public System.Windows.Forms.ToolStripButton tsbTogglePersistence;
        public System.Windows.Forms.ToolStripDropDownButton tsbLegend;
        public System.Windows.Forms.ToolStripMenuItem[] tsbLegend_QuickSetItem;
        public System.Windows.Forms.ToolStripButton tsbDarkRoomMode;
        public System.Windows.Forms.ToolStripComboBox cbYRangeOption;
        public ToolStripNumericInputBox tsbYMin;
        public ToolStripNumericInputBox tsbYMax;
        public System.Windows.Forms.ToolStripLabel refLevelUnitLabel;
        public System.Windows.Forms.ToolStripButton tsbGetYRangeFromMarkers;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbMarker1;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbMarker2;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbMarker3;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbMarker4;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPeakFindMovableMarker;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbValleyFindMovableMarker;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbMovableMarkerSearchLeft;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbMovableMarkerSearchRight;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbAddFixedMarker;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbRemoveFixedMarker;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbClearFixedMarkers;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPeakFindMarker;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbValleyFindMarker;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbWavemeter;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCoherence;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbOSNR;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbORR;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPeakTracking;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbValleyTracking;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbColor;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCurveFitAnalysis;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPower;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbStatistics;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbTimeSeries;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPassFail;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSpectrumMath;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbUnitConversion;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCutTrace;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbZeroOut;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbSmooth;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbDerivative;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbInvert;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbAddNoise;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbResample;
        public System.Windows.Forms.ToolStripSeparator sepSpectrumMath;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCalculateInterferogram;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCreateBlackbody;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbStitch;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCurveFit;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbConvolveTrace;
        public System.Windows.Forms.ToolStripSeparator sepIgramMath;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCalculateSpectrum;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbApodize;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbPhaseCorrectInterferogram;
        public System.Windows.Forms.ToolStripSeparator sepUndoRedo;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbUndo;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbRedo;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbReferenceDatabase;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbReferenceFit;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbBaseline;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbMeasurementAssistant;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbLineSearch;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbCheckForUpdates;
        public System.Windows.Forms.ToolStripDropDownButton tsbShowHelp;
        public System.Windows.Forms.ToolStripItem[] tsbShowHelp_QuickSetItem;
        public FTSUserInterface.Controls.TouchScreenMenuButton tsbAbout;
        public System.Windows.Forms.ToolStripLabel toolStripLabel1;
        public System.Windows.Forms.ToolStripLabel toolStripLabel2;
        /// <summary>
        /// The strip currently shown by SetMainMenuToolbar and its checked category button. Both
        /// are null until the first selection, and that method assigns them as a pair.
        /// </summary>
        public System.Windows.Forms.ToolStrip m_curToolStrip;
        public System.Windows.Forms.ToolStripButton m_curToolStripButton;
        /// <summary>
        /// The five alignment and calibration buttons, collected at the end of InitializeComponent
        /// after they exist. This class only builds the array.
        /// </summary>
        public FTSUserInterface.Controls.TouchScreenMenuButton[] buttonsToDisableDuringSweep;
        /// <summary>
        /// Set by SetupOverlay and passed to each update check as its overlay.
        /// </summary>
        public FTSUserInterface.Dialogs.PleaseWaitOverlay pleaseWaitOverlay;
        /// <summary>
        /// Disposed in Dispose(bool) only when it is non-null.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Lazy caches filled by the three Get…Icon methods. SetButtonTo never disposes an image
        /// that is one of these three.
        /// </summary>
        private System.Drawing.Image m_startRepeatIcon = null;
        private System.Drawing.Image m_startSingleIcon = null;
        private System.Drawing.Image m_stopIcon = null;
	}
}
