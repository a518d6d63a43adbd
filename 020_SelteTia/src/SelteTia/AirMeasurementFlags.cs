/*
 * Temperature, pressure and humidity take the separate bits 1, 2 and 4, so an OR keeps each
 * distinct, e.g. MeasureTemperature | MeasurePressure is 3.
 */
namespace SelteTia
{
    public enum AirMeasurementFlags
    {
        MeasureTemperature = 0x0001,
        MeasurePressure = 0x0002,
        MeasureRelativeHumidity = 0x0004,
        /// <summary>
        /// The six names from here on alias those three bits and add no new values.
        /// </summary>
        TemperatureSensor = MeasureTemperature,
        PressureSensor = MeasurePressure,
        HumiditySensor = MeasureRelativeHumidity,
        amfTemperature = MeasureTemperature,
        amfPressure = MeasurePressure,
        amfHumidity = MeasureRelativeHumidity,
    }
}
