/*
 * Holds the three unit-conversion controllers, created once per instance, and opens a new
 * UnitConversionDialog on each Show call, handing it this object through SetController. With a
 * parent, the dialog is centred on it and shown modelessly with that owner; otherwise it is shown
 * without an owner.
 */
using System.Windows.Forms;
using FTSGUI;

namespace FTSGUIController.MathDialog
{
    class UnitConversionDialogController
    {
        #region Members

        public readonly UnitConversionController_Resolution m_resolutionController = new UnitConversionController_Resolution();

        public readonly UnitConversionController_XAxisUnits m_XAxisUnitController = new UnitConversionController_XAxisUnits();

        public readonly UnitConversionController_YAxisUnits m_YAxisUnitController = new UnitConversionController_YAxisUnits();

        #endregion

        #region Public Methods

        public UnitConversionDialogController()
        {
        }

        public void Show(Control parent)
        {
            var dlg = new UnitConversionDialog();
            dlg.SetController(this);
            if (parent != null)
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.Show(parent);
            }
            else
                dlg.Show();
        }

        #endregion
    }
}
