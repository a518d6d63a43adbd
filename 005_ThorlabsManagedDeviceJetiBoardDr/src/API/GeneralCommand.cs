/*
 * General commands; 1 and 4 are skipped, so casting them gives unnamed values.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum GeneralCommand {
        BOOT = 0,
        IDN = 2,
        RST = 3,
        VERS = 5,
        SERN = 6,
        SPNUM = 7,
        DEVNUM = 8,
        USBRST = 9,
        BAUD = 10
    }
}
