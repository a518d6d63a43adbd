using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// AnalysisResultArrayAttribute marks a method that provides an array of analysis results,
    /// together with a description and the unit the results are displayed in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class AnalysisResultArrayAttribute : MonitorableParameterAttribute
    {
        /// <summary>
        /// The constructor stores the unit code, which the Unit property returns unchanged.
        /// </summary>
        private uint m_unit;
        public AnalysisResultArrayAttribute(string description, uint unit) : base(description)
        {
            m_unit = unit;
        }

        /// <summary>
        /// An uint denoting what unit the results is displayed in.
        /// </summary>
        public uint Unit
        {
            get
            {
                return m_unit;
            }
        }
    }
}
