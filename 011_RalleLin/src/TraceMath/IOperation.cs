namespace RalleLin.TraceMath
{
    /// <summary>
    /// A math operation of a trace-math expression: it takes its inputs as an operator, and can
    /// itself be the input of another operation or the update option of a trace.
    /// </summary>
    public interface IOperation : IUnaryOperator, ITraceMathInputArgument
    {
    }
}
