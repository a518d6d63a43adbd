using System;

namespace FTSGUI
{
    /// <summary>
    /// Summary description for StitchTracesDialog.
    /// </summary>
    partial class StitchTracesDialog : global::System.Windows.Forms.Form
    {
        private global::System.Windows.Forms.GroupBox gb_inputs;
        private global::System.Windows.Forms.ComboBox combo_input2;
        private global::System.Windows.Forms.ComboBox combo_input1;
        private global::System.Windows.Forms.GroupBox gb_output;
        private global::System.Windows.Forms.ComboBox combo_output;
        private global::System.Windows.Forms.Button btn_Cancel;
        private global::System.Windows.Forms.Button btn_ok;
        private global::System.Windows.Forms.GroupBox gb_option;
        private global::System.Windows.Forms.ComboBox combo_option;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private global::System.ComponentModel.Container components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            global::System.Windows.Forms.GroupBox inputsGroupBox;
            global::System.Windows.Forms.GroupBox outputGroupBox;
            global::System.Windows.Forms.Button cancelButton;
            global::System.Windows.Forms.Button okButton;
            global::System.Windows.Forms.GroupBox optionGroupBox;
            global::System.Drawing.Size optionComboSize;
            global::System.Drawing.SizeF scaleDimensions;
            global::System.Drawing.Size clientSize;
            global::System.Drawing.Point optionComboLocation;
            global::System.Drawing.Size optionGroupSize;
            global::System.Drawing.Point optionGroupLocation;
            global::System.Windows.Forms.ComboBox optionCombo;
            global::System.Drawing.Size okButtonSize;
            global::System.Drawing.Point okButtonLocation;
            global::System.Drawing.Size cancelButtonSize;
            global::System.Drawing.Point cancelButtonLocation;
            global::System.Drawing.Size outputComboSize;
            global::System.Drawing.Point outputComboLocation;
            global::System.Drawing.Size outputGroupSize;
            global::System.Drawing.Point outputGroupLocation;
            global::System.Windows.Forms.ComboBox outputCombo;
            global::System.Drawing.Size input1ComboSize;
            global::System.Drawing.Point input1ComboLocation;
            global::System.Drawing.Size input2ComboSize;
            global::System.Drawing.Point input2ComboLocation;
            global::System.Drawing.Size inputsGroupSize;
            global::System.Drawing.Point inputsGroupLocation;
            global::System.Windows.Forms.ComboBox input1Combo;
            global::System.Windows.Forms.ComboBox input2Combo;
            global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(global::FTSGUI.StitchTracesDialog));

            this.gb_inputs = new global::System.Windows.Forms.GroupBox();
            this.combo_input2 = new global::System.Windows.Forms.ComboBox();
            this.combo_input1 = new global::System.Windows.Forms.ComboBox();
            this.gb_output = new global::System.Windows.Forms.GroupBox();
            this.combo_output = new global::System.Windows.Forms.ComboBox();
            this.btn_Cancel = new global::System.Windows.Forms.Button();
            this.btn_ok = new global::System.Windows.Forms.Button();
            this.gb_option = new global::System.Windows.Forms.GroupBox();
            this.combo_option = new global::System.Windows.Forms.ComboBox();

