using System;
using System.Windows.Forms;
using RalleLin;

namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    /// <summary>
    /// This interface is used for supporting the wavelength calibration procedure.
    /// The controller will choose a trace for its own internal use, and then opens
    /// a form to assist user for what to do. (The first step as well as other remaining steps)
    /// If the spectrum needed for the calibration is not loaded yet, then load it first.
    /// ---
    /// Calibration procedure should be able to inform the owning ownership, so the calibration
    /// dialog can be close automatically. The subscription is the event GoingToClose, and on the
    /// MainWindow side, once its event handler hook up the OnDialogClosing method, it should be
    /// able to cooperate the calibration procedure, so they should work well together.
    /// </summary>
    public interface IWavelengthCalibrationDialogController
    {
        /// <summary>
        /// Trace the calibration will use; NeedTraceForCalibration says whether one must still be
        /// supplied.
        /// </summary>
        void    SetTraceForCalibration(ITrace calibrationTrace);
        void    ShowCalibrator(Control ownerForm);

        /// <summary>
        /// Raised with this controller as the argument so the owner can close the dialog.
        /// </summary>
        event   EventHandler<IWavelengthCalibrationDialogController> GoingToClose;

        bool    NeedTraceForCalibration { get; }
        ITrace  CalibrationTrace { get; }
    }
}
