/*
 * Drives a dialog that zeroes out an x-range of one selected trace and previews the result. A
 * change of input trace, method or x-range reruns UpdatePreview. It places the input in the
 * preview, applies a ZeroOutTrace over the range read from the min, max and unit controls, and
 * shows the output converted to the input's units and named after it. Failures are reported in
 * message boxes rather than thrown, and the dialog keeps no configuration.
 */
using System;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;

using System.Diagnostics.CodeAnalysis;
namespace FTSGUIController
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1633:FileMustHaveHeader", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    internal class ZeroOutDialogController : MathDialogControllerWithXAxisRange
    {
        /// <summary>
        /// Lists the traces that this dialog accepts as input.
        /// </summary>
        public override void SetupInputSelector(Control gbTraces)
        {
            SetupInputTraceCombo(gbTraces, IsOkInputTrace, OnInputTraceChanged);
        }

        /// <summary>
        /// The dialog is shown modeless with Show, so this returns at once while the dialog stays
        /// open with this controller registered.
        /// </summary>
        public override void ShowDialog(IWin32Window parent)
        {
            FTSGUI.ZeroOutDialog dialog = new FTSGUI.ZeroOutDialog();
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.RegisterController(this);
            dialog.Show(parent);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns null and ignores assigned values, so no settings are saved or restored.
        /// </summary>
        public override System.Xml.Linq.XElement Configuration
        {
            get
            {
                return null;
            }

            set
            {
            }
        }

        public ZeroOutDialogController(ControllerFactory factory)
            : base(factory)
        {
        }

        protected override void OnMethodChange(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        protected override void UpdatePreview()
        {
            try
            {
                // A selected trace that is not TraceDataWithArray gives null here, and the
                // resulting exception ends in the message box below.
                TraceDataWithArray input = m_inputController.GetTrace(m_comboInputTrace.SelectedIndex) as TraceDataWithArray;
                // The preview's primary y-axis unit follows the input trace.
                m_settings.PrimaryYAxisUnit = input.GetYAxisUnit();
                {
                    uint inputIndex = InputTraceInPrevew;
                    m_preview.SetTrace(inputIndex, input, "Input");
                }

                // Runs the zero-out; the result is then read back from the preview's output slot.
                DoOperation();
                Trace output = m_preview.Traces.GetTrace(OutputTraceInPrevew) as Trace;
                output.Show = true;
                output.data.Name = "Output";
                // The output is converted to the input's x and y units so that both curves share
                // the same axes.
                output.data.ConvertXAxisDataTo(input.GetXAxisUnit());
                output.data.ConvertYAxisDataTo(input.GetYAxisUnit());
                m_preview.UpdateDisplay(false, true);
                m_preview.RedrawDisplay(true);
                // After the redraw, the output is renamed after the input, or "Zeroed Out" when
                // the input's name is empty. A non-empty comment is copied as well.
                if (input.Name != string.Empty)
                {
                    output.data.Name = input.Name;
                }
                else
                {
                    output.data.Name = "Zeroed Out";
                }

                if (input.Comment != string.Empty)
                {
                    output.data.Comment = input.Comment;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("UpdatePreview() failed: " + ex.Message + ex.StackTrace, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        protected override void OnXAxisRangeChange(object sender, EventArgs e)
        {
            // No preview is computed while the range controller's SuppressUpdate is set.
            if (!m_xRangeController.SuppressUpdate)
            {
                GC.KeepAlive(this);
                UpdatePreview();
            }
        }

        private void DoOperation()
        {
            try
            {
                // Reads the range straight from the min and max boxes and the unit combo. A combo
                // item that is not a Unit becomes null here.
                double min = (double)m_nud_xMin.Value;
                double max = (double)m_nud_xMax.Value;
                Unit xUnit = m_combo_xUnit.SelectedItem as Unit;
                XAxisRange range = new XAxisRange(min, max, xUnit);
                RalleLin.TraceMath.ZeroOutTrace method = new RalleLin.TraceMath.ZeroOutTrace(range);
                DoOperation(method);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Zero Out Operation failed: " + ex.Message + ex.StackTrace, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void OnParametersChange(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        /// <summary>
        /// Accepts only non-empty traces that hold interferogram, spectrum, oscilloscope sampling,
        /// raw interferogram or raw spectrum data.
        /// </summary>
        private static bool IsOkInputTrace(ITraceCollection traces, uint idx)
        {
            if (traces[idx].Empty)
            {
                return false;
            }

            ITraceData data = traces[idx].data;
            return data.IsInterferogram() || data.IsSpectrum() || data.IsOscilloscopeSampling() || data.IsRawInterferogram() || data.IsRawSpectrum();
        }
    }
}
