/*
 * Contract for a controller that exposes its final wavelength calibration reading.
 */
namespace OSACalibrationTool.WavelengthCalibration
{
    public interface IWavlengthMeasurementController
    {
        WavelengthCalibrationReading FinalReading { get; }
    }
}
