/*
 * Turns a parsed intermediate expression into an operation, given the mode, view, output index and
 * devices from the context.
 */
using RalleLin.TraceMath.Intermediate;

namespace RalleLin.TraceMath
{
    internal interface ITraceMathExpressionCreator
    {
        IOperation Convert(TraceMathIntermediateExpression intermediate, IIntermediateTraceMathContext context);
    }
}
