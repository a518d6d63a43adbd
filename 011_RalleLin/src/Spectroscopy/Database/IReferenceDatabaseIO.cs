using RalleLin.Spectroscopy;

namespace RalleLin.Spectroscopy.Database
{
    /// <summary>
    /// Provides a file interface, can be used to allow for testing the database interface with mocks.
    /// </summary>
    public interface IReferenceDatabaseIO
    {
        /// <summary>
        /// Returns true, if a file with the given file name exists, false otherwise.
        /// </summary>
        /// <param name="fileName">The absolute path and filename for which to check.</param>
        /// <returns>True if the file exists, false otherwise.</returns>
        bool FileExists(string fileName);

        /// <summary>
        /// Returns true, if the default directory of references exists, false otherwise.
        /// </summary>
        bool ReferenceDirectoryExists();

        /// <summary>
        /// Return the absolute path to the database file where references are stored. If the directory
        /// does not exist, it will need to be created first.
        /// </summary>
        string ReferenceDirectory { get; }

        /// <summary>
        /// Return the absolute path and file name of the file in the <see cref="ReferenceDirectory"/> that holds
        /// a description of the database format.
        /// </summary>
        string FileNameOfDatabaseMetadataFile { get; }
    }
}
