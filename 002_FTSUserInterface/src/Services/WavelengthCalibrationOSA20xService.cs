namespace FTSUserInterface.Services
{
    using System.Threading.Tasks;
    using OSACalibrationTool.WavelengthCalibration;
    using OSACalibrationTool.PowerCalibration;
    using RalleLin;

    /// <summary>
    /// Service that wraps the OSA calibration tool functionality to provide wavelength
    /// calibration using the provided _userMeasurement for OSA20X
    /// </summary>
    public class WavelengthCalibrationOSA20xService : IWavelengthCalibrationService
    {
        private readonly OSA osaDevice;

        public WavelengthCalibrationOSA20xService(OSA osaDevice)
        {
            this.osaDevice = osaDevice;
        }

        /// <summary>
        /// Read the existing calibration
        /// </summary>
        public DeviceWavelengthCalibration ReadExistingCalibration()
        {

            // Reads on a worker thread but blocks the caller on Result until the read completes. A
            // fault comes out wrapped in an AggregateException.
            return Task<DeviceWavelengthCalibration>.Factory.StartNew(() =>
            {
                var wavelengthSync = new OSA20X_CalibrationSynchronization(osaDevice);
                return wavelengthSync.ReadWavelengthCalibration();

            }).Result;
        }

        /// <summary>
        /// From the user measurement, generate a new calibration 
        /// </summary>
        public DeviceWavelengthCalibration Calibrate(DeviceWavelengthCalibration _existingCalibration, UserWavlengthCalibrationMeasurement _userMeasurement)
        {
            // Builds the new calibration from the existing one plus the user's measurement.
            // Nothing is written to the device here; WriteWavelengthCalibration does that.
            var calGen = new OSA20X_WavelengthCalibrationGenerator(_existingCalibration, _userMeasurement);
            return calGen.GenerateNewCalibration();
        }

        /// <summary>
        /// Provided a new device wavelength calibration, write it to the device
        /// </summary>
        public void WriteWavelengthCalibration(DeviceWavelengthCalibration newCalibration)
        {
            //Write CAL to device
            var wavSync = new OSA20X_CalibrationSynchronization(osaDevice);
            // A new synchronization object is made for every write; none is kept between calls.
            wavSync.WriteWavelengthCalibration(newCalibration);
        }
    }
}
