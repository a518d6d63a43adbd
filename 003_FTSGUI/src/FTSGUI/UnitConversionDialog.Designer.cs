namespace FTSGUI
{
    partial class UnitConversionDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UnitConversionDialog));
            this.lbl_EqualsX = new System.Windows.Forms.Label();
            this.nud_InputX = new System.Windows.Forms.NumericUpDown();
            this.cbFromUnitX = new System.Windows.Forms.ComboBox();
            this.cbToUnitX = new System.Windows.Forms.ComboBox();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageXUnit = new System.Windows.Forms.TabPage();
            this.panel_xUnitPage = new System.Windows.Forms.Panel();
            this.pnl_AtmosphericSettings = new System.Windows.Forms.Panel();
            this.label_at_atmosphericCondition = new System.Windows.Forms.Label();
            this.cb_AtmosphericConditions = new System.Windows.Forms.ComboBox();
            this.pnl_RamanShiftSettings = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.nud_ExcitationWaveLength = new System.Windows.Forms.NumericUpDown();
            this.lbl_AnswerX = new System.Windows.Forms.TextBox();
            this.tabPageYUnit = new System.Windows.Forms.TabPage();
            this.panel_yUnitPage = new System.Windows.Forms.Panel();
            this.lbl_AnswerY = new System.Windows.Forms.TextBox();
            this.nud_InputY = new System.Windows.Forms.NumericUpDown();
            this.cbToUnitY = new System.Windows.Forms.ComboBox();
            this.lbl_EqualsY = new System.Windows.Forms.Label();
            this.cbFromUnitY = new System.Windows.Forms.ComboBox();
            this.tabPageResolution = new System.Windows.Forms.TabPage();
            this.panel_resPage = new System.Windows.Forms.Panel();
            this.cb_AtUnitRes = new System.Windows.Forms.ComboBox();
            this.lbl_AnswerRes = new System.Windows.Forms.TextBox();
            this.lbl_ResolutionOf2 = new System.Windows.Forms.Label();
            this.lbl_ResolutionOf1 = new System.Windows.Forms.Label();
            this.nud_ResPosition = new System.Windows.Forms.NumericUpDown();
            this.lbl_At = new System.Windows.Forms.Label();
            this.nud_InputRes = new System.Windows.Forms.NumericUpDown();
            this.cbToUnitRes = new System.Windows.Forms.ComboBox();
            this.lbl_EqualsRes = new System.Windows.Forms.Label();
            this.cbFromUnitRes = new System.Windows.Forms.ComboBox();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.nud_InputX)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabPageXUnit.SuspendLayout();
            this.panel_xUnitPage.SuspendLayout();
            this.pnl_AtmosphericSettings.SuspendLayout();
            this.pnl_RamanShiftSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ExcitationWaveLength)).BeginInit();
            this.tabPageYUnit.SuspendLayout();
            this.panel_yUnitPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_InputY)).BeginInit();
            this.tabPageResolution.SuspendLayout();
            this.panel_resPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ResPosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_InputRes)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_EqualsX
            // 
            this.lbl_EqualsX.AutoSize = true;
            this.lbl_EqualsX.Location = new System.Drawing.Point(205, 60);
            this.lbl_EqualsX.Name = "lbl_EqualsX";
            this.lbl_EqualsX.Size = new System.Drawing.Size(50, 16);
            this.lbl_EqualsX.TabIndex = 0;
            this.lbl_EqualsX.Text = "Equals";
            // 
            // nud_InputX
            // 
            this.nud_InputX.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.nud_InputX.Location = new System.Drawing.Point(20, 18);
            this.nud_InputX.Maximum = new decimal(new int[] {
            -727379968,
            232,
            0,
            0});
            this.nud_InputX.Minimum = new decimal(new int[] {
            1215752192,
            23,
            0,
            -2147483648});
            this.nud_InputX.Name = "nud_InputX";
            this.nud_InputX.Size = new System.Drawing.Size(200, 31);
            this.nud_InputX.TabIndex = 2;
            this.m_toolTip.SetToolTip(this.nud_InputX, "Input value to convert");
            this.nud_InputX.Enter += new System.EventHandler(this.nud_Input_Enter);
            // 
            // cbFromUnitX
            // 
            this.cbFromUnitX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFromUnitX.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbFromUnitX.FormattingEnabled = true;
            this.cbFromUnitX.Location = new System.Drawing.Point(236, 18);
            this.cbFromUnitX.Name = "cbFromUnitX";
            this.cbFromUnitX.Size = new System.Drawing.Size(137, 24);
            this.cbFromUnitX.TabIndex = 3;
            this.m_toolTip.SetToolTip(this.cbFromUnitX, "The unit of the input value");
            // 
            // cbToUnitX
            // 
            this.cbToUnitX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbToUnitX.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbToUnitX.FormattingEnabled = true;
            this.cbToUnitX.Location = new System.Drawing.Point(236, 85);
            this.cbToUnitX.Name = "cbToUnitX";
            this.cbToUnitX.Size = new System.Drawing.Size(137, 24);
            this.cbToUnitX.TabIndex = 4;
            this.m_toolTip.SetToolTip(this.cbToUnitX, "The unit to convert to");
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageXUnit);
            this.tabControl.Controls.Add(this.tabPageYUnit);
            this.tabControl.Controls.Add(this.tabPageResolution);
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.tabControl.Location = new System.Drawing.Point(12, 12);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(641, 226);
            this.tabControl.TabIndex = 5;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageXUnit
            // 
            this.tabPageXUnit.Controls.Add(this.panel_xUnitPage);
            this.tabPageXUnit.Location = new System.Drawing.Point(4, 25);
            this.tabPageXUnit.Name = "tabPageXUnit";
            this.tabPageXUnit.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageXUnit.Size = new System.Drawing.Size(633, 197);
            this.tabPageXUnit.TabIndex = 0;
            this.tabPageXUnit.Text = "x-Axis Units";
            this.tabPageXUnit.UseVisualStyleBackColor = true;
            // 
            // panel_xUnitPage
            // 
            this.panel_xUnitPage.Controls.Add(this.pnl_AtmosphericSettings);
            this.panel_xUnitPage.Controls.Add(this.pnl_RamanShiftSettings);
            this.panel_xUnitPage.Controls.Add(this.lbl_AnswerX);
            this.panel_xUnitPage.Controls.Add(this.nud_InputX);
            this.panel_xUnitPage.Controls.Add(this.cbToUnitX);
            this.panel_xUnitPage.Controls.Add(this.lbl_EqualsX);
            this.panel_xUnitPage.Controls.Add(this.cbFromUnitX);
            this.panel_xUnitPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_xUnitPage.Location = new System.Drawing.Point(3, 3);
            this.panel_xUnitPage.Name = "panel_xUnitPage";
            this.panel_xUnitPage.Size = new System.Drawing.Size(627, 191);
            this.panel_xUnitPage.TabIndex = 0;
            // 
            // pnl_AtmosphericSettings
            // 
            this.pnl_AtmosphericSettings.Controls.Add(this.label_at_atmosphericCondition);
            this.pnl_AtmosphericSettings.Controls.Add(this.cb_AtmosphericConditions);
            this.pnl_AtmosphericSettings.Location = new System.Drawing.Point(236, 125);
            this.pnl_AtmosphericSettings.Name = "pnl_AtmosphericSettings";
            this.pnl_AtmosphericSettings.Size = new System.Drawing.Size(403, 63);
            this.pnl_AtmosphericSettings.TabIndex = 12;
            // 
            // label_at_atmosphericCondition
            // 
            this.label_at_atmosphericCondition.AutoSize = true;
            this.label_at_atmosphericCondition.Location = new System.Drawing.Point(0, 5);
            this.label_at_atmosphericCondition.Name = "label_at_atmosphericCondition";
            this.label_at_atmosphericCondition.Size = new System.Drawing.Size(149, 16);
            this.label_at_atmosphericCondition.TabIndex = 6;
            this.label_at_atmosphericCondition.Text = "Atmospheric Conditions";
            // 
            // cb_AtmosphericConditions
            // 
            this.cb_AtmosphericConditions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_AtmosphericConditions.FormattingEnabled = true;
            this.cb_AtmosphericConditions.Items.AddRange(new object[] {
            "IUPAC Standard Dry Air (0°C, 100kPa, 0% RH)",
            "ISO5011 (20°C, 101.3kPa, 50% RH)",
            "NIST Atomic Spectra Database (15°C, 101.325kPa, 0% RH)"});
            this.cb_AtmosphericConditions.Location = new System.Drawing.Point(0, 25);
            this.cb_AtmosphericConditions.Name = "comboBox_AtmosphericConditions";
            this.cb_AtmosphericConditions.Size = new System.Drawing.Size(386, 24);
            this.cb_AtmosphericConditions.TabIndex = 5;
            // 
            // pnl_RamanShiftSettings
            // 
            this.pnl_RamanShiftSettings.Controls.Add(this.label1);
            this.pnl_RamanShiftSettings.Controls.Add(this.nud_ExcitationWaveLength);
            this.pnl_RamanShiftSettings.Location = new System.Drawing.Point(20, 125);
            this.pnl_RamanShiftSettings.Name = "pnl_RamanShiftSettings";
            this.pnl_RamanShiftSettings.Size = new System.Drawing.Size(200, 66);
            this.pnl_RamanShiftSettings.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(-3, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(169, 16);
            this.label1.TabIndex = 9;
            this.label1.Text = "Excitation Wavelength (nm)";
            // 
            // nud_ExcitationWaveLength
            // 
            this.nud_ExcitationWaveLength.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.nud_ExcitationWaveLength.Location = new System.Drawing.Point(0, 25);
            this.nud_ExcitationWaveLength.Maximum = new decimal(new int[] {
            -727379968,
            232,
            0,
            0});
            this.nud_ExcitationWaveLength.Minimum = new decimal(new int[] {
            1215752192,
            23,
            0,
            -2147483648});
            this.nud_ExcitationWaveLength.Name = "nud_ExcitationWaveLength";
            this.nud_ExcitationWaveLength.Size = new System.Drawing.Size(200, 31);
            this.nud_ExcitationWaveLength.TabIndex = 10;
            this.m_toolTip.SetToolTip(this.nud_ExcitationWaveLength, "Input value to convert");
            // 
            // lbl_AnswerX
            // 
            this.lbl_AnswerX.BackColor = System.Drawing.SystemColors.Window;
            this.lbl_AnswerX.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.lbl_AnswerX.Location = new System.Drawing.Point(20, 85);
            this.lbl_AnswerX.Name = "lbl_AnswerX";
            this.lbl_AnswerX.ReadOnly = true;
            this.lbl_AnswerX.Size = new System.Drawing.Size(200, 31);
            this.lbl_AnswerX.TabIndex = 7;
            this.lbl_AnswerX.TabStop = false;
            this.m_toolTip.SetToolTip(this.lbl_AnswerX, "Calculated result, in the selected output unit.");
            // 
            // tabPageYUnit
            // 
            this.tabPageYUnit.Controls.Add(this.panel_yUnitPage);
            this.tabPageYUnit.Location = new System.Drawing.Point(4, 25);
            this.tabPageYUnit.Name = "tabPageYUnit";
            this.tabPageYUnit.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageYUnit.Size = new System.Drawing.Size(633, 197);
            this.tabPageYUnit.TabIndex = 1;
            this.tabPageYUnit.Text = "y-Axis Units";
            this.tabPageYUnit.UseVisualStyleBackColor = true;
            // 
            // panel_yUnitPage
            // 
            this.panel_yUnitPage.Controls.Add(this.lbl_AnswerY);
            this.panel_yUnitPage.Controls.Add(this.nud_InputY);
            this.panel_yUnitPage.Controls.Add(this.cbToUnitY);
            this.panel_yUnitPage.Controls.Add(this.lbl_EqualsY);
            this.panel_yUnitPage.Controls.Add(this.cbFromUnitY);
            this.panel_yUnitPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_yUnitPage.Location = new System.Drawing.Point(3, 3);
            this.panel_yUnitPage.Name = "panel_yUnitPage";
            this.panel_yUnitPage.Size = new System.Drawing.Size(627, 191);
            this.panel_yUnitPage.TabIndex = 1;
            // 
            // lbl_AnswerY
            // 
            this.lbl_AnswerY.BackColor = System.Drawing.SystemColors.Window;
            this.lbl_AnswerY.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.lbl_AnswerY.Location = new System.Drawing.Point(20, 85);
            this.lbl_AnswerY.Name = "lbl_AnswerY";
            this.lbl_AnswerY.ReadOnly = true;
            this.lbl_AnswerY.Size = new System.Drawing.Size(200, 31);
            this.lbl_AnswerY.TabIndex = 5;
            this.lbl_AnswerY.TabStop = false;
            this.m_toolTip.SetToolTip(this.lbl_AnswerY, "Calculated result, in the selected output unit.");
            // 
            // nud_InputY
            // 
            this.nud_InputY.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.nud_InputY.Location = new System.Drawing.Point(20, 18);
            this.nud_InputY.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_InputY.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_InputY.Name = "nud_InputY";
            this.nud_InputY.Size = new System.Drawing.Size(200, 31);
            this.nud_InputY.TabIndex = 2;
            this.m_toolTip.SetToolTip(this.nud_InputY, "Input value to convert");
            this.nud_InputY.Value = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.nud_InputY.Enter += new System.EventHandler(this.nud_Input_Enter);
            // 
            // cbToUnitY
            // 
            this.cbToUnitY.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbToUnitY.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbToUnitY.FormattingEnabled = true;
            this.cbToUnitY.Location = new System.Drawing.Point(236, 85);
            this.cbToUnitY.Name = "cbToUnitY";
            this.cbToUnitY.Size = new System.Drawing.Size(121, 24);
            this.cbToUnitY.TabIndex = 4;
            this.m_toolTip.SetToolTip(this.cbToUnitY, "The unit to convert to");
            // 
            // lbl_EqualsY
            // 
            this.lbl_EqualsY.AutoSize = true;
            this.lbl_EqualsY.Location = new System.Drawing.Point(205, 60);
            this.lbl_EqualsY.Name = "lbl_EqualsY";
            this.lbl_EqualsY.Size = new System.Drawing.Size(50, 16);
            this.lbl_EqualsY.TabIndex = 0;
            this.lbl_EqualsY.Text = "Equals";
            // 
            // cbFromUnitY
            // 
            this.cbFromUnitY.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFromUnitY.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbFromUnitY.FormattingEnabled = true;
            this.cbFromUnitY.Location = new System.Drawing.Point(236, 22);
            this.cbFromUnitY.Name = "cbFromUnitY";
            this.cbFromUnitY.Size = new System.Drawing.Size(121, 24);
            this.cbFromUnitY.TabIndex = 3;
            this.m_toolTip.SetToolTip(this.cbFromUnitY, "The unit of the input value");
            // 
            // tabPageResolution
            // 
            this.tabPageResolution.Controls.Add(this.panel_resPage);
            this.tabPageResolution.Location = new System.Drawing.Point(4, 25);
            this.tabPageResolution.Name = "tabPageResolution";
            this.tabPageResolution.Size = new System.Drawing.Size(633, 197);
            this.tabPageResolution.TabIndex = 2;
            this.tabPageResolution.Text = "Resolution";
            this.tabPageResolution.UseVisualStyleBackColor = true;
            // 
            // panel_resPage
            // 
            this.panel_resPage.Controls.Add(this.cb_AtUnitRes);
            this.panel_resPage.Controls.Add(this.lbl_AnswerRes);
            this.panel_resPage.Controls.Add(this.lbl_ResolutionOf2);
            this.panel_resPage.Controls.Add(this.lbl_ResolutionOf1);
            this.panel_resPage.Controls.Add(this.nud_ResPosition);
            this.panel_resPage.Controls.Add(this.lbl_At);
            this.panel_resPage.Controls.Add(this.nud_InputRes);
            this.panel_resPage.Controls.Add(this.cbToUnitRes);
            this.panel_resPage.Controls.Add(this.lbl_EqualsRes);
            this.panel_resPage.Controls.Add(this.cbFromUnitRes);
            this.panel_resPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_resPage.Location = new System.Drawing.Point(0, 0);
            this.panel_resPage.Name = "panel_resPage";
            this.panel_resPage.Size = new System.Drawing.Size(633, 197);
            this.panel_resPage.TabIndex = 2;
            // 
            // cb_AtUnitRes
            // 
            this.cb_AtUnitRes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_AtUnitRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cb_AtUnitRes.FormattingEnabled = true;
            this.cb_AtUnitRes.Location = new System.Drawing.Point(309, 70);
            this.cb_AtUnitRes.Name = "cbAtUnitRes";
            this.cb_AtUnitRes.Size = new System.Drawing.Size(120, 24);
            this.cb_AtUnitRes.TabIndex = 11;
            this.m_toolTip.SetToolTip(this.cb_AtUnitRes, "The unit of the location where the resolution should be calculated");
            // 
            // lbl_AnswerRes
            // 
            this.lbl_AnswerRes.BackColor = System.Drawing.SystemColors.Window;
            this.lbl_AnswerRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.lbl_AnswerRes.Location = new System.Drawing.Point(111, 137);
            this.lbl_AnswerRes.Name = "lbl_AnswerRes";
            this.lbl_AnswerRes.ReadOnly = true;
            this.lbl_AnswerRes.Size = new System.Drawing.Size(187, 31);
            this.lbl_AnswerRes.TabIndex = 10;
            this.lbl_AnswerRes.TabStop = false;
            this.m_toolTip.SetToolTip(this.lbl_AnswerRes, "Calculated result, in the selected output unit.");
            // 
            // lbl_ResolutionOf2
            // 
            this.lbl_ResolutionOf2.AutoSize = true;
            this.lbl_ResolutionOf2.Location = new System.Drawing.Point(6, 147);
            this.lbl_ResolutionOf2.Name = "lbl_ResolutionOf2";
            this.lbl_ResolutionOf2.Size = new System.Drawing.Size(98, 16);
            this.lbl_ResolutionOf2.TabIndex = 9;
            this.lbl_ResolutionOf2.Text = "A Resolution of";
            // 
            // lbl_ResolutionOf1
            // 
            this.lbl_ResolutionOf1.AutoSize = true;
            this.lbl_ResolutionOf1.Location = new System.Drawing.Point(4, 26);
            this.lbl_ResolutionOf1.Name = "lbl_ResolutionOf1";
            this.lbl_ResolutionOf1.Size = new System.Drawing.Size(98, 16);
            this.lbl_ResolutionOf1.TabIndex = 8;
            this.lbl_ResolutionOf1.Text = "A Resolution of";
            // 
            // nud_ResPosition
            // 
            this.nud_ResPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.nud_ResPosition.Location = new System.Drawing.Point(108, 65);
            this.nud_ResPosition.Maximum = new decimal(new int[] {
            -727379968,
            232,
            0,
            0});
            this.nud_ResPosition.Name = "nud_ResPosition";
            this.nud_ResPosition.Size = new System.Drawing.Size(190, 31);
            this.nud_ResPosition.TabIndex = 6;
            this.m_toolTip.SetToolTip(this.nud_ResPosition, "The location where the resolution should be calculated.");
            // 
            // lbl_At
            // 
            this.lbl_At.AutoSize = true;
            this.lbl_At.Location = new System.Drawing.Point(72, 73);
            this.lbl_At.Name = "lbl_At";
            this.lbl_At.Size = new System.Drawing.Size(20, 16);
            this.lbl_At.TabIndex = 5;
            this.lbl_At.Text = "At";
            // 
            // nud_InputRes
            // 
            this.nud_InputRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F);
            this.nud_InputRes.Location = new System.Drawing.Point(108, 18);
            this.nud_InputRes.Maximum = new decimal(new int[] {
            -727379968,
            232,
            0,
            0});
            this.nud_InputRes.Name = "nud_InputRes";
            this.nud_InputRes.Size = new System.Drawing.Size(190, 31);
            this.nud_InputRes.TabIndex = 2;
            this.m_toolTip.SetToolTip(this.nud_InputRes, "Input value to convert");
            this.nud_InputRes.Enter += new System.EventHandler(this.nud_Input_Enter);
            // 
            // cbToUnitRes
            // 
            this.cbToUnitRes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbToUnitRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbToUnitRes.FormattingEnabled = true;
            this.cbToUnitRes.Location = new System.Drawing.Point(309, 143);
            this.cbToUnitRes.Name = "cbToUnitRes";
            this.cbToUnitRes.Size = new System.Drawing.Size(120, 24);
            this.cbToUnitRes.TabIndex = 4;
            this.m_toolTip.SetToolTip(this.cbToUnitRes, "The unit to convert to");
            // 
            // lbl_EqualsRes
            // 
            this.lbl_EqualsRes.AutoSize = true;
            this.lbl_EqualsRes.Location = new System.Drawing.Point(178, 112);
            this.lbl_EqualsRes.Name = "lbl_EqualsRes";
            this.lbl_EqualsRes.Size = new System.Drawing.Size(50, 16);
            this.lbl_EqualsRes.TabIndex = 0;
            this.lbl_EqualsRes.Text = "Equals";
            // 
            // cbFromUnitRes
            // 
            this.cbFromUnitRes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFromUnitRes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.cbFromUnitRes.FormattingEnabled = true;
            this.cbFromUnitRes.Location = new System.Drawing.Point(309, 22);
            this.cbFromUnitRes.Name = "cbFromUnitRes";
            this.cbFromUnitRes.Size = new System.Drawing.Size(120, 24);
            this.cbFromUnitRes.TabIndex = 3;
            this.m_toolTip.SetToolTip(this.cbFromUnitRes, "The unit of the input value");
            // 
            // UnitConversionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(660, 242);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UnitConversionDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Unit Conversion";
            this.Load += new System.EventHandler(this.UnitConversionDialog_Load);
            this.Shown += new System.EventHandler(this.UnitConversionDialog_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.nud_InputX)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabPageXUnit.ResumeLayout(false);
            this.panel_xUnitPage.ResumeLayout(false);
            this.panel_xUnitPage.PerformLayout();
            this.pnl_AtmosphericSettings.ResumeLayout(false);
            this.pnl_AtmosphericSettings.PerformLayout();
            this.pnl_RamanShiftSettings.ResumeLayout(false);
            this.pnl_RamanShiftSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ExcitationWaveLength)).EndInit();
            this.tabPageYUnit.ResumeLayout(false);
            this.panel_yUnitPage.ResumeLayout(false);
            this.panel_yUnitPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_InputY)).EndInit();
            this.tabPageResolution.ResumeLayout(false);
            this.panel_resPage.ResumeLayout(false);
            this.panel_resPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ResPosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_InputRes)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lbl_EqualsX;
        private System.Windows.Forms.NumericUpDown nud_InputX;
        private System.Windows.Forms.ComboBox cbFromUnitX;
        private System.Windows.Forms.ComboBox cbToUnitX;
        private System.Windows.Forms.TabPage tabPageXUnit;
        private System.Windows.Forms.Panel panel_xUnitPage;
        private System.Windows.Forms.Panel panel_yUnitPage;
        private System.Windows.Forms.NumericUpDown nud_InputY;
        private System.Windows.Forms.ComboBox cbToUnitY;
        private System.Windows.Forms.ComboBox cbFromUnitY;
        private System.Windows.Forms.TabPage tabPageYUnit;
        private System.Windows.Forms.Label lbl_EqualsY;
        private System.Windows.Forms.NumericUpDown nud_InputRes;
        private System.Windows.Forms.NumericUpDown nud_ResPosition;
        private System.Windows.Forms.ComboBox cbToUnitRes;
        private System.Windows.Forms.TabPage tabPageResolution;
        private System.Windows.Forms.Panel panel_resPage;
        private System.Windows.Forms.Label lbl_EqualsRes;
        private System.Windows.Forms.ComboBox cbFromUnitRes;
        private System.Windows.Forms.Label lbl_At;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.Label lbl_ResolutionOf2;
        private System.Windows.Forms.Label lbl_ResolutionOf1;
        private System.Windows.Forms.Label label_at_atmosphericCondition;
        private System.Windows.Forms.ComboBox cb_AtmosphericConditions;
        private System.Windows.Forms.TextBox lbl_AnswerX;
        private System.Windows.Forms.TextBox lbl_AnswerY;
        private System.Windows.Forms.TextBox lbl_AnswerRes;
        private System.Windows.Forms.ComboBox cb_AtUnitRes;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pnl_RamanShiftSettings;
        private System.Windows.Forms.NumericUpDown nud_ExcitationWaveLength;
        private System.Windows.Forms.Panel pnl_AtmosphericSettings;
    }
}
