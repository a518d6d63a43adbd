using RalleLin.Data;

namespace RalleLin.Spectroscopy.Baseline
{
    /// <summary>
    /// The result is a new object copied from the input with the baseline added, so take the
    /// baseline from the return value. Explanation is text meant for the user.
    /// </summary>
    public interface IBaselineCorrection
    {
        /// <summary>
        /// Calculates the result of the baseline correction.
        /// </summary>
        /// <param name="input">An array-based trace data object containing x- and y-values.</param>
        /// <returns>A new trace data object which is a copy of the input data, with the calculated baseline added.</returns>
        ITraceData CalculateBaseline(TraceDataWithArray input);
        /// <summary>
        /// Returns a human-readable description as to what the baseline correction is supposed to do.
        /// </summary>
        /// <returns>String containing the description of what the correction is supposed to do.</returns>
        string Explanation();
    }
}
