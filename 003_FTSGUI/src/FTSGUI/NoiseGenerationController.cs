/*
 * Adds noise to the active trace at a signal-to-noise ratio the user picks. The input checks
 * require the active trace to hold data and not be a function. The dialog stores its SNR in dB (40
 * by default) in m_SNR. GetOperator builds an AddNoiseOperation from whatever m_SNR holds at that
 * moment, which is zero if GetUserInput has not run.
 */
using System;
using System.Windows.Forms;

namespace FTSGUI
{
    internal class NoiseGenerationController : ManualTraceMathManipulationController
    {
        protected double m_SNR;

        protected override void CheckInputData()
        {
            AssertActiveTraceIsNotEmpty();
            AssertActiveTraceIsNotFunction();
        }

        protected override void GetUserInput()
        {
            QuerySelectionDialog dlg = new QuerySelectionDialog();

            // When the GUI object is a window it becomes the dialog's owner, so CenterParent
            // centres on it; otherwise the same dialog is shown without an owner.
            if(this.m_gui is IWin32Window)
            {
                dlg.Query = "Select desired Signal to Noise Ratio [dB]";
                dlg.SelectedValue = 40;
                dlg.View = QueryView.PowerRatioDB;
                dlg.StartPosition = FormStartPosition.CenterParent;

                if (DialogResult.OK != dlg.ShowDialog( (IWin32Window)this.m_gui ))
                {
                    // Any result other than OK ends the operation by throwing, so m_SNR keeps its
                    // previous value.
                    throw new OperationCanceledException();
                }
            }
            else
            {
                dlg.Query = "Select desired Signal to Noise Ratio [dB]";
                dlg.SelectedValue = 40;
                dlg.View = QueryView.PowerRatioDB;
                dlg.StartPosition = FormStartPosition.CenterParent;

                if (DialogResult.OK != dlg.ShowDialog())
                {
                    throw new OperationCanceledException();
                }
            }
                        

            m_SNR = dlg.SelectedValue;
        }

        protected override void GenerateSuccessStatusMessage()
        {
            m_statusMessage = string.Format("Operation performed successfully");
        }

        protected override void GenerateFailureStatusMessage(Exception error)
        {
            string message = @"Failed to add noise to the trace: {0:S}.";
            m_statusMessage = string.Format(message, error.Message);
        }

        protected override RalleLin.TraceMath.Operation GetOperator()
        {
            // The SNR in dB goes to the operation unchanged; no conversion to a linear ratio
            // happens here.
            RalleLin.TraceMath.AddNoiseOperation operation = new RalleLin.TraceMath.AddNoiseOperation(m_SNR);
            SetInputAndOutputTrace(operation);

            return operation;
        }
    }
}
