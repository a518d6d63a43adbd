/*
 * Read-only view of a complete spectrum: its identity, acquisition details, interferometer and
 * atmosphere records from FTSLib, and its XY values as ReadOnlyMemory through DataXy. DeepCopyAs
 * turns it into an ISpectrumDataArray with array-based data.
 */
namespace PelviRen.Datasets
{
    using System;
    using Clone;
    using Scale;
    using FTSLib = Thorlabs.FTSLib;

    public interface IReadOnlySpectrumData<T> : 
        IEquatable<IReadOnlySpectrumData<T>>,
        IFlexibleClone<IReadOnlySpectrumData<T>>,
        IDeepCopy<IReadOnlySpectrumData<T>>,
        IShallowCopy<IReadOnlySpectrumData<T>>,
        IDeepCopyAs<ISpectrumDataArray<T>>,
        IDisposable
    {
        Guid Id { get; }
        ISpectrumDetails Info { get; }
        FTSLib.Statics.Datasets.IInterfereDetails Interferometer { get; }
        FTSLib.Statics.Datasets.IAirDetails Atmosphere { get; }

        ISpectrumXy<T> DataXy { get; }
    }
}
