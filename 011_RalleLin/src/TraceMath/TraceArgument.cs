/*
 * Holds an intermediate result inside an evaluated expression, so operators can use it as both
 * input and output. It is tied to no trace index or device channel, so the index and update hooks
 * do nothing and report no dependency. Results are written through CopyDataFromTrace, which reuses
 * the existing data object when the types match, so anyone holding that object sees the new
 * values.
 */
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    using System;
    using System.Diagnostics;
    using Trace = RalleLin.Data.Trace;
    using TraceData = RalleLin.Data.TraceData;
    using TraceDataFunction = RalleLin.Data.TraceDataFunction;
    using TraceDataWithArray = RalleLin.Data.TraceDataWithArray;

    /// <summary>
    /// Argument class for containing intermediate results.
    /// </summary>
    public class TraceArgument : Argument, IEquatable<TraceArgument>
    {
        /// <summary>
        /// Container for the actual data, which is shared with the active traces and can thus be directly updated.
        /// </summary>
        private ITrace trace;

        #region Constructors
        public TraceArgument(ISpectrum sourceSpec) :
                base()
        {
            trace = new Trace(TraceDataWithArray.Wrap(sourceSpec));
        }

        /// <summary>
        /// The given data object is placed in a new Trace uncopied, so writes of a matching type
        /// change that same object.
        /// </summary>
        public TraceArgument(ITraceData contents)
            : base()
        {
            trace = new Trace(contents);
        }

        /// <summary>
        /// Keeps the given trace itself rather than a copy.
        /// </summary>
        public TraceArgument(ITrace contents)
            : base()
        {
            trace = contents;
        }
        #endregion Constructors

        /// <see cref="RalleLin.TraceMath.Argument">
        public override bool DependsOn(uint traceIndex)
        {
            return false;
        }

        public override bool IsDirectlyUpdated()
        {
            return false;
        }

        public override bool IsDirectlyUpdated(string serial, ushort channelIndex)
        {
            return false;
        }

        public override void OnRemovedTraceIndex(uint indexToRemove)
        {
            // Nothing to do.
        }

        public override void RearrangeTraceIndices(uint[] lookUpTableOfIndexes)
        {
            // Nothing to do.
        }
        /// <see cref="RalleLin.TraceMath.Argument">

        /// <see cref="RalleLin.TraceMath.ITraceMathInputArgument">
        public override string CompactDescription()
        {
            return "Argument";
        }

        public override ITraceData GetData()
        {
            return trace.data;
        }

        public override ITrace GetTrace()
        {
            return trace;
        }

        /// <summary>
        /// The value is the trace itself, not its data.
        /// </summary>
        public override object GetValue()
        {
            return this.GetTrace();
        }

        public override int GetHashCode()
        {
            return trace.GetHashCode();
        }

        public override bool Equals(object other)
        {
            TraceArgument otherTS = other as TraceArgument;
            if (otherTS == null) { return false; }
            return this.Equals(otherTS);
        }

        /// <summary>
        /// Two arguments are equal when they hold the same data object. The comparison is by
        /// reference, not by content.
        /// </summary>
        public bool Equals(TraceArgument other)
        {
            return this.GetData() == other.GetData();
        }

        public override bool IsEmpty
        {
            get
            {
                // A missing trace counts as empty.
                if (trace == null) { return true; }
                return trace.Empty;
            }
        }

        public override bool IsFunction
        {
            get
            {
                // Each kind flag reads the wrapped trace's TypeOfTrace on every call, so the flags
                // follow any replacement of the trace.
                return trace.TypeOfTrace == TraceType.Function;
            }
        }

        public override bool IsSpectrum
        {
            get
            {
                return trace.TypeOfTrace == TraceType.Spectrum;
            }
        }

        public override bool IsInterferogram
        {
            get
            {
                return trace.TypeOfTrace == TraceType.Interferogram;
            }
        }

        public override bool IsRawSpectrum
        {
            get
            {
                return trace.TypeOfTrace == TraceType.RawSpectrum;
            }
        }

        public override bool IsRawInterferogram
        {
            get
            {
                return trace.TypeOfTrace == TraceType.RawInterferogram;
            }
        }
        
        public override XAxisRange XRange => trace.data.GetXAxisRange();

        #region CopyData

        /// <summary>
        /// Keeps the existing array object and replaces its content with the spectrum taken from
        /// source, so references to it stay valid. If the current data is not an array, it is
        /// replaced by a clone of source.
        /// </summary>
        private ITraceData CopyDataFromTrace(TraceDataWithArray source)
        {
            TraceDataWithArray destination = trace.data as TraceDataWithArray;

            if (destination != null)
            {
                destination.SetData(this.GetSpectrum(source));
            }
            else
            {
                trace.data = source.Clone();
            }

            return trace.data;
        }

        /// <summary>
        /// The expression and both axis units are copied onto the existing function object; the
        /// units are reinterpreted, not converted, since the expression already belongs to source's
        /// units.
        /// </summary>
        private ITraceData CopyDataFromTrace(TraceDataFunction source)
        {
            TraceDataFunction destination = trace.data as TraceDataFunction;

            if (destination != null)
            {
                // Copy all needed values to produce a proper copied trace.
                destination.SetFunction(source.GetFunction());
                destination.ReinterpretXAxisUnit(source.GetXAxisUnit());
                destination.ReinterpretYAxisUnit(source.GetYAxisUnit());
            }
            else
            {
                trace.data = source.Clone();
            }

            return trace.data;
        }

        /// <summary>
        /// The order of checks matters. A null source throws. A missing trace or missing data gets
        /// a clone of source. Only an existing target goes through the type-specific copy. A source
        /// that is neither an array nor a function reaches the assertion and then the exception.
        /// </summary>
        public override ITraceData CopyDataFromTrace(ITraceData source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source", "Cannot copy a null trace to another trace. ");
            }

            if (trace == null)
            {
                trace = new Trace(source.Clone());
                return trace.data;
            }

            if (trace.data == null)
            {
                trace.data = source.Clone();
                return trace.data;
            }

            if (source is TraceDataWithArray)
            {
                return this.CopyDataFromTrace(source as TraceDataWithArray);
            }

            if (source is TraceDataFunction)
            {
                return this.CopyDataFromTrace(source as TraceDataFunction);
            }

            System.Diagnostics.Trace.Assert(false, "There is an error in the code, a code path which should not be possible has been followed.");

            throw new CalculationFailureException(
                    string.Format("Failed to copy trace to trace. The output Trace was not of the same type as the input. Input is {0:S} and output is {1:S}",
                                   source.GetType(), trace.data.GetType()));
        }
        #endregion CopyData

        /// <see cref="RalleLin.TraceMath.Argument">
        public override void ClearTemporaries()
        {
            // Nothing to do.
        }

        public override void OnUpdatedTrace()
        {
            // Only spectrum data has its displayed data refreshed; other kinds of data are left as
            // they are.
            TraceData_Spectrum s = trace.data as TraceData_Spectrum;

            if (s != null) { s.UpdateDisplayedData(); }
        }

        public override string ToString()
        {
            return "Intermediate Trace";
        }
        /// </see>
    }
}
