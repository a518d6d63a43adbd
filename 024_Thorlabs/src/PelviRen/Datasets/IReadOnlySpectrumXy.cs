/*
 * Holds XY values as ReadOnlyMemory with their axis units. It copies itself and deep-copies into
 * IChangeableSpectrumXyArray, the array-based counterpart that converts back through its own
 * DeepCopyAs.
 */
namespace PelviRen.Datasets
{
    using System;
    using Clone;
    using Scale;
    
    public interface IReadOnlySpectrumXy<T> :
        ISpectrumXy<T>, 
        IUnitsXy, 
        IEquatable<IReadOnlySpectrumXy<T>>,
        IFlexibleClone<IReadOnlySpectrumXy<T>>,
        IDeepCopy<IReadOnlySpectrumXy<T>>,
        IShallowCopy<IReadOnlySpectrumXy<T>>,
        IModifiedSpectrumDeepCopy<IReadOnlySpectrumXy<T>, T>,
        IDeepCopyAs<IChangeableSpectrumXyArray<T>>,
        IModifiedSpectrumDeepCopy<IChangeableSpectrumXyArray<T>,T>,
        IDisposable
        
    {
        IReadOnlySpectrumXy<TT> ConvertedDeepCopy<TT>();
    }
}
