/*
 * Declares a script backed by a file: its language, path, name and contents, and a check of
 * whether some text matches the file on disk.
 */
namespace FTSUserInterface.Scripting
{
    public interface IRunnableScript
    {
        ScriptType ScriptType { get; set; }

        string FullFileName { get; set; }

        bool EqualsFileOnDisk(string text);

        string NameOfFile { get; }

        string ScriptContents { get; }

        void SetFileContents(string contents);
    }
}
