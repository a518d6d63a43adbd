/*
 * Connects the temperature, pressure and humidity rows of an environment dialog to the matching
 * sensors of an OSA device. SetupUserInterface copies each sensor's existence, value with unit,
 * and override state into its row. ApplySettings either hands a sensor back to the instrument by
 * clearing ManualOverride or writes the dialog's value to it, and returns one log line per sensor.
 */
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA20X.Configuration
{
    internal class OSA20XEnvironmentSettingsPanelViewModel : ISettingsPanelController
    {
        public OSA20XEnvironmentSettingsPanelViewModel(IEnvironmentSensorSetupPanel dialog, OSA device)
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
            StringBuilder traceMessage = new StringBuilder(50);

            // The choice comes from the row's EnableReadFromInstrument getter; the same pattern
            // repeats for pressure and humidity below.
            bool read_temperature = _dialog.Temperature.EnableReadFromInstrument;
            if (read_temperature)
            {
                _device.TemperatureSensor().ManualOverride = false;
                traceMessage.AppendLine("Set the device to read the temperature from the instrument itself.");
            }
            else
            {
                // Only the number is written to the sensor; the dialog's unit appears only in the
                // log line.
                _device.TemperatureSensor().Value = _dialog.Temperature.Value.value;
                traceMessage.AppendLine($"Set the temperature to {_dialog.Temperature.Value.ToString()}");
            }

            bool read_pressure = _dialog.Pressure.EnableReadFromInstrument;
            if (read_pressure)
            {
                _device.PressureSensor().ManualOverride = false;
                traceMessage.AppendLine("Set the device to read the pressure from the instrument itself.");
            }
            else
            {
                _device.PressureSensor().Value = _dialog.Pressure.Value.value;
                traceMessage.AppendLine($"Set the pressure to {_dialog.Pressure.Value.ToString()}");
            }

            bool read_humidity = _dialog.Humidity.EnableReadFromInstrument;
            if (read_humidity)
            {
                _device.HumiditySensor().ManualOverride = false;
                traceMessage.AppendLine("Set the device to read the humidity from the instrument itself.");
            }
            else
            {
                _device.HumiditySensor().Value = _dialog.Humidity.Value.value;
                traceMessage.AppendLine($"Set the humidity to {_dialog.Humidity.Value.ToString()}");
            }

            return traceMessage.ToString();
        }

        static void SetupSensorDisplay(IEnvironmentSensorSetupControl uiElement, IEnvironmentSensor sensor)
        {
            // Order matters: EnableReadFromInstrument runs first, so a sensor that does not exist
            // has its read option disabled before the override state is applied.
            uiElement.EnableReadFromInstrument = sensor.Exists;
            uiElement.Value = new PhysicalValue(sensor.Value, sensor.ValueUnit);
            // Read from instrument is shown as checked when the sensor's manual override is off.
            uiElement.ReadFromInstrument = !sensor.ManualOverride;
        }

        private IEnvironmentSensorSetupPanel _dialog;
        private OSA _device;
    }
}
