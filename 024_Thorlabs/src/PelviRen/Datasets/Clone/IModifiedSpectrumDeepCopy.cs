/*
 * Declares copies that replace the X data, the Y data or both, each with its axis unit, and take
 * the new values as ReadOnlyMemory. The first interface fixes the element type on each call. The
 * second fixes it for the whole interface, and that is the form the spectrum interfaces implement
 * with their own T.
 */
namespace PelviRen.Datasets.Clone
{
    using System;
    using PelviRen.Datasets.Scale;
    
    public interface IModifiedSpectrumDeepCopy<Datatype>
    {
        Datatype DeepCopyWithModifiedDataX<T>(XUnit scale, ReadOnlyMemory<T> data);
        Datatype DeepCopyWithModifiedDataY<T>(YUnit scale, ReadOnlyMemory<T> data);
        /// <summary>
        /// Each axis gets its own unit and its own memory, so X and Y are replaced together in one
        /// copy.
        /// </summary>
        Datatype DeepCopyWithModifiedDataXy<T>(XUnit scaleX, ReadOnlyMemory<T> dataX, YUnit scaleY, ReadOnlyMemory<T> dataY);
    }

    public interface IModifiedSpectrumDeepCopy<Datatype, T>
    {
        Datatype DeepCopyWithModifiedDataX(XUnit scale, ReadOnlyMemory<T> data);
        Datatype DeepCopyWithModifiedDataY(YUnit scale, ReadOnlyMemory<T> data);
        Datatype DeepCopyWithModifiedDataXy(XUnit scaleX, ReadOnlyMemory<T> dataX, YUnit scaleY, ReadOnlyMemory<T> dataY);
    }
}
