/*
 * Plain value holder: a measured number with its unit, reading count, minimum, maximum and
 * standard deviation.
 */
using RalleLin;
using RalleLin.Formatting;

namespace OSACalibrationTool
{
    public struct MeasuredValue
    {
        public double Value;
        public Unit UnitOfValue;
        public uint numberOfReadings;
        public double minValue;
        public double maxValue;
        public double stdev;
    }
}
