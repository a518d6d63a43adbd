/*
 * Declares one parameterless method that returns the implementer as a copy of type DataType.
 */
namespace  PelviRen.Datasets.Clone
{
    public interface IDeepCopy<DataType>
    {
        DataType DeepCopy();
    }
}
