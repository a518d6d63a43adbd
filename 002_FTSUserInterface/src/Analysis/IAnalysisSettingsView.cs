namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Marks a view that edits the settings of an analysis; it is shown in a settings window.
    /// </summary>
    public interface IAnalysisSettingsView
    {
    }
}
