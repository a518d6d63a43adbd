/*
 * Collects a minimum and maximum wavenumber in two spin boxes and exposes them as doubles once the
 * dialog closes. OK and Cancel each set both the public result field and the form's DialogResult
 * before closing. Enter and Escape reach the same handlers through AcceptButton and CancelButton.
 */
using System;
using System.Windows.Forms;

namespace FTSGUI
{
    /// <summary>
    /// Asks for the wavenumber range of the instrument when a trace does not carry it. The
    /// outcome is kept in result, which stays Cancel unless the user confirms with OK.
    /// </summary>
    internal class QueryInstrumentPropertiesDlg : Form
    {
        public DialogResult result = DialogResult.Cancel;

        /// <summary>
        /// The decimal spin box value is converted on every read. Each limit lies between 0 and
        /// 100000 with one decimal place.
        /// </summary>
        public double MinWavenumber { get { return (double)nud_MinWavenumber.Value; } }
        public double MaxWavenumber { get { return (double)nud_MaxWavenumber.Value; } }

        private Label label_Query;
        private Label label_Min;
        private NumericUpDown nud_MinWavenumber;
        private Label label_Max;
        private NumericUpDown nud_MaxWavenumber;
        private Button btn_OK;
        private Button btn_Cancel;
        private System.ComponentModel.Container components = null;

        public QueryInstrumentPropertiesDlg()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_Query = new System.Windows.Forms.Label();
            this.label_Min = new System.Windows.Forms.Label();
            this.nud_MinWavenumber = new System.Windows.Forms.NumericUpDown();
            this.label_Max = new System.Windows.Forms.Label();
            this.nud_MaxWavenumber = new System.Windows.Forms.NumericUpDown();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MinWavenumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MaxWavenumber)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Query
            // 
            this.label_Query.AutoSize = true;
            this.label_Query.Location = new System.Drawing.Point(12, 12);
            this.label_Query.Name = "label_Query";
            this.label_Query.Size = new System.Drawing.Size(235, 13);
            this.label_Query.TabIndex = 0;
            this.label_Query.Text = "Wavenumber range of the instrument [cm-1]";
            // 
            // label_Min
            // 
            this.label_Min.AutoSize = true;
            this.label_Min.Location = new System.Drawing.Point(12, 42);
            this.label_Min.Name = "label_Min";
            this.label_Min.Size = new System.Drawing.Size(48, 13);
            this.label_Min.TabIndex = 1;
            this.label_Min.Text = "Minimum";
            // 
            // nud_MinWavenumber
            // 
            this.nud_MinWavenumber.DecimalPlaces = 1;
            this.nud_MinWavenumber.Location = new System.Drawing.Point(100, 40);
            this.nud_MinWavenumber.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nud_MinWavenumber.Name = "nud_MinWavenumber";
            this.nud_MinWavenumber.Size = new System.Drawing.Size(120, 20);
            this.nud_MinWavenumber.TabIndex = 2;
            // 
            // label_Max
            // 
            this.label_Max.AutoSize = true;
            this.label_Max.Location = new System.Drawing.Point(12, 70);
            this.label_Max.Name = "label_Max";
            this.label_Max.Size = new System.Drawing.Size(51, 13);
            this.label_Max.TabIndex = 3;
            this.label_Max.Text = "Maximum";
            // 
            // nud_MaxWavenumber
            // 
            this.nud_MaxWavenumber.DecimalPlaces = 1;
            this.nud_MaxWavenumber.Location = new System.Drawing.Point(100, 68);
            this.nud_MaxWavenumber.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.nud_MaxWavenumber.Name = "nud_MaxWavenumber";
            this.nud_MaxWavenumber.Size = new System.Drawing.Size(120, 20);
            this.nud_MaxWavenumber.TabIndex = 4;
            // 
            // btn_OK
            // 
            this.btn_OK.Location = new System.Drawing.Point(64, 104);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(75, 23);
            this.btn_OK.TabIndex = 5;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(145, 104);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 6;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // QueryInstrumentPropertiesDlg
            // 
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(240, 139);
            this.Controls.Add(this.label_Query);
            this.Controls.Add(this.label_Min);
            this.Controls.Add(this.nud_MinWavenumber);
            this.Controls.Add(this.label_Max);
            this.Controls.Add(this.nud_MaxWavenumber);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueryInstrumentPropertiesDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Instrument Properties";
            ((System.ComponentModel.ISupportInitialize)(this.nud_MinWavenumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MaxWavenumber)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            result = DialogResult.OK;
            // Setting DialogResult is what makes a modal ShowDialog call return OK. The result
            // field is a separate copy of that outcome.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            result = DialogResult.Cancel;
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
