/*
 * Builds operations from a trace parameter, from a constant, or from an intermediate operator with
 * its argument list. Only that last overload also receives the context with mode, view and
 * devices.
 */
using RalleLin.TraceMath.Intermediate;
using System.Collections.Generic;

namespace RalleLin.TraceMath
{
    internal interface ITraceMathFactory
    {
        IOperation GetOperator(TraceParameter parameter);
        IOperation GetOperator(ConstantParameter parameter);
        IOperation GetOperator(IntermediateOperator tempOperator, IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context);
    }
}
