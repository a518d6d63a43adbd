/*
 * Provides a Windows Forms window for viewing and editing an OSA power calibration, where every
 * menu, grid, tab and field handler forwards to one CalibrationAssistantController. The
 * constructor builds the controller and the controls, then lays the form out for the instrument's
 * series. The Load handler hands the graph group boxes, grids and input controls to the controller
 * and starts an instrument read. Data-related menu items stay disabled until a read from the
 * instrument or from a file succeeds. Calibration-change notices from the controller are passed on
 * through the form's own InstrumentCalibrationChanged event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using RalleLin;
using RalleLin.Settings;


namespace FTSCalibrationAssistant
{
    /// <summary>
    /// Form that only arranges controls and routes user actions to the controller; it does no
    /// calibration arithmetic itself.
    /// </summary>
    public class CalibrationAssistant : Form
    {
        /// <summary>
        /// The controller must exist before InitializeComponent, and InitializeComponent must run
        /// before the later steps, because they touch controls it creates. If any step throws, the
        /// base form is disposed and the original exception is rethrown to the caller.
        /// </summary>
        public CalibrationAssistant(OSA instrument, UserExperienceLevel userLevel)

        {
            try
            {
                IPowerCalibrationService powerCalibration = PowerCalibrationService.GetService(instrument);

                m_controller = new CalibrationAssistantController(instrument, userLevel, powerCalibration);
                InitializeComponent();
                this.EnableOrDisableDataRelatedToolStrips(false);
                this.userLevel = userLevel;

                this.ConfigureComponentForDevice(instrument.DeviceSerie);

                // With any defined user level, the service-mode-off state is applied, which
                // detaches the optical density click handler. It has to run after
                // InitializeComponent, which attaches that handler.
                if (!(userLevel == UserExperienceLevel.NotDefined))
                {
                    this.UpdateControlsAppearance(GuiStates.serviceModeOff);
                }

                return;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Only the controller is given the new instrument; the device-specific layout from
        /// ConfigureComponentForDevice is not rebuilt here.
        /// </summary>
        public void UpdateInstrument(OSA newInstrument)
        {
            m_controller.UpdateInstrument(newInstrument);
        }

        /// <summary>
        /// The accessors are marked Synchronized, so adding and removing handlers lock on this form
        /// instance. Delegate.Combine and Delegate.Remove build a new delegate each time.
        /// </summary>
        public event InstrumentCalibrationChangeHandle InstrumentCalibrationChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                calibrationChangedHandlers = (InstrumentCalibrationChangeHandle)Delegate.Combine(calibrationChangedHandlers, value);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                calibrationChangedHandlers = (InstrumentCalibrationChangeHandle)Delegate.Remove(calibrationChangedHandlers, value);
            }
        }

        private InstrumentCalibrationChangeHandle calibrationChangedHandlers;

		/// <summary>
		/// The handler list is copied into a local first, so a concurrent remove between the null
		/// check and the call cannot make the call use null.
		/// </summary>
		protected void raise_InstrumentCalibrationChanged()
		{
			InstrumentCalibrationChangeHandle tt = calibrationChangedHandlers;
			if (!(tt == null))
			{
				tt();
			}
		}

        /// <summary>
        /// Covers save, write, attenuation and calibrate-all. The read items are left enabled,
        /// because they are how data gets loaded in the first place.
        /// </summary>
        private void EnableOrDisableDataRelatedToolStrips(bool newState)
        {
            this.saveToFileToolStripMenuItem.Enabled = newState;
            this.writeToInstrumentToolStripMenuItem.Enabled = newState;
            this.applyAttenuationFactorToolStripMenuItem.Enabled = newState;
            this.powerCalibrateAllPointsToolStripMenuItem.Enabled = newState;

        }

        /// <summary>
        /// Applies each state in list order through the single-state overload.
        /// </summary>
        private void UpdateControlsAppearance(List<GuiStates> allStates)
        {
            foreach (GuiStates state in allStates)
            {
                this.UpdateControlsAppearance(state);
            }
        }

        /// <summary>
        /// Only serviceModeOff has an effect; the other states do nothing. Removing with a new
        /// delegate works because delegates compare equal by target and method, and removing one
        /// that is already gone is harmless.
        /// </summary>
        private void UpdateControlsAppearance(GuiStates state)
        {
            if (state == GuiStates.serviceModeOff)
            {
                this.valueFilterOpticalDensity.MouseClick -= new MouseEventHandler(this.valueFilterOpticalDensity_MouseClick);
            }
        }

        /// <summary>
        /// Receives every user action from this form; the form keeps no calibration data of its
        /// own.
        /// </summary>
        private CalibrationAssistantController m_controller;
        private UserExperienceLevel userLevel;
        private MenuStrip menuStrip_PowerCalibration;
        private ToolStripMenuItem dataToolStripMenuItem;
        private ToolStripMenuItem readFromInstrumentToolStripMenuItem;
        private ToolStripMenuItem writeToInstrumentToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem readFromFileToolStripMenuItem;
        private ToolStripMenuItem saveToFileToolStripMenuItem;
        private GroupBox gb_graph;
        private SplitContainer splitContainer1;
        private SaveFileDialog m_saveFileDialog;
        private OpenFileDialog m_openFileDialog;
        private SplitContainer splitContainer2;
        private TabControl tabControl1;
        private TabPage tabFullPowerSignal;
        private TabPage tabAttenuatedSignal;
        private GroupBox groupBoxGraphAttenuator;
        private ContextMenuStrip contextMenuStrip1;
        private SplitContainer splitContainer3;
        private ComboBox comboBoxIdChannels;
        private Label label1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem powerCalibrateAllPointsToolStripMenuItem;
        private ToolStripMenuItem applyAttenuationFactorToolStripMenuItem;
        private Label tabLabel;
        private PictureBox pictureBox1;
        private Label label2;
        private Label labelFilterOpticalDensity;
        private TextBox valueFilterOpticalDensity;
        private SplitContainer splitContainer4;
        private GroupBox gb_dataTableFull;
        private CustomDataGrid dataGridViewFull;
        private GroupBox gb_dataTableAttenuat;
        private CustomDataGrid dataGridViewAttenuator;
        private Panel pnlOSA300;
        private Panel pnlOSA200;
        private NumericUpDown nud_PowerOffset;
        private Label label3;
        private Panel pnlChannel;
        private NumericUpDown nud_MaxWavelength;
        private NumericUpDown nud_MinWavelength;
        private Label lbl_LambdaMax;
        private Label lbl_LambdaMin;
        private ToolStripMenuItem saveInstrumentCalibrationToFileToolStripMenuItem;
        private ToolStripMenuItem saveNewCalibrationToFileToolStripMenuItem;
        private IContainer components;

        /// <summary>
        /// First sets the default layout: the OSA300 panel, the generic save item and both tabs.
        /// Only OSA200 then overrides it, so every other series keeps the default.
        /// </summary>
        private void ConfigureComponentForDevice(RalleLin.Devices.Series deviceSerie)
        {
            pnlOSA200.Dock = DockStyle.Fill;
            pnlOSA300.Dock = DockStyle.Fill;
            pnlOSA200.Visible = false;
            pnlOSA300.Visible = true;
            saveToFileToolStripMenuItem.Visible = true;
            this.saveInstrumentCalibrationToFileToolStripMenuItem.Visible = false;
            this.saveNewCalibrationToFileToolStripMenuItem.Visible = false;
            if (deviceSerie == RalleLin.Devices.Series.OSA200)
            {
                pnlOSA200.Visible = true;
                pnlOSA300.Visible = false;
                this.pnlChannel.Visible = false;
                this.tabLabel.Visible = false;
                this.gb_dataTableAttenuat.Visible = false;
                this.gb_dataTableFull.Text = "Calibration Coefficients";
                // The local holds the attenuated tab, so removing it leaves only the full-signal
                // page.
                TabPage tabFullPower = this.tabAttenuatedSignal;
                this.tabControl1.Controls.Remove(tabFullPower);
                this.tabControl1.Appearance = TabAppearance.FlatButtons;
                // A one-pixel fixed item size with flat buttons makes the tab strip effectively
                // invisible, because only one page remains.
                this.tabControl1.ItemSize = new Size(0, 1);
                this.tabControl1.SizeMode = TabSizeMode.Fixed;
                this.splitContainer4.Panel2.Hide();
                this.splitContainer4.Panel1.Dock = DockStyle.Fill;

                this.applyAttenuationFactorToolStripMenuItem.Visible = false;
                this.saveToFileToolStripMenuItem.Visible = false;

                this.saveInstrumentCalibrationToFileToolStripMenuItem.Visible = true;
                this.saveNewCalibrationToFileToolStripMenuItem.Visible = true;
            }
        }

        /// <summary>
        /// When disposing, the designer container is disposed first, and the finally block makes
        /// sure base.Dispose still runs if that throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// components is null if InitializeComponent never ran, for example when the constructor
        /// threw before reaching it, so the null check skips it then.
        /// </summary>
        private void DisposeComponents()
        {
            IContainer iContainer = components;
            if (iContainer != null)
            {
                iContainer.Dispose();
            }
        }

        /// <summary>
        /// Designer-style setup that creates and places all controls and wires their handlers. Both
        /// grids share dataGrid_MouseClick, tab changes go to SwitchTabs, and Load goes to
        /// CalibrationAssistant_Load. Panel and menu visibility set here is later overridden by
        /// ConfigureComponentForDevice.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(CalibrationAssistant));
            menuStrip_PowerCalibration = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            readFromFileToolStripMenuItem = new ToolStripMenuItem();
            saveToFileToolStripMenuItem = new ToolStripMenuItem();
            saveInstrumentCalibrationToFileToolStripMenuItem = new ToolStripMenuItem();
            this.saveNewCalibrationToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            dataToolStripMenuItem = new ToolStripMenuItem();
            readFromInstrumentToolStripMenuItem = new ToolStripMenuItem();
            writeToInstrumentToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            this.powerCalibrateAllPointsToolStripMenuItem = new ToolStripMenuItem();
            this.applyAttenuationFactorToolStripMenuItem = new ToolStripMenuItem();
            this.gb_graph = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            tabFullPowerSignal = new System.Windows.Forms.TabPage();
            tabAttenuatedSignal = new System.Windows.Forms.TabPage();
            this.groupBoxGraphAttenuator = new System.Windows.Forms.GroupBox();
            this.pnlChannel = new System.Windows.Forms.Panel();
            this.comboBoxIdChannels = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabLabel = new System.Windows.Forms.Label();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.gb_dataTableFull = new System.Windows.Forms.GroupBox();
            this.dataGridViewFull = new FTSCalibrationAssistant.CustomDataGrid();
            this.gb_dataTableAttenuat = new System.Windows.Forms.GroupBox();
            this.dataGridViewAttenuator = new FTSCalibrationAssistant.CustomDataGrid();
            this.pnlOSA200 = new System.Windows.Forms.Panel();
            this.nud_MaxWavelength = new System.Windows.Forms.NumericUpDown();
            this.nud_MinWavelength = new System.Windows.Forms.NumericUpDown();
            this.lbl_LambdaMax = new System.Windows.Forms.Label();
            this.lbl_LambdaMin = new System.Windows.Forms.Label();
            this.nud_PowerOffset = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.pnlOSA300 = new System.Windows.Forms.Panel();
            this.labelFilterOpticalDensity = new System.Windows.Forms.Label();
            this.valueFilterOpticalDensity = new System.Windows.Forms.TextBox();
            this.m_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            menuStrip_PowerCalibration.SuspendLayout();
            ((ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)this.splitContainer3).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            tabFullPowerSignal.SuspendLayout();
            tabAttenuatedSignal.SuspendLayout();
            this.pnlChannel.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            ((ISupportInitialize)this.splitContainer2).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((ISupportInitialize)this.splitContainer4).BeginInit();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            this.gb_dataTableFull.SuspendLayout();
            ((ISupportInitialize)this.dataGridViewFull).BeginInit();
            this.gb_dataTableAttenuat.SuspendLayout();
            ((ISupportInitialize)this.dataGridViewAttenuator).BeginInit();
            this.pnlOSA200.SuspendLayout();
            ((ISupportInitialize)this.nud_MaxWavelength).BeginInit();
            ((ISupportInitialize)this.nud_MinWavelength).BeginInit();
            ((ISupportInitialize)this.nud_PowerOffset).BeginInit();
            this.pnlOSA300.SuspendLayout();
            base.SuspendLayout();

            // menuStrip_PowerCalibration
            menuStrip_PowerCalibration.ImageScalingSize = new System.Drawing.Size(20, 20);
            menuStrip_PowerCalibration.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                fileToolStripMenuItem,
                dataToolStripMenuItem
            });

            menuStrip_PowerCalibration.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            menuStrip_PowerCalibration.Location = new Point(0, 0);
            menuStrip_PowerCalibration.Margin = new Padding(0, 0, 0, 1);
            menuStrip_PowerCalibration.Name = "menuStrip_PowerCalibration";
            menuStrip_PowerCalibration.Padding = new Padding(4, 2, 0, 2);
            menuStrip_PowerCalibration.Size = new Size(1051, 24);
            menuStrip_PowerCalibration.TabIndex = 1;
            menuStrip_PowerCalibration.Text = "menuStrip_PowerCalibration";

            // fileToolStripMenuItem
            fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                readFromFileToolStripMenuItem,
                saveToFileToolStripMenuItem,
                this.saveInstrumentCalibrationToFileToolStripMenuItem,
                this.saveNewCalibrationToFileToolStripMenuItem
            });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new Size(37, 20);
            fileToolStripMenuItem.Text = "File";

            // readFromFileToolStripMenuItem
            readFromFileToolStripMenuItem.Name = "readFromFileToolStripMenuItem";
            readFromFileToolStripMenuItem.Size = new Size(262, 22);
            readFromFileToolStripMenuItem.Text = "Read from File...";
            readFromFileToolStripMenuItem.Click += new EventHandler(this.readFromFileToolStripMenuItem_Click);

            // saveToFileToolStripMenuItem
            saveToFileToolStripMenuItem.Name = "saveToFileToolStripMenuItem";
            saveToFileToolStripMenuItem.Size = new Size(262, 22);
            saveToFileToolStripMenuItem.Text = "Save to File...";
            saveToFileToolStripMenuItem.Click += new EventHandler(this.saveToFileToolStripMenuItem_Click);

            // saveInstrumentCalibrationToFileToolStripMenuItem
            this.saveInstrumentCalibrationToFileToolStripMenuItem.Name = "saveInstrumentCalibrationToFileToolStripMenuItem";
            this.saveInstrumentCalibrationToFileToolStripMenuItem.Size = new Size(262, 22);
            this.saveInstrumentCalibrationToFileToolStripMenuItem.Text = "Save instrument calibration to File...";
            this.saveInstrumentCalibrationToFileToolStripMenuItem.Visible = false;
            this.saveInstrumentCalibrationToFileToolStripMenuItem.Click += new EventHandler(this.saveInstrumentCalibrationToFileToolStripMenuItem_Click);

            // saveNewCalibrationToFileToolStripMenuItem
            this.saveNewCalibrationToFileToolStripMenuItem.Name = "saveNewCalibrationToFileToolStripMenuItem";
            this.saveNewCalibrationToFileToolStripMenuItem.Size = new Size(262, 22);
            this.saveNewCalibrationToFileToolStripMenuItem.Text = "Save new calibration to File...";
            this.saveNewCalibrationToFileToolStripMenuItem.Visible = false;
            this.saveNewCalibrationToFileToolStripMenuItem.Click += new EventHandler(this.saveNewCalibrationToFileToolStripMenuItem_Click);

            // dataToolStripMenuItem
            dataToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                readFromInstrumentToolStripMenuItem,
                writeToInstrumentToolStripMenuItem,
                toolStripSeparator1,
                this.powerCalibrateAllPointsToolStripMenuItem,
                this.applyAttenuationFactorToolStripMenuItem
            });
            dataToolStripMenuItem.Name = "dataToolStripMenuItem";
            dataToolStripMenuItem.Size = new Size(43, 20);
            dataToolStripMenuItem.Text = "Data";

            // readFromInstrumentToolStripMenuItem
            readFromInstrumentToolStripMenuItem.Name = "readFromInstrumentToolStripMenuItem";
            readFromInstrumentToolStripMenuItem.Size = new Size(249, 22);
            readFromInstrumentToolStripMenuItem.Text = "Read from Instrument";
            readFromInstrumentToolStripMenuItem.Click += new EventHandler(this.readFromInstrumentToolStripMenuItem_Click);

            // writeToInstrumentToolStripMenuItem
            writeToInstrumentToolStripMenuItem.Name = "writeToInstrumentToolStripMenuItem";
            writeToInstrumentToolStripMenuItem.Size = new Size(249, 22);
            writeToInstrumentToolStripMenuItem.Text = "Write to Instrument";
            writeToInstrumentToolStripMenuItem.Click += new EventHandler(this.writeToInstrumentToolStripMenuItem_Click);

            // toolStripSeparator1
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(246, 6);

            // powerCalibrateAllPointsToolStripMenuItem
            this.powerCalibrateAllPointsToolStripMenuItem.Name = "powerCalibrateAllPointsToolStripMenuItem";
            this.powerCalibrateAllPointsToolStripMenuItem.Size = new Size(249, 22);
            this.powerCalibrateAllPointsToolStripMenuItem.Text = "Apply factor to all coefficients";
            this.powerCalibrateAllPointsToolStripMenuItem.Click += new EventHandler(this.CalibrateAllPointsToolStripMenuItem_Click);

            // applyAttenuationFactorToolStripMenuItem
            this.applyAttenuationFactorToolStripMenuItem.Name = "applyAttenuationFactorToolStripMenuItem";
            this.applyAttenuationFactorToolStripMenuItem.Size = new Size(249, 22);
            this.applyAttenuationFactorToolStripMenuItem.Text = "Overwrite attenuated coefficients";
            this.applyAttenuationFactorToolStripMenuItem.Click += new EventHandler(this.OverwriteAttenuatedCalibrationToolStripMenuItem_Click);

            // gb_graph
            this.gb_graph.Dock = DockStyle.Fill;
            this.gb_graph.Location = new Point(3, 3);
            this.gb_graph.Name = "gb_graph";
            this.gb_graph.Size = new Size(849, 188);
            this.gb_graph.TabIndex = 2;
            this.gb_graph.TabStop = false;

            // splitContainer1
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer3);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new Size(1051, 468);
            this.splitContainer1.SplitterDistance = 223;
            this.splitContainer1.TabIndex = 4;

            // splitContainer3
            this.splitContainer3.Dock = DockStyle.Fill;
            this.splitContainer3.FixedPanel = FixedPanel.Panel2;
            this.splitContainer3.Location = new Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1.Controls.Add(this.tabControl1);
            this.splitContainer3.Panel2.Controls.Add(this.pnlChannel);
            this.splitContainer3.Panel2.Controls.Add(this.pictureBox1);
            this.splitContainer3.Panel2.Controls.Add(this.label2);
            this.splitContainer3.Panel2.Controls.Add(this.tabLabel);
            this.splitContainer3.Size = new Size(1051, 223);
            this.splitContainer3.SplitterDistance = 863;
            this.splitContainer3.TabIndex = 5;

            // tabControl1
            this.tabControl1.Appearance = TabAppearance.FlatButtons;
            this.tabControl1.Controls.Add(tabFullPowerSignal);
            this.tabControl1.Controls.Add(tabAttenuatedSignal);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Margin = new Padding(0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(863, 223);
            this.tabControl1.TabIndex = 4;
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.SwitchTabs);

            // tabFullPowerSignal
            tabFullPowerSignal.Controls.Add(this.gb_graph);
            tabFullPowerSignal.Location = new Point(4, 25);
            tabFullPowerSignal.Name = "tabFullPowerSignal";
            tabFullPowerSignal.Padding = new Padding(3);
            tabFullPowerSignal.Size = new Size(855, 194);
            tabFullPowerSignal.TabIndex = 0;
            tabFullPowerSignal.Text = "Full signal";
            tabFullPowerSignal.UseVisualStyleBackColor = true;

            // tabAttenuatedSignal
            tabAttenuatedSignal.Controls.Add(this.groupBoxGraphAttenuator);
            tabAttenuatedSignal.Location = new Point(4, 25);
            tabAttenuatedSignal.Name = "tabAttenuatedSignal";
            tabAttenuatedSignal.Padding = new Padding(3);
            tabAttenuatedSignal.Size = new Size(855, 194);
            tabAttenuatedSignal.TabIndex = 1;
            tabAttenuatedSignal.Text = "Attenuator";
            tabAttenuatedSignal.UseVisualStyleBackColor = true;

            // groupBoxGraphAttenuator
            this.groupBoxGraphAttenuator.Dock = DockStyle.Fill;
            this.groupBoxGraphAttenuator.Location = new Point(3, 3);
            this.groupBoxGraphAttenuator.Name = "groupBoxGraphAttenuator";
            this.groupBoxGraphAttenuator.Size = new Size(849, 188);
            this.groupBoxGraphAttenuator.TabIndex = 3;
            this.groupBoxGraphAttenuator.TabStop = false;

            // pnlChannel
            this.pnlChannel.Controls.Add(this.comboBoxIdChannels);
            this.pnlChannel.Controls.Add(this.label1);
            this.pnlChannel.Dock = DockStyle.Top;
            this.pnlChannel.Location = new Point(0, 0);
            this.pnlChannel.Name = "pnlChannel";
            this.pnlChannel.Size = new Size(184, 100);
            this.pnlChannel.TabIndex = 5;

            // comboBoxIdChannels
            this.comboBoxIdChannels.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxIdChannels.FormattingEnabled = true;
            this.comboBoxIdChannels.Location = new Point(6, 54);
            this.comboBoxIdChannels.Name = "comboBoxIdChannels";
            this.comboBoxIdChannels.Size = new Size(121, 21);
            this.comboBoxIdChannels.TabIndex = 0;
            this.comboBoxIdChannels.SelectedIndexChanged += new EventHandler(this.comboBox_SelectedChannel);

            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 38);
            this.label1.Name = "label1";
            this.label1.Size = new Size(49, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Channel:";

            // pictureBox1
            this.pictureBox1.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.pictureBox1.Image = (Image)componentResourceManager.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(9, 192);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(25, 24);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;

            // label2
            this.label2.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(40, 190);
            this.label2.Name = "label2";
            this.label2.Size = new Size(47, 26);
            this.label2.TabIndex = 3;
            this.label2.Text = "Modified\r\nOriginal";

            // tabLabel
            this.tabLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.tabLabel.AutoSize = true;
            this.tabLabel.Font = new Font("Tahoma", 8.5f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.tabLabel.Location = new Point(3, 175);
            this.tabLabel.Name = "tabLabel";
            this.tabLabel.Size = new Size(63, 14);
            this.tabLabel.TabIndex = 2;
            this.tabLabel.Text = "Full Signal:";

            // splitContainer2
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.FixedPanel = FixedPanel.Panel2;
            this.splitContainer2.Location = new Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.splitContainer4);
            this.splitContainer2.Panel1.Padding = new Padding(5);
            this.splitContainer2.Panel2.Controls.Add(this.pnlOSA200);
            this.splitContainer2.Panel2.Controls.Add(this.pnlOSA300);
            this.splitContainer2.Panel2.Padding = new Padding(5);
            this.splitContainer2.Size = new Size(1051, 241);
            this.splitContainer2.SplitterDistance = 859;
            this.splitContainer2.TabIndex = 12;

            // splitContainer4
            this.splitContainer4.Dock = DockStyle.Fill;
            this.splitContainer4.Location = new Point(5, 5);
            this.splitContainer4.Name = "splitContainer4";
            this.splitContainer4.Panel1.Controls.Add(this.gb_dataTableFull);
            this.splitContainer4.Panel2.Controls.Add(this.gb_dataTableAttenuat);
            this.splitContainer4.Size = new Size(849, 231);
            this.splitContainer4.SplitterDistance = 401;
            this.splitContainer4.TabIndex = 15;

            // gb_dataTableFull
            this.gb_dataTableFull.Controls.Add(this.dataGridViewFull);
            this.gb_dataTableFull.Dock = DockStyle.Fill;
            this.gb_dataTableFull.Location = new Point(0, 0);
            this.gb_dataTableFull.Name = "gb_dataTableFull";
            this.gb_dataTableFull.Size = new Size(401, 231);
            this.gb_dataTableFull.TabIndex = 4;
            this.gb_dataTableFull.TabStop = false;
            this.gb_dataTableFull.Text = "Full Signal";

            // dataGridViewFull
            this.dataGridViewFull.AllowUserToAddRows = false;
            this.dataGridViewFull.AllowUserToDeleteRows = false;
            this.dataGridViewFull.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewFull.Dock = DockStyle.Fill;
            this.dataGridViewFull.Location = new Point(3, 16);
            this.dataGridViewFull.Name = "dataGridViewFull";
            this.dataGridViewFull.RowHeadersWidth = 51;
            this.dataGridViewFull.Size = new Size(395, 212);
            this.dataGridViewFull.TabIndex = 0;
            this.dataGridViewFull.MouseClick += new MouseEventHandler(this.dataGrid_MouseClick);

            // gb_dataTableAttenuat
            this.gb_dataTableAttenuat.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.gb_dataTableAttenuat.Controls.Add(this.dataGridViewAttenuator);
            this.gb_dataTableAttenuat.Dock = DockStyle.Fill;
            this.gb_dataTableAttenuat.Location = new Point(0, 0);
            this.gb_dataTableAttenuat.Name = "gb_dataTableAttenuat";
            this.gb_dataTableAttenuat.Size = new Size(444, 231);
            this.gb_dataTableAttenuat.TabIndex = 14;
            this.gb_dataTableAttenuat.TabStop = false;
            this.gb_dataTableAttenuat.Text = "Attenuated Signal";

            // dataGridViewAttenuator
            this.dataGridViewAttenuator.AllowUserToAddRows = false;
            this.dataGridViewAttenuator.AllowUserToDeleteRows = false;
            this.dataGridViewAttenuator.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAttenuator.Dock = DockStyle.Fill;
            this.dataGridViewAttenuator.Location = new Point(3, 16);
            this.dataGridViewAttenuator.Name = "dataGridViewAttenuator";
            this.dataGridViewAttenuator.RowHeadersWidth = 51;
            this.dataGridViewAttenuator.Size = new Size(438, 212);
            this.dataGridViewAttenuator.TabIndex = 1;
            this.dataGridViewAttenuator.MouseClick += new MouseEventHandler(this.dataGrid_MouseClick);

            // pnlOSA200
            this.pnlOSA200.Controls.Add(this.nud_MaxWavelength);
            this.pnlOSA200.Controls.Add(this.nud_MinWavelength);
            this.pnlOSA200.Controls.Add(this.lbl_LambdaMax);
            this.pnlOSA200.Controls.Add(this.lbl_LambdaMin);
            this.pnlOSA200.Controls.Add(this.nud_PowerOffset);
            this.pnlOSA200.Controls.Add(this.label3);
            this.pnlOSA200.Dock = DockStyle.Top;
            this.pnlOSA200.Location = new Point(5, 67);
            this.pnlOSA200.Name = "pnlOSA200";
            this.pnlOSA200.Size = new Size(178, 166);
            this.pnlOSA200.TabIndex = 1;

            // nud_MaxWavelength
            this.nud_MaxWavelength.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
            this.nud_MaxWavelength.Location = new Point(56, 120);
            this.nud_MaxWavelength.Maximum = new decimal(new int[]
            {
                25000,
                0,
                0,
                0
            });
            this.nud_MaxWavelength.Minimum = new decimal(new int[]
            {
                10,
                0,
                0,
                0
            });
            this.nud_MaxWavelength.Name = "nud_MaxWavelength";
            this.nud_MaxWavelength.Size = new Size(120, 20);
            this.nud_MaxWavelength.TabIndex = 17;
            this.nud_MaxWavelength.Value = new decimal(new int[]
            {
                10,
                0,
                0,
                0
            });

            // nud_MinWavelength
            this.nud_MinWavelength.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
            this.nud_MinWavelength.Location = new Point(56, 73);
            this.nud_MinWavelength.Maximum = new decimal(new int[]
            {
                25000,
                0,
                0,
                0
            });
            this.nud_MinWavelength.Minimum = new decimal(new int[]
            {
                10,
                0,
                0,
                0
            });
            this.nud_MinWavelength.Name = "nud_MinWavelength";
            this.nud_MinWavelength.Size = new Size(120, 20);
            this.nud_MinWavelength.TabIndex = 16;
            this.nud_MinWavelength.Value = new decimal(new int[]
            {
                10,
                0,
                0,
                0
            });

            // lbl_LambdaMax
            this.lbl_LambdaMax.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
            this.lbl_LambdaMax.AutoSize = true;
            this.lbl_LambdaMax.Location = new Point(5, 104);
            this.lbl_LambdaMax.Name = "lbl_LambdaMax";
            this.lbl_LambdaMax.Size = new Size(111, 13);
            this.lbl_LambdaMax.TabIndex = 19;
            this.lbl_LambdaMax.Text = "Max Wavelength [nm]";

            // lbl_LambdaMin
            this.lbl_LambdaMin.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
            this.lbl_LambdaMin.AutoSize = true;
            this.lbl_LambdaMin.Location = new Point(5, 57);
            this.lbl_LambdaMin.Name = "lbl_LambdaMin";
            this.lbl_LambdaMin.Size = new Size(108, 13);
            this.lbl_LambdaMin.TabIndex = 18;
            this.lbl_LambdaMin.Text = "Min Wavelength [nm]";

            // nud_PowerOffset
            this.nud_PowerOffset.Location = new Point(56, 26);
            this.nud_PowerOffset.Name = "nud_PowerOffset";
            this.nud_PowerOffset.Size = new Size(120, 20);
            this.nud_PowerOffset.TabIndex = 15;

            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new Point(2, 10);
            this.label3.Margin = new Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(174, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Power Offset [ x10 000 µW/Count]:";

            // pnlOSA300
            this.pnlOSA300.Controls.Add(this.labelFilterOpticalDensity);
            this.pnlOSA300.Controls.Add(this.valueFilterOpticalDensity);
            this.pnlOSA300.Dock = DockStyle.Top;
            this.pnlOSA300.Location = new Point(5, 5);
            this.pnlOSA300.Name = "pnlOSA300";
            this.pnlOSA300.Size = new Size(178, 62);
            this.pnlOSA300.TabIndex = 0;

            // labelFilterOpticalDensity
            this.labelFilterOpticalDensity.AutoSize = true;
            this.labelFilterOpticalDensity.Location = new Point(2, 15);
            this.labelFilterOpticalDensity.Margin = new Padding(2, 0, 2, 0);
            this.labelFilterOpticalDensity.Name = "labelFilterOpticalDensity";
            this.labelFilterOpticalDensity.Size = new Size(109, 13);
            this.labelFilterOpticalDensity.TabIndex = 14;
            this.labelFilterOpticalDensity.Text = "Filter's optical density:";

            // valueFilterOpticalDensity
            this.valueFilterOpticalDensity.Location = new Point(5, 30);
            this.valueFilterOpticalDensity.Margin = new Padding(2);
            this.valueFilterOpticalDensity.Name = "valueFilterOpticalDensity";
            this.valueFilterOpticalDensity.Size = new Size(76, 20);
            this.valueFilterOpticalDensity.TabIndex = 13;
            this.valueFilterOpticalDensity.MouseClick += new MouseEventHandler(this.valueFilterOpticalDensity_MouseClick);

            // m_saveFileDialog
            this.m_saveFileDialog.Filter = "Text Files|*.txt|All files|*.*";

            // m_openFileDialog
            this.m_openFileDialog.Filter = "Text Files|*.txt|All files|*.*";

            // contextMenuStrip1
            this.contextMenuStrip1.ImageScalingSize = new Size(20, 20);
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(61, 4);

            // CalibrationAssistant
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(1051, 492);
            base.Controls.Add(this.splitContainer1);
            base.Controls.Add(menuStrip_PowerCalibration);
            base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            base.Name = "CalibrationAssistant";
            this.Text = "OSA Power Calibration Assistant";
            base.Load += new EventHandler(this.CalibrationAssistant_Load);
            menuStrip_PowerCalibration.ResumeLayout(false);
            menuStrip_PowerCalibration.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.Panel2.PerformLayout();
            ((ISupportInitialize)this.splitContainer3).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            tabFullPowerSignal.ResumeLayout(false);
            tabAttenuatedSignal.ResumeLayout(false);
            this.pnlChannel.ResumeLayout(false);
            this.pnlChannel.PerformLayout();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer2).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer4).EndInit();
            this.splitContainer4.ResumeLayout(false);
            this.gb_dataTableFull.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridViewFull).EndInit();
            this.gb_dataTableAttenuat.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridViewAttenuator).EndInit();
            this.pnlOSA200.ResumeLayout(false);
            this.pnlOSA200.PerformLayout();
            ((ISupportInitialize)this.nud_MaxWavelength).EndInit();
            ((ISupportInitialize)this.nud_MinWavelength).EndInit();
            ((ISupportInitialize)this.nud_PowerOffset).EndInit();
            this.pnlOSA300.ResumeLayout(false);
            this.pnlOSA300.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// An ArgumentException is reported as an invalid setup. Any other exception is reported as
        /// a communication failure.
        /// </summary>
        private void writeToInstrumentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                m_controller.WriteDataToInstrument();
            }
            catch (ArgumentException ex)
            {
                MessageBox.Show(ex.Message, "Invalid Setup", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to write data to OSA: " + ex.Message, "Communication failure", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// The data menu items are enabled only if ReadDataFromInstrument returns without throwing.
        /// After a failure they keep their previous state, which is disabled after startup.
        /// </summary>
        private void readFromInstrumentToolStripMenuItem_Click(object sender, EventArgs e)

        {
            try
            {

                m_controller.ReadDataFromInstrument();
                this.EnableOrDisableDataRelatedToolStrips(true);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to read power calibration: " + ex.Message, "Communication failure", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Cancelling the dialog returns without writing. The error text uses the whole exception,
        /// including its stack trace, not just its message.
        /// </summary>
        private void saveToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                m_controller.WriteDataToFile(m_saveFileDialog.FileName);
               
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to write file. Error message: " + ex + "\r\n", "Error writing file", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// The full-signal grid is always set up, but the attenuator grid only when the controller
        /// reports an attenuator. The form subscribes to the controller's event before the first
        /// read, so any change the controller signals during that read is forwarded. The read goes
        /// through the menu handler, so a failure shows a message box instead of aborting Load.
        /// </summary>
        private void CalibrationAssistant_Load(object sender, EventArgs e)
        {
            m_controller.SetupGraphAtStartup(new GroupBox[] { this.gb_graph, this.groupBoxGraphAttenuator });
            m_controller.SetupDataGridView(0, this.dataGridViewFull);
            if (m_controller.HasAttenuator)
            {
                m_controller.SetupDataGridView(1, this.dataGridViewAttenuator);
            }
            m_controller.SetupChannelComboBox(this.comboBoxIdChannels);
            m_controller.SetupChannelOpticalDensity(this.valueFilterOpticalDensity);
            m_controller.SetupPowerOffsetController(this.nud_PowerOffset);
            m_controller.SetupWavelengthRangeControllers(this.nud_MinWavelength, this.nud_MaxWavelength);

            m_controller.InstrumentCalibrationChanged += new InstrumentCalibrationChangeHandle(this.OnInstrumentCalibrationChanged);
            this.readFromInstrumentToolStripMenuItem_Click(new object(), new EventArgs());
            m_controller.SetActiveTab(0);
        }

        private void readFromFileToolStripMenuItem_Click(object sender, EventArgs e)
        {

            if (m_openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                m_controller.ReadDataFromFile(m_openFileDialog.FileName);
                this.EnableOrDisableDataRelatedToolStrips(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to read file. Error message: " + ex + "\r\n", "Error reading file", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // After a failed file read, the instrument data is reloaded so the view doesn't
                // stay on partial file data. This reuses the read menu handler, so a failed reload
                // shows a message box instead of leaving this handler.
                this.readFromInstrumentToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// After showing the newly selected detector, the current tab is applied again so the
        /// controller's active view matches the visible tab.
        /// </summary>
        private void comboBox_SelectedChannel(object sender, EventArgs e)
        {
            m_controller.ShowSelectedDetector();
            m_controller.SetActiveTab(this.tabControl1.SelectedIndex);
        }

        /// <summary>
        /// The label copies the matching group box caption. For example, index 0 gives "Full
        /// Signal:", and any other index gives "Attenuated Signal:".
        /// </summary>
        private void SwitchTabs(object sender, EventArgs e)
        {
            m_controller.SetActiveTab(this.tabControl1.SelectedIndex);
            GroupBox gb = (this.tabControl1.SelectedIndex == 0) ? this.gb_dataTableFull : this.gb_dataTableAttenuat;
            this.tabLabel.Text = gb.Text + ":";
        }

        /// <summary>
        /// userFactor is read whatever button closed the dialog, but it is applied only when the
        /// result is OK.
        /// </summary>
        private void OverwriteAttenuatedCalibrationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AttenuationFactorDialog attenuationFactorDlg = new AttenuationFactorDialog();
            attenuationFactorDlg.ShowDialog();
            float userFactor = attenuationFactorDlg.userFactor;
            if (attenuationFactorDlg.DialogResult == DialogResult.OK)
            {

                m_controller.CopyFullPowerWorksetToAttenuated(userFactor);

            }
        }

        private void CalibrateAllPointsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_controller.CalibrateAllPointsInCurrentDetector();
        }


        /// <summary>
        /// Only KeyNotFoundException is caught and shown; any other exception from the controller
        /// propagates out of the handler.
        /// </summary>
        private void dataGrid_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                m_controller.DataGridAreaClick(sender, e, this.tabControl1);
            }
            catch (KeyNotFoundException ex)
            {
                MessageBox.Show("Error switching graphs. Error message: " + ex + "\r\n", "Error switching graphs", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Always passes 0 to the controller. This handler is detached when service mode is off.
        /// </summary>
        private void valueFilterOpticalDensity_MouseClick(object sender, MouseEventArgs e)
        {
            m_controller.OpenOpticalDensityCalculation(0);
        }

        /// <summary>
        /// UpdateControlsAppearance acts only on serviceModeOff.
        /// </summary>
        private enum GuiStates
        {
            instrumentConnected,
            instrumentNotConnected,
            serviceModeOff
        }


        /// <summary>
        /// Shown only for OSA200. It shares m_saveFileDialog with the other save items, so the
        /// dialog keeps the last chosen file name.
        /// </summary>
        private void saveInstrumentCalibrationToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                m_controller.WriteInstrumentCalibrationDataToFile(m_saveFileDialog.FileName);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to write file. Error message: " + ex + "\r\n", "Error writing file", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Same dialog and error handling as the instrument-calibration save, but it writes the new
        /// calibration data.
        /// </summary>
        private void saveNewCalibrationToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (m_saveFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            try
            {
                m_controller.WriteNewCalibrationDataToFile(m_saveFileDialog.FileName);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to write file. Error message: " + ex + "\r\n", "Error writing file", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Passes the controller's calibration-change notice on to the form's own subscribers.
        /// </summary>
        private void OnInstrumentCalibrationChanged()
        {
            this.raise_InstrumentCalibrationChanged();
        }
    }
}
