namespace RalleLin.Devices.OSA30X.Configuration
{
	partial class SettingsPanel_Environment
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.panel_Temp = new System.Windows.Forms.Panel();
			this.panel_Pressure = new System.Windows.Forms.Panel();
			this.panel_Humidity = new System.Windows.Forms.Panel();
			this.layout_main = new System.Windows.Forms.TableLayoutPanel();
			this.layout_main.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_Temp
			// 
			this.panel_Temp.Location = new System.Drawing.Point(10, 30);
			this.panel_Temp.Margin = new System.Windows.Forms.Padding(10);
			this.panel_Temp.Name = "panel_Temp";
			this.panel_Temp.Size = new System.Drawing.Size(469, 55);
			this.panel_Temp.TabIndex = 1;
			// 
			// panel_Pressure
			// 
			this.panel_Pressure.Location = new System.Drawing.Point(10, 107);
			this.panel_Pressure.Margin = new System.Windows.Forms.Padding(10);
			this.panel_Pressure.Name = "panel_Pressure";
			this.panel_Pressure.Size = new System.Drawing.Size(469, 55);
			this.panel_Pressure.TabIndex = 16;
			// 
			// panel_Humidity
			// 
			this.panel_Humidity.Location = new System.Drawing.Point(10, 184);
			this.panel_Humidity.Margin = new System.Windows.Forms.Padding(10);
			this.panel_Humidity.Name = "panel_Humidity";
			this.panel_Humidity.Size = new System.Drawing.Size(469, 50);
			this.panel_Humidity.TabIndex = 17;
			// 
			// layout_main
			// 
			this.layout_main.ColumnCount = 1;
			this.layout_main.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layout_main.Controls.Add(this.panel_Temp, 0, 1);
			this.layout_main.Controls.Add(this.panel_Pressure, 0, 2);
			this.layout_main.Controls.Add(this.panel_Humidity, 0, 3);
			this.layout_main.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layout_main.Location = new System.Drawing.Point(0, 0);
			this.layout_main.Name = "layout_main";
			this.layout_main.RowCount = 5;
			this.layout_main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.layout_main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 77F));
			this.layout_main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 77F));
			this.layout_main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 77F));
			this.layout_main.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
			this.layout_main.Size = new System.Drawing.Size(489, 295);
			this.layout_main.TabIndex = 18;
			// 
			// SettingsPanel_Environment
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.layout_main);
			this.Name = "SettingsPanel_Environment";
			this.Size = new System.Drawing.Size(489, 295);
			this.layout_main.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel panel_Temp;
		private System.Windows.Forms.Panel panel_Pressure;
		private System.Windows.Forms.Panel panel_Humidity;
		private System.Windows.Forms.TableLayoutPanel layout_main;
	}
}
