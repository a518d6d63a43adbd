/*
 * Numbers the calculate commands 1 to 12, so no member has the default value 0.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum CalculateCommand {
        CCT = 1,
        CHROMUV = 2,
        CHROMXY = 3,
        CRI = 4,
        DARK = 5,
        DWLPE = 6,
        LIGHT = 7,
        PHOTO = 8,
        RADIO = 9,
        REFER = 10,
        RGB = 11,
        SPRAD = 12
    }
}
