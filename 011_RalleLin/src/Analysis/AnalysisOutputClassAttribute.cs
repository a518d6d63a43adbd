using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// AnalysisOutputClassAttribute denotes which analysis class (i.e. type of analysis results)
    /// a method or property is a member of. These methods and properties will be shown in
    /// the graphical user interfaces of the OSA Application.
    /// AnalysisOutputClassAttribute(string analysisModeName) sets the description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AnalysisOutputClassAttribute : Attribute
    {
        /// <summary>
        /// The values of InputCategory: which input the results of the class were taken from.
        /// 0 is no particular input.
        /// </summary>
        public static class InputData
        {
            /// <summary>
            /// The results come from an x-axis range of a trace.
            /// </summary>
            public const uint TraceX = 1;
            /// <summary>
            /// The results come from a property of a device (InputType names the device type).
            /// </summary>
            public const uint DeviceProperty = 2;
        }

        /// <summary>
        /// Holds the mode name passed to the constructor; AnalysisModeName returns it.
        /// </summary>
        private string m_description;
        private uint m_inputCategory;
        private Type m_inputType;
        /// <summary>
        /// Category defaults to 0 and input type to null unless set as named arguments.
        /// </summary>
        public AnalysisOutputClassAttribute(string analysisModeName)
        {
            m_description = analysisModeName;
            m_inputCategory = 0;
            m_inputType = null;
        }

        /// <summary>
        /// The description of this analysis mode
        /// </summary>
        public string AnalysisModeName
        {
            get
            {
                return m_description;
            }
        }

        /// <summary>
        /// An uint denoting what type of analysis this analysis implements.
        /// This determines in which category in the GUI this analysis is shown.
        /// The default is 0.
        /// </summary>
        public uint InputCategory
        {
            get
            {
                return m_inputCategory;
            }
            set
            {
                m_inputCategory = value;
            }
        }

        /// <summary>
        /// An optional specification of what type of spectrum this analysis filter accepts as input.
        /// The default is null.
        /// </summary>
        public Type InputType
        {
            get
            {
                return m_inputType;
            }
            set
            {
                m_inputType = value;
            }
        }
    }
}
