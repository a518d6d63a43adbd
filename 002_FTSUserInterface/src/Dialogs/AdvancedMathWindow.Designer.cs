namespace FTSUserInterface.Dialogs
{
    partial class AdvancedMathWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Main;
        private System.Windows.Forms.Panel panel_Buttons;
        private System.Windows.Forms.Button button_Calculate;
        private System.Windows.Forms.Panel panel_Output;
        private System.Windows.Forms.Label lbl_OutputTrace;
        private System.Windows.Forms.Label lbl_Equal;
        private System.Windows.Forms.ComboBox cb_OutputTrace;
        private System.Windows.Forms.Label lbl_Help;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ListView listView_history;
        private System.Windows.Forms.ColumnHeader expression;
        private System.Windows.Forms.ColumnHeader result;
        private System.Windows.Forms.Panel panel_EntryForm;
        private System.Windows.Forms.CheckBox checkBox_AllowDifferentRanges;
        private System.Windows.Forms.Label label_ErrorMessages;
        private System.Windows.Forms.Button buttonFunctions;
        private System.Windows.Forms.Button button_Clear;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_Input;
        private System.Windows.Forms.LinkLabel linkLabel_ToggleView;

        #region C# Controls Design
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedMathWindow));
            this.tableLayoutPanel_Main = new System.Windows.Forms.TableLayoutPanel();
            this.panel_Output = new System.Windows.Forms.Panel();
            this.linkLabel_ToggleView = new System.Windows.Forms.LinkLabel();
            this.lbl_OutputTrace = new System.Windows.Forms.Label();
            this.lbl_Equal = new System.Windows.Forms.Label();
            this.cb_OutputTrace = new System.Windows.Forms.ComboBox();
            this.panel_Buttons = new System.Windows.Forms.Panel();
            this.checkBox_AllowDifferentRanges = new System.Windows.Forms.CheckBox();
            this.button_Calculate = new System.Windows.Forms.Button();
            this.lbl_Help = new System.Windows.Forms.Label();
            this.listView_history = new System.Windows.Forms.ListView();
            this.expression = new System.Windows.Forms.ColumnHeader();
            this.result = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel_Input = new System.Windows.Forms.TableLayoutPanel();
            this.panel_EntryForm = new System.Windows.Forms.Panel();
            this.buttonFunctions = new System.Windows.Forms.Button();
            this.label_ErrorMessages = new System.Windows.Forms.Label();
            this.button_Clear = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel_Main.SuspendLayout();
            this.panel_Output.SuspendLayout();
            this.panel_Buttons.SuspendLayout();
            this.tableLayoutPanel_Input.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel_Main
            // 
            this.tableLayoutPanel_Main.ColumnCount = 2;
            this.tableLayoutPanel_Main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 179F));
            this.tableLayoutPanel_Main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Main.Controls.Add(this.panel_Output, 0, 1);
            this.tableLayoutPanel_Main.Controls.Add(this.panel_Buttons, 1, 2);
            this.tableLayoutPanel_Main.Controls.Add(this.listView_history, 1, 0);
            this.tableLayoutPanel_Main.Controls.Add(this.tableLayoutPanel_Input, 1, 1);
            this.tableLayoutPanel_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_Main.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tableLayoutPanel_Main.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel_Main.Name = "tableLayoutPanel_Main";
            this.tableLayoutPanel_Main.RowCount = 3;
            this.tableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 54.58101F));
            this.tableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 89F));
            this.tableLayoutPanel_Main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 142F));
            this.tableLayoutPanel_Main.Size = new System.Drawing.Size(781, 415);
            this.tableLayoutPanel_Main.TabIndex = 0;
            // 
            // panel_Output
            // 
            this.panel_Output.Controls.Add(this.linkLabel_ToggleView);
            this.panel_Output.Controls.Add(this.lbl_OutputTrace);
            this.panel_Output.Controls.Add(this.lbl_Equal);
            this.panel_Output.Controls.Add(this.cb_OutputTrace);
            this.panel_Output.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Output.Location = new System.Drawing.Point(3, 187);
            this.panel_Output.Name = "panel_Output";
            this.panel_Output.Size = new System.Drawing.Size(173, 83);
            this.panel_Output.TabIndex = 10;
            // 
            // linkLabel_ToggleView
            // 
            this.linkLabel_ToggleView.AutoSize = true;
            this.linkLabel_ToggleView.LinkColor = System.Drawing.Color.Navy;
            this.linkLabel_ToggleView.Location = new System.Drawing.Point(3, 43);
            this.linkLabel_ToggleView.Name = "linkLabel_ToggleView";
            this.linkLabel_ToggleView.Size = new System.Drawing.Size(103, 16);
            this.linkLabel_ToggleView.TabIndex = 9;
            this.linkLabel_ToggleView.TabStop = true;
            this.linkLabel_ToggleView.Text = "(Spectrum View)";
            this.linkLabel_ToggleView.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_ToggleView_LinkClicked);
            // 
            // lbl_OutputTrace
            // 
            this.lbl_OutputTrace.Location = new System.Drawing.Point(3, 3);
            this.lbl_OutputTrace.Name = "lbl_OutputTrace";
            this.lbl_OutputTrace.Size = new System.Drawing.Size(147, 25);
            this.lbl_OutputTrace.TabIndex = 1;
            this.lbl_OutputTrace.Visible = false;
            // 
            // lbl_Equal
            // 
            this.lbl_Equal.AutoSize = true;
            this.lbl_Equal.Location = new System.Drawing.Point(151, 3);
            this.lbl_Equal.Name = "lbl_Equal";
            this.lbl_Equal.Size = new System.Drawing.Size(21, 16);
            this.lbl_Equal.TabIndex = 8;
            this.lbl_Equal.Text = " = ";
            // 
            // cb_OutputTrace
            // 
            this.cb_OutputTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_OutputTrace.FormattingEnabled = true;
            this.cb_OutputTrace.Location = new System.Drawing.Point(3, 0);
            this.cb_OutputTrace.Name = "cb_OutputTrace";
            this.cb_OutputTrace.Size = new System.Drawing.Size(147, 23);
            this.cb_OutputTrace.TabIndex = 0;
            this.toolTip.SetToolTip(this.cb_OutputTrace, "Select the trace to receive the result of the calculation");
            // 
            // panel_Buttons
            // 
            this.panel_Buttons.Controls.Add(this.checkBox_AllowDifferentRanges);
            this.panel_Buttons.Controls.Add(this.button_Calculate);
            this.panel_Buttons.Controls.Add(this.lbl_Help);
            this.panel_Buttons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Buttons.Location = new System.Drawing.Point(179, 273);
            this.panel_Buttons.Margin = new System.Windows.Forms.Padding(0);
            this.panel_Buttons.Name = "panel_Buttons";
            this.panel_Buttons.Size = new System.Drawing.Size(602, 142);
            this.panel_Buttons.TabIndex = 2;
            // 
            // checkBox_AllowDifferentRanges
            // 
            this.checkBox_AllowDifferentRanges.AutoSize = true;
            this.checkBox_AllowDifferentRanges.Location = new System.Drawing.Point(270, 105);
            this.checkBox_AllowDifferentRanges.Name = "checkBox_AllowDifferentRanges";
            this.checkBox_AllowDifferentRanges.Size = new System.Drawing.Size(208, 20);
            this.checkBox_AllowDifferentRanges.TabIndex = 2;
            this.checkBox_AllowDifferentRanges.Text = "Allow spectrum ranges to differ";
            this.toolTip.SetToolTip(this.checkBox_AllowDifferentRanges, "Enable resampling/cutting the Trace if the length or horizontal range is differe" +
                    "nt");
            this.checkBox_AllowDifferentRanges.UseVisualStyleBackColor = true;
            // 
            // button_Calculate
            // 
            this.button_Calculate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Calculate.Location = new System.Drawing.Point(484, 98);
            this.button_Calculate.Name = "button_Calculate";
            this.button_Calculate.Size = new System.Drawing.Size(115, 41);
            this.button_Calculate.TabIndex = 0;
            this.button_Calculate.Text = "Calculate";
            this.toolTip.SetToolTip(this.button_Calculate, "Click to perform the calculation [Enter]");
            this.button_Calculate.UseVisualStyleBackColor = true;
            this.button_Calculate.Click += new System.EventHandler(this.button_Calculate_Click);
            // 
            // lbl_Help
            // 
            this.lbl_Help.AutoSize = true;
            this.lbl_Help.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_Help.ForeColor = System.Drawing.Color.DarkSlateGray;
            this.lbl_Help.Location = new System.Drawing.Point(1, 0);
            this.lbl_Help.Name = "lbl_Help";
            this.lbl_Help.Size = new System.Drawing.Size(0, 13);
            this.lbl_Help.TabIndex = 2;
            // 
            // listView_history
            // 
            this.listView_history.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listView_history.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.expression,
            this.result});
            this.listView_history.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_history.FullRowSelect = true;
            this.listView_history.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_history.HideSelection = false;
            this.listView_history.Location = new System.Drawing.Point(182, 3);
            this.listView_history.MultiSelect = false;
            this.listView_history.Name = "listView_history";
            this.listView_history.Size = new System.Drawing.Size(596, 178);
            this.listView_history.TabIndex = 0;
            this.toolTip.SetToolTip(this.listView_history, "Previously entered math calculations");
            this.listView_history.UseCompatibleStateImageBehavior = false;
            this.listView_history.View = System.Windows.Forms.View.Details;
            this.listView_history.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView_history_ItemDrag);
            this.listView_history.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_history_MouseDoubleClick);
            // 
            // expression
            // 
            this.expression.Text = "Entered Expression";
            this.expression.Width = 292;
            // 
            // result
            // 
            this.result.Text = "Result";
            this.result.Width = 299;
            // 
            // tableLayoutPanel_Input
            // 
            this.tableLayoutPanel_Input.ColumnCount = 3;
            this.tableLayoutPanel_Input.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_Input.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel_Input.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 39F));
            this.tableLayoutPanel_Input.Controls.Add(this.panel_EntryForm, 0, 0);
            this.tableLayoutPanel_Input.Controls.Add(this.buttonFunctions, 2, 0);
            this.tableLayoutPanel_Input.Controls.Add(this.label_ErrorMessages, 0, 1);
            this.tableLayoutPanel_Input.Controls.Add(this.button_Clear, 1, 0);
            this.tableLayoutPanel_Input.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_Input.Location = new System.Drawing.Point(179, 184);
            this.tableLayoutPanel_Input.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel_Input.Name = "tableLayoutPanel_Input";
            this.tableLayoutPanel_Input.RowCount = 2;
            this.tableLayoutPanel_Input.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 45F));
            this.tableLayoutPanel_Input.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel_Input.Size = new System.Drawing.Size(602, 89);
            this.tableLayoutPanel_Input.TabIndex = 15;
            // 
            // panel_EntryForm
            // 
            this.panel_EntryForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_EntryForm.Location = new System.Drawing.Point(3, 3);
            this.panel_EntryForm.Name = "panel_EntryForm";
            this.panel_EntryForm.Size = new System.Drawing.Size(517, 39);
            this.panel_EntryForm.TabIndex = 11;
            // 
            // buttonFunctions
            // 
            this.buttonFunctions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFunctions.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonFunctions.Location = new System.Drawing.Point(566, 3);
            this.buttonFunctions.Name = "buttonFunctions";
            this.buttonFunctions.Size = new System.Drawing.Size(33, 39);
            this.buttonFunctions.TabIndex = 13;
            this.buttonFunctions.Text = "Fx";
            this.toolTip.SetToolTip(this.buttonFunctions, "Insert Function");
            this.buttonFunctions.UseVisualStyleBackColor = true;
            this.buttonFunctions.Click += new System.EventHandler(this.buttonFunctions_Click);
            // 
            // label_ErrorMessages
            // 
            this.tableLayoutPanel_Input.SetColumnSpan(this.label_ErrorMessages, 3);
            this.label_ErrorMessages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_ErrorMessages.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_ErrorMessages.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.label_ErrorMessages.Location = new System.Drawing.Point(3, 45);
            this.label_ErrorMessages.Name = "label_ErrorMessages";
            this.label_ErrorMessages.Size = new System.Drawing.Size(596, 44);
            this.label_ErrorMessages.TabIndex = 12;
            this.label_ErrorMessages.Text = "Error Messages";
            // 
            // button_Clear
            // 
            this.button_Clear.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Clear.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_Clear.BackgroundImage")));
            this.button_Clear.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button_Clear.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.button_Clear.Location = new System.Drawing.Point(526, 3);
            this.button_Clear.Name = "button_Clear";
            this.button_Clear.Size = new System.Drawing.Size(34, 39);
            this.button_Clear.TabIndex = 14;
            this.toolTip.SetToolTip(this.button_Clear, "Clear entry");
            this.button_Clear.UseVisualStyleBackColor = true;
            this.button_Clear.Click += new System.EventHandler(this.button_Clear_Click);
            // 
            // AdvancedMathWindow
            // 
            this.AcceptButton = this.button_Calculate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(781, 415);
            this.Controls.Add(this.tableLayoutPanel_Main);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(797, 337);
            this.Name = "AdvancedMathWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enter a Mathematical Operation to Calculate";
            this.Activated += new System.EventHandler(this.AdvancedMathWindow_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdvancedMathWindow_FormClosed);
            this.Enter += new System.EventHandler(this.AdvancedMathWindow_Enter);
            this.tableLayoutPanel_Main.ResumeLayout(false);
            this.panel_Output.ResumeLayout(false);
            this.panel_Output.PerformLayout();
            this.panel_Buttons.ResumeLayout(false);
            this.panel_Buttons.PerformLayout();
            this.tableLayoutPanel_Input.ResumeLayout(false);
            this.ResumeLayout(false);

        }

       

        #endregion
    }
}
