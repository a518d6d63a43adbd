using System;
using System.Linq;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Represents an analysis controller that supports averaging of results.
    /// </summary>
    public abstract class AnalysisControllerWithHistory : AnalysisController
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mode">The acquisition mode</param>
        protected AnalysisControllerWithHistory(IAnalysisMode mode) : base(mode)
        {            
        }

        /// <summary>
        /// The amount of measurement results, that should be averaged. At least 1 is returned.
        /// </summary>
        protected uint GetAveragesToMake()
        {
            // A missing Average parameter counts as one value, meaning no averaging.
            PhysicalValue numAvg;
            if(!Options.Parameters.TryGetValue(FTSAnalysisOptions.Average, out numAvg))
            {
                numAvg.value = 1;
            }
            // Values below 1, including 0 and negatives, are clamped to 1; fractional values are
            // truncated by the cast, e.g. 3.7 becomes 3.
            return (uint)Math.Max(numAvg.value, 1);
        }

        /// <summary>
        /// Calculates the new weighted value which is the (previous value * (weight-1) + new value) / weight.
        /// </summary>
        /// <param name="oldValue">The previous value</param>
        /// <param name="newValue">The new value</param>
        /// <param name="weight">The weight of the new value</param>
        /// <returns>The weighted average of the new value</returns>
        protected static double WeighInNewValue(double oldValue, double newValue, double weight)
        {
            // Running mean: with old 10, new 16 and weight 3, (10*2+16)/3 = 12.
            return (oldValue * (weight - 1) + newValue) / weight;
        }

        /// <summary>
        /// Updates an averaged data set with the new set of physical values. If numberOfAveragesToMake is 1, just the
        /// result of the analysis is kept. If it's bigger than 1 averaged numbers are calculated. Zero is not a valid
        /// numberOfAveragesToMake. Changing the number on the fly rebuilds the value array of the data set.
        /// </summary>
        /// <param name="data">The data set that should be updated.</param>
        /// <param name="newValue">The new doubles to average together.</param>
        /// <param name="numberOfAveragesToMake">The number of averages to make, at least 1.
        /// 1 indicates just the raw result of the newValue.</param>
        protected static void UpdateAveragedData(ITimeAveragedValue data, PhysicalValue newValue, uint numberOfAveragesToMake)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "Cannot update a null averaged data set.");
            }
            if (numberOfAveragesToMake == 0)
            {
                throw new ArgumentException("Zero is not a valid option for the number of averages to make.", "numberOfAveragesToMake");
            }

            //Check if average settings allow to append new values, otherwise rebuild the history
            if (data.AverageNum > numberOfAveragesToMake)
            {
                // A lowered average count shrinks the history and recomputes the mean from the
                // remaining values.
                RebuildHistory(data, numberOfAveragesToMake);
            }
            else if (data.AverageNum == 0 && data.HistoryOfValues.values.Count > 0)
            {
                // A zero count with leftover history means a reset; stale values are dropped
                // before averaging restarts.
                data.ClearHistory();
            }
            // A successful update clears any earlier error on the data set.
            data.ErrorMessage = string.Empty;
            if (data.AverageNum < numberOfAveragesToMake)
            {
                //Appending data to the existent list becomes possible, average normally
                double nextCount = data.AverageNum + 1;
                // While the history is filling, the new value is weighed in; the first value
                // (count 0 to 1) replaces the old value entirely.
                data.UpdateValue(WeighInNewValue(data.Value.value, newValue.value, nextCount),
                                    WeighInNewValue(data.Value.error, newValue.error, nextCount));
                // The count is a whole number held as double, so rounding only converts it back.
                data.AverageNum = (uint)Math.Round(nextCount);
            }
            else if (data.AverageNum == numberOfAveragesToMake)
            {
                //Overwriting data in the already filled list, average shifted
                double valOldest = data.HistoryOfValues.values.First.Value;
                // The oldest value leaves the window; its share is replaced by the new one.
                double errOldest = data.HistoryOfValues.errors.First.Value;
                // Sliding mean over a full window: mean 12 over 3 values, oldest 9, new 18 gives
                // 12 + (18-9)/3 = 15.
                data.UpdateValue(data.Value.value + (newValue.value - valOldest) / data.AverageNum,
                    data.Value.error + (newValue.error - errOldest) / data.AverageNum);

                // The oldest entry is dropped here; the new one is appended below, keeping the
                // window size.
                data.HistoryOfValues.values.RemoveFirst(); //Dequeue
                data.HistoryOfValues.errors.RemoveFirst(); //Dequeue
            }
            // Every call appends the new value, so the history length tracks AverageNum.
            data.HistoryOfValues.AppendValue(newValue.value, newValue.error);
        }

        /// <summary>
        /// Rebuilds the historical values of the data set according to the given amount.
        /// </summary>
        /// <param name="data">The data set that should be changed.</param>
        /// <param name="numberOfAveragesToMake">The amount of historical values to keep. This number is smaller
        /// than the current averaged number.</param>
        private static void RebuildHistory(ITimeAveragedValue data, uint numberOfAveragesToMake)
        {
            // Keeps the newest values up to the new count, then recomputes mean and error from
            // them.
            data.HistoryOfValues.RebuildList(numberOfAveragesToMake);
            // PhysicalValue is copied out, edited and assigned back so the change reaches the data
            // set.
            PhysicalValue value = data.Value;
            value.value = data.HistoryOfValues.GetAverageValue();
            value.error = data.HistoryOfValues.GetAverageError();
            data.Value = value;
            data.AverageNum = numberOfAveragesToMake;
        }
    }
}
