/*
 * Defines a spectrum whose X and Y values are exposed as arrays together with their axis units. It
 * offers plain, shallow and modified copies of itself, plus deep copies into the read-only
 * IReadOnlySpectrumXy. ConvertedDeepCopy changes the element type, and owners dispose it through
 * IDisposable.
 */
namespace PelviRen.Datasets
{
    using System;
    using Clone;
    using Scale;

    public interface IChangeableSpectrumXyArray<T> : 
        ISpectrumXyArray<T>, 
        IUnitsXy, 
        IEquatable<IChangeableSpectrumXyArray<T>>, 
        IFlexibleClone<IChangeableSpectrumXyArray<T>>,
        IDeepCopy<IChangeableSpectrumXyArray<T>>,
        IShallowCopy<IChangeableSpectrumXyArray<T>>,
        IModifiedSpectrumDeepCopy<IChangeableSpectrumXyArray<T>, T>,
        IModifiedSpectrumShallowCopy<IChangeableSpectrumXyArray<T>, T>,
        IDeepCopyAs<IReadOnlySpectrumXy<T>>,
        IModifiedSpectrumDeepCopy<IReadOnlySpectrumXy<T>,T>,
        IDisposable
    {
        IChangeableSpectrumXyArray<TT> ConvertedDeepCopy<TT>();
    }
}
