/*
 * Defines a spectrometer exception that writes itself to a log when constructed. Each constructor
 * first lets the base class set the message, code, reference and inner exception, then writes the
 * log, so the entry reflects the finished exception.
 */
using System;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.CodedAperture.Runner
{
    /// <summary>
    /// Represents spectrometer specific errors that are traced to log
    /// </summary>
    public class LogTracedException : SpectrometerException
    {
        public LogTracedException(ILogger logger, string header, string message, ushort code, ReferenceSpectrometerException reference)
            : base(message, code, reference)
        {
            WriteLog(logger, header);
        }

        public LogTracedException(ILogger logger, string header, string message, Exception inner)
            : base(message, inner)
        {
            WriteLog(logger, header);
        }

        public LogTracedException(ILogger logger, string header, string message, ushort code, ReferenceSpectrometerException reference, Exception inner)
            : base(message, inner, code, reference)
        {
            WriteLog(logger, header);
        }

        private void WriteLog(ILogger logger, string header)
        {
            try
            {
                // A null or uninitialized logger skips logging, and any exception thrown while
                // logging is swallowed, so a logging failure cannot stop the exception from being
                // created.
                if (logger != null && logger.IsInitialized)
                {
                    // Without an inner exception a warning with the coded message is written; with
                    // one, an error with the full ToString text is written.
                    if (InnerException == null)
                    {
                        logger.WriteWarningLog(header, MessageWithCode);
                    }
                    else
                    {
                        logger.WriteErrorLog(header, ToString());
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
