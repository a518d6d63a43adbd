/*
 * Feeds each added value into an IncrementalMeanAndVariance accumulator and reads the update
 * count, mean and variance back from it to build a text summary. ToString joins the count, the
 * mean and the standard deviation (the square root of the variance) into three labelled lines. The
 * mean's precision is derived from the sizes of both the mean and the standard deviation. When
 * unit is null both numbers are formatted with NoUnit; for units that cannot take an SI prefix,
 * only the first string of the separate-unit result is kept.
 */
using System;
using DortaTo;
using RalleLin.Formatting;

namespace RalleLin.LongTermTracking
{
    internal sealed class GeneralTimeSeriesStatistics : TimeSeriesStatistics
    {
        private IncrementalMeanAndVariance statistics;
        /// <summary>
        /// May be null, in which case both formatting methods substitute NoUnit.
        /// </summary>
        private Unit unit;

        public GeneralTimeSeriesStatistics(Unit unit)
        {
            statistics = new IncrementalMeanAndVariance();
            this.unit = unit;
        }

        public override uint NumberOfUpdates
        {
            get
            {
                return statistics.UpdateNum();
            }
        }

        public override void AddValue(double newValue)
        {
            statistics.UpdateMeanAndVariance(newValue);
        }

        public override string ToString()
        {
            string length = FormatValueNum();
            string mean = FormatMeanValue();
            string stdev = FormatStandardDeviation();
            return "Length: " + length + "\n Mean: " + mean + "\n Stdev: " + stdev;
        }

        private string FormatValueNum()
        {
            return TimeSeriesStatistics.FormatIntegerValue(statistics.UpdateNum());
        }

        /// <summary>
        /// Here std holds the mean and var holds the standard deviation. Example: a mean of 1234.5
        /// and a deviation of 0.05 give varExp -1.30, offset 2 - (-2) = 4, stdExp 3.09, and
        /// precision 4 + 4 = 8. A deviation of 1000 or more would make the offset negative, so any
        /// deviation of 100 or more forces the offset to 0. A mean within Single.Epsilon of zero
        /// keeps precision 2. A zero deviation leaves varExp at 0, so the offset is 2.
        /// </summary>
        private string FormatMeanValue()
        {
            double std = statistics.GetMean();
            double var = Math.Sqrt(statistics.GetVariance());
            double varExp = 0;
            int precision = 2;
            if (Math.Abs(var) > Single.Epsilon)
            {
                varExp = Math.Log10(Math.Abs(var));
            }
            if (Math.Abs(std) > Single.Epsilon)
            {
                double stdExp = Math.Log10(Math.Abs(std));
                int offset = 2 - (int)Math.Floor(varExp);
                if (Math.Abs(var) >= 100)
                {
                    offset = 0;
                }
                precision = (int)Math.Ceiling(stdExp) + offset;
            }
            if (null == unit)
            {
                return NumberFormat.FormatValue(statistics.GetMean(), new NoUnit(), precision);
            }
            if (unit.CanUseSIPrefix())
            {
                return NumberFormat.FormatValue(statistics.GetMean(), unit, precision);
            }
            return NumberFormat.FormatValueSeparateUnit(statistics.GetMean(), unit, precision)[0];
        }

        private string FormatStandardDeviation()
        {
            double std = Math.Sqrt(statistics.GetVariance());
            if (null == unit)
            {
                return NumberFormat.FormatValue(std, new NoUnit());
            }
            if (unit.CanUseSIPrefix())
            {
                return NumberFormat.FormatValue(std, unit);
            }
            return NumberFormat.FormatValueSeparateUnit(std, unit)[0];
        }
    }
}
