/*
 * Contract with a single member, SetToDefault, for resetting an options object.
 */
namespace SelteTia
{
    public interface IAutoStoreOptions
    {
        void SetToDefault();
    }
}
