/*
 * Declares loading a trace from a file and saving one to a file, each by trace index.
 */
namespace FTSUserInterface.MainWindow
{
    public interface ITraceFileIOInterface
    {
        void LoadTraceFromFile(string fileName, int preferredTraceIndex);
        void SaveTraceToFile(string fileName, int traceIndex);
    }
}
