/*
 * Records several doubles per time step. Each Append stores one update with up to maxParameterNum
 * values, and reads address a value by its position within an update and by the update's index.
 * Every access to the update list happens under a private lock. Because Monitor locks are
 * reentrant, methods such as DataPointsCount can read Length while already holding it. Updates may
 * hold different numbers of values, so GetMaximumDimension scans for the largest, while Dimension
 * returns the configured maximum.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.LongTermTracking
{
    /// <summary>
    /// A time series object that can track multiple data values per time step.
    /// </summary>
    public class TimeSeriesArray : AbstractTimeSeries
    {
        private struct TimeSeriesArrayUpdate
        {
            public double[] Values;
            public uint ValueNum;

            /// <summary>
            /// ValueNum always equals Values.Length; keeping it lets readers recognise a short
            /// update.
            /// </summary>
            public TimeSeriesArrayUpdate(uint size)
            {
                ValueNum = size;
                Values = new double[(int)size];
            }
        }

        public TimeSeriesArray(Type type, TimeSeriesGroup group, uint maxParameterNum)
            : base(type, group)
        {
            _data = new List<TimeSeriesArrayUpdate>();
            _parameterNum = maxParameterNum;
        }

        /// <summary>
        /// The list is swapped under the same lock that every reader and Append use.
        /// </summary>
        public override void Clear()
        {
            try
            {
                Lock();
                _data = new List<TimeSeriesArrayUpdate>();
            }
            finally
            {
                Unlock();
            }
        }

        public override uint Dimension()
        {
            return _parameterNum;
        }

        /// <summary>
        /// Here valueIndex selects an update, and the result is how many values that update holds.
        /// An out-of-range index is logged as a warning and yields 0.
        /// </summary>
        public override uint DataPointsCount(uint valueIndex)
        {
            if (_data == null)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, "Failed to update the time series array, the data is null");
                return 0;
            }

            try
            {
                Lock();
                if (valueIndex >= Length)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Warning, string.Format("Attempted to retrieve value with index {0} in TimeSeriesArray with length {1}.", valueIndex, _data.Count));
                    return 0;
                }
                return _data[(int)valueIndex].ValueNum;
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Returns the first value of the given update.
        /// </summary>
        public override double Value(uint updateIndex)
        {
            return Value(0u, updateIndex);
        }

        /// <summary>
        /// Returns NaN for an update index past the end or for a value index beyond that update's
        /// count. Example: if update 4 holds two values, Value(1, 4) returns the second value and
        /// Value(2, 4) returns NaN.
        /// </summary>
        public override double Value(uint valueIndex, uint updateIndex)
        {
            if (updateIndex >= Length)
            {
                return double.NaN;
            }

            try
            {
                Lock();
                TimeSeriesArrayUpdate update = _data[(int)updateIndex];
                if (valueIndex >= update.ValueNum)
                {
                    return double.NaN;
                }
                return update.Values[(int)valueIndex];
            }
            finally
            {
                Unlock();
            }
        }

        public override uint Length
        {
            get
            {
                try
                {
                    Lock();
                    return (uint)_data.Count;
                }
                finally
                {
                    Unlock();
                }
            }
        }

        /// <summary>
        /// Values are converted outside the lock, and only the add is locked. Example: with
        /// maxParameterNum 3, a five-element array stores its first three values, and a two-element
        /// array stores an update of two. A slot whose element is null or of an unlisted type, such
        /// as Int64, stays 0. A value whose unit cannot be converted keeps its number without
        /// changing the series unit.
        /// </summary>
        public override void Append(object newData, double excitationWavelength)
        {
            object[] multiDimensionalData = newData as object[];

            if (multiDimensionalData == null)
            {
                return; //We could throw an exception here, but the time series is only wasting data if we just ignore the data collected.
            }

            uint maxCount = Math.Min((uint)multiDimensionalData.Length, _parameterNum);

            TimeSeriesArrayUpdate newUpdate = new TimeSeriesArrayUpdate(maxCount);
            for (uint j = 0; j < maxCount; ++j)
            {
                if (multiDimensionalData[j] is PhysicalValue)
                {
                    PhysicalValue pval = (PhysicalValue)multiDimensionalData[j];
                    if (this.Unit != null && pval.unit != null)
                    {
                        if (pval.unit.CanConvertTo(this.Unit))
                        {
                            newUpdate.Values[j] = this.Unit.ConvertValueTo(pval, excitationWavelength).value;
                        }
                        else
                        {
                            newUpdate.Values[j] = pval.value;
                        }
                    }
                    else
                    {
                        newUpdate.Values[j] = pval.value;
                    }
                }
                else if (multiDimensionalData[j] is Double)
                {
                    newUpdate.Values[j] = (Double)multiDimensionalData[j];
                }
                else if (multiDimensionalData[j] is Single)
                {
                    newUpdate.Values[j] = (Single)multiDimensionalData[j];
                }
                else if (multiDimensionalData[j] is Int32)
                {
                    newUpdate.Values[j] = Convert.ToInt32(multiDimensionalData[j]);
                }
                else if (multiDimensionalData[j] is UInt32)
                {
                    newUpdate.Values[j] = Convert.ToUInt32(multiDimensionalData[j]);
                }
                else if (multiDimensionalData[j] is bool)
                {
                    if ((bool)multiDimensionalData[j])
                    {
                        newUpdate.Values[j] = TrueAsDouble;
                    }
                    else
                    {
                        newUpdate.Values[j] = FalseAsDouble;
                    }
                }
                else if (multiDimensionalData[j] is Enum)
                {
                    Enum enumType = multiDimensionalData[j] as Enum;
                    TypeCode typeCode = enumType.GetTypeCode();
                    object convertedValue = Convert.ChangeType(enumType, typeCode);
                    // Enum values are stored through their underlying value converted to double.
                    newUpdate.Values[j] = Convert.ToDouble(convertedValue);
                }
            }


            try
            {
                Lock();
                _data.Add(newUpdate);
            }
            finally
            {
                Unlock();
            }
        }

        /// <summary>
        /// Example: updates holding 2, 3 and 1 values give 3; an empty series reports 1.
        /// </summary>
        public override uint GetMaximumDimension()
        {
            try
            {
                Lock();
                if (_data.Count == 0)
                {
                    return 1;
                }
                uint size = _data[0].ValueNum;
                foreach (TimeSeriesArrayUpdate update in _data)
                {
                    size = Math.Max(size, update.ValueNum);
                }
                return size;
            }
            finally
            {
                Unlock();
            }
        }

        public override void ApplyFilter(TimeSeriesFilter filter)
        {
            _filter = filter;
        }

        public override void RemoveFilter()
        {
            _filter = null;
        }
        
        /// <summary>
        /// Every caller pairs Lock with Unlock in try/finally, so an exception cannot leave
        /// _lockObject held.
        /// </summary>
        private void Lock()
        {
            System.Threading.Monitor.Enter(_lockObject);
        }

        private void Unlock()
        {
            System.Threading.Monitor.Exit(_lockObject);
        }

        private List<TimeSeriesArrayUpdate> _data;
        /// <summary>
        /// Upper bound on values per update, set at construction; Append truncates longer input to
        /// it.
        /// </summary>
        private uint _parameterNum;
        private object _lockObject = new object();
    }
}
