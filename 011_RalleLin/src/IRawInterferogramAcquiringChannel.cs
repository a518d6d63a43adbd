/*
 * Holds a channel's last oscilloscope sampling, raw interferogram and raw spectrum, each paired
 * with a read-out method that returns an OperationResult.
 */
using SelteTia;

namespace RalleLin
{
    public interface IRawInterferogramAcquiringChannel
    {
        RalleLin.ISpectrum LastOscilloscopeSampling { get; }
        RalleLin.ISpectrum LastRawInterferogram { get; }
        RalleLin.ISpectrum LastRawSpectrum { get; }
        OperationResult ReadOutOscilloscopeSamplingFromDevice();
        OperationResult ReadOutRawInterferogramFromDevice();
        OperationResult ReadOutRawSpectrumFromDevice();
    }
}
