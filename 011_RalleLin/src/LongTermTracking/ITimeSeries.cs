/*
 * Describes a named time series with a comment and a unit. It holds one or more rows of values,
 * indexed by data point, with a time offset and a timestamp for each point. Raw data is appended
 * together with an excitation wavelength, and a filter can be applied and later removed.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.LongTermTracking
{
    public interface ITimeSeries
    {
        void Clear();
        /// <summary>
        /// Counts and indexes are UInt32, so a negative index cannot be passed.
        /// </summary>
        UInt32 Dimension();
        UInt32 DataPointsCount(UInt32 valueIndex);

        string Name { get; set; }
        string Comment { get; set; }
        Unit Unit { get; set; }

        IEnumerable<double> TimeOffsets();
        IEnumerable<DateTime> TimeStamps();
        IEnumerable<double> Values();

        double Value(UInt32 itemIndex);
        double Value(UInt32 seriesIndex, UInt32 itemIndex);

        double TimeOffset(UInt32 dataPointIndex);
        DateTime TimeStamp(UInt32 dataPointIndex);



        UInt32 Length { get; }

        Type OriginalDataType();

        void ApplyFilter(TimeSeriesFilter filter);
        void RemoveFilter();
        void Append(object newData, double excitationWavelength);
        UInt32 GetMaximumDimension();
    }
}
