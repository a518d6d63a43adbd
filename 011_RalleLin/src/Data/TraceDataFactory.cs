/*
 * Chooses the concrete array-backed trace class for a spectrum type, and wraps copies of existing
 * spectra by delegating to TraceDataWithArray.
 */
using RalleLin.LongTermTracking;

namespace RalleLin.Data
{
    class TraceDataFactory
    {
        /// <summary>
        /// Interferogram and InterferogramEnvelope share one class. Any type not matched below,
        /// including EmissionSpectrum, falls through to TraceData_Spectrum.
        /// </summary>
        public virtual TraceDataWithArray CreateInstance(SpectrumType type)
        {
            // handle interferograms
            if (type == SpectrumType.Interferogram || type == SpectrumType.InterferogramEnvelope)
            {
                return new TraceData_Interferogram();
            }

            if (type == SpectrumType.RawInterferogram)
            {
                return new TraceData_RawInterferogram();
            }
            
            if (type == SpectrumType.OscilloscopeSampling)
            {
                return new TraceData_OscilloscopeSampling();
            }

            if (type == SpectrumType.RawSpectrum)
            {
                return new TraceData_RawSpectrum();
            }

            // Handle other kinds of spectrum (nm/optical spectrum etc)
            return new TraceData_Spectrum();
        }

        public virtual TraceDataWithArray CreateWithCopyOfSpectrum(ISpectrum contents)
        {
            // Delegates to the static helper on TraceDataWithArray; because the method is virtual,
            // a subclass can substitute its own creation.
            return TraceDataWithArray.CreateWithCopyOfSpectrum(contents);            
        }
    }
}
