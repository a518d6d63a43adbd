/*
 * Models length evenly spaced values from xMin to xMax, keeping only the endpoints and the count.
 * GetAt maps an index linearly to a value, and the two index lookups apply the inverse map. For
 * example, with min 0, max 10 and length 6, index 2 gives 4 and value 4 gives index 2. The strict
 * lookup throws outside the range, and the Try lookup clamps.
 */
using System;
using JetBrains.Annotations;

namespace DortaTo
{
    [PublicAPI]
    public class DataSet_MinMax : DataSet
    {
        private UInt32 m_length;

        private Double xMin;

        private Double xMax;

        public DataSet_MinMax(
            Double minValue, Double maxValue, UInt32 length)
            : base()
        {
            m_length = length;
            this.xMin = minValue;
            this.xMax = maxValue;
        }

        public virtual UInt32 Length()
        {
            return m_length;
        }

        public virtual Double GetAt(Double index)
        {
            var lower = xMin;
            // The span is split into length - 1 steps, so index 0 gives xMin and index length - 1
            // gives xMax; a fractional index lands between them.
            return ((xMax - lower) * index) / (m_length - 1u) + lower;
        }

        public virtual Double GetAt(UInt32 index)
        {
            return GetAt((Double)index);
        }

        public virtual Double GetIndexAtValue(
            Double value)
        {
            var lower = xMin;
            if (value < lower)
            {
                // A value below xMin by less than 0.01 snaps to index 0 instead of throwing; the
                // tolerance is absolute and is not scaled by the span.
                if (lower - value < 0.01)
                {
                    return 0;
                }
                throw new ArgumentOutOfRangeException("value", value,
                    String.Format("An attempt was made to get the index of value: {0:F}. But the smallest " + "value is {1:F} in " + "DataSet_MinMax::" + "GetIndexAtXValue", value,
                                  lower));
            }
            var upper = xMax;
            if (value > upper)
            {
                // The same absolute 0.01 tolerance applies above xMax, and such a value snaps to
                // the last index.
                if (value - upper < 0.01)
                {
                    return m_length - 1u;
                }
                throw new ArgumentOutOfRangeException("value", value,
                    String.Format("An attempt was made to get the index of value: {0:F}. But the " + "largest value is {1:F} in " + "DataSet_MinMax::" + "GetIndexAtXValue", value,
                                  upper));
            }
            return ((m_length - 1u) * (value - lower))
                   / (upper - lower);
        }

        public virtual Double TryGetIndexAtValue(
            Double value)
        {
            var lower = xMin;
            // Unlike GetIndexAtValue, a value out of range clamps to the first or last index, with
            // no tolerance and no exception.
            if (value < lower)
            {
                return 0;
            }
            var upper = xMax;
            if (value > upper)
            {
                return m_length - 1u;
            }
            return ((m_length - 1u) * (value - lower))
                   / (upper - lower);
        }

        public virtual Double GetMinValue()
        {
            return xMin;
        }

        public virtual Double GetMaxValue()
        {
            return xMax;
        }
    }
}
