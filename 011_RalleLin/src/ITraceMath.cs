using RalleLin.TraceMath;

namespace RalleLin
{
    // Interface for trace operations. Usage: Register any trace to the manager.
    // Note: supplied traces are traces only and won't be modified
    // to show the result, call trace.RebuildFromUpdateOption once the
    // result becomes available (i.e. update is completed). results of
    // math operations are returned as trces of functional type, with proper update options set
    public interface ITraceMath
    {
        // at lest 1 trace, possibly more
        ITrace Min(params ITrace[] traces);
        ITrace Max(params ITrace[] traces);
        ITrace Add(params ITrace[] traces);
        ITrace Subtract(ITrace firstTrace, ITrace secondTrace);
        ITrace Multiply(ITrace firstTrace, ITrace secondTrace);
        /// <summary>
        /// Numerator and denominator are kept apart because division depends on the order of its
        /// operands.
        /// </summary>
        ITrace Divide(ITrace numeratorTrace, ITrace denominatorTrace);
    }
}
