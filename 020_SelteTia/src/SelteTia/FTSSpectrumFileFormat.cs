/*
 * File formats numbered 0 to 10 in order; NumberOfFormats is 11, the count, not a format.
 */
namespace SelteTia
{
    public enum FTSSpectrumFileFormat
    {
        SPCFile = 0,
        CSVFile,
        SPF2File,
        TextFile,
        MatlabV5File,
        ZippedCSVFile,
        ZippedTextFile,
        JCampDXFile,
        HitranCrossSectionFile,
        SPF2XFile,
        XMLFile,

        NumberOfFormats
    }
}
