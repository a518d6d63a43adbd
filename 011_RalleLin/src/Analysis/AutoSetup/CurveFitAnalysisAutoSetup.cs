/*
 * Range auto-setup for curve fitting: it accepts any non-null, non-empty spectrum and otherwise
 * keeps the base range selection.
 */
namespace RalleLin.Analysis.AutoSetup
{
    sealed class CurveFitAnalysisAutoSetup : AnalysisRangeAutoSetup
    {
        protected override bool IsValidSpectrum(ISpectrum analyzedSpectrum)
        {
            if (analyzedSpectrum == null || analyzedSpectrum.Length == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
