namespace RalleLin.Analysis
{
    /// <summary>
    /// Class keeping track of settings and options used by analysis
    /// </summary>
    public abstract class AnalysisSettings
    {
        /// <summary>
        /// Constructor for AnalysisSettings
        /// </summary>
        protected AnalysisSettings()
        {
            // Every settings object starts with the description "Default".
            SettingsDescription = "Default";
        }

        /// <summary>
        /// Returns or sets the SettingsDescription 
        /// </summary>
        public string SettingsDescription { get; set; }
    }

}
