/*
 * Turns a kelvin temperature into a CIE1932Value, either returned or filled with a result code.
 */
namespace SelteTia
{
    public interface IColorAnalysis
    {
        CIE1932Value Get1932XYFromTemperature(double temperatureInKelvin);
        OperationResult Get1932XYFromTemperature(double temperatureInKelvin, CIE1932Value value);
    }
}
