/*
 * Lists the states of an automatic procedure, from ready and ongoing to successful, failed or
 * interrupted.
 */
namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    public enum States
    {
        readyToStart,
        ongoingProcedure,
        successfullyFinishedProcedure,
        failedProcedure,
        interruptedProcedure
    }
}
