/*
 * Groups three environment sensor controls, for temperature, pressure and humidity, each using the
 * same setup control interface.
 */
namespace RalleLin.Devices.Configuration
{
    public interface IEnvironmentSensorSetupPanel
    {
        IEnvironmentSensorSetupControl Temperature { get; }
        IEnvironmentSensorSetupControl Pressure { get; }
        IEnvironmentSensorSetupControl Humidity { get; }
    }
}
