/*
 * Chooses the calibration dialog controller for an OSA by its device series. Also supplies the
 * OSA200-series controller, which opens its own calibration window and needs no trace.
 */
using FTSUserInterface.Dialogs.Calibration;
using System;
using RalleLin;
using RalleLin.Devices;
using MessageBox = System.Windows.MessageBox;

namespace FTSUserInterface.Controllers.AutomaticProcedures.WavelengthCalibration
{
    /// <summary>
    /// Creates the wavelength calibration dialog controller that matches the series of the device.
    /// </summary>
    public abstract class WavelengthCalibrationDialogController
    {
        /// <summary>
        /// Returns null for any device that is not an OSA and for any series other than OSA200 or
        /// OSA300, so callers must check the result.
        /// </summary>
        public static IWavelengthCalibrationDialogController GetDialogController(IDeviceWithUserCalibratableWavelength device)
        {
            OSA osa = device as OSA;
            if (osa != null)
            {
                switch (osa.DeviceSerie)
                {
                    case Series.OSA200:
                        return new WavelengthCalibrationOSA20xDialogController(osa);
                    case Series.OSA300:
                        return new WavelengthCalibrationOSA30xDialogController(osa);
                }
            }

            return null;
        }
    }

    public class WavelengthCalibrationOSA20xDialogController : IDisposable, IWavelengthCalibrationDialogController
    {
        /// <summary>
        /// Stored by SetTraceForCalibration and exposed through CalibrationTrace, but not passed to
        /// the window created here.
        /// </summary>
        private ITrace calibrationTrace;
        private readonly OSA osaDevice;
        public ITrace CalibrationTrace
        {
            get
            {
                return this.calibrationTrace;
            }
        }

        public bool NeedTraceForCalibration
        {
            get
            {
                //No trace needed for this kind of devices.
                return false;
            }
        }

        public event EventHandler<IWavelengthCalibrationDialogController> GoingToClose;

        public WavelengthCalibrationOSA20xDialogController(OSA activeDevice)
        {
            this.osaDevice = activeDevice;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public void SetTraceForCalibration(ITrace calibrationTrace)
        {
            this.calibrationTrace = calibrationTrace;
        }

        public void ShowCalibrator(System.Windows.Forms.Control ownerForm)
        {
            // A new window is created on each call and shown modally, so this call returns only
            // after the window closes.
            WavelengthCalibrationOSA20xMainWindow calibrator = new WavelengthCalibrationOSA20xMainWindow(this.osaDevice, this);
            calibrator.Closed += CalibationWindow_Closed;
            calibrator.ShowDialog();
        }

        /// <summary>
        /// Listeners get GoingToClose before the controller disposes itself; Dispose here only
        /// suppresses finalization.
        /// </summary>
        private void CalibationWindow_Closed(object sender, EventArgs e)
        {
            this.GoingToClose?.Invoke(this, this);
            Dispose();
        }
    }
}
