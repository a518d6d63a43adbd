/*
 * Abstract operation that takes no input and computes nothing. It reports no kind of trace, an
 * empty x range, no need for an argument and no dependency on any trace. Its input setters,
 * cleanup, removal handler and DoMath all do nothing, and derived classes inherit these answers
 * unless they override them.
 */
namespace RalleLin.TraceMath
{
    public abstract class SpecialUpdateOption : Operation
    {
        protected SpecialUpdateOption() : base()
        {}

        public override bool IsEmpty { get { return false; } }

        public override bool IsFunction { get { return false; } }

        public override bool IsSpectrum { get { return false; } }

        public override bool IsInterferogram { get { return false; } }

        public override bool IsRawSpectrum { get { return false; } }

        public override bool IsRawInterferogram { get { return false; } }

        public override bool IsScalar { get { return false; } }

        public override XAxisRange XRange { get { return XAxisRange.EmptyRange(); } }


        public override void SetInput(ITraceMathInputArgument argument) { }

        public override void SetInput(ITraceData argument) { }

        public override void SetInput(ITrace argument) { }

        public override void SetInput(uint indexIntoTraceCollection, DisplayView view) { }

        /// <summary>
        /// No trace index counts as a dependency, which is why OnRemovedTraceIndex has nothing to
        /// adjust.
        /// </summary>
        public override bool DependsOn(uint traceIndex) { return false; }

        public override bool NeedsArgument() { return false; }
        
        public override void OnRemovedTraceIndex(uint indexToRemove) { }

        public override void ClearTemporaries() { }

        protected override void DoMath() { }
    }    
}
