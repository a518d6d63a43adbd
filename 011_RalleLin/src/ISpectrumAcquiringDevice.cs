using System;
using RalleLin.Plugins;

namespace RalleLin
{
    // FTIR devices record interferograms. In houseinterferograms are always converted to  spectrum but both can be recorded.
    // In contrast, gratings record only spectrum data.
    public interface ISpectrumAcquiringDevice
    {
        /// <summary>
        /// Fires once for each spectrum retrieved.
        /// </summary>
        event EventHandler<NewMeasurementEventArgs> OnRetrievedSpectrum;
    }
}
