/*
 * A smoothing dialog whose own code only lays out controls. On Load it hands each group box, combo
 * box, numeric box and button to the registered controller, which supplies all behaviour.
 * RegisterController must be called before the form loads, since Load and OK use the controller
 * without a null check. OK closes the form with DialogResult.OK only when the controller's Apply
 * returns true. An exception from Apply is shown in a message box and leaves the dialog open.
 * Disposing the form also disposes the controller.
 */
using FTSGUIController;
using System;
using System.Windows.Forms;

namespace FTSGUI
{
    /// <summary>
    /// Holds only layout; the smoothing method, its two parameters, the range, the preview and the
    /// selectors get their behaviour from the registered controller.
    /// </summary>
    internal class SmoothOptionDialog : Form
    {
        /// <summary>
        /// Set by RegisterController and disposed together with the form.
        /// </summary>
        protected SmoothOptionDialogController m_controller = null;

        private System.Windows.Forms.GroupBox groupBox_Source;
        private System.Windows.Forms.GroupBox groupBox_output;
        private System.Windows.Forms.GroupBox groupBox_Method;
        private System.Windows.Forms.Label label_Method;
        private System.Windows.Forms.ComboBox cbMethod;
        private System.Windows.Forms.Label label_Param1;
        private System.Windows.Forms.NumericUpDown nudParam1;
        private System.Windows.Forms.Label label_Param2;
        private System.Windows.Forms.NumericUpDown nudParam2;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.GroupBox gb_Preview;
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
        private System.ComponentModel.Container components = null;

        public SmoothOptionDialog()
        {
            InitializeComponent();
        }

        public void RegisterController(SmoothOptionDialogController c)
        {
            // A second call replaces the controller without disposing the first one; only the last
            // controller registered is disposed with the form.
            m_controller = c;
        }

