/*
 * Calibrate commands numbered 0 to 2; DATA is the default value.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum CalibrateCommand {
        DATA = 0,
        DEL = 1,
        STAT = 2
    }
}
