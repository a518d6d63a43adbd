/*
 * Drives a dialog that cuts a trace down to an x-axis range. ShowDialog creates the form,
 * registers this controller with it and shows it. Changes to the method, the x range or the input
 * rebuild the preview through UpdatePreview. UpdatePreview puts the input into the preview, runs a
 * CutTrace over the from/to range in the chosen unit, then relabels the output trace and converts
 * it to the input's units. Failures are reported in message boxes and are not rethrown.
 */
using System;
using System.Windows.Forms;

using FTSGUI;

using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;

namespace FTSGUIController
{
    internal class CutTraceDialogController : MathDialogControllerWithXAxisRange
    {
        public CutTraceDialogController(ControllerFactory f)
            :   base(f)
        {
        }

        /// <summary>

        /// Lists the traces that this dialog accepts as input.

        /// </summary>

        public override void SetupInputSelector(Control gbTraces)

        {

            // Only traces that pass IsOkInputTrace are offered as input.
            SetupInputTraceCombo(gbTraces, IsOkInputTrace, OnInputTraceChanged);

        }


        public override void ShowDialog(IWin32Window parent)
        {
			CutTraceDialog dlg = new CutTraceDialog();
			dlg.StartPosition = FormStartPosition.CenterParent;
			dlg.RegisterController(this);
			// Show opens the dialog modelessly, so this method returns at once.
			dlg.Show(parent);
        }

        public override System.Xml.Linq.XElement Configuration
        {
            get
            {
                // No settings are saved, and any value assigned is ignored.
                return null;
            }
            set
            {
            }
        }

        protected override void OnMethodChange(object sender, EventArgs e)
        {
            UpdatePreview();
        }
        protected override void UpdatePreview()
        {
            try
            {
                // If the selected trace is not a TraceDataWithArray, the cast yields null and the
                // next line throws; the catch below reports it.
                TraceDataWithArray inputTrace = m_inputController.GetTrace(m_comboInputTrace.SelectedIndex) as TraceDataWithArray;
                m_settings.PrimaryYAxisUnit = inputTrace.GetYAxisUnit();

                string inputString = "Input";
                m_preview.SetTrace(InputTraceInPrevew, inputTrace, inputString);

                // This runs after the input is placed in the preview and before the output slot is
                // read.
                this.DoOperation();

                ITrace outputTrace = m_preview.Traces[OutputTraceInPrevew];
                outputTrace.Show = true;

                String outputString = "Output";
                outputTrace.data.Name = outputString;
                // Both curves then share the same x and y units in the preview.
                outputTrace.data.ConvertXAxisDataTo(inputTrace.GetXAxisUnit());
                outputTrace.data.ConvertYAxisDataTo(inputTrace.GetYAxisUnit());

                // The display is reset only when no arrays are shown yet.
                bool resetDisplay = (0 == m_preview.Display.DisplayedArrayNum) ? true : false;
                m_preview.UpdateDisplay(resetDisplay, true);
                m_preview.RedrawDisplay(true);

                // The name is set after the redraw, so the redraw used "Output". The stored data
                // then gets the input's name, or "Cut Trace" when that name is empty.
                if (inputTrace.Name != "")
                {
                    outputTrace.data.Name = inputTrace.Name;
                }
                else
                {
                    String traceString = "Cut Trace";
                    outputTrace.data.Name = traceString;
                }

                if (inputTrace.Comment != "")
                {
                    outputTrace.data.Comment = inputTrace.Comment;
                }
            }
            catch (Exception e)
            {
                String failureString = "Failure";
                System.Windows.Forms.MessageBox.Show("UpdatePreview() failed: " + e.Message + e.StackTrace, failureString,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }
        }

        protected override void OnXAxisRangeChange(object sender, EventArgs e)
        {
            // No preview is built while the range controller sets SuppressUpdate.
            if ( !m_xRangeController.SuppressUpdate)
            {
                UpdatePreview();
            }
        }

        private void DoOperation()
        {
            CutTrace cutTrace = null;
            try
            {
                double start = (double)m_nud_xMin.Value;
                double end = (double)m_nud_xMax.Value;
                // If the selected item is not a Unit, the unit becomes null.
                var unit = m_combo_xUnit.SelectedItem as Unit;
                XAxisRange range = new XAxisRange(start, end, unit);
                cutTrace = new CutTrace(range);
                // A failure here is shown in its own message box, and UpdatePreview then carries
                // on with whatever the output slot holds.
                DoOperation(cutTrace);
            }
            catch (Exception e)
            {
                String failureString = "Failure";
                System.Windows.Forms.MessageBox.Show("Cut Trace Operation failed: " + e.Message + e.StackTrace, failureString,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }
        }

        private void OnParametersChange(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        private static bool IsOkInputTrace(ITraceCollection traces, uint idx)
        {
            // Empty traces are left out of the input list.
            return !traces[idx].Empty;
        }
    }
}
