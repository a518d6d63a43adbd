using System;
using RalleLin.Data;

namespace RalleLin.TraceMath.Intermediate
{
    /// <summary>
    /// Note finer than the ConstantParameter, this class identify a trace
    /// </summary>
    internal sealed class TraceParameter : IExpression
    {
        /// <summary>
        /// Index of the trace (0 indicates the measurement trace, 1-26 identify traces A-Z)
        /// </summary>
        private uint index;

        /// <summary>
        /// View in which trace is displayed.
        /// </summary>
        private DisplayView displayView;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="index">Index of the trace (0 indicates the measurement trace, 1-26 identify traces A-Z)</param>
        /// <param name="view">View in which trace is displayed</param>
        /// <exception cref="System.ArgumentException">If the index is &lt; 0</exception>
        public TraceParameter(int index, DisplayView view)
        {
            // The index is stored as uint, so negatives must be rejected before the cast.
            if (index < 0)
            {
                throw new ArgumentException("Invalid trace index, the index must not be negative.", "index");
            }

            this.index = (uint)index;

            displayView = view;
        }

        /// <summary>
        /// Show the name of the trace in an expression.
        /// </summary>
        public override string ToString()
        {
            // The leading space and quotes match how trace names appear in a printed expression;
            // the letter depends on the view.
            return String.Format(" 'Trace {0:S}'", Trace.GetLetterStringFromIndex(index, displayView));
        }

        /// <summary>
        /// Get the index of the trace
        /// </summary>
        public uint Index
        {
            get { return index; }
        }

        /// <summary>
        /// The display view in which the trace is displayed
        /// </summary>
        public DisplayView View
        {
            get { return displayView; }
        }

        /// <summary>
        /// A trace is never a scalar.
        /// </summary>
        public bool IsScalar
        {
            get { return false; }
        }
    }
}
