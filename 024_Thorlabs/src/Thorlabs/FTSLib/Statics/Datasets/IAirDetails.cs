/*
 * Read-only air conditions in Celsius, hectopascals and percent humidity.
 */
namespace Thorlabs.FTSLib.Statics.Datasets;

public interface IAirDetails
{
    double TemperatureInCelsius { get; }
    double PressureInHectoPascals { get; }
    double RelativeHumidityInPercent { get; }
}
