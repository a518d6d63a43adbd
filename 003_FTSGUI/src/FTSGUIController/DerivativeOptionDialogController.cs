/*
 * Drives the derivative dialog and computes a live preview of the result. ShowDialog creates the
 * form, registers this controller with it and shows it modelessly. The form's Load handler then
 * calls the setup methods. SetupOptionControls stores the order spinner and method combo, and
 * GenerateDerivative reads them later. It must therefore run before any preview update reaches
 * GenerateDerivative. Changes to the input, the method or the order all go to UpdatePreview.
 * UpdatePreview shows the selected input, builds a Derivative operation from the current options,
 * runs it through DoOperation and styles the output curve on the right axis.
 */
namespace FTSGUIController
{
    using System;

    using System.Windows.Forms;

    using FTSGUI;
    using System.Xml.Linq;

    using DataPlot;
    using SelteTia;
    using RalleLin;
    using RalleLin.Data;
    using RalleLin.TraceMath;
    
    internal class DerivativeOptionDialogController : MathDialogController
    {
        private NumericUpDown m_nudOrder;
        private ComboBox m_comboMethod;
        private TraceData m_outputTrace;

        public DerivativeOptionDialogController(ControllerFactory f) : base(f)
        {
        }

        public void SetupOptionControls(NumericUpDown order,ComboBox type)
        {
            m_comboMethod = type;
            m_nudOrder = order;
            // The order is set to 1 before the handlers are attached, so this assignment does not
            // trigger a preview.
            decimal value = 1;
            m_nudOrder.Value = value;
            m_comboMethod.SelectedIndexChanged += OnMethodChange;
            m_nudOrder.ValueChanged += OnMethodChange;
            // This selects Savitsky-Golay after the handlers are attached. The change from no
            // selection fires SelectedIndexChanged, which produces the first preview.
            m_comboMethod.SelectedIndex = 1;
            GC.KeepAlive(this);
        }

        /// <summary>

        /// Lists the traces that this dialog accepts as input.

        /// </summary>

        public override void SetupInputSelector(Control gbTraces)

        {

            SetupInputTraceCombo(gbTraces, IsOkInputTrace, OnMethodChange);

        }


        /// <summary>
        /// Show is modeless and returns at once. The result is applied later, when the user presses
        /// OK.
        /// </summary>
        public override void ShowDialog(IWin32Window parent)
        {
            DerivativeOptionDialog d = new DerivativeOptionDialog();
            d.StartPosition = FormStartPosition.CenterParent;
            d.RegisterController(this);
            d.Show(parent);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The configuration is not persisted: the getter yields null and the setter discards the
        /// value.
        /// </summary>
        public override XElement Configuration { get => null; set { } }

        protected override void OnMethodChange(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        protected override void UpdatePreview()
        {
            try
            {
                var trace = m_inputController.GetTrace((int) m_comboInputTrace.SelectedIndex) as TraceDataWithArray;
                m_settings.PrimaryYAxisUnit = trace.GetYAxisUnit();
                m_preview.SetTrace(InputTraceInPrevew, trace, "Input");

                // GenerateDerivative reports its own failures, so the output slot below is still
                // styled afterwards.
                GenerateDerivative();
                
                var p = m_preview.Traces[OutputTraceInPrevew];
                p.Show = true;
                p.Axis = PlotAxis.Right;
                p.data.Name = "Output";
                // The output x data is converted to the input's x unit, so both curves share the
                // same horizontal scale.
                p.data.ConvertXAxisDataTo( trace.GetXAxisUnit());

                m_preview.Display.UpdateDisplay(false, true);

                ((GeneralDataPlot)m_preview.Display).RedrawDisplay(true);
                // The input's name replaces the "Output" label set above, and "Derivative" is used
                // when the input name is empty. The comment is copied only when it is non-empty.
                if(trace.Name != "")
                {
                    p.data.Name = trace.Name;
                }
                else
                {
                    p.data.Name = "Derivative"; 
                }
                if (trace.Comment != "")
                {
                    p.data.Comment = trace.Comment;
                }

            }
            catch (Exception e)
            {
                MessageBox.Show("UpdatePreview() failed: " + e.Message + e.StackTrace, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Empty slots are rejected. The accepted inputs are interferograms, spectra and
        /// oscilloscope samplings, plus the raw interferogram and raw spectrum kinds.
        /// </summary>
        private static bool IsOkInputTrace(ITraceCollection traces, uint idx)
        {
            if (traces[idx].Empty)
            {
                return false;
            }

            ITraceData d = traces[idx].data;
            return d.IsInterferogram() || d.IsSpectrum() || d.IsOscilloscopeSampling() || d.IsRawInterferogram() || d.IsRawSpectrum();
        }

        private bool ControlsAreSetup()
{
            return true;
        }

        private void ExtractValuesFromDialog()
        {
        }

        private void UpdateValuesInDialog()
        {
        }

        /// <summary>
        /// Index 0 maps to FiniteDifference. Every other index, including -1 when nothing is
        /// selected, maps to SavitskyGolay.
        /// </summary>
        private SelteTia.DerivativeType GetSelectedType()
        {
            if(m_comboMethod.SelectedIndex == 0)
            {
                GC.KeepAlive(this);
                return SelteTia.DerivativeType.FiniteDifference;
            }
            return SelteTia.DerivativeType.SavitskyGolay;
        }

        private void GenerateDerivative()
        {
            try
            {
                var c = new RalleLin.TraceMath.Derivative(GetSelectedType());
                decimal value = m_nudOrder.Value;
                // The spinner's decimal value is truncated to uint. For example, a spinner value
                // of 3 gives Order 3.
                c.Order = (uint) value;
                DoOperation(c);
            }
            catch (Exception e)
            {
                MessageBox.Show("Derivative creation failed: " + e.Message + e.StackTrace, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            GC.KeepAlive(this);
        }
    }
}
