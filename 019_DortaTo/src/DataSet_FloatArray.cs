/*
 * Exposes a caller-supplied unmanaged buffer of floats as a DataSet, returning each value widened
 * to Double. The constructor keeps the pointer and count without copying, and each read goes
 * through that pointer. Fractional lookups and value-to-index searches go to the float variants in
 * ModuleFunctions, while GetAt(UInt32) and GetMinValue read the buffer directly. Every pointer
 * read is followed by GC.KeepAlive(this), so the instance stays reachable until the read
 * completes.
 */
using System;
using String = System.String;

namespace DortaTo
{
    public sealed unsafe class DataSet_FloatArray : DataSet
    {
        private UInt32 m_length;

        private unsafe Single* Values;

        /// <summary>
        /// The buffer must hold at least length floats and outlive this object; this class never
        /// releases it.
        /// </summary>
        public unsafe DataSet_FloatArray(Single* data, UInt32 length)
            : base()
        {
            m_length = length;
            Values = data;
        }

        public UInt32 Length()
        {
            return m_length;
        }

        public unsafe Double GetAt(Double index)
        {
            var result = ModuleFunctions.GetAtFloatArray(index, Values, m_length);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe Double GetAt(UInt32 index)
        {
            // There is no bounds check: index must be below Length(). The Single read is widened
            // to Double on return.
            var result = Values[index];
            GC.KeepAlive(this);
            return result;
        }

        public unsafe Double GetIndexAtValue(Double value)
        {
            // The first and last elements are the bounds passed to the check; an empty buffer
            // passes 0 and 0 and reads nothing.
            ModuleFunctions.CheckValueInRange(value, m_length == 0 ? 0 : Values[0], m_length == 0 ? 0 : Values[m_length - 1u], "DataSet_FloatArray");
            return TryGetIndexAtValue(value);
        }

        public unsafe Double TryGetIndexAtValue(Double value)
        {
            var result = ModuleFunctions.TryGetIndexAtValueFloatArray(value, Values, m_length);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns the smallest element, and 0 for an empty buffer.
        /// </summary>
        public unsafe Double GetMinValue()
        {
            Double result; {
                UInt32 length = m_length;
                Single* values = Values;
                if (length == 0)
                {
                    result = 0;
                }
                else
                {
                    result = *values;
                    // The comparison is done in Single, and only the result is widened: for [3, 1,
                    // 2] the result goes 3, then 1.
                    for (UInt32 i = 1; i < length; i++)
                    {
                        if (values[i] < result)
                        {
                            result = values[i];
                        }
                    }
                }
                GC.KeepAlive(this);
                return result;
            }
        }

        public unsafe Double GetMaxValue()
        {
            Double result; {
                UInt32 length = m_length;
                Single* values = Values;
                if (length == 0)
                {
                    result = 0;
                }
                else
                {
                    result = ModuleFunctions.GetMaxValueFloatArray(values, length);
                }
                GC.KeepAlive(this);
                return result;
            }
        }
    }
}
