/*
 * Edits an X/Y piezo voltage pair in two spin boxes limited to 0–73. The controller passed in
 * supplies the values. The boxes start at the controller's current voltages. The two reset buttons
 * reload the boxes from either the last automatic or the current pair. Neither button writes back.
 * Only OK stores the boxes as a new Point in the controller's user-selected pair and closes with
 * OK. Cancel leaves the controller untouched.
 */
using System;
using DiagnosticsNS = System.Diagnostics;
using Microsoft.Win32;
using RalleLin;
using RalleLin.UserInterface;
using System.Windows.Forms;

namespace FTSGUI
{
    public partial class ResetVoltagePiezoAlignmentDialog : Form
    {
        /// <summary>
        /// Shared with the caller, who reads xyVoltageUserSelected after the dialog closes.
        /// </summary>
        private ResetVoltagePiezoAlignment controller;
        public ResetVoltagePiezoAlignmentDialog(ResetVoltagePiezoAlignment controller)
        {
            InitializeComponent();
            this.controller = controller;
            // Fills the boxes before the form is shown, so they never appear at their default of
            // 0.
            SetCurrentVoltageValues(controller.xyVoltageCurrent);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Disposing the components container releases the tooltip created in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }

            return;
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResetVoltagePiezoAlignmentDialog));
            this.xVoltageNUP = new System.Windows.Forms.NumericUpDown();
            this.xVoltageLabel = new System.Windows.Forms.Label();
            this.yVoltageLabel = new System.Windows.Forms.Label();
            this.yVoltageNUP = new System.Windows.Forms.NumericUpDown();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ResetButtonToLastAutoCalibration = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ResetButtonToCurrentCalibration = new System.Windows.Forms.Button();
            this.toolTipDialog = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.xVoltageNUP)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.yVoltageNUP)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // xVoltageNUP
            // 
            this.xVoltageNUP.Location = new System.Drawing.Point(84, 59);
            this.xVoltageNUP.Maximum = new decimal(new int[] {
            73,
            0,
            0,
            0});
            this.xVoltageNUP.Name = "xVoltageNUP";
            this.xVoltageNUP.Size = new System.Drawing.Size(77, 20);
            this.xVoltageNUP.TabIndex = 0;
            // 
            // xVoltageLabel
            // 
            this.xVoltageLabel.AutoSize = true;
            this.xVoltageLabel.Location = new System.Drawing.Point(47, 61);
            this.xVoltageLabel.Name = "xVoltageLabel";
            this.xVoltageLabel.Size = new System.Drawing.Size(17, 13);
            this.xVoltageLabel.TabIndex = 1;
            this.xVoltageLabel.Text = "X:";
            // 
            // yVoltageLabel
            // 
            this.yVoltageLabel.AutoSize = true;
            this.yVoltageLabel.Location = new System.Drawing.Point(47, 114);
            this.yVoltageLabel.Name = "yVoltageLabel";
            this.yVoltageLabel.Size = new System.Drawing.Size(17, 13);
            this.yVoltageLabel.TabIndex = 3;
            this.yVoltageLabel.Text = "Y:";
            // 
            // yVoltageNUP
            // 
            this.yVoltageNUP.Location = new System.Drawing.Point(84, 112);
            this.yVoltageNUP.Maximum = new decimal(new int[] {
            73,
            0,
            0,
            0});
            this.yVoltageNUP.Name = "yVoltageNUP";
            this.yVoltageNUP.Size = new System.Drawing.Size(77, 20);
            this.yVoltageNUP.TabIndex = 2;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(151, 179);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(50, 179);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(170, 63);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "V [0-73]";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(170, 116);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "V [0-73]";
            // 
            // ResetButtonToLastAutoCalibration
            // 
            this.ResetButtonToLastAutoCalibration.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            this.ResetButtonToLastAutoCalibration.Location = new System.Drawing.Point(21, 30);
            this.ResetButtonToLastAutoCalibration.Name = "ResetButtonToLastAutoCalibration";
            this.ResetButtonToLastAutoCalibration.Size = new System.Drawing.Size(80, 23);
            this.ResetButtonToLastAutoCalibration.TabIndex = 8;
            this.ResetButtonToLastAutoCalibration.Text = "Calibrated XY";
            this.ResetButtonToLastAutoCalibration.UseVisualStyleBackColor = true;
            this.ResetButtonToLastAutoCalibration.Click += new System.EventHandler(this.LastAutoAlignRollbackButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ResetButtonToCurrentCalibration);
            this.groupBox1.Controls.Add(this.ResetButtonToLastAutoCalibration);
            this.groupBox1.Location = new System.Drawing.Point(270, 48);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(130, 105);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Reset alignment to:";
            // 
            // ResetButtonToCurrentCalibration
            // 
            this.ResetButtonToCurrentCalibration.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            this.ResetButtonToCurrentCalibration.Location = new System.Drawing.Point(21, 65);
            this.ResetButtonToCurrentCalibration.Name = "ResetButtonToCurrentCalibration";
            this.ResetButtonToCurrentCalibration.Size = new System.Drawing.Size(80, 23);
            this.ResetButtonToCurrentCalibration.TabIndex = 9;
            this.ResetButtonToCurrentCalibration.Text = "Current XY";
            this.ResetButtonToCurrentCalibration.UseVisualStyleBackColor = true;
            this.ResetButtonToCurrentCalibration.Click += new System.EventHandler(this.CurrentAlignRollbackButton_Click);
            // 
            // ResetVoltagePiezoAlignmentDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(429, 261);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.yVoltageLabel);
            this.Controls.Add(this.yVoltageNUP);
            this.Controls.Add(this.xVoltageLabel);
            this.Controls.Add(this.xVoltageNUP);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ResetVoltagePiezoAlignmentDialog";
            this.Text = "Set XY Piezo Alignment";
            this.Load += new System.EventHandler(this.ResetVoltagePiezoAlignmentDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.xVoltageNUP)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.yVoltageNUP)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private NumericUpDown xVoltageNUP;
        private NumericUpDown yVoltageNUP;
        private Label xVoltageLabel;
        private Label yVoltageLabel;
        private Button cancelButton;
        private Button okButton;
        private Label label1;
        private Label label2;
        private GroupBox groupBox1;
        private Button ResetButtonToLastAutoCalibration;
        private Button ResetButtonToCurrentCalibration;
        private ToolTip toolTipDialog;
        private System.ComponentModel.IContainer components;

        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// Changes only the spin boxes; the controller stays unchanged until OK.
        /// </summary>
        private void LastAutoAlignRollbackButton_Click(object sender, EventArgs e)
        {
            SetCurrentVoltageValues(controller.xyVoltageLastAutomaticAlignment);
            GC.KeepAlive(this);
        }
        private void CurrentAlignRollbackButton_Click(object sender, EventArgs e)
        {
            SetCurrentVoltageValues(controller.xyVoltageCurrent);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Shows an X/Y voltage pair (a Point) in the spin boxes, kept within their limits.
        /// </summary>
        private void SetCurrentVoltageValues(ValueType xyVoltage)
        {
            // Unboxing cast: a value that is not a Point throws InvalidCastException here.
            System.Drawing.Point voltage = (System.Drawing.Point)xyVoltage;
            WinFormUtil.SetValueOfNud(xVoltageNUP, voltage.X);
            WinFormUtil.SetValueOfNud(yVoltageNUP, voltage.Y);
        }
        /// <summary>
        /// Hands the voltages in the spin boxes back to the controller.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // Casting the decimal to int truncates, but with the default of no decimal places the
            // boxes already hold whole numbers.
            controller.xyVoltageUserSelected = new System.Drawing.Point((int)xVoltageNUP.Value, (int)yVoltageNUP.Value);
            DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Tooltips are attached on Load rather than in the constructor.
        /// </summary>
        private void ResetVoltagePiezoAlignmentDialog_Load(object sender, EventArgs e)
        {
            toolTipDialog.SetToolTip(xVoltageNUP, "X voltage for alignment");
            toolTipDialog.SetToolTip(yVoltageNUP, "Y voltage for alignment");
            toolTipDialog.SetToolTip(ResetButtonToLastAutoCalibration, "Show voltages of last automatic alignment");
            toolTipDialog.SetToolTip(ResetButtonToCurrentCalibration, "Show voltages of current alignment");
            GC.KeepAlive(this);
        }
    }
}
