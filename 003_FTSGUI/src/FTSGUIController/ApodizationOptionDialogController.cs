/*
 * Drives a live preview of apodization on an interferogram trace: the user picks an input trace
 * and a window type, and each change reruns the window on the preview. SetupInputSelector lists
 * only non-empty interferograms of one spectrum series, and it and SetupOptionControls send
 * selection changes to UpdatePreview. UpdatePreview copies the input into the preview's input
 * slot, runs DoApodization into the output slot and redraws. UpdatePreview reads the input combo
 * and the preview, so SetupInputSelector and SetupPreview need to run before SetupOptionControls
 * selects the first window type; otherwise the failure is caught and shown in a message box.
 */
using FTSGUI;
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;

namespace FTSGUIController
{
    internal partial class ApodizationOptionDialogController : MathDialogController
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FTSGUIController::ApodizationOptionDialogController"/> class.
        /// </summary>
        /// <param name="factory">The factory providing sub-controllers.</param>
        public ApodizationOptionDialogController(ControllerFactory factory)
        : base(factory)
        {
            // Sets interferograms as the view for trace lettering and trace math; a later
            // RegisterTraceCollection call replaces it.
            m_view = DisplayView.Interferogram;
        }

        private ComboBox m_comboMethod;

        public void SetupOptionControls(ComboBox comboApodizationType)
        {
            m_comboMethod = comboApodizationType;
            m_comboMethod.SelectedIndexChanged += OnMethodChange;
            // Assigning index 0 raises SelectedIndexChanged when the index actually changes, so
            // the preview is computed at once with the first window type.
            m_comboMethod.SelectedIndex = 0;
            GC.KeepAlive(this);
        }

        /// <summary>

        /// Lists the traces that this dialog accepts as input.

        /// </summary>

        public override void SetupInputSelector(Control gbTraces)

        {

            // Input-trace changes reuse OnMethodChange, so picking another input reruns the
            // currently selected apodization.
            SetupInputTraceCombo(gbTraces, IsOkInputTrace, OnMethodChange);

        }


        public override void ShowDialog(IWin32Window parent)
        {
            ApodizationOptionDialog apodizationOptionDialog = new ApodizationOptionDialog();
            apodizationOptionDialog.StartPosition = FormStartPosition.CenterParent;
            apodizationOptionDialog.RegisterController(this);
            // Show opens the dialog modelessly, so this method returns while the dialog stays
            // open.
            apodizationOptionDialog.Show(parent);
            GC.KeepAlive(this);
        }

        public override XElement Configuration
        {
            get
            {
                // No settings are saved, and values assigned to the setter are ignored.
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
                TraceDataWithArray arg = (m_inputController.GetTrace(m_comboInputTrace.SelectedIndex) as TraceDataWithArray);
                m_preview.SetTrace(InputTraceInPrevew, arg, "Input");
                DoApodization();
                // The combo index is cast straight to ApodizationType, so the combo items must be
                // listed in the enum's order; the output trace is then named after that enum
                // member.
                ApodizationType newType = (ApodizationType)m_comboMethod.SelectedIndex;
                Trace outputTrace = (m_preview.Traces.GetTrace(OutputTraceInPrevew) as Trace);
                outputTrace.Show = true;
                outputTrace.data.Name = newType.ToString();
                m_preview.UpdateDisplay(false, true);
                m_preview.RedrawDisplay(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("UpdatePreview() failed: " + ex.Message + ex.StackTrace, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            GC.KeepAlive(this);
        }

        private static bool IsOkInputTrace(ITraceCollection traces, uint idx)
        {
            // Empty traces are rejected first so their data is never read.
            if (traces[idx].Empty)
            {
                return false;
            }
            ITraceData data = traces[idx].data;
            if (!data.GetSpectrum().SeriesIdentifier.Equals("GOT_OSA200_SERIES"))
            {
                return false;
            }
            return data.IsInterferogram();
        }

        private void DoApodization()
        {
            try
            {
                int selectedIndex = m_comboMethod.SelectedIndex;
                Apodization apodization = new Apodization();
                ApodizationType windowType = (ApodizationType)selectedIndex;
                apodization.WindowType = windowType;
                // The apodization reads preview slot InputTraceInPrevew and writes slot
                // OutputTraceInPrevew, leaving the main trace collection unchanged until Apply.
                DoOperation(apodization);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Derivative creation failed: " + ex.Message + ex.StackTrace, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            GC.KeepAlive(this);
        }
    }
}
