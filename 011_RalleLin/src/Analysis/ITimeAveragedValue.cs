using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Interface for time-averaging of values.
    ///
    /// It has ability to store itself in a history so that you could easily log the data.
    /// </summary>
    public interface ITimeAveragedValue
    {
        /// <summary>
        /// Averaged value so far; AverageNum counts how many readings went into it.
        /// </summary>
        PhysicalValue Value { get; set; }
        uint AverageNum { get; set; }
        string ErrorMessage { get; set; }
        ValueHistory HistoryOfValues { get; }
        DateTime TimeStamp { get; set; }
        /// <summary>
        /// Adds one reading with its error, which also feeds HistoryOfValues.
        /// </summary>
        void UpdateValue(double newValue, double newError);
        void ClearHistory();
    }
}
