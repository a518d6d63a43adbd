using System.Collections.Generic;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// It is designed to select one math function from a dictionary.
    /// The key part of each item is the function name, and the corresponding
    /// value part is a usage example of this function name.
    /// </summary>
    internal interface IMathFunctionDialog
    {
        event System.EventHandler OnUserClickOk;
        event System.EventHandler OnDialogClosing;
        string SelectedFunction { get; }
        /// <summary>
        /// Keys are function names and values are usage examples; SelectedFunction returns a key.
        /// </summary>
        void SetFunctions( Dictionary<string, string> functions );
        System.Windows.Forms.DialogResult ShowModalDialog( System.Windows.Forms.Form owner );
    }
}
