/*
 * Counts the true and false samples of a boolean series and reports both counts and the share of
 * true ones.
 */
using RalleLin.Formatting;

namespace RalleLin.LongTermTracking
{
    sealed class BooleanTimeSeriesStatistics : TimeSeriesStatistics
    {
        uint numberOfTrueValues;
        uint numberOfFalseValues;

        public BooleanTimeSeriesStatistics() : base()
        {
            numberOfTrueValues = 0;
            numberOfFalseValues = 0;
        }

        public override uint NumberOfUpdates
        {
            get{
                return numberOfTrueValues + numberOfFalseValues;
            }
        }

        /// <summary>
        /// Values above 0.01 count as true, so TrueAsDouble 1.0 is true and FalseAsDouble 0.0 is
        /// false.
        /// </summary>
        public override void AddValue(double newValue)
        {
            if(newValue > 0.01)
            {
                numberOfTrueValues += 1;
            }
            else
            {
                numberOfFalseValues += 1;
            }
        }

        public override string ToString()
        {
            // With no updates the percentage stays 0 instead of dividing by zero; e.g. 3 true and
            // 1 false gives 75.
            double truePercent = 0;
            if (NumberOfUpdates > 0)
                truePercent = 100.0 * (double)numberOfTrueValues / (double)NumberOfUpdates;

            return
                "False: " + FormatIntegerValue(numberOfFalseValues) +
                    "\nTrue: " + FormatIntegerValue(numberOfTrueValues) +
                    "\nPercent True: " + NumberFormat.FormatValue(truePercent, Unit.Create(Unit.percent));
        }
    }
}
