/*
 * Collects the settings for a long-term measurement and hands them to controllers. These are the
 * update interval, an optional time limit, file-stream output options, the parameter tree and an
 * optional autosave tab. Both AddController overloads must be called before the form loads or
 * AddAutoSaveTab runs, because Load and the Start button use m_controller and m_autoSaveController
 * directly. On Load the controller's values fill the controls; on Start they are written back and
 * the measurement is started. The parameter tree has three levels: top, device and channel. The
 * node options panel is saved through ParameterSelection before the selection moves away, and two
 * flags stop the check handlers from triggering each other.
 */
using FTSUserInterface.Settings;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Linq;
using FTSGUIController.LongTermTracking;
using FTSGUIController.AutoSave;


namespace FTSGUI
{
    internal class TimeSeriesSetupWindow : Form
    {
        /// <summary>
        /// Supplies the parameter tree, interval and duration values and starts the measurement; it
        /// must be set before Load fires.
        /// </summary>
        protected TimeSeriesSetupController m_controller;
        protected AutoSaveConfigurationController m_autoSaveController;
        /// <summary>
        /// Owns the file-output panel that the constructor places inside the "Write to file" group
        /// box; it copies settings to and from m_controller.
        /// </summary>
        protected LongTermFileStreamPanelController m_fileStreamUIController;

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TabPage tabPage_Parameters;
        private System.Windows.Forms.TabPage tabPage_General;
        private System.Windows.Forms.GroupBox gbWriteToFile;
        private System.Windows.Forms.GroupBox gbDuration;
        private System.Windows.Forms.NumericUpDown nudSweepInterval;
        private System.Windows.Forms.Label lbl_SweepInterval;
        private System.Windows.Forms.TabControl tabCtrl_Main;
        private System.Windows.Forms.SplitContainer splitter_ParameterPage;
        private System.Windows.Forms.TreeView tree_Parameters;
        private System.Windows.Forms.Panel panel_ParameterOptions;
        private System.Windows.Forms.Panel panel_Options;
        private System.Windows.Forms.CheckBox checkBox_UseTimeLimit;
        private System.Windows.Forms.NumericUpDown nud_Minutes;
        private System.Windows.Forms.Label lbl_Minutes;
        private System.Windows.Forms.Label lbl_Hours;
        private System.Windows.Forms.TabPage spectraInterf;
        private System.Windows.Forms.NumericUpDown nud_Hours;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Re-entrancy guards for tree_Parameters_AfterCheck: deviceUpdate is true while a device
        /// pushes its check state to its channels, and channelUpdate is true while a channel check
        /// re-selects its device, so neither branch starts the other.
        /// </summary>
        bool deviceUpdate;
        bool channelUpdate;

