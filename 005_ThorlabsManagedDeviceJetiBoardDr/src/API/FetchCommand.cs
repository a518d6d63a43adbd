/*
 * Fetch commands numbered 0 to 5; AVER is the default value.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum FetchCommand {
        AVER = 0,
        DARK = 1,
        LEVEL = 2,
        LIGHT = 3,
        REFE = 4,
        TINT = 5
    }
}
