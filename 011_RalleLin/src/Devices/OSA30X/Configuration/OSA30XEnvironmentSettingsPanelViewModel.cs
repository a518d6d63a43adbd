/*
 * Links the temperature, pressure and humidity controls of a panel to the device's matching
 * sensors. SetupUserInterface copies each sensor's existence, value with unit, and override state
 * into its control. ApplySettings writes each control's choice back and always returns exactly
 * three lines, one per sensor, whether or not anything changed.
 */
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA30X.Configuration
{
	internal class OSA30XEnvironmentSettingsPanelViewModel : ISettingsPanelController
	{
		private IEnvironmentSensorSetupPanel _dialog;
		private OSA _device;

		public OSA30XEnvironmentSettingsPanelViewModel(IEnvironmentSensorSetupPanel dialog, OSA device)
		{
			_dialog = dialog;
			_device = device;
		}

		public void SetupUserInterface()
		{
			SetupSensorDisplay(_dialog.Temperature, _device.TemperatureSensor());
			SetupSensorDisplay(_dialog.Pressure, _device.PressureSensor());
			SetupSensorDisplay(_dialog.Humidity, _device.HumiditySensor());
		}

		public string ApplySettings()
		{
			StringBuilder settingsChangeDescription = new StringBuilder(50);
			// The branch tests ReadFromInstrument, which returns whether "read from
			// instrument" is selected, not whether the sensor exists.
			if (_dialog.Temperature.ReadFromInstrument) {
				// In this branch only ManualOverride is cleared, and the control's number is
				// ignored.
				_device.TemperatureSensor().ManualOverride = false;
				settingsChangeDescription.AppendLine("Set the device to read the temperature from the instrument itself.");
			}
			else {
				// Only the numeric part is written to the sensor; the control's unit appears only
				// in the message text.
				_device.TemperatureSensor().Value = _dialog.Temperature.Value.value;
				settingsChangeDescription.AppendLine(string.Format("Set the temperature to {0:S}", _dialog.Temperature.Value.ToString()));
			}
			if (_dialog.Pressure.ReadFromInstrument) {
				_device.PressureSensor().ManualOverride = false;
				settingsChangeDescription.AppendLine("Set the device to read the pressure from the instrument itself.");
			}
			else {
				_device.PressureSensor().Value = _dialog.Pressure.Value.value;
				settingsChangeDescription.AppendLine(string.Format("Set the pressure to {0:S}", _dialog.Pressure.Value.ToString()));
			}
			if (_dialog.Humidity.ReadFromInstrument) {
				_device.HumiditySensor().ManualOverride = false;
				settingsChangeDescription.AppendLine("Set the device to read the humidity from the instrument itself.");
			}
			else {
				_device.HumiditySensor().Value = _dialog.Humidity.Value.value;
				settingsChangeDescription.AppendLine(string.Format("Set the humidity to {0:S}", _dialog.Humidity.Value.ToString()));
			}
			return settingsChangeDescription.ToString();
		}

		/// <summary>
		/// Order matters: disabling the instrument option forces manual entry, then the value is
		/// shown. ReadFromInstrument runs last, so the sensor's override state sets the final
		/// selection.
		/// </summary>
		private static void SetupSensorDisplay(IEnvironmentSensorSetupControl uiElement, IEnvironmentSensor sensor)
		{
			uiElement.EnableReadFromInstrument = sensor.Exists;
			uiElement.Value = new PhysicalValue(sensor.Value, sensor.ValueUnit);
			uiElement.ReadFromInstrument = !sensor.ManualOverride;
		}
	}
}
