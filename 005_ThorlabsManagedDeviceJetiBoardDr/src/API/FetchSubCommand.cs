/*
 * None gets the implicit value 0, so it is the default.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum FetchSubCommand {
        None,
        ADAPT = 1,
        DARK = 2,
        LAST = 3,
        LIGHT = 4,
        REFER = 5
    }
}
