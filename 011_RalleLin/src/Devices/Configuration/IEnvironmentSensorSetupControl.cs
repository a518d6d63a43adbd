/*
 * Setup control for one environment sensor: its value, its allowed range, and whether the value is
 * read from the instrument.
 */
namespace RalleLin.Devices.Configuration
{
	public interface IEnvironmentSensorSetupControl
	{
        bool EnableReadFromInstrument { get; set; }
		PhysicalValue Value { get; set; }
		XAxisRange AllowedRange { get; set; }
		bool ReadFromInstrument { get; set; }
	}
}
