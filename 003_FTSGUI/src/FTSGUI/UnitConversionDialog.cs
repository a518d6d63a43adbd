/*
 * Hands each tab's controls (x-axis units, y-axis units, resolution) to a sub-controller, then
 * recalculates whichever tab is shown. SetController must run before the form loads, because the
 * Load handler dereferences m_controller.
 */
using System;
using System.Windows.Forms;

namespace FTSGUI
{
    internal partial class UnitConversionDialog : Form
    {
        FTSGUIController.MathDialog.UnitConversionDialogController m_controller;

        public UnitConversionDialog()
        {
            InitializeComponent();
        }

        public void SetController(FTSGUIController.MathDialog.UnitConversionDialogController controller)
        {
            m_controller = controller;
        }

        private void UnitConversionDialog_Load(object sender, EventArgs e)
        {
            m_controller.m_XAxisUnitController.SetupXAxisControls(nud_InputX, cbFromUnitX, lbl_AnswerX, cbToUnitX, cb_AtmosphericConditions, nud_ExcitationWaveLength, pnl_RamanShiftSettings, pnl_AtmosphericSettings);
            m_controller.m_YAxisUnitController.SetupYAxisControls(nud_InputY, cbFromUnitY, lbl_AnswerY, cbToUnitY);
            m_controller.m_resolutionController.SetupResolutionControls(nud_InputRes, cbFromUnitRes, nud_ResPosition, cb_AtUnitRes, lbl_AnswerRes, cbToUnitRes, lbl_At);

            // Only the x-axis result is computed here because the designer opens the form on tab
            // index 0.
            m_controller.m_XAxisUnitController.UpdateResult();
        }

        private void UnitConversionDialog_Shown(object sender, EventArgs e)
        {
            nud_InputX.Select();
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (0 == tabControl.SelectedIndex)
            {
                m_controller.m_XAxisUnitController.UpdateResult();
            }
            else if (1 == tabControl.SelectedIndex)
            {
                m_controller.m_YAxisUnitController.Update();
            }
            else if (2 == tabControl.SelectedIndex)
            {
                m_controller.m_resolutionController.UpdateResult();
            }
            else
            {
                // The designer adds exactly three pages, so indices 0 to 2 cover every tab; adding
                // a fourth page without a branch here would throw.
                throw new Exception("Unknown index in tab control");
            }
        }

        private void nud_Input_Enter(object sender, EventArgs e)
        {
            NumericUpDown nud = sender as NumericUpDown;
            
            if (nud != null)
            {
                // Selecting all text on focus lets a typed number replace the old value instead of
                // being appended to it.
                nud.Select(0, nud.Text.Length);
            }
        }
    }
}
