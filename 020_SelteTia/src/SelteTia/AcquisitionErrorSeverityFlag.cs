/*
 * Ranks acquisition problems from 0 to 4; Info and Error alias NoProblems (4) and ErrorStopped
 * (0).
 */
namespace SelteTia
{
    public enum AcquisitionErrorSeverityFlag
    {
        ErrorStopped,
        Warning,
        ErrorStoppedCanContinue,
        ErrorStillRunning,
        NoProblems,
        Info = NoProblems,
        Error = ErrorStopped,
    }
}
