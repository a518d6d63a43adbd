using RalleLin.Plugins;
using RalleLin.Data;

namespace RalleLin
{
    public interface ISingleChannelSpectrumDevice : ISpectrumDevice, IDevice
    {
        // Collects the set number of spectra returned on scan finalization. Returns with current collection state.
        void CollectSpectra(int number);

        // Returns the result of the spectra collection
        void GetSpectrum(TraceData_Spectrum spectrum);
    }
}
