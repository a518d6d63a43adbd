/*
 * Array form of X and Y values with units; the returned arrays are writable, unlike ISpectrumXy's
 * memory.
 */
namespace PelviRen.Datasets
{
    using Scale;

    public interface ISpectrumXyArray<T> : IUnitsXy
    {
        T[] ArrX { get; }
        T[] ArrY { get; }
    }
}
