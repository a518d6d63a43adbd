/*
 * Raises a separate event for each kind of raw data retrieved, and lets callers switch the
 * oscilloscope sampling view on or off.
 */
using System;
using SelteTia;

namespace RalleLin
{
    public interface IRawInterferogramAcquiringDevice
    {
        event EventHandler<NewMeasurementEventArgs> OnRetrievedOscilloscopeSampling;
        event EventHandler<NewMeasurementEventArgs> OnRetrievedRawInterferogram;
        event EventHandler<NewMeasurementEventArgs> OnRetrievedRawSpectrum;

        bool OscilloscopeSamplingViewEnabled { get; set; }
    }
}
