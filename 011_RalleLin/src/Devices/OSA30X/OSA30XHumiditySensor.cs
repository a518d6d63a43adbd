using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Implements an environment sensor capable of providing the humidity measured in the device/the air
    /// next to an OSA30X instrument.
    /// </summary>
    internal class OSA30XHumiditySensor : OSA30XEnvironmentSensor, IEnvironmentSensor
    {
        /// <summary>
        /// Creates the environment sensor to track an OSA30X's humidity sensor.
        /// </summary>
        /// <param name="instrument">A reference to the instrument's properties.</param>
        /// <param name="updateSettings">A reference to the instrument's acquisition settings.</param>
        public OSA30XHumiditySensor(IOSAProperties instrument, IDeviceAcquisitionSettings updateSettings)
            : base(instrument, updateSettings, AirMeasurementFlags.HumiditySensor,
            "Humidity Sensor", new Percent())
        {
        }

        /// <summary>
        /// The humidity value measured in the air next to the OSA30X instrument's front panel.
        /// </summary>
        public override double Value
        {
            get { return InstrumentDescription.Humidity; }

            set
            {
                // The override is switched on before the value is written, so the driver is no
                // longer measuring when the manual value arrives.
                ManualOverride = true;
                // The driver holds a float, so the double is narrowed and may read back slightly
                // different.
                InstrumentDescription.Humidity = (float) value;
            }
        }
    }
}
