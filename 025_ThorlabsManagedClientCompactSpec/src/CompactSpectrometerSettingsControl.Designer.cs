namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    partial class CompactSpectrometerSettingsControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.settingsTabControl = new System.Windows.Forms.TabControl();
            this.tabPageCompactAcquire = new System.Windows.Forms.TabPage();
            this.tableLayoutCompactAcquire = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutCompactExposure = new System.Windows.Forms.TableLayoutPanel();
            this.labelExposure_name = new System.Windows.Forms.Label();
            this.tableLayoutExposure = new System.Windows.Forms.TableLayoutPanel();
            this.numericUpDownExposure = new System.Windows.Forms.NumericUpDown();
            this.labelExposure_ms = new System.Windows.Forms.Label();
            this.trackBarExposure = new System.Windows.Forms.TrackBar();
            this.labelExposure_note = new System.Windows.Forms.Label();
            this.labelBlackLevel_name = new System.Windows.Forms.Label();
            this.tableLayoutBlackLevel = new System.Windows.Forms.TableLayoutPanel();
            this.labelBlackLevel_counts = new System.Windows.Forms.Label();
            this.numericUpDownBlackLevel = new System.Windows.Forms.NumericUpDown();
            this.labelBlackLevel_note = new System.Windows.Forms.Label();
            this.tableLayoutSeriesAcquire = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutSeriesAcquirePath = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSelectExportFolder = new System.Windows.Forms.Button();
            this.textBoxSamplePathFolder = new System.Windows.Forms.TextBox();
            this.labelExportExtension = new System.Windows.Forms.Label();
            this.labelExportFilename = new System.Windows.Forms.Label();
            this.textBoxFilename = new System.Windows.Forms.TextBox();
            this.tableLayoutSeriesAcquireSave = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.numericUpDownAveSw = new System.Windows.Forms.NumericUpDown();
            this.labelAveSwUnit = new System.Windows.Forms.Label();
            this.trackBarAveSw = new System.Windows.Forms.TrackBar();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.numericUpDownAveHw = new System.Windows.Forms.NumericUpDown();
            this.labelAveHwUnit = new System.Windows.Forms.Label();
            this.trackBarAveHw = new System.Windows.Forms.TrackBar();
            this.labelCollect_note = new System.Windows.Forms.Label();
            this.labelAveSw = new System.Windows.Forms.Label();
            this.labelAveHw = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.numericUpDownCollect = new System.Windows.Forms.NumericUpDown();
            this.labelCollectUnit = new System.Windows.Forms.Label();
            this.trackBarSaveRate = new System.Windows.Forms.TrackBar();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.radioButtonSaveSweep = new System.Windows.Forms.RadioButton();
            this.radioButtonSaveAllFrames = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.labelSaveFalename = new System.Windows.Forms.Label();
            this.labelSaveAveraged = new System.Windows.Forms.Label();
            this.checkBoxSaveAveraged = new System.Windows.Forms.CheckBox();
            this.tabPageDarkBackg = new System.Windows.Forms.TabPage();
            this.tableLayoutImageProc = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxDarkStatusBar = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonDarkDrop = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonDark = new System.Windows.Forms.Button();
            this.numericUpDownDarkExposure = new System.Windows.Forms.NumericUpDown();
            this.labelDarkExposure_unit = new System.Windows.Forms.Label();
            this.numericUpDownDarkTemperature = new System.Windows.Forms.NumericUpDown();
            this.labelDarkTemperature_unit = new System.Windows.Forms.Label();
            this.labelDarkExposure = new System.Windows.Forms.Label();
            this.labelDarkTemperature = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonBackground = new System.Windows.Forms.Button();
            this.numericUpDownBackgroundExposure = new System.Windows.Forms.NumericUpDown();
            this.labelBackgroundExposure_unit = new System.Windows.Forms.Label();
            this.buttonBackgroundDrop = new System.Windows.Forms.Button();
            this.labelBackgroundExposure = new System.Windows.Forms.Label();
            this.labelLatestTemperature = new System.Windows.Forms.Label();
            this.labelDarkTemperature_note = new System.Windows.Forms.Label();
            this.labelLatestTemperature_note = new System.Windows.Forms.Label();
            this.numericUpDownLatestTemperature = new System.Windows.Forms.NumericUpDown();
            this.labelLatestTemperature_unit = new System.Windows.Forms.Label();
            this.labelBackgroundExposure_note = new System.Windows.Forms.Label();
            this.labelDarkExposure_note = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.trackBarShutter = new System.Windows.Forms.TrackBar();
            this.labelShutter_note = new System.Windows.Forms.Label();
            this.labelBackground_note = new System.Windows.Forms.Label();
            this.labelShutter_desc = new System.Windows.Forms.Label();
            this.labelShutter_titel = new System.Windows.Forms.Label();
            this.tabPageTrigger = new System.Windows.Forms.TabPage();
            this.tableLayoutTrigger = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxTrigger = new System.Windows.Forms.TextBox();
            this.tableLayoutTriggerSelect = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxTriggerInput = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.numericUpDownDelayOut = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.labelInputSlope = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.trackBarFrontIn = new System.Windows.Forms.TrackBar();
            this.label7 = new System.Windows.Forms.Label();
            this.checkBoxTriggerInAveNoWait = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.labelTriggerInAveNoWait = new System.Windows.Forms.Label();
            this.tabPageCompactCalib = new System.Windows.Forms.TabPage();
            this.wavelengthCalibrationControl1 = new WavelengthCalibrationControl();
            this.tabPageCompactAmplitude = new System.Windows.Forms.TabPage();
            this.amplitudeCalibrationControl = new AmplitudeCorrectionControl();
            this.tabPageAbout = new System.Windows.Forms.TabPage();
            this.tableLayoutAbout = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutAboutSoftware = new System.Windows.Forms.TableLayoutPanel();
            this.linkLabelReadme = new System.Windows.Forms.LinkLabel();
            this.linkLabelWebpage = new System.Windows.Forms.LinkLabel();
            this.linkLabelChangelog = new System.Windows.Forms.LinkLabel();
            this.tableLayoutAboutID = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxAboutVirtual = new System.Windows.Forms.CheckBox();
            this.buttonResetFactory = new System.Windows.Forms.Button();
            this.labelAboutHW = new System.Windows.Forms.Label();
            this.labelAboutDriverVersion = new System.Windows.Forms.Label();
            this.labelAboutBoardId = new System.Windows.Forms.Label();
            this.labelAboutFirmware = new System.Windows.Forms.Label();
            this.labelAboutFirmwareValue = new System.Windows.Forms.Label();
            this.labelAboutBoardIdValue = new System.Windows.Forms.Label();
            this.labelAboutDriverVersionValue = new System.Windows.Forms.Label();
            this.tableLayoutAboutEthernet = new System.Windows.Forms.TableLayoutPanel();
            this.labelAboutEthernet = new System.Windows.Forms.Label();
            this.labelAddressSubnetworkMask = new System.Windows.Forms.Label();
            this.maskedTextBoxSubnetMask = new System.Windows.Forms.MaskedTextBox();
            this.labelAddressGateway = new System.Windows.Forms.Label();
            this.maskedTextBoxGateway = new System.Windows.Forms.MaskedTextBox();
            this.labelAddressIP = new System.Windows.Forms.Label();
            this.maskedTextBoxIP = new System.Windows.Forms.MaskedTextBox();
            this.labelAddressPort = new System.Windows.Forms.Label();
            this.labelAddressMAC = new System.Windows.Forms.Label();
            this.labelSelectionDHCP = new System.Windows.Forms.Label();
            this.checkBoxDHCP = new System.Windows.Forms.CheckBox();
            this.labelConnectionStatus = new System.Windows.Forms.Label();
            this.labelGain_name = new System.Windows.Forms.Label();
            this.labelGain_dB = new System.Windows.Forms.Label();
            this.numericUpDownGain = new System.Windows.Forms.NumericUpDown();
            this.labelGain_note = new System.Windows.Forms.Label();
            this.labelConnectivity = new System.Windows.Forms.Label();
            this.labelConnectivityType = new System.Windows.Forms.Label();
            this.labelConnectivityComment = new System.Windows.Forms.Label();
            this.settingsTabControl.SuspendLayout();
            this.tabPageCompactAcquire.SuspendLayout();
            this.tableLayoutCompactAcquire.SuspendLayout();
            this.tableLayoutCompactExposure.SuspendLayout();
            this.tableLayoutExposure.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExposure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarExposure)).BeginInit();
            this.tableLayoutBlackLevel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBlackLevel)).BeginInit();
            this.tableLayoutSeriesAcquire.SuspendLayout();
            this.tableLayoutSeriesAcquirePath.SuspendLayout();
            this.tableLayoutSeriesAcquireSave.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAveSw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAveSw)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAveHw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAveHw)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCollect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSaveRate)).BeginInit();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tabPageDarkBackg.SuspendLayout();
            this.tableLayoutImageProc.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDarkExposure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDarkTemperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBackgroundExposure)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLatestTemperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShutter)).BeginInit();
            this.tabPageTrigger.SuspendLayout();
            this.tableLayoutTrigger.SuspendLayout();
            this.tableLayoutTriggerSelect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelayOut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarFrontIn)).BeginInit();
            this.tabPageCompactCalib.SuspendLayout();
            this.tabPageCompactAmplitude.SuspendLayout();
            this.tabPageAbout.SuspendLayout();
            this.tableLayoutAbout.SuspendLayout();
            this.tableLayoutAboutSoftware.SuspendLayout();
            this.tableLayoutAboutID.SuspendLayout();
            this.tableLayoutAboutEthernet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).BeginInit();
            this.SuspendLayout();
            // 
            // settingsTabControl
            // 
            this.settingsTabControl.Controls.Add(this.tabPageCompactAcquire);
            this.settingsTabControl.Controls.Add(this.tabPageDarkBackg);
            this.settingsTabControl.Controls.Add(this.tabPageTrigger);
            this.settingsTabControl.Controls.Add(this.tabPageCompactCalib);
            this.settingsTabControl.Controls.Add(this.tabPageCompactAmplitude);
            this.settingsTabControl.Controls.Add(this.tabPageAbout);
            this.settingsTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.settingsTabControl.ItemSize = new System.Drawing.Size(70, 50);
            this.settingsTabControl.Location = new System.Drawing.Point(0, 0);
            this.settingsTabControl.Multiline = true;
            this.settingsTabControl.Name = "settingsTabControl";
            this.settingsTabControl.SelectedIndex = 0;
            this.settingsTabControl.Size = new System.Drawing.Size(661, 402);
            this.settingsTabControl.TabIndex = 0;
            // 
            // tabPageCompactAcquire
            // 
            this.tabPageCompactAcquire.Controls.Add(this.tableLayoutCompactAcquire);
            this.tabPageCompactAcquire.Location = new System.Drawing.Point(4, 54);
            this.tabPageCompactAcquire.Name = "tabPageCompactAcquire";
            this.tabPageCompactAcquire.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCompactAcquire.Size = new System.Drawing.Size(653, 344);
            this.tabPageCompactAcquire.TabIndex = 4;
            this.tabPageCompactAcquire.Text = "Acquisition";
            this.tabPageCompactAcquire.UseVisualStyleBackColor = true;
            // 
            // tableLayoutCompactAcquire
            // 
            this.tableLayoutCompactAcquire.ColumnCount = 1;
            this.tableLayoutCompactAcquire.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutCompactAcquire.Controls.Add(this.tableLayoutCompactExposure, 0, 0);
            this.tableLayoutCompactAcquire.Controls.Add(this.tableLayoutSeriesAcquire, 0, 1);
            this.tableLayoutCompactAcquire.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutCompactAcquire.Name = "tableLayoutCompactAcquire";
            this.tableLayoutCompactAcquire.Padding = new System.Windows.Forms.Padding(3);
            this.tableLayoutCompactAcquire.RowCount = 2;
            this.tableLayoutCompactAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutCompactAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutCompactAcquire.Size = new System.Drawing.Size(653, 344);
            this.tableLayoutCompactAcquire.TabIndex = 0;
            // 
            // tableLayoutCompactExposure
            // 
            this.tableLayoutCompactExposure.ColumnCount = 3;
            this.tableLayoutCompactExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33332F));
            this.tableLayoutCompactExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutCompactExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutCompactExposure.Controls.Add(this.labelExposure_name, 0, 0);
            this.tableLayoutCompactExposure.Controls.Add(this.tableLayoutExposure, 1, 0);
            this.tableLayoutCompactExposure.Controls.Add(this.labelExposure_note, 2, 0);
            this.tableLayoutCompactExposure.Controls.Add(this.labelBlackLevel_name, 0, 1);
            this.tableLayoutCompactExposure.Controls.Add(this.tableLayoutBlackLevel, 1, 1);
            this.tableLayoutCompactExposure.Controls.Add(this.labelBlackLevel_note, 2, 1);
            this.tableLayoutCompactExposure.Location = new System.Drawing.Point(13, 13);
            this.tableLayoutCompactExposure.Margin = new System.Windows.Forms.Padding(10);
            this.tableLayoutCompactExposure.Name = "tableLayoutCompactExposure";
            this.tableLayoutCompactExposure.Padding = new System.Windows.Forms.Padding(3);
            this.tableLayoutCompactExposure.RowCount = 2;
            this.tableLayoutCompactExposure.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutCompactExposure.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutCompactExposure.Size = new System.Drawing.Size(627, 90);
            this.tableLayoutCompactExposure.TabIndex = 0;
            // 
            // labelExposure_name
            // 
            this.labelExposure_name.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelExposure_name.AutoSize = true;
            this.labelExposure_name.Location = new System.Drawing.Point(48, 8);
            this.labelExposure_name.Margin = new System.Windows.Forms.Padding(5);
            this.labelExposure_name.Name = "labelExposure_name";
            this.labelExposure_name.Size = new System.Drawing.Size(156, 13);
            this.labelExposure_name.TabIndex = 4;
            this.labelExposure_name.Text = "Exposure Time of Single Frame:";
            // 
            // tableLayoutExposure
            // 
            this.tableLayoutExposure.ColumnCount = 3;
            this.tableLayoutExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutExposure.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutExposure.Controls.Add(this.numericUpDownExposure, 0, 0);
            this.tableLayoutExposure.Controls.Add(this.labelExposure_ms, 1, 0);
            this.tableLayoutExposure.Controls.Add(this.trackBarExposure, 2, 0);
            this.tableLayoutExposure.Location = new System.Drawing.Point(209, 3);
            this.tableLayoutExposure.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutExposure.Name = "tableLayoutExposure";
            this.tableLayoutExposure.RowCount = 1;
            this.tableLayoutExposure.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutExposure.Size = new System.Drawing.Size(206, 39);
            this.tableLayoutExposure.TabIndex = 0;
            // 
            // numericUpDownExposure
            // 
            this.numericUpDownExposure.DecimalPlaces = 2;
            this.numericUpDownExposure.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownExposure.Location = new System.Drawing.Point(5, 3);
            this.numericUpDownExposure.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownExposure.Maximum = new decimal(new int[] {
            65000,
            0,
            0,
            0});
            this.numericUpDownExposure.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numericUpDownExposure.Name = "numericUpDownExposure";
            this.numericUpDownExposure.Size = new System.Drawing.Size(76, 20);
            this.numericUpDownExposure.TabIndex = 0;
            this.numericUpDownExposure.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // labelExposure_ms
            // 
            this.labelExposure_ms.AutoSize = true;
            this.labelExposure_ms.Location = new System.Drawing.Point(91, 5);
            this.labelExposure_ms.Margin = new System.Windows.Forms.Padding(5);
            this.labelExposure_ms.Name = "labelExposure_ms";
            this.labelExposure_ms.Size = new System.Drawing.Size(20, 13);
            this.labelExposure_ms.TabIndex = 1;
            this.labelExposure_ms.Text = "ms";
            // 
            // trackBarExposure
            // 
            this.trackBarExposure.BackColor = System.Drawing.SystemColors.Window;
            this.trackBarExposure.Location = new System.Drawing.Point(129, 3);
            this.trackBarExposure.Maximum = 4;
            this.trackBarExposure.Minimum = -2;
            this.trackBarExposure.Name = "trackBarExposure";
            this.trackBarExposure.Size = new System.Drawing.Size(74, 33);
            this.trackBarExposure.TabIndex = 2;
            // 
            // labelExposure_note
            // 
            this.labelExposure_note.AutoSize = true;
            this.labelExposure_note.Location = new System.Drawing.Point(421, 8);
            this.labelExposure_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelExposure_note.Name = "labelExposure_note";
            this.labelExposure_note.Size = new System.Drawing.Size(191, 26);
            this.labelExposure_note.TabIndex = 2;
            this.labelExposure_note.Text = "Exposure time for Sensor before any averaging, gets active next acquisition.";
            // 
            // labelBlackLevel_name
            // 
            this.labelBlackLevel_name.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelBlackLevel_name.AutoSize = true;
            this.labelBlackLevel_name.Location = new System.Drawing.Point(141, 48);
            this.labelBlackLevel_name.Margin = new System.Windows.Forms.Padding(3, 5, 5, 0);
            this.labelBlackLevel_name.Name = "labelBlackLevel_name";
            this.labelBlackLevel_name.Size = new System.Drawing.Size(63, 13);
            this.labelBlackLevel_name.TabIndex = 6;
            this.labelBlackLevel_name.Text = "ADC Offset:";
            // 
            // tableLayoutBlackLevel
            // 
            this.tableLayoutBlackLevel.ColumnCount = 3;
            this.tableLayoutBlackLevel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutBlackLevel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutBlackLevel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutBlackLevel.Controls.Add(this.labelBlackLevel_counts, 1, 0);
            this.tableLayoutBlackLevel.Controls.Add(this.numericUpDownBlackLevel, 0, 0);
            this.tableLayoutBlackLevel.Location = new System.Drawing.Point(209, 43);
            this.tableLayoutBlackLevel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutBlackLevel.Name = "tableLayoutBlackLevel";
            this.tableLayoutBlackLevel.RowCount = 1;
            this.tableLayoutBlackLevel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutBlackLevel.Size = new System.Drawing.Size(206, 40);
            this.tableLayoutBlackLevel.TabIndex = 0;
            // 
            // labelBlackLevel_counts
            // 
            this.labelBlackLevel_counts.AutoSize = true;
            this.labelBlackLevel_counts.Location = new System.Drawing.Point(91, 5);
            this.labelBlackLevel_counts.Margin = new System.Windows.Forms.Padding(5);
            this.labelBlackLevel_counts.Name = "labelBlackLevel_counts";
            this.labelBlackLevel_counts.Size = new System.Drawing.Size(22, 13);
            this.labelBlackLevel_counts.TabIndex = 1;
            this.labelBlackLevel_counts.Text = "mV";
            // 
            // numericUpDownBlackLevel
            // 
            this.numericUpDownBlackLevel.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownBlackLevel.Location = new System.Drawing.Point(5, 3);
            this.numericUpDownBlackLevel.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownBlackLevel.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.numericUpDownBlackLevel.Minimum = new decimal(new int[] {
            300,
            0,
            0,
            -2147483648});
            this.numericUpDownBlackLevel.Name = "numericUpDownBlackLevel";
            this.numericUpDownBlackLevel.Size = new System.Drawing.Size(76, 20);
            this.numericUpDownBlackLevel.TabIndex = 2;
            this.numericUpDownBlackLevel.Value = new decimal(new int[] {
            40,
            0,
            0,
            0});
            // 
            // labelBlackLevel_note
            // 
            this.labelBlackLevel_note.AutoSize = true;
            this.labelBlackLevel_note.Location = new System.Drawing.Point(421, 48);
            this.labelBlackLevel_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelBlackLevel_note.Name = "labelBlackLevel_note";
            this.labelBlackLevel_note.Size = new System.Drawing.Size(202, 39);
            this.labelBlackLevel_note.TabIndex = 8;
            this.labelBlackLevel_note.Text = "Offset added electronically to sensor output to prevent clipping of ADC values, utilize ADC range at working temperature.";
            // 
            // tableLayoutSeriesAcquire
            // 
            this.tableLayoutSeriesAcquire.ColumnCount = 1;
            this.tableLayoutSeriesAcquire.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutSeriesAcquire.Controls.Add(this.tableLayoutSeriesAcquirePath, 0, 1);
            this.tableLayoutSeriesAcquire.Controls.Add(this.tableLayoutSeriesAcquireSave, 0, 0);
            this.tableLayoutSeriesAcquire.Controls.Add(this.tableLayoutPanel4, 0, 2);
            this.tableLayoutSeriesAcquire.Location = new System.Drawing.Point(13, 123);
            this.tableLayoutSeriesAcquire.Margin = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.tableLayoutSeriesAcquire.Name = "tableLayoutSeriesAcquire";
            this.tableLayoutSeriesAcquire.RowCount = 3;
            this.tableLayoutSeriesAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 145F));
            this.tableLayoutSeriesAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutSeriesAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutSeriesAcquire.Size = new System.Drawing.Size(627, 215);
            this.tableLayoutSeriesAcquire.TabIndex = 1;
            // 
            // tableLayoutSeriesAcquirePath
            // 
            this.tableLayoutSeriesAcquirePath.ColumnCount = 5;
            this.tableLayoutSeriesAcquirePath.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tableLayoutSeriesAcquirePath.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 318F));
            this.tableLayoutSeriesAcquirePath.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutSeriesAcquirePath.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutSeriesAcquirePath.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 29F));
            this.tableLayoutSeriesAcquirePath.Controls.Add(this.buttonSelectExportFolder, 0, 0);
            this.tableLayoutSeriesAcquirePath.Controls.Add(this.textBoxSamplePathFolder, 1, 0);
            this.tableLayoutSeriesAcquirePath.Controls.Add(this.labelExportExtension, 4, 0);
            this.tableLayoutSeriesAcquirePath.Controls.Add(this.labelExportFilename, 2, 0);
            this.tableLayoutSeriesAcquirePath.Controls.Add(this.textBoxFilename, 3, 0);
            this.tableLayoutSeriesAcquirePath.Location = new System.Drawing.Point(0, 145);
            this.tableLayoutSeriesAcquirePath.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutSeriesAcquirePath.Name = "tableLayoutSeriesAcquirePath";
            this.tableLayoutSeriesAcquirePath.RowCount = 1;
            this.tableLayoutSeriesAcquirePath.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutSeriesAcquirePath.Size = new System.Drawing.Size(627, 34);
            this.tableLayoutSeriesAcquirePath.TabIndex = 5;
            // 
            // buttonSelectExportFolder
            // 
            this.buttonSelectExportFolder.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonSelectExportFolder.Location = new System.Drawing.Point(5, 5);
            this.buttonSelectExportFolder.Margin = new System.Windows.Forms.Padding(5);
            this.buttonSelectExportFolder.Name = "buttonSelectExportFolder";
            this.buttonSelectExportFolder.Size = new System.Drawing.Size(90, 23);
            this.buttonSelectExportFolder.TabIndex = 0;
            this.buttonSelectExportFolder.Text = "Select Folder";
            this.buttonSelectExportFolder.UseVisualStyleBackColor = true;
            // 
            // textBoxSamplePathFolder
            // 
            this.textBoxSamplePathFolder.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxSamplePathFolder.Location = new System.Drawing.Point(105, 7);
            this.textBoxSamplePathFolder.Margin = new System.Windows.Forms.Padding(5);
            this.textBoxSamplePathFolder.Name = "textBoxSamplePathFolder";
            this.textBoxSamplePathFolder.ReadOnly = true;
            this.textBoxSamplePathFolder.Size = new System.Drawing.Size(308, 20);
            this.textBoxSamplePathFolder.TabIndex = 1;
            // 
            // labelExportExtension
            // 
            this.labelExportExtension.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelExportExtension.AutoSize = true;
            this.labelExportExtension.Location = new System.Drawing.Point(602, 10);
            this.labelExportExtension.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.labelExportExtension.Name = "labelExportExtension";
            this.labelExportExtension.Size = new System.Drawing.Size(25, 13);
            this.labelExportExtension.TabIndex = 2;
            this.labelExportExtension.Text = ".xml";
            // 
            // labelExportFilename
            // 
            this.labelExportFilename.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelExportFilename.AutoSize = true;
            this.labelExportFilename.Location = new System.Drawing.Point(423, 10);
            this.labelExportFilename.Margin = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.labelExportFilename.Name = "labelExportFilename";
            this.labelExportFilename.Size = new System.Drawing.Size(52, 13);
            this.labelExportFilename.TabIndex = 3;
            this.labelExportFilename.Text = "Filename:";
            // 
            // textBoxFilename
            // 
            this.textBoxFilename.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxFilename.Location = new System.Drawing.Point(483, 7);
            this.textBoxFilename.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.textBoxFilename.Name = "textBoxFilename";
            this.textBoxFilename.Size = new System.Drawing.Size(115, 20);
            this.textBoxFilename.TabIndex = 4;
            this.textBoxFilename.Text = "CCT_Series";
            // 
            // tableLayoutSeriesAcquireSave
            // 
            this.tableLayoutSeriesAcquireSave.ColumnCount = 3;
            this.tableLayoutSeriesAcquireSave.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33332F));
            this.tableLayoutSeriesAcquireSave.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutSeriesAcquireSave.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33334F));
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.tableLayoutPanel3, 1, 1);
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.labelCollect_note, 2, 2);
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.labelAveSw, 0, 1);
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.labelAveHw, 0, 0);
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.label3, 2, 0);
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.label4, 2, 1);
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.tableLayoutPanel1, 1, 2);
            this.tableLayoutSeriesAcquireSave.Controls.Add(this.flowLayoutPanel1, 0, 2);
            this.tableLayoutSeriesAcquireSave.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutSeriesAcquireSave.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutSeriesAcquireSave.Name = "tableLayoutSeriesAcquireSave";
            this.tableLayoutSeriesAcquireSave.RowCount = 3;
            this.tableLayoutSeriesAcquireSave.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutSeriesAcquireSave.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            this.tableLayoutSeriesAcquireSave.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutSeriesAcquireSave.Size = new System.Drawing.Size(627, 145);
            this.tableLayoutSeriesAcquireSave.TabIndex = 7;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel3.Controls.Add(this.numericUpDownAveSw, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.labelAveSwUnit, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.trackBarAveSw, 2, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(208, 40);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(206, 34);
            this.tableLayoutPanel3.TabIndex = 12;
            // 
            // numericUpDownAveSw
            // 
            this.numericUpDownAveSw.Location = new System.Drawing.Point(5, 3);
            this.numericUpDownAveSw.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownAveSw.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownAveSw.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownAveSw.Name = "numericUpDownAveSw";
            this.numericUpDownAveSw.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownAveSw.TabIndex = 0;
            this.numericUpDownAveSw.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelAveSwUnit
            // 
            this.labelAveSwUnit.AutoSize = true;
            this.labelAveSwUnit.Location = new System.Drawing.Point(71, 5);
            this.labelAveSwUnit.Margin = new System.Windows.Forms.Padding(5);
            this.labelAveSwUnit.Name = "labelAveSwUnit";
            this.labelAveSwUnit.Size = new System.Drawing.Size(44, 13);
            this.labelAveSwUnit.TabIndex = 1;
            this.labelAveSwUnit.Text = "Spectra";
            // 
            // trackBarAveSw
            // 
            this.trackBarAveSw.BackColor = System.Drawing.SystemColors.Window;
            this.trackBarAveSw.LargeChange = 1;
            this.trackBarAveSw.Location = new System.Drawing.Point(129, 3);
            this.trackBarAveSw.Maximum = 4;
            this.trackBarAveSw.Name = "trackBarAveSw";
            this.trackBarAveSw.Size = new System.Drawing.Size(74, 28);
            this.trackBarAveSw.TabIndex = 2;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel2.Controls.Add(this.numericUpDownAveHw, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelAveHwUnit, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.trackBarAveHw, 2, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(208, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(206, 34);
            this.tableLayoutPanel2.TabIndex = 11;
            // 
            // numericUpDownAveHw
            // 
            this.numericUpDownAveHw.Location = new System.Drawing.Point(5, 3);
            this.numericUpDownAveHw.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownAveHw.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numericUpDownAveHw.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownAveHw.Name = "numericUpDownAveHw";
            this.numericUpDownAveHw.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownAveHw.TabIndex = 0;
            this.numericUpDownAveHw.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelAveHwUnit
            // 
            this.labelAveHwUnit.AutoSize = true;
            this.labelAveHwUnit.Location = new System.Drawing.Point(71, 5);
            this.labelAveHwUnit.Margin = new System.Windows.Forms.Padding(5);
            this.labelAveHwUnit.Name = "labelAveHwUnit";
            this.labelAveHwUnit.Size = new System.Drawing.Size(41, 13);
            this.labelAveHwUnit.TabIndex = 1;
            this.labelAveHwUnit.Text = "Frames";
            // 
            // trackBarAveHw
            // 
            this.trackBarAveHw.BackColor = System.Drawing.SystemColors.Window;
            this.trackBarAveHw.LargeChange = 1;
            this.trackBarAveHw.Location = new System.Drawing.Point(129, 3);
            this.trackBarAveHw.Maximum = 4;
            this.trackBarAveHw.Name = "trackBarAveHw";
            this.trackBarAveHw.Size = new System.Drawing.Size(74, 28);
            this.trackBarAveHw.TabIndex = 2;
            // 
            // labelCollect_note
            // 
            this.labelCollect_note.AutoSize = true;
            this.labelCollect_note.Location = new System.Drawing.Point(422, 100);
            this.labelCollect_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.labelCollect_note.Name = "labelCollect_note";
            this.labelCollect_note.Size = new System.Drawing.Size(166, 26);
            this.labelCollect_note.TabIndex = 6;
            this.labelCollect_note.Text = "Auto Save of acquired Spectra is switched Off.";
            // 
            // labelAveSw
            // 
            this.labelAveSw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAveSw.AutoSize = true;
            this.labelAveSw.Location = new System.Drawing.Point(100, 45);
            this.labelAveSw.Margin = new System.Windows.Forms.Padding(5);
            this.labelAveSw.Name = "labelAveSw";
            this.labelAveSw.Size = new System.Drawing.Size(103, 13);
            this.labelAveSw.TabIndex = 8;
            this.labelAveSw.Text = "Software Averaging:";
            // 
            // labelAveHw
            // 
            this.labelAveHw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAveHw.AutoSize = true;
            this.labelAveHw.Location = new System.Drawing.Point(96, 5);
            this.labelAveHw.Margin = new System.Windows.Forms.Padding(5);
            this.labelAveHw.Name = "labelAveHw";
            this.labelAveHw.Size = new System.Drawing.Size(107, 13);
            this.labelAveHw.TabIndex = 7;
            this.labelAveHw.Text = "Hardware Averaging:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(422, 5);
            this.label3.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(205, 26);
            this.label3.TabIndex = 9;
            this.label3.Text = "Carbox Averaging on Spectrometer before Spectrum Data are sent to Software.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(422, 45);
            this.label4.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(199, 39);
            this.label4.TabIndex = 10;
            this.label4.Text = "Moving Averaging a number of received Spectra for better SNR on Display only, updated on every next Spectrum.";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel1.Controls.Add(this.numericUpDownCollect, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelCollectUnit, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.trackBarSaveRate, 2, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(208, 95);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(206, 34);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // numericUpDownCollect
            // 
            this.numericUpDownCollect.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownCollect.Location = new System.Drawing.Point(5, 3);
            this.numericUpDownCollect.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownCollect.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.numericUpDownCollect.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownCollect.Name = "numericUpDownCollect";
            this.numericUpDownCollect.Size = new System.Drawing.Size(76, 20);
            this.numericUpDownCollect.TabIndex = 0;
            this.numericUpDownCollect.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            // 
            // labelCollectUnit
            // 
            this.labelCollectUnit.AutoSize = true;
            this.labelCollectUnit.Location = new System.Drawing.Point(91, 5);
            this.labelCollectUnit.Margin = new System.Windows.Forms.Padding(5);
            this.labelCollectUnit.Name = "labelCollectUnit";
            this.labelCollectUnit.Size = new System.Drawing.Size(20, 13);
            this.labelCollectUnit.TabIndex = 1;
            this.labelCollectUnit.Text = "ms";
            // 
            // trackBarSaveRate
            // 
            this.trackBarSaveRate.BackColor = System.Drawing.SystemColors.Window;
            this.trackBarSaveRate.LargeChange = 1;
            this.trackBarSaveRate.Location = new System.Drawing.Point(129, 3);
            this.trackBarSaveRate.Maximum = 7;
            this.trackBarSaveRate.Name = "trackBarSaveRate";
            this.trackBarSaveRate.Size = new System.Drawing.Size(74, 28);
            this.trackBarSaveRate.TabIndex = 2;
            this.trackBarSaveRate.Value = 3;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.radioButtonSaveSweep);
            this.flowLayoutPanel1.Controls.Add(this.radioButtonSaveAllFrames);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 95);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(208, 50);
            this.flowLayoutPanel1.TabIndex = 13;
            // 
            // radioButtonSaveSweep
            // 
            this.radioButtonSaveSweep.AutoSize = true;
            this.radioButtonSaveSweep.Location = new System.Drawing.Point(5, 5);
            this.radioButtonSaveSweep.Margin = new System.Windows.Forms.Padding(5, 5, 5, 0);
            this.radioButtonSaveSweep.Name = "radioButtonSaveSweep";
            this.radioButtonSaveSweep.Size = new System.Drawing.Size(157, 17);
            this.radioButtonSaveSweep.TabIndex = 5;
            this.radioButtonSaveSweep.TabStop = true;
            this.radioButtonSaveSweep.Text = "Save Spectra at given Rate";
            this.radioButtonSaveSweep.UseVisualStyleBackColor = true;
            // 
            // radioButtonSaveAllFrames
            // 
            this.radioButtonSaveAllFrames.AutoSize = true;
            this.radioButtonSaveAllFrames.Location = new System.Drawing.Point(5, 25);
            this.radioButtonSaveAllFrames.Margin = new System.Windows.Forms.Padding(5, 3, 0, 5);
            this.radioButtonSaveAllFrames.Name = "radioButtonSaveAllFrames";
            this.radioButtonSaveAllFrames.Size = new System.Drawing.Size(167, 17);
            this.radioButtonSaveAllFrames.TabIndex = 6;
            this.radioButtonSaveAllFrames.TabStop = true;
            this.radioButtonSaveAllFrames.Text = "Save All Spectrometer Frames";
            this.radioButtonSaveAllFrames.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 3;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel4.Controls.Add(this.labelSaveFalename, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.labelSaveAveraged, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.checkBoxSaveAveraged, 1, 0);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 180);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(627, 35);
            this.tableLayoutPanel4.TabIndex = 8;
            // 
            // labelSaveFalename
            // 
            this.labelSaveFalename.AutoSize = true;
            this.labelSaveFalename.Location = new System.Drawing.Point(5, 5);
            this.labelSaveFalename.Margin = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.labelSaveFalename.Name = "labelSaveFalename";
            this.labelSaveFalename.Size = new System.Drawing.Size(202, 26);
            this.labelSaveFalename.TabIndex = 60;
            this.labelSaveFalename.Text = "Filenames receive a suffix containg two timestamps of both PC and Spectrometer.";
            // 
            // labelSaveAveraged
            // 
            this.labelSaveAveraged.AutoSize = true;
            this.labelSaveAveraged.Location = new System.Drawing.Point(423, 5);
            this.labelSaveAveraged.Margin = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.labelSaveAveraged.Name = "labelSaveAveraged";
            this.labelSaveAveraged.Size = new System.Drawing.Size(192, 26);
            this.labelSaveAveraged.TabIndex = 59;
            this.labelSaveAveraged.Text = "Output values are averaged Intensities through Time Period of given Rate.";
            // 
            // checkBoxSaveAveraged
            // 
            this.checkBoxSaveAveraged.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxSaveAveraged.AutoSize = true;
            this.checkBoxSaveAveraged.Location = new System.Drawing.Point(214, 5);
            this.checkBoxSaveAveraged.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.checkBoxSaveAveraged.Name = "checkBoxSaveAveraged";
            this.checkBoxSaveAveraged.Size = new System.Drawing.Size(204, 17);
            this.checkBoxSaveAveraged.TabIndex = 58;
            this.checkBoxSaveAveraged.Text = "Save latest Frames without Averaging";
            this.checkBoxSaveAveraged.UseVisualStyleBackColor = true;
            // 
            // tabPageDarkBackg
            // 
            this.tabPageDarkBackg.Controls.Add(this.tableLayoutImageProc);
            this.tabPageDarkBackg.Location = new System.Drawing.Point(4, 54);
            this.tabPageDarkBackg.Name = "tabPageDarkBackg";
            this.tabPageDarkBackg.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDarkBackg.Size = new System.Drawing.Size(653, 344);
            this.tabPageDarkBackg.TabIndex = 1;
            this.tabPageDarkBackg.Text = "Subtraction";
            this.tabPageDarkBackg.UseVisualStyleBackColor = true;
            // 
            // tableLayoutImageProc
            // 
            this.tableLayoutImageProc.ColumnCount = 1;
            this.tableLayoutImageProc.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutImageProc.Controls.Add(this.textBoxDarkStatusBar, 0, 2);
            this.tableLayoutImageProc.Controls.Add(this.tableLayoutPanel5, 0, 0);
            this.tableLayoutImageProc.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutImageProc.Name = "tableLayoutImageProc";
            this.tableLayoutImageProc.Padding = new System.Windows.Forms.Padding(3);
            this.tableLayoutImageProc.RowCount = 3;
            this.tableLayoutImageProc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutImageProc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutImageProc.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutImageProc.Size = new System.Drawing.Size(653, 344);
            this.tableLayoutImageProc.TabIndex = 0;
            // 
            // textBoxDarkStatusBar
            // 
            this.textBoxDarkStatusBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxDarkStatusBar.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxDarkStatusBar.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxDarkStatusBar.ForeColor = System.Drawing.Color.DarkRed;
            this.textBoxDarkStatusBar.Location = new System.Drawing.Point(18, 325);
            this.textBoxDarkStatusBar.Margin = new System.Windows.Forms.Padding(15, 0, 15, 3);
            this.textBoxDarkStatusBar.Name = "textBoxDarkStatusBar";
            this.textBoxDarkStatusBar.ReadOnly = true;
            this.textBoxDarkStatusBar.Size = new System.Drawing.Size(614, 13);
            this.textBoxDarkStatusBar.TabIndex = 3;
            this.textBoxDarkStatusBar.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 5;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 209F));
            this.tableLayoutPanel5.Controls.Add(this.buttonDarkDrop, 2, 2);
            this.tableLayoutPanel5.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanel5.Controls.Add(this.buttonDark, 1, 2);
            this.tableLayoutPanel5.Controls.Add(this.numericUpDownDarkExposure, 2, 3);
            this.tableLayoutPanel5.Controls.Add(this.labelDarkExposure_unit, 3, 3);
            this.tableLayoutPanel5.Controls.Add(this.numericUpDownDarkTemperature, 2, 4);
            this.tableLayoutPanel5.Controls.Add(this.labelDarkTemperature_unit, 3, 4);
            this.tableLayoutPanel5.Controls.Add(this.labelDarkExposure, 1, 3);
            this.tableLayoutPanel5.Controls.Add(this.labelDarkTemperature, 1, 4);
            this.tableLayoutPanel5.Controls.Add(this.label2, 0, 7);
            this.tableLayoutPanel5.Controls.Add(this.buttonBackground, 1, 7);
            this.tableLayoutPanel5.Controls.Add(this.numericUpDownBackgroundExposure, 2, 8);
            this.tableLayoutPanel5.Controls.Add(this.labelBackgroundExposure_unit, 3, 8);
            this.tableLayoutPanel5.Controls.Add(this.buttonBackgroundDrop, 2, 7);
            this.tableLayoutPanel5.Controls.Add(this.labelBackgroundExposure, 1, 8);
            this.tableLayoutPanel5.Controls.Add(this.labelLatestTemperature, 1, 5);
            this.tableLayoutPanel5.Controls.Add(this.labelDarkTemperature_note, 4, 4);
            this.tableLayoutPanel5.Controls.Add(this.labelLatestTemperature_note, 4, 5);
            this.tableLayoutPanel5.Controls.Add(this.numericUpDownLatestTemperature, 2, 5);
            this.tableLayoutPanel5.Controls.Add(this.labelLatestTemperature_unit, 3, 5);
            this.tableLayoutPanel5.Controls.Add(this.labelBackgroundExposure_note, 4, 8);
            this.tableLayoutPanel5.Controls.Add(this.labelDarkExposure_note, 4, 3);
            this.tableLayoutPanel5.Controls.Add(this.label11, 4, 2);
            this.tableLayoutPanel5.Controls.Add(this.trackBarShutter, 2, 0);
            this.tableLayoutPanel5.Controls.Add(this.labelShutter_note, 4, 0);
            this.tableLayoutPanel5.Controls.Add(this.labelBackground_note, 4, 7);
            this.tableLayoutPanel5.Controls.Add(this.labelShutter_desc, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.labelShutter_titel, 0, 0);
            this.tableLayoutPanel5.Location = new System.Drawing.Point(13, 13);
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(10);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 9;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(627, 274);
            this.tableLayoutPanel5.TabIndex = 4;
            // 
            // buttonDarkDrop
            // 
            this.buttonDarkDrop.Location = new System.Drawing.Point(303, 49);
            this.buttonDarkDrop.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonDarkDrop.Name = "buttonDarkDrop";
            this.buttonDarkDrop.Size = new System.Drawing.Size(70, 23);
            this.buttonDarkDrop.TabIndex = 13;
            this.buttonDarkDrop.Text = "Drop";
            this.buttonDarkDrop.UseVisualStyleBackColor = true;
            this.buttonDarkDrop.Click += new System.EventHandler(this.buttonDarkDrop_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 51);
            this.label1.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Dark Spectrum";
            // 
            // buttonDark
            // 
            this.buttonDark.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDark.Location = new System.Drawing.Point(133, 49);
            this.buttonDark.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonDark.Name = "buttonDark";
            this.buttonDark.Size = new System.Drawing.Size(160, 23);
            this.buttonDark.TabIndex = 11;
            this.buttonDark.Text = "Update Dark Spectrum";
            this.buttonDark.UseVisualStyleBackColor = true;
            this.buttonDark.Click += new System.EventHandler(this.buttonDark_Click);
            // 
            // numericUpDownDarkExposure
            // 
            this.numericUpDownDarkExposure.DecimalPlaces = 2;
            this.numericUpDownDarkExposure.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownDarkExposure.Location = new System.Drawing.Point(303, 86);
            this.numericUpDownDarkExposure.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownDarkExposure.Maximum = new decimal(new int[] {
            65000,
            0,
            0,
            0});
            this.numericUpDownDarkExposure.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numericUpDownDarkExposure.Name = "numericUpDownDarkExposure";
            this.numericUpDownDarkExposure.ReadOnly = true;
            this.numericUpDownDarkExposure.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownDarkExposure.TabIndex = 15;
            this.numericUpDownDarkExposure.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // labelDarkExposure_unit
            // 
            this.labelDarkExposure_unit.AutoSize = true;
            this.labelDarkExposure_unit.Location = new System.Drawing.Point(383, 88);
            this.labelDarkExposure_unit.Margin = new System.Windows.Forms.Padding(5);
            this.labelDarkExposure_unit.Name = "labelDarkExposure_unit";
            this.labelDarkExposure_unit.Size = new System.Drawing.Size(20, 13);
            this.labelDarkExposure_unit.TabIndex = 17;
            this.labelDarkExposure_unit.Text = "ms";
            // 
            // numericUpDownDarkTemperature
            // 
            this.numericUpDownDarkTemperature.DecimalPlaces = 2;
            this.numericUpDownDarkTemperature.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownDarkTemperature.Location = new System.Drawing.Point(303, 123);
            this.numericUpDownDarkTemperature.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownDarkTemperature.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.numericUpDownDarkTemperature.Name = "numericUpDownDarkTemperature";
            this.numericUpDownDarkTemperature.ReadOnly = true;
            this.numericUpDownDarkTemperature.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownDarkTemperature.TabIndex = 19;
            // 
            // labelDarkTemperature_unit
            // 
            this.labelDarkTemperature_unit.AutoSize = true;
            this.labelDarkTemperature_unit.Location = new System.Drawing.Point(383, 125);
            this.labelDarkTemperature_unit.Margin = new System.Windows.Forms.Padding(5);
            this.labelDarkTemperature_unit.Name = "labelDarkTemperature_unit";
            this.labelDarkTemperature_unit.Size = new System.Drawing.Size(18, 13);
            this.labelDarkTemperature_unit.TabIndex = 21;
            this.labelDarkTemperature_unit.Text = "°C";
            // 
            // labelDarkExposure
            // 
            this.labelDarkExposure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDarkExposure.AutoSize = true;
            this.labelDarkExposure.Location = new System.Drawing.Point(133, 88);
            this.labelDarkExposure.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.labelDarkExposure.Name = "labelDarkExposure";
            this.labelDarkExposure.Size = new System.Drawing.Size(160, 13);
            this.labelDarkExposure.TabIndex = 26;
            this.labelDarkExposure.Text = "Exposure of the acquired Frame:";
            // 
            // labelDarkTemperature
            // 
            this.labelDarkTemperature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDarkTemperature.AutoSize = true;
            this.labelDarkTemperature.Location = new System.Drawing.Point(131, 125);
            this.labelDarkTemperature.Margin = new System.Windows.Forms.Padding(5);
            this.labelDarkTemperature.Name = "labelDarkTemperature";
            this.labelDarkTemperature.Size = new System.Drawing.Size(162, 13);
            this.labelDarkTemperature.TabIndex = 27;
            this.labelDarkTemperature.Text = "Temperature at Dark Acquisition:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(0, 200);
            this.label2.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(113, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Background Spectrum";
            // 
            // buttonBackground
            // 
            this.buttonBackground.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBackground.Location = new System.Drawing.Point(133, 198);
            this.buttonBackground.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonBackground.Name = "buttonBackground";
            this.buttonBackground.Size = new System.Drawing.Size(160, 23);
            this.buttonBackground.TabIndex = 12;
            this.buttonBackground.Text = "Acquire Background Spectrum";
            this.buttonBackground.UseVisualStyleBackColor = true;
            this.buttonBackground.Click += new System.EventHandler(this.buttonBackground_Click);
            // 
            // numericUpDownBackgroundExposure
            // 
            this.numericUpDownBackgroundExposure.DecimalPlaces = 2;
            this.numericUpDownBackgroundExposure.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownBackgroundExposure.Location = new System.Drawing.Point(303, 235);
            this.numericUpDownBackgroundExposure.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownBackgroundExposure.Maximum = new decimal(new int[] {
            65000,
            0,
            0,
            0});
            this.numericUpDownBackgroundExposure.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.numericUpDownBackgroundExposure.Name = "numericUpDownBackgroundExposure";
            this.numericUpDownBackgroundExposure.ReadOnly = true;
            this.numericUpDownBackgroundExposure.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownBackgroundExposure.TabIndex = 16;
            this.numericUpDownBackgroundExposure.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // labelBackgroundExposure_unit
            // 
            this.labelBackgroundExposure_unit.AutoSize = true;
            this.labelBackgroundExposure_unit.Location = new System.Drawing.Point(383, 237);
            this.labelBackgroundExposure_unit.Margin = new System.Windows.Forms.Padding(5);
            this.labelBackgroundExposure_unit.Name = "labelBackgroundExposure_unit";
            this.labelBackgroundExposure_unit.Size = new System.Drawing.Size(20, 13);
            this.labelBackgroundExposure_unit.TabIndex = 18;
            this.labelBackgroundExposure_unit.Text = "ms";
            // 
            // buttonBackgroundDrop
            // 
            this.buttonBackgroundDrop.Location = new System.Drawing.Point(303, 198);
            this.buttonBackgroundDrop.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonBackgroundDrop.Name = "buttonBackgroundDrop";
            this.buttonBackgroundDrop.Size = new System.Drawing.Size(70, 23);
            this.buttonBackgroundDrop.TabIndex = 14;
            this.buttonBackgroundDrop.Text = "Drop";
            this.buttonBackgroundDrop.UseVisualStyleBackColor = true;
            this.buttonBackgroundDrop.Click += new System.EventHandler(this.buttonBackgroundDrop_Click);
            // 
            // labelBackgroundExposure
            // 
            this.labelBackgroundExposure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelBackgroundExposure.AutoSize = true;
            this.labelBackgroundExposure.Location = new System.Drawing.Point(133, 237);
            this.labelBackgroundExposure.Margin = new System.Windows.Forms.Padding(5);
            this.labelBackgroundExposure.Name = "labelBackgroundExposure";
            this.labelBackgroundExposure.Size = new System.Drawing.Size(160, 13);
            this.labelBackgroundExposure.TabIndex = 29;
            this.labelBackgroundExposure.Text = "Exposure of the acquired Frame:";
            // 
            // labelLatestTemperature
            // 
            this.labelLatestTemperature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelLatestTemperature.AutoSize = true;
            this.labelLatestTemperature.Location = new System.Drawing.Point(120, 155);
            this.labelLatestTemperature.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.labelLatestTemperature.Name = "labelLatestTemperature";
            this.labelLatestTemperature.Size = new System.Drawing.Size(173, 13);
            this.labelLatestTemperature.TabIndex = 30;
            this.labelLatestTemperature.Text = "Current Spectrometer Temperature:";
            // 
            // labelDarkTemperature_note
            // 
            this.labelDarkTemperature_note.AutoSize = true;
            this.labelDarkTemperature_note.Location = new System.Drawing.Point(423, 125);
            this.labelDarkTemperature_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelDarkTemperature_note.Name = "labelDarkTemperature_note";
            this.labelDarkTemperature_note.Size = new System.Drawing.Size(193, 13);
            this.labelDarkTemperature_note.TabIndex = 31;
            this.labelDarkTemperature_note.Text = "When acquired current Dark Spectrum.";
            // 
            // labelLatestTemperature_note
            // 
            this.labelLatestTemperature_note.AutoSize = true;
            this.labelLatestTemperature_note.Location = new System.Drawing.Point(423, 155);
            this.labelLatestTemperature_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelLatestTemperature_note.Name = "labelLatestTemperature_note";
            this.labelLatestTemperature_note.Size = new System.Drawing.Size(199, 13);
            this.labelLatestTemperature_note.TabIndex = 32;
            this.labelLatestTemperature_note.Text = "Updates on finishing Spectra acquisition.";
            // 
            // numericUpDownLatestTemperature
            // 
            this.numericUpDownLatestTemperature.DecimalPlaces = 2;
            this.numericUpDownLatestTemperature.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownLatestTemperature.Location = new System.Drawing.Point(303, 153);
            this.numericUpDownLatestTemperature.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownLatestTemperature.Minimum = new decimal(new int[] {
            50,
            0,
            0,
            -2147483648});
            this.numericUpDownLatestTemperature.Name = "numericUpDownLatestTemperature";
            this.numericUpDownLatestTemperature.ReadOnly = true;
            this.numericUpDownLatestTemperature.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownLatestTemperature.TabIndex = 33;
            // 
            // labelLatestTemperature_unit
            // 
            this.labelLatestTemperature_unit.AutoSize = true;
            this.labelLatestTemperature_unit.Location = new System.Drawing.Point(383, 155);
            this.labelLatestTemperature_unit.Margin = new System.Windows.Forms.Padding(5);
            this.labelLatestTemperature_unit.Name = "labelLatestTemperature_unit";
            this.labelLatestTemperature_unit.Size = new System.Drawing.Size(18, 13);
            this.labelLatestTemperature_unit.TabIndex = 34;
            this.labelLatestTemperature_unit.Text = "°C";
            // 
            // labelBackgroundExposure_note
            // 
            this.labelBackgroundExposure_note.AutoSize = true;
            this.labelBackgroundExposure_note.Location = new System.Drawing.Point(423, 237);
            this.labelBackgroundExposure_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelBackgroundExposure_note.Name = "labelBackgroundExposure_note";
            this.labelBackgroundExposure_note.Size = new System.Drawing.Size(163, 26);
            this.labelBackgroundExposure_note.TabIndex = 37;
            this.labelBackgroundExposure_note.Text = "Exposure when acquired current Background Spectrum.";
            // 
            // labelDarkExposure_note
            // 
            this.labelDarkExposure_note.AutoSize = true;
            this.labelDarkExposure_note.Location = new System.Drawing.Point(423, 88);
            this.labelDarkExposure_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelDarkExposure_note.Name = "labelDarkExposure_note";
            this.labelDarkExposure_note.Size = new System.Drawing.Size(189, 26);
            this.labelDarkExposure_note.TabIndex = 25;
            this.labelDarkExposure_note.Text = "Absolute values of the Dark Spectrum better to match current Acquisition.";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(423, 51);
            this.label11.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(201, 26);
            this.label11.TabIndex = 38;
            this.label11.Text = "Shutter is Auto-Closed for acquiring Dark Spectrum, position is restored afterwards.";
            // 
            // trackBarShutter
            // 
            this.trackBarShutter.BackColor = System.Drawing.SystemColors.Window;
            this.trackBarShutter.LargeChange = 1;
            this.trackBarShutter.Location = new System.Drawing.Point(301, 3);
            this.trackBarShutter.Maximum = 1;
            this.trackBarShutter.Name = "trackBarShutter";
            this.trackBarShutter.Size = new System.Drawing.Size(74, 24);
            this.trackBarShutter.TabIndex = 39;
            this.trackBarShutter.Scroll += new System.EventHandler(this.trackBarShutter_Scroll);
            // 
            // labelShutter_note
            // 
            this.labelShutter_note.AutoSize = true;
            this.labelShutter_note.Location = new System.Drawing.Point(423, 5);
            this.labelShutter_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelShutter_note.Name = "labelShutter_note";
            this.labelShutter_note.Size = new System.Drawing.Size(149, 13);
            this.labelShutter_note.TabIndex = 41;
            this.labelShutter_note.Text = "Hardware block of input Light.";
            // 
            // labelBackground_note
            // 
            this.labelBackground_note.AutoSize = true;
            this.labelBackground_note.Location = new System.Drawing.Point(423, 200);
            this.labelBackground_note.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelBackground_note.Name = "labelBackground_note";
            this.labelBackground_note.Size = new System.Drawing.Size(191, 26);
            this.labelBackground_note.TabIndex = 43;
            this.labelBackground_note.Text = "Dark Spectrum is subtracted from both Background and Measurement.";
            // 
            // labelShutter_desc
            // 
            this.labelShutter_desc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelShutter_desc.AutoSize = true;
            this.labelShutter_desc.Location = new System.Drawing.Point(151, 5);
            this.labelShutter_desc.Margin = new System.Windows.Forms.Padding(5);
            this.labelShutter_desc.Name = "labelShutter_desc";
            this.labelShutter_desc.Size = new System.Drawing.Size(142, 13);
            this.labelShutter_desc.TabIndex = 42;
            this.labelShutter_desc.Text = "Mode of Spectra acquisition:";
            // 
            // labelShutter_titel
            // 
            this.labelShutter_titel.AutoSize = true;
            this.labelShutter_titel.Location = new System.Drawing.Point(0, 5);
            this.labelShutter_titel.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.labelShutter_titel.Name = "labelShutter_titel";
            this.labelShutter_titel.Size = new System.Drawing.Size(41, 13);
            this.labelShutter_titel.TabIndex = 40;
            this.labelShutter_titel.Text = "Shutter";
            // 
            // tabPageTrigger
            // 
            this.tabPageTrigger.Controls.Add(this.tableLayoutTrigger);
            this.tabPageTrigger.Location = new System.Drawing.Point(4, 54);
            this.tabPageTrigger.Name = "tabPageTrigger";
            this.tabPageTrigger.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTrigger.Size = new System.Drawing.Size(653, 344);
            this.tabPageTrigger.TabIndex = 3;
            this.tabPageTrigger.Text = "Triggering Mode";
            this.tabPageTrigger.UseVisualStyleBackColor = true;
            // 
            // tableLayoutTrigger
            // 
            this.tableLayoutTrigger.ColumnCount = 1;
            this.tableLayoutTrigger.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutTrigger.Controls.Add(this.textBoxTrigger, 0, 2);
            this.tableLayoutTrigger.Controls.Add(this.tableLayoutTriggerSelect, 0, 0);
            this.tableLayoutTrigger.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutTrigger.Name = "tableLayoutTrigger";
            this.tableLayoutTrigger.Padding = new System.Windows.Forms.Padding(3);
            this.tableLayoutTrigger.RowCount = 3;
            this.tableLayoutTrigger.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutTrigger.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutTrigger.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutTrigger.Size = new System.Drawing.Size(653, 344);
            this.tableLayoutTrigger.TabIndex = 1;
            // 
            // textBoxTrigger
            // 
            this.textBoxTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxTrigger.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxTrigger.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxTrigger.ForeColor = System.Drawing.Color.DarkRed;
            this.textBoxTrigger.Location = new System.Drawing.Point(18, 325);
            this.textBoxTrigger.Margin = new System.Windows.Forms.Padding(15, 0, 15, 3);
            this.textBoxTrigger.Name = "textBoxTrigger";
            this.textBoxTrigger.ReadOnly = true;
            this.textBoxTrigger.Size = new System.Drawing.Size(614, 13);
            this.textBoxTrigger.TabIndex = 4;
            this.textBoxTrigger.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // tableLayoutTriggerSelect
            // 
            this.tableLayoutTriggerSelect.ColumnCount = 5;
            this.tableLayoutTriggerSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutTriggerSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutTriggerSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutTriggerSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTriggerSelect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 209F));
            this.tableLayoutTriggerSelect.Controls.Add(this.checkBoxTriggerInput, 1, 0);
            this.tableLayoutTriggerSelect.Controls.Add(this.label8, 4, 4);
            this.tableLayoutTriggerSelect.Controls.Add(this.label5, 0, 0);
            this.tableLayoutTriggerSelect.Controls.Add(this.label6, 0, 4);
            this.tableLayoutTriggerSelect.Controls.Add(this.label10, 4, 5);
            this.tableLayoutTriggerSelect.Controls.Add(this.numericUpDownDelayOut, 2, 4);
            this.tableLayoutTriggerSelect.Controls.Add(this.label12, 3, 4);
            this.tableLayoutTriggerSelect.Controls.Add(this.label18, 1, 4);
            this.tableLayoutTriggerSelect.Controls.Add(this.label14, 1, 5);
            this.tableLayoutTriggerSelect.Controls.Add(this.labelInputSlope, 4, 2);
            this.tableLayoutTriggerSelect.Controls.Add(this.label13, 3, 2);
            this.tableLayoutTriggerSelect.Controls.Add(this.trackBarFrontIn, 2, 2);
            this.tableLayoutTriggerSelect.Controls.Add(this.label7, 1, 2);
            this.tableLayoutTriggerSelect.Controls.Add(this.checkBoxTriggerInAveNoWait, 1, 1);
            this.tableLayoutTriggerSelect.Controls.Add(this.label9, 4, 0);
            this.tableLayoutTriggerSelect.Controls.Add(this.labelTriggerInAveNoWait, 4, 1);
            this.tableLayoutTriggerSelect.Location = new System.Drawing.Point(13, 13);
            this.tableLayoutTriggerSelect.Margin = new System.Windows.Forms.Padding(10);
            this.tableLayoutTriggerSelect.Name = "tableLayoutTriggerSelect";
            this.tableLayoutTriggerSelect.RowCount = 7;
            this.tableLayoutTriggerSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTriggerSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTriggerSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTriggerSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTriggerSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTriggerSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTriggerSelect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutTriggerSelect.Size = new System.Drawing.Size(627, 274);
            this.tableLayoutTriggerSelect.TabIndex = 5;
            // 
            // checkBoxTriggerInput
            // 
            this.checkBoxTriggerInput.AutoSize = true;
            this.checkBoxTriggerInput.Location = new System.Drawing.Point(153, 5);
            this.checkBoxTriggerInput.Margin = new System.Windows.Forms.Padding(33, 5, 5, 5);
            this.checkBoxTriggerInput.Name = "checkBoxTriggerInput";
            this.checkBoxTriggerInput.Size = new System.Drawing.Size(140, 17);
            this.checkBoxTriggerInput.TabIndex = 0;
            this.checkBoxTriggerInput.Text = "Listen from Input Trigger";
            this.checkBoxTriggerInput.UseVisualStyleBackColor = true;
            this.checkBoxTriggerInput.CheckedChanged += new System.EventHandler(this.checkBoxTriggerInput_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(423, 165);
            this.label8.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(180, 26);
            this.label8.TabIndex = 28;
            this.label8.Text = "When Delay is negative, Acquisition starts after Trigger Output.";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(0, 5);
            this.label5.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(103, 13);
            this.label5.TabIndex = 42;
            this.label5.Text = "Hardware Trigger IN";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(0, 165);
            this.label6.Margin = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(115, 13);
            this.label6.TabIndex = 43;
            this.label6.Text = "Hardware Trigger OUT";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(423, 205);
            this.label10.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(191, 26);
            this.label10.TabIndex = 30;
            this.label10.Text = "Description of characteristics of issued TTL Signal.";
            // 
            // numericUpDownDelayOut
            // 
            this.numericUpDownDelayOut.DecimalPlaces = 2;
            this.numericUpDownDelayOut.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownDelayOut.Location = new System.Drawing.Point(303, 163);
            this.numericUpDownDelayOut.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownDelayOut.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownDelayOut.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.numericUpDownDelayOut.Name = "numericUpDownDelayOut";
            this.numericUpDownDelayOut.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownDelayOut.TabIndex = 32;
            this.numericUpDownDelayOut.ThousandsSeparator = true;
            this.numericUpDownDelayOut.ValueChanged += new System.EventHandler(this.numericUpDownDelayOut_ValueChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(383, 165);
            this.label12.Margin = new System.Windows.Forms.Padding(5);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(20, 13);
            this.label12.TabIndex = 44;
            this.label12.Text = "ms";
            // 
            // label18
            // 
            this.label18.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(125, 165);
            this.label18.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(168, 13);
            this.label18.TabIndex = 50;
            this.label18.Text = "Delay to combine with Acquisition:";
            // 
            // label14
            // 
            this.label14.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(121, 205);
            this.label14.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(172, 26);
            this.label14.TabIndex = 54;
            this.label14.Text = "Output Trigger is always issued, if Delay is less, than Acquisition Time";
            this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelInputSlope
            // 
            this.labelInputSlope.AutoSize = true;
            this.labelInputSlope.Location = new System.Drawing.Point(423, 85);
            this.labelInputSlope.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelInputSlope.Name = "labelInputSlope";
            this.labelInputSlope.Size = new System.Drawing.Size(191, 26);
            this.labelInputSlope.TabIndex = 27;
            this.labelInputSlope.Text = "Start Acquisition on Rising Edge of the Input TTL signal.";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(383, 85);
            this.label13.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(34, 13);
            this.label13.TabIndex = 45;
            this.label13.Text = "Slope";
            // 
            // trackBarFrontIn
            // 
            this.trackBarFrontIn.BackColor = System.Drawing.SystemColors.Window;
            this.trackBarFrontIn.LargeChange = 1;
            this.trackBarFrontIn.Location = new System.Drawing.Point(301, 83);
            this.trackBarFrontIn.Maximum = 1;
            this.trackBarFrontIn.Name = "trackBarFrontIn";
            this.trackBarFrontIn.Size = new System.Drawing.Size(74, 34);
            this.trackBarFrontIn.TabIndex = 40;
            this.trackBarFrontIn.Scroll += new System.EventHandler(this.trackBarFrontIn_Scroll);
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(120, 85);
            this.label7.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(173, 13);
            this.label7.TabIndex = 55;
            this.label7.Text = "TTL Impulse Form for Input Trigger:";
            // 
            // checkBoxTriggerInAveNoWait
            // 
            this.checkBoxTriggerInAveNoWait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxTriggerInAveNoWait.AutoSize = true;
            this.checkBoxTriggerInAveNoWait.Location = new System.Drawing.Point(136, 45);
            this.checkBoxTriggerInAveNoWait.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
            this.checkBoxTriggerInAveNoWait.Name = "checkBoxTriggerInAveNoWait";
            this.checkBoxTriggerInAveNoWait.Size = new System.Drawing.Size(157, 17);
            this.checkBoxTriggerInAveNoWait.TabIndex = 56;
            this.checkBoxTriggerInAveNoWait.Text = "Averaging on Single Trigger";
            this.checkBoxTriggerInAveNoWait.UseVisualStyleBackColor = true;
            this.checkBoxTriggerInAveNoWait.CheckedChanged += new System.EventHandler(this.checkBoxTriggerInAveNoWait_CheckedChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(423, 5);
            this.label9.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(158, 26);
            this.label9.TabIndex = 29;
            this.label9.Text = "Description of characteristics of supported TTL signal.";
            // 
            // labelTriggerInAveNoWait
            // 
            this.labelTriggerInAveNoWait.AutoSize = true;
            this.labelTriggerInAveNoWait.Location = new System.Drawing.Point(423, 45);
            this.labelTriggerInAveNoWait.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelTriggerInAveNoWait.Name = "labelTriggerInAveNoWait";
            this.labelTriggerInAveNoWait.Size = new System.Drawing.Size(194, 26);
            this.labelTriggerInAveNoWait.TabIndex = 57;
            this.labelTriggerInAveNoWait.Text = "Collect Frames for Hardware Averaging from Input Triggers one-by-one.";
            // 
            // tabPageCompactCalib
            // 
            this.tabPageCompactCalib.Controls.Add(this.wavelengthCalibrationControl1);
            this.tabPageCompactCalib.Location = new System.Drawing.Point(4, 54);
            this.tabPageCompactCalib.Name = "tabPageCompactCalib";
            this.tabPageCompactCalib.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCompactCalib.Size = new System.Drawing.Size(653, 344);
            this.tabPageCompactCalib.TabIndex = 5;
            this.tabPageCompactCalib.Text = "Calibration";
            this.tabPageCompactCalib.UseVisualStyleBackColor = true;
            // 
            // wavelengthCalibrationControl1
            // 
            this.wavelengthCalibrationControl1.Location = new System.Drawing.Point(13, 13);
            this.wavelengthCalibrationControl1.Margin = new System.Windows.Forms.Padding(0);
            this.wavelengthCalibrationControl1.MaximumNumberOfCalibrationPoints = 12;
            this.wavelengthCalibrationControl1.MinimumNumberOfCalibrationPoints = 5;
            this.wavelengthCalibrationControl1.Name = "wavelengthCalibrationControl1";
            this.wavelengthCalibrationControl1.OscilloscopeMasterSwitchEnabled = false;
            this.wavelengthCalibrationControl1.ReadOnly = false;
            this.wavelengthCalibrationControl1.Size = new System.Drawing.Size(627, 318);
            this.wavelengthCalibrationControl1.TabIndex = 0;
            // 
            // tabPageCompactAmplitude
            // 
            this.tabPageCompactAmplitude.Controls.Add(this.amplitudeCalibrationControl);
            this.tabPageCompactAmplitude.Location = new System.Drawing.Point(4, 54);
            this.tabPageCompactAmplitude.Name = "tabPageCompactAmplitude";
            this.tabPageCompactAmplitude.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCompactAmplitude.Size = new System.Drawing.Size(653, 344);
            this.tabPageCompactAmplitude.TabIndex = 6;
            this.tabPageCompactAmplitude.Text = "Reference";
            this.tabPageCompactAmplitude.UseVisualStyleBackColor = true;
            // 
            // amplitudeCalibrationControl
            // 
            this.amplitudeCalibrationControl.Location = new System.Drawing.Point(13, 13);
            this.amplitudeCalibrationControl.Margin = new System.Windows.Forms.Padding(0);
            this.amplitudeCalibrationControl.Name = "amplitudeCalibrationControl";
            this.amplitudeCalibrationControl.OscilloscopeMasterSwitchEnabled = false;
            this.amplitudeCalibrationControl.ReadOnly = false;
            this.amplitudeCalibrationControl.Size = new System.Drawing.Size(627, 318);
            this.amplitudeCalibrationControl.TabIndex = 0;
            // 
            // tabPageAbout
            // 
            this.tabPageAbout.Controls.Add(this.tableLayoutAbout);
            this.tabPageAbout.Location = new System.Drawing.Point(4, 54);
            this.tabPageAbout.Name = "tabPageAbout";
            this.tabPageAbout.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAbout.Size = new System.Drawing.Size(653, 344);
            this.tabPageAbout.TabIndex = 2;
            this.tabPageAbout.Text = "About";
            this.tabPageAbout.UseVisualStyleBackColor = true;
            // 
            // tableLayoutAbout
            // 
            this.tableLayoutAbout.ColumnCount = 1;
            this.tableLayoutAbout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAbout.Controls.Add(this.tableLayoutAboutSoftware, 0, 2);
            this.tableLayoutAbout.Controls.Add(this.tableLayoutAboutID, 0, 0);
            this.tableLayoutAbout.Controls.Add(this.tableLayoutAboutEthernet, 0, 1);
            this.tableLayoutAbout.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutAbout.Name = "tableLayoutAbout";
            this.tableLayoutAbout.RowCount = 3;
            this.tableLayoutAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tableLayoutAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAbout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutAbout.Size = new System.Drawing.Size(647, 335);
            this.tableLayoutAbout.TabIndex = 0;
            // 
            // tableLayoutAboutSoftware
            // 
            this.tableLayoutAboutSoftware.ColumnCount = 3;
            this.tableLayoutAboutSoftware.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutSoftware.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAboutSoftware.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 329F));
            this.tableLayoutAboutSoftware.Controls.Add(this.linkLabelReadme, 0, 0);
            this.tableLayoutAboutSoftware.Controls.Add(this.linkLabelWebpage, 2, 0);
            this.tableLayoutAboutSoftware.Controls.Add(this.linkLabelChangelog, 1, 0);
            this.tableLayoutAboutSoftware.Location = new System.Drawing.Point(10, 310);
            this.tableLayoutAboutSoftware.Margin = new System.Windows.Forms.Padding(10, 10, 10, 0);
            this.tableLayoutAboutSoftware.Name = "tableLayoutAboutSoftware";
            this.tableLayoutAboutSoftware.RowCount = 1;
            this.tableLayoutAboutSoftware.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAboutSoftware.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutAboutSoftware.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutAboutSoftware.Size = new System.Drawing.Size(627, 25);
            this.tableLayoutAboutSoftware.TabIndex = 0;
            // 
            // linkLabelReadme
            // 
            this.linkLabelReadme.AutoSize = true;
            this.linkLabelReadme.Location = new System.Drawing.Point(5, 5);
            this.linkLabelReadme.Margin = new System.Windows.Forms.Padding(5);
            this.linkLabelReadme.Name = "linkLabelReadme";
            this.linkLabelReadme.Size = new System.Drawing.Size(48, 13);
            this.linkLabelReadme.TabIndex = 1;
            this.linkLabelReadme.TabStop = true;
            this.linkLabelReadme.Text = "ReadMe";
            this.linkLabelReadme.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelReadme_LinkClicked);
            // 
            // linkLabelWebpage
            // 
            this.linkLabelWebpage.AutoSize = true;
            this.linkLabelWebpage.Location = new System.Drawing.Point(303, 5);
            this.linkLabelWebpage.Margin = new System.Windows.Forms.Padding(5);
            this.linkLabelWebpage.Name = "linkLabelWebpage";
            this.linkLabelWebpage.Size = new System.Drawing.Size(213, 13);
            this.linkLabelWebpage.TabIndex = 3;
            this.linkLabelWebpage.TabStop = true;
            this.linkLabelWebpage.Text = "Product Webpage on the Thorlabs Website";
            this.linkLabelWebpage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelWebpage_LinkClicked);
            // 
            // linkLabelChangelog
            // 
            this.linkLabelChangelog.AutoSize = true;
            this.linkLabelChangelog.Location = new System.Drawing.Point(125, 5);
            this.linkLabelChangelog.Margin = new System.Windows.Forms.Padding(5);
            this.linkLabelChangelog.Name = "linkLabelChangelog";
            this.linkLabelChangelog.Size = new System.Drawing.Size(58, 13);
            this.linkLabelChangelog.TabIndex = 2;
            this.linkLabelChangelog.TabStop = true;
            this.linkLabelChangelog.Text = "Changelog";
            this.linkLabelChangelog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelChangelog_LinkClicked);
            // 
            // tableLayoutAboutID
            // 
            this.tableLayoutAboutID.ColumnCount = 4;
            this.tableLayoutAboutID.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutID.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAboutID.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutID.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 209F));
            this.tableLayoutAboutID.Controls.Add(this.checkBoxAboutVirtual, 3, 1);
            this.tableLayoutAboutID.Controls.Add(this.buttonResetFactory, 3, 0);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutHW, 0, 0);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutDriverVersion, 1, 2);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutBoardId, 1, 1);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutFirmware, 1, 0);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutFirmwareValue, 2, 0);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutBoardIdValue, 2, 1);
            this.tableLayoutAboutID.Controls.Add(this.labelAboutDriverVersionValue, 2, 2);
            this.tableLayoutAboutID.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutAboutID.Margin = new System.Windows.Forms.Padding(10);
            this.tableLayoutAboutID.Name = "tableLayoutAboutID";
            this.tableLayoutAboutID.RowCount = 3;
            this.tableLayoutAboutID.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutAboutID.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutAboutID.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutAboutID.Size = new System.Drawing.Size(627, 90);
            this.tableLayoutAboutID.TabIndex = 0;
            // 
            // checkBoxAboutVirtual
            // 
            this.checkBoxAboutVirtual.AutoCheck = false;
            this.checkBoxAboutVirtual.AutoSize = true;
            this.checkBoxAboutVirtual.Enabled = false;
            this.checkBoxAboutVirtual.Location = new System.Drawing.Point(423, 33);
            this.checkBoxAboutVirtual.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.checkBoxAboutVirtual.Name = "checkBoxAboutVirtual";
            this.checkBoxAboutVirtual.Size = new System.Drawing.Size(85, 17);
            this.checkBoxAboutVirtual.TabIndex = 15;
            this.checkBoxAboutVirtual.Text = "Virtualization";
            this.checkBoxAboutVirtual.UseVisualStyleBackColor = true;
            this.checkBoxAboutVirtual.Visible = false;
            // 
            // buttonResetFactory
            // 
            this.buttonResetFactory.Location = new System.Drawing.Point(423, 3);
            this.buttonResetFactory.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.buttonResetFactory.Name = "buttonResetFactory";
            this.buttonResetFactory.Size = new System.Drawing.Size(197, 23);
            this.buttonResetFactory.TabIndex = 16;
            this.buttonResetFactory.Text = "Reset to Factory Settings";
            this.buttonResetFactory.UseVisualStyleBackColor = true;
            this.buttonResetFactory.Click += new System.EventHandler(this.buttonResetFactory_Click);
            // 
            // labelAboutHW
            // 
            this.labelAboutHW.AutoSize = true;
            this.labelAboutHW.Location = new System.Drawing.Point(5, 5);
            this.labelAboutHW.Margin = new System.Windows.Forms.Padding(5);
            this.labelAboutHW.Name = "labelAboutHW";
            this.labelAboutHW.Size = new System.Drawing.Size(53, 13);
            this.labelAboutHW.TabIndex = 17;
            this.labelAboutHW.Text = "Hardware";
            // 
            // labelAboutDriverVersion
            // 
            this.labelAboutDriverVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAboutDriverVersion.AutoSize = true;
            this.labelAboutDriverVersion.Location = new System.Drawing.Point(172, 65);
            this.labelAboutDriverVersion.Margin = new System.Windows.Forms.Padding(5);
            this.labelAboutDriverVersion.Name = "labelAboutDriverVersion";
            this.labelAboutDriverVersion.Size = new System.Drawing.Size(121, 13);
            this.labelAboutDriverVersion.TabIndex = 0;
            this.labelAboutDriverVersion.Text = "Driver Software Version:";
            // 
            // labelAboutBoardId
            // 
            this.labelAboutBoardId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAboutBoardId.AutoSize = true;
            this.labelAboutBoardId.Location = new System.Drawing.Point(191, 35);
            this.labelAboutBoardId.Margin = new System.Windows.Forms.Padding(5);
            this.labelAboutBoardId.Name = "labelAboutBoardId";
            this.labelAboutBoardId.Size = new System.Drawing.Size(102, 13);
            this.labelAboutBoardId.TabIndex = 13;
            this.labelAboutBoardId.Text = "Electronic Board ID:";
            // 
            // labelAboutFirmware
            // 
            this.labelAboutFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAboutFirmware.AutoSize = true;
            this.labelAboutFirmware.Location = new System.Drawing.Point(203, 5);
            this.labelAboutFirmware.Margin = new System.Windows.Forms.Padding(5);
            this.labelAboutFirmware.Name = "labelAboutFirmware";
            this.labelAboutFirmware.Size = new System.Drawing.Size(90, 13);
            this.labelAboutFirmware.TabIndex = 6;
            this.labelAboutFirmware.Text = "Firmware Version:";
            // 
            // labelAboutFirmwareValue
            // 
            this.labelAboutFirmwareValue.AutoSize = true;
            this.labelAboutFirmwareValue.Location = new System.Drawing.Point(303, 5);
            this.labelAboutFirmwareValue.Margin = new System.Windows.Forms.Padding(5);
            this.labelAboutFirmwareValue.Name = "labelAboutFirmwareValue";
            this.labelAboutFirmwareValue.Size = new System.Drawing.Size(51, 13);
            this.labelAboutFirmwareValue.TabIndex = 18;
            this.labelAboutFirmwareValue.Text = "unknown";
            // 
            // labelAboutBoardIdValue
            // 
            this.labelAboutBoardIdValue.AutoSize = true;
            this.labelAboutBoardIdValue.Location = new System.Drawing.Point(303, 35);
            this.labelAboutBoardIdValue.Margin = new System.Windows.Forms.Padding(5);
            this.labelAboutBoardIdValue.Name = "labelAboutBoardIdValue";
            this.labelAboutBoardIdValue.Size = new System.Drawing.Size(51, 13);
            this.labelAboutBoardIdValue.TabIndex = 19;
            this.labelAboutBoardIdValue.Text = "unknown";
            // 
            // labelAboutDriverVersionValue
            // 
            this.labelAboutDriverVersionValue.AutoSize = true;
            this.labelAboutDriverVersionValue.Location = new System.Drawing.Point(303, 65);
            this.labelAboutDriverVersionValue.Margin = new System.Windows.Forms.Padding(5);
            this.labelAboutDriverVersionValue.Name = "labelAboutDriverVersionValue";
            this.labelAboutDriverVersionValue.Size = new System.Drawing.Size(51, 13);
            this.labelAboutDriverVersionValue.TabIndex = 20;
            this.labelAboutDriverVersionValue.Text = "unknown";
            // 
            // tableLayoutAboutEthernet
            // 
            this.tableLayoutAboutEthernet.ColumnCount = 4;
            this.tableLayoutAboutEthernet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutEthernet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutAboutEthernet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutAboutEthernet.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 209F));
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressSubnetworkMask, 1, 4);
            this.tableLayoutAboutEthernet.Controls.Add(this.maskedTextBoxSubnetMask, 2, 4);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressGateway, 1, 3);
            this.tableLayoutAboutEthernet.Controls.Add(this.maskedTextBoxGateway, 2, 3);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressIP, 1, 2);
            this.tableLayoutAboutEthernet.Controls.Add(this.maskedTextBoxIP, 2, 2);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressPort, 3, 2);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAddressMAC, 3, 1);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelSelectionDHCP, 2, 1);
            this.tableLayoutAboutEthernet.Controls.Add(this.checkBoxDHCP, 1, 1);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelAboutEthernet, 0, 1);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelConnectivity, 0, 0);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelConnectionStatus, 2, 0);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelConnectivityComment, 3, 0);
            this.tableLayoutAboutEthernet.Controls.Add(this.labelConnectivityType, 1, 0);
            this.tableLayoutAboutEthernet.Location = new System.Drawing.Point(10, 120);
            this.tableLayoutAboutEthernet.Margin = new System.Windows.Forms.Padding(10);
            this.tableLayoutAboutEthernet.Name = "tableLayoutAboutEthernet";
            this.tableLayoutAboutEthernet.RowCount = 5;
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutAboutEthernet.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutAboutEthernet.Size = new System.Drawing.Size(627, 170);
            this.tableLayoutAboutEthernet.TabIndex = 1;
            // 
            // labelAboutEthernet
            // 
            this.labelAboutEthernet.AutoSize = true;
            this.labelAboutEthernet.Location = new System.Drawing.Point(5, 45);
            this.labelAboutEthernet.Margin = new System.Windows.Forms.Padding(5);
            this.labelAboutEthernet.Name = "labelAboutEthernet";
            this.labelAboutEthernet.Size = new System.Drawing.Size(104, 13);
            this.labelAboutEthernet.TabIndex = 0;
            this.labelAboutEthernet.Text = "Ethernet Connection";
            // 
            // labelAddressSubnetworkMask
            // 
            this.labelAddressSubnetworkMask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAddressSubnetworkMask.AutoSize = true;
            this.labelAddressSubnetworkMask.Location = new System.Drawing.Point(142, 145);
            this.labelAddressSubnetworkMask.Margin = new System.Windows.Forms.Padding(5);
            this.labelAddressSubnetworkMask.Name = "labelAddressSubnetworkMask";
            this.labelAddressSubnetworkMask.Size = new System.Drawing.Size(151, 13);
            this.labelAddressSubnetworkMask.TabIndex = 53;
            this.labelAddressSubnetworkMask.Text = "Static IPv4 Subnetwork Mask:";
            // 
            // maskedTextBoxSubnetMask
            // 
            this.maskedTextBoxSubnetMask.Culture = new System.Globalization.CultureInfo("");
            this.maskedTextBoxSubnetMask.Location = new System.Drawing.Point(303, 145);
            this.maskedTextBoxSubnetMask.Margin = new System.Windows.Forms.Padding(5);
            this.maskedTextBoxSubnetMask.Mask = "000.000.000.000";
            this.maskedTextBoxSubnetMask.Name = "maskedTextBoxSubnetMask";
            this.maskedTextBoxSubnetMask.Size = new System.Drawing.Size(110, 20);
            this.maskedTextBoxSubnetMask.TabIndex = 56;
            // 
            // labelAddressGateway
            // 
            this.labelAddressGateway.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAddressGateway.AutoSize = true;
            this.labelAddressGateway.Location = new System.Drawing.Point(170, 115);
            this.labelAddressGateway.Margin = new System.Windows.Forms.Padding(5);
            this.labelAddressGateway.Name = "labelAddressGateway";
            this.labelAddressGateway.Size = new System.Drawing.Size(123, 13);
            this.labelAddressGateway.TabIndex = 52;
            this.labelAddressGateway.Text = "Static Gateway Address:";
            // 
            // maskedTextBoxGateway
            // 
            this.maskedTextBoxGateway.Culture = new System.Globalization.CultureInfo("");
            this.maskedTextBoxGateway.Location = new System.Drawing.Point(303, 115);
            this.maskedTextBoxGateway.Margin = new System.Windows.Forms.Padding(5);
            this.maskedTextBoxGateway.Mask = "000.000.000.000";
            this.maskedTextBoxGateway.Name = "maskedTextBoxGateway";
            this.maskedTextBoxGateway.Size = new System.Drawing.Size(110, 20);
            this.maskedTextBoxGateway.TabIndex = 55;
            // 
            // labelAddressIP
            // 
            this.labelAddressIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAddressIP.AutoSize = true;
            this.labelAddressIP.Location = new System.Drawing.Point(202, 85);
            this.labelAddressIP.Margin = new System.Windows.Forms.Padding(5);
            this.labelAddressIP.Name = "labelAddressIP";
            this.labelAddressIP.Size = new System.Drawing.Size(91, 13);
            this.labelAddressIP.TabIndex = 48;
            this.labelAddressIP.Text = "Static IP Address:";
            // 
            // maskedTextBoxIP
            // 
            this.maskedTextBoxIP.AsciiOnly = true;
            this.maskedTextBoxIP.Culture = new System.Globalization.CultureInfo("");
            this.maskedTextBoxIP.Location = new System.Drawing.Point(303, 85);
            this.maskedTextBoxIP.Margin = new System.Windows.Forms.Padding(5);
            this.maskedTextBoxIP.Mask = "000.000.000.000";
            this.maskedTextBoxIP.Name = "maskedTextBoxIP";
            this.maskedTextBoxIP.Size = new System.Drawing.Size(110, 20);
            this.maskedTextBoxIP.TabIndex = 54;
            // 
            // labelAddressPort
            // 
            this.labelAddressPort.AutoSize = true;
            this.labelAddressPort.Location = new System.Drawing.Point(423, 85);
            this.labelAddressPort.Margin = new System.Windows.Forms.Padding(5);
            this.labelAddressPort.Name = "labelAddressPort";
            this.labelAddressPort.Size = new System.Drawing.Size(96, 13);
            this.labelAddressPort.TabIndex = 47;
            this.labelAddressPort.Text = "Port Number: 2101";
            // 
            // labelAddressMAC
            // 
            this.labelAddressMAC.AutoSize = true;
            this.labelAddressMAC.Location = new System.Drawing.Point(423, 45);
            this.labelAddressMAC.Margin = new System.Windows.Forms.Padding(5);
            this.labelAddressMAC.Name = "labelAddressMAC";
            this.labelAddressMAC.Size = new System.Drawing.Size(74, 13);
            this.labelAddressMAC.TabIndex = 18;
            this.labelAddressMAC.Text = "MAC Address:";
            // 
            // labelSelectionDHCP
            // 
            this.labelSelectionDHCP.AutoSize = true;
            this.labelSelectionDHCP.Location = new System.Drawing.Point(303, 45);
            this.labelSelectionDHCP.Margin = new System.Windows.Forms.Padding(5, 5, 0, 5);
            this.labelSelectionDHCP.Name = "labelSelectionDHCP";
            this.labelSelectionDHCP.Size = new System.Drawing.Size(84, 26);
            this.labelSelectionDHCP.TabIndex = 46;
            this.labelSelectionDHCP.Text = "Use Static IPv4 settings";
            // 
            // checkBoxDHCP
            // 
            this.checkBoxDHCP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxDHCP.AutoSize = true;
            this.checkBoxDHCP.Location = new System.Drawing.Point(207, 45);
            this.checkBoxDHCP.Margin = new System.Windows.Forms.Padding(5);
            this.checkBoxDHCP.Name = "checkBoxDHCP";
            this.checkBoxDHCP.Size = new System.Drawing.Size(86, 17);
            this.checkBoxDHCP.TabIndex = 16;
            this.checkBoxDHCP.Text = "DHCP Mode";
            this.checkBoxDHCP.UseVisualStyleBackColor = true;
            this.checkBoxDHCP.CheckedChanged += new System.EventHandler(this.checkBoxDHCP_CheckedChanged);
            // 
            // labelConnectionStatus
            // 
            this.labelConnectionStatus.AutoSize = true;
            this.labelConnectionStatus.Location = new System.Drawing.Point(303, 5);
            this.labelConnectionStatus.Margin = new System.Windows.Forms.Padding(5);
            this.labelConnectionStatus.Name = "labelConnectionStatus";
            this.labelConnectionStatus.Size = new System.Drawing.Size(29, 13);
            this.labelConnectionStatus.TabIndex = 59;
            this.labelConnectionStatus.Text = "USB";
            // 
            // labelGain_name
            // 
            this.labelGain_name.Location = new System.Drawing.Point(0, 0);
            this.labelGain_name.Name = "labelGain_name";
            this.labelGain_name.Size = new System.Drawing.Size(100, 23);
            this.labelGain_name.TabIndex = 0;
            // 
            // labelGain_dB
            // 
            this.labelGain_dB.Location = new System.Drawing.Point(0, 0);
            this.labelGain_dB.Name = "labelGain_dB";
            this.labelGain_dB.Size = new System.Drawing.Size(100, 23);
            this.labelGain_dB.TabIndex = 0;
            // 
            // numericUpDownGain
            // 
            this.numericUpDownGain.DecimalPlaces = 1;
            this.numericUpDownGain.Location = new System.Drawing.Point(5, 3);
            this.numericUpDownGain.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.numericUpDownGain.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownGain.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownGain.Name = "numericUpDownGain";
            this.numericUpDownGain.Size = new System.Drawing.Size(66, 20);
            this.numericUpDownGain.TabIndex = 1;
            this.numericUpDownGain.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // labelGain_note
            // 
            this.labelGain_note.AutoSize = true;
            this.labelGain_note.Location = new System.Drawing.Point(421, 88);
            this.labelGain_note.Margin = new System.Windows.Forms.Padding(5);
            this.labelGain_note.Name = "labelGain_note";
            this.labelGain_note.Size = new System.Drawing.Size(189, 10);
            this.labelGain_note.TabIndex = 3;
            this.labelGain_note.Text = "Electronic gain applied on sensor chip (20 dB ~ 10 times more signal).";
            // 
            // labelConnectivity
            // 
            this.labelConnectivity.AutoSize = true;
            this.labelConnectivity.Location = new System.Drawing.Point(5, 5);
            this.labelConnectivity.Margin = new System.Windows.Forms.Padding(5);
            this.labelConnectivity.Name = "labelConnectivity";
            this.labelConnectivity.Size = new System.Drawing.Size(65, 13);
            this.labelConnectivity.TabIndex = 60;
            this.labelConnectivity.Text = "Connectivity";
            // 
            // labelConnectivityType
            // 
            this.labelConnectivityType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelConnectivityType.AutoSize = true;
            this.labelConnectivityType.Location = new System.Drawing.Point(139, 5);
            this.labelConnectivityType.Margin = new System.Windows.Forms.Padding(5);
            this.labelConnectivityType.Name = "labelConnectivityType";
            this.labelConnectivityType.Size = new System.Drawing.Size(154, 13);
            this.labelConnectivityType.TabIndex = 61;
            this.labelConnectivityType.Text = "Spectrometer is connected via:";
            // 
            // labelConnectivityComment
            // 
            this.labelConnectivityComment.AutoSize = true;
            this.labelConnectivityComment.Location = new System.Drawing.Point(423, 5);
            this.labelConnectivityComment.Margin = new System.Windows.Forms.Padding(5);
            this.labelConnectivityComment.Name = "labelConnectivityComment";
            this.labelConnectivityComment.Size = new System.Drawing.Size(163, 26);
            this.labelConnectivityComment.TabIndex = 62;
            this.labelConnectivityComment.Text = "USB connection has priority over Ethernet.";
            // 
            // CompactSpectrometerSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.settingsTabControl);
            this.Name = "CompactSpectrometerSettingsControl";
            this.Size = new System.Drawing.Size(661, 402);
            this.settingsTabControl.ResumeLayout(false);
            this.tabPageCompactAcquire.ResumeLayout(false);
            this.tableLayoutCompactAcquire.ResumeLayout(false);
            this.tableLayoutCompactExposure.ResumeLayout(false);
            this.tableLayoutCompactExposure.PerformLayout();
            this.tableLayoutExposure.ResumeLayout(false);
            this.tableLayoutExposure.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownExposure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarExposure)).EndInit();
            this.tableLayoutBlackLevel.ResumeLayout(false);
            this.tableLayoutBlackLevel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBlackLevel)).EndInit();
            this.tableLayoutSeriesAcquire.ResumeLayout(false);
            this.tableLayoutSeriesAcquirePath.ResumeLayout(false);
            this.tableLayoutSeriesAcquirePath.PerformLayout();
            this.tableLayoutSeriesAcquireSave.ResumeLayout(false);
            this.tableLayoutSeriesAcquireSave.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAveSw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAveSw)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAveHw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAveHw)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCollect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSaveRate)).EndInit();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tabPageDarkBackg.ResumeLayout(false);
            this.tableLayoutImageProc.ResumeLayout(false);
            this.tableLayoutImageProc.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDarkExposure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDarkTemperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBackgroundExposure)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLatestTemperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarShutter)).EndInit();
            this.tabPageTrigger.ResumeLayout(false);
            this.tableLayoutTrigger.ResumeLayout(false);
            this.tableLayoutTrigger.PerformLayout();
            this.tableLayoutTriggerSelect.ResumeLayout(false);
            this.tableLayoutTriggerSelect.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelayOut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarFrontIn)).EndInit();
            this.tabPageCompactCalib.ResumeLayout(false);
            this.tabPageCompactAmplitude.ResumeLayout(false);
            this.tabPageAbout.ResumeLayout(false);
            this.tableLayoutAbout.ResumeLayout(false);
            this.tableLayoutAboutSoftware.ResumeLayout(false);
            this.tableLayoutAboutSoftware.PerformLayout();
            this.tableLayoutAboutID.ResumeLayout(false);
            this.tableLayoutAboutID.PerformLayout();
            this.tableLayoutAboutEthernet.ResumeLayout(false);
            this.tableLayoutAboutEthernet.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl settingsTabControl;
        private System.Windows.Forms.TabPage tabPageDarkBackg;
        private System.Windows.Forms.TabPage tabPageAbout;
        private System.Windows.Forms.TableLayoutPanel tableLayoutExposure;
        private System.Windows.Forms.NumericUpDown numericUpDownExposure;
        private System.Windows.Forms.Label labelExposure_ms;
        private System.Windows.Forms.Label labelExposure_note;
        private System.Windows.Forms.Label labelGain_note;
        private System.Windows.Forms.Label labelGain_name;
        private System.Windows.Forms.Label labelExposure_name;
        private System.Windows.Forms.Label labelBlackLevel_name;
        private System.Windows.Forms.Label labelBlackLevel_note;
        private System.Windows.Forms.Label labelGain_dB;
        private System.Windows.Forms.NumericUpDown numericUpDownGain;
        private System.Windows.Forms.TableLayoutPanel tableLayoutBlackLevel;
        private System.Windows.Forms.Label labelBlackLevel_counts;
        private System.Windows.Forms.NumericUpDown numericUpDownBlackLevel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutImageProc;
        private System.Windows.Forms.TextBox textBoxDarkStatusBar;
        private System.Windows.Forms.TableLayoutPanel tableLayoutAbout;
        private System.Windows.Forms.TableLayoutPanel tableLayoutAboutID;
        private System.Windows.Forms.TableLayoutPanel tableLayoutAboutSoftware;
        private System.Windows.Forms.LinkLabel linkLabelReadme;
        private System.Windows.Forms.LinkLabel linkLabelChangelog;
        private System.Windows.Forms.LinkLabel linkLabelWebpage;
        private System.Windows.Forms.Label labelAboutDriverVersion;
        private System.Windows.Forms.Label labelAboutFirmware;
        private System.Windows.Forms.Label labelAboutBoardId;
        private System.Windows.Forms.CheckBox checkBoxAboutVirtual;
        private System.Windows.Forms.Button buttonResetFactory;
        private System.Windows.Forms.TabPage tabPageTrigger;
        private System.Windows.Forms.TabPage tabPageCompactAcquire;
        private System.Windows.Forms.TabPage tabPageCompactCalib;
        private System.Windows.Forms.TabPage tabPageCompactAmplitude;
        private System.Windows.Forms.TableLayoutPanel tableLayoutCompactAcquire;
        private System.Windows.Forms.TableLayoutPanel tableLayoutTrigger;
        private System.Windows.Forms.TableLayoutPanel tableLayoutCompactExposure;
        private System.Windows.Forms.TrackBar trackBarExposure;
        private System.Windows.Forms.TableLayoutPanel tableLayoutSeriesAcquire;
        private System.Windows.Forms.TableLayoutPanel tableLayoutSeriesAcquirePath;
        private System.Windows.Forms.Button buttonSelectExportFolder;
        private System.Windows.Forms.TextBox textBoxSamplePathFolder;
        private System.Windows.Forms.Label labelExportExtension;
        private System.Windows.Forms.Label labelExportFilename;
        private System.Windows.Forms.TextBox textBoxFilename;
        private System.Windows.Forms.TableLayoutPanel tableLayoutSeriesAcquireSave;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.NumericUpDown numericUpDownCollect;
        private System.Windows.Forms.Label labelCollectUnit;
        private System.Windows.Forms.TrackBar trackBarSaveRate;
        private System.Windows.Forms.Label labelCollect_note;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.NumericUpDown numericUpDownAveSw;
        private System.Windows.Forms.Label labelAveSwUnit;
        private System.Windows.Forms.TrackBar trackBarAveSw;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.NumericUpDown numericUpDownAveHw;
        private System.Windows.Forms.Label labelAveHwUnit;
        private System.Windows.Forms.TrackBar trackBarAveHw;
        private System.Windows.Forms.Label labelAveHw;
        private System.Windows.Forms.Label labelAveSw;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton radioButtonSaveSweep;
        private System.Windows.Forms.RadioButton radioButtonSaveAllFrames;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private WavelengthCalibrationControl wavelengthCalibrationControl1;
        private AmplitudeCorrectionControl amplitudeCalibrationControl;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonDark;
        private System.Windows.Forms.Button buttonBackground;
        private System.Windows.Forms.Button buttonDarkDrop;
        private System.Windows.Forms.Button buttonBackgroundDrop;
        private System.Windows.Forms.NumericUpDown numericUpDownDarkExposure;
        private System.Windows.Forms.NumericUpDown numericUpDownBackgroundExposure;
        private System.Windows.Forms.Label labelDarkExposure_unit;
        private System.Windows.Forms.Label labelBackgroundExposure_unit;
        private System.Windows.Forms.NumericUpDown numericUpDownDarkTemperature;
        private System.Windows.Forms.Label labelDarkTemperature_unit;
        private System.Windows.Forms.Label labelDarkExposure_note;
        private System.Windows.Forms.Label labelDarkExposure;
        private System.Windows.Forms.Label labelDarkTemperature;
        private System.Windows.Forms.Label labelBackgroundExposure;
        private System.Windows.Forms.Label labelLatestTemperature;
        private System.Windows.Forms.Label labelDarkTemperature_note;
        private System.Windows.Forms.Label labelLatestTemperature_note;
        private System.Windows.Forms.NumericUpDown numericUpDownLatestTemperature;
        private System.Windows.Forms.Label labelLatestTemperature_unit;
        private System.Windows.Forms.Label labelBackgroundExposure_note;
        private System.Windows.Forms.TextBox textBoxTrigger;
        private System.Windows.Forms.TableLayoutPanel tableLayoutTriggerSelect;
        private System.Windows.Forms.CheckBox checkBoxTriggerInput;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label labelInputSlope;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label labelShutter_desc;
        private System.Windows.Forms.Label labelShutter_titel;
        private System.Windows.Forms.TrackBar trackBarShutter;
        private System.Windows.Forms.Label labelShutter_note;
        private System.Windows.Forms.Label labelBackground_note;
        private System.Windows.Forms.NumericUpDown numericUpDownDelayOut;
        private System.Windows.Forms.TrackBar trackBarFrontIn;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TableLayoutPanel tableLayoutAboutEthernet;
        private System.Windows.Forms.Label labelAboutHW;
        private System.Windows.Forms.Label labelAboutEthernet;
        private System.Windows.Forms.CheckBox checkBoxDHCP;
        private System.Windows.Forms.Label labelSelectionDHCP;
        private System.Windows.Forms.Label labelAddressMAC;
        private System.Windows.Forms.Label labelAddressPort;
        private System.Windows.Forms.Label labelAddressIP;
        private System.Windows.Forms.Label labelAddressGateway;
        private System.Windows.Forms.Label labelAddressSubnetworkMask;
        private System.Windows.Forms.Label labelAboutFirmwareValue;
        private System.Windows.Forms.Label labelAboutBoardIdValue;
        private System.Windows.Forms.Label labelAboutDriverVersionValue;
        private System.Windows.Forms.MaskedTextBox maskedTextBoxIP;
        private System.Windows.Forms.MaskedTextBox maskedTextBoxGateway;
        private System.Windows.Forms.MaskedTextBox maskedTextBoxSubnetMask;
        private System.Windows.Forms.Label labelConnectionStatus;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label labelSaveAveraged;
        private System.Windows.Forms.CheckBox checkBoxSaveAveraged;
        private System.Windows.Forms.Label labelSaveFalename;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBoxTriggerInAveNoWait;
        private System.Windows.Forms.Label labelTriggerInAveNoWait;
        private System.Windows.Forms.Label labelConnectivity;
        private System.Windows.Forms.Label labelConnectivityType;
        private System.Windows.Forms.Label labelConnectivityComment;
    }
}
