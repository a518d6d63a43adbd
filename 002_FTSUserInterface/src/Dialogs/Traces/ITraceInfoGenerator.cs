/*
 * Describes a trace as a list of property entries, with IsGeneratorFor telling which traces a
 * given generator handles.
 */
using System.Collections.Generic;
using RalleLin;
using RalleLin.Settings;

namespace FTSUserInterface.Dialogs.Traces
{
    internal interface ITraceInfoGenerator
    {
        bool IsGeneratorFor(ITrace trace);
        /// <summary>
        /// When omitted, the experience level is the enum's default (zero) value.
        /// </summary>
        IList<TraceInfoPropertyEntry> ListProperties(ITrace trace, UserExperienceLevel userExperienceLevel = default(UserExperienceLevel));
    }
}
