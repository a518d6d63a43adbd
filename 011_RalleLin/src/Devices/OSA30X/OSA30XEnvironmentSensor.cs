using SelteTia;

namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Implements the environment sensor interface of an OSA30X-type spectrometer.
    /// </summary>
    internal abstract class OSA30XEnvironmentSensor : IEnvironmentSensor
    {
        /// <summary>
        /// A bitmask that removes all sensors except for one.
        /// </summary>
        private AirMeasurementFlags _sensorMask;

        /// <summary>
        /// A textual description of the environment sensor.
        /// </summary>
        private string _description;

        /// <summary>
        /// The unit of the value recorded by the environment sensor.
        /// </summary>
        private Unit _valueUnit;

        /// <summary>
        /// The last value measured by the environment sensor, or a user-specified value if
        /// automatic measurements have been deactivated.
        /// </summary>
        public abstract double Value { get; set; }

        /// <summary>
        /// The device interface through which the environment sensor can talk to the instrument's driver.
        /// </summary>
        protected IOSAProperties InstrumentDescription { get; private set; }

        /// <summary>
        /// The acquisition settings through which manual overrides of air sensor measurements can be
        /// specified.
        /// </summary>
        protected IDeviceAcquisitionSettings AcquisitionSettings { get; private set; }

        /// <summary>
        /// Creates an OSA30XEnvironmentSensor, connected to a device interface and a sensor type.
        /// </summary>
        /// <param name="instrument">A reference to the native instrument.</param>
        /// <param name="updateSettings">A reference to the acquisition settings. The sensors need this
        /// to change the manual override flag for every sensor.</param>
        /// <param name="sensorMask">The bitmask for the sensor that the object implements.</param>
        /// <param name="description">A string describing the sensor.</param>
        /// <param name="valueUnit">The unit of the air-based measurement provided by the sensor.</param>
        protected OSA30XEnvironmentSensor(IOSAProperties instrument, IDeviceAcquisitionSettings updateSettings,
            AirMeasurementFlags sensorMask, string description, Unit valueUnit)
        {
            // Both references are kept for the sensor's lifetime and used by every member, so a
            // null is rejected here rather than at the first read of Value or ManualOverride.
            if (instrument == null)
            {
                throw new System.ArgumentNullException("instrument", "Cannot create an Environment Sensor from a null description.");
            }

            if (updateSettings == null)
            {
                throw new System.ArgumentNullException("updateSettings",
                    "Cannot create an Environment Sensor if the acquisition settings are null.");
            }

            InstrumentDescription = instrument;
            AcquisitionSettings = updateSettings;
            _sensorMask = sensorMask;
            _description = description;
            _valueUnit = valueUnit;
        }

        /// <summary>
        /// Indicates if the sensor exists in the connected hardware configuration.
        /// </summary>
        public bool Exists
        {
            // The driver is asked on each read, so Exists follows the connected hardware rather
            // than a value cached at construction.
            get { return InstrumentDescription.HasSensor(_sensorMask); }
        }

        /// <summary>
        /// Provides a textual description of the sensor.
        /// </summary>
        /// <returns>A textual description of the sensor.</returns>
        public string Description()
        {
            return _description;
        }

        /// <summary>
        /// The unit used to display the value of the sensor.
        /// </summary>
        public Unit ValueUnit
        {
            get { return _valueUnit; }
        }

        /// <summary>
        /// The flag used to determine if the value reported by the sensor is manually controlled.
        /// </summary>
        public bool ManualOverride
        {
            // Override is the inverse of the driver's measuring flag: a sensor that is not
            // measuring its air property reports a manual value.
            get { return !AcquisitionSettings.IsMeasuringAirProperty(_sensorMask); }
            // The flag is negated on the way in so that ManualOverride = true clears only this
            // sensor's measuring bit in the driver.
            set { AcquisitionSettings.SetAirMeasurementFlag(!value, _sensorMask); }
        }
    }
}
