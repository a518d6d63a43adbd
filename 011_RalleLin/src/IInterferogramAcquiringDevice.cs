/*
 * Spectrum device that raises an event for each retrieved interferogram and reports whether it is
 * virtual.
 */
using System;

namespace RalleLin
{
    public interface IInterferogramAcquiringDevice: ISpectrumDevice, IDevice
    {
        event EventHandler<NewMeasurementEventArgs> OnRetrievedInterferogram;

        bool IsVirtual { get; }
    }
}
