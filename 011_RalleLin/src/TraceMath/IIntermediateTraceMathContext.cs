/*
 * Carries the calculation mode, view, output trace index and device manager that are passed when
 * intermediate expressions become operations.
 */
using RalleLin.Plugins;

namespace RalleLin.TraceMath
{
    public interface IIntermediateTraceMathContext
    {
        MathCalculationType CalculationMode { get; set; }
        DisplayView DisplayedView { get; set; }
        uint IndexOfOutputTrace { get; set; }
        IDeviceManagerWithPlugins DeviceManager { get; set; }
    }
}
