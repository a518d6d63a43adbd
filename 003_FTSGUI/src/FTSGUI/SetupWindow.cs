/*
 * Gives the user a settings window: it copies values from a shared SoftwareSettings object into
 * its controls, lets the user edit them, and writes them back on OK or Apply. On load it registers
 * the settings, the device manager and both trace collections with SetupWindow_Controller, embeds
 * the active device's own setup panel when there is one, fills the Display, Peak Track and System
 * pages, and rebuilds the tab list. Applying first asks for confirmation before destructive
 * changes and lets the device panel apply its values. It then writes the display values and hands
 * peak-track and system values to the controller. ChangeUserSettings listeners receive a
 * SoftwareSettings built from the values before the change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using FTSUserInterface.Dialogs;

namespace FTSGUI
{
    /// <summary>
    /// The controls act as an editing buffer. Nothing reaches m_userSettings until ApplySettings
    /// runs, except the dark room flag, which DarkRoomCheckedChanged writes at once.
    /// </summary>
    public class SetupWindow : Form
    {
        #region Events

        /// <inheritdoc cref="UserSettingsChangeHandler" />
        [Category("Action")]
        public event UserSettingsChangeHandler ChangeUserSettings;

        /// <summary>
        /// Triggers when the "Adv/Basic Mode" button is clicked.
        /// </summary>
        [Category("Action")]
        public event EventHandler AdvBasicModeButtonClicked;

        /// <summary>
        /// RestoreDefaultSettings is triggered when the user chooses to restore all settings to their default values.
        /// </summary>
        [Category("Action")]
        [Description("RestoreDefaultSettings is triggered when the user chooses to restore all settings to their default values.")]
        public event EventHandler RestoreDefaultSettings;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the initially shown TabPage index.
        /// </summary>
        [Category("Properties")]
        [Description("The initially shown tab page")]
        #pragma warning disable CS1591 // no documentation in event styled forms
        public int SelectedTabPage
        {
            // The index counts pages in the tab control's current order. SetupWindow_Load clears
            // and re-adds the pages, with Active Device first only when it is shown, so the same
            // index can point to a different page before and after loading.
            get { return tabControl.SelectedIndex; }
            set { tabControl.SelectedIndex = value; }
        }

        #endregion

        #region Members

        /// <summary>Current settings that can be modified by this form.</summary>
        public RalleLin.SoftwareSettings m_userSettings;

        /// <summary>Collection of Spectra.</summary>
        public RalleLin.ITraceCollection m_spectrumTraces;

        /// <summary>Collection of Interferograms.</summary>
        public RalleLin.ITraceCollection m_interferogramTraces;

        /// <summary>Flags this window to work in read only mode.</summary>
        public bool m_isReadOnly = false;

        /// <summary>Settings for peak calculation.</summary>
        public RalleLin.Analysis.IAnalysisOptions m_peakTrackOptions = null;

        /// <summary>
        /// Handles the setup windows business logic.
        /// </summary>
        private SetupWindow_Controller m_controller = null;

        /// <summary>Setup panel of the active device, if it provides one.</summary>
        private RalleLin.Plugins.IDeviceSetupPanel panel_DeviceSetup;

        private System.Windows.Forms.TableLayoutPanel displayTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel colorsTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tracesTableLayoutPanel;
        /// <summary>
        /// InitializeComponent puts no pages into it; SetupWindow_Load adds them.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage_display;
        private System.Windows.Forms.TabPage tabPage_peakTrack;
        private System.Windows.Forms.TabPage tabPage_system;
        private System.Windows.Forms.TabPage tabPage_Device;
        private System.Windows.Forms.TabPage tabPage_Reset;
        private System.Windows.Forms.Label lbl_DarkRoomMode;
        private System.Windows.Forms.CheckBox cb_DarkRoomMode;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// Each color swatch label's BackColor is the edited value itself. Load_DisplayPage fills
        /// it from the settings, OnDoubleClickColorLabel and DarkRoomCheckedChanged change it, and
        /// ApplyDisplaySettings reads it back.
        /// </summary>
        private System.Windows.Forms.Label lbl_GraphBackgroundColor;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.ColorDialog colorDialog;
        private System.Windows.Forms.GroupBox gbColors;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label lbl_GraphVBarColor;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label lbl_GraphGridColor;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label lbl_GraphFixedMarkerColor;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label lbl_GraphHBarColor;
        private SettingsPanel_PeakTrack settingsPanel_peakTrack;
        private SettingsPanel_SystemSettings settingsPanel_SystemSettings;
        private System.Windows.Forms.GroupBox gbTraces;
        /// <summary>
        /// Range 1 to 10; Load_DisplayPage clamps the stored width into it.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudLineWidth;
        private System.Windows.Forms.Label lbl_LineWidth;
        private System.Windows.Forms.Label lbl_Legend;
        private System.Windows.Forms.Label lbl_Persistence;
        private System.Windows.Forms.CheckBox cb_scaleIgram;
        private System.Windows.Forms.CheckBox cb_ShowDataCrosses;
        private System.Windows.Forms.CheckBox cb_EnableDisplayPersistence;
        private System.Windows.Forms.Label lbl_PersistenceSpeed;
        /// <summary>
        /// Shows the stored persistence speed plus one, in the range 2 to 10; ApplyDisplaySettings
        /// subtracts the one again.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudPersistence;
        private System.Windows.Forms.ComboBox cb_legendOption;
        /// <summary>
        /// Range 1 to 26. Setting it below the stored trace count requires confirmation in
        /// ApplySettings.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudTraceNum;
        private System.Windows.Forms.Label lbl_TraceNum;
        /// <summary>
        /// Visible only when the Active Device page is shown, and disabled at the Service
        /// experience level.
        /// </summary>
        private System.Windows.Forms.Button btn_AdvBasicMode;
        private System.Windows.Forms.GroupBox gbSpectrum_SpectrumPage;
        private System.Windows.Forms.Button btn_RestoreDefaultSettings;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Construction & Destruction
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupWindow" /> class.
        /// </summary>
        public SetupWindow()
        {
            // Create new Controller instance (used by the designer code for the legend options).
            m_controller = new SetupWindow_Controller();
            // Required for Windows Form Designer support
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the designer container; the embedded device setup panel is disposed
                // separately in On_FormClosed.
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.displayTableLayoutPanel = new ThorlabsTableLayoutPanel();
            this.colorsTableLayoutPanel = new ThorlabsTableLayoutPanel();
            this.tracesTableLayoutPanel = new ThorlabsTableLayoutPanel();
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.gbSpectrum_SpectrumPage = new System.Windows.Forms.GroupBox();
            this.settingsPanel_peakTrack = new SettingsPanel_PeakTrack(m_spectrumTraces);
            this.settingsPanel_SystemSettings = new SettingsPanel_SystemSettings();
            this.tabPage_display = new System.Windows.Forms.TabPage();
            this.tabPage_Device = new System.Windows.Forms.TabPage();
            this.tabPage_peakTrack = new System.Windows.Forms.TabPage();
            this.tabPage_system = new System.Windows.Forms.TabPage();
            this.tabPage_Reset = new System.Windows.Forms.TabPage();
            this.gbTraces = new System.Windows.Forms.GroupBox();
            this.nudTraceNum = new System.Windows.Forms.NumericUpDown();
            this.lbl_TraceNum = new System.Windows.Forms.Label();
            this.nudLineWidth = new System.Windows.Forms.NumericUpDown();
            this.lbl_LineWidth = new System.Windows.Forms.Label();
            this.lbl_Legend = new System.Windows.Forms.Label();
            this.lbl_Persistence = new System.Windows.Forms.Label();
            this.cb_scaleIgram = new System.Windows.Forms.CheckBox();
            this.cb_ShowDataCrosses = new System.Windows.Forms.CheckBox();
            this.cb_EnableDisplayPersistence = new System.Windows.Forms.CheckBox();
            this.nudPersistence = new System.Windows.Forms.NumericUpDown();
            this.lbl_PersistenceSpeed = new System.Windows.Forms.Label();
            this.cb_legendOption = new System.Windows.Forms.ComboBox();
            this.gbColors = new System.Windows.Forms.GroupBox();
            this.label20 = new System.Windows.Forms.Label();
            this.lbl_GraphFixedMarkerColor = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.lbl_GraphHBarColor = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.lbl_GraphVBarColor = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.lbl_GraphGridColor = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.lbl_GraphBackgroundColor = new System.Windows.Forms.Label();
            this.btn_RestoreDefaultSettings = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.btn_AdvBasicMode = new System.Windows.Forms.Button();
            this.lbl_DarkRoomMode = new System.Windows.Forms.Label();
            this.cb_DarkRoomMode = new System.Windows.Forms.CheckBox();
            this.tabControl.SuspendLayout();
            this.gbSpectrum_SpectrumPage.SuspendLayout();
            this.gbTraces.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTraceNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLineWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPersistence)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPersistence)).BeginInit();
            this.gbColors.SuspendLayout();
            this.tabPage_display.SuspendLayout();
            this.tabPage_Device.SuspendLayout();
            this.tabPage_peakTrack.SuspendLayout();
            this.tabPage_system.SuspendLayout();
            this.tabPage_Reset.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.ItemSize = new System.Drawing.Size(70, 50);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Normal;
            this.tabControl.Location = new System.Drawing.Point(2, 12);
            this.tabControl.Multiline = true;
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(608, 478);
            this.tabControl.TabIndex = 0;
            this.tabControl.ShowToolTips = true;
            // 
            // gbSpectrum_SpectrumPage
            // 
            this.gbSpectrum_SpectrumPage.Location = new System.Drawing.Point(29, 112);
            this.gbSpectrum_SpectrumPage.Name = "gbSpectrum_SpectrumPage";
            this.gbSpectrum_SpectrumPage.Size = new System.Drawing.Size(399, 55);
            this.gbSpectrum_SpectrumPage.TabIndex = 9;
            this.gbSpectrum_SpectrumPage.TabStop = false;
            this.gbSpectrum_SpectrumPage.Text = "Spectrum";
            //
            // tracesTableLayoutPanel
            //
            this.tracesTableLayoutPanel.RowCount = 10;
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 15f));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 15f));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tracesTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.tracesTableLayoutPanel.ColumnCount = 2;
            this.tracesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40f));
            this.tracesTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60f));
            this.tracesTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tracesTableLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.None;
            this.tracesTableLayoutPanel.Margin = new System.Windows.Forms.Padding(1);
            this.tracesTableLayoutPanel.Name = "displayTableLayoutPanel";
            this.tracesTableLayoutPanel.TabIndex = 2;
            // 
            // lbl_TraceNum
            // 
            this.lbl_TraceNum.Margin = new System.Windows.Forms.Padding(8);
            this.nudTraceNum.Margin = new System.Windows.Forms.Padding(8);
            tracesTableLayoutPanel.Controls.Add(this.lbl_TraceNum, 0, 1);
            tracesTableLayoutPanel.Controls.Add(this.nudTraceNum, 1, 1);
            //
            // lbl_LineWidth
            //
            this.lbl_LineWidth.Margin = new System.Windows.Forms.Padding(8);
            this.nudLineWidth.Margin = new System.Windows.Forms.Padding(8);
            tracesTableLayoutPanel.Controls.Add(this.lbl_LineWidth, 0, 2);
            tracesTableLayoutPanel.Controls.Add(this.nudLineWidth, 1, 2);
            //
            // lbl_Legend
            //
            this.lbl_Legend.Margin = new System.Windows.Forms.Padding(8);
            this.cb_legendOption.Margin = new System.Windows.Forms.Padding(8);
            tracesTableLayoutPanel.Controls.Add(this.lbl_Legend, 0, 3);
            tracesTableLayoutPanel.Controls.Add(this.cb_legendOption, 1, 3);
            //
            // cb_ShowDataCrosses
            //
            this.cb_ShowDataCrosses.Margin = new System.Windows.Forms.Padding(8);
            tracesTableLayoutPanel.Controls.Add(this.cb_ShowDataCrosses, 1, 4);
            //
            // cb_scaleIgram
            //
            this.cb_scaleIgram.Margin = new System.Windows.Forms.Padding(8);
            tracesTableLayoutPanel.Controls.Add(this.cb_scaleIgram, 1, 5);
            //
            // lbl_Persistence
            //
            this.lbl_Persistence.Margin = new System.Windows.Forms.Padding(8);
            this.cb_EnableDisplayPersistence.Margin = new System.Windows.Forms.Padding(8);
            this.nudPersistence.Margin = new System.Windows.Forms.Padding(8);
            this.lbl_PersistenceSpeed.Margin = new System.Windows.Forms.Padding(8);
            tracesTableLayoutPanel.Controls.Add(this.lbl_Persistence, 0, 7);
            tracesTableLayoutPanel.Controls.Add(this.cb_EnableDisplayPersistence, 1, 7);
            tracesTableLayoutPanel.Controls.Add(this.lbl_PersistenceSpeed, 0, 8);
            tracesTableLayoutPanel.Controls.Add(this.nudPersistence, 1, 8);
            // 
            // nudTraceNum
            // 
            this.nudTraceNum.Location = new System.Drawing.Point(119, 25);
            this.nudTraceNum.Maximum = new decimal(new int[] {
            26,
            0,
            0,
            0});
            this.nudTraceNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudTraceNum.Name = "nudTraceNum";
            this.nudTraceNum.Size = new System.Drawing.Size(73, 20);
            this.nudTraceNum.TabIndex = 3;
            this.nudTraceNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbl_TraceNum
            //          
            this.lbl_TraceNum.AutoSize = true;
            this.lbl_TraceNum.Location = new System.Drawing.Point(21, 30);
            this.lbl_TraceNum.Name = "lbl_TraceNum";
            this.lbl_TraceNum.Size = new System.Drawing.Size(92, 13);
            this.lbl_TraceNum.TabIndex = 2;
            this.lbl_TraceNum.Text = "Number of Traces";
            // 
            // nudLineWidth
            // 
            this.nudLineWidth.Location = new System.Drawing.Point(119, 56);
            this.nudLineWidth.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudLineWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudLineWidth.Name = "nudLineWidth";
            this.nudLineWidth.Size = new System.Drawing.Size(73, 20);
            this.nudLineWidth.TabIndex = 1;
            this.nudLineWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbl_LineWidth
            //          
            this.lbl_LineWidth.AutoSize = true;
            this.lbl_LineWidth.Location = new System.Drawing.Point(21, 60);
            this.lbl_LineWidth.Name = "lbl_LineWidth";
            this.lbl_LineWidth.Size = new System.Drawing.Size(58, 13);
            this.lbl_LineWidth.TabIndex = 0;
            this.lbl_LineWidth.Text = "Line Width";
            // 
            // lbl_Legend
            //          
            this.lbl_Legend.AutoSize = true;
            this.lbl_Legend.Location = new System.Drawing.Point(21, 90);
            this.lbl_Legend.Name = "lbl_Legend";
            this.lbl_Legend.Size = new System.Drawing.Size(58, 13);
            this.lbl_Legend.TabIndex = 0;
            this.lbl_Legend.Text = "Legend";
            // 
            // lbl_Persistence
            //          
            this.lbl_Persistence.AutoSize = true;
            this.lbl_Persistence.Location = new System.Drawing.Point(21, 120);
            this.lbl_Persistence.Name = "lbl_Persistence";
            this.lbl_Persistence.Size = new System.Drawing.Size(58, 13);
            this.lbl_Persistence.TabIndex = 0;
            this.lbl_Persistence.Text = "Persistence";
            // 
            // cb_scaleIgram
            // 
            this.cb_scaleIgram.AutoSize = true;
            this.cb_scaleIgram.Location = new System.Drawing.Point(60, 120);
            this.cb_scaleIgram.Name = "cb_scaleIgram";
            this.cb_scaleIgram.Size = new System.Drawing.Size(206, 17);
            this.cb_scaleIgram.TabIndex = 0;
            this.cb_scaleIgram.Text = "Interferogram in Percent";
            this.cb_scaleIgram.UseVisualStyleBackColor = true;
            // 
            // cb_ShowDataCrosses
            // 
            this.cb_ShowDataCrosses.AutoSize = true;
            this.cb_ShowDataCrosses.Location = new System.Drawing.Point(60, 150);
            this.cb_ShowDataCrosses.Name = "cb_ShowDataCrosses";
            this.cb_ShowDataCrosses.Size = new System.Drawing.Size(206, 17);
            this.cb_ShowDataCrosses.TabIndex = 0;
            this.cb_ShowDataCrosses.Text = "Show Individual Data Points";
            this.cb_ShowDataCrosses.UseVisualStyleBackColor = true;
            // 
            // cb_EnableDisplayPersistence
            // 
            this.cb_EnableDisplayPersistence.AutoSize = true;
            this.cb_EnableDisplayPersistence.Location = new System.Drawing.Point(60, 200);
            this.cb_EnableDisplayPersistence.Name = "cb_EnableFadeOut";
            this.cb_EnableDisplayPersistence.Size = new System.Drawing.Size(206, 17);
            this.cb_EnableDisplayPersistence.TabIndex = 0;
            this.cb_EnableDisplayPersistence.Text = "Activate Persistence";
            this.cb_EnableDisplayPersistence.CheckedChanged += new System.EventHandler(this.PersistenceCheckedChanged);
            this.cb_EnableDisplayPersistence.UseVisualStyleBackColor = true;
            // 
            // lbl_PersistenceSpeed
            //          
            this.lbl_PersistenceSpeed.AutoSize = true;
            this.lbl_PersistenceSpeed.Location = new System.Drawing.Point(21, 220);
            this.lbl_PersistenceSpeed.Name = "lbl_PersistenceSpeed";
            this.lbl_PersistenceSpeed.TabIndex = 0;
            this.lbl_PersistenceSpeed.TabStop = false;
            this.lbl_PersistenceSpeed.Text = "Displayed Traces";
            // 
            // nudPersistence
            // 
            this.nudPersistence.Location = new System.Drawing.Point(6, 19);
            this.nudPersistence.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nudPersistence.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.nudPersistence.Name = "nudPersistence";
            this.nudPersistence.Size = new System.Drawing.Size(73, 45);
            this.nudPersistence.TabIndex = 0;
            this.nudPersistence.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // cb_legendOption
            // 
            this.cb_legendOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_legendOption.FormattingEnabled = true;
            this.cb_legendOption.Items.AddRange(m_controller.GetLegendOptions());
            this.cb_legendOption.Name = "cb_legendOption";
            this.cb_legendOption.TabIndex = 6;
            this.cb_legendOption.Width = 160;
            //
            // colorsTableLayoutPanel
            //
            this.colorsTableLayoutPanel.ColumnCount = 2;
            this.colorsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65f));
            this.colorsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35f));
            this.colorsTableLayoutPanel.RowCount = 7;
            this.colorsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 15f));
            this.colorsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.colorsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.colorsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.colorsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.colorsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.colorsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.colorsTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.colorsTableLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.colorsTableLayoutPanel.Location = new System.Drawing.Point(0, 63);
            this.colorsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(1);
            this.colorsTableLayoutPanel.Name = "displayTableLayoutPanel";
            //
            // label20
            //
            this.label20.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.label20, 0, 5);
            //
            // lbl_GraphFixedMarkerColor
            //
            this.lbl_GraphFixedMarkerColor.Margin = new System.Windows.Forms.Padding(8);
            this.lbl_GraphFixedMarkerColor.TabIndex = 1;
            this.colorsTableLayoutPanel.Controls.Add(this.lbl_GraphFixedMarkerColor, 1, 5);
            //
            // label18
            //
            this.label18.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.label18, 0, 4);
            //
            // lbl_GraphHBarColor
            //
            this.lbl_GraphHBarColor.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.lbl_GraphHBarColor, 1, 4);
            //
            // label16
            //
            this.label16.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.label16, 0, 3);
            //
            // lbl_GraphVBarColor
            //
            this.lbl_GraphVBarColor.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.lbl_GraphVBarColor, 1, 3);
            //
            // label14
            //
            this.label14.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.label14, 0, 2);
            //
            // lbl_GraphGridColor
            //
            this.lbl_GraphGridColor.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.lbl_GraphGridColor, 1, 2);
            //
            // label13
            //
            this.label13.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.label13, 0, 1);
            //
            // lbl_GraphBackgroundColor
            //
            this.lbl_GraphBackgroundColor.Margin = new System.Windows.Forms.Padding(8);
            this.colorsTableLayoutPanel.Controls.Add(this.lbl_GraphBackgroundColor, 1, 1);
            //
            // lbl_DarkRoomMode
            //
            this.lbl_DarkRoomMode.AutoSize = true;
            this.lbl_DarkRoomMode.Name = "lbl_DarkRoomMode";
            this.lbl_DarkRoomMode.Margin = new System.Windows.Forms.Padding(8);
            this.lbl_DarkRoomMode.Text = "Dark Room mode";
            //
            // cb_DarkRoomMode
            //
            this.cb_DarkRoomMode.AutoSize = true;
            this.cb_DarkRoomMode.Name = "cb_DarkRoomMode";
            this.cb_DarkRoomMode.Margin = new Padding(8);
            this.cb_DarkRoomMode.CheckedChanged += new System.EventHandler(this.DarkRoomCheckedChanged);
            //
            // add labels to table
            //
            this.colorsTableLayoutPanel.Controls.Add(this.lbl_DarkRoomMode, 0, 6);
            this.colorsTableLayoutPanel.Controls.Add(this.cb_DarkRoomMode, 1, 6);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(21, 150);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(105, 13);
            this.label20.TabIndex = 6;
            this.label20.Text = "Graph Fixed Markers";
            // 
            // lbl_GraphFixedMarkerColor
            // 
            this.lbl_GraphFixedMarkerColor.BackColor = System.Drawing.Color.Black;
            this.lbl_GraphFixedMarkerColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbl_GraphFixedMarkerColor.Location = new System.Drawing.Point(154, 146);
            this.lbl_GraphFixedMarkerColor.Name = "lbl_GraphFixedMarkerColor";
            this.lbl_GraphFixedMarkerColor.Size = new System.Drawing.Size(20, 20);
            this.lbl_GraphFixedMarkerColor.TabIndex = 7;
            this.lbl_GraphFixedMarkerColor.DoubleClick += new System.EventHandler(this.OnDoubleClickColorLabel);
            this.lbl_GraphFixedMarkerColor.Click += new System.EventHandler(this.OnDoubleClickColorLabel);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(21, 120);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(106, 13);
            this.label18.TabIndex = 3;
            this.label18.Text = "Graph Level Markers";
            // 
            // lbl_GraphHBarColor
            // 
            this.lbl_GraphHBarColor.BackColor = System.Drawing.Color.Black;
            this.lbl_GraphHBarColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbl_GraphHBarColor.Location = new System.Drawing.Point(154, 116);
            this.lbl_GraphHBarColor.Name = "lbl_GraphHBarColor";
            this.lbl_GraphHBarColor.Size = new System.Drawing.Size(20, 20);
            this.lbl_GraphHBarColor.TabIndex = 4;
            this.lbl_GraphHBarColor.DoubleClick += new System.EventHandler(this.OnDoubleClickColorLabel);
            this.lbl_GraphHBarColor.Click += new System.EventHandler(this.OnDoubleClickColorLabel);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(21, 90);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(100, 13);
            this.label16.TabIndex = 4;
            this.label16.Text = "Graph Line Markers";
            // 
            // lbl_GraphVBarColor
            // 
            this.lbl_GraphVBarColor.BackColor = System.Drawing.Color.Black;
            this.lbl_GraphVBarColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbl_GraphVBarColor.Location = new System.Drawing.Point(154, 86);
            this.lbl_GraphVBarColor.Name = "lbl_GraphVBarColor";
            this.lbl_GraphVBarColor.Size = new System.Drawing.Size(20, 20);
            this.lbl_GraphVBarColor.TabIndex = 5;
            this.lbl_GraphVBarColor.DoubleClick += new System.EventHandler(this.OnDoubleClickColorLabel);
            this.lbl_GraphVBarColor.Click += new System.EventHandler(this.OnDoubleClickColorLabel);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(21, 60);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(58, 13);
            this.label14.TabIndex = 2;
            this.label14.Text = "Graph Grid";
            // 
            // lbl_GraphGridColor
            // 
            this.lbl_GraphGridColor.BackColor = System.Drawing.Color.Black;
            this.lbl_GraphGridColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbl_GraphGridColor.Location = new System.Drawing.Point(154, 56);
            this.lbl_GraphGridColor.Name = "lbl_GraphGridColor";
            this.lbl_GraphGridColor.Size = new System.Drawing.Size(20, 20);
            this.lbl_GraphGridColor.TabIndex = 3;
            this.lbl_GraphGridColor.DoubleClick += new System.EventHandler(this.OnDoubleClickColorLabel);
            this.lbl_GraphGridColor.Click += new System.EventHandler(this.OnDoubleClickColorLabel);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(21, 30);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(97, 13);
            this.label13.TabIndex = 0;
            this.label13.Text = "Graph Background";
            // 
            // lbl_GraphBackgroundColor
            // 
            this.lbl_GraphBackgroundColor.BackColor = System.Drawing.Color.Black;
            this.lbl_GraphBackgroundColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbl_GraphBackgroundColor.Location = new System.Drawing.Point(154, 26);
            this.lbl_GraphBackgroundColor.Name = "lbl_GraphBackgroundColor";
            this.lbl_GraphBackgroundColor.Size = new System.Drawing.Size(20, 20);
            this.lbl_GraphBackgroundColor.TabIndex = 1;
            this.lbl_GraphBackgroundColor.DoubleClick += new System.EventHandler(this.OnDoubleClickColorLabel);
            this.lbl_GraphBackgroundColor.Click += new System.EventHandler(this.OnDoubleClickColorLabel);
            // 
            // tabPage_Device
            // 
            this.tabPage_Device.Location = new System.Drawing.Point(4, 64);
            this.tabPage_Device.Name = "tabPage_Device";
            this.tabPage_Device.Size = new System.Drawing.Size(600, 310);
            this.tabPage_Device.TabIndex = 3;
            this.tabPage_Device.Text = "Active Device";
            this.tabPage_Device.UseVisualStyleBackColor = true;
            this.tabPage_Device.ToolTipText = "Setup the Device";
            //
            // displayTableLayoutPanel
            //
            this.displayTableLayoutPanel.TabIndex = 1;
            this.displayTableLayoutPanel.RowCount = 1;
            this.displayTableLayoutPanel.ColumnCount = 3;
            this.displayTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40f));
            this.displayTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55f));
            this.displayTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 5f));
            this.displayTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.colorsTableLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.None;
            this.displayTableLayoutPanel.Location = new System.Drawing.Point(0, 63);
            this.displayTableLayoutPanel.Margin = new System.Windows.Forms.Padding(1);
            this.displayTableLayoutPanel.Name = "displayTableLayoutPanel";
            //
            // gbColors
            //
            this.gbColors.Text = "Colors (click to change)";
            this.gbColors.Margin = new System.Windows.Forms.Padding(14);
            this.gbColors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbColors.Controls.Add(this.colorsTableLayoutPanel);
            //
            // gbTraces
            //
            this.gbTraces.Text = "Traces";
            this.gbTraces.Margin = new System.Windows.Forms.Padding(14);
            this.gbTraces.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbTraces.Controls.Add(this.tracesTableLayoutPanel);
            //
            // add group boxes to table
            //
            this.displayTableLayoutPanel.Controls.Add(this.gbColors, 0, 0);
            this.displayTableLayoutPanel.Controls.Add(this.gbTraces, 1, 0);
            //
            // tabPage_display
            //
            this.tabPage_display.Controls.Add(this.displayTableLayoutPanel);
            this.tabPage_display.Location = new System.Drawing.Point(4, 64);
            this.tabPage_display.Name = "tabPage_display";
            this.tabPage_display.Size = new System.Drawing.Size(600, 310);
            this.tabPage_display.TabIndex = 3;
            this.tabPage_display.Text = "Display";
            this.tabPage_display.UseVisualStyleBackColor = true;
            this.tabPage_display.ToolTipText = "Setup the Properties of the Display";
            //
            // tabPage_peakTrack
            //
            this.tabPage_peakTrack.Controls.Add(this.settingsPanel_peakTrack);
            this.tabPage_peakTrack.Location = new System.Drawing.Point(4, 64);
            this.tabPage_peakTrack.Name = "tabPage_peakTrack";
            this.tabPage_peakTrack.Size = new System.Drawing.Size(600, 310);
            this.tabPage_peakTrack.TabIndex = 6;
            this.tabPage_peakTrack.Text = "Peak Track";
            this.tabPage_peakTrack.UseVisualStyleBackColor = true;
            this.tabPage_peakTrack.ToolTipText = "Setup the Parameters for the Peak Track";
            //
            // tabPage_system
            //
            this.tabPage_system.Controls.Add(this.settingsPanel_SystemSettings);
            this.tabPage_system.Location = new System.Drawing.Point(4, 64);
            this.tabPage_system.Name = "tabPage_system";
            this.tabPage_system.Size = new System.Drawing.Size(600, 310);
            this.tabPage_system.TabIndex = 6;
            this.tabPage_system.Text = "System";
            this.tabPage_system.UseVisualStyleBackColor = true;
            this.tabPage_system.ToolTipText = "Settings for the System";
            //
            // tabPage_Reset
            //
            this.tabPage_Reset.Controls.Add(this.btn_RestoreDefaultSettings);
            this.tabPage_Reset.Location = new System.Drawing.Point(4, 64);
            this.tabPage_Reset.Name = "tabPage_Reset";
            this.tabPage_Reset.Size = new System.Drawing.Size(600, 310);
            this.tabPage_Reset.TabIndex = 9;
            this.tabPage_Reset.Text = "Reset";
            this.tabPage_Reset.UseVisualStyleBackColor = true;
            this.tabPage_Reset.ToolTipText = "Reset settings to factory default";
            // 
            // settingsPanel_peakTrack
            // 
            this.settingsPanel_peakTrack.Dock = DockStyle.Fill;
            //
            // btn_RestoreDefaultSettings
            //
            this.btn_RestoreDefaultSettings.Location = new System.Drawing.Point(200, 135);
            this.btn_RestoreDefaultSettings.Name = "btn_RestoreDefaultSettings";
            this.btn_RestoreDefaultSettings.Size = new System.Drawing.Size(200, 40);
            this.btn_RestoreDefaultSettings.TabIndex = 4;
            this.btn_RestoreDefaultSettings.Text = "Restore Settings to Default";
            this.btn_RestoreDefaultSettings.UseVisualStyleBackColor = true;
            this.btn_RestoreDefaultSettings.Click += new System.EventHandler(this.btn_RestoreDefaultSettings_Click);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(519, 496);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(87, 25);
            this.btnApply.TabIndex = 1;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(426, 496);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(87, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(333, 496);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(87, 25);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btn_AdvBasicMode
            // 
            this.btn_AdvBasicMode.Location = new System.Drawing.Point(12, 496);
            this.btn_AdvBasicMode.Name = "btn_AdvBasicMode";
            this.btn_AdvBasicMode.Size = new System.Drawing.Size(147, 23);
            this.btn_AdvBasicMode.TabIndex = 4;
            this.btn_AdvBasicMode.Text = "Switch Advanced/Basic mode";
            this.btn_AdvBasicMode.UseVisualStyleBackColor = true;
            this.btn_AdvBasicMode.Click += new System.EventHandler(this.btn_AdvBasicMode_Click);
            // 
            // SetupWindow
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(609, 528);
            this.Controls.Add(this.btn_AdvBasicMode);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = (System.Drawing.Icon)(new System.ComponentModel.ComponentResourceManager(typeof(SetupWindow)).GetObject("$this.Icon"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupWindow";
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.SetupWindow_Load);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.On_FormClosed);
            this.tabControl.ResumeLayout(false);
            this.gbSpectrum_SpectrumPage.ResumeLayout(false);
            this.gbSpectrum_SpectrumPage.PerformLayout();
            this.tabPage_display.ResumeLayout(false);
            this.tabPage_Device.ResumeLayout(false);
            this.tabPage_peakTrack.ResumeLayout(false);
            this.tabPage_peakTrack.PerformLayout();
            this.tabPage_system.ResumeLayout(false);
            this.tabPage_system.PerformLayout();
            this.tabPage_Reset.ResumeLayout(false);
            this.gbTraces.ResumeLayout(false);
            this.gbTraces.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTraceNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLineWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPersistence)).EndInit();
            this.gbColors.ResumeLayout(false);
            this.gbColors.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Closes only if ApplySettings succeeded. A declined confirmation or a failing device
        /// panel leaves the window open with the edits intact.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (ApplySettings())
            {
                this.Close();
            }
        }

        /// <summary>
        /// Closes without applying. The edits exist only in the controls, apart from the dark room
        /// flag already written into the settings.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Writes the settings but keeps the window open; a false result needs no handling here
        /// because the window stays open either way.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            ApplySettings();
        }

        /// <summary>
        /// Copies control values into m_userSettings. It is called only from ApplySettings, after
        /// the confirmations and the device panel step have passed.
        /// </summary>
        private void ApplyDisplaySettings()
        {
            //
            //  Graph
            //
            m_userSettings.Graph.BackgroundColor = lbl_GraphBackgroundColor.BackColor;
            m_userSettings.Graph.GridColor = lbl_GraphGridColor.BackColor;
            m_userSettings.Graph.VBarColor = lbl_GraphVBarColor.BackColor;
            m_userSettings.Graph.HBarColor = lbl_GraphHBarColor.BackColor;
            m_userSettings.Graph.FixedMarkerColor = lbl_GraphFixedMarkerColor.BackColor;
            // The up-down range of 1 to 10 keeps this cast non-negative.
            m_userSettings.Graph.LineWidth = (UInt32)Decimal.ToInt32(nudLineWidth.Value);

            //
            //  Interferogram Graph
            //
            byte interferogramScaleUint = (byte)(cb_scaleIgram.Checked ? 1 : 0);
            m_userSettings.InterferogramDisplay.scaleInterferogramToPercent = (interferogramScaleUint > 0);

            byte ShowDataCrosses = (byte)(cb_ShowDataCrosses.Checked ? 1 : 0);
            m_userSettings.Graph.ShowDataCrosses = (ShowDataCrosses > 0);

            //
            //  Persistance
            //
            byte EnableDisplayPersistanceInt = (byte)(cb_EnableDisplayPersistence.Checked ? 1 : 0);
            m_userSettings.Graph.EnableDisplayPersistence = (EnableDisplayPersistanceInt > 0);
            // Reverses the +1 offset used by Load_DisplayPage: an up-down value of 5 is stored as
            // 4, and the minimum 2 is stored as 1.
            UInt32 intVal = (UInt32)nudPersistence.Value - 1;
            m_userSettings.Graph.DisplayPersistenceSpeed = intVal;

            //
            // Legend Options
            //
            int legendOptionIndex = cb_legendOption.SelectedIndex;
            // The combo index is cast directly to the enum, so the items from GetLegendOptions
            // have to follow the enum's numbering.
            m_userSettings.Graph.LegendOption = (RalleLin.LegendShowOption)legendOptionIndex;


            //
            // Traces
            //
            decimal traceNum = nudTraceNum.Value;
            // ApplySettings has already confirmed any reduction of this count.
            m_userSettings.trace.Number = Decimal.ToInt32(traceNum);

            // Same value that DarkRoomCheckedChanged already wrote when the box was toggled.
            byte DarkRoomMode = (byte)(cb_DarkRoomMode.Checked ? 1 : 0);
            m_userSettings.Graph.DarkRoomModeActive = (DarkRoomMode > 0);
        }

        /// <summary>
        /// Executed when this is loaded.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the EventArgs</param>
        private void SetupWindow_Load(object sender, EventArgs e)
        {
            // m_userSettings is dereferenced directly in this handler and in the page loaders, so
            // the caller has to set it before the form loads. The trace collections and the device
            // manager are passed to the controller as they are.
            m_controller.RegisterUserSettings(m_userSettings);
            m_controller.RegisterDeviceManager(GlobalData.DeviceManager());
            m_controller.RegisterSpectrumTraces(m_spectrumTraces);
            m_controller.RegisterInterferogramTraces(m_interferogramTraces);

            bool isDeviceSetupPageSupported = true;
            // Setting Checked raises DarkRoomCheckedChanged when the value changes, which recolors
            // the grid and background swatches. Load_DisplayPage runs later and overwrites those
            // swatches with the stored colors.
            cb_DarkRoomMode.Checked = m_userSettings.Graph.DarkRoomModeActive;

            //
            //  The current device may not support a support page ... handle accordingly.
            //
            try
            {

                // An exception in the device part is only written to debug output. The window
                // still loads, using whatever flag value had been reached.
                RalleLin.ISpectrumDevice device = GlobalData.DeviceManager().GetActive<RalleLin.ISpectrumDevice>();
                if (null != device)
                {
                    // These type checks set a provisional value; the OSA test further down assigns
                    // the flag again whenever a device is present.
                    if (null != (device as RalleLin.CCS))
                    {
                        isDeviceSetupPageSupported = false;
                    }
                    if (null != (device as RalleLin.ISingleChannelSpectrumDevice))
                    {
                        isDeviceSetupPageSupported = true;
                    }
                }
                else
                {
                    isDeviceSetupPageSupported = false;
                }

                if (null != device)
                {

                    // The device may return no panel. In that case nothing is embedded, and
                    // ApplySettings skips the device step.
                    panel_DeviceSetup = device.GetDeviceSetupPanel();
                    if (null != panel_DeviceSetup)
                    {
                        // The panel receives the same settings instance that this form edits.
                        panel_DeviceSetup.RegisterUserSettings(this.m_userSettings);
                        // The panel is embedded as a Control that fills the Active Device page.
                        Control deviceSetupPage = panel_DeviceSetup as Control;
                        deviceSetupPage.Dock = System.Windows.Forms.DockStyle.Fill;
                        tabPage_Device.Controls.Add(deviceSetupPage);
                        btn_AdvBasicMode.Text = m_controller.GetUserXPLevelButtonText();
                        // At Service level the mode button is disabled; any other level enables
                        // it.
                        if (m_userSettings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Service)
                        {
                            btn_AdvBasicMode.Enabled = false;
                        }
                        else
                        {
                            btn_AdvBasicMode.Enabled = true;
                        }
                    }
                    else
                    {
                        isDeviceSetupPageSupported = false;
                    }
                    var isOscilloscope = device as RalleLin.OSA;
                    // For every present device, this assignment decides the flag. The Active
                    // Device page and the mode button are shown only when the device is an OSA,
                    // whatever the checks above found.
                    isDeviceSetupPageSupported = (null != isOscilloscope);
                    // An OSA gets the mode button text and enable state even when it provided no
                    // setup panel.
                    if (null != isOscilloscope)
                    {
                        btn_AdvBasicMode.Text = m_controller.GetUserXPLevelButtonText();
                        if (m_userSettings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Service)
                        {
                            btn_AdvBasicMode.Enabled = false;
                        }
                        else
                        {
                            btn_AdvBasicMode.Enabled = true;
                        }
                    }
                }
                else
                {
                    // With no active device, the Active Device page and the mode button stay
                    // hidden.
                    isDeviceSetupPageSupported = false;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Failed to Load the Device Setup Panel in SetupWindow_Load. " + ex.Message);
            }

            // The page loaders run after the try block, so the Display, Peak Track and System
            // pages are filled even when the device lookup threw.
            Load_DisplayPage();
            Load_PeakTrackPage();
            Load_SystemSettingsPage();

            //
            // show/hide the setting pages that do not make sense for the currently active instrument ...
            //
            //
            //  Before we add the individual tabs, we have to remove all or else the result is surprising (e.g. the first added tab does not have a unique tab pointer)
            //
            tabControl.Controls.Clear();

            // The device page goes first when it is shown. The other four pages always follow in
            // fixed order, so their tab positions shift by one depending on it.
            if (isDeviceSetupPageSupported)
            {
                tabControl.Controls.Add(tabPage_Device);
            }
            btn_AdvBasicMode.Visible = isDeviceSetupPageSupported;
            tabControl.Controls.Add(tabPage_display);
            tabControl.Controls.Add(tabPage_peakTrack);
            tabControl.Controls.Add(tabPage_system);
            tabControl.Controls.Add(tabPage_Reset);
        }

        /// <summary>
        /// Disposes the embedded device panel if it implements IDisposable and drops the reference.
        /// </summary>
        private void On_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (null != panel_DeviceSetup)
            {
                (panel_DeviceSetup as IDisposable)?.Dispose();
                panel_DeviceSetup = null;
            }
        }

        /// <summary>
        /// Hands the panel and the options to the controller to fill. m_peakTrackOptions is passed
        /// as the caller left it, which is null unless the caller assigned it.
        /// </summary>
        private void Load_PeakTrackPage()
        {
            m_controller.SetupPeakTrackSettingsPanel(settingsPanel_peakTrack, m_peakTrackOptions);
        }
        private void Load_SystemSettingsPage()
        {
            m_controller.SetupSystemSettingsPage(settingsPanel_SystemSettings);
        }

        /// <summary>
        /// After confirmation, the controller resets everything through the device manager and
        /// RestoreDefaultSettings is raised before the form reloads its values.
        /// </summary>
        private void btn_RestoreDefaultSettings_Click(object sender, EventArgs e)
        {
            FTSMessageBox msgBox = new FTSMessageBox("This will clear all data and restore all settings to default. This action cannot be undone. Proceed?", "Confirmation needed");
            msgBox.AcceptButtonText = "Yes";
            msgBox.CancelButtonText = "No";
            if (DialogResult.OK == msgBox.ShowDialog())
            {
                // Built before the controller changes anything; this is the object that
                // ChangeUserSettings listeners receive.
                RalleLin.SoftwareSettings currentSettings = new RalleLin.SoftwareSettings(this.m_userSettings);
                m_controller.RestoreDefaultSettings(GlobalData.DeviceManager());
                RestoreDefaultSettings?.Invoke(this, EventArgs.Empty);

                // The field takes the controller's settings, because the reset may have replaced
                // the instance.
                m_userSettings = m_controller.GetUserSettings();

                var devicePanel = panel_DeviceSetup;
                if (null != devicePanel)
                {
                    // The device panel toggles its experience level view and is then redrawn.
                    devicePanel.ToggleUserXPLevel();
                    panel_DeviceSetup.Update();
                }

                // Only the Display page is reloaded; the Peak Track and System panels keep their
                // current contents.
                Load_DisplayPage();

                // Listeners get the settings as they were before the reset.
                ChangeUserSettings?.Invoke(currentSettings);
            }
        }

        private void btn_AdvBasicMode_Click(object sender, EventArgs e)
        {
            // The button stays disabled while the level toggles and listeners run, and is
            // re-enabled at the end.
            btn_AdvBasicMode.Enabled = false;
            // The controller toggles first, so the button text and the visibility update read the
            // new level.
            m_controller.ToggleUserXPLevel();
            btn_AdvBasicMode.Text = m_controller.GetUserXPLevelButtonText();
            UpdateControlsVisibility();
            AdvBasicModeButtonClicked?.Invoke(this, EventArgs.Empty);
            btn_AdvBasicMode.Enabled = true;
        }

        /// <summary>
        /// Brings the device panel, the System panel and the percent checkbox in line with the
        /// current experience level.
        /// </summary>
        private void UpdateControlsVisibility()
        {
            var devicePanel = panel_DeviceSetup;
            if (null != devicePanel)
            {
                devicePanel.ToggleUserXPLevel();
            }

            if(null != settingsPanel_SystemSettings)
            {
                settingsPanel_SystemSettings.UserExpLevel = m_userSettings.UserExperienceLevel;
            }

            if (null != cb_scaleIgram)
            {
                // At Basic level the percent checkbox is hidden; every other level shows it.
                byte visibilityUint = (m_userSettings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Basic) ? (byte)0 : (byte)1;
                this.cb_scaleIgram.Visible = visibilityUint > 0;
            }
        }

        /// <summary>
        /// Handles both Click and DoubleClick on the five swatch labels. The chosen color is kept
        /// only as the label's BackColor until Apply, and cancelling the dialog leaves the color
        /// unchanged.
        /// </summary>
        private void OnDoubleClickColorLabel(object sender, EventArgs args)
        {
            if (null != sender as Control && colorDialog.ShowDialog() == DialogResult.OK)
            {
                Color c = colorDialog.Color;
                (sender as Control).BackColor = c;
            }

        }

        /// <summary>
        /// Checked gives a white grid on a black background; unchecked gives a black grid on white.
        /// The other three swatches are unchanged, and the flag goes into the settings immediately
        /// rather than at Apply.
        /// </summary>
        private void DarkRoomCheckedChanged(object sender, EventArgs e)
        {
            var cbox = sender as CheckBox;
            if (cbox.Checked)
            {
                Color c = Color.White;
                this.lbl_GraphGridColor.BackColor = c;
                Color d = Color.Black;
                this.lbl_GraphBackgroundColor.BackColor = d;
                m_userSettings.Graph.DarkRoomModeActive = true;
            }
            else
            {
                Color c = Color.Black;
                this.lbl_GraphGridColor.BackColor = c;
                Color d = Color.White;
                this.lbl_GraphBackgroundColor.BackColor = d;
                m_userSettings.Graph.DarkRoomModeActive = false;
            }
        }

        /// <summary>
        /// The speed controls are shown only while persistence is on.
        /// </summary>
        private void PersistenceCheckedChanged(object sender, EventArgs e)
        {
            nudPersistence.Visible = this.cb_EnableDisplayPersistence.Checked;
            lbl_PersistenceSpeed.Visible = this.cb_EnableDisplayPersistence.Checked;
        }

        /// <summary>
        /// Fills the Display page from m_userSettings; it is called on load and after a reset.
        /// </summary>
        private void Load_DisplayPage()
        {
            //
            // Load the Graph Settings
            //

            lbl_GraphBackgroundColor.BackColor = m_userSettings.Graph.BackgroundColor;
            lbl_GraphGridColor.BackColor = m_userSettings.Graph.GridColor;
            lbl_GraphVBarColor.BackColor = m_userSettings.Graph.VBarColor;
            lbl_GraphHBarColor.BackColor = m_userSettings.Graph.HBarColor;
            lbl_GraphFixedMarkerColor.BackColor = m_userSettings.Graph.FixedMarkerColor;

            decimal lineWidth = (decimal)m_userSettings.Graph.LineWidth;
            // Clamping is needed because assigning Value outside Minimum..Maximum throws
            // ArgumentOutOfRangeException. A stored width of 0 becomes 1, and 15 becomes 10.
            decimal boundedLineWidthMax = Math.Min(nudLineWidth.Maximum, lineWidth);
            decimal boundedLineWidth = Math.Max(nudLineWidth.Minimum, boundedLineWidthMax);
            nudLineWidth.Value = boundedLineWidth;



            //
            // Load the Setting for the Interferogram Display
            //
            cb_scaleIgram.Visible = m_controller.ShouldEnable_InterferogramView();
            bool scaleIgram = m_userSettings.InterferogramDisplay.scaleInterferogramToPercent;
            cb_scaleIgram.Checked = scaleIgram;

            bool ShowDataCrosses = m_userSettings.Graph.ShowDataCrosses;
            cb_ShowDataCrosses.Checked = ShowDataCrosses;
            //
            // Load the Display Peristance
            //
            bool EnableDisplayPersistence = m_userSettings.Graph.EnableDisplayPersistence;
            cb_EnableDisplayPersistence.Checked = EnableDisplayPersistence;

            // A stored speed of 4 shows as 5. Stored 0 gives 1 and is raised to the minimum 2;
            // stored 20 gives 21 and is cut to 10.
            decimal persistenceSpeed = (decimal)(m_userSettings.Graph.DisplayPersistenceSpeed + 1);
            decimal boundedPersistenceSpeedMax = Math.Min(nudPersistence.Maximum, persistenceSpeed);
            decimal boundedPersistenceSpeed = Math.Max(nudPersistence.Minimum, boundedPersistenceSpeedMax);
            nudPersistence.Value = boundedPersistenceSpeed;


            //
            // Load the Legend Settings
            //
            RalleLin.LegendShowOption legendOption = m_userSettings.Graph.LegendOption;
            // The index equals the enum value, matching the cast in ApplyDisplaySettings.
            cb_legendOption.SelectedIndex = (int)legendOption;

            //
            // Load the Trace Settings
            //
            decimal traceNum = (decimal)m_userSettings.trace.Number;
            // Clamped into 1..26 in the same way as the other up-downs.
            decimal boundedTraceNumMax = Math.Min(nudTraceNum.Maximum, traceNum);
            decimal boundedTraceNum = Math.Max(nudTraceNum.Minimum, boundedTraceNumMax);
            nudTraceNum.Value = boundedTraceNum;
            // Read-only mode locks only the trace count.
            byte enableTraceNumCB = (byte)(!m_isReadOnly ? 1 : 0);
            nudTraceNum.Enabled = (enableTraceNumCB > 0);


            //
            // Call this again to respect presistance speed enabled / disabled status
            //
            nudPersistence.Visible = this.cb_EnableDisplayPersistence.Checked;
            // Repeated here because setting Checked to its current value raises no CheckedChanged,
            // so PersistenceCheckedChanged may not have run.
            lbl_PersistenceSpeed.Visible = this.cb_EnableDisplayPersistence.Checked;
        }

        /// <summary>
        /// Returns false when the user declines a confirmation or the device panel throws. In those
        /// cases this form writes no display, peak-track or system values, since those are applied
        /// only afterwards.
        /// </summary>
        private bool ApplySettings()
        {
            // Example: with 5 stored traces and the up-down set to 3, the warning appears and any
            // answer but Yes aborts. Raising the count needs no confirmation.
            if ((Decimal.ToInt32(nudTraceNum.Value) < m_userSettings.trace.Number)
                && MessageBox.Show("Reducing the number of traces will delete all data in the traces removed. This action cannot be undone. Remove traces?",
                               "Remove traces", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.Yes)
            {
                return false;
            }

            // This snapshot is taken before anything is written and is later passed to
            // ChangeUserSettings.
            RalleLin.SoftwareSettings currentSettings = new RalleLin.SoftwareSettings(this.m_userSettings);

            // Compares the stored oscilloscope switch with the System panel's state. A difference
            // means the operation mode changes, and the message and title depend on the new state.
            byte oldOscilloscopeMode = (byte)(settingsPanel_SystemSettings.OscilloscopeMasterSwitchEnabled ? 1 : 0);
            if (currentSettings.OscilloscopeMasterSwitchEnabled != (oldOscilloscopeMode > 0))
            {
                string OSAMsg = String.Concat("You are about change the instrument to OSA operation. Both arms of the interferometer will be used and the interferogram of your optical source will be detected.\n\n",
                                              "All collected oscilloscope data (signals and spectra) might be lost.\n",
                                              "If you want to keep any of the data, select No and save to file.");
                string oscilloscopeMsg = String.Concat("You are about change the instrument to Oscilloscope operation. The instrument will act as a (low bandwidth) oscilloscope.",
                                              "One arm of the interferometer will be blocked and the power variations of your optical source will be detected.\n\n",
                                              "All collected OSA data (interferograms and spectra) might be lost.\n",
                                              "If you want to keep any of the data, select No and save to file.");

                var switchOperationMode = MessageBox.Show(settingsPanel_SystemSettings.OscilloscopeMasterSwitchEnabled ? oscilloscopeMsg : OSAMsg,
                                               settingsPanel_SystemSettings.OscilloscopeMasterSwitchEnabled ? "Continue to Oscilloscope" : "Continue to OSA",
                                               MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (switchOperationMode != DialogResult.Yes)
                {
                    return false;
                }
            }

            //
            //  The current device may not support a support page ... handle accordingly.
            //
            //
            try
            {
                var devicePanel = panel_DeviceSetup;
                if ( null != devicePanel )
                {
                    // The device panel applies first and then receives the new switch state. Any
                    // exception shows an error box and returns false before the display values are
                    // touched.
                    devicePanel.ApplySettings();

                    devicePanel.OscilloscopeMasterSwitchEnabled = settingsPanel_SystemSettings.OscilloscopeMasterSwitchEnabled;
                }
            }
            catch( Exception ex )
            {
                MessageBox.Show($"Failed to apply settings: {ex.Message}", "Error in settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Display values are written first, then peak-track and system values go through the
            // controller, then listeners are notified. The unit list is refreshed only after the
            // listeners have run.
            ApplyDisplaySettings();
            m_controller.ApplyPeakSearchSettings(settingsPanel_peakTrack, m_peakTrackOptions);
            m_controller.ApplySystemSettings(settingsPanel_SystemSettings);
            ChangeUserSettings?.Invoke(currentSettings);
            m_controller.ReloadPeakTrackSettingsUnitList(settingsPanel_peakTrack);
            return true;
        }
        #endregion
    }
}
