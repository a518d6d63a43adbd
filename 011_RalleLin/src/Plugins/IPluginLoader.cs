using System;
using System.Collections.Generic;

namespace RalleLin.Plugins
{
    /// <summary>
    /// Interface for obtaining device information.
    /// Called by a DeviceManager inside the original application, to find all instruments
    /// that were connected to the computer on startup and need control.
    /// </summary>
    public interface IPluginLoader
    {
        /// <summary>
        /// Load the plugin from all assemblies that are in the plugin folder.
        /// </summary>
        /// <typeparam name="T">Type of the plugin which is looked for.</typeparam>
        /// <param name="safeLoad">Safely load a plugin and skip failure if plugin fails to load</param>
        /// <returns>Pointer to the plugins that were found and loaded successfully.</returns>
        PluginLoaderResult<LinkedList<T>> LoadPlugins<T>(bool safeLoad = false) where T : class;
    }
}
