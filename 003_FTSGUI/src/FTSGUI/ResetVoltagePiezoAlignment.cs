using System;
using System.Windows.Forms;

namespace FTSGUI
{
    /// <summary>
    /// Holds the three XY voltage sets the reset dialog switches between; the caller fills them
    /// before opening it.
    /// </summary>
    public class ResetVoltagePiezoAlignment
    {
        /// <summary>
        /// Returns the dialog's result only; the chosen voltages are not written back here.
        /// </summary>
        public DialogResult OpenResetVoltageDialog()
        {
            ResetVoltagePiezoAlignmentDialog dialog = new ResetVoltagePiezoAlignmentDialog(this);
            dialog.ShowDialog();
            DialogResult result = dialog.DialogResult;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Typed as ValueType, so any boxed struct is accepted; the dialog decides how to read it.
        /// </summary>
        public ValueType xyVoltageUserSelected
        {
            get;
            set;
        }
        public ValueType xyVoltageCurrent
        {
            get;
            set;
        }
        public ValueType xyVoltageLastAutomaticAlignment
        {
            get;
            set;
        }
    }
}
