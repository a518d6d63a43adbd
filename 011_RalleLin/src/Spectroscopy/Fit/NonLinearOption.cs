/*
 * Chooses No or Free as the nonlinear option of a fit.
 */
namespace RalleLin.Spectroscopy.Fit
{
    public enum NonLinearOption
    {
        No,
        Free
    }
}