        /// <summary>
        /// The controller's background calculator goes with the dialog that used it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_controller != null)
                {
                    m_controller.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox_Source = new System.Windows.Forms.GroupBox();
            this.groupBox_output = new System.Windows.Forms.GroupBox();
            this.groupBox_Method = new System.Windows.Forms.GroupBox();
            this.label_Method = new System.Windows.Forms.Label();
            this.cbMethod = new System.Windows.Forms.ComboBox();
            this.label_Param1 = new System.Windows.Forms.Label();
            this.nudParam1 = new System.Windows.Forms.NumericUpDown();
            this.label_Param2 = new System.Windows.Forms.Label();
            this.nudParam2 = new System.Windows.Forms.NumericUpDown();
            this.btnOk = new System.Windows.Forms.Button();
            this.gb_Preview = new System.Windows.Forms.GroupBox();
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
            this.groupBox_Method.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudParam1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudParam2)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.tableLayoutPanel_FitRegion.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_From)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_To)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox_Source
            // 
            this.groupBox_Source.Location = new System.Drawing.Point(12, 12);
            this.groupBox_Source.Name = "groupBox_Source";
            this.groupBox_Source.Size = new System.Drawing.Size(229, 74);
            this.groupBox_Source.TabIndex = 0;
            this.groupBox_Source.TabStop = false;
            this.groupBox_Source.Text = "Input";
            // 
            // groupBox_Method
            // 
            this.groupBox_Method.Controls.Add(this.label_Method);
            this.groupBox_Method.Controls.Add(this.cbMethod);
            this.groupBox_Method.Controls.Add(this.label_Param1);
            this.groupBox_Method.Controls.Add(this.nudParam1);
            this.groupBox_Method.Controls.Add(this.label_Param2);
            this.groupBox_Method.Controls.Add(this.nudParam2);
            this.groupBox_Method.Location = new System.Drawing.Point(12, 92);
            this.groupBox_Method.Name = "groupBox_Method";
            this.groupBox_Method.Size = new System.Drawing.Size(229, 106);
            this.groupBox_Method.TabIndex = 1;
            this.groupBox_Method.TabStop = false;
            this.groupBox_Method.Text = "Options";
            // 
            // label_Method
            // 
            this.label_Method.AutoSize = true;
            this.label_Method.Location = new System.Drawing.Point(10, 22);
            this.label_Method.Name = "label_Method";
            this.label_Method.Size = new System.Drawing.Size(43, 13);
            this.label_Method.TabIndex = 0;
            this.label_Method.Text = "Method";
            // 
            // cbMethod
            // 
            this.cbMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMethod.FormattingEnabled = true;
            this.cbMethod.Location = new System.Drawing.Point(99, 19);
            this.cbMethod.Name = "cbMethod";
            this.cbMethod.Size = new System.Drawing.Size(124, 21);
            this.cbMethod.TabIndex = 1;
            // 
            // label_Param1
            // 
            this.label_Param1.AutoSize = true;
            this.label_Param1.Location = new System.Drawing.Point(10, 50);
            this.label_Param1.Name = "label_Param1";
            this.label_Param1.Size = new System.Drawing.Size(64, 13);
            this.label_Param1.TabIndex = 2;
            this.label_Param1.Text = "Parameter 1";
            // 
            // nudParam1
            // 
            this.nudParam1.Location = new System.Drawing.Point(99, 48);
            this.nudParam1.Name = "nudParam1";
            this.nudParam1.Size = new System.Drawing.Size(124, 20);
            this.nudParam1.TabIndex = 3;
            // 
            // label_Param2
            // 
            this.label_Param2.AutoSize = true;
            this.label_Param2.Location = new System.Drawing.Point(10, 78);
            this.label_Param2.Name = "label_Param2";
            this.label_Param2.Size = new System.Drawing.Size(64, 13);
            this.label_Param2.TabIndex = 4;
            this.label_Param2.Text = "Parameter 2";
            // 
            // nudParam2
            // 
            this.nudParam2.Location = new System.Drawing.Point(99, 76);
            this.nudParam2.Name = "nudParam2";
            this.nudParam2.Size = new System.Drawing.Size(124, 20);
            this.nudParam2.TabIndex = 5;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tableLayoutPanel_FitRegion);
            this.groupBox3.Location = new System.Drawing.Point(12, 204);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(229, 146);
            this.groupBox3.TabIndex = 2;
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
            this.button_GetFromMarkers.Location = new System.Drawing.Point(4, 3);
            this.button_GetFromMarkers.Name = "button_GetFromMarkers";
            this.button_GetFromMarkers.Size = new System.Drawing.Size(28, 28);
            this.button_GetFromMarkers.TabIndex = 1;
            this.button_GetFromMarkers.Text = "M";
            this.button_GetFromMarkers.UseVisualStyleBackColor = true;
            // 
            // button_getFromDisplayRange
            // 
            this.button_getFromDisplayRange.Location = new System.Drawing.Point(32, 3);
            this.button_getFromDisplayRange.Name = "button_getFromDisplayRange";
            this.button_getFromDisplayRange.Size = new System.Drawing.Size(28, 28);
            this.button_getFromDisplayRange.TabIndex = 0;
            this.button_getFromDisplayRange.Text = "D";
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
            // groupBox_output
            // 
            this.groupBox_output.Location = new System.Drawing.Point(12, 356);
            this.groupBox_output.Name = "groupBox_output";
            this.groupBox_output.Size = new System.Drawing.Size(229, 93);
            this.groupBox_output.TabIndex = 3;
            this.groupBox_output.TabStop = false;
            this.groupBox_output.Text = "Output";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(84, 455);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(166, 455);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gb_Preview
            // 
            this.gb_Preview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_Preview.Location = new System.Drawing.Point(247, 12);
            this.gb_Preview.Name = "gb_Preview";
            this.gb_Preview.Size = new System.Drawing.Size(645, 466);
            this.gb_Preview.TabIndex = 6;
            this.gb_Preview.TabStop = false;
            this.gb_Preview.Text = "Preview";
            // 
            // SmoothOptionDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(904, 490);
            this.Controls.Add(this.groupBox_Source);
            this.Controls.Add(this.groupBox_Method);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox_output);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.gb_Preview);
            this.MinimumSize = new System.Drawing.Size(670, 520);
            this.Name = "SmoothOptionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Smooth";
            this.Load += new System.EventHandler(this.SmoothOptionDialog_Load);
            this.groupBox_Method.ResumeLayout(false);
            this.groupBox_Method.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudParam1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudParam2)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.tableLayoutPanel_FitRegion.ResumeLayout(false);
            this.tableLayoutPanel_FitRegion.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nud_From)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_To)).EndInit();
            this.ResumeLayout(false);
        }

        #region Event Handlers

        /// <summary>
        /// The method controls are wired before the range controls; the first preview is drawn
        /// once the range controls exist, since the controller skips previews until then.
        /// </summary>
        private void SmoothOptionDialog_Load(object sender, EventArgs e)
        {
            m_controller.SetupPreview(gb_Preview);
            m_controller.SetupInputSelector(groupBox_Source);
            m_controller.SetupOutputSelector(groupBox_output);
            m_controller.SetupOptionControls(cbMethod, nudParam1, nudParam2);
            m_controller.RegisterButtons(btnOk, btnCancel);

            // The markers button starts disabled in the layout, so only the controller can make it
            // usable.
            m_controller.SetupGetFromMarkersButton(button_GetFromMarkers);
            m_controller.SetupGetFromDisplayRangeButton(button_getFromDisplayRange);
            m_controller.SetupRangeControls(nud_From, nud_To, combo_RangeUnit);
        }

        /// <summary>
        /// The dialog closes with OK only when Apply returns true.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // A false result keeps the dialog open, with DialogResult unset.
                if (m_controller.Apply())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception exc)
            {
                const string messageBoxCaption = "Error";
                // Only the exception's message reaches the user. The dialog stays open, so the
                // settings can be changed and OK pressed again.
                MessageBox.Show("Failed to save smoothed trace. Error given was: " + exc.Message, messageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The button's own DialogResult is already Cancel. Because it is also the form's
            // CancelButton, pressing Escape arrives here through the same Click handler.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
