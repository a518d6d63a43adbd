using RalleLin;

namespace FTSGUI
{
    /// <summary>
    /// An output trace available for saving data to.
    /// </summary>
    class OutputTraceIdentifyer
    {
        /// <summary>
        /// Index is the zero-based trace slot the data will be written to; the label is only what
        /// the selector displays.
        /// </summary>
        public OutputTraceIdentifyer(int index, string label)
        {
            m_label = label;
            m_index = index;
        }

        public virtual int TraceIndex
        {
            get { return m_index; }
        }

        public virtual bool Enabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Existing traces report false so Apply treats a matching index as a clash and warns
        /// before overwriting.
        /// </summary>
        public virtual bool IsNewTrace
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the label to indicate the trace e.g. 'Trace A'
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_label;
        }

        private string m_label;
        private int m_index;
    }

    /// <summary>
    /// An output trace available for saving data to. This trace is currently empty but can be used to save data to in a new output space.
    /// </summary>
    class NewTraceIdentifyer : OutputTraceIdentifyer
    {
        /// <summary>
        /// Index is the slot the new trace will take, which is the current trace count when the
        /// options are built.
        /// </summary>
        public NewTraceIdentifyer(int index) : base(index, "New Trace")
        {
        }

        public override bool IsNewTrace
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Indeitifies that no output trace is requried for saving data.
    /// </summary>
    class NoTraceIdentifyer : OutputTraceIdentifyer
    {
        /// <summary>
        /// Index -1 never matches a real trace, and TraceContainsData returns false for any
        /// negative index.
        /// </summary>
        public NoTraceIdentifyer() : base(-1, "Do Not Save")
        {
        }

        /// <summary>
        /// Disabled means nothing is saved; Apply and the save methods test this flag rather than
        /// the index.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return false;
            }
        }

        public override bool IsNewTrace
        {
            get
            {
                return false;
            }
        }
    }
}
