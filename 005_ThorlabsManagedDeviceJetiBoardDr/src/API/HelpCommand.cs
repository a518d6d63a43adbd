/*
 * Help topics; values 1 to 8 match CategoryFirmware Parameter through Fetch, and Help is 0.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum HelpCommand {
        Help = 0,
        Para = 1,
        Conf = 2,
        Contr = 3,
        Calc = 4,
        Calib = 5,
        MMem = 6,
        Meas = 7,
        Fetch = 8
    }
}
