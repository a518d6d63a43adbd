/*
 * Holds the calculation mode, displayed view, output trace index and device manager, all given to
 * the constructor and settable afterwards; it has no behaviour of its own.
 */
namespace RalleLin.TraceMath
{
	public class IntermediateTraceMathContext : IIntermediateTraceMathContext
	{
		public IntermediateTraceMathContext(MathCalculationType mode, DisplayView display, uint indexOfOutputTrace, Plugins.IDeviceManagerWithPlugins deviceManager)
		{
			this.CalculationMode = mode;
			this.DisplayedView = display;
			this.IndexOfOutputTrace = indexOfOutputTrace;
			this.DeviceManager = deviceManager;
		}

		public MathCalculationType CalculationMode { get; set; }
		public DisplayView DisplayedView { get; set; }
		public uint IndexOfOutputTrace { get; set; }
		public RalleLin.Plugins.IDeviceManagerWithPlugins DeviceManager { get; set; }
	}
}
