using System;

namespace RalleLin.Statistics
{
    public class HistogramBucket
    {
        /// <summary>
        /// Bounds are swapped if given in reverse, so LowerBound never exceeds UpperBound at
        /// construction.
        /// </summary>
        public HistogramBucket(double lowerBound, double upperBound)
        {
            LowerBound = Math.Min(lowerBound, upperBound);
            UpperBound = Math.Max(lowerBound, upperBound);
            Count = 0;
        }

        /// <summary>
        /// Get or set the lower bound of the bucket.
        /// </summary>
        public double LowerBound { get; set; }

        /// <summary>
        /// Get or set the upper bound of the bucket.
        /// </summary>
        public double UpperBound { get; set; }

        /// <summary>
        /// Get the width of the bucket, it is the difference between UpperBound and LowerBound.
        /// </summary>
        public double Width
        {
            get
            {
                return UpperBound - LowerBound;
            }
        }

        /// <summary>
        /// Get the number of times that a data item was stored in this bucket.
        /// </summary>
        public uint Count { get; set; }

        /// <summary>
        /// Determine if the given item is contained in this bucket.
        /// Note that the range of the bucket is ]LowerBound, UpperBound].
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True if the value is contained in this bucket.</returns>
        public bool Contains(double value)
        {
            // The range is open below and closed above: a value equal to LowerBound belongs to the
            // bucket beneath.
            return (value > LowerBound) && (value <= UpperBound);
        }

        /// <summary>
        /// Compare the given value against this bucket.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>0 if value is contained, -1 if value is smaller/lower, +1 if value is bigger.</returns>
        public int Compare(double value)
        {
            // Returns -1 for values at or below LowerBound, matching the open lower edge; NaN
            // falls through every test and returns 0.
            if (value <= LowerBound)
            {
                return -1;
            }
            else if (value > UpperBound)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public override string ToString()
        {
            return string.Format("Histogram Bucket(range: ]{0}, {1}], count: {2}) ", LowerBound, UpperBound, Count);
        }
    }
}