            this.gb_inputs.SuspendLayout();
            this.gb_output.SuspendLayout();
            this.gb_option.SuspendLayout();
            this.SuspendLayout();
            input2Combo = this.combo_input2;
            this.gb_inputs.Controls.Add(input2Combo);
            input1Combo = this.combo_input1;
            this.gb_inputs.Controls.Add(input1Combo);
            inputsGroupLocation = new global::System.Drawing.Point(13, 13);
            this.gb_inputs.Location = inputsGroupLocation;
            this.gb_inputs.Name = "gb_inputs";
            inputsGroupSize = new global::System.Drawing.Size(321, 83);
            this.gb_inputs.Size = inputsGroupSize;
            this.gb_inputs.TabIndex = 0;
            this.gb_inputs.TabStop = false;
            this.gb_inputs.Text = "Inputs";
            this.combo_input2.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_input2.FormattingEnabled = true;
            input2ComboLocation = new global::System.Drawing.Point(175, 19);
            this.combo_input2.Location = input2ComboLocation;
            this.combo_input2.Name = "combo_input2";
            input2ComboSize = new global::System.Drawing.Size(121, 21);
            this.combo_input2.Size = input2ComboSize;
            this.combo_input2.TabIndex = 2;
            this.combo_input1.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_input1.FormattingEnabled = true;
            input1ComboLocation = new global::System.Drawing.Point(29, 19);
            this.combo_input1.Location = input1ComboLocation;
            this.combo_input1.Name = "combo_input1";
            input1ComboSize = new global::System.Drawing.Size(121, 21);
            this.combo_input1.Size = input1ComboSize;
            this.combo_input1.TabIndex = 1;
            outputCombo = this.combo_output;
            this.gb_output.Controls.Add(outputCombo);
            outputGroupLocation = new global::System.Drawing.Point(13, 175);
            this.gb_output.Location = outputGroupLocation;
            this.gb_output.Name = "gb_output";
            outputGroupSize = new global::System.Drawing.Size(321, 73);
            this.gb_output.Size = outputGroupSize;
            this.gb_output.TabIndex = 1;
            this.gb_output.TabStop = false;
            this.gb_output.Text = "Output";
            this.combo_output.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_output.FormattingEnabled = true;
            outputComboLocation = new global::System.Drawing.Point(29, 20);
            this.combo_output.Location = outputComboLocation;
            this.combo_output.Name = "combo_output";
            outputComboSize = new global::System.Drawing.Size(121, 21);
            this.combo_output.Size = outputComboSize;
            this.combo_output.TabIndex = 0;
            cancelButtonLocation = new global::System.Drawing.Point(259, 263);
            this.btn_Cancel.Location = cancelButtonLocation;
            this.btn_Cancel.Name = "btn_Cancel";
            cancelButtonSize = new global::System.Drawing.Size(75, 23);
            this.btn_Cancel.Size = cancelButtonSize;
            this.btn_Cancel.TabIndex = 2;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new global::System.EventHandler(this.btn_Cancel_Click);
            okButtonLocation = new global::System.Drawing.Point(178, 263);
            this.btn_ok.Location = okButtonLocation;
            this.btn_ok.Name = "btn_ok";
            okButtonSize = new global::System.Drawing.Size(75, 23);
            this.btn_ok.Size = okButtonSize;
            this.btn_ok.TabIndex = 3;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new global::System.EventHandler(this.btn_ok_Click);
            optionCombo = this.combo_option;
            this.gb_option.Controls.Add(optionCombo);
            optionGroupLocation = new global::System.Drawing.Point(13, 102);
            this.gb_option.Location = optionGroupLocation;
            this.gb_option.Name = "gb_option";
            optionGroupSize = new global::System.Drawing.Size(321, 67);
            this.gb_option.Size = optionGroupSize;
            this.gb_option.TabIndex = 2;
            this.gb_option.TabStop = false;
            this.gb_option.Text = "Option for overlapping region";
            this.combo_option.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_option.FormattingEnabled = true;
            optionComboLocation = new global::System.Drawing.Point(29, 20);
            this.combo_option.Location = optionComboLocation;
            this.combo_option.Name = "combo_option";
            optionComboSize = new global::System.Drawing.Size(200, 21);
            this.combo_option.Size = optionComboSize;
            this.combo_option.TabIndex = 0;
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_Cancel;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            scaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
            this.AutoScaleDimensions = scaleDimensions;
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            clientSize = new global::System.Drawing.Size(344, 298);
            this.ClientSize = clientSize;
            optionGroupBox = this.gb_option;
            this.Controls.Add(optionGroupBox);
            okButton = this.btn_ok;
            this.Controls.Add(okButton);
            cancelButton = this.btn_Cancel;
            this.Controls.Add(cancelButton);
            outputGroupBox = this.gb_output;
            this.Controls.Add(outputGroupBox);
            inputsGroupBox = this.gb_inputs;
            this.Controls.Add(inputsGroupBox);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = (global::System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            this.Name = "StitchTracesDialog";
            this.Text = "Stitch Traces";
            this.Load += new global::System.EventHandler(this.StitchTracesDialog_Load);
            this.gb_inputs.ResumeLayout(false);
            this.gb_output.ResumeLayout(false);
            this.gb_option.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region Dispose Pattern
        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing"></param>
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
				bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Dispose of the component
                    this.DisposeComponents();
                }
                finally
                {
                    // Invoke our base class implementation
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion
    }
}
