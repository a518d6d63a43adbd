/*
 * Exposes the instrument's air humidity, pressure and temperature through IEnvironmentSensor. A
 * shared abstract base holds one sensor flag, a description and a unit. It answers Exists from the
 * instrument description and ManualOverride from the acquisition settings. Each concrete sensor
 * reads and writes its own property on the instrument description.
 */
using System;
using SelteTia;
using RalleLin.Devices;

namespace RalleLin.Devices.OSA20X
{
    internal abstract class OSA20XEnvironmentSensor : IEnvironmentSensor
    {
        private SelteTia.AirMeasurementFlags _sensorMask;
        private string _description;
        private Unit _valueUnit;

        protected IOSAProperties InstrumentDescription { get; private set; }
        protected IDeviceAcquisitionSettings AcquisitionSettings { get; private set; }

        protected OSA20XEnvironmentSensor(IOSAProperties instrument, IDeviceAcquisitionSettings updateSettings, SelteTia.AirMeasurementFlags sensorMask, string description, Unit valueUnit)
        {
            // Only the instrument and the settings are null-checked. A null description or unit is
            // stored as given.
            if (instrument == null)
                throw new ArgumentNullException("instrument", "Cannot create an Environment Sensor from a null description.");
            if (updateSettings == null)
                throw new ArgumentNullException("updateSettings", "Cannot create an Environment Sensor if the acquisition settings are null.");

            InstrumentDescription = instrument;
            AcquisitionSettings = updateSettings;

            _sensorMask = sensorMask;
            _description = description;
            _valueUnit = valueUnit;
        }

        /// <summary>
        /// Asks the instrument description whether the sensor selected by this instance's flag is
        /// fitted.
        /// </summary>
        public bool Exists { get { return InstrumentDescription.HasSensor(_sensorMask); } }
        public abstract double Value { get; set; }
        public string Description()
        {
            return _description;
        }
        public Unit ValueUnit { get { return _valueUnit; } }

        public bool ManualOverride
        {
            // An override is simply the inverse of the measuring flag. If the settings report that
            // the air property is being measured, the override reads false.
            get { return !AcquisitionSettings.IsMeasuringAirProperty(_sensorMask); }
            // Setting true calls SetAirMeasurementFlag(false, mask), which switches off live
            // measurement for this one sensor.
            set { AcquisitionSettings.SetAirMeasurementFlag(!value, _sensorMask); }
        }
    }

    internal class OSA20XHumiditySensor : OSA20XEnvironmentSensor
    {
        public OSA20XHumiditySensor(IOSAProperties instrument, IDeviceAcquisitionSettings updateSettings) : base(instrument, updateSettings, SelteTia.AirMeasurementFlags.amfHumidity, "Humidity Sensor", new Percent()) { }

        /// <summary>
        /// The setter enables the override first, so the manual value is not replaced by a measured
        /// one, then narrows to float. For example, 45.3 is stored as the nearest float, about
        /// 45.2999992.
        /// </summary>
        public override double Value { get { return InstrumentDescription.Humidity; } set { ManualOverride = true; InstrumentDescription.Humidity = (float)value; } }
    }

    internal class OSA20XPressureSensor : OSA20XEnvironmentSensor
    {
        public OSA20XPressureSensor(IOSAProperties instrument, IDeviceAcquisitionSettings updateSettings) : base(instrument, updateSettings, SelteTia.AirMeasurementFlags.amfPressure, "Pressure Sensor", new HectoPascals()) { }

        /// <summary>
        /// Same order as humidity: override on, then store as float. 1013.25 hPa survives exactly
        /// because it is representable as a float.
        /// </summary>
        public override double Value { get { return InstrumentDescription.Pressure; } set { ManualOverride = true; InstrumentDescription.Pressure = (float)value; } }
    }

    internal class OSA20XTemperatureSensor : OSA20XEnvironmentSensor
    {
        public OSA20XTemperatureSensor(IOSAProperties instrument, IDeviceAcquisitionSettings updateSettings) : base(instrument, updateSettings, SelteTia.AirMeasurementFlags.amfTemperature, "Temperature Sensor", new DegreesCelsius()) { }

        /// <summary>
        /// Same order again. The getter widens the stored float back to double, so it returns the
        /// narrowed value, not the double that was written.
        /// </summary>
        public override double Value { get { return InstrumentDescription.Temperature; } set { ManualOverride = true; InstrumentDescription.Temperature = (float)value; } }
    }    
}
