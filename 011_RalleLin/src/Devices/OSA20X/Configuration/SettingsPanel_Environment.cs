/*
 * Builds a panel holding three environment sensor setup controls, for temperature, pressure and
 * humidity. Each is created in code, placed in its own designer panel inside a one-column table
 * layout, and given a fixed allowed range. The read-only properties hand these controls out as
 * IEnvironmentSensorSetupControl, so callers configure the sensors through that interface rather
 * than through the panel.
 */
using System.Windows.Forms;

namespace RalleLin.Devices.OSA20X.Configuration
{
	public class SettingsPanel_Environment : UserControl, Devices.Configuration.IEnvironmentSensorSetupPanel
	{
		public Devices.Configuration.ISettingsPanelController Controller;

		private Panel panel_Temp;
		/// <summary>
		/// Held as the interface so the properties can return it directly; the concrete control is
		/// only known in the constructor.
		/// </summary>
		private Devices.Configuration.IEnvironmentSensorSetupControl tempSetup;

		private Panel panel_Pressure;
		private Devices.Configuration.IEnvironmentSensorSetupControl pressureSetup;

		private Panel panel_Humidity;
		private Devices.Configuration.IEnvironmentSensorSetupControl humiditySetup;

		private System.Windows.Forms.TableLayoutPanel layout_main;
		private System.ComponentModel.IContainer components;

		#region "Constructors"
		public SettingsPanel_Environment()
		{
			// Must run first, because it creates the panels that the sensor controls are added to.
			InitializeComponent();

			EnvironmentSensorSetupControl temp = new EnvironmentSensorSetupControl("Temperature");
			this.panel_Temp.Controls.Add(temp);
			// Each control gets its own fixed range and unit: -50 to 100 °C, 500 to 1300 hPa, and
			// 0 to 100 %.
			temp.AllowedRange = new XAxisRange(-50.0, 100.0, new DegreesCelsius());
			tempSetup = temp;

			EnvironmentSensorSetupControl pressure = new EnvironmentSensorSetupControl("Atmospheric Pressure");
			this.panel_Pressure.Controls.Add(pressure);
			pressure.AllowedRange = new XAxisRange(500.0, 1300.0, new HectoPascals());
			pressureSetup = pressure;

			EnvironmentSensorSetupControl humidity = new EnvironmentSensorSetupControl("Relative Humidity");
			this.panel_Humidity.Controls.Add(humidity);
			humidity.AllowedRange = new XAxisRange(0.0, 100.0, new Percent());
			humiditySetup = humidity;
		}
		#endregion

		#region "IEnvironmentSensorSetupPanel"
		public Devices.Configuration.IEnvironmentSensorSetupControl Temperature
		{
			get { return tempSetup; }
		}
		public Devices.Configuration.IEnvironmentSensorSetupControl Pressure
		{
			get { return pressureSetup; }
		}
		public Devices.Configuration.IEnvironmentSensorSetupControl Humidity
		{
			get { return humiditySetup; }
		}
		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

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
	}
}
