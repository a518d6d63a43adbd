/*
 * Extends the status display with a Windows Forms message box that returns the user's
 * DialogResult, and with an error-message display.
 */
using System.Windows.Forms;
namespace RalleLin
{
    // User Interaction int
    public interface IUserInteractionInterface: IStatusDisplay
    {
        // Windows.Forms implementation
        DialogResult ShowMessageBox_WF(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon);
        void ShowErrorMessage(string message);
    }
}
