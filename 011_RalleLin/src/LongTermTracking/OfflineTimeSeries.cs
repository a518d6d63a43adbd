/*
 * Holds a complete, already-loaded series of values with matching time stamps, copied into lists
 * at construction. Value, TimeStamp and Length switch to filtered lists once ApplyFilter has run.
 * The filtered values and time stamps come from the same filter test, so they stay aligned index
 * for index. Name, comment and unit default to empty strings and NoUnit, and their setters ignore
 * null. Several ITimeSeries members, including Append, throw instead of returning data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin.Formatting;

namespace RalleLin.LongTermTracking
{
    public class OfflineTimeSeries : ITimeSeries
    {
        /// <summary>
        /// Allows to create a time series with already loaded data.
        /// Note, that this constructor does not allow to extend the data series with new data points.
        /// </summary>
        /// <param name="timeStamps"></param>
        /// <param name="data"></param>
        public OfflineTimeSeries(IEnumerable<DateTime> timeStamps, IEnumerable<double> data)
        {
            if (timeStamps == null)
            {
                throw new ArgumentNullException("timeStamps", "Cannot construct an offline time series with null time stamps.");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data", "Cannot construct an offline time series with null data.");
            }
            // Both inputs are copied into lists, so later changes to the caller's sequences do not
            // affect the series. The counts are compared only after copying, because a plain
            // enumerable need not know its length.
            _data = new List<double>(data);
            _timeStamps = new List<DateTime>(timeStamps);

            if (_timeStamps.Count != _data.Count)
            {
                throw new ArgumentException("To construct an offline time series must the number of time stamp equal the number of data points", "data");
            }

            _name = string.Empty;
            _comment = string.Empty;
            _dataUnit = new NoUnit();
            _filter = null;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != null)
                {
                    _name = value;
                }
            }
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (value != null)
                {
                    _comment = value;
                }
            }
        }

        public Unit Unit
        {
            get
            {
                return _dataUnit;
            }
            set
            {
                if (null != value)
                {
                    _dataUnit = value;
                }
            }
        }

        /// <summary>
        /// Drops the data and filtered lists but keeps _filter, so Length falls back to the empty
        /// unfiltered list until ApplyFilter runs again.
        /// </summary>
        public virtual void Clear()
        {
            _data = new List<double>();
            _timeStamps = new List<DateTime>();
            _filteredData = null;
            _filteredTimeStamps = null;
        }

        public virtual uint Dimension()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public virtual uint DataPointsCount(uint valueIndex)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public virtual IEnumerable<double> TimeOffsets()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public virtual IEnumerable<DateTime> TimeStamps()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public virtual IEnumerable<double> Values()
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public virtual double Value(uint itemIndex)
        {
            if (itemIndex >= Length)
            {
                return double.NaN;
            }
            // When a filter is active, indices refer to the filtered values and their time stamps.
            if (_filteredData != null)
            {
                return _filteredData[(int)itemIndex];
            }
            return _data[(int)itemIndex];
        }

        /// <summary>
        /// The series has one dimension, so seriesIndex is ignored.
        /// </summary>
        public virtual double Value(uint seriesIndex, uint itemIndex)
        {
            return Value(itemIndex);
        }

        /// <summary>
        /// Example: stamps at t, t+1.5 s and t+4 s give offsets 0, 1.5 and 4. With a filter that
        /// dropped the first value, filtered index 0 maps to t+1.5 s and still yields 1.5.
        /// </summary>
        public virtual double TimeOffset(uint dataPointIndex)
        {
            // Seconds since the first time stamp of the whole series. This throws on an empty series.
            return TimeStamp(dataPointIndex).Subtract(_timeStamps[0]).TotalSeconds;
        }

        /// <summary>
        /// Unlike Value there is no range check, so an index past the end throws from the list
        /// indexer.
        /// </summary>
        public virtual DateTime TimeStamp(uint dataPointIndex)
        {
            return (_filteredTimeStamps ?? _timeStamps)[(int)dataPointIndex];
        }

        public uint Length
        {
            get
            {
                if (_filteredData != null)
                {
                    return (uint)_filteredData.Count;
                }
                return (uint)_data.Count;
            }
        }

        public virtual Type OriginalDataType()
        {
            throw new InvalidOperationException("The method or operation is not implemented.");
        }

        /// <summary>
        /// filter must not be null. Both passes apply ShouldAdd to the unfiltered values in order.
        /// Example: for data [1, +∞, 3] under a default filter, the values become [1, 3] and the
        /// stamps are those of indices 0 and 2. Applying again recomputes from the full data rather
        /// than stacking filters.
        /// </summary>
        public virtual void ApplyFilter(TimeSeriesFilter filter)
        {
            _filter = filter;
            _filteredData = _filter.ApplyFilter(_data);
            _filteredTimeStamps = _timeStamps.Where((stamp, index) => _filter.ShouldAdd(_data[index])).ToList();
        }

        /// <summary>
        /// Indices refer to the full unfiltered data again.
        /// </summary>
        public virtual void RemoveFilter()
        {
            _filter = null;
            _filteredData = null;
            _filteredTimeStamps = null;
        }

        public virtual void Append(object newData, double excitationWavelength)
        {
            throw new NotImplementedException("The method or operation is not implemented.");
        }

        public virtual uint GetMaximumDimension()
        {
            return 1;
        }

        /// <summary>
        /// Returns the name directly followed by the unit text from NumberFormat.FormatUnit.
        /// </summary>
        public override string ToString()
        {
            return Name + NumberFormat.FormatUnit(this.Unit);
        }

        private string _name;
        private string _comment;
        private Unit _dataUnit;

        private List<double> _data;
        private List<double> _filteredData;
        private List<DateTime> _timeStamps;
        private List<DateTime> _filteredTimeStamps;
        private TimeSeriesFilter _filter;
    }
}
