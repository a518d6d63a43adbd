/*
 * Names the two icons a message box can show: warning or error.
 */
namespace FTSUserInterface.Dialogs
{
    public enum FTSMessageBoxIcon
    {
        Warning,
        Error
    }
}
