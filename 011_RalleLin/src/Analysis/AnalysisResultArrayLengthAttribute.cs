using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// AnalysisResultArrayLengthAttribute marks a property or field that holds the length
    /// of an array of analysis results.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AnalysisResultArrayLengthAttribute : MonitorableParameterAttribute
    {
        /// <summary>
        /// Carries only the description passed to the base attribute.
        /// </summary>
        public AnalysisResultArrayLengthAttribute(string description) : base(description)
        {
        }
    }
}
