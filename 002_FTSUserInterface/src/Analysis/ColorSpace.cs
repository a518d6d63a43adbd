/*
 * Names the three CIE chromaticity color spaces a chromaticity plot can select.
 */
namespace FTSUserInterface.Analysis
{
    public enum ColorSpace
    {
        CIE1931,
        CIE1960,
        CIE1976
    }
}
