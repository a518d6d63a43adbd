using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Implements an environment sensor capable of providing the temperature measured in the device/the air
    /// next to an OSA30X instrument.
    /// </summary>
    internal class OSA30XTemperatureSensor : OSA30XEnvironmentSensor, IEnvironmentSensor
    {
        /// <summary>
        /// Creates the environment sensor to track an OSA30X's temperature sensor.
        /// </summary>
        /// <param name="instrument">A reference to the instrument's properties.</param>
        /// <param name="updateSettings">A reference to the instrument's acquisition settings.</param>
        public OSA30XTemperatureSensor(IOSAProperties instrument, IDeviceAcquisitionSettings updateSettings)
            : base(instrument, updateSettings, AirMeasurementFlags.TemperatureSensor,
            "Temperature Sensor", new DegreesCelsius())
        {
        }

        /// <summary>
        /// The temperature value measured in the air next to the OSA30X instrument's front panel.
        /// </summary>
        public override double Value
        {
            // Every read returns the instrument's stored value, which is the manual value while
            // override is on.
            get { return InstrumentDescription.Temperature; }

            set
            {
                // Override is enabled before the write, so the manual value is not replaced by a
                // measurement.
                ManualOverride = true;
                // Narrowed to float for the driver.
                InstrumentDescription.Temperature = (float) value;
            }
        }
    }
}
