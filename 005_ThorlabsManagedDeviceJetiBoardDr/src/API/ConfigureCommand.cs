/*
 * Configure commands numbered 0 to 7 in order; BATTEN is the default value.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum ConfigureCommand {
        BATTEN = 0,
        BTEN = 1,
        DISPEN = 2,
        ETHEN = 3,
        PIEZOEN = 4,
        RTCEN = 5,
        SDCARDEN = 6,
        MINTIN = 7
    }
}
