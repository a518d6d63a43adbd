using FTSUserInterface.Properties;
using System;

namespace FTSUserInterface.Scripting
{
    /// <summary>
    /// Decides by file name ending only. The file is never opened.
    /// </summary>
    static class ScriptingUtil
    {
        /// <summary>
        /// Returns true if script file.
        /// </summary>
        public static bool IsScriptFile(string inputFileName)
        {
            return IsCSharpScriptFile(inputFileName) || IsPythonScriptFile(inputFileName);
        }
        /// <summary>
        /// Returns true if C# script file.
        /// </summary>
        public static bool IsCSharpScriptFile(string inputFileName)
        {
            if (string.IsNullOrWhiteSpace(inputFileName))
            {
                return false;
            }
            // The name is lowercased first, so "Run.CS" matches like "run.cs". Null, empty or
            // whitespace-only names are never script files.
            return (inputFileName.ToLower().EndsWith(Resources.FileEnding_CSharp));
        }
        /// <summary>
        /// Returns true if python script file.
        /// </summary>
        public static bool IsPythonScriptFile(string inputFileName)
        {
            if (string.IsNullOrWhiteSpace(inputFileName))
            {
                return false;
            }
            return (inputFileName.ToLower().EndsWith(Resources.FileEnding_Python));
        }
    }
}
