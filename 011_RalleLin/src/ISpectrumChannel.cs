/*
 * Channel with wavelength limits, a textual range and a method that fills a spectrum object
 * supplied by the caller.
 */
using RalleLin.Data;

namespace RalleLin
{
    public interface ISpectrumChannel: IChannel
    {
        double MinimumWavelength();
        double MaximumWavelength();

        string GetWavelengthRange();

        void GetSpectrum(TraceData_Spectrum spectrum);
    }
}
