/*
 * Reports the spectrometer's temperature, pressure and humidity by asking the library on every
 * read, along with its firmware version. The setters are empty, so assigned values are dropped and
 * the next read comes from the instrument again.
 */
namespace SelteTia
{
    /// <summary>
    /// Environment readings and firmware of the spectrometer.
    /// </summary>
    internal partial class DeviceProperties
    {
        public virtual float Temperature
        {
            get { return Module1.FTS_GetInstrumentProperty_Temperature(m_spectrometerIndex); }
            set { }
        }

        public virtual float Pressure
        {
            get { return Module1.FTS_GetInstrumentProperty_AtmosphericPressure(m_spectrometerIndex); }
            set { }
        }

        public virtual float Humidity
        {
            get { return Module1.FTS_GetInstrumentProperty_RelativeHumidity(m_spectrometerIndex); }
            set { }
        }

        public virtual string GetFirmwareVersion()
        {
            // An empty string stands for a spectrometer with no channels.
            return 0 == Module1.ChannelCount(m_spectrometerIndex) ? string.Empty : Module1.SoftwareVersion;
        }
    }
}
