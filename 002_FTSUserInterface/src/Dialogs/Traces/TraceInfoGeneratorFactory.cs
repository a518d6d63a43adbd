/*
 * Picks the property-list generator for a trace by the kind of its data. Function data is matched
 * by exact type. Otherwise the spectrum is tested with casts, so derived types also match. The
 * first matching test wins, in this order: cross section, FT spectrum, CCD spectrum, with the
 * plain spectrum generator as the fallback.
 */
using System;
using RalleLin;
using RalleLin.Data;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Traces
{
    internal class TraceInfoGeneratorFactory
    {
        public static ITraceInfoGenerator Create(ITrace trace)
        {
            // Without a device manager, the chosen generator receives null for it.
            return Create(trace, null);
        }

        /// <summary>
        /// Create the correct TraceInfoGenerator based on what the spectrum data type of the trace is.
        /// </summary>
        public static ITraceInfoGenerator Create(ITrace trace, RalleLin.Plugins.IDeviceManagerWithPlugins deviceManagerWithPlugins)
        {
            if (null == trace)
            {
                throw new ArgumentNullException("trace", "The trace must not be null when creating a trace info generator.");
            }

            // Exact type test, so a subclass of TraceDataFunction falls through to the spectrum
            // checks.
            if (typeof(TraceDataFunction) == trace.data.GetType())
            {
                return new TraceInfoGeneratorFunction(deviceManagerWithPlugins);
            }
            if (trace.data.GetSpectrum() as CrossSection != null)
            {
                return new TraceInfoGeneratorCrossSection(deviceManagerWithPlugins);
            }
            if (trace.data.GetSpectrum() as FTSpectrum != null)
            {
                return new TraceInfoGeneratorFTSpectrum(deviceManagerWithPlugins);
            }
            if (trace.data.GetSpectrum() as CCDSpectrum != null)
            {
                return new TraceInfoGeneratorCCDSpectrum(deviceManagerWithPlugins);
            }
            else
            {
                return new TraceInfoGeneratorSpectrumBase(deviceManagerWithPlugins);
            }
        }
    }
}
