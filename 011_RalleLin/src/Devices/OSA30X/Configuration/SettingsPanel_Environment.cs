/*
 * Builds an environment page of three sensor setup controls, for temperature, atmospheric pressure
 * and relative humidity. Each control goes into its designer panel with a fixed allowed range, and
 * the interface properties expose them to a controller.
 */
using System.Windows.Forms;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA30X.Configuration
{
	public partial class SettingsPanel_Environment : UserControl, IEnvironmentSensorSetupPanel
	{
		public ISettingsPanelController Controller;

		/// <summary>
		/// Filled once by the constructor and returned unchanged by the Temperature, Pressure and
		/// Humidity properties.
		/// </summary>
		private IEnvironmentSensorSetupControl tempSetup;
		private IEnvironmentSensorSetupControl pressureSetup;
		private IEnvironmentSensorSetupControl humiditySetup;

		#region Construction

		public SettingsPanel_Environment()
		{
			InitializeComponent();

			// Temperature
			EnvironmentSensorSetupControl tempSetup = new EnvironmentSensorSetupControl("Temperature");
			panel_Temp.Controls.Add(tempSetup);
			// Allowed range is -50 to 100 degrees Celsius. Pressure is 500 to 1300 hectopascals,
			// and humidity is 0 to 100 percent.
			tempSetup.AllowedRange = new XAxisRange(-50, 100, new DegreesCelsius());
			// The local variable shadows the field, so the field is assigned through this.
			this.tempSetup = tempSetup;

			// Pressure
			EnvironmentSensorSetupControl pressureSetup = new EnvironmentSensorSetupControl("Atmospheric Pressure");
			panel_Pressure.Controls.Add(pressureSetup);
			pressureSetup.AllowedRange = new XAxisRange(500, 1300, new HectoPascals());
			this.pressureSetup = pressureSetup;

			// Humidity
			EnvironmentSensorSetupControl humiditySetup = new EnvironmentSensorSetupControl("Relative Humidity");
			panel_Humidity.Controls.Add(humiditySetup);
			humiditySetup.AllowedRange = new XAxisRange(0, 100, new Percent());
			this.humiditySetup = humiditySetup;
		}
		#endregion
		
		#region Interface

		public IEnvironmentSensorSetupControl Temperature => tempSetup;

		public IEnvironmentSensorSetupControl Pressure => pressureSetup;

		public IEnvironmentSensorSetupControl Humidity => humiditySetup;

		#endregion
	}
}
