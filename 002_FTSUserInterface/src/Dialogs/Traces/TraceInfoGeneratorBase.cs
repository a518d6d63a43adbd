/*
 * Shared base for generators that turn a trace into a list of labelled property entries.
 * Subclasses decide which traces they handle and which entries to list. They use the static
 * helpers to reach the displayed spectrum and to format timestamps.
 */
using System;
using System.Collections.Generic;
using RalleLin;
using RalleLin.Formatting;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Traces
{
    /// <summary>
    /// Base class to be used when creating list of "properties" for a trace
    /// </summary>
    internal abstract class TraceInfoGeneratorBase : ITraceInfoGenerator
    {
        protected RalleLin.Plugins.IDeviceManagerWithPlugins deviceManagerWithPlugins;

        public abstract bool IsGeneratorFor(ITrace trace);

        public abstract IList<TraceInfoPropertyEntry> ListProperties(ITrace trace, RalleLin.Settings.UserExperienceLevel userExperienceLevel);

        protected TraceInfoGeneratorBase(RalleLin.Plugins.IDeviceManagerWithPlugins deviceManagerWithPlugins)
        {
            this.deviceManagerWithPlugins = deviceManagerWithPlugins;
        }

        protected static ISpectrum GetSpectrum(ITrace trace)
        {
            return trace.data.GetDisplayedSpectrum();
        }

        protected static string FormatDate(DateTime dateAndTime)
        {
            return dateAndTime.ToString("yyyy.MM.dd");
        }

        /// <summary>
        /// Gives the time twice, as passed in and converted to UTC. For example, 14:05:03.250 local
        /// in a zone two hours ahead of UTC yields "14:05:03.250 (12:05:03.250 UTC)".
        /// </summary>
        protected static string FormatTime(DateTime dateAndTime)
        {
            DateTime utcTime = dateAndTime.ToUniversalTime();
            return dateAndTime.ToString("HH:mm:ss.fff") + " (" + utcTime.ToString("HH:mm:ss.fff") + " UTC)";
        }
    }
}
