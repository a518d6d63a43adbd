namespace RalleLin.Data
{
    /// <summary>
    /// Interface to be implemented by any object that possesses a one-dimensional array of simple data.
    /// The purpose of this interface is to collect part of the functionality of a Trace into a helper
    /// class.
    /// 
    /// This part of Trace functionality can be extracted because it does not involve displaying a Trace
    /// and does not operate on generic TraceData.
    /// </summary>
    internal interface ISpectrumInspector
    {
        /// <summary>
        /// Index-based helpers for a trace's value array, without any display logic.
        /// </summary>
        int IndexOfHighestValue();
        int IndexOfHighestValue(ValueRange indexRange);
        /// <summary>
        /// Sums the values between two indices; the overload without arguments sums the whole
        /// array.
        /// </summary>
        double SumOfValues(int lowIndex, int highIndex);
        double SumOfValues();
    }
}
