/*
 * Describes full spectrum data whose XY part is a changeable array spectrum reached through
 * FlexArrXy. The copies with replaced data take a whole IChangeableSpectrumXyArray rather than
 * separate axis values. ConvertedDeepCopy switches the element type, and DeepCopyAs yields the
 * read-only form.
 */
namespace PelviRen.Datasets
{
    using System;
    using Clone;
    using Scale;

    public interface IFlexSpectrumData<T> :
        ISpectrumDataArray<T>, 
        IDeepCopyAs<IReadOnlySpectrumData<T>>,
        IDisposable,
        IEquatable<IFlexSpectrumData<T>>, 
        IFlexibleClone<IFlexSpectrumData<T>>,
        IDeepCopy<IFlexSpectrumData<T>>,
        IShallowCopy<IFlexSpectrumData<T>>
    {
        IChangeableSpectrumXyArray<T> FlexArrXy { get; }
        IFlexSpectrumData<T> ShallowCopyWithModifiedDataXy(IChangeableSpectrumXyArray<T> data);
        IFlexSpectrumData<T> DeepCopyWithModifiedDataXy(IChangeableSpectrumXyArray<T> data);
        IFlexSpectrumData<TT> ConvertedDeepCopy<TT>();
    }
}
