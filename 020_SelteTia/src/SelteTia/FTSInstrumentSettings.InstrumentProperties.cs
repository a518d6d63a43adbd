/*
 * Holds temperature, pressure and humidity as plain settings values, and answers firmware, sensor,
 * reference and aiming-beam questions from the instrument at instrumentIndex. A negative index
 * means there is no instrument, so every query returns false, zero or an empty string before
 * touching the library. Setting a reference value overrides the instrument's, which is then no
 * longer asked.
 */
namespace SelteTia
{
    /// <summary>
    /// Environment and instrument properties of the settings; the environment values are kept
    /// here, the others come from the instrument of the index.
    /// </summary>
    public partial class FTSInstrumentSettings
    {
        public virtual float Temperature { get; set; }

        public virtual float Pressure { get; set; }

        public virtual float Humidity { get; set; }

        private ushort Index
        {
            // Negative indices clamp to 0 for the cast, but the callers below test instrumentIndex
            // first, so index 0 is never queried on behalf of a missing instrument.
            get { return (ushort)System.Math.Max(0, instrumentIndex); }
        }

        public virtual string GetFirmwareVersion()
        {
            return instrumentIndex < 0 || 0 == Module1.ChannelCount(Index) ? string.Empty : Module1.SoftwareVersion;
        }

        public virtual bool HasPressureSensor() { return instrumentIndex >= 0 && Module1.FTS_GetInstrumentProperty_HasPressureSensor(Index); }
        public virtual bool HasTemperatureSensor() { return instrumentIndex >= 0 && Module1.FTS_GetInstrumentProperty_HasTemperatureSensor(Index); }
        public virtual bool HasHumiditySensor() { return instrumentIndex >= 0 && Module1.FTS_GetInstrumentProperty_HasHumiditySensor(Index); }

        public virtual bool HasSensor(AirMeasurementFlags flag)
        {
            // Any value other than these three flags gives false.
            switch (flag)
            {
                case AirMeasurementFlags.MeasurePressure: return HasPressureSensor();
                case AirMeasurementFlags.MeasureTemperature: return HasTemperatureSensor();
                case AirMeasurementFlags.MeasureRelativeHumidity: return HasHumiditySensor();
                default: return false;
            }
        }

        /// <summary>
        /// Null until set; while it is null, ReferenceWavelength asks the instrument.
        /// </summary>
        private double? m_referenceWavelength;

        private float? m_samplesPerReferenceWavel;

        /// <summary>
        /// The instrument's value until one is set here (e.g. from the data of a spectrum).
        /// </summary>
        public virtual double ReferenceWavelength
        {
            // Once a value is set, it wins on every read, and nothing here clears it back to null.
            get { return m_referenceWavelength ?? (instrumentIndex < 0 ? 0.0 : Module1.FTS_GetInstrumentProperty_ReferenceWavelength(Index)); }
            set { m_referenceWavelength = value; }
        }

        public virtual float SamplesPerReferenceWavel
        {
            get { return m_samplesPerReferenceWavel ?? (instrumentIndex < 0 ? 0f : Module1.FTS_GetInstrumentProperty_SamplesPerReference(Index)); }
            set { m_samplesPerReferenceWavel = value; }
        }

        public virtual bool HasBlockingAimingBeam() { return instrumentIndex >= 0 && Module1.FTS_GetInstrumentProperty_HasBlockingAimingBeam(Index); }
        public virtual bool IsBlockingAimingBeamOn() { return instrumentIndex >= 0 && Module1.FTS_GetInstrumentProperty_IsBlockingAimingBeamOn(Index); }
    }
}
