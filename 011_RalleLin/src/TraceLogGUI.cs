using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Text;

namespace RalleLin
{
    /// <summary>
    /// Class to catch native logs in the C++ library
    /// </summary>
    public static class TraceLogGUI
    {
        /// <summary>
        /// Holds the whole in-memory log text; stays null until the first init or the first trace
        /// added.
        /// </summary>
        private static StringBuilder strFTSGui;

        public static void InitTraceGUI()
        {
            strFTSGui = new StringBuilder();
            // Each call to InitTraceGUI adds another listener, so repeated calls stack up
            // listeners.
            Trace.Listeners.Add(new DefaultTraceListener());
        }

        [Localizable(false)]
        public static void AddTrace(TraceLogLevel systemLogLevel, String message)
        {
            // Tags the entry with the calling thread's managed ID.
            AddTrace(systemLogLevel, Thread.CurrentThread.ManagedThreadId, message);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void AddTrace(TraceLogLevel systemLogLevel, int threadId, String message)
        {
            // Lazy init lets AddTrace be called before InitTraceGUI.
            if (strFTSGui == null)
            {
                InitTraceGUI();
            }
            // Timestamps use the current culture's local date-time format.
            String strDateTime = DateTime.Now.ToString();
            String logInfo;
            switch (systemLogLevel)
            {
                case TraceLogLevel.Information:
                    logInfo = strDateTime + "\t" + threadId.ToString() + "\tInformation: " + message + "\n";
                    break;
                case TraceLogLevel.Warning:
                    logInfo = strDateTime + "\t" + threadId.ToString() + "\tWarning: " + message + "\n";
                    break;
                case TraceLogLevel.Error:
                    logInfo = strDateTime + "\t" + threadId.ToString() + "\tError: " + message + "\n";
                    break;
                default:
                    logInfo = strDateTime + "\t" + threadId.ToString() + "\t" + message + "\n";
                    break;
            }

            // To avoid stack overflow resize the message queue when a certain number of units (\r\n\r\n) has been reached
            strFTSGui.AppendLine(logInfo);
            String curStr = strFTSGui.ToString();
            int indexOfSeparator = curStr.IndexOf("\n\r\n");
            // Each removed "\n\r\n" shortens the text by three characters, so this counts entries;
            // at 1024 or more the text is trimmed.
            if ((curStr.Length - curStr.Replace("\n\r\n", "").Length) / 3 >= 1024)
            {
                // The trim removes the text up to and including the first separator, dropping the
                // oldest entry to keep the log size bounded.
                strFTSGui = new StringBuilder(curStr.Remove(0, indexOfSeparator + 3));
            }
        }

      public static String GetTrace()
      {
        // Returns an empty string if nothing has been logged yet.
        return strFTSGui == null ? String.Empty : strFTSGui.ToString();
      }
    }
}
