/*
 * A WinForms user control that lays out the stream-to-file options: a check box, an
 * output-selection button, a label for the output directory, and two drop-down lists for the
 * column separator (Semicolon, Comma, Tab) and the line ending (CR+LF or LF). The controls are
 * exposed as public fields so that owning code can read the choices and wire up events. The
 * control has no event handlers of its own.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace FTSGUI
{
    public class LongTermFileStreamPanel : System.Windows.Forms.UserControl
    {
        
        public LongTermFileStreamPanel()
        {
            InitializeComponent();
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    // Because this runs in finally, the base disposal happens even if disposing
                    // the component container throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }


        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            this.tableLayoutPanel_WriteToFile = new System.Windows.Forms.TableLayoutPanel();
            this.checkBox_StreamToFile = new System.Windows.Forms.CheckBox();
            this.button_Output = new System.Windows.Forms.Button();
            this.comboBox_ColumnSeparator = new System.Windows.Forms.ComboBox();
            this.comboBox_NewLine = new System.Windows.Forms.ComboBox();
            this.label_ColumnSeparator = new System.Windows.Forms.Label();
            this.label_NewLine = new System.Windows.Forms.Label();
            this.label_outputDirectory = new System.Windows.Forms.Label();
            this.panel_ColumnSeparator = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel_WriteToFile.SuspendLayout();
            this.panel_ColumnSeparator.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel_WriteToFile
            // 
            this.tableLayoutPanel_WriteToFile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel_WriteToFile.ColumnCount = 3;
            this.tableLayoutPanel_WriteToFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 57.17822F));
            this.tableLayoutPanel_WriteToFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 42.82178F));
            this.tableLayoutPanel_WriteToFile.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 308F));
            this.tableLayoutPanel_WriteToFile.Controls.Add(this.checkBox_StreamToFile, 0, 0);
            this.tableLayoutPanel_WriteToFile.Controls.Add(this.button_Output, 1, 0);
            this.tableLayoutPanel_WriteToFile.Controls.Add(this.label_outputDirectory, 0, 1);
            this.tableLayoutPanel_WriteToFile.Controls.Add(this.panel_ColumnSeparator, 2, 0);
            this.tableLayoutPanel_WriteToFile.Controls.Add(this.panel1, 2, 1);
            this.tableLayoutPanel_WriteToFile.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel_WriteToFile.Name = "tableLayoutPanel_WriteToFile";
            this.tableLayoutPanel_WriteToFile.RowCount = 2;
            this.tableLayoutPanel_WriteToFile.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel_WriteToFile.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 17F));
            this.tableLayoutPanel_WriteToFile.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel_WriteToFile.Size = new System.Drawing.Size(713, 91);
            this.tableLayoutPanel_WriteToFile.TabIndex = 1;
            // 
            // checkBox_StreamToFile
            // 
            this.checkBox_StreamToFile.AutoSize = true;
            this.checkBox_StreamToFile.Location = new System.Drawing.Point(3, 3);
            this.checkBox_StreamToFile.Name = "checkBox_StreamToFile";
            this.checkBox_StreamToFile.Size = new System.Drawing.Size(111, 17);
            this.checkBox_StreamToFile.TabIndex = 0;
            this.checkBox_StreamToFile.Text = "Stream data to file";
            this.checkBox_StreamToFile.UseVisualStyleBackColor = true;
            // 
            // button_Output
            // 
            this.button_Output.Location = new System.Drawing.Point(234, 3);
            this.button_Output.Name = "button_Output";
            this.button_Output.Size = new System.Drawing.Size(106, 23);
            this.button_Output.TabIndex = 1;
            this.button_Output.Text = "Select Output";
            this.button_Output.UseVisualStyleBackColor = true;
            // 
            // comboBox_ColumnSeparator
            // 
            this.comboBox_ColumnSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ColumnSeparator.FormattingEnabled = true;
            this.comboBox_ColumnSeparator.Items.AddRange(new object[] {
            "Semicolon",
            "Comma",
            "Tab"});
            this.comboBox_ColumnSeparator.Location = new System.Drawing.Point(122, 4);
            this.comboBox_ColumnSeparator.Name = "comboBox_ColumnSeparator";
            this.comboBox_ColumnSeparator.Size = new System.Drawing.Size(121, 21);
            this.comboBox_ColumnSeparator.TabIndex = 2;
            // 
            // comboBox_NewLine
            // 
            this.comboBox_NewLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_NewLine.FormattingEnabled = true;
            this.comboBox_NewLine.Items.AddRange(new object[] {
            "Windows (CR+LF)",
            "Unix (LF)"});
            this.comboBox_NewLine.Location = new System.Drawing.Point(122, 7);
            this.comboBox_NewLine.Name = "comboBox_NewLine";
            this.comboBox_NewLine.Size = new System.Drawing.Size(121, 21);
            this.comboBox_NewLine.TabIndex = 3;
            // 
            // label_ColumnSeparator
            // 
            this.label_ColumnSeparator.AutoSize = true;
            this.label_ColumnSeparator.Location = new System.Drawing.Point(3, 7);
            this.label_ColumnSeparator.Name = "label_ColumnSeparator";
            this.label_ColumnSeparator.Size = new System.Drawing.Size(91, 13);
            this.label_ColumnSeparator.TabIndex = 4;
            this.label_ColumnSeparator.Text = "Column Separator";
            this.label_ColumnSeparator.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label_NewLine
            // 
            this.label_NewLine.AutoSize = true;
            this.label_NewLine.Location = new System.Drawing.Point(42, 10);
            this.label_NewLine.Name = "label_NewLine";
            this.label_NewLine.Size = new System.Drawing.Size(52, 13);
            this.label_NewLine.TabIndex = 5;
            this.label_NewLine.Text = "New Line";
            this.label_NewLine.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label_outputDirectory
            // 
            this.label_outputDirectory.AutoSize = true;
            this.tableLayoutPanel_WriteToFile.SetColumnSpan(this.label_outputDirectory, 2);
            this.label_outputDirectory.Location = new System.Drawing.Point(3, 30);
            this.label_outputDirectory.Name = "label_outputDirectory";
            this.label_outputDirectory.Size = new System.Drawing.Size(16, 13);
            this.label_outputDirectory.TabIndex = 6;
            this.label_outputDirectory.Text = "...";
            // 
            // panel_ColumnSeparator
            // 
            this.panel_ColumnSeparator.Controls.Add(this.comboBox_ColumnSeparator);
            this.panel_ColumnSeparator.Controls.Add(this.label_ColumnSeparator);
            this.panel_ColumnSeparator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_ColumnSeparator.Location = new System.Drawing.Point(404, 0);
            this.panel_ColumnSeparator.Margin = new System.Windows.Forms.Padding(0);
            this.panel_ColumnSeparator.Name = "panel_ColumnSeparator";
            this.panel_ColumnSeparator.Size = new System.Drawing.Size(309, 30);
            this.panel_ColumnSeparator.TabIndex = 7;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label_NewLine);
            this.panel1.Controls.Add(this.comboBox_NewLine);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(404, 30);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(309, 61);
            this.panel1.TabIndex = 8;
            // 
            // LongTermFileStreamPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel_WriteToFile);
            this.Name = "LongTermFileStreamPanel";
            this.Size = new System.Drawing.Size(716, 97);
            this.tableLayoutPanel_WriteToFile.ResumeLayout(false);
            this.tableLayoutPanel_WriteToFile.PerformLayout();
            this.panel_ColumnSeparator.ResumeLayout(false);
            this.panel_ColumnSeparator.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        private TableLayoutPanel tableLayoutPanel_WriteToFile;
        #endregion

        /// <summary>
        /// Public so that a controller outside this control can read the check state and selections
        /// and subscribe to the button click.
        /// </summary>
        public System.Windows.Forms.CheckBox checkBox_StreamToFile;
        public System.Windows.Forms.Button button_Output;
        public System.Windows.Forms.ComboBox comboBox_ColumnSeparator;
        public System.Windows.Forms.ComboBox comboBox_NewLine;
        public System.Windows.Forms.Label label_ColumnSeparator;
        public System.Windows.Forms.Label label_NewLine;
        public System.Windows.Forms.Label label_outputDirectory;
        private Panel panel_ColumnSeparator;
        private Panel panel1;
    }
}
