using System;

namespace RalleLin.Plugins.CCT
{
    /// <summary>
    /// Device handed to the host by the compact spectrometer plug-in. The plug-in activates a
    /// device when it is connected and disposes it when the plug-in shuts down.
    /// </summary>
    public interface ICompactSpectrometerPlugin : ISpectrumDevice, IDisposable
    {
        void Activate();
    }
}
