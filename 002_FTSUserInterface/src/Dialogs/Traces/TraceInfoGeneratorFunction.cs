/*
 * Builds the property list shown for traces whose data is exactly a TraceDataFunction;
 * IsGeneratorFor decides whether this generator applies. ListProperties checks the trace first. It
 * then adds, in order, the function name, one entry per named parameter and the x and y axis units
 * to a collection. That collection is bound to the trace's spectrum and the base class's device
 * manager.
 */
using System;
using System.Collections.Generic;
using RalleLin;
using RalleLin.Data;
using RalleLin.Plugins;
using RalleLin.Settings;

namespace FTSUserInterface.Dialogs.Traces
{
    internal class TraceInfoGeneratorFunction : TraceInfoGeneratorBase
    {
        public TraceInfoGeneratorFunction(IDeviceManagerWithPlugins deviceManagerWithPlugins)
            : base(deviceManagerWithPlugins)
        {
        }

        public override bool IsGeneratorFor(ITrace trace)
        {
            // Exact type equality, so subclasses of TraceDataFunction do not match here.
            return typeof(TraceDataFunction) == trace.data.GetType();
        }

        public override System.Collections.Generic.IList<TraceInfoPropertyEntry> ListProperties(ITrace trace, UserExperienceLevel userExperienceLevel)
        {
            if (trace == null)
            {
                throw new ArgumentNullException("trace", "Cannot list the properties of a null trace.");
            }
            // The as-cast also accepts subclasses, so this check is looser than IsGeneratorFor.
            TraceDataFunction item = trace.data as TraceDataFunction;
            if (item == null)
            {
                throw new ArgumentException("Cannot update the function info on a non functional trace.", "trace");
            }
            TraceInfoPropertyCollection traceInfoPropertyCollection = new TraceInfoPropertyCollection(trace.Spectrum, deviceManagerWithPlugins);
            traceInfoPropertyCollection.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.SpectrumType, item.GetFunction().Name(), PropertyGroupType.Data));
            Dictionary<string, double> parameters = item.GetParameters();
            // A null dictionary adds no parameter entries. Otherwise each key becomes a field
            // label, and its value is formatted with the current culture.
            if (parameters != null)
            {
                foreach (KeyValuePair<string, double> parameter in parameters)
                {
                    traceInfoPropertyCollection.Add(new TraceInfoPropertyEntry(parameter.Key, parameter.Value.ToString(), PropertyGroupType.Data));
                }
            }
            traceInfoPropertyCollection.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.XAxisUnit, item.xAxisUnit.ToString(), PropertyGroupType.Data));
            traceInfoPropertyCollection.Add(new TraceInfoPropertyEntry(TraceInfoFieldIdentifier.YAxisUnit, item.yAxisUnit.ToString(), PropertyGroupType.Data));
            return traceInfoPropertyCollection.ToList();
        }
    }
}
