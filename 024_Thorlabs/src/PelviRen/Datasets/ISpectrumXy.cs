/*
 * Minimal read access to X and Y values as ReadOnlyMemory, with axis units.
 */
namespace PelviRen.Datasets
{
    using System;
    using Scale;

    public interface ISpectrumXy<T> : IUnitsXy
    {
        ReadOnlyMemory<T> DataX { get; }
        ReadOnlyMemory<T> DataY { get; }
    }
}
