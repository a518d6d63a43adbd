namespace RalleLin.Plugins
{
    /// <summary>
    /// Enum indicates which core version of the software is compatible with this plugin.
    /// In every new version of the core, new enum is added to allow the loading of external plugins that released for the version.
    /// Later version plugins are able to load with  earlier version core software.
    /// </summary>
    public enum CoreVersion
    {
        /// <summary>
        /// SR1 &amp; SR2 &amp; SP2 &amp; OSA1 &amp; OSA2 (SR1 OR SR2 OR SP2 OR OSA1 OR OSA2)
        /// </summary>
        FirstRelease,
        /// <summary>
        /// Core version 3.0.1
        /// </summary>
        v3_0_1
    }
}
