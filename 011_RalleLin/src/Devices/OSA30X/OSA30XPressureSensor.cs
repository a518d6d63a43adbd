using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Implements an environment sensor capable of providing the pressure measured in the air next to an
    /// OSA30X instrument.
    /// </summary>
    internal class OSA30XPressureSensor : OSA30XEnvironmentSensor, IEnvironmentSensor
    {
        /// <summary>
        /// Creates the environment sensor to track an OSA30X's pressure sensor.
        /// </summary>
        /// <param name="instrument">A reference to the instrument's properties.</param>
        /// <param name="updateSettings">A reference to the instrument's acquisition settings.</param>
        public OSA30XPressureSensor(IOSAProperties instrument, IDeviceAcquisitionSettings updateSettings)
            : base(instrument, updateSettings, AirMeasurementFlags.PressureSensor,
            "Pressure Sensor", new HectoPascals())
        {
        }

        /// <summary>
        /// The pressure value measured in the air next to the OSA30X instrument's front panel.
        /// </summary>
        public override double Value
        {
            get { return InstrumentDescription.Pressure; }

            set
            {
                // Override is set first, so the driver stops measuring pressure before the manual
                // value is written.
                ManualOverride = true;
                // The value is stored as a float in the driver and loses precision beyond float
                // range.
                InstrumentDescription.Pressure = (float) value;
            }
        }
    }
}
