/*
 * Has one member, Default, with value 0.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.Connect{
    public enum SupportedMode {
        Default
    }
}
