/*
 * Matches the deep-copy variants but takes the replacement X or Y values as plain arrays instead
 * of ReadOnlyMemory. IChangeableSpectrumXyArray implements the two-parameter form, which fits its
 * array-based ArrX and ArrY.
 */
namespace PelviRen.Datasets.Clone
{
    using PelviRen.Datasets.Scale;
    public interface IModifiedSpectrumShallowCopy<Datatype>
    {
        Datatype ShallowCopyWithModifiedDataX<T>(XUnit scale, T[] data);
        Datatype ShallowCopyWithModifiedDataY<T>(YUnit scale, T[] data);
        Datatype ShallowCopyWithModifiedDataXy<T>(XUnit scaleX, T[] dataX, YUnit scaleY, T[] dataY);
    }

    public interface IModifiedSpectrumShallowCopy<Datatype, T>
    {
        Datatype ShallowCopyWithModifiedDataX(XUnit scale, T[] data);
        Datatype ShallowCopyWithModifiedDataY(YUnit scale, T[] data);
        Datatype ShallowCopyWithModifiedDataXy(XUnit scaleX, T[] dataX, YUnit scaleY, T[] dataY);
    }
}
