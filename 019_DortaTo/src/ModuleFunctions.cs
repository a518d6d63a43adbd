using System;

namespace DortaTo
{
    /// <summary>
    /// Module-level helpers behind the DataSet classes and Statistics: reading sampled data at a
    /// fractional index and finding the fractional index of a value in ascending data.
    /// </summary>
    internal static unsafe class ModuleFunctions
    {
        /// <summary>
        /// NaN and infinities are not valid data.
        /// </summary>
        public static bool IsValidValue(Double value)
        {
            return !Double.IsNaN(value) && !Double.IsInfinity(value);
        }

        /// <summary>
        /// Linear interpolation between the two samples around index; an index outside the data is
        /// clamped to the first or last sample.
        /// </summary>
        public static Double GetAtDoubleArray(Double index, Double* values, UInt32 length)
        {
            if (length == 0) return 0;
            if (index <= 0) return values[0];
            if (index >= length - 1u) return values[length - 1u];
            var low = (UInt32)index;
            var fraction = index - low;
            return fraction == 0 ? values[low] : values[low] + (values[low + 1] - values[low]) * fraction;
        }

        public static Double GetAtFloatArray(Double index, Single* values, UInt32 length)
        {
            if (length == 0) return 0;
            if (index <= 0) return values[0];
            if (index >= length - 1u) return values[length - 1u];
            var low = (UInt32)index;
            var fraction = index - low;
            return fraction == 0 ? values[low] : values[low] + (values[low + 1] - (Double)values[low]) * fraction;
        }

        /// <summary>
        /// Fractional index of value in ascending data, found by bisection and linear interpolation;
        /// a value below the first or above the last sample gives 0 or length - 1.
        /// </summary>
        public static Double TryGetIndexAtValueDoubleArray(Double value, Double* values, UInt32 length)
        {
            if (length == 0 || value <= values[0]) return 0;
            if (value >= values[length - 1u]) return length - 1u;
            UInt32 low = 0, high = length - 1u;
            while (high - low > 1)
            {
                var middle = (low + high) / 2;
                if (values[middle] > value) high = middle; else low = middle;
            }
            var step = values[high] - values[low];
            return step == 0 ? low : low + (value - values[low]) / step;
        }

        public static Double TryGetIndexAtValueFloatArray(Double value, Single* values, UInt32 length)
        {
            if (length == 0 || value <= values[0]) return 0;
            if (value >= values[length - 1u]) return length - 1u;
            UInt32 low = 0, high = length - 1u;
            while (high - low > 1)
            {
                var middle = (low + high) / 2;
                if (values[middle] > value) high = middle; else low = middle;
            }
            var step = values[high] - (Double)values[low];
            return step == 0 ? low : low + (value - values[low]) / step;
        }

        public static Double GetMaxValueDoubleArray(Double* values, UInt32 length)
        {
            var max = values[0];
            for (UInt32 i = 1; i < length; ++i) max = Math.Max(max, values[i]);
            return max;
        }

        public static Double GetMaxValueFloatArray(Single* values, UInt32 length)
        {
            var max = values[0];
            for (UInt32 i = 1; i < length; ++i) max = Math.Max(max, values[i]);
            return max;
        }

        /// <summary>
        /// Minimum and maximum of the valid values from start up to stop, excluding stop; NaN for
        /// both when there is none.
        /// </summary>
        public static void P_CalcMinMax_c_double(Double* data, Int32 start, Int32 stop, Double* min, Double* max)
        {
            *min = Double.NaN;
            *max = Double.NaN;
            for (var i = start; i < stop; ++i)
            {
                if (!IsValidValue(data[i])) continue;
                if (!(data[i] >= *min)) *min = data[i];
                if (!(data[i] <= *max)) *max = data[i];
            }
        }

        public static void P_CalcMinMax_c_single(Single* data, Int32 start, Int32 stop, Single* min, Single* max)
        {
            *min = Single.NaN;
            *max = Single.NaN;
            for (var i = start; i < stop; ++i)
            {
                if (!IsValidValue(data[i])) continue;
                if (!(data[i] >= *min)) *min = data[i];
                if (!(data[i] <= *max)) *max = data[i];
            }
        }

        public static Int32 omp_get_num_procs()
        {
            return Environment.ProcessorCount;
        }

        /// <summary>
        /// Throws when value lies outside the data, as DataSet_Index does.
        /// </summary>
        public static void CheckValueInRange(Double value, Double first, Double last, string caller)
        {
            if (value < first || value > last)
            {
                throw new ArgumentOutOfRangeException("value", value,
                    String.Format("An attempt was made to get the index of value: {0:F}. But the values run from {1:F} to {2:F} in " + caller + "::GetIndexAtValue", value, first, last));
            }
        }
    }
}
