/*
 * Runs a modal dialog where the user picks one of a caller-supplied set of radio buttons as the
 * alignment source, and reports the pick as an integer through SelectedRadioButtonTag.
 * ShowPiezoDialog first adds the buttons to the group box, preselecting any whose text contains
 * "BB-REF". It then grows the group box and form, and moves OK and Cancel down, by the height the
 * buttons need, before showing the form. Every button's Tag must hold a boxed int, or the casts in
 * preselection and the click handler throw.
 */
using System;
using System.Windows.Forms;

namespace FTSGUI
{
    public class RedoPiezoAlignmentDialog : Form
    {
        /// <summary>
        /// Only stores the array; the buttons join the group box later, in
        /// AddRadioButtonsToControl.
        /// </summary>
        public RedoPiezoAlignmentDialog(RadioButton[] channels)
        {
            InitializeComponent();
            radioButtons = channels;
        }
        /// <summary>
        /// Grows the group box and the form by the same amount and moves OK and Cancel down by it,
        /// so they stay below the box; a zero or negative shortfall changes nothing, so the dialog
        /// never shrinks.
        /// </summary>
        public void RearrangeWindowsProportions()
        {
            var missingLength = CalculateMissingLength();
            if (missingLength > 0)
            {
                foreach (var formControl in new Control[] { sourcesGroupBox, this })
                    formControl.Height += missingLength;
                foreach (var buttonControl in new Control[] { okButton, cancelButton })
                    buttonControl.Location = new System.Drawing.Point(buttonControl.Location.X, buttonControl.Location.Y + missingLength);
            }
            GC.KeepAlive(this);
        }
        public int CalculateMissingLength()
        {
            // Example: padding 3+3 gives 6*4=24; box Y 32 minus first button Y 20 gives 12; five
            // buttons of height 24 give 120; plus box Y 32 gives 188. The old value is 139+32=171,
            // so 17 is returned. The array must hold at least one button, because radioButtons[0]
            // is read.
            var newGroupBoxHeight = (sourcesGroupBox.Padding.Top + sourcesGroupBox.Padding.Bottom) * 4 + (sourcesGroupBox.Location.Y - radioButtons[0].Location.Y) + radioButtons[0].Height * radioButtons.Length + sourcesGroupBox.Location.Y;
            var oldGroupBoxHeight = sourcesGroupBox.Height + sourcesGroupBox.Location.Y;
            GC.KeepAlive(this);
            return newGroupBoxHeight - oldGroupBoxHeight;
        }
        public void AddRadioButtonsToControl()
        {
            // If several button texts contain "BB-REF", each is checked in turn and the last one's
            // tag is kept.
            for (int i = 0; i < radioButtons.Length; i++)
            {
                    radioButtons[i].Click += RadioButtonCheckedChange;
                    sourcesGroupBox.Controls.Add(radioButtons[i]);
                    string newEntryText = "BB-REF";
                    if (radioButtons[i].Text.Contains(newEntryText))
                    {
                         radioButtons[i].Checked = true;
                         this.SelectedRadioButtonTag = (int)radioButtons[i].Tag;
                    }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Preselection runs before the form is shown, so SelectedRadioButtonTag already holds the
        /// default if the user clicks nothing; closing with the window's close box yields Cancel.
        /// </summary>
        public DialogResult ShowPiezoDialog()
        {
            AddRadioButtonsToControl();
            RearrangeWindowsProportions();
            this.ShowDialog();
            return DialogResult;
        }
        private int tw;
        /// <summary>
        /// Stays 0 when no button was preselected or clicked.
        /// </summary>
        public int SelectedRadioButtonTag
        {
            get { return tw; }
            set { tw = value; }
        }
        /// <summary>
        /// The components container owns the tooltip, so disposing it releases the tooltip before
        /// the form itself.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RedoPiezoAlignmentDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.sourcesGroupBox = new System.Windows.Forms.GroupBox();
            this.toolTipDialog = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(48, 201);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(149, 201);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // sourcesGroupBox
            // 
            this.sourcesGroupBox.Location = new System.Drawing.Point(39, 32);
            this.sourcesGroupBox.Name = "sourcesGroupBox";
            this.sourcesGroupBox.Size = new System.Drawing.Size(200, 139);
            this.sourcesGroupBox.TabIndex = 4;
            this.sourcesGroupBox.TabStop = false;
            this.sourcesGroupBox.Text = "Source for alignment:";
            // 
            // RedoPiezoAlignmentDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.sourcesGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RedoPiezoAlignmentDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Redo Auto Alignment";
            this.Load += new System.EventHandler(this.RedoPiezoAlignmentDialog_Load);
            this.ResumeLayout(false);
        }

        private Button okButton;
        private Button cancelButton;
        private GroupBox sourcesGroupBox;
        private RadioButton[] radioButtons;
        private ToolTip toolTipDialog;
        private System.ComponentModel.IContainer components;

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it and ends ShowDialog.
            DialogResult = DialogResult.OK;
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Hooked to Click rather than CheckedChanged, so only user clicks update the tag;
        /// preselection sets it directly.
        /// </summary>
        private void RadioButtonCheckedChange(object sender, EventArgs e)
        {
            var radioButton = (RadioButton)sender;
            this.SelectedRadioButtonTag = (int)radioButton.Tag;
            GC.KeepAlive(this);
        }

        private void RedoPiezoAlignmentDialog_Load(object sender, EventArgs e)
        {
            toolTipDialog.SetToolTip(sourcesGroupBox, "Source for finding optimized alignment");
            GC.KeepAlive(this);
        }
    }
}
