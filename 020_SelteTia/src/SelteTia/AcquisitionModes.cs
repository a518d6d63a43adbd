/*
 * Acquisition modes numbered 1 to 7; no member has the value 0, so default(AcquisitionModes)
 * matches none of them.
 */
namespace SelteTia
{
    public enum AcquisitionModes
    {
        AcquisitionModeDoubleSidedF = 0x01,
        AcquisitionModeSingleSidedF = 0x02,
        AcquisitionModeDoubleSidedB = 0x03,
        AcquisitionModeSingleSidedB = 0x04,
        AcquisitionModeDoubleSidedFB = 0x05,
        AcquisitionModeSingleSidedFB = 0x06,
        AcquisitionModeSingleSidedRedstone = 0x07,
    }
}
