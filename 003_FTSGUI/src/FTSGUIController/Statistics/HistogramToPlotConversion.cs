/*
 * Turns a histogram into an array of plot rectangles, one per bucket, in bucket order. Each
 * rectangle starts at the bucket's lower bound on the x axis, spans the bucket's width and rises
 * from 0 to its count. Every rectangle is filled dark blue.
 */
using System;
using System.Linq;
using LinePlot;

using System.Diagnostics.CodeAnalysis;
namespace FTSGUIController.Statistics
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1633:FileMustHaveHeader", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    internal class HistogramToPlotConversion
    {
        public HistogramToPlotConversion()
        {
        }

        public static RectangleShape[] CreatePlotData(RalleLin.Statistics.Histogram data)
        {
            // A null histogram, or one with no buckets, yields null rather than an empty array.
            if (null != data && 0 != data.NumberOfBuckets)
            {
                RectangleShape[] outData = new RectangleShape[data.NumberOfBuckets];
                System.Int32 i = 0;
                foreach (RalleLin.Statistics.HistogramBucket bucket in data.Buckets())
                {
                    // The count passes through float before widening to double, so it carries
                    // single precision.
                    System.Double bucketValue = (float)((double)bucket.Count);
                    RectangleShape rectangle = new RectangleShape(bucket.LowerBound, 0, bucket.Width, bucketValue);
                    rectangle.BackgroundColor = System.Drawing.Color.DarkBlue;
                    outData[i] = rectangle;
                    i++;
                }

                return outData;
            }

            return null;
        }
    }
}
