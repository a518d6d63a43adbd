/*
 * Control commands numbered 0 to 6; GPIO is the default value.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum ControlCommand {
        GPIO = 0,
        LAMP = 1,
        LASER = 2,
        TIMESTAMP = 3,
        MOTOR = 4,
        CONNTYPE = 5,
        LED = 6
    }
}
