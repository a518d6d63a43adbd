using System;
using System.Collections;
using System.Collections.Generic;
using DortaTo;

namespace RalleLin.Statistics
{
    /// <summary>
    /// Represents a collection of buckets which group doubles by their values.
    /// </summary>
    public class Histogram
    {
        /// <summary>
        /// Internal data structure to store buckets.
        /// </summary>
        private List<HistogramBucket> _buckets;

        /// <summary>
        /// Number of insert operations with special values like NaN.
        /// </summary>
        private uint _specialValueCount_NaN;

        /// <summary>
        /// Number of insert operations with positive infinity.
        /// </summary>
        private uint _specialValueCount_PositiveInfinity;

        /// <summary>
        /// Number of insert operations with negative infinity.
        /// </summary>
        private uint _specialValueCount_NegativeInfinity;

        /// <summary>
        /// Create an empty histogram, to which data can be added via the AddData method.
        /// </summary>
        public Histogram()
        {
            // The first finite value given to AddData creates the first bucket.
            _buckets = new List<HistogramBucket>();
        }

        /// <summary>
        /// Create a histgram from the given data.
        /// The data are sorted into buckets according to the given nBuckets parameter. 
        /// </summary>        
        /// <param name="data">The data that shall be sorted into buckets.</param>
        /// <param name="nBuckets">Number of buckets that shall be used in the described interval.</param>
        /// <exception cref="ArgumentNullException">If parameter data is null.</exception>
        public Histogram(IEnumerable<double> data, uint nBuckets)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "Cannot construct a Histogram with null data.");
            }
    
            // Bucket bounds come from the data's finite min and max, so data is enumerated twice.
            this.CreateBuckets(data, nBuckets);
            this.SortDataIntoBuckets(data);
        }

        /// <summary>
        /// Create a histgram from the given data.
        /// The data are sorted into buckets according to the given nBuckets parameter. 
        /// </summary>        
        /// <param name="data">The data that shall be sorted into buckets.</param>
        /// <param name="nBuckets">Number of buckets that shall be used in the described interval.</param>
        /// <param name="lowerBound">Lower bound of the described interval of the histogram.</param>
        /// <param name="upperBound">Upper bound of the described interval of the histogram.</param>
        /// <exception cref="ArgumentNullException">If parameter data is null.</exception>
        public Histogram(IEnumerable<double> data, uint nBuckets, double lowerBound, double upperBound)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "Cannot construct a Histogram with null data.");
            }

            // Values outside the given bounds are not added here; SortDataIntoBuckets only uses
            // existing buckets, so they are dropped from DataCount.
            CreateBuckets(nBuckets, lowerBound, upperBound);

            SortDataIntoBuckets(data);
        }

        /// <summary>
        /// Access all buckets of the histogram.
        /// </summary>
        /// <returns>A collection of all histogram buckets.</returns>
        public IEnumerable Buckets()
        {
            return _buckets;
        }

        /// <summary>
        /// Get the number of buckets in this histogram.
        /// </summary>
        public uint NumberOfBuckets
        {
            get
            {
                return (uint)_buckets.Count;
            }
        }

        /// <summary>
        /// Count the number of data items stored in this histogram.
        /// </summary>
        public uint DataCount
        {
            get
            {
                uint count = 0;
                foreach (HistogramBucket bucket in _buckets)
                {
                    count += bucket.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Count the number of data items inserted to this histogram.
        /// This includes special values such as NaN, NegativeInfinity, and
        /// PositiveInfinity.
        /// </summary>
        public uint NumberOfInserts
        {
            get
            {
                // Special values are counted separately and never stored in buckets.
                return this.DataCount + _specialValueCount_NaN + _specialValueCount_PositiveInfinity + _specialValueCount_NegativeInfinity;
            }
        }

        /// <summary>
        /// Lowest bound of the described data interval.
        /// </summary>
        public double LowerBound
        {
            get
            {
                // Throws when there are no buckets.
                return _buckets[0].LowerBound;
            }
        }

        /// <summary>
        /// Highest bound of the described data interval.
        /// </summary>
        public double UpperBound
        {
            get
            {
                return _buckets[_buckets.Count - 1].UpperBound;
            }
        }

        /// <summary>
        /// Get number of stored NaN values.
        /// </summary>
        public uint NumberOfNotANumbers
        {
            get
            {
                return _specialValueCount_NaN;
            }
        }

        /// <summary>
        /// Get number of stored PositiveInfinity values.
        /// </summary>
        public uint NumberOfNotPositiveInfinites
        {
            get
            {
                return _specialValueCount_PositiveInfinity;
            }
        }

        /// <summary>
        /// Get number of stored NegativeInfinity values.
        /// </summary>
        public uint NumberOfNotNegativeInfinites
        {
            get
            {
                return _specialValueCount_NegativeInfinity;
            }
        }

        /// <summary>
        /// Access a particular bucket with its bounds and the number of data stored in it.
        /// </summary>
        /// <param name="bucketIndex">Index of the requested bucket.</param>
        /// <returns>The bucket with the given index.</returns>
        public HistogramBucket Bucket(int bucketIndex)
        {
            // Comparing the int against the uint property promotes both to long, so a negative
            // index still fails the first check.
            if (bucketIndex < 0 || bucketIndex >= NumberOfBuckets)
            {
                throw new ArgumentException("Invalid bucket index", "bucketIndex");
            }

            return _buckets[bucketIndex];
        }

        /// <summary>
        /// Access a particular bucket with its bounds, and the number of data stored in it.
        /// </summary>
        /// <param name="bucketIndex">Index of the requested bucket.</param>
        /// <returns></returns>
        public HistogramBucket Bucket(uint bucketIndex)
        {
            return Bucket((int)bucketIndex);
        }

        /// <summary>
        /// Add more data to the buckets stored in this histogram.
        /// </summary>
        /// <param name="value"></param>
        public void AddData(double value)
        {
            if (NumberOfBuckets == 0)
            {
                // The first finite value gets one bucket of its own, as the constructor from data
                // makes for data of one value; special values are only counted.
                if (!this.CheckForSpecialValue(value))
                {
                    this.CreateBuckets(new[] { value }, 1);
                    this.InsertValueIntoBucket(0);
                }
                return;
            }

            // check for infinites or NaNs
            if (this.CheckForSpecialValue(value))
            {
                return;
            }

            // Out-of-range values grow the histogram by one bucket at the mean width, aligned on
            // the width grid. Example: LowerBound 0, width 2, value -5 gives ceil(2.5)=3, so the
            // bucket is [-6,-4], leaving a gap down to 0.
            if (value < this.LowerBound)
            {
                double bucketWidth = this.GetBucketWidth();
                double bucketsNeeded = Math.Ceiling((this.LowerBound - value) / bucketWidth);
                double bucketStart = this.LowerBound - bucketsNeeded * bucketWidth;
                HistogramBucket newBucket = new HistogramBucket(bucketStart, bucketStart + bucketWidth);
                newBucket.Count = 1;
                _buckets.Insert(0, newBucket);
            }
            else if (value > this.UpperBound)
            {
                double bucketWidth = this.GetBucketWidth();
                double bucketsNeeded = Math.Ceiling((value - this.UpperBound) / bucketWidth);
                double bucketEnd = this.UpperBound + bucketsNeeded * bucketWidth;
                HistogramBucket newBucket = new HistogramBucket(bucketEnd - bucketWidth, bucketEnd);
                newBucket.Count = 1;
                _buckets.Add(newBucket);
            }
            else
            {
                // A value inside the span that falls into no bucket, such as in a gap left by
                // earlier growth, gets a new bucket of its own.
                if (!AddIntoExistingBucket(value))
                {
                    CreateNewBucketForValue(value);
                }
            }
        }

        /// <summary>
        /// Create the buckets and calculate their borders based on the given data.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="nBuckets"></param>
        private void CreateBuckets(IEnumerable<double> data, uint nBuckets)
        {
            // Starting from MaxValue and MinValue means that with no finite values the range stays
            // inverted and buckets are built from those extremes.
            double minValue = double.MaxValue;
            double maxValue = double.MinValue;

            foreach (double value in data)
            {
                if (!double.IsInfinity(value) && !double.IsNaN(value))
                {
                    minValue = Math.Min(minValue, value);
                    maxValue = Math.Max(maxValue, value);
                }
            }

            // Special case if all values of data are equal, there are additional checks if the value of maxValue is
            // in the single bucket. But this way it would not be necessary because there would be no other bucket.
            if (Math.Abs(maxValue - minValue) < double.Epsilon)
            {
                maxValue = minValue + 1; 
            }
            
                  CreateBuckets(nBuckets, minValue, maxValue);
        }

        /// <summary>
        /// Create the buckets and calculate their borders based on the given data.
        /// </summary>
        /// <param name="nBuckets"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        private void CreateBuckets(uint nBuckets, double minValue, double maxValue)
        {
            _buckets = new List<HistogramBucket>();

            // Create the buckets and calculate their borders.
            for (uint i = 0; i < nBuckets; i++)
            {
                // Both bounds come from the same formula, so neighbouring buckets share edges
                // exactly. Example: min 0, max 10, 4 buckets gives 0, 2.5, 5, 7.5, 10.
                double bucketStart = minValue + i * (maxValue - minValue) / nBuckets;
                double bucketEnd = minValue + (i + 1) * (maxValue - minValue) / nBuckets;

                HistogramBucket bucket = new HistogramBucket(bucketStart, bucketEnd);
                _buckets.Add(bucket);
            }
        }

        /// <summary>
        /// Sort the data into the existing buckets.
        /// </summary>
        /// <param name="data"></param>
        private void SortDataIntoBuckets(IEnumerable<double> data)
        {
            if (this.NumberOfBuckets == 0)
            {
                return;
            }

            // Go through all values and sort them into their respective buckets.
            foreach (double value in data)
            {
                // Check whether or not infinity number or NaNs are contained in the data.
                if (CheckForSpecialValue(value))
                {
                    continue;
                }

                // Values that fit no bucket are dropped silently and only counted through their
                // absence from DataCount.
                AddIntoExistingBucket(value);
            }
        }

        /// <summary>
        /// Get the current bucket width of the histogram.
        /// </summary>
        /// <returns>The current bucket width of the histogram.</returns>
        private double GetBucketWidth()
        {
            // The mean width is used because buckets added later need not match the original width
            // exactly.
            IncrementalMeanAndVariance bucketWidth = new IncrementalMeanAndVariance();

            foreach (HistogramBucket bucket in _buckets)
            {
                bucketWidth.UpdateMeanAndVariance(bucket.Width);
            }

            return bucketWidth.GetMean();
        }

        /// <summary>
        /// Find the existing bucket for the given value and insert it there.
        /// The bucket is chosen via its LowerBound and UpperBound properties.
        /// The range of the buckets is as follows: ]LowerBound, UpperBound]
        /// </summary>
        /// <param name="value">The value which shall be added to an existing bucket.</param>
        /// <returns>False if no bucket fits to the value, else true.</returns>
        private bool AddIntoExistingBucket(double value)
        {
            // The lowest edge is excluded by the ]low, high] rule, so values equal to LowerBound
            // within float.Epsilon go to the first bucket.
            if (Math.Abs(LowerBound - value) < float.Epsilon)
            {
                InsertValueIntoBucket(0);
                return true;
            }

            // A single bucket either holds the value or the value is logged as an error and
            // reported unplaced.
            if (1 == NumberOfBuckets)
            {
                if (_buckets[0].Compare(value) == 0)
                {
                    InsertValueIntoBucket(0);
                    return true;
                }
                else
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to sort a new data point into the only existing bucket. New value: " + value + " existing bucket: " + _buckets[0]);
                    return false;
                }
            }

            foreach (HistogramBucket bucket in _buckets)
            {
                // See if value is in the bucket.
                if (bucket.Compare(value) == 0)
                {
                    InsertValueIntoBucket(bucket);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a new bucket to the given value and inserts it into the buckets at the right position.
        /// </summary>
        /// <param name="value"></param>
        private void CreateNewBucketForValue(double value)
        {
            double bucketWidth = this.GetBucketWidth();
            int lowIndexForBucket = 0;
            // Skips buckets lying entirely above the value; Compare > 0 means the value is above
            // the bucket, so this stops at the first bucket not below the value.
            for (; lowIndexForBucket < _buckets.Count && _buckets[lowIndexForBucket].Compare(value) > 0; lowIndexForBucket++);

            // When the value is above every bucket the index equals Count and this access throws
            // before the append branch is reached.
            if (_buckets[lowIndexForBucket].Compare(value) == 0)
            {
                throw new ArgumentException("There is already a bucket for the given value: " + value +  "( " + _buckets[lowIndexForBucket] + " a new bucket cannot be created. ");
            }

            if (lowIndexForBucket == 0)
            {
                double bucketsNeeded = Math.Ceiling((LowerBound - value) / bucketWidth);
                double bucketStart = LowerBound - bucketsNeeded * bucketWidth;
                HistogramBucket newBucket = new HistogramBucket(bucketStart, bucketStart + bucketWidth);
                newBucket.Count = 1;
                _buckets.Insert(0, newBucket);
            }
            else if (lowIndexForBucket == _buckets.Count)
            {
                double bucketsNeeded = Math.Ceiling((value - UpperBound) / bucketWidth);
                double bucketStart = UpperBound + bucketsNeeded * bucketWidth;
                HistogramBucket newBucket = new HistogramBucket(bucketStart - bucketWidth, bucketStart);
                newBucket.Count = 1;
                _buckets.Add(newBucket);
            }
            else
            {
                // The new bucket ends on the width grid above the previous bucket's upper edge and
                // can overlap the next bucket if the gap is narrower than the width.
                double bucketsNeeded = Math.Ceiling((value - _buckets[lowIndexForBucket - 1].UpperBound) / bucketWidth);
                double bucketStart = _buckets[lowIndexForBucket - 1].UpperBound + bucketsNeeded * bucketWidth;
                HistogramBucket newBucket = new HistogramBucket(bucketStart - bucketWidth, bucketStart);
                newBucket.Count = 1;
                _buckets.Insert(lowIndexForBucket, newBucket);

            }
        }

        /// <summary>
        /// Count NaN, positive or negative infinity numbers which are inserted into the histogram.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>True if special value have been found, false if not.</returns>
        private bool CheckForSpecialValue(double value)
        {
            // NaN, +Infinity and -Infinity each have their own counter and never enter a bucket.
            if (double.IsNaN(value))
            {
                _specialValueCount_NaN = _specialValueCount_NaN + 1;
                return true;
            }
            else if (double.IsPositiveInfinity(value))
            {
                _specialValueCount_PositiveInfinity = _specialValueCount_PositiveInfinity + 1;
                return true;
            }
            else if (double.IsNegativeInfinity(value))
            {
                _specialValueCount_NegativeInfinity = _specialValueCount_NegativeInfinity + 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Insert data into a bucket. Increment the counter value.
        /// </summary>
        /// <param name="index">The bucket to which the value shall be added.</param>
        private void InsertValueIntoBucket(int index)
        {
            this._buckets[index].Count = this._buckets[index].Count + 1;
        }

        /// <summary>
        /// Insert data into a bucket. Increment the counter value.
        /// </summary>
        /// <param name="index">The bucket to which the value shall be added.</param>
        private void InsertValueIntoBucket(uint index)
        {
            InsertValueIntoBucket((int)index);
        }

        /// <summary>
        /// Insert data into a bucket. Increment the counter value.
        /// </summary>
        /// <param name="bucket">The bucket to which the value shall be added.</param>
        private void InsertValueIntoBucket(HistogramBucket bucket)
        {
            bucket.Count = bucket.Count + 1;
        }
    }
}
