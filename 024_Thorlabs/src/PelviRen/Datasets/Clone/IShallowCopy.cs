/*
 * Declares a parameterless copy returning DataType, the shallow counterpart to IDeepCopy in the
 * spectrum interfaces.
 */
namespace PelviRen.Datasets.Clone
{
    public interface IShallowCopy<Datatype>
    {
        Datatype ShallowCopy();
    }
}
