/*
 * File extension constants, each including its leading dot.
 */
namespace RalleLin
{
    public static class FileFormatEndings
    {
        public const string ZipFile = ".zip";
        public const string HITRANParameterFile = ".par";
        public const string ExecutableFile = ".exe";
    }
}
