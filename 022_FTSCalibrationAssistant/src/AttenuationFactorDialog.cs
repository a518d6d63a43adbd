/*
 * Prompts for one attenuation factor and hands it back through userFactor, which starts at 1. OK,
 * or Enter in the text box, parses the text, stores the value and closes with DialogResult.OK.
 * Text that fails to parse shows an error and leaves the dialog open. Cancel closes with
 * DialogResult.Cancel and leaves userFactor as it was, so a caller should check DialogResult
 * before reading it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace FTSCalibrationAssistant
{
    public class AttenuationFactorDialog : Form
    {
        private System.Windows.Forms.TextBox dialogUserInput;
        private System.Windows.Forms.Button dialogOkButton;
        private System.Windows.Forms.Button dialogCancelButton;
        private System.Windows.Forms.Label dialogLabelAttenuationInfo;
        private System.Windows.Forms.Label label1;
        private float pq;
        private System.ComponentModel.Container components;

        public AttenuationFactorDialog()
        {
            this.InitializeComponent();
            this.userFactor = 1;
        }

        /// <summary>
        /// Backed by pq. It holds the last accepted factor, or 1 if no valid value was entered.
        /// </summary>
        public float userFactor
        {
            get
            {
                return this.pq;
            }
            set
            {
                this.pq = value;
            }
        }

        private void dialogOkButton_Click(object sender, EventArgs e)
        {
            float factor;
            // The invariant culture makes a dot the decimal separator whatever the system locale.
            // No range check follows, so 0 and negative values are accepted.
            if (float.TryParse(this.dialogUserInput.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out factor))
            {
                this.userFactor = factor;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show("The attenuating factor must be a float.", "Invalid format", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void dialogCancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void dialogUserInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the text box goes through the same validation as clicking OK.
            if (e.KeyChar == '\r')
                this.dialogOkButton_Click(sender, e);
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
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttenuationFactorDialog));
            this.dialogUserInput = new System.Windows.Forms.TextBox();
            this.dialogOkButton = new System.Windows.Forms.Button();
            this.dialogCancelButton = new System.Windows.Forms.Button();
            this.dialogLabelAttenuationInfo = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // dialogUserInput
            // 
            this.dialogUserInput.Location = new System.Drawing.Point(83, 88);
            this.dialogUserInput.Name = "dialogUserInput";
            this.dialogUserInput.Size = new System.Drawing.Size(81, 20);
            this.dialogUserInput.TabIndex = 1;
            this.dialogUserInput.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dialogUserInput_KeyPress);
            // 
            // dialogOkButton
            // 
            this.dialogOkButton.Location = new System.Drawing.Point(187, 84);
            this.dialogOkButton.Name = "dialogOkButton";
            this.dialogOkButton.Size = new System.Drawing.Size(60, 27);
            this.dialogOkButton.TabIndex = 2;
            this.dialogOkButton.Text = "OK";
            this.dialogOkButton.UseVisualStyleBackColor = true;
            this.dialogOkButton.Click += new System.EventHandler(this.dialogOkButton_Click);
            // 
            // dialogCancelButton
            // 
            this.dialogCancelButton.Location = new System.Drawing.Point(253, 84);
            this.dialogCancelButton.Name = "dialogCancelButton";
            this.dialogCancelButton.Size = new System.Drawing.Size(60, 27);
            this.dialogCancelButton.TabIndex = 3;
            this.dialogCancelButton.Text = "Cancel";
            this.dialogCancelButton.UseVisualStyleBackColor = true;
            this.dialogCancelButton.Click += new System.EventHandler(this.dialogCancelButton_Click);
            // 
            // dialogLabelAttenuationInfo
            // 
            this.dialogLabelAttenuationInfo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dialogLabelAttenuationInfo.Location = new System.Drawing.Point(20, 22);
            this.dialogLabelAttenuationInfo.Name = "dialogLabelAttenuationInfo";
            this.dialogLabelAttenuationInfo.Size = new System.Drawing.Size(319, 41);
            this.dialogLabelAttenuationInfo.TabIndex = 0;
            this.dialogLabelAttenuationInfo.Text = "New attenuated coefficients = Full power coefficients x factor.";
            this.dialogLabelAttenuationInfo.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(37, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Factor:";
            // 
            // AttenuationFactorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 162);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dialogLabelAttenuationInfo);
            this.Controls.Add(this.dialogCancelButton);
            this.Controls.Add(this.dialogOkButton);
            this.Controls.Add(this.dialogUserInput);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AttenuationFactorDialog";
            this.Text = "Overwrite Attenuated Coefficients";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
