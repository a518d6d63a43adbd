namespace RalleLin.TraceMath
{
    /// <summary>
    /// Marks an operation whose result is array (spectrum) data.
    /// </summary>
    public interface IArrayOutputOperation
    {
    }
}
