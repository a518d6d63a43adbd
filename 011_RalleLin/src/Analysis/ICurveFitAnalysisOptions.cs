using RalleLin.MathFunctions;

namespace RalleLin.Analysis
{
    /// <summary>
    /// This interface collects all common functionality between all parameter curve fitting analysis options.
    /// </summary>
    public interface ICurveFitAnalysisOptions
    {
        /// <summary>
        /// Mathematical curve function to be fitted with parameters by options.
        /// </summary>
        IModelFunction ModelFunction { get; set; }

    }
}
