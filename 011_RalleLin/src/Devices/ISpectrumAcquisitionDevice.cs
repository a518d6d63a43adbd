/*
 * Spectrum acquisition device that adds events for when a single or a continuous acquisition
 * starts and for when acquisition stops.
 */
using System;

namespace RalleLin.Devices
{
    public interface ISpectrumAcquisitionDevice : IAcquisitionDevice, ISpectrumAcquiringDevice
    {
          event EventHandler OnSingleAcquisitionStarted;
          event EventHandler OnContinuousAcquisitionStarted;
          event EventHandler OnAcquisitionStopped;
    }
}
