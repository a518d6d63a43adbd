/*
 * Sorts command-line arguments into at most one script file and a list of readable spectrum files;
 * a null argument array leaves both empty.
 */
using System;
using System.Collections.Generic;

namespace FTSUserInterface
{
  public sealed class CommandLineChecker
  {
    public CommandLineChecker(string[] commandlineArguments)
    {
      _spectrumFiles = new List<string>();
      _scriptfile = null;

      if (commandlineArguments == null) return;

      foreach (var arg in commandlineArguments)
      {
        // Executable and DLL paths are never treated as input, even if a check below would accept
        // them.
        if (arg.EndsWith(Properties.Resources.FileEnding_Executable) || arg.EndsWith(Properties.Resources.FileEnding_DLL)) continue;

        // If several script files are given, the last one wins, and the script check is made
        // before the spectrum check.
        if (Scripting.ScriptingUtil.IsScriptFile(arg))
          _scriptfile = arg;
        else if (RalleLin.FileIO.SpectrumFileFormatUtil.IsReadableSpectrumFile(arg))
          _spectrumFiles.Add(arg);
      }
    }

    public IEnumerable<string> ReadableSpectrumFiles
    {
      get { return _spectrumFiles; }
    }

    public string ScriptFile
    {
      get { return _scriptfile; }
    }

    private List<string> _spectrumFiles;
    private string _scriptfile;
  }
}
