/*
 * Browses the files of one directory that match a prefix and a suffix. Initialize takes the
 * directory and returns a bool. Navigation then works by index or by asking for the next or
 * previous file name, with an existence check for each direction.
 */
namespace RalleLin.FileIO
{
    /// <summary>
    /// Browses through matching files of a directory.
    /// </summary>
    public interface IAutoFileLoader
    {
        bool Initialize(string dir);
        void GotoFileIndex(uint index);
        string GetNextFileName();
        string GetPreviousFileName();
        bool ExistsPreviousFile();
        bool ExistsNextFile();
        void SetFilePrefix(string prefix);
        string GetFilePrefix();
        void SetFileSuffix(string suffix);
        string GetFileSuffix();
        /// <summary>
        /// The total count and the current index are both unsigned, so an index can never be
        /// negative.
        /// </summary>
        uint TotalNumberOfMatchingFiles { get; }
        uint CurrentFileIndex { get; }
        string Directory { get; }
    }
}
