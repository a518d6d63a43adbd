namespace RalleLin.TraceMath
{
    /// <summary>
    /// Marks an operation whose result is a function.
    /// </summary>
    public interface IFunctionOutputOperation
    {
    }
}
