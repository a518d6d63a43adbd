namespace FTSGUI
{
    partial class BaselineCorrectionDialog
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
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaselineCorrectionDialog));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gb_Preview = new System.Windows.Forms.GroupBox();
            this.gb_Options = new System.Windows.Forms.GroupBox();
            this.layout_Options = new System.Windows.Forms.TableLayoutPanel();
            this.gb_Settings = new System.Windows.Forms.GroupBox();
            this.panel_Settings = new System.Windows.Forms.Panel();
            this.gb_Type = new System.Windows.Forms.GroupBox();
            this.combo_Methods = new System.Windows.Forms.ComboBox();
            this.groupBox_Source = new System.Windows.Forms.GroupBox();
            this.comboBox_Traces = new System.Windows.Forms.ComboBox();
            this.panel_buttons = new System.Windows.Forms.Panel();
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_ok = new System.Windows.Forms.Button();
            this.groupBox_output = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel_OutputControls = new System.Windows.Forms.TableLayoutPanel();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.gb_Options.SuspendLayout();
            this.layout_Options.SuspendLayout();
            this.gb_Settings.SuspendLayout();
            this.gb_Type.SuspendLayout();
            this.groupBox_Source.SuspendLayout();
            this.panel_buttons.SuspendLayout();
            this.groupBox_output.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 23.8921F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 76.1079F));
            this.tableLayoutPanel1.Controls.Add(this.gb_Preview, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.gb_Options, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1032, 575);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // gb_Preview
            // 
            this.gb_Preview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_Preview.Location = new System.Drawing.Point(249, 3);
            this.gb_Preview.Name = "gb_Preview";
            this.gb_Preview.Size = new System.Drawing.Size(780, 569);
            this.gb_Preview.TabIndex = 0;
            this.gb_Preview.TabStop = false;
            this.gb_Preview.Text = "Preview";
            // 
            // gb_Options
            // 
            this.gb_Options.Controls.Add(this.layout_Options);
            this.gb_Options.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_Options.Location = new System.Drawing.Point(3, 3);
            this.gb_Options.Name = "gb_Options";
            this.gb_Options.Size = new System.Drawing.Size(240, 569);
            this.gb_Options.TabIndex = 1;
            this.gb_Options.TabStop = false;
            // 
            // layout_Options
            // 
            this.layout_Options.ColumnCount = 1;
            this.layout_Options.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layout_Options.Controls.Add(this.gb_Settings, 0, 2);
            this.layout_Options.Controls.Add(this.gb_Type, 0, 1);
            this.layout_Options.Controls.Add(this.groupBox_Source, 0, 0);
            this.layout_Options.Controls.Add(this.panel_buttons, 0, 4);
            this.layout_Options.Controls.Add(this.groupBox_output, 0, 3);
            this.layout_Options.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layout_Options.Location = new System.Drawing.Point(3, 16);
            this.layout_Options.Name = "layout_Options";
            this.layout_Options.RowCount = 5;
            this.layout_Options.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 63F));
            this.layout_Options.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 65F));
            this.layout_Options.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layout_Options.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.layout_Options.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 41F));
            this.layout_Options.Size = new System.Drawing.Size(234, 550);
            this.layout_Options.TabIndex = 4;
            // 
            // gb_Settings
            // 
            this.gb_Settings.Controls.Add(this.panel_Settings);
            this.gb_Settings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_Settings.Location = new System.Drawing.Point(3, 131);
            this.gb_Settings.Name = "gb_Settings";
            this.gb_Settings.Size = new System.Drawing.Size(228, 215);
            this.gb_Settings.TabIndex = 2;
            this.gb_Settings.TabStop = false;
            this.gb_Settings.Text = "Settings";
            // 
            // panel_Settings
            // 
            this.panel_Settings.AutoScroll = true;
            this.panel_Settings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Settings.Location = new System.Drawing.Point(3, 16);
            this.panel_Settings.Name = "panel_Settings";
            this.panel_Settings.Size = new System.Drawing.Size(222, 196);
            this.panel_Settings.TabIndex = 0;
            // 
            // gb_Type
            // 
            this.gb_Type.Controls.Add(this.combo_Methods);
            this.gb_Type.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gb_Type.Location = new System.Drawing.Point(3, 66);
            this.gb_Type.Name = "gb_Type";
            this.gb_Type.Size = new System.Drawing.Size(228, 59);
            this.gb_Type.TabIndex = 3;
            this.gb_Type.TabStop = false;
            this.gb_Type.Text = "Method";
            // 
            // combo_Methods
            // 
            this.combo_Methods.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.combo_Methods.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_Methods.FormattingEnabled = true;
            this.combo_Methods.Location = new System.Drawing.Point(34, 20);
            this.combo_Methods.Name = "combo_Methods";
            this.combo_Methods.Size = new System.Drawing.Size(188, 21);
            this.combo_Methods.TabIndex = 0;
            // 
            // groupBox_Source
            // 
            this.groupBox_Source.Controls.Add(this.comboBox_Traces);
            this.groupBox_Source.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_Source.Location = new System.Drawing.Point(3, 3);
            this.groupBox_Source.Name = "groupBox_Source";
            this.groupBox_Source.Size = new System.Drawing.Size(228, 57);
            this.groupBox_Source.TabIndex = 4;
            this.groupBox_Source.TabStop = false;
            this.groupBox_Source.Text = "Trace";
            // 
            // comboBox_Traces
            // 
            this.comboBox_Traces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_Traces.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Traces.FormattingEnabled = true;
            this.comboBox_Traces.Location = new System.Drawing.Point(99, 19);
            this.comboBox_Traces.Name = "comboBox_Traces";
            this.comboBox_Traces.Size = new System.Drawing.Size(124, 21);
            this.comboBox_Traces.TabIndex = 0;
            this.m_toolTip.SetToolTip(this.comboBox_Traces, "Select the Trace to Baseline Correct. Only one Trace can be corrected at a time. " +
        "Only traces containing any data are displayed here.");
            // 
            // panel_buttons
            // 
            this.panel_buttons.Controls.Add(this.button_cancel);
            this.panel_buttons.Controls.Add(this.button_ok);
            this.panel_buttons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_buttons.Location = new System.Drawing.Point(3, 512);
            this.panel_buttons.Name = "panel_buttons";
            this.panel_buttons.Size = new System.Drawing.Size(228, 35);
            this.panel_buttons.TabIndex = 0;
            // 
            // button_cancel
            // 
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(148, 9);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(75, 23);
            this.button_cancel.TabIndex = 0;
            this.button_cancel.Text = "Cancel";
            this.m_toolTip.SetToolTip(this.button_cancel, "Close this dialog without making any changes.");
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // button_ok
            // 
            this.button_ok.Location = new System.Drawing.Point(67, 9);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(75, 23);
            this.button_ok.TabIndex = 1;
            this.button_ok.Text = "OK";
            this.m_toolTip.SetToolTip(this.button_ok, "Copy the calculated baseline to the Main Window and close this dialog.");
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // groupBox_output
            // 
            this.groupBox_output.Controls.Add(this.tableLayoutPanel_OutputControls);
            this.groupBox_output.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_output.Location = new System.Drawing.Point(3, 352);
            this.groupBox_output.Name = "groupBox_output";
            this.groupBox_output.Size = new System.Drawing.Size(228, 154);
            this.groupBox_output.TabIndex = 5;
            this.groupBox_output.TabStop = false;
            this.groupBox_output.Text = "Output";
            // 
            // tableLayoutPanel_OutputControls
            // 
            this.tableLayoutPanel_OutputControls.ColumnCount = 1;
            this.tableLayoutPanel_OutputControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel_OutputControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel_OutputControls.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel_OutputControls.Name = "tableLayoutPanel_OutputControls";
            this.tableLayoutPanel_OutputControls.RowCount = 2;
            this.tableLayoutPanel_OutputControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_OutputControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel_OutputControls.Size = new System.Drawing.Size(222, 135);
            this.tableLayoutPanel_OutputControls.TabIndex = 4;
            // 
            // BaselineCorrectionDialog
            // 
            this.AcceptButton = this.button_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(1032, 575);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(1048, 613);
            this.Name = "BaselineCorrectionDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Baseline Correction";
            this.Load += new System.EventHandler(this.BaselineCorrectionDialog_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.gb_Options.ResumeLayout(false);
            this.layout_Options.ResumeLayout(false);
            this.gb_Settings.ResumeLayout(false);
            this.gb_Type.ResumeLayout(false);
            this.groupBox_Source.ResumeLayout(false);
            this.panel_buttons.ResumeLayout(false);
            this.groupBox_output.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox gb_Preview;
        private System.Windows.Forms.GroupBox gb_Options;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.GroupBox gb_Type;
        private System.Windows.Forms.GroupBox gb_Settings;
        private System.Windows.Forms.TableLayoutPanel layout_Options;
        private System.Windows.Forms.Panel panel_buttons;
        private System.Windows.Forms.GroupBox groupBox_Source;
        private System.Windows.Forms.ComboBox comboBox_Traces;
        private System.Windows.Forms.ComboBox combo_Methods;
        private System.Windows.Forms.Panel panel_Settings;
        private System.Windows.Forms.GroupBox groupBox_output;
        private SelectOutputPanel correctedOutputPanel;
        private SelectOutputPanel baselineOutputPanel;
        private System.Windows.Forms.ToolTip m_toolTip;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_OutputControls;
    }
}
