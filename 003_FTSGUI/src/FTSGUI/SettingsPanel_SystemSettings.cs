/*
 * A WinForms panel that shows system settings and exposes them as properties, whose values live in
 * its child controls. The only separate state is the experience level. The constructor fills the
 * sleep-time list, builds the controls, binds the sleep combo to that list, then hides the
 * Ethernet fields unless the device manager returns a plugin for one series identifier. Sleep time
 * maps between minutes and combo index through the list. A checkbox gates the Raman wavelength
 * box, and setting the experience level shows or hides the instrument-mode group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using RalleLin.Plugins;

namespace FTSGUI
{
    public class SettingsPanel_SystemSettings : UserControl, ISystemSettingsPanel
    {
        /// <summary>
        /// Data source of combo_SleepTime, so each entry's position is its combo index;
        /// DeviceSleepTime_Minutes relies on that match in both directions.
        /// </summary>
        List<CustomTimeSpan> m_availableSleepTimes;

        public SettingsPanel_SystemSettings()
        {
            m_availableSleepTimes = new List<CustomTimeSpan>();
            m_availableSleepTimes.Add(new CustomTimeSpan(TimeSpan.Parse("00:10:00")));
            m_availableSleepTimes.Add(new CustomTimeSpan(TimeSpan.Parse("00:30:00")));
            m_availableSleepTimes.Add(new CustomTimeSpan(TimeSpan.Parse("01:00:00")));
            m_availableSleepTimes.Add(new CustomTimeSpan(TimeSpan.Parse("02:00:00")));
            m_availableSleepTimes.Add(new CustomTimeSpan(TimeSpan.Parse("04:00:00")));
            // The zero-length entry sits last, so a sleep time of 0 minutes selects index 5.
            m_availableSleepTimes.Add(new CustomTimeSpan(TimeSpan.Parse("00:00:00")));
            // InitializeComponent must run before the two calls below, because they use
            // combo_SleepTime and the Ethernet controls, which it creates.
            InitializeComponent();
            InitializeSleepTimeCombo();
            HidePluginSpecificControls_CompactSpectrometer();
        }


        public virtual string OperatorName
        {
            get { return (textBox_UserName.Text); }
            set
            {
                textBox_UserName.Text = value;
            }
        }

        public virtual double ExcitationWavelengthRaman_nm
        {
            get
            {
                double value = 0;
                
                // Empty or non-numeric text reads as 0, the same value returned while the feature
                // is disabled; parsing uses the current culture.
                if(double.TryParse(this.txtExcitationWavelengthRaman.Text,out value))
                    return value;
                else
                    return 0;
            }
            set
            {
                // Only a positive value other than double.MaxValue enables the box; for example,
                // 532 shows "532", while 0 or -1 unchecks the box and leaves the text empty.
                this.chkActivateRamanShift.Checked = (value !=double.MaxValue && value > 0);
                this.txtExcitationWavelengthRaman.Enabled = this.chkActivateRamanShift.Checked;
                this.txtExcitationWavelengthRaman.Text = this.chkActivateRamanShift.Checked? value.ToString():"";                
            }
        }

        public virtual string EthernetAddress
        {
            get { return (textBox_EthernetAddress.Text); }
            set
            {
                textBox_EthernetAddress.Text = value;
            }
        }

        public virtual uint DeviceSleepTime_Minutes
        {
            get
            {
                // Needs a selected item, since index -1 lies outside the list; the cast truncates,
                // so an entry of 01:00:00 gives 60.
                return (uint)m_availableSleepTimes[combo_SleepTime.SelectedIndex].Value.TotalMinutes;
            }
            set
            {
                int comboIndex = 0;
                foreach (CustomTimeSpan time in m_availableSleepTimes)
                {
                    double valueInMinutes = value;
                    // Exact match on minutes: 30 selects index 1, while 45 matches nothing and the
                    // loop falls through to clear the selection.
                    if (time.Value.TotalMinutes == valueInMinutes)
                    {
                        combo_SleepTime.SelectedIndex = comboIndex;
                        return;
                    }
                    comboIndex++;
                }
                combo_SleepTime.SelectedIndex = -1;
            }
        }

        public virtual bool IgnoreAimingBeamStatus
        {
            get { return checkBox_ignoreAimingBeam.Checked; }
            set { checkBox_ignoreAimingBeam.Checked = value; }
        }

        public virtual bool ClearDataOnDeviceModeChange
        {
            get { return checkBox_ClearData.Checked; }
            set { checkBox_ClearData.Checked = value; }
        }

        public virtual bool IgnoreInterferogramTraceUpdateForPowerDown
        {
            get { return checkBox_PowerDownNoData.Checked; }
            set { checkBox_PowerDownNoData.Checked = value; }
        }

        public virtual bool OscilloscopeMasterSwitchEnabled
        {
            // Compares references; it works because both literals and the combo item added in
            // InitializeComponent are the same interned string instance.
            get { string oscilloscope = "Oscilloscope"; return combo_OscilloscopeMS.SelectedItem == (object)oscilloscope; }
            set
            {
                if (value)
                {
                    // SelectedItem finds the matching entry in the combo's Items; a string not in
                    // Items leaves the selection as it was.
                    combo_OscilloscopeMS.SelectedItem = "Oscilloscope";
                }
                else
                {
                    combo_OscilloscopeMS.SelectedItem = "Optical Spectrum Analyzer";
                }
            }
        }

        public virtual bool InstrumentSleepTimerVisible
        {
            // Write-only, it shows or hides the whole Power Down group.
            set { groupBox_Sleep.Visible = value; }
        }


        /// <summary>
        /// Holds the enum default until first set; until then UpdateControlsVisibility has not run,
        /// so the instrument-mode group keeps its designer visibility.
        /// </summary>
        RalleLin.Settings.UserExperienceLevel userExpLevel;

        public virtual RalleLin.Settings.UserExperienceLevel UserExpLevel
        {
            get => userExpLevel;
            set
            {
                userExpLevel = value;               
                // Each assignment recomputes visibility, so setting the same level again is
                // harmless.
                UpdateControlsVisibility();
            }
        }


        private void InitializeSleepTimeCombo()
        {
            combo_SleepTime.DataSource = m_availableSleepTimes;
            // Each entry shows its UserString property, and the bound value is its Value.
            combo_SleepTime.DisplayMember = "UserString";
            combo_SleepTime.ValueMember = "Value";
        }
        private bool PluginIsLoadedBySeriesIdentifier(string name)
        {
            ISpectrumDevicePlugin myPlugin = GlobalData.DeviceManager().GetSpectrumPluginForIdentifier(name);
            // A null lookup result counts as "not loaded".
            return myPlugin != null;
        }

        private void HidePluginSpecificControls_CompactSpectrometer()
        {
            // Checked once, at construction; the Ethernet controls do not react to plugins loaded
            // afterwards.
            bool activateCompactSpectrometerControls = PluginIsLoadedBySeriesIdentifier("MUN_COMPACT_SPECTROMETERS");

            textBox_EthernetAddress.Visible = activateCompactSpectrometerControls;
            lbl_EthernetAddress.Visible = activateCompactSpectrometerControls;
            lbl_EthernetAddressComment.Visible = activateCompactSpectrometerControls;
        }


        private void UpdateControlsVisibility()
        {
            if (this.userExpLevel != RalleLin.Settings.UserExperienceLevel.Advanced)
            {
                this.groupBox_InstrumentMode.Visible = false;
            }
            else
            {
                this.groupBox_InstrumentMode.Visible = true;
            }
        }

        private void chkActivateRamanShift_CheckedChanged(object sender, EventArgs e)
        {
            // Wired in InitializeComponent; unchecking clears the text, so
            // ExcitationWavelengthRaman then reads 0.
            this.txtExcitationWavelengthRaman.Enabled = this.chkActivateRamanShift.Checked;
            if (!this.chkActivateRamanShift.Checked)
            {
                this.txtExcitationWavelengthRaman.Text = "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the tooltip, so disposing it releases that as well.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls; the strings added to combo_OscilloscopeMS here must
        /// stay identical to those used in OscilloscopeMasterSwitchEnabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.textBox_UserName = new System.Windows.Forms.TextBox();
            this.lbl_operatorName = new System.Windows.Forms.Label();
            this.label_OperatorNameComment = new System.Windows.Forms.Label();
            this.lblExcitationWavelengthInfo = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkActivateRamanShift = new System.Windows.Forms.CheckBox();
            this.txtExcitationWavelengthRaman = new System.Windows.Forms.TextBox();
            this.lblExcitationWavelengthRaman = new System.Windows.Forms.Label();
            this.lbl_EthernetAddress = new System.Windows.Forms.Label();
            this.textBox_EthernetAddress = new System.Windows.Forms.MaskedTextBox();
            this.lbl_EthernetAddressComment = new System.Windows.Forms.Label();
            this.groupBox_InstrumentMode = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelInstrumentMode = new System.Windows.Forms.TableLayoutPanel();
            this.lbl_instrumentMode = new System.Windows.Forms.Label();
            this.combo_OscilloscopeMS = new System.Windows.Forms.ComboBox();
            this.groupBox_Sleep = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelSleepDevices = new System.Windows.Forms.TableLayoutPanel();
            this.lbl_sleepDevices = new System.Windows.Forms.Label();
            this.checkBox_PowerDownNoData = new System.Windows.Forms.CheckBox();
            this.combo_SleepTime = new System.Windows.Forms.ComboBox();
            this.checkBox_ClearData = new System.Windows.Forms.CheckBox();
            this.checkBox_ignoreAimingBeam = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox_InstrumentMode.SuspendLayout();
            this.tableLayoutPanelInstrumentMode.SuspendLayout();
            this.groupBox_Sleep.SuspendLayout();
            this.tableLayoutPanelSleepDevices.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 44.22535F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 55.77465F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 245F));
            this.tableLayoutPanel1.Controls.Add(this.textBox_UserName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lbl_operatorName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label_OperatorNameComment, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblExcitationWavelengthInfo, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblExcitationWavelengthRaman, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbl_EthernetAddress, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBox_EthernetAddress, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbl_EthernetAddressComment, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.groupBox_InstrumentMode, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.groupBox_Sleep, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.checkBox_ClearData, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.checkBox_ignoreAimingBeam, 0, 6);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(587, 334);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // textBox_UserName
            // 
            this.textBox_UserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_UserName.Location = new System.Drawing.Point(154, 3);
            this.textBox_UserName.Name = "textBox_UserName";
            this.textBox_UserName.Size = new System.Drawing.Size(184, 20);
            this.textBox_UserName.TabIndex = 0;
            // 
            // lbl_operatorName
            // 
            this.lbl_operatorName.AutoSize = true;
            this.lbl_operatorName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbl_operatorName.Location = new System.Drawing.Point(3, 0);
            this.lbl_operatorName.Name = "lbl_operatorName";
            this.lbl_operatorName.Size = new System.Drawing.Size(145, 26);
            this.lbl_operatorName.TabIndex = 3;
            this.lbl_operatorName.Text = "Operator Name";
            this.lbl_operatorName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_OperatorNameComment
            // 
            this.label_OperatorNameComment.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label_OperatorNameComment.AutoSize = true;
            this.label_OperatorNameComment.Location = new System.Drawing.Point(344, 6);
            this.label_OperatorNameComment.Name = "label_OperatorNameComment";
            this.label_OperatorNameComment.Size = new System.Drawing.Size(204, 13);
            this.label_OperatorNameComment.TabIndex = 6;
            this.label_OperatorNameComment.Text = "[Stored in the headers of collected traces]";
            this.label_OperatorNameComment.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblExcitationWavelengthInfo
            // 
            this.lblExcitationWavelengthInfo.AutoSize = true;
            this.lblExcitationWavelengthInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblExcitationWavelengthInfo.Location = new System.Drawing.Point(3, 34);
            this.lblExcitationWavelengthInfo.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.lblExcitationWavelengthInfo.Name = "lblExcitationWavelengthInfo";
            this.lblExcitationWavelengthInfo.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblExcitationWavelengthInfo.Size = new System.Drawing.Size(145, 23);
            this.lblExcitationWavelengthInfo.TabIndex = 15;
            this.lblExcitationWavelengthInfo.Text = "Raman shift";
            this.lblExcitationWavelengthInfo.UseWaitCursor = true;
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Controls.Add(this.chkActivateRamanShift);
            this.panel1.Controls.Add(this.txtExcitationWavelengthRaman);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(154, 34);
            this.panel1.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
            this.panel1.MinimumSize = new System.Drawing.Size(20, 20);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(184, 20);
            this.panel1.TabIndex = 17;
            // 
            // chkActivateRamanShift
            // 
            this.chkActivateRamanShift.Dock = System.Windows.Forms.DockStyle.Left;
            this.chkActivateRamanShift.Location = new System.Drawing.Point(0, 0);
            this.chkActivateRamanShift.Name = "chkActivateRamanShift";
            this.chkActivateRamanShift.Size = new System.Drawing.Size(61, 20);
            this.chkActivateRamanShift.TabIndex = 16;
            this.chkActivateRamanShift.Text = "Enable";
            this.chkActivateRamanShift.UseVisualStyleBackColor = true;
            this.chkActivateRamanShift.CheckedChanged += new System.EventHandler(this.chkActivateRamanShift_CheckedChanged);
            // 
            // txtExcitationWavelengthRaman
            // 
            this.txtExcitationWavelengthRaman.Dock = System.Windows.Forms.DockStyle.Right;
            this.txtExcitationWavelengthRaman.Location = new System.Drawing.Point(62, 0);
            this.txtExcitationWavelengthRaman.Name = "txtExcitationWavelengthRaman";
            this.txtExcitationWavelengthRaman.Size = new System.Drawing.Size(122, 20);
            this.txtExcitationWavelengthRaman.TabIndex = 13;
            // 
            // lblExcitationWavelengthRaman
            // 
            this.lblExcitationWavelengthRaman.AutoSize = true;
            this.lblExcitationWavelengthRaman.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblExcitationWavelengthRaman.Location = new System.Drawing.Point(344, 34);
            this.lblExcitationWavelengthRaman.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.lblExcitationWavelengthRaman.Name = "lblExcitationWavelengthRaman";
            this.lblExcitationWavelengthRaman.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.lblExcitationWavelengthRaman.Size = new System.Drawing.Size(240, 23);
            this.lblExcitationWavelengthRaman.TabIndex = 14;
            this.lblExcitationWavelengthRaman.Text = "Excitation Wavelength (nm)";
            // 
            // lbl_EthernetAddress
            // 
            this.lbl_EthernetAddress.AutoSize = true;
            this.lbl_EthernetAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbl_EthernetAddress.Location = new System.Drawing.Point(3, 65);
            this.lbl_EthernetAddress.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.lbl_EthernetAddress.Name = "lbl_EthernetAddress";
            this.lbl_EthernetAddress.Size = new System.Drawing.Size(145, 26);
            this.lbl_EthernetAddress.TabIndex = 18;
            this.lbl_EthernetAddress.Text = "IPv4 Ethernet Address of Compact Spectrometer";
            this.lbl_EthernetAddress.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBox_EthernetAddress
            // 
            this.textBox_EthernetAddress.AsciiOnly = true;
            this.textBox_EthernetAddress.Culture = new System.Globalization.CultureInfo("");
            this.textBox_EthernetAddress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_EthernetAddress.Location = new System.Drawing.Point(154, 67);
            this.textBox_EthernetAddress.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.textBox_EthernetAddress.Mask = "000.000.000.000";
            this.textBox_EthernetAddress.Name = "textBox_EthernetAddress";
            this.textBox_EthernetAddress.Size = new System.Drawing.Size(184, 20);
            this.textBox_EthernetAddress.TabIndex = 19;
            // 
            // lbl_EthernetAddressComment
            // 
            this.lbl_EthernetAddressComment.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_EthernetAddressComment.AutoSize = true;
            this.lbl_EthernetAddressComment.Location = new System.Drawing.Point(344, 65);
            this.lbl_EthernetAddressComment.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.lbl_EthernetAddressComment.Name = "lbl_EthernetAddressComment";
            this.lbl_EthernetAddressComment.Size = new System.Drawing.Size(228, 26);
            this.lbl_EthernetAddressComment.TabIndex = 20;
            this.lbl_EthernetAddressComment.Text = "Press \"Connect Devices\" Button in Instrument Menu to connect this CCT Spectrometer";
            this.lbl_EthernetAddressComment.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox_InstrumentMode
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox_InstrumentMode, 3);
            this.groupBox_InstrumentMode.Controls.Add(this.tableLayoutPanelInstrumentMode);
            this.groupBox_InstrumentMode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_InstrumentMode.Location = new System.Drawing.Point(3, 101);
            this.groupBox_InstrumentMode.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.groupBox_InstrumentMode.Name = "groupBox_InstrumentMode";
            this.groupBox_InstrumentMode.Size = new System.Drawing.Size(581, 61);
            this.groupBox_InstrumentMode.TabIndex = 9;
            this.groupBox_InstrumentMode.TabStop = false;
            this.groupBox_InstrumentMode.Text = "Instrument mode";
            // 
            // tableLayoutPanelInstrumentMode
            // 
            this.tableLayoutPanelInstrumentMode.ColumnCount = 2;
            this.tableLayoutPanelInstrumentMode.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25.75488F));
            this.tableLayoutPanelInstrumentMode.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 74.24512F));
            this.tableLayoutPanelInstrumentMode.Controls.Add(this.lbl_instrumentMode, 0, 0);
            this.tableLayoutPanelInstrumentMode.Controls.Add(this.combo_OscilloscopeMS, 1, 0);
            this.tableLayoutPanelInstrumentMode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelInstrumentMode.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelInstrumentMode.Name = "tableLayoutPanelInstrumentMode";
            this.tableLayoutPanelInstrumentMode.Padding = new System.Windows.Forms.Padding(6);
            this.tableLayoutPanelInstrumentMode.RowCount = 1;
            this.tableLayoutPanelInstrumentMode.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelInstrumentMode.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelInstrumentMode.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanelInstrumentMode.Size = new System.Drawing.Size(575, 42);
            this.tableLayoutPanelInstrumentMode.TabIndex = 8;
            // 
            // lbl_instrumentMode
            // 
            this.lbl_instrumentMode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_instrumentMode.AutoSize = true;
            this.lbl_instrumentMode.Location = new System.Drawing.Point(9, 14);
            this.lbl_instrumentMode.Name = "lbl_instrumentMode";
            this.lbl_instrumentMode.Size = new System.Drawing.Size(107, 13);
            this.lbl_instrumentMode.TabIndex = 5;
            this.lbl_instrumentMode.Text = "Set Instrument mode:";
            this.toolTip.SetToolTip(this.lbl_instrumentMode, "Set Instrument mode");
            // 
            // combo_OscilloscopeMS
            // 
            this.combo_OscilloscopeMS.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.combo_OscilloscopeMS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_OscilloscopeMS.FormattingEnabled = true;
            this.combo_OscilloscopeMS.Items.AddRange(new object[] {
            "Optical Spectrum Analyzer",
            "Oscilloscope"});
            this.combo_OscilloscopeMS.Location = new System.Drawing.Point(153, 10);
            this.combo_OscilloscopeMS.Name = "combo_OscilloscopeMS";
            this.combo_OscilloscopeMS.Size = new System.Drawing.Size(192, 21);
            this.combo_OscilloscopeMS.TabIndex = 11;
            // 
            // groupBox_Sleep
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupBox_Sleep, 3);
            this.groupBox_Sleep.Controls.Add(this.tableLayoutPanelSleepDevices);
            this.groupBox_Sleep.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_Sleep.Location = new System.Drawing.Point(3, 175);
            this.groupBox_Sleep.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.groupBox_Sleep.Name = "groupBox_Sleep";
            this.groupBox_Sleep.Size = new System.Drawing.Size(581, 84);
            this.groupBox_Sleep.TabIndex = 9;
            this.groupBox_Sleep.TabStop = false;
            this.groupBox_Sleep.Text = "Power Down";
            // 
            // tableLayoutPanelSleepDevices
            // 
            this.tableLayoutPanelSleepDevices.ColumnCount = 2;
            this.tableLayoutPanelSleepDevices.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25.75488F));
            this.tableLayoutPanelSleepDevices.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 74.24512F));
            this.tableLayoutPanelSleepDevices.Controls.Add(this.lbl_sleepDevices, 0, 0);
            this.tableLayoutPanelSleepDevices.Controls.Add(this.checkBox_PowerDownNoData, 1, 1);
            this.tableLayoutPanelSleepDevices.Controls.Add(this.combo_SleepTime, 1, 0);
            this.tableLayoutPanelSleepDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSleepDevices.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanelSleepDevices.Name = "tableLayoutPanelSleepDevices";
            this.tableLayoutPanelSleepDevices.Padding = new System.Windows.Forms.Padding(6);
            this.tableLayoutPanelSleepDevices.RowCount = 2;
            this.tableLayoutPanelSleepDevices.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSleepDevices.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelSleepDevices.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelSleepDevices.Size = new System.Drawing.Size(575, 65);
            this.tableLayoutPanelSleepDevices.TabIndex = 8;
            // 
            // lbl_sleepDevices
            // 
            this.lbl_sleepDevices.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbl_sleepDevices.AutoSize = true;
            this.lbl_sleepDevices.Location = new System.Drawing.Point(9, 12);
            this.lbl_sleepDevices.Name = "lbl_sleepDevices";
            this.lbl_sleepDevices.Size = new System.Drawing.Size(138, 13);
            this.lbl_sleepDevices.TabIndex = 5;
            this.lbl_sleepDevices.Text = "Power Down Devices After:";
            this.toolTip.SetToolTip(this.lbl_sleepDevices, "Set After how long Time of Inactivity the Devices should Power Down");
            // 
            // checkBox_PowerDownNoData
            // 
            this.checkBox_PowerDownNoData.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.checkBox_PowerDownNoData.AutoSize = true;
            this.checkBox_PowerDownNoData.Location = new System.Drawing.Point(153, 37);
            this.checkBox_PowerDownNoData.Name = "checkBox_PowerDownNoData";
            this.checkBox_PowerDownNoData.Size = new System.Drawing.Size(192, 17);
            this.checkBox_PowerDownNoData.TabIndex = 7;
            this.checkBox_PowerDownNoData.Text = "Ignore Interferogram Traces' Status";
            this.checkBox_PowerDownNoData.UseVisualStyleBackColor = true;
            // 
            // combo_SleepTime
            // 
            this.combo_SleepTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.combo_SleepTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_SleepTime.FormattingEnabled = true;
            this.combo_SleepTime.Location = new System.Drawing.Point(153, 9);
            this.combo_SleepTime.Name = "combo_SleepTime";
            this.combo_SleepTime.Size = new System.Drawing.Size(192, 21);
            this.combo_SleepTime.TabIndex = 2;
            this.toolTip.SetToolTip(this.combo_SleepTime, "Set After how long Time of Inactivity the Devices should Power Down");
            // 
            // checkBox_ClearData
            // 
            this.checkBox_ClearData.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.checkBox_ClearData, 2);
            this.checkBox_ClearData.Location = new System.Drawing.Point(3, 277);
            this.checkBox_ClearData.Margin = new System.Windows.Forms.Padding(3, 15, 3, 3);
            this.checkBox_ClearData.Name = "checkBox_ClearData";
            this.checkBox_ClearData.Size = new System.Drawing.Size(238, 17);
            this.checkBox_ClearData.TabIndex = 11;
            this.checkBox_ClearData.Text = "Clear data when Acquisition Settings Change";
            this.checkBox_ClearData.UseVisualStyleBackColor = true;
            // 
            // checkBox_ignoreAimingBeam
            // 
            this.checkBox_ignoreAimingBeam.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.checkBox_ignoreAimingBeam, 2);
            this.checkBox_ignoreAimingBeam.Location = new System.Drawing.Point(3, 312);
            this.checkBox_ignoreAimingBeam.Margin = new System.Windows.Forms.Padding(3, 15, 3, 3);
            this.checkBox_ignoreAimingBeam.Name = "checkBox_ignoreAimingBeam";
            this.checkBox_ignoreAimingBeam.Size = new System.Drawing.Size(168, 17);
            this.checkBox_ignoreAimingBeam.TabIndex = 12;
            this.checkBox_ignoreAimingBeam.Text = "Ignore Alignment Beam Status";
            this.checkBox_ignoreAimingBeam.UseVisualStyleBackColor = true;
            this.checkBox_ignoreAimingBeam.Visible = false;
            // 
            // SettingsPanel_SystemSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SettingsPanel_SystemSettings";
            this.Size = new System.Drawing.Size(609, 408);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox_InstrumentMode.ResumeLayout(false);
            this.tableLayoutPanelInstrumentMode.ResumeLayout(false);
            this.tableLayoutPanelInstrumentMode.PerformLayout();
            this.groupBox_Sleep.ResumeLayout(false);
            this.tableLayoutPanelSleepDevices.ResumeLayout(false);
            this.tableLayoutPanelSleepDevices.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox textBox_UserName;
        private System.Windows.Forms.ComboBox combo_SleepTime;
        private System.Windows.Forms.Label lbl_operatorName;
        private System.Windows.Forms.Label lbl_sleepDevices;
        private System.Windows.Forms.Label lbl_instrumentMode;
        private System.Windows.Forms.Label label_OperatorNameComment;
        private System.Windows.Forms.MaskedTextBox textBox_EthernetAddress;
        private System.Windows.Forms.Label lbl_EthernetAddress;
        private System.Windows.Forms.Label lbl_EthernetAddressComment;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.CheckBox checkBox_PowerDownNoData;
        private System.Windows.Forms.ComboBox combo_OscilloscopeMS;
        private System.Windows.Forms.GroupBox groupBox_Sleep;
        private System.Windows.Forms.GroupBox groupBox_InstrumentMode;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSleepDevices;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelInstrumentMode;
        /// <summary>
        /// Created first in InitializeComponent and handed to the tooltip, so Dispose can release
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox checkBox_ClearData;
        private System.Windows.Forms.CheckBox checkBox_ignoreAimingBeam;
        private System.Windows.Forms.TextBox txtExcitationWavelengthRaman;
        private System.Windows.Forms.Label lblExcitationWavelengthRaman;
        private System.Windows.Forms.Label lblExcitationWavelengthInfo;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Its Checked state decides whether txtExcitationWavelengthRaman is editable and whether a
        /// wavelength is reported.
        /// </summary>
        private System.Windows.Forms.CheckBox chkActivateRamanShift;
    }
}
