/*
 * Common base for a single recorded series, holding its name, comment, unit and original data
 * type. Time information is not stored per series but read from the parent TimeSeriesGroup by
 * sample index, so every series in a group shares one time axis. Subclasses supply storage,
 * Length, Value, Append and filtering.
 */
using System;
using System.Collections.Generic;
using RalleLin.Formatting;

namespace RalleLin.LongTermTracking
{
    /// <summary>
    /// A data series class containing the data recorded w.r.t. a DateTime stamp or a double on elapsed seconds but not an absolute time.
    /// </summary>
    /// <remarks>All methods are assumed to be accessed in GUI thread.</remarks>
    public abstract class AbstractTimeSeries : ITimeSeries
    {
        #region Consts
        /// <summary>
        /// Numeric codes for booleans; BooleanTimeSeriesStatistics counts any value above 0.01 as
        /// true, so 1.0 and 0.0 fall on opposite sides.
        /// </summary>
        public static readonly double TrueAsDouble = 1.0;
        public static readonly double FalseAsDouble = 0.0;
        #endregion

        protected TimeSeriesFilter _filter;
        private Unit _dataUnit;
        private string _name;
        private string _comment;
        private TimeSeriesGroup _parent;
        private Type _originalDataType;

        protected AbstractTimeSeries(Type type, TimeSeriesGroup group)
        {
            _parent = group;
            _originalDataType = type;
            _name = string.Empty;
            _comment = string.Empty;
            _dataUnit = new NoUnit();
            _filter = null;
        }

        #region ITimeSeries Members

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Null assignments are ignored here and in Comment and Unit, and all three start
                // non-null, so these properties never return null.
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
        /// Default for one-dimensional series: seriesIndex is ignored and the call goes to
        /// Value(valueIndex); subclasses can override it.
        /// </summary>
        public virtual double Value(uint seriesIndex, uint valueIndex)
        {
            return Value(valueIndex);
        }


        public abstract void Clear();
        public abstract uint Dimension();
        public abstract uint DataPointsCount(uint valueIndex);



        public abstract double Value(uint valueIndex);
        /// <summary>
        /// Delegates to the parent group, so index i here refers to the same sample for every
        /// series in the group.
        /// </summary>
        public double TimeOffset(uint index)
        {
            return _parent.TimeOffset(index);
        }
        public DateTime TimeStamp(uint index)
        {
           return _parent.TimeStamp(index);
        }

        public abstract uint Length { get; }
        /// <summary>
        /// Builds a full array of Length entries on each call; TimeStamps and Values do the same.
        /// </summary>
        public IEnumerable<double> TimeOffsets()
        {
            double[] result = new double[Length];
            for(uint loop=0; loop < Length; loop++)
            {
                result[loop] = TimeOffset(loop);
            }
            return result;
        }
        public IEnumerable<DateTime> TimeStamps()
        {
            DateTime[] result = new DateTime[Length];
            for (uint loop = 0; loop < Length; loop++)
            {
                result[loop] = TimeStamp(loop);
            }
            return result;
        }
        
        public virtual IEnumerable<double> Values()
        {
            double[] result = new double[Length];
            for (uint loop = 0; loop < Length; loop++)
            {
                result[loop] = Value(loop);
            }
            return result;
        }


        #endregion

        public abstract void Append(object newData, double excitationWavelength);
        public abstract void ApplyFilter(TimeSeriesFilter filter);
        public abstract void RemoveFilter();

        /// <summary>
        /// Gives the name followed by the unit as formatted by NumberFormat.FormatUnit.
        /// </summary>
        public override string ToString()
        {
            return Name + NumberFormat.FormatUnit(Unit);
        }

        public virtual Type OriginalDataType() { return _originalDataType; }

        /// <summary>
        /// Plain series report a maximum of one dimension; the method is virtual so subclasses can
        /// report more.
        /// </summary>
        public virtual uint GetMaximumDimension()
        {
            return 1;
        }
    }
}
