using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// AnalysisResultAttribute marks a property or field that holds an analysis result,
    /// together with a description and the unit the result is displayed in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AnalysisResultAttribute : MonitorableParameterAttribute
    {
        /// <summary>
        /// The constructor stores the unit code, which the Unit property returns unchanged.
        /// </summary>
        private uint m_unit;
        public AnalysisResultAttribute(string description, uint unit) : base(description)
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
