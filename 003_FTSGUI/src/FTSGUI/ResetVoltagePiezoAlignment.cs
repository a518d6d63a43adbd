/*
 * Holds three X/Y voltage pairs for a piezo device: its current alignment, its last automatic
 * alignment and the pair the user picks. The constructor reads the first two from the device and
 * seeds the user pick with the current pair. OpenResetVoltageDialog runs the editing dialog, which
 * reads the first two and writes the user pick only on OK. The properties hold boxed Points, which
 * the dialog casts back.
 */
using System;
using System.Windows.Forms;

namespace FTSGUI
{
    public class ResetVoltagePiezoAlignment
    {
        /// <summary>
        /// Reads the device's current voltages and those of its last automatic alignment.
        /// </summary>
        public ResetVoltagePiezoAlignment(RalleLin.IDeviceWithPiezoAlignment piezoDevice)
        {
            Tuple<int, int> current = piezoDevice.GetPiezoAlignmentCoordinates();
            Tuple<int, int> lastAutomatic = piezoDevice.GetLastAutomaticPiezoAlignmentCoordinates();
            xyVoltageCurrent = new System.Drawing.Point(current.Item1, current.Item2);
            xyVoltageLastAutomaticAlignment = new System.Drawing.Point(lastAutomatic.Item1, lastAutomatic.Item2);
            // Seeding means a cancelled dialog leaves the user pick equal to the current voltages.
            xyVoltageUserSelected = xyVoltageCurrent;
        }
        public DialogResult OpenResetVoltageDialog()
        {
            ResetVoltagePiezoAlignmentDialog dialog = new ResetVoltagePiezoAlignmentDialog(this);
            dialog.ShowDialog();
            // Returns OK only after the dialog has stored the new pair in xyVoltageUserSelected.
            DialogResult result = dialog.DialogResult;
            GC.KeepAlive(this);
            return result;
        }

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
