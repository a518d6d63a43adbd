/*
 * Spectrum file formats numbered 0 to 11. Unknown is last rather than zero, so a default value
 * means SPC.
 */
namespace RalleLin
{
    public enum SpectrumFileFormat
    {
        SPC = 0,
        CSV = 1,
        ThorlabsSPF2 = 2,
        Text = 3,
        MatlabVersion5 = 4,
        ZippedCSV = 5,
        ZippedText = 6,
        JCampDX = 7,
        HitranXSC = 8,
        ThorlabsSPF2X = 9,
        XML = 10,
        Unknown = 11
    }
}
