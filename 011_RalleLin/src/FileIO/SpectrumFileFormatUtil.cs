/*
 * Maps file names to spectrum file formats by their ending and answers which formats can be read,
 * are CSV-compatible or hold several spectra.
 */
namespace RalleLin.FileIO
{
    public static class SpectrumFileFormatUtil
    {
        public static SpectrumFileFormat GetFileFormatFromFileName(string inputFileName)
        {
            if (string.IsNullOrWhiteSpace(inputFileName))
            {
                return SpectrumFileFormat.Unknown;
            }
            string lowerCaseFileName = inputFileName.ToLower();
            // Enum values are tried in declaration order and the first matching ending wins; the
            // name is lower-cased, so an ending matches only if it is returned in lower case.
            foreach (SpectrumFileFormat value in System.Enum.GetValues(typeof(SpectrumFileFormat)))
            {
                string fileEnding = FileSystem.GetFileEnding(value);
                // Formats with no ending are skipped, so they are never returned from this loop.
                if (!string.IsNullOrEmpty(fileEnding) && lowerCaseFileName.EndsWith(fileEnding))
                {
                    return value;
                }
            }
            return SpectrumFileFormat.Unknown;
        }

        public static bool IsReadableSpectrumFile(string inputFileName)
        {
            return IsReadableSpectrumFileFormat(GetFileFormatFromFileName(inputFileName));
        }

        public static bool IsReadableSpectrumFileFormat(SpectrumFileFormat fileFormat)
        {
            // Seven formats are readable as spectra; ZippedText and XML are not among them.
            return SpectrumFileFormat.ThorlabsSPF2 == fileFormat || SpectrumFileFormat.ThorlabsSPF2X == fileFormat || SpectrumFileFormat.CSV == fileFormat || SpectrumFileFormat.ZippedCSV == fileFormat || SpectrumFileFormat.JCampDX == fileFormat || SpectrumFileFormat.HitranXSC == fileFormat || SpectrumFileFormat.Text == fileFormat;
        }

        public static bool IsReadableFunctionFile(string inputFileName)
        {
            SpectrumFileFormat fileFormatFromFileName = GetFileFormatFromFileName(inputFileName);
            // XML files are treated as function files, not spectrum files.
            return SpectrumFileFormat.XML == fileFormatFromFileName;
        }

        public static bool IsCSVCompatibleFileFormat(SpectrumFileFormat fileFormat)
        {
            switch (fileFormat)
            {
                case SpectrumFileFormat.CSV:
                case SpectrumFileFormat.Text:
                case SpectrumFileFormat.ZippedText:
                    // CSV, Text, ZippedText and ZippedCSV all count as CSV-compatible.
                    return true;
            }
            return fileFormat == SpectrumFileFormat.ZippedCSV;
        }

        public static bool CanContainMultipleSpectra(SpectrumFileFormat fileFormat)
        {
            // Only the two SPF2 formats can hold more than one spectrum.
            return SpectrumFileFormat.ThorlabsSPF2 == fileFormat || SpectrumFileFormat.ThorlabsSPF2X == fileFormat;
        }

        public static bool CanContainMultipleSpectra(string inputFileName)
        {
            return CanContainMultipleSpectra(GetFileFormatFromFileName(inputFileName));
        }
    }
}
