/*
 * Runs peak tracking on a spectrum and reports success when at least one peak is found.
 * DoInstruction clones the spectrum, lets the auto-setup work out a reference value from the copy,
 * and then passes the copy's data, that value and a fixed prominence of 3.01 to
 * LibraryAnalysis.PeakTrack; the outcome is kept in Results for the caller.
 */
using SelteTia;
using RalleLin;
using RalleLin.Analysis.AutoSetup;
using RalleLin.Data;

namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    public class HelpStepToFindPeaks : BaseStep
    {
        public HelpStepToFindPeaks(ISpectrum spectrum)
        {
            this.spectrum = spectrum;
            InstructionToUser = string.Empty;
        }
        public override bool DoInstruction()
        {
            // A null spectrum fails without running the analysis, and Results stays unset.
            if (spectrum == null)
            {
                return false;
            }
            //fixing our input reference wavelength
            SpectrumBase spectrumCopy = (SpectrumBase)spectrum.Clone();
            PhysicalValue refValue = new PeakTrackAnalysisAutoSetup().AutoSetupForGivenSpectrum(spectrumCopy);

            double prominence = 3.01; //Hardcoded

            LibraryAnalysis libraryAnalysis = new LibraryAnalysis();

            Results = libraryAnalysis.PeakTrack(spectrumCopy.ViewData(), refValue.value, prominence, 1, (int)spectrumCopy.Length, 10);

            // After a false return, Results still holds whatever PeakTrack returned, including a
            // result with no peaks.
            if (Results != null && Results.Number > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private ISpectrum spectrum;

        public PeakTrackAnalysisResult Results { get; private set; }
        public override string InstructionToUser { get; }
        public override string Status { get; set; }

        public override string OutputMessage { get; set; }
    }
}
