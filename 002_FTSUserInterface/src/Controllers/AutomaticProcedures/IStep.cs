using System.ComponentModel;


namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    /// <summary>
    /// This interface is used for automatic procedures -- A serie of steps are defined to perform the procedure.
    /// Each step is an individual object which implements the IStep interface. Each step has its own implementation
    /// on the DoInstruction() method. Therefore, the procedure itself can work independently from the steps (that is quite generic).
    /// ---
    /// For users, the procedure with its implementation of IStep is used to provide an instruction to guide where is the next step,
    /// and then by doing the instruction, it should be able to update the status automatically.
    /// ---
    /// At the end of the client, once the the status becomes successful or fail, the output should be able to show a message indicates
    /// what would be the current situation of FTS box.
    /// </summary>
    public interface IStep : INotifyPropertyChanged
    {
        /// <summary>
        /// Carries out this step. The bool tells the procedure whether the step succeeded.
        /// </summary>
        bool    DoInstruction();
        string  InstructionToUser { get; }
        /// <summary>
        /// Settable so the procedure can mark progress; changes are reported through
        /// PropertyChanged.
        /// </summary>
        string  Status { get; set; }
        string  OutputMessage { get; }
    }
}
