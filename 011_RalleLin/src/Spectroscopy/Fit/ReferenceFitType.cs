/*
 * Selects LinearLeastSquares, the default 0, or LevenbergMarquard as the reference fit method.
 */
namespace RalleLin.Spectroscopy.Fit
{
    public enum ReferenceFitType
    {
        LinearLeastSquares,
        LevenbergMarquard
    }
}
