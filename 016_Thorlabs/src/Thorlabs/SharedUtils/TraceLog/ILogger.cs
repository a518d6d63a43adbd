/*
 * Declares the logging contract used by WorkflowCycles: an initialization step with its state
 * flag, output path and file settings, and error, info and warning writes, each in a message-only
 * form and a header-plus-message form.
 */
namespace Thorlabs.SharedUtils.TraceLog
{
    public interface ILogger
    {
        bool IsInitialized { get; }
        string LogFilename { get; }
        string LogPath { get; }
        string LogPathTarget { get; }
        bool Initialize();
        void SetOutputPath(string path, string name, bool withGuid);
        void WriteErrorLog(string message);
        void WriteErrorLog(string header, string message);
        void WriteInfoLog(string message);
        void WriteInfoLog(string header, string message);
        void WriteWarningLog(string message);
        void WriteWarningLog(string header, string message);
    }
}
