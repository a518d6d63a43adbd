/*
 * Declares a single Interrupt call for automatic procedures that can be stopped.
 */
namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    public interface IInterruptable
    {
        void Interrupt();
    }
}
