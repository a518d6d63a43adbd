/*
 * Adds component registration and removal to IDeviceHierarchy, each reporting success as a bool.
 */
namespace Thorlabs.ManagedDevice.Helpers
{
    using Thorlabs.ManagedDevice.Connect;

	public interface IDeviceEditableHierarchy<T> : IDeviceHierarchy<T> where T : class
	{
		bool RegisterComponent(IDeviceHierarchy<T> componentWithHierarchy);

		bool UnregisterComponent(T component);
    }
}
