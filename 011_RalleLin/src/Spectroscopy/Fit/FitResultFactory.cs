using System.Linq;


namespace RalleLin.Spectroscopy.Fit
{
    /// <summary>
    ///     Creates a new results for a fit.  Will allow other types of results to be used by your subclass.
    /// </summary>
    public class FitResultFactory
    {
        /// <summary>
        ///     Creates a new FitResult object to store results in.  This allows alternate FitResults to be created
        ///     if you wish to inherit from FitResults.
        /// </summary>
        /// <return>A new FitResult.</return>
        public virtual FitResult NewResult()
        {
            // Override to have ReferenceFit return a FitResult subclass.
            return new FitResult();
        }
    }
}
