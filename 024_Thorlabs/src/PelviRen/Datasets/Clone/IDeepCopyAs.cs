/*
 * Declares a parameterless copy into a different type, which lets the read-only and changeable
 * spectrum interfaces turn into each other.
 */
namespace PelviRen.Datasets.Clone
{
    public interface IDeepCopyAs<TargetType>
    {

        TargetType DeepCopyAs();
    }
}
