namespace FTSGUI
{
    partial class SelectOutputPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label_SaveResultTo = new System.Windows.Forms.Label();
            this.comboBox_OutputTrace = new System.Windows.Forms.ComboBox();
            this.comboBox_NameOrComment = new System.Windows.Forms.ComboBox();
            this.textBox_NameOrComment = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 46.22641F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 53.77359F));
            this.tableLayoutPanel.Controls.Add(this.label_SaveResultTo, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.comboBox_OutputTrace, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.comboBox_NameOrComment, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.textBox_NameOrComment, 1, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(270, 74);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // label_SaveResultTo
            // 
            this.label_SaveResultTo.AutoSize = true;
            this.label_SaveResultTo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label_SaveResultTo.Location = new System.Drawing.Point(3, 0);
            this.label_SaveResultTo.Name = "label_SaveResultTo";
            this.label_SaveResultTo.Size = new System.Drawing.Size(118, 37);
            this.label_SaveResultTo.TabIndex = 0;
            this.label_SaveResultTo.Text = "Save Result To:";
            // 
            // comboBox_OutputTrace
            // 
            this.comboBox_OutputTrace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBox_OutputTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_OutputTrace.FormattingEnabled = true;
            this.comboBox_OutputTrace.Location = new System.Drawing.Point(127, 3);
            this.comboBox_OutputTrace.Name = "comboBox_OutputTrace";
            this.comboBox_OutputTrace.Size = new System.Drawing.Size(140, 21);
            this.comboBox_OutputTrace.TabIndex = 1;
            // 
            // comboBox_NameOrComment
            // 
            this.comboBox_NameOrComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBox_NameOrComment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_NameOrComment.FormattingEnabled = true;
            this.comboBox_NameOrComment.Items.AddRange(new object[] {
            "Name",
            "Comment"});
            this.comboBox_NameOrComment.Location = new System.Drawing.Point(3, 40);
            this.comboBox_NameOrComment.Name = "comboBox_NameOrComment";
            this.comboBox_NameOrComment.Size = new System.Drawing.Size(118, 21);
            this.comboBox_NameOrComment.TabIndex = 2;
            // 
            // textBox_NameOrComment
            // 
            this.textBox_NameOrComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox_NameOrComment.Location = new System.Drawing.Point(127, 40);
            this.textBox_NameOrComment.Name = "textBox_NameOrComment";
            this.textBox_NameOrComment.Size = new System.Drawing.Size(140, 20);
            this.textBox_NameOrComment.TabIndex = 3;
            // 
            // SelectOutputPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "SelectOutputPanel";
            this.Size = new System.Drawing.Size(270, 74);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label label_SaveResultTo;
        private System.Windows.Forms.ComboBox comboBox_OutputTrace;
        private System.Windows.Forms.ComboBox comboBox_NameOrComment;
        private System.Windows.Forms.TextBox textBox_NameOrComment;
    }
}
