/*
 * Offers static helpers over the span data[start, stop) of single-precision values.
 * CalculateMinMax finds a minimum and maximum over valid entries and can clamp them to filter
 * limits. CalculateMedian sorts a copy of the span and takes the middle. Private wrappers forward
 * pointer-based min/max work and the processor count query to ModuleFunctions.
 */
using System;
using System.Runtime.InteropServices;
using MarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;

namespace DortaTo
{
    // Abstract class provides convenient statistical calculating options. These return doubles because
    // operations need to take place to filter invalid values prior to returning the value.
    // Therefore, library users don't have to do this themselves.
    public abstract class Statistics
    {
        public static MinAndMaxValue CalculateMinMax(
            System.Collections.Generic.IList<Single> data,
            Int32 start,
            Int32 stop,
            [MarshalAs(UnmanagedType.U1)] Boolean minFilterOn,
            Double filterMin,
            [MarshalAs(UnmanagedType.U1)] Boolean maxFilterOn,
            Double filterMax)
        {
            if (null == data)
            {
                throw new ArgumentNullException("data", "Cannot calculate the minimum and maximum " + "value of a null data set.");
            }
            MinAndMaxValue result;
            result = default( MinAndMaxValue);
            // Advances start past leading values that ModuleFunctions.IsValidValue rejects;
            // data[start] is read first, so start must be a valid index.
            if (!ModuleFunctions.IsValidValue(data[start]))
            {
                while (start < stop)
                {
                    start = start + 1;
                    if (start < stop && ModuleFunctions.IsValidValue(data[start]))
                    {
                        break;
                    }
                }
            }
            // No valid value was found in the span: both results are NaN and the filters are not
            // applied.
            if (start == stop)
            {
                result.min = Double.NaN;
                result.max = Double.NaN;
                return result;
            }
            var min = data[start];
            var max = min;
            // Entries that fail IsValidValue after the first valid one are skipped inside the
            // loop; for {3, 1, 5} over [0, 3) the result is min 1 and max 5.
            var index = start + 1;
            if (index < stop)
            {
                do
                {
                    if (ModuleFunctions.IsValidValue(data[index]))
                    {
                        min = Math.Min(min, data[index]);
                        max = Math.Max(max, data[index]);
                    }
                    index = index + 1;
                } while (index < stop);
            }
            // The filters clamp rather than discard: with filterMax 4, a maximum of 5 becomes 4.
            // The filter limits are cast to Single.
            if (maxFilterOn && max > filterMax)
            {
                max = (Single)filterMax;
            }
            if (minFilterOn && min < filterMin)
            {
                min = (Single)filterMin;
            }
            result.min = min;
            result.max = max;
            return result;
        }

        public static MinAndMaxValue CalculateMinMax(
            System.Collections.Generic.IList<Single> data,
            Int32 start,
            Int32 stop)
        {
            // Both filter flags are false here, so the 0 limits are never used.
            return CalculateMinMax(
                data,
                start,
                stop,
                false,
                0,
                false,
                0);
        }

        public static Double CalculateMedian(
            System.Collections.Generic.IList<Single> data, Int32 start, Int32 stop)
        {
            if (null == data)
            {
                throw new ArgumentNullException("Null array passed to " + "Statistics." + "CalculateMedian.");
            }
            if (stop >= start && start >= 0 && stop >= 0)
            {
                // Sorting a copy leaves the caller's list in its original order.
                var dataCopy = new Single[stop - start];
                Int32 baseIndex = start,
                       workingIndex = 0; {
                    var count = stop - start;
                    while (workingIndex < count)
                    {
                        var d = (data[workingIndex + baseIndex]);
                        dataCopy[workingIndex] = d;
                        workingIndex += 1;
                    }
                }
                Array.Sort(dataCopy);
                var length = dataCopy.Length;
                var midPoint = length / 2;
                // An even count averages the two middle values in Double: {4, 1, 3, 2} sorts to
                // {1, 2, 3, 4} and gives (2 + 3) * 0.5 = 2.5. An odd count returns the middle
                // value.
                return (length % 2 == 0) ?
                    ((Double)dataCopy[midPoint - 1] + dataCopy[midPoint]) * 0.5 :
                    dataCopy[midPoint];
            }
            throw new ArgumentException("Illegal start or stop index passed to " + "Statistics." + "CalculateMedian.");
        }

        private static unsafe void P_CalcMinMax(
            Double* pdata,
            Int32 start,
            Int32 stop,
            Double* min,
            Double* max)
        {
            // The data pointer and index bounds are passed through unchanged, and min and max are
            // passed as output locations.
            ModuleFunctions.P_CalcMinMax_c_double(
                pdata,
                start,
                stop,
                min,
                max);
        }

        private static unsafe void P_CalcMinMax(
            Single* pdata,
            Int32 start,
            Int32 stop,
            Single* min,
            Single* max)
        {
            ModuleFunctions.P_CalcMinMax_c_single(
                pdata,
                start,
                stop,
                min,
                max);
        }

        private static Int32 GetThreadNum()
        {
            // Caps the thread count at 32: a report of 48 processors gives 32, and a report of 8
            // gives 8. The processor count is queried a second time when it is 32 or less.
            return (ModuleFunctions.omp_get_num_procs() > 32) ? 32 : ModuleFunctions.omp_get_num_procs();
        }

        public Statistics()
        {
        }
    }
}
