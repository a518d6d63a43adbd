using FTSUserInterface.Properties;
using System;
using System.IO;
using System.Text;
using RalleLin.FileIO;

namespace FTSUserInterface.Scripting
{
    /// <summary>
    /// Represents a C# or Python script, optionally stored in a file on disk.
    /// </summary>
    public class ScriptFile : IRunnableScript
    {
        /// <summary>
        /// A new script has no file name and no contents, so it reads as "New", yields empty
        /// contents and starts as C#.
        /// </summary>
        public ScriptFile()
        {
           _fileName = null;
           _fileContents = null;
           _type = ScriptType.CSharp;
        }
        /// <summary>
        /// Gets or sets the type of of script.
        /// </summary>
        public ScriptType ScriptType
        {
            get
            {
                // With no file name the stored type is returned. Once a name is set, its ending
                // decides and overwrites the stored type, so a value given to the setter is
                // replaced on the next read.
                if (string.IsNullOrEmpty(_fileName))
                {
                    return _type;
                }
                // The name ending is matched against the Python ending from resources. Any other
                // ending, or none, counts as C#.
                if (_fileName.EndsWith(Resources.FileEnding_Python))
                {
                    _type = ScriptType.Python;
                }
                else
                {
                    _type = ScriptType.CSharp;
                }
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Returns a <see cref="ScriptFile"/> with default contents.
        /// </summary>
        /// <param name="type">The type of script; e.g. <see cref="ScriptType.CSharp"/> or <see cref="ScriptType.Python"/>.</param>
        public static ScriptFile DefaultScript(ScriptType type)
        {
            if (type == ScriptType.CSharp)
            {
                return DefaultCSharpScript();
            }
            return DefaultPythonScript();
        }
        /// <summary>
        /// Gets the full file name on disk.
        /// </summary>
        public string FullFileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }
        /// <summary>
        /// Returns true if the contents of the passed string match the contents of the file.
        /// </summary>
        /// <param name="text">The string to test against.</param>
        /// <returns><c>true</c> if the contents of the passed string match the contents of the file; otherwise <c>false</c>.</returns>
        public bool EqualsFileOnDisk(string text)
        {
            // Null and empty text both match only a stored hash of 0. SetFileContents stores 0 for
            // null or empty contents, so an empty editor matches an empty file.
            if (string.IsNullOrEmpty(text))
            {
                return (0 == _fileContentsHash);
            }
            // Hash codes are compared, not the text, so equal hashes count as unchanged. String
            // hash codes on .NET Framework are only guaranteed within one process, so the stored
            // hash is a baseline for this run only.
            return (text.GetHashCode() == _fileContentsHash);
        }
        /// <summary>
        /// Gets the name of the script (not including the path).
        /// </summary>
        public string NameOfFile
        {
            get
            {
                // Only null gives "New". An empty name goes on to FileSystem.GetFileName.
                if (_fileName == null)
                {
                    return "New";
                }
                return FileSystem.GetFileName(_fileName);
            }
        }
        /// <summary>
        /// Gets the contents of the script file.
        /// </summary>
        public string ScriptContents
        {
            get
            {
                // Contents are loaded lazily on first read when a name is set and nothing is held.
                // Empty contents trigger a new load on each read. Load throws when the file does
                // not exist.
                if ((string.IsNullOrEmpty(_fileContents)) && (_fileName != null))
                {
                    Load();
                }
                // Callers get an empty string, never null.
                if (_fileContents == null)
                {
                    return string.Empty;
                }
                return _fileContents;
            }
        }
        /// <summary>
        /// Sets the contents of the file.
        /// </summary>
        /// <param name="contents">The file contents.</param>
        public void SetFileContents(string contents)
        {
            // All content changes pass through here so the hash stays in step. Assigning
            // _fileContents directly would leave EqualsFileOnDisk comparing against an old hash.
            _fileContents = contents;
            if (string.IsNullOrEmpty(_fileContents))
            {
                _fileContentsHash = 0;
            }
            else
            {
                _fileContentsHash = _fileContents.GetHashCode();
            }
        }

        /// <summary>
        /// Loads the file from disk.
        /// </summary>
        private void Load()
        {
            // Load is only reached with a name set, but the check keeps it usable from other
            // callers.
            if (string.IsNullOrEmpty(_fileName))
            {
                throw new InvalidOperationException("Cannot load a script file before the name has been set.");
            }
            if (!File.Exists(_fileName))
            {
                throw new InvalidOperationException("Cannot open script file: " + _fileName + ". File does not exist. ");
            }
            // Going through SetFileContents records the hash of the text on disk, which is the
            // baseline for unsaved-change checks.
            SetFileContents(File.ReadAllText(_fileName));
        }
        private static ScriptFile DefaultCSharpScript()
        {
            // Default scripts have no file name, so ScriptType keeps the value set here.
            ScriptFile script = new ScriptFile() { ScriptType = ScriptType.CSharp };
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("using RalleLin;");
            sb.AppendLine("namespace OSAScript");
            sb.AppendLine("{");
            sb.AppendLine("    public class TestScript1 : RalleLin.RalleLinScript");
            sb.AppendLine("    {");
            sb.AppendLine("        /** The main method to run the script */ ");
            sb.AppendLine("        public override void Run()");
            sb.AppendLine("        {");
            sb.AppendLine("            // TODO: Enter your script code here ");
            sb.AppendLine("            return; // Return from Run() to terminate the script.");
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            sb.AppendLine("}");
            // The hash is taken from the default text, so an untouched default script compares
            // equal to its contents.
            script.SetFileContents(sb.ToString());
            return script;
        }
        private static ScriptFile DefaultPythonScript()
        {
            ScriptFile script = new ScriptFile() { ScriptType = ScriptType.Python };
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("# Create your own Python Script.");
            sb.AppendLine("# Make use of the objects _gui (of type IUserInterface), _deviceMgr (of type IDeviceManager) and _script (of type IScriptEngine) ");
            sb.AppendLine("import clr;");
            sb.AppendLine("import RalleLin;");
            sb.AppendLine("from RalleLin import *;");
            sb.AppendLine("from System import *;");
            sb.AppendLine("");
            script.SetFileContents(sb.ToString());
            return script;
        }

        private string _fileContents;
        /// <summary>
        /// A hash value of the file contents. Warning: hash values are not unique.
        /// </summary>
        private int _fileContentsHash;
        private ScriptType _type;

        /// <summary>
        /// the full file name on disk.
        /// </summary>
        private string _fileName;
    }
}
