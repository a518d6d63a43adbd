/*
 * Lists trace properties for cross-section spectra. It accepts only array-backed traces whose
 * displayed spectrum is exactly CrossSection. Its ListProperties builds the whole listing itself
 * from data, environment and general entries, added in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using RalleLin.Data;
using RalleLin.Formatting;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Traces
{
    internal class TraceInfoGeneratorCrossSection : TraceInfoGeneratorSpectrumBase
    {
        public TraceInfoGeneratorCrossSection(RalleLin.Plugins.IDeviceManagerWithPlugins deviceManagerWithPlugins)
            : base(deviceManagerWithPlugins)
        {
        }

        public override bool IsGeneratorFor(ITrace trace)
        {
            TraceDataWithArray test = trace.data as TraceDataWithArray;
            if (null == test)
            {
                return false;
            }
            var spectrum = GetSpectrum(trace);
            return typeof(CrossSection) == spectrum.GetType();
        }

        public override IList<TraceInfoPropertyEntry> ListProperties(ITrace trace, RalleLin.Settings.UserExperienceLevel userExperienceLevel)
        {
            if (null == trace)
            {
                throw new ArgumentNullException("trace", "Cannot list the properties of a null trace.");
            }

            // The displayed spectrum is cast, so a spectrum that is not a CrossSection raises
            // ArgumentException here instead of failing later.
            var spc = GetSpectrum(trace) as RalleLin.Spectroscopy.CrossSection;
            if (null == spc)
            {
                throw new ArgumentException("Wrong type of spectrum passed to TraceInfoGeneratorCrossSection.", "trace");
            }

            // The collection is created from the spectrum and device manager, then filled, and
            // ToList returns its entries as a new plain list for the interface's return type.
            var resultList = new TraceInfoPropertyCollection(spc,deviceManagerWithPlugins);
            resultList.AddRange(UpdateDataInfo(spc));            
            resultList.AddRange(UpdateEnvironmentInfo(spc));

            //cross section has no special fields
            resultList.AddRange(UpdateGeneralPropertiesInfo(spc, userExperienceLevel));

            return resultList.ToList();
        }
    }
}
