namespace RalleLin.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Class implementing the plugin loader.
    /// </summary>
    public class PluginLoader : IPluginLoader
    {
        /// <summary>
        /// Gets Thor software core version for compatibility check
        /// </summary>
        public static CoreVersion CoreVersion;

        /// <summary>
        /// Gets an instance of the plugin loader.
        /// </summary>
        private static PluginLoader _instance
        {
            // Each access creates a new loader, so Instance does not return a shared single
            // instance.
            get
            {
                return new PluginLoader();
            }
        }

        /// <summary>
        /// Gets an instance of the plugin loader.
        /// </summary>
        public static PluginLoader Instance
        {
            get
            {
                return PluginLoader._instance;
            }
        }

        /// <summary>
        /// Prevents initialisation from outside of this class
        /// </summary>
        protected PluginLoader()
        {
        }

        /// <summary>
        /// Loads plugin dll's into the software.
        /// </summary>
        /// <typeparam name="T">Type of plugin to load.</typeparam>
        /// <param name="safeLoad">Set this to true to et use the plugin loaders safe-load process.</param>
        /// <returns>Linkedlist with loaded plugins.</returns>
        public PluginLoaderResult<LinkedList<T>> LoadPlugins<T>(bool safeLoad = false)
            where T : class
        {
            // Returns null, not an empty result, when the plugins folder does not exist, so
            // callers must check for null.
            string dir = GetPluginsDirectory();

            // Check that plugins dir exists.
            if (!Directory.Exists(dir))
            {
                return null;
            }

            // Look for plugin dll's.
            LinkedList<T> validPlugins = new LinkedList<T>();
            List<string> errorFiles = new List<string>();
            List<string> filesMissingImplementation = new List<string>();
            // The search pattern already limits results to Plugin_*.dll files.
            string[] plugins = Directory.GetFiles(dir, "Plugin_*.dll");
            foreach (string file in plugins)
            {
                // Make sure we only go through DLL files
                if (!IsDLLFile(file))
                {
                    continue;
                }

                // GetFiles returns full paths, so these comparisons are against full paths, not
                // bare file names.
                if (file.Equals("FTSCommon.dll") || file.Equals("RalleLin.dll"))
                {
                    // FTSCommon.dll "deprecated for newport plugin declaration"
                    // RalleLin.dll is the main software itself!
                    continue;
                }
                else
                {
                    // Any exception from one file is logged, and the file is recorded as an error.
                    // Loading then carries on with the next file, so plugins found earlier in this
                    // file are kept.
                    try
                    {
                        // Load the DLL into the software domain
                        Assembly loadFormataFrom = Assembly.LoadFile(file);

                        // Check that at least one plugin was exported in the dll.
                        bool fileMissingImplementation = true;
                        // One file can contribute several plugins. Each type that implements T is
                        // created separately.
                        foreach (Module module in loadFormataFrom.GetModules())
                        {
                            // When safeLoad is set to 'true' we attempt to load all dll files, and ignore type load errors.
                            IEnumerable<Type> allTypes = GetLoadableTypes(module, safeLoad);
                            // The interface is matched by name only, not by its full type
                            // identity.
                            foreach (Type type in allTypes)
                            {
                                // Look for the plugins that implement the correct interface (T).
                                if (!type.IsAbstract && type.GetInterface(typeof(T).Name) != null)
                                {
                                    // Exported plugin found.
                                    T validImplementation = (T)loadFormataFrom.CreateInstance(type.ToString());
                                    validPlugins.AddLast(validImplementation);
                                    fileMissingImplementation = false;
                                }
                            }
                        }

                        // Check for exported plugins.
                        if (fileMissingImplementation)
                        {
                            filesMissingImplementation.Add(file);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Loaded a file which was incopatible with the software.
                        string error = string.Format("Failed to load the file {0:S} during plugin loading, file is not compatible with DortaLia Core software. Error was: {1:S}", file, exception.Message);
                        // For type load failures, the message of each loader exception is added to
                        // the log text.
                        ReflectionTypeLoadException reflectionTypeLoadException = exception as ReflectionTypeLoadException;
                        if (reflectionTypeLoadException != null)
                        {
                            if (reflectionTypeLoadException.LoaderExceptions != null && reflectionTypeLoadException.LoaderExceptions.Count() > 0)
                            {
                                foreach (Exception loaderException in reflectionTypeLoadException.LoaderExceptions)
                                {
                                    error += Environment.NewLine + "- from LoaderExceptions:" + Environment.NewLine + (loaderException.Message ?? "unknown");
                                }
                            }
                        }
                        TraceLogGUI.AddTrace(TraceLogLevel.Warning, error);

                        errorFiles.Add(file);
                    }
                }
            }

            // Return valid plugin objects and any error files.
            return new PluginLoaderResult<LinkedList<T>>(validPlugins, errorFiles, filesMissingImplementation);
        }

        /// <summary>
        /// Gets the plugins directory.
        /// </summary>
        /// <returns>The full path to the plugins directory.</returns>
        public static string GetPluginsDirectory()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");
        }

        /// <summary>
        /// Helps finding if a file is an DLL file.
        /// </summary>
        /// <param name="fileName">Name of the file to test.</param>
        /// <returns>Returns true if it is a DLL file.</returns>
        private static bool IsDLLFile(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            return fi.Extension.Equals(".dll");
        }

        /// <summary>
        /// Gets loadable types from the given module, which may or may not fail to load (determined by <paramref name="safeLoad"/>).
        /// </summary>
        /// <param name="module">Module to get loadable types for.</param>
        /// <param name="safeLoad">Determines if the loading is safe, i.e. will load any type possible, rather than fail in case of a problem.</param>
        /// <returns>Loadable types of the module.</returns>
        private static IEnumerable<Type> GetLoadableTypes(Module module, bool safeLoad)
        {
            // Without safeLoad, one type that fails to load makes the whole file fail. With
            // safeLoad, only the types that did load are kept.
            try
            {
                return module.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                if (!safeLoad)
                {
                    // We do not want safe load, so rethrow.
                    throw;
                }

                return e.Types.Where(t => t != null);
            }
        }
    }
}
