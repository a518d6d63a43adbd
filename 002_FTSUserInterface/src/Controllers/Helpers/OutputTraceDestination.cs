namespace FTSUserInterface.Controllers.Helpers
{
    /// <summary>
    /// Where the text typed in a dialog's name selector is stored on the output trace; the values
    /// follow the order of the selector entries.
    /// </summary>
    public enum OutputTraceDestination
    {
        StoreTraceName = 0,
        StoreTraceComment = 1
    }
}
