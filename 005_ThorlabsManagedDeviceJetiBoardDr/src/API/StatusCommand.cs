/*
 * Status queries numbered 0 to 2; ENQU is the default value.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum StatusCommand {
        ENQU = 0,
        ERR = 1,
        TXTERR = 2
    }
}
