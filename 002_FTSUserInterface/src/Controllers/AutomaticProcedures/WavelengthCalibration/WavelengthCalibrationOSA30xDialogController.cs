/*
 * Runs the OSA300-series wavelength calibration from a modal dialog. Once a calibration trace is
 * set, a calibration procedure is built and its steps are listed in the dialog. StartProcess runs
 * the steps on a worker thread, and CalibrateInstrument writes a calibration built from the
 * accurate step's measured wavelength into the instrument. StartProcess, CalibrateInstrument and
 * CancelCalibration all use the procedure that SetTraceForCalibration creates, so it must run
 * first. Closing raises GoingToClose to inform the owner.
 */
using RalleLin;
using RalleLin.Devices;
using OSACalibrationTool.WavelengthCalibration;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using MessageBox = System.Windows.MessageBox;
using FTSUserInterface.Dialogs.Calibration;
using RalleLin.Devices.OSA30X;

namespace FTSUserInterface.Controllers.AutomaticProcedures.WavelengthCalibration
{
    public class WavelengthCalibrationOSA30xDialogController : IDisposable, IWavelengthCalibrationDialogController
    {
        public States procedureStage;
        /// <summary>
        /// Stops a second StartProcess run; it is set before the worker task starts and cleared by
        /// the task's continuation.
        /// </summary>
        private bool isProccessRunning;
        private ProcedureForWavelengthCalibration calibrateRefProcedure;
        private FTSUserInterface.Dialogs.Calibration.WavelengthCalibration window;
        private OSA activeDevice;
        private ITrace calibrationTrace;
        public ITrace CalibrationTrace
        {
            get
            {
                return this.calibrationTrace;
            }
        }

        /// <summary>
        /// True until a trace has been given, either to the two-argument constructor or through
        /// SetTraceForCalibration.
        /// </summary>
        public bool NeedTraceForCalibration
        {
            get
            {
                return this.CalibrationTrace == null;
            }
        }

        public event EventHandler<IWavelengthCalibrationDialogController> GoingToClose;


        public WavelengthCalibrationOSA30xDialogController(OSA activeDevice)
        {
            // Without a device the constructor returns before the dialog is created.
            if (activeDevice == null)
            {
                MessageBox.Show("No device connected.");
                return;
            }
            this.activeDevice = activeDevice;
            isProccessRunning = false;
            this.window = new FTSUserInterface.Dialogs.Calibration.WavelengthCalibration(this);
        }

        /// <summary>
        /// Creates both the dialog and, through SetTraceForCalibration, the procedure, so
        /// StartProcess can follow directly.
        /// </summary>
        public WavelengthCalibrationOSA30xDialogController(OSA activeDevice, ITrace calibrationTraces)
        {
            if (activeDevice == null)
            {
                MessageBox.Show("No device connected.");
                return;
            }
            this.calibrationTrace = calibrationTraces;
            this.activeDevice = activeDevice;
            isProccessRunning = false;
            this.window = new FTSUserInterface.Dialogs.Calibration.WavelengthCalibration(this);
            this.SetTraceForCalibration(calibrationTraces);
        }

        public void SetTraceForCalibration(ITrace calibrationTrace)
        {
            this.calibrationTrace = calibrationTrace;
            // Each call builds a new procedure, adds its steps to the dialog's list, and
            // subscribes the dialog to the procedure's status changes.
            this.calibrateRefProcedure = new ProcedureForWavelengthCalibration(this.activeDevice as IDeviceWithUserCalibratableWavelength, calibrationTrace);
            foreach (IStep step in calibrateRefProcedure.Steps)
            {
                this.window.StepsList.Items.Add(step);
            }
            calibrateRefProcedure.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(window.CalibrationProcedure_StepStatusChanged);
        }

