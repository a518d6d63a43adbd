/*
 * Abstract base for collecting statistics on a monitored value that is fed in as doubles through
 * AddValue. Create picks the subclass by type: enum types get the enum version, bool gets the
 * boolean version, and every other type gets the general version, which also receives the unit.
 * The integer formatters use the invariant culture, so the text does not depend on the machine's
 * locale.
 */
namespace RalleLin.LongTermTracking
{
    using System;
    using System.Globalization;

    public abstract class TimeSeriesStatistics
    {
        public static TimeSeriesStatistics Create(Type monitoredDataType, Unit unit)
        {
            if (monitoredDataType.IsEnum)
                return new EnumTimeSeriesStatistics(monitoredDataType);
            else if (monitoredDataType == typeof(bool))
                return new BooleanTimeSeriesStatistics();
            else
                return new GeneralTimeSeriesStatistics(unit);
        }

        public abstract uint NumberOfUpdates { get; }
        public abstract void AddValue(double newValue);

        /// <summary>
        /// The "D" format prints plain digits with no group separators, for example 1234 becomes
        /// "1234".
        /// </summary>
        protected static string FormatIntegerValue(uint value)
        {
            return value.ToString("D", CultureInfo.InvariantCulture);
        }

        protected static string FormatIntegerValue(int value)
        {
            return value.ToString("D", CultureInfo.InvariantCulture);
        }

    }
}
