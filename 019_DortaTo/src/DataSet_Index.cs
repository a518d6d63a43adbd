/*
 * Models a data set whose value at each index is the index itself, so no data is stored, only the
 * length. Values run from 0 to length - 1. GetIndexAtValue checks that range and returns its input
 * unchanged, and TryGetIndexAtValue clamps into it.
 */
using System;
using JetBrains.Annotations;

namespace DortaTo
{
    [PublicAPI]
    public class DataSet_Index : DataSet
    {
        private UInt32 m_length;

        public DataSet_Index(UInt32 length)
            : base()
        {
            m_length = length;
        }

        public virtual UInt32 Length()
        {
            return m_length;
        }

        public virtual Double GetAt(Double index)
        {
            // A fractional index passes through unchanged, so 2.5 gives 2.5; an empty set gives 0
            // for any index.
            return (m_length == 0) ? 0 : index;
        }

        public virtual Double GetAt(UInt32 index)
        {
            return GetAt((Double)index);
        }

        public virtual Double GetIndexAtValue(Double value)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value", value,
                    String.Format("An attempt was made to get the index of value: {0:F}. But the smallest " + "value is 0 in " + "DataSet_Index::" + "GetIndexAtValue", value));
            }
            // The bound m_length - 1u is unsigned, so an empty set makes it UInt32.MaxValue; for
            // length 5 the largest accepted value is 4.
            if (value > m_length - 1u)
            {
                throw new ArgumentOutOfRangeException("value", value,
                    String.Format("An attempt was made to get the index of value: {0:F}. But the " + "largest value is {1:F} in " + "DataSet_Index::" + "GetIndexAtValue", value,
                                  m_length - 1u));
            }
            return value;
        }

        public virtual Double TryGetIndexAtValue(Double value)
        {
            if (value < 0)
            {
                return 0;
            }
            else
            {
                // Clamps from above: with length 5, a value of 7.2 gives 4 and a value of 3.5
                // stays 3.5.
                var maxIndex = m_length - 1u;
                return (value < maxIndex) ? value : maxIndex;
            }
        }

        public virtual Double GetMinValue()
        {
            return 0;
        }

        public virtual Double GetMaxValue()
        {
            return m_length - 1u;
        }
    }
}
