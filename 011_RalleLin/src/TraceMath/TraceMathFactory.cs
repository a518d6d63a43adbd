using RalleLin.Data;
using System.Collections.Generic;
using RalleLin.TraceMath.Intermediate;

namespace RalleLin.TraceMath
{
    using System;

    /// <summary>
    /// Factory to generate IOperation implementing classes for the Math Operators, with all needed
    /// parameters and input/output channels specified.
    /// </summary>
    /// <remarks>
    ///  Note that these Operations are not yet evaluated.
    /// </remarks>
    internal sealed class TraceMathFactory : ITraceMathFactory
    {
        /// <summary>
        /// A lone trace parameter becomes a plain copy operation; the input is set by the caller.
        /// </summary>
        public IOperation GetOperator(TraceParameter parameter)
        {
            return new Copy(false);
        }

        public IOperation GetOperator(ConstantParameter parameter)
        {
            return new SetTraceToConstant(parameter.GetValue());
        }

        public IOperation GetOperator(IntermediateOperator tempOperator,
            IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
        {
            return tempOperator.GetOperation(arguments, context);
        }
    }
}
