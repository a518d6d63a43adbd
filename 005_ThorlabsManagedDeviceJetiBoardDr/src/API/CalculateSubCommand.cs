/*
 * None is 0 and the default; WAV and PIX are 1 and 2.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum CalculateSubCommand {
        None = 0,
        WAV = 1,
        PIX = 2
    }
}
