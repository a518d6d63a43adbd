/*
 * Accumulates a running mean, a sum of squared deviations, a minimum and a maximum over a stream
 * of values, taking one value per call with Welford's update. NaN and infinite inputs are counted
 * by UpdateNum but skipped for every statistic, so Length counts only accepted values.
 */
using System;
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using MarshalAsAttribute = System.Runtime.InteropServices.MarshalAsAttribute;

namespace DortaTo
{
    [PublicAPI]
    public class IncrementalMeanAndVariance
    {
        public IncrementalMeanAndVariance()
        {
            mean = 0;
            variance = 0;
            number = 0;
            numberInt = 0;
            // The extreme seeds make the first accepted value replace both bounds; GetMin and
            // GetMax return 0 until a value arrives, which hides these seeds.
            minValue = Double.MaxValue;
            maxValue = Double.MinValue;
            return;
        }

        public void UpdateMeanAndVariance(Double newValue)
        {
            updateNum = updateNum + 1;
            if (IsValidValue(newValue))
            {
                number = number + 1;
                numberInt = numberInt + 1;
                // Welford step: the values 2 then 4 give a mean of 2 then 3, and a deviation sum
                // of 0 then (4 - 3) * (4 - 2) = 2.
                var nCur = newValue - mean;
                mean = mean + nCur / number;
                variance = variance + (newValue - mean) * nCur;
                minValue = Math.Min(minValue, newValue);
                maxValue = Math.Max(maxValue, newValue);
            }
            return;
        }

        public UInt32 Length()
        {
            return numberInt;
        }

        public UInt32 UpdateNum()
        {
            return updateNum;
        }

        public Double GetMean()
        {
            return mean;
        }

        public Double GetVariance()
        {
            Double result; {
                Double count = number;
                if (count <= 1)
                {
                    result = 0;
                }
                else
                {
                    // Sample variance with an n - 1 divisor: for the values 2 and 4 it is 2 / 1 =
                    // 2. With fewer than two accepted values the result is 0.
                    result = variance / (count - 1);
                }
                return result;
            }
        }

        public Double GetMin()
        {
            return number < 1 ? 0 : minValue;
        }

        public Double GetMax()
        {
            return number < 1 ? 0 : maxValue;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private Boolean IsValidValue(Double val)
        {
            return !Double.IsInfinity(val) && !Double.IsNaN(val);
        }

        private Double mean,
            variance,
            number,
            minValue,
            maxValue;
        private UInt32 numberInt,
            updateNum;
    }
}
