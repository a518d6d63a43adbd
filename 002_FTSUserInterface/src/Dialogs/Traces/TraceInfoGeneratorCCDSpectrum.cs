/*
 * Lists trace properties for CCD spectra by extending the spectrum-base generator. It accepts only
 * traces whose array-backed data displays a spectrum of exactly the CCDSpectrum type. It then
 * appends integration time, smoothing and trigger mode to the inherited acquisition entries. The
 * service-mode entries are the inherited ones, returned after the same type check.
 */
using System;
using System.Collections.Generic;
using RalleLin;
using RalleLin.Data;
using RalleLin.Formatting;

namespace FTSUserInterface.Dialogs.Traces
{
    internal class TraceInfoGeneratorCCDSpectrum : TraceInfoGeneratorSpectrumBase
    {
        public TraceInfoGeneratorCCDSpectrum(RalleLin.Plugins.IDeviceManagerWithPlugins deviceManagerWithPlugins)
            : base(deviceManagerWithPlugins)
        {
        }

        /// <summary>
        /// Array-backed data is required first, then the displayed spectrum's type must match
        /// exactly, so a type derived from CCDSpectrum is not accepted by this test.
        /// </summary>
        public override bool IsGeneratorFor(ITrace trace)
        {
            TraceDataWithArray test = trace.data as TraceDataWithArray;
            if (null == test)
            {
                return false;
            }
            var spectrum = GetSpectrum(trace);
            return typeof(CCDSpectrum) == spectrum.GetType();
        }

        protected override IList<TraceInfoPropertyEntry> UpdateAcquisitionSettingsInfo(ISpectrum spectrum, RalleLin.Settings.UserExperienceLevel userExperienceLevel)
        {
            // Base entries are built first, so the three CCD entries follow them in the list, all
            // in the acquisition group.
            var resultList = base.UpdateAcquisitionSettingsInfo(spectrum, userExperienceLevel);

            var ccdSpectrum = spectrum as CCDSpectrum;

            if (null == ccdSpectrum)
            {
                throw new ArgumentException("Cannot update the ccd spectrum info on a non ccd spectrum.", "spectrum");
            }

            resultList.Add(new TraceInfoPropertyEntry(RalleLin.Plugins.TraceInfoFieldIdentifier.IntegrationTime,
                                                                NumberFormat.FormatValue(ccdSpectrum.IntegrationTimeInSeconds, new Second()),
                                                                PropertyGroupType.Acquisition));

            resultList.Add(new TraceInfoPropertyEntry(RalleLin.Plugins.TraceInfoFieldIdentifier.SpectrumSmooth,
                                                                ccdSpectrum.SmoothApplied.ToString(),
                                                                PropertyGroupType.Acquisition));

            resultList.Add(new TraceInfoPropertyEntry(RalleLin.Plugins.TraceInfoFieldIdentifier.TriggerMode,
                                                                ccdSpectrum.TriggerModeUsed.ToString(),
                                                                PropertyGroupType.Acquisition));
            return resultList;
        }

        protected override IList<TraceInfoPropertyEntry> UpdateServiceModeInfo(ISpectrum spectrum, RalleLin.Settings.UserExperienceLevel userExperienceLevel)
        {
            var resultList = base.UpdateServiceModeInfo(spectrum, userExperienceLevel);

            // Keeps the same precondition as the acquisition override: a spectrum that is not a
            // CCDSpectrum raises ArgumentException after the base entries were built.
            var ccdSpectrum = spectrum as CCDSpectrum;

            if (null == ccdSpectrum)
            {
                throw new ArgumentException("Cannot update the ccd spectrum info on a non ccd spectrum.", "spectrum");
            }

            return resultList;
        }
    }
}