        public TimeSeriesSetupWindow()
        {
            InitializeComponent();

            // The panel is created at runtime and docked to fill gbWriteToFile, which has no
            // designer children of its own.
            m_fileStreamUIController = new LongTermFileStreamPanelController();
            var layout = m_fileStreamUIController.GetPanel();
            layout.Dock = DockStyle.Fill;
            this.gbWriteToFile.Controls.Add(layout);

            deviceUpdate = false;
            channelUpdate = false;
        }
        public void AddController(AutoSaveConfigurationController controller)
        {
            this.m_autoSaveController = controller;
        }
        public void AddController(TimeSeriesSetupController controller)
        {
            this.m_controller = controller;
        }
        /// <summary>
        /// With no devices the user only gets a warning and the tab stays hidden; otherwise the
        /// autosave layout from the controller is added to the tab and the tab is shown.
        /// </summary>
        public void AddAutoSaveTab(ApplicationHistory history)
        {
            if (!m_autoSaveController.CanStartAutoSave())
            {
                MessageBox.Show("There are no devices connected. One or more device is needed to configure the autosave feature.",
                   "Not available!",
                   MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                this.spectraInterf.Visible = true;
                spectraInterf.Controls.Add(m_autoSaveController.GetAutoSaveLayout());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The numeric ranges set here limit what the user can enter: hours 0 to 262143 (default
        /// 1), minutes 0 to 59, and interval 0 to 1048576 ms. The hour and minute inputs start
        /// disabled until the time-limit box is checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeSeriesSetupWindow));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabPage_Parameters = new System.Windows.Forms.TabPage();
            this.splitter_ParameterPage = new System.Windows.Forms.SplitContainer();
            this.tree_Parameters = new System.Windows.Forms.TreeView();
            this.panel_ParameterOptions = new System.Windows.Forms.Panel();
            this.panel_Options = new System.Windows.Forms.Panel();
            this.tabPage_General = new System.Windows.Forms.TabPage();
            this.gbWriteToFile = new System.Windows.Forms.GroupBox();
            this.gbDuration = new System.Windows.Forms.GroupBox();
            this.lbl_Hours = new System.Windows.Forms.Label();
            this.nud_Hours = new System.Windows.Forms.NumericUpDown();
            this.lbl_Minutes = new System.Windows.Forms.Label();
            this.checkBox_UseTimeLimit = new System.Windows.Forms.CheckBox();
            this.nud_Minutes = new System.Windows.Forms.NumericUpDown();
            this.nudSweepInterval = new System.Windows.Forms.NumericUpDown();
            this.lbl_SweepInterval = new System.Windows.Forms.Label();
            this.tabCtrl_Main = new System.Windows.Forms.TabControl();
            this.spectraInterf = new System.Windows.Forms.TabPage();
            this.tabPage_Parameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitter_ParameterPage)).BeginInit();
            this.splitter_ParameterPage.Panel1.SuspendLayout();
            this.splitter_ParameterPage.Panel2.SuspendLayout();
            this.splitter_ParameterPage.SuspendLayout();
            this.panel_ParameterOptions.SuspendLayout();
            this.tabPage_General.SuspendLayout();
            this.gbDuration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Hours)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Minutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSweepInterval)).BeginInit();
            this.tabCtrl_Main.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(931, 646);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(124, 41);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "Start";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(1063, 646);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(124, 41);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tabPage_Parameters
            // 
            this.tabPage_Parameters.Controls.Add(this.splitter_ParameterPage);
            this.tabPage_Parameters.Location = new System.Drawing.Point(4, 64);
            this.tabPage_Parameters.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage_Parameters.Name = "tabPage_Parameters";
            this.tabPage_Parameters.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage_Parameters.Size = new System.Drawing.Size(1195, 566);
            this.tabPage_Parameters.TabIndex = 7;
            this.tabPage_Parameters.Text = "Parameters";
            this.tabPage_Parameters.UseVisualStyleBackColor = true;
            // 
            // splitter_ParameterPage
            // 
            this.splitter_ParameterPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitter_ParameterPage.Location = new System.Drawing.Point(4, 4);
            this.splitter_ParameterPage.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.splitter_ParameterPage.Name = "splitter_ParameterPage";
            // 
            // splitter_ParameterPage.Panel1
            // 
            this.splitter_ParameterPage.Panel1.Controls.Add(this.tree_Parameters);
            // 
            // splitter_ParameterPage.Panel2
            // 
            this.splitter_ParameterPage.Panel2.Controls.Add(this.panel_ParameterOptions);
            this.splitter_ParameterPage.Size = new System.Drawing.Size(1187, 558);
            this.splitter_ParameterPage.SplitterDistance = 407;
            this.splitter_ParameterPage.SplitterWidth = 5;
            this.splitter_ParameterPage.TabIndex = 1;
            // 
            // tree_Parameters
            // 
            this.tree_Parameters.CheckBoxes = true;
            this.tree_Parameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree_Parameters.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.tree_Parameters.FullRowSelect = true;
            this.tree_Parameters.Location = new System.Drawing.Point(0, 0);
            this.tree_Parameters.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tree_Parameters.Name = "tree_Parameters";
            this.tree_Parameters.ShowNodeToolTips = true;
            this.tree_Parameters.Size = new System.Drawing.Size(407, 558);
            this.tree_Parameters.TabIndex = 0;
            this.tree_Parameters.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tree_Parameters_AfterCheck);
            this.tree_Parameters.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_Parameters_BeforeCollapse);
            this.tree_Parameters.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.tree_Parameters_DrawNode);
            this.tree_Parameters.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_Parameters_BeforeSelect);
            this.tree_Parameters.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tree_Parameters_AfterSelect);
            this.tree_Parameters.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tree_Parameters_NodeMouseClick);
            // 
            // panel_ParameterOptions
            // 
            this.panel_ParameterOptions.Controls.Add(this.panel_Options);
            this.panel_ParameterOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_ParameterOptions.Location = new System.Drawing.Point(0, 0);
            this.panel_ParameterOptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel_ParameterOptions.Name = "panel_ParameterOptions";
            this.panel_ParameterOptions.Size = new System.Drawing.Size(775, 558);
            this.panel_ParameterOptions.TabIndex = 0;
            // 
            // panel_Options
            // 
            this.panel_Options.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Options.Location = new System.Drawing.Point(0, 0);
            this.panel_Options.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel_Options.Name = "panel_Options";
            this.panel_Options.Size = new System.Drawing.Size(775, 558);
            this.panel_Options.TabIndex = 0;
            // 
            // tabPage_General
            // 
            this.tabPage_General.Controls.Add(this.gbWriteToFile);
            this.tabPage_General.Controls.Add(this.gbDuration);
            this.tabPage_General.Location = new System.Drawing.Point(4, 64);
            this.tabPage_General.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage_General.Name = "tabPage_General";
            this.tabPage_General.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPage_General.Size = new System.Drawing.Size(1195, 566);
            this.tabPage_General.TabIndex = 5;
            this.tabPage_General.Text = "Setup";
            this.tabPage_General.UseVisualStyleBackColor = true;
            // 
            // gbWriteToFile
            // 
            this.gbWriteToFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbWriteToFile.Location = new System.Drawing.Point(11, 278);
            this.gbWriteToFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gbWriteToFile.Name = "gbWriteToFile";
            this.gbWriteToFile.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gbWriteToFile.Size = new System.Drawing.Size(829, 160);
            this.gbWriteToFile.TabIndex = 3;
            this.gbWriteToFile.TabStop = false;
            this.gbWriteToFile.Text = "Write to file";
            // 
            // gbDuration
            // 
            this.gbDuration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbDuration.Controls.Add(this.lbl_Hours);
            this.gbDuration.Controls.Add(this.nud_Hours);
            this.gbDuration.Controls.Add(this.lbl_Minutes);
            this.gbDuration.Controls.Add(this.checkBox_UseTimeLimit);
            this.gbDuration.Controls.Add(this.nud_Minutes);
            this.gbDuration.Controls.Add(this.nudSweepInterval);
            this.gbDuration.Controls.Add(this.lbl_SweepInterval);
            this.gbDuration.Location = new System.Drawing.Point(11, 28);
            this.gbDuration.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gbDuration.Name = "gbDuration";
            this.gbDuration.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gbDuration.Size = new System.Drawing.Size(827, 229);
            this.gbDuration.TabIndex = 2;
            this.gbDuration.TabStop = false;
            this.gbDuration.Text = "Duration";
            // 
            // lbl_Hours
            // 
            this.lbl_Hours.AutoSize = true;
            this.lbl_Hours.Enabled = false;
            this.lbl_Hours.Location = new System.Drawing.Point(292, 81);
            this.lbl_Hours.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_Hours.Name = "lbl_Hours";
            this.lbl_Hours.Size = new System.Drawing.Size(57, 16);
            this.lbl_Hours.TabIndex = 7;
            this.lbl_Hours.Text = "[hour(s)]";
            // 
            // nud_Hours
            // 
            this.nud_Hours.Enabled = false;
            this.nud_Hours.Location = new System.Drawing.Point(211, 79);
            this.nud_Hours.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.nud_Hours.Maximum = new decimal(new int[] {
            262143,
            0,
            0,
            0});
            this.nud_Hours.Name = "nud_Hours";
            this.nud_Hours.Size = new System.Drawing.Size(73, 22);
            this.nud_Hours.TabIndex = 6;
            this.nud_Hours.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nud_Hours.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbl_Minutes
            // 
            this.lbl_Minutes.AutoSize = true;
            this.lbl_Minutes.Enabled = false;
            this.lbl_Minutes.Location = new System.Drawing.Point(441, 81);
            this.lbl_Minutes.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_Minutes.Name = "lbl_Minutes";
            this.lbl_Minutes.Size = new System.Drawing.Size(70, 16);
            this.lbl_Minutes.TabIndex = 5;
            this.lbl_Minutes.Text = "[minute(s)]";
            // 
            // checkBox_UseTimeLimit
            // 
            this.checkBox_UseTimeLimit.AutoSize = true;
            this.checkBox_UseTimeLimit.Location = new System.Drawing.Point(31, 80);
            this.checkBox_UseTimeLimit.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBox_UseTimeLimit.Name = "checkBox_UseTimeLimit";
            this.checkBox_UseTimeLimit.Size = new System.Drawing.Size(123, 20);
            this.checkBox_UseTimeLimit.TabIndex = 4;
            this.checkBox_UseTimeLimit.Text = "Collect Data For";
            this.checkBox_UseTimeLimit.UseVisualStyleBackColor = true;
            this.checkBox_UseTimeLimit.CheckedChanged += new System.EventHandler(this.checkBox_UseTimeLimit_CheckedChanged);
            // 
            // nud_Minutes
            // 
            this.nud_Minutes.Enabled = false;
            this.nud_Minutes.Location = new System.Drawing.Point(360, 79);
            this.nud_Minutes.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.nud_Minutes.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.nud_Minutes.Name = "nud_Minutes";
            this.nud_Minutes.Size = new System.Drawing.Size(73, 22);
            this.nud_Minutes.TabIndex = 3;
            this.nud_Minutes.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // nudSweepInterval
            // 
            this.nudSweepInterval.Location = new System.Drawing.Point(293, 25);
            this.nudSweepInterval.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.nudSweepInterval.Maximum = new decimal(new int[] {
            1048576,
            0,
            0,
            0});
            this.nudSweepInterval.Name = "nudSweepInterval";
            this.nudSweepInterval.Size = new System.Drawing.Size(140, 22);
            this.nudSweepInterval.TabIndex = 3;
            this.nudSweepInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lbl_SweepInterval
            // 
            this.lbl_SweepInterval.AutoSize = true;
            this.lbl_SweepInterval.Location = new System.Drawing.Point(27, 25);
            this.lbl_SweepInterval.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_SweepInterval.Name = "lbl_SweepInterval";
            this.lbl_SweepInterval.Size = new System.Drawing.Size(174, 16);
            this.lbl_SweepInterval.TabIndex = 2;
            this.lbl_SweepInterval.Text = "Time between updates [ms]";
            // 
            // tabCtrl_Main
            // 
            this.tabCtrl_Main.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabCtrl_Main.Controls.Add(this.tabPage_General);
            this.tabCtrl_Main.Controls.Add(this.tabPage_Parameters);
            this.tabCtrl_Main.Controls.Add(this.spectraInterf);
            this.tabCtrl_Main.ItemSize = new System.Drawing.Size(80, 60);
            this.tabCtrl_Main.Location = new System.Drawing.Point(0, 5);
            this.tabCtrl_Main.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabCtrl_Main.Multiline = true;
            this.tabCtrl_Main.Name = "tabCtrl_Main";
            this.tabCtrl_Main.SelectedIndex = 0;
            this.tabCtrl_Main.Size = new System.Drawing.Size(1203, 634);
            this.tabCtrl_Main.SizeMode = System.Windows.Forms.TabSizeMode.Normal;
            this.tabCtrl_Main.TabIndex = 2;
            // 
            // spectraInterf
            // 
            this.spectraInterf.Location = new System.Drawing.Point(4, 64);
            this.spectraInterf.Name = "spectraInterf";
            this.spectraInterf.Padding = new System.Windows.Forms.Padding(3);
            this.spectraInterf.Size = new System.Drawing.Size(1195, 566);
            this.spectraInterf.TabIndex = 8;
            this.spectraInterf.Text = "Spectra/ Interferograms";
            this.spectraInterf.UseVisualStyleBackColor = true;
            this.spectraInterf.Visible = false;
            // 
            // TimeSeriesSetupWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1203, 702);
            this.ControlBox = false;
            this.Controls.Add(this.tabCtrl_Main);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MinimumSize = new System.Drawing.Size(875, 712);
            this.Name = "TimeSeriesSetupWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select parameters to monitor";
            this.Load += new System.EventHandler(this.TimeSeriesSetupWindow_Load);
            this.tabPage_Parameters.ResumeLayout(false);
            this.splitter_ParameterPage.Panel1.ResumeLayout(false);
            this.splitter_ParameterPage.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitter_ParameterPage)).EndInit();
            this.splitter_ParameterPage.ResumeLayout(false);
            this.panel_ParameterOptions.ResumeLayout(false);
            this.tabPage_General.ResumeLayout(false);
            this.gbDuration.ResumeLayout(false);
            this.gbDuration.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Hours)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_Minutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSweepInterval)).EndInit();
            this.tabCtrl_Main.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region events

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+Shift+E is caught only for the key-down message codes listed; returning true
            // marks the key as handled so it does not reach the focused control.
            if (msg.Msg == 0x100 || msg.Msg == 0x104)
            {
                if ((Keys.Control | Keys.Shift | Keys.E) == keyData)
                {
                    this.ToggleShowDebugParameters();
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {

            bool autoSaveStatus;

            var longTermStatus = this.SettingLongTermOptions();
            // This runs even when the long-term settings failed, because both results are computed
            // before the test.
            autoSaveStatus     = m_autoSaveController.ApplyAutoSaveTabSettings();

            // Setting DialogResult on a modal form closes it, so the form stays open for
            // correction unless both steps succeeded.
            if (longTermStatus && autoSaveStatus)
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
           
        }

        private bool SettingLongTermOptions()
        {
            bool longTermStatus = true;
            string message;
            double minutesTotal;
            double hoursInMinutes;
            decimal hoursDecimal, minutesDecimal;

            // Save settings of the currently active parameter analyzis, this is done through the callback function of the setup windows
            if (null != this.tree_Parameters.SelectedNode)
            {

                // Stores the edits still open in panel_Options for the selected node, because no
                // selection change has happened to trigger BeforeSelect's save.
                this.m_controller.ParameterSelection.SaveSettingsOfNode(this.tree_Parameters.SelectedNode.Tag, this.panel_Options);
            }

            // Any exception from the file-stream settings, the controller setters or the start
            // call is shown as a warning and turns into a false result instead of ending the
            // dialog.
            try
            {
                ApplyFileStreamOptions();

                // Apply the other settings
                // First the acquisition interval, time unit is [ms].
                this.m_controller.AcquisitionInterval = (double)this.nudSweepInterval.Value;

                // Then the time limit, time unit is [min]
                if (checkBox_UseTimeLimit.Checked)
                {
                    hoursDecimal = this.nud_Hours.Value;
                    minutesDecimal = this.nud_Minutes.Value;

                    // The total is passed in minutes; for example, 2 hours and 15 minutes gives 2
                    // * 60 + 15 = 135.
                    hoursInMinutes = (double)hoursDecimal * 60.0;
                    minutesTotal = (double)minutesDecimal + hoursInMinutes;

                    this.m_controller.LimitDuration(minutesTotal);
                }
                else
                {
                    // 0 is passed whenever the time-limit box is unchecked, whatever the hour and
                    // minute inputs still show.
                    this.m_controller.LimitDuration(0);
                }

                this.m_controller.StartLongTermMeasurement(tree_Parameters.Nodes);

            }
            catch (Exception newEx)
            {
                longTermStatus = false;
                message = "Error";

                MessageBox.Show(newEx.Message, message, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return longTermStatus;
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void TimeSeriesSetupWindow_Load(object sender, EventArgs e)
        {
            // The file-stream panel is filled from the controller first, then the tree is built,
            // then the numeric controls are set.
            LoadFileStreamOptions();

            this.m_controller.PopulateParameterTree(this.tree_Parameters);

            // Set the UI elements to the values of the controller.
            this.nudSweepInterval.Value = (decimal)this.m_controller.AcquisitionInterval;

            this.checkBox_UseTimeLimit.Checked = this.m_controller.IsDurationLimited;

            decimal hours = (decimal)this.m_controller.DurationLimit_Hours;
            this.nud_Hours.Value = hours;

            decimal minutes = (decimal)this.m_controller.DurationLimit_Minutes;
            this.nud_Minutes.Value = minutes;
        }

        // This function is used to make the highest level in the tree look larger by paiting a special background.
        //
        // https://stackoverflow.com/a/19994081
        private void tree_Parameters_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Only top-level nodes are painted here. The background runs from x = 1 across 1.2
            // times the text width, so text 100 px wide gets a 120 px band. Colors come from the
            // selected state first, then the hot state, then the node's own colors. DrawDefault is
            // cleared so the tree does not paint over it. All deeper nodes use default drawing.
            if (this.IsFirstLevel(e.Node))
            {
                Color backColor, foreColor;
                backColor = new Color();
                foreColor = new Color();

                // Set the font color and border color
                if ((e.State & TreeNodeStates.Selected) != 0)
                {
                    backColor = SystemColors.Highlight;
                    foreColor = SystemColors.HighlightText;
                }
                else if ((e.State & TreeNodeStates.Hot) != 0)
                {
                    backColor = SystemColors.HotTrack;
                    foreColor = SystemColors.HighlightText;
                }
                else
                {
                    backColor = e.Node.BackColor;
                    foreColor = e.Node.ForeColor;
                }

                // Set the rectangle that define the area
                int rectContWidth = (int)(e.Node.Bounds.Width * 1.2);
                var fillRect = new Rectangle(1, e.Node.Bounds.Top, rectContWidth, e.Node.Bounds.Height);

                // Fill background color and draw node
                var brush = new SolidBrush(backColor);
                e.Graphics.FillRectangle(brush, fillRect);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont, fillRect, foreColor, backColor);

                if ((e.State & TreeNodeStates.Focused) != 0)
                {
                    ControlPaint.DrawFocusRectangle(e.Graphics, fillRect, foreColor, backColor);
                }

                e.DrawDefault = false;
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        private void tree_Parameters_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
        }

        private bool IsFirstLevel(TreeNode node)
        {
            return node.Parent == null;
        }

        private bool IsDeviceNode(TreeNode node)
        {
            // A device node is a second-level node: it has a parent, and that parent has none. A
            // null node returns false.
            if (null != node && null != node.Parent && null == node.Parent.Parent)
                return true;
            return false;
        }

       private bool IsChannelNode(TreeNode node)
        {
            // A channel node is a third-level node whose parent is a device. For a top-level node
            // the parent is null, which IsDeviceNode rejects.
            return IsDeviceNode(node.Parent);
        }

        private void tree_Parameters_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Top-level and device nodes only group their children, so selecting one with children
            // moves the selection to its first child; that assignment raises this event again for
            // the child.
            if(IsFirstLevel(e.Node) || IsDeviceNode(e.Node))
            {
                TreeNodeCollection nodes = e.Node.Nodes;
                if (null != nodes && nodes.Count > 0)
                {
                    this.tree_Parameters.SelectedNode = nodes[0];
                    return;
                }
            }

            // The tag's type picks the LoadNewNode overload that fills panel_Options; nodes with
            // any other tag leave the panel as it was.
            if (null != e.Node.Tag as LongTermSetup_AnalysisResult)
            {
                this.m_controller.ParameterSelection.LoadNewNode(e.Node.Tag as LongTermSetup_AnalysisResult, this.panel_Options);
            }
            else if (null != e.Node.Tag as LongTermSetup_DeviceStatus)
            {
                this.m_controller.ParameterSelection.LoadNewNode(e.Node.Tag as LongTermSetup_DeviceStatus, this.panel_Options);
            }
        }

        private void tree_Parameters_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Top-level nodes can never be selected. For any other target, the node being left
            // saves its panel first, because AfterSelect then loads the new node into the same
            // panel.
            if (this.IsFirstLevel(e.Node))
            {
                e.Cancel = true;
            }
            else if (null == this.tree_Parameters.SelectedNode)
            {
                return;
            }
            else
            {
                this.m_controller.ParameterSelection.SaveSettingsOfNode(this.tree_Parameters.SelectedNode.Tag, this.panel_Options);
            }
        }

        private void tree_Parameters_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Collapsing is always cancelled, so every level of the tree stays expanded.
            e.Cancel = true;
        }

        private void checkBox_UseTimeLimit_CheckedChanged(object sender, EventArgs e)
        {
            this.nud_Hours.Enabled = this.checkBox_UseTimeLimit.Checked;
            this.nud_Minutes.Enabled = this.checkBox_UseTimeLimit.Checked;
            this.lbl_Hours.Enabled = this.checkBox_UseTimeLimit.Checked;
            this.lbl_Minutes.Enabled = this.checkBox_UseTimeLimit.Checked;
        }

        #endregion events

        #region Helper Functions

        private void tree_Parameters_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checking a channel re-selects its device. That raises BeforeSelect, which saves the
            // open panel, and AfterSelect, which moves to the device's first child. The direct
            // call below repeats AfterSelect for the device while channelUpdate is set.
            if (IsChannelNode(e.Node) && !deviceUpdate)
            {
                //Indirectly synchronize the device parameters.
                //First select the device then call the AfterSelect function.
                tree_Parameters.SelectedNode = e.Node.Parent;

                channelUpdate = true;
                this.tree_Parameters_AfterSelect(null, new TreeViewEventArgs(e.Node.Parent));
                channelUpdate = false;
            }
            else if (IsDeviceNode(e.Node) && !channelUpdate)
            {
                tree_Parameters.SelectedNode = e.Node;

                deviceUpdate = true;
                // Each child assignment raises AfterCheck for that channel; because deviceUpdate
                // is true, the channel branch above is skipped for those calls.
                foreach (TreeNode tn in e.Node.Nodes)
                {
                    tn.Checked = e.Node.Checked;
                }
                deviceUpdate = false;
            }
        }

        private void ToggleShowDebugParameters()
        {
            this.m_controller.ShowDebugParameters = !this.m_controller.ShowDebugParameters;
            // The tree is rebuilt after the flag flips so that the debug parameters appear or
            // disappear at once.
            this.m_controller.PopulateParameterTree(this.tree_Parameters);
        }

        private void ApplyFileStreamOptions()
        {
            m_fileStreamUIController.SaveSettingsToController(m_controller);

        }

        private void LoadFileStreamOptions()
        {

            m_fileStreamUIController.LoadSettingsFromController(m_controller);
        }



        #endregion Helper Functions
    }

}
