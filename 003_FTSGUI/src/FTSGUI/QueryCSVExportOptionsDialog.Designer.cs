namespace FTSGUI
{
	using System; 
	using System.Windows.Forms;
	using System.ComponentModel; 
	using System.Drawing; 

	public partial class QueryCSVExportOptionsDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components;

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryCSVExportOptionsDialog));
			this.panel1 = new System.Windows.Forms.Panel();
			this.btn_Ok = new System.Windows.Forms.Button();
			this.btn_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel1.Location = new System.Drawing.Point(16, 15);
			this.panel1.Margin = new System.Windows.Forms.Padding(4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(356, 96);
			this.panel1.TabIndex = 0;
			// 
			// btn_Ok
			// 
			this.btn_Ok.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btn_Ok.Location = new System.Drawing.Point(164, 119);
			this.btn_Ok.Margin = new System.Windows.Forms.Padding(4);
			this.btn_Ok.Name = "btn_Ok";
			this.btn_Ok.Size = new System.Drawing.Size(100, 28);
			this.btn_Ok.TabIndex = 1;
			this.btn_Ok.Text = "OK";
			this.btn_Ok.UseVisualStyleBackColor = true;
			this.btn_Ok.Click += new System.EventHandler(this.btn_Ok_Click);
			// 
			// btn_Cancel
			// 
			this.btn_Cancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn_Cancel.Location = new System.Drawing.Point(272, 119);
			this.btn_Cancel.Margin = new System.Windows.Forms.Padding(4);
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.Size = new System.Drawing.Size(100, 28);
			this.btn_Cancel.TabIndex = 2;
			this.btn_Cancel.Text = "Cancel";
			this.btn_Cancel.UseVisualStyleBackColor = true;
			this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
			// 
			// QueryCSVExportOptionsDialog
			// 
			this.AcceptButton = this.btn_Ok;
			this.CancelButton = this.btn_Cancel;
			this.ClientSize = new System.Drawing.Size(382, 156);
			this.ControlBox = false;
			this.Controls.Add(this.btn_Ok);
			this.Controls.Add(this.btn_Cancel);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "QueryCSVExportOptionsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select the format of the CSV file";
			this.Load += new System.EventHandler(this.QueryCSVExportOptionsDialog_Load);
			this.ResumeLayout(false);
		}
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btn_Ok;
		private System.Windows.Forms.Button btn_Cancel;
	}
}
