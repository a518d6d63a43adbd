/*
 * Describes a dialog that lets the user pick an output trace and a name, each from a list with an
 * initial selection, where UserCanEditName tells whether the name is editable.
 */
namespace FTSUserInterface.Dialogs
{
    public interface IDialogWithOutputTraceSelection
    {
        void SetupSelector(string[] traceItems, int initiallySelectedTraceItem);
        int SelectedTraceItem { get; set; }
        bool UserCanEditName { get; }
        void SetUpNameSelector(string[] nameItems, int initiallySelecteNameItem);
        int SelectedNameItem { get; set; }
        string SelectedName { get; set; }

    }
}
