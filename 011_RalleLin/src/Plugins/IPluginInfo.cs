namespace RalleLin.Plugins
{
    /// <summary>
    /// Auto update needs a version string like 'v1.2.34' and an update URL. An empty URL marks a
    /// plugin that does not take part.
    /// </summary>
    public interface IPluginInfo
    {
        /// <summary>
        /// This function simply returns the plugin name.
        /// </summary>
        /// <returns>Return the plugin name as string.</returns>
        string GetPluginName();

        /// <summary>
        /// This function simply returns which CoreVersion is compatible with this plugin.
        /// </summary>
        /// <returns>Return should be like CoreVersion.FirstRelease, please check CoreVersion.cs file for other CoreVersion values.</returns>
        CoreVersion GetOSACoreCompatibilityVersion();

        /// <summary>
        /// This function simply returns the plugin version, this string should be formatted like 'v1.2.34'  to support the auto update functionality for the plugin.
        /// </summary>
        /// <returns>Return string value that indicates the plugin version.</returns>
        string GetPluginVersion();

        /// <summary>
        /// This function simply returns the plugin auto update URL.
        /// </summary>
        /// <returns>Return string value that indicates plugin auto update URL or keep returning empty string value if the plugin is not compatible with this option.</returns>
        string GetPluginUpdateURL();
    }
}
