/*
 * Checks whether a path names a zip archive and extracts an executable from it, returning a
 * string.
 */
namespace FTSUserInterface.Controllers.FileIO
{
    public interface IFileUnzip
    {
        bool IsZipArchive(string fullPathAndFileNameOfArchive);
        string ExtractExecutableFromArchive(string fullPathAndFileNameOfArchive);
    }
}
