/*
 * Handles unhandled UI-thread exceptions. The handler appends each exception to a log file in the
 * application data folder, then shows it in an error message box, and then asks the application to
 * exit. The logged and the displayed text come from one builder, which adds version, OS, runtime
 * and architecture details, the exception type, its message and the stack trace.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RalleLin;

namespace FTSUserInterface
{
  public class CustomExceptionHandler
  {
    // Handle the UI exceptions by logging them, showing a dialog box and
    // exiting the application.
    public void OnThreadException(object sender, ThreadExceptionEventArgs t)
    {
      // Logging runs before the modal dialog, so the record is written before the user has to
      // dismiss anything.
      WriteExceptionToFile(t.Exception);

      // Show the error to the user
      ShowThreadExceptionDialog(t.Exception);

      Application.Exit();
}


    // Non-UI exceptions are not handled here.
    public void OnUnhandledException(object sender, UnhandledExceptionEventArgs t)
    {
    }

    private static void WriteExceptionToFile(Exception e)
    {
      // Opens in append mode, so each exception adds a timestamped block ending with a dashed
      // separator instead of replacing earlier entries.
      using (StreamWriter sw = new StreamWriter(ApplicationData.GetApplicationDataFolder() + "UnhandledExceptions.txt", true))
      {
        sw.WriteLine(DateTime.Now.ToString());
        sw.WriteLine(GenerateErrorMessage(e));
        sw.WriteLine("----------------------------");
      }
    }

    // Creates the error message and displays it.
    private static DialogResult ShowThreadExceptionDialog(Exception e)
    {
      return MessageBox.Show(GenerateErrorMessage(e), "Application Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    private static string GenerateErrorMessage(Exception e)
    {
      StringBuilder sb = new StringBuilder(90);
      sb.Append("An error has occurred in the software ");
      sb.AppendLine(GenerateVersionString());
      sb.AppendLine("Please contact Northwind tech support with the following information (press Ctrl+C to copy the text):");
      sb.AppendLine(e.GetType().ToString());
      sb.AppendLine(e.Message);
      sb.AppendLine("Stack Trace:");
      sb.Append(e.StackTrace);

      return sb.ToString();
    }

    private static string GenerateVersionString()
    {
      var versionInfo = new VersionInfo();
      return string.Format("(Version: {0:S} running on {1:S}; {2:S}; {3:S}).\r\n", versionInfo.GUIVersion, versionInfo.OperatingSystem, versionInfo.CLRVersion, versionInfo.Architechture);
    }

  }
}
