using System;
using System.Diagnostics.Contracts;

namespace RalleLin.TraceMath.Intermediate
{
    /// <summary>
    /// Class to derive instances of Phase.
    /// </summary>
    internal sealed class IntermediatePhase: InternalUnaryOperatorOnTraceOnly
    {

        /// <summary>
        /// The method name to be used in the TraceMath expression.
        /// </summary>
        public override String Name
        {
            // This text is the operator name matched in a TraceMath expression.
            get { return "Phase"; }
        }

        /// <summary>
        /// Create the operator. This overrides the base class method.
        /// </summary>
        /// <returns></returns>
        protected override IOperation CreateOperator()
        {
            // Each call returns a new Phase instance, so operations never share state.
            return new RalleLin.TraceMath.Phase();
        }
    }
}
