/*
 * Bundles the output of PluginLoader.LoadPlugins: the loaded plugins, the files that threw while
 * loading and the files that loaded but held no matching type, all fixed at construction.
 */
namespace RalleLin.Plugins
{
    using System.Collections.Generic;

    public class PluginLoaderResult<T>
    {
        public T Data { get; }

        public IList<string> FilesWithLoadErrors { get; }

        public IList<string> FilesMissingImplementation { get; }

        public PluginLoaderResult(T result, IList<string> errors, IList<string> filesMissingImplementation)
        {
            this.Data = result;
            this.FilesWithLoadErrors = errors;
            this.FilesMissingImplementation = filesMissingImplementation;
        }
    }
}
