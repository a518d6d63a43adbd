/*
 * Splits the settings in two. The three air flags and the flag methods forward to an
 * FTSAcquisitionSettings made for the spectrometer index. Interval, trigger edge, optical path
 * range, apodization, zero fill and phase correction are plain properties held only in this
 * object.
 */
namespace SelteTia
{
    /// <summary>
    /// Acquisition settings of one spectrometer: the air-measurement flags live in the library's
    /// option block of the spectrometer, the others are kept here.
    /// </summary>
    internal class DeviceAcquisitionSettings : IDeviceAcquisitionSettings
    {
        private readonly FTSAcquisitionSettings m_options;

        public DeviceAcquisitionSettings(ushort spectrometerIndex)
        {
            // Made once per object; every air-flag call goes to this instance.
            m_options = new FTSAcquisitionSettings(spectrometerIndex);
            AcquisitionInterval = 0;
            // Defaults are interval 0 and zero-fill factor 1; the other plain properties start at
            // 0, their type's default.
            ZeroFillFactor = 1;
        }

        public virtual int AcquisitionInterval { get; set; }

        /// <summary>
        /// Each of the three flag properties reads and writes the option block at once, with no
        /// copy kept here.
        /// </summary>
        public virtual bool MeasureTemperature
        {
            get { return m_options.MeasureTemperature; }
            set { m_options.MeasureTemperature = value; }
        }

        public virtual bool MeasurePressure
        {
            get { return m_options.MeasurePressure; }
            set { m_options.MeasurePressure = value; }
        }

        public virtual bool MeasureHumidity
        {
            get { return m_options.MeasureHumidity; }
            set { m_options.MeasureHumidity = value; }
        }

        public virtual bool IsMeasuringAirProperty(AirMeasurementFlags flag)
        {
            return m_options.IsMeasuringAirProperty(flag);
        }

        public virtual void SetAirMeasurementFlag(bool add, AirMeasurementFlags flag)
        {
            m_options.SetAirMeasurementFlag(add, flag);
        }

        public virtual ushort OscilloscopeTriggerEdge { get; set; }

        public virtual double MinimumOpticalPathDifference { get; set; }

        public virtual double MaximumOpticalPathDifference { get; set; }

        public virtual int Apodization { get; set; }

        public virtual int ZeroFillFactor { get; set; }

        public virtual int PhaseCorrectionType { get; set; }
    }
}
