using System;
using System.Drawing;

namespace RalleLin.Analysis
{
    /// <summary>
    /// interface for analysis mode
    /// </summary>
    public interface IAnalysisMode : IEquatable<IAnalysisMode>
    {
        /// <summary>
        /// Name that will be displayed on the user interface.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Icon of the analysis.
        /// </summary>
        Image Icon { get; }

        /// <summary>
        /// Extra data for whatever purpose you need.
        ///
        /// Helps to keep band names, not OSA 205 and OSA 305, but OSA 200 and OSA 300 names.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// Description of the analysis.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Create a new analysis controller of this analysis mode.
        /// </summary>
        /// <returns>analysis controller</returns>
        IAnalysisController NewController();
        
        /// <summary>
        /// Create a new analysis result of this analysis mode.
        /// </summary>
        /// <returns>analysis result</returns>
        IAnalysisResult NewResult();

        /// <summary>
        /// Create a new analysis option of this analysis mode.
        /// </summary>
        /// <returns>analysis option</returns>
        IAnalysisOptions NewOptions();
    }
}
