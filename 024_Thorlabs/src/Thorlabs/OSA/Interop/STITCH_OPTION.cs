/*
 * Names three stitching modes: keep originals (0), average (1) and ramp (2).
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public enum STITCH_OPTION
    {
        STITCH_KEEP_ORIGINALS = 0,

        STITCH_AVERAGE = 1,

        STITCH_RAMP = 2
    }
}
