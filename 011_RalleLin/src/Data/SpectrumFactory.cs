/*
 * Chooses the ISpectrum class for a record. A cross-section type gives CrossSection, instrument
 * type code 2 gives CCDSpectrum, code 0 gives FTSpectrum, and anything else gives SpectrumBase.
 * The TraceSpectrumStruct overload copies its contents into a new SpectrumStruct and then applies
 * the same rules.
 */
using RalleLin.Spectroscopy;
using SelteTia;

namespace RalleLin.Data
{
    public class SpectrumFactory
    {
        public static ISpectrum CreateSpectrum(SpectrumStruct spectrumStruct)
        {
            // The type test comes first, so a cross-section record becomes CrossSection whatever
            // its instrument type.
            if (SpectrumType.CrossSection.Equals((SpectrumType) spectrumStruct.type))
            {
                return new CrossSection(spectrumStruct);
            }
            else if (2 == spectrumStruct.instrumentType)
            {
                return new CCDSpectrum(spectrumStruct);
            }
            else if (0 == spectrumStruct.instrumentType)
            {
                return new FTSpectrum(spectrumStruct);
            }
            else
            {
                return new SpectrumBase(spectrumStruct);
            }
        }

        public static ISpectrum CreateSpectrum(TraceSpectrumStruct contents)
        {
            // The new record is sized to the trace's Length and has X and phase arrays only when
            // the trace uses them.
            var newStructData = new SpectrumStruct(contents.Length, contents.XAxisValuesInArray, contents.PhiValuesInArray);
            contents.CopyTo(newStructData);

            return CreateSpectrum(newStructData);
        }
    }
}
