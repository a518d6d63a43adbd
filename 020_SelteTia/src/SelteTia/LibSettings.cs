/*
 * Exposes library-wide settings: the trace log, debug level and auto-gain flag go straight to
 * native calls, and the limits of 8 spectrometers and 6 channels match the index ranges the
 * settings constructors check.
 */
using System.Runtime.InteropServices;

namespace SelteTia
{
   public partial class LibSettings : ILibSettings
   {
       /// <summary>
       /// Write-only: assigning an ID starts the native trace log with that value, and there is no
       /// getter to read it back.
       /// </summary>
       public virtual uint TraceLogFileID
       {
           set
           {
               Module1.FTS_StartWriteTraceLog(value);
           }
       }

       static unsafe public void SetDebugLevel(ushort debugLevel)
       {
           Module1.FTS_SetDebugLevel_std(debugLevel);
       }

       static unsafe public ushort GetDebugLevel()
       {
           return Module1.FTS_GetDebugLevel_std();
       }

       static unsafe public sbyte* SetDebugAutoGain([MarshalAs(UnmanagedType.I1)] bool debugAutoGain)
       {
           return Module1.FTS_SetDebugAutoGain_std(debugAutoGain);
       }

       public virtual unsafe string GetLibVersion()
       {
           return "3.39\0";
       }

       public virtual int MaxNumberOfSpectrometers()
       {
           return 8;
       }

       public virtual int MaxNumberOfChannels()
       {
           return 6;
       }
   }
}
