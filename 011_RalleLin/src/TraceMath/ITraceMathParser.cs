/*
 * Parses an expression string for a display view into an intermediate expression.
 */
namespace RalleLin.TraceMath
{
    using RalleLin.TraceMath.Intermediate;

    internal interface ITraceMathParser
    {
        TraceMathIntermediateExpression Parse(string expressionToParse, DisplayView view);
    }
}