        public async void StartProcess()
        {
            this.cts = new CancellationTokenSource();
            CancellationToken ct = this.cts.Token;
            // Cancelling the token, which CancelCalibration does, tells the procedure it was
            // cancelled by the user.
            ct.Register(() =>
            {
                this.calibrateRefProcedure.CancelledByUser();
            });

            // While an earlier run is still finishing, this call is turned away and the user is
            // asked to retry.
            if (isProccessRunning)
            {
                MessageBox.Show("Previous measurement is finishing. Please try again in a few seconds.");
                return;
            }

            isProccessRunning = true;
            // Because the token is passed in, a run cancelled before the task starts never enters
            // the loop; the continuation clears the running flag in every case.
            await Task.Run(() =>
            {
                try
                {
                    this.calibrateRefProcedure.PrepareForStartingProcedure();

                    // The dialog is refreshed once before the first step and after each DoStep,
                    // receiving state, message and needsCalibration.
                    window.UpdateButtonAndTextBox(this.calibrateRefProcedure.procedureCurrentState, this.calibrateRefProcedure.OutputMessage, this.calibrateRefProcedure.needsCalibration);

                    while (calibrateRefProcedure.procedureCurrentState == States.ongoingProcedure)
                    {
                        calibrateRefProcedure.DoStep();
                        window.UpdateButtonAndTextBox(this.calibrateRefProcedure.procedureCurrentState, this.calibrateRefProcedure.OutputMessage, this.calibrateRefProcedure.needsCalibration);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception: " + ex);
                }
            }, ct).ContinueWith(_ => isProccessRunning = false);
        }

        internal bool CalibrateInstrument()
        {
            // Devices that are not OSADeviceBase get an error message in the dialog, and no
            // calibration is written.
            OSADeviceBase osa = this.activeDevice as OSADeviceBase;
            if (osa == null)
            {
                this.window.UpdateButtonAndTextBox(this.calibrateRefProcedure.procedureCurrentState, "Failed to save a new calibration into the instrument because there was an error identifying the instrument.\nPlease try again.", false);
                return false;
            }

            try
            {
                OSA300Device instrumentUnderCalibration = osa as OSA300Device;
                // The new calibration is built from the existing one plus one new point.
                var prevCalibration = WavelengthCalibration_MainPage.ReadExistingCalibration(osa);

                var newCalibrationPoints = new UserWavlengthCalibrationMeasurement();

                var reading = new WavelengthCalibrationReading();
                // The reading pairs the reference wavelength, as the nominal value, with the
                // accurate step's measured wavelength, as the instrument's reading.
                reading.NominalWavelength_nm_vac = GeneralMethods.GetReferenceWavelength(instrumentUnderCalibration); //the ref wavelength
                // A zero reference counts as missing and goes to the catch below, which reports
                // the failure.
                if (reading.NominalWavelength_nm_vac == 0)
                {
                    throw new Exception("Not found a valid value for the reference.");
                }
                reading.TimeStamp = DateTime.Now;
                reading.OSAWavelength_nm_vac = this.calibrateRefProcedure.MeasuredWavelength; //the measured wavelength

                newCalibrationPoints.InsertCalibrationPoint(reading);

                //Generate new instrument calibrations
                var calibrationGenerator = new OSA20X_WavelengthCalibrationGenerator(prevCalibration, newCalibrationPoints);
                // Saving and then re-reading the calibration follow; if either throws, the catch
                // reports the error and the method returns false.
                DeviceWavelengthCalibration newCalibration = calibrationGenerator.GenerateNewCalibration();

                //Save calibration to instrument
                CalibrationUpdatePage.SaveCalibrationToDevice(osa, newCalibration);

                //Read calibration from instrument in order to update the software with the updated coefficients
                instrumentUnderCalibration.ReadWavelengthCalibration();
                this.window.UpdateButtonAndTextBox(this.calibrateRefProcedure.procedureCurrentState, "New calibration successfully saved into the instrument.", this.calibrateRefProcedure.needsCalibration);
                return true;
            }
            catch (Exception ex)
            {
                // Both failure paths pass false for needsCalibration, while success passes the
                // procedure's own value.
                this.window.UpdateButtonAndTextBox(this.calibrateRefProcedure.procedureCurrentState, "Failed to save a new calibration into the instrument. Error: " + ex, false);
                return false;
            }
        }

        public void ShowCalibrator(System.Windows.Forms.Control ownerForm)
        {
            WindowsFormsUtil.SetOwnerOfWindow(ownerForm, this.window);
            window.ShowDialog();
        }

        /// <summary>
        /// While a run is ongoing, cancelling the token stops it and keeps the dialog open;
        /// otherwise the dialog and controller are closed.
        /// </summary>
        internal void CancelCalibration()
        {
            if (calibrateRefProcedure.procedureCurrentState == States.ongoingProcedure)
            {
                this.cts.Cancel();
            }
            else
            {
                this.CloseController();
            }
        }

        public void CloseController()
        {
            // Raised before the window closes and before the disposed flag is set.
            this.GoingToClose?.Invoke(this, this);
            if (window != null)
            {
                window.Close();
            }
            // Dispose(bool) only sets the disposed flag; the public Dispose is what removes the
            // handler.
            Dispose(true);
        }

        #region IDisposable Support
        private CancellationTokenSource cts;
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            // A new delegate for the same method and target compares equal to the subscribed one,
            // so this detaches the dialog from the procedure.
            this.calibrateRefProcedure.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.window.CalibrationProcedure_StepStatusChanged);
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
