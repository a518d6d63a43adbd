namespace RalleLin.Devices.OSA30X.Configuration
{
    partial class SettingsPanel_InterferogramProcessing
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.label52 = new System.Windows.Forms.Label();
            this.cbCutInterferogram = new System.Windows.Forms.CheckBox();
            this.lbl_MaxOPD_unit = new System.Windows.Forms.Label();
            this.lbl_MaxOPD = new System.Windows.Forms.Label();
            this.lbl_MinOPD = new System.Windows.Forms.Label();
            this.nudMaxOPD = new System.Windows.Forms.NumericUpDown();
            this.lbl_IParam2 = new System.Windows.Forms.Label();
            this.lbl_IParam1 = new System.Windows.Forms.Label();
            this.nudISmoothParam2 = new System.Windows.Forms.NumericUpDown();
            this.cbISmoothType = new System.Windows.Forms.ComboBox();
            this.nudISmoothParam1 = new System.Windows.Forms.NumericUpDown();
            this.label31 = new System.Windows.Forms.Label();
            this.cbApodization = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.lbl_MinOPD_result = new System.Windows.Forms.Label();
            this.lbl_resolution = new System.Windows.Forms.Label();
            this.lbl_resolution_result = new System.Windows.Forms.Label();
            this.lbl_CutIgram_info = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudMaxOPD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudISmoothParam2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudISmoothParam1)).BeginInit();
            this.SuspendLayout();
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(187, 95);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(129, 13);
            this.label52.TabIndex = 40;
            this.label52.Text = "Desired Single-sided OPD";
            // 
            // cbCutInterferogram
            // 
            this.cbCutInterferogram.AutoSize = true;
            this.cbCutInterferogram.Location = new System.Drawing.Point(43, 91);
            this.cbCutInterferogram.Name = "cbCutInterferogram";
            this.cbCutInterferogram.Size = new System.Drawing.Size(106, 17);
            this.cbCutInterferogram.TabIndex = 38;
            this.cbCutInterferogram.Text = global::RalleLin.Resources.OSA200_Configuration_CutInterferogram;
            this.cbCutInterferogram.UseVisualStyleBackColor = true;
            this.cbCutInterferogram.CheckedChanged += new System.EventHandler(this.cbCutInterferogram_CheckedChanged);
            // 
            // lbl_MaxOPD_unit
            // 
            this.lbl_MaxOPD_unit.AutoSize = true;
            this.lbl_MaxOPD_unit.Location = new System.Drawing.Point(349, 151);
            this.lbl_MaxOPD_unit.Name = "lbl_MaxOPD_unit";
            this.lbl_MaxOPD_unit.Size = new System.Drawing.Size(21, 13);
            this.lbl_MaxOPD_unit.TabIndex = 37;
            this.lbl_MaxOPD_unit.Text = "cm";
            this.lbl_MaxOPD_unit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbl_MaxOPD
            // 
            this.lbl_MaxOPD.AutoSize = true;
            this.lbl_MaxOPD.Location = new System.Drawing.Point(197, 151);
            this.lbl_MaxOPD.Name = "lbl_MaxOPD";
            this.lbl_MaxOPD.Size = new System.Drawing.Size(53, 13);
            this.lbl_MaxOPD.TabIndex = 34;
            this.lbl_MaxOPD.Text = "Max OPD";
            this.lbl_MaxOPD.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbl_MinOPD
            // 
            this.lbl_MinOPD.AutoSize = true;
            this.lbl_MinOPD.Location = new System.Drawing.Point(197, 122);
            this.lbl_MinOPD.Name = "lbl_MinOPD";
            this.lbl_MinOPD.Size = new System.Drawing.Size(50, 13);
            this.lbl_MinOPD.TabIndex = 33;
            this.lbl_MinOPD.Text = "Min OPD";
            this.lbl_MinOPD.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nudMaxOPD
            // 
            this.nudMaxOPD.DecimalPlaces = 3;
            this.nudMaxOPD.Enabled = false;
            this.nudMaxOPD.Increment = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.nudMaxOPD.Location = new System.Drawing.Point(264, 148);
            this.nudMaxOPD.Name = "nudMaxOPD";
            this.nudMaxOPD.Size = new System.Drawing.Size(79, 20);
            this.nudMaxOPD.TabIndex = 32;
            this.nudMaxOPD.ValueChanged += new System.EventHandler(this.nudMaxOPD_ValueChanged);
            // 
            // lbl_IParam2
            // 
            this.lbl_IParam2.AutoSize = true;
            this.lbl_IParam2.Location = new System.Drawing.Point(184, 333);
            this.lbl_IParam2.Name = "lbl_IParam2";
            this.lbl_IParam2.Size = new System.Drawing.Size(0, 13);
            this.lbl_IParam2.TabIndex = 30;
            this.lbl_IParam2.Visible = false;
            // 
            // lbl_IParam1
            // 
            this.lbl_IParam1.AutoSize = true;
            this.lbl_IParam1.Location = new System.Drawing.Point(184, 303);
            this.lbl_IParam1.Name = "lbl_IParam1";
            this.lbl_IParam1.Size = new System.Drawing.Size(0, 13);
            this.lbl_IParam1.TabIndex = 29;
            this.lbl_IParam1.Visible = false;
            // 
            // nudISmoothParam2
            // 
            this.nudISmoothParam2.Enabled = false;
            this.nudISmoothParam2.Location = new System.Drawing.Point(314, 329);
            this.nudISmoothParam2.Name = "nudISmoothParam2";
            this.nudISmoothParam2.Size = new System.Drawing.Size(79, 20);
            this.nudISmoothParam2.TabIndex = 28;
            this.nudISmoothParam2.Visible = false;
            // 
            // cbISmoothType
            // 
            this.cbISmoothType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbISmoothType.Enabled = false;
            this.cbISmoothType.FormattingEnabled = true;
            this.cbISmoothType.Items.AddRange(new object[] {
            "None",
            "Binomial",
            "Savitsky-Golay",
            "Fourier",
            "Moving Average",
            "Gaussian"});
            this.cbISmoothType.Location = new System.Drawing.Point(187, 272);
            this.cbISmoothType.Name = "cbISmoothType";
            this.cbISmoothType.Size = new System.Drawing.Size(143, 21);
            this.cbISmoothType.TabIndex = 27;
            this.cbISmoothType.Visible = false;
            // 
            // nudISmoothParam1
            // 
            this.nudISmoothParam1.Enabled = false;
            this.nudISmoothParam1.Location = new System.Drawing.Point(314, 299);
            this.nudISmoothParam1.Name = "nudISmoothParam1";
            this.nudISmoothParam1.Size = new System.Drawing.Size(79, 20);
            this.nudISmoothParam1.TabIndex = 26;
            this.nudISmoothParam1.Visible = false;
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(42, 276);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(122, 13);
            this.label31.TabIndex = 25;
            this.label31.Text = "Interferogram Smoothing";
            this.label31.Visible = false;
            // 
            // cbApodization
            // 
            this.cbApodization.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbApodization.FormattingEnabled = true;
            this.cbApodization.Location = new System.Drawing.Point(187, 33);
            this.cbApodization.Name = "cbApodization";
            this.cbApodization.Size = new System.Drawing.Size(143, 21);
            this.cbApodization.TabIndex = 6;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(45, 37);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(62, 13);
            this.label11.TabIndex = 5;
            this.label11.Text = "Apodization";
            // 
            // lbl_MinOPD_result
            // 
            this.lbl_MinOPD_result.AutoSize = true;
            this.lbl_MinOPD_result.Location = new System.Drawing.Point(261, 122);
            this.lbl_MinOPD_result.Name = "lbl_MinOPD_result";
            this.lbl_MinOPD_result.Size = new System.Drawing.Size(0, 13);
            this.lbl_MinOPD_result.TabIndex = 42;
            this.lbl_MinOPD_result.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbl_resolution
            // 
            this.lbl_resolution.AutoSize = true;
            this.lbl_resolution.Location = new System.Drawing.Point(197, 180);
            this.lbl_resolution.Name = "lbl_resolution";
            this.lbl_resolution.Size = new System.Drawing.Size(57, 13);
            this.lbl_resolution.TabIndex = 45;
            this.lbl_resolution.Text = "Resolution";
            // 
            // lbl_resolution_result
            // 
            this.lbl_resolution_result.Location = new System.Drawing.Point(264, 180);
            this.lbl_resolution_result.Name = "lbl_resolution_result";
            this.lbl_resolution_result.Size = new System.Drawing.Size(144, 13);
            this.lbl_resolution_result.TabIndex = 44;
            this.lbl_resolution_result.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbl_CutIgram_info
            // 
            this.lbl_CutIgram_info.Location = new System.Drawing.Point(197, 209);
            this.lbl_CutIgram_info.Name = "lbl_CutIgram_info";
            this.lbl_CutIgram_info.Size = new System.Drawing.Size(291, 40);
            this.lbl_CutIgram_info.TabIndex = 46;
            // 
            // SettingsPanel_InterferogramProcessing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbl_CutIgram_info);
            this.Controls.Add(this.lbl_resolution);
            this.Controls.Add(this.lbl_resolution_result);
            this.Controls.Add(this.lbl_MinOPD_result);
            this.Controls.Add(this.label52);
            this.Controls.Add(this.cbCutInterferogram);
            this.Controls.Add(this.lbl_MaxOPD_unit);
            this.Controls.Add(this.lbl_MaxOPD);
            this.Controls.Add(this.lbl_MinOPD);
            this.Controls.Add(this.nudMaxOPD);
            this.Controls.Add(this.lbl_IParam2);
            this.Controls.Add(this.lbl_IParam1);
            this.Controls.Add(this.nudISmoothParam2);
            this.Controls.Add(this.cbISmoothType);
            this.Controls.Add(this.nudISmoothParam1);
            this.Controls.Add(this.label31);
            this.Controls.Add(this.cbApodization);
            this.Controls.Add(this.label11);
            this.Name = "SettingsPanel_InterferogramProcessing";
            this.Size = new System.Drawing.Size(507, 393);
            this.Load += new System.EventHandler(this.SettingsPanel_InterferogramProcessing_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudMaxOPD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudISmoothParam2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudISmoothParam1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.NumericUpDown nudMaxOPD;
        private System.Windows.Forms.CheckBox cbCutInterferogram;
        private System.Windows.Forms.Label lbl_MaxOPD_unit;
        private System.Windows.Forms.Label lbl_MaxOPD;
        private System.Windows.Forms.Label lbl_MinOPD;
        private System.Windows.Forms.Label lbl_IParam2;
        private System.Windows.Forms.Label lbl_IParam1;
        private System.Windows.Forms.NumericUpDown nudISmoothParam2;
        private System.Windows.Forms.ComboBox cbISmoothType;
        private System.Windows.Forms.NumericUpDown nudISmoothParam1;
        private System.Windows.Forms.ComboBox cbApodization;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label11;

        private Unit _spectralUnit;
        private double _minWavelength;
        private double _maxWavelength;
        private System.Windows.Forms.Label lbl_MinOPD_result;
        private System.Windows.Forms.Label lbl_resolution;
        private System.Windows.Forms.Label lbl_resolution_result;
        private System.Windows.Forms.Label lbl_CutIgram_info;
    }
}
