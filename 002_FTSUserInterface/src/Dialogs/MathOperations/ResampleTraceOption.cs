/*
 * Lists the three ways a trace can be resampled.
 */
namespace FTSUserInterface.Dialogs.MathOperations
{
    public enum ResampleTraceOption
    {
        ScaleFactor,
        FromTrace,
        PickDataPoints
    }
}
