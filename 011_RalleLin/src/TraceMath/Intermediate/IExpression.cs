/*
 * An intermediate expression that reports whether it is scalar.
 */
namespace RalleLin.TraceMath.Intermediate
{
    internal interface IExpression
    {
        bool IsScalar { get; }
    }
}
