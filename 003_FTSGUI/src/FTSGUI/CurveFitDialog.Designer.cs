namespace FTSGUI
{
    partial class CurveFitDialog
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurveFitDialog));
            this.gb_curveSelection = new System.Windows.Forms.GroupBox();
            this.combo_curveType = new System.Windows.Forms.ComboBox();
            this.gb_Preview = new System.Windows.Forms.GroupBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel_FitRegion = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button_GetFromMarkers = new System.Windows.Forms.Button();
            this.button_getFromDisplayRange = new System.Windows.Forms.Button();
            this.combo_RangeUnit = new System.Windows.Forms.ComboBox();
            this.nud_From = new System.Windows.Forms.NumericUpDown();
            this.nud_To = new System.Windows.Forms.NumericUpDown();
            this.groupBox_Source = new System.Windows.Forms.GroupBox();
            this.groupBox_output = new System.Windows.Forms.GroupBox();
            this.label_StatusMessage = new System.Windows.Forms.Label();
            this.gb_curveSelection.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tableLayoutPanel_FitRegion.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_From)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_To)).BeginInit();
            this.SuspendLayout();
            // 
            // gb_curveSelection
            // 
            this.gb_curveSelection.Controls.Add(this.combo_curveType);
            this.gb_curveSelection.Location = new System.Drawing.Point(10, 93);
            this.gb_curveSelection.Name = "gb_curveSelection";
            this.gb_curveSelection.Size = new System.Drawing.Size(229, 72);
            this.gb_curveSelection.TabIndex = 0;
            this.gb_curveSelection.TabStop = false;
            this.gb_curveSelection.Text = "Curve To Fit";
            // 
            // combo_curveType
            // 
            this.combo_curveType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_curveType.FormattingEnabled = true;
            this.combo_curveType.Items.AddRange(new object[] {
            "Gaussian",
            "Lorentzian",
            "0th Order Polynomial",
            "1st Order Polynomial",
            "2nd Order Polynomial",
            "3rd Order Polynomial",
            "4th Order Polynomial"});
            this.combo_curveType.Location = new System.Drawing.Point(90, 30);
            this.combo_curveType.Name = "combo_curveType";
            this.combo_curveType.Size = new System.Drawing.Size(121, 21);
            this.combo_curveType.TabIndex = 0;
            // 
            // gb_Preview
            // 
            this.gb_Preview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_Preview.Location = new System.Drawing.Point(255, 13);
            this.gb_Preview.Name = "gb_Preview";
            this.gb_Preview.Size = new System.Drawing.Size(759, 459);
            this.gb_Preview.TabIndex = 1;
            this.gb_Preview.TabStop = false;
            this.gb_Preview.Text = "Preview";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(83, 422);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(164, 422);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tableLayoutPanel_FitRegion);
            this.groupBox3.Location = new System.Drawing.Point(10, 171);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(229, 146);
            this.groupBox3.TabIndex = 26;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Range";
            // 
            // tableLayoutPanel_FitRegion
            // 
            this.tableLayoutPanel_FitRegion.ColumnCount = 2;
            this.tableLayoutPanel_FitRegion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 75.82417F));
            this.tableLayoutPanel_FitRegion.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 83F));
            this.tableLayoutPanel_FitRegion.Controls.Add(this.label3, 1, 0);
            this.tableLayoutPanel_FitRegion.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel_FitRegion.Controls.Add(this.combo_RangeUnit, 1, 1);
            this.tableLayoutPanel_FitRegion.Controls.Add(this.nud_From, 0, 0);
            this.tableLayoutPanel_FitRegion.Controls.Add(this.nud_To, 0, 1);
            this.tableLayoutPanel_FitRegion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_FitRegion.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel_FitRegion.Name = "tableLayoutPanel_FitRegion";
            this.tableLayoutPanel_FitRegion.Padding = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel_FitRegion.RowCount = 3;
            this.tableLayoutPanel_FitRegion.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 49.18033F));
            this.tableLayoutPanel_FitRegion.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel_FitRegion.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 49F));
            this.tableLayoutPanel_FitRegion.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50.81967F));
            this.tableLayoutPanel_FitRegion.Size = new System.Drawing.Size(223, 127);
            this.tableLayoutPanel_FitRegion.TabIndex = 10;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(139, 4);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(16, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "to";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button_GetFromMarkers);
            this.panel1.Controls.Add(this.button_getFromDisplayRange);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(7, 77);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(126, 43);
            this.panel1.TabIndex = 5;
            // 
            // button_GetFromMarkers
            // 
            this.button_GetFromMarkers.Enabled = false;
            this.button_GetFromMarkers.Image = ((System.Drawing.Image)(resources.GetObject("button_GetFromMarkers.Image")));
            this.button_GetFromMarkers.Location = new System.Drawing.Point(4, 3);
            this.button_GetFromMarkers.Name = "button_GetFromMarkers";
            this.button_GetFromMarkers.Size = new System.Drawing.Size(28, 28);
            this.button_GetFromMarkers.TabIndex = 1;
            this.button_GetFromMarkers.UseVisualStyleBackColor = true;
            // 
            // button_getFromDisplayRange
            // 
            this.button_getFromDisplayRange.Image = ((System.Drawing.Image)(resources.GetObject("button_getFromDisplayRange.Image")));
            this.button_getFromDisplayRange.Location = new System.Drawing.Point(32, 3);
            this.button_getFromDisplayRange.Name = "button_getFromDisplayRange";
            this.button_getFromDisplayRange.Size = new System.Drawing.Size(28, 28);
            this.button_getFromDisplayRange.TabIndex = 0;
            this.button_getFromDisplayRange.UseVisualStyleBackColor = true;
            // 
            // combo_RangeUnit
            // 
            this.combo_RangeUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_RangeUnit.FormattingEnabled = true;
            this.combo_RangeUnit.Location = new System.Drawing.Point(139, 43);
            this.combo_RangeUnit.Name = "combo_RangeUnit";
            this.combo_RangeUnit.Size = new System.Drawing.Size(77, 21);
            this.combo_RangeUnit.TabIndex = 4;
            // 
            // nud_From
            // 
            this.nud_From.DecimalPlaces = 4;
            this.nud_From.Location = new System.Drawing.Point(7, 7);
            this.nud_From.Name = "nud_From";
            this.nud_From.Size = new System.Drawing.Size(126, 20);
            this.nud_From.TabIndex = 2;
            // 
            // nud_To
            // 
            this.nud_To.DecimalPlaces = 4;
            this.nud_To.Location = new System.Drawing.Point(7, 43);
            this.nud_To.Name = "nud_To";
            this.nud_To.Size = new System.Drawing.Size(126, 20);
            this.nud_To.TabIndex = 3;
            // 
            // groupBox_Source
            // 
            this.groupBox_Source.Location = new System.Drawing.Point(10, 13);
            this.groupBox_Source.Name = "groupBox_Source";
            this.groupBox_Source.Size = new System.Drawing.Size(229, 74);
            this.groupBox_Source.TabIndex = 27;
            this.groupBox_Source.TabStop = false;
            this.groupBox_Source.Text = "Input";
            // 
            // groupBox_output
            // 
            this.groupBox_output.Location = new System.Drawing.Point(10, 323);
            this.groupBox_output.Name = "groupBox_output";
            this.groupBox_output.Size = new System.Drawing.Size(229, 93);
            this.groupBox_output.TabIndex = 28;
            this.groupBox_output.TabStop = false;
            this.groupBox_output.Text = "Output";
            // 
            // label_StatusMessage
            // 
            this.label_StatusMessage.AutoSize = true;
            this.label_StatusMessage.Location = new System.Drawing.Point(10, 457);
            this.label_StatusMessage.Name = "label_StatusMessage";
            this.label_StatusMessage.Size = new System.Drawing.Size(16, 13);
            this.label_StatusMessage.TabIndex = 29;
            this.label_StatusMessage.Text = "...";
            // 
            // CurveFitDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1026, 482);
            this.Controls.Add(this.label_StatusMessage);
            this.Controls.Add(this.groupBox_output);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox_Source);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.gb_Preview);
            this.Controls.Add(this.gb_curveSelection);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(585, 488);
            this.Name = "CurveFitDialog";
            this.Text = "Curve Fit";
            this.Load += new System.EventHandler(this.CurveFitDialog_Load);
            this.gb_curveSelection.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.tableLayoutPanel_FitRegion.ResumeLayout(false);
            this.tableLayoutPanel_FitRegion.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nud_From)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_To)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion

        private System.Windows.Forms.GroupBox gb_curveSelection;
        private System.Windows.Forms.GroupBox gb_Preview;
        private System.Windows.Forms.ComboBox combo_curveType;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_FitRegion;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button_GetFromMarkers;
        private System.Windows.Forms.Button button_getFromDisplayRange;
        private System.Windows.Forms.ComboBox combo_RangeUnit;
        private System.Windows.Forms.NumericUpDown nud_From;
        private System.Windows.Forms.NumericUpDown nud_To;
        private System.Windows.Forms.GroupBox groupBox_Source;
        private System.Windows.Forms.GroupBox groupBox_output;
        private System.Windows.Forms.Label label_StatusMessage;
    }
}
