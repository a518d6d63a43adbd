/*
 * Finds the spectrum trace produced from the same measurement as a given interferogram trace by
 * comparing their FT spectrum metadata. Only fixed or device-fed, non-envelope interferograms
 * holding data are considered. The first matching spectrum in the collection is returned; if none
 * matches, the result is null.
 */
using System;
using RalleLin.Data;
using DortaTo;
using RalleLin.TraceMath;

namespace RalleLin.UserInterface
{
    public class InterferogramAndSpectrumMatch
    {
        public virtual ITrace IdentifyCorrespondingSpectrumTrace(ITrace interferogramTrace, ITraceCollection spectrumTraces)
        {
            if (interferogramTrace == null)
            {
                throw new ArgumentNullException("interferogramTrace", "The interferogram to match must not be null.");
            }
            if(spectrumTraces == null)
            {
                throw new ArgumentNullException("spectrumTraces", "Cannot search for a spectrum in a null spectrum trace collection");
            }

            TraceData_Interferogram rawInterferogramData = interferogramTrace.data as TraceData_Interferogram;
            // Non-interferogram data and envelope interferograms cannot be matched, so null is
            // returned instead of an exception.
            if (rawInterferogramData == null || rawInterferogramData.Type == SpectrumType.InterferogramEnvelope)
            {
                return null;
            }
            if (!IsUpdatedFromDeviceDirectly(interferogramTrace))
            {
                return null;
            }
            
            FTSpectrum interferogram = rawInterferogramData.GetSpectrum() as FTSpectrum;
            if (IsEmpty(interferogram))
            {
                return null;
            }

            // Traces whose data is not spectrum data are skipped. When several traces match,
            // collection order decides which one wins.
            foreach(ITrace trace in spectrumTraces)
            {
                TraceData_Spectrum spectrumData = trace.data as TraceData_Spectrum;
                if(spectrumData != null)
                {
                    FTSpectrum spectrum = spectrumData.GetSpectrum() as FTSpectrum;
                    if(SpectrumMetadataMatchesInterferogram(spectrum, interferogram))
                    {
                        return trace;
                    }
                }
            }
            return null;
        }

        private bool IsEmpty(FTSpectrum interferogram)
        {
            return interferogram == null || interferogram.Length == 0;
        }
        
        private bool SpectrumMetadataMatchesInterferogram(FTSpectrum spectrum, FTSpectrum interferogram)
        {
            // Every criterion must hold. Timestamps must be within 5 seconds either way (4.9 s
            // apart matches, 5.0 s does not). Instrument serial, channel, sensitivity mode value
            // and resolution mode value must all be equal. Both average counts must be at most 1.
            return spectrum != null
                && Math.Abs(spectrum.TimeStamp.Subtract(interferogram.TimeStamp).TotalSeconds) < 5.0
                && spectrum.InstrumentSerial == interferogram.InstrumentSerial
                && spectrum.ChannelIndex == interferogram.ChannelIndex
                && spectrum.SensitivityMode.value == interferogram.SensitivityMode.value
                && spectrum.ResolutionMode.value == interferogram.ResolutionMode.value
                && spectrum.AverageNum <= 1
                && interferogram.InterferogramAverageNum <= 1;
        }
        
        private bool IsUpdatedFromDeviceDirectly(ITrace interferogramTrace)
        {
            // Fixed traces count as device data without checking their update option.
            if (interferogramTrace.IsFix())
            {
                return true;
            }

            Trace trace = interferogramTrace as Trace;
            if (trace == null)
            {
                return false;
            }

            // Otherwise the trace must be a Trace whose update option implements
            // IOperationWithDataFromDevice. Other ITrace implementations are rejected.
            return trace.GetUpdateOption() is TraceMath.IOperationWithDataFromDevice;
        }
    }
}
