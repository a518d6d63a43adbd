/*
 * The form holds no fitting logic of its own and passes its controls to a controller.
 * RegisterController must be called before the form loads, because the Load handler hands that
 * controller the status label, the preview box, the input and output group boxes, both range
 * buttons, the range boxes with their unit combo, and the curve-type combo. OK asks the controller
 * to apply the fit. Any exception is shown in a message box and leaves the dialog open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using FTSGUIController;

namespace FTSGUI
{
	/// <summary>
	/// Dialog for fitting a curve to a trace.
	/// </summary>
	internal partial class CurveFitDialog : System.Windows.Forms.Form
	{
        protected FTSGUIController.CurveFitDialogController m_controller;
        
		public CurveFitDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

        public void RegisterController(FTSGUIController.CurveFitDialogController c)
        {
            m_controller = c;
        }

		private void btnOk_Click(object sender, System.EventArgs e)
		{
            try
            {
                // A false result from Apply leaves the dialog open with no message, so the user
                // can change settings and try again.
                if (m_controller.Apply())
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
			}
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Failed to save calculated function trace. Error given was: " + ex.Message,  
               "Error",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            }
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}

		private void CurveFitDialog_Load(object sender, System.EventArgs e)
		{
            // A null controller throws here, so RegisterController has to come before Show or
            // ShowDialog.
            m_controller.RegisterStatusLabel(this.label_StatusMessage);
			m_controller.SetupPreview(gb_Preview);
            m_controller.SetupInputSelector(this.groupBox_Source);
            m_controller.SetupOutputSelector(this.groupBox_output);
            m_controller.SetupGetFromMarkersButton(this.button_GetFromMarkers);
            m_controller.SetupGetFromDisplayRangeButton(this.button_getFromDisplayRange);
            m_controller.SetupRangeControls(this.nud_From, this.nud_To, this.combo_RangeUnit);
            m_controller.RegisterOptionSelector(this.combo_curveType);
		}

	}
}
