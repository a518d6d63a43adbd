/*
 * Lists instrument principles; FT and CCD are alias names sharing existing values.
 */
namespace SelteTia
{
    public enum InstrumentType
    {
        FourierTransform = 0,
        FabryPerot = 1,
        GratingWithCCD = 2,
        Raman = 3,
        FT = FourierTransform,
        CCD = GratingWithCCD
    };
}
