using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Xml.Linq;

using FTSGUI;
using RalleLin;
using RalleLin.Data;

namespace FTSGUIController
{
    //Setup Control Items for SmoothOptionDialog
    class SmoothOptionDialogController : MathDialogControllerWithXAxisRange, IDisposable
    {
        //controls to receive user inputs or display to users
        private ComboBox m_comboMethod = null;
        private NumericUpDown m_nudParam1 = null;
        private NumericUpDown m_nudParam2 = null;
        private Button m_okButton = null;
        private Button m_cancelButton = null;
        //compute the smoothing result in the background thread when users perform a series of changes on the smoothing options 
        private readonly BackgroundWorker m_backgroundCalculator = null;
        /// <summary>
        /// This event field is added to and removed from the value controls; they only react to it
        /// once it holds a handler.
        /// </summary>
        private EventHandler ParameterValueChangedEvent;

        /// <summary>
        /// The preview is calculated in the background; a change of a smoothing parameter
        /// recalculates it.
        /// </summary>
        public SmoothOptionDialogController(ControllerFactory factory) : base(factory)
        {
            m_backgroundCalculator = new BackgroundWorker();
            m_backgroundCalculator.DoWork += backgroundCalculator_DoWork;
            m_backgroundCalculator.RunWorkerCompleted += backgroundCalculator_CalculationDone;
            ParameterValueChangedEvent = OnParametersChange;
        }

        /// <summary>
        /// Creates a new trace input controller and populate the new created trace input controller using the given traces.
        /// </summary>
        /// <param name="gbTraces">group box that is the container for a set of check boxes that select traces</param>
        public override void SetupInputSelector(Control gbTraces)
        {
            // IsOkInputTrace filters which traces may be chosen as input.
            m_inputController = new TraceInputController(m_traces, m_view, gbTraces, IsOkInputTrace);
            m_comboInputTrace = ((TraceInputController)m_inputController).PopulateCombo();
            m_comboInputTrace.SelectedIndexChanged += new EventHandler(OnInputTraceChanged);
        }
        /// <summary>
        /// Setup Control Items for the smoothing option which populates the smoothing method combobox and setup two nud items for parameter values.
        /// </summary>
        /// <param name="comboMethod">ComboBox item for smoothing methods</param>
        /// <param name="nudParam1">Parameter 1 for the current smoothing method</param>
        /// <param name="nudParam2">Parameter 2 for the current smoothing method</param>
        public void SetupOptionControls(ComboBox comboMethod, NumericUpDown nudParam1, NumericUpDown nudParam2)
        {
            m_comboMethod = comboMethod;
            m_nudParam1 = nudParam1;
            m_nudParam2 = nudParam2;
            // Items are cleared so calling this again does not list each method twice.
            comboMethod.Items.Clear();
            //populate smoothing methods from the list of available smoothing methods
            foreach (var item in SmoothType.ListAll())
            {
                // The combo index is used directly as the smoothing type value in GetSelectedType,
                // so items must be added in the same order that SmoothType.ListAll returns.
                m_comboMethod.Items.Add(item.MethodName());
            }
            // Both handlers are attached before SelectedIndex is set, so selecting the default
            // method runs OnMethodChange and sets up the parameter ranges.
            m_comboMethod.SelectedIndexChanged += new EventHandler(OnMethodChange);
            m_nudParam1.ValueChanged += ParameterValueChangedEvent;
            m_nudParam2.ValueChanged += ParameterValueChangedEvent;
            m_comboMethod.SelectedIndex = 0;//select the first smoothing method by default
        }
        /// <summary>
        /// Registers the buttons of this smoothing dialog
        /// </summary>
        /// <param name="okButton">Button Item to accept the smoothing</param>
        /// <param name="cancelButton">Button Item to close the smoothing dialog</param>
        public void RegisterButtons(Button okButton, Button cancelButton)
        {
            m_cancelButton = cancelButton;
            m_okButton = okButton;
        }
        /// <summary>
        /// Creates and shows the smoothing dialog window.
        /// </summary>
        /// <param name="parent">Parent of the smoothing dialog window</param>
        public override void ShowDialog(IWin32Window parent)
        {
            SmoothOptionDialog dialog = new SmoothOptionDialog();
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.RegisterController(this);
            dialog.Show(parent);
        }
        /// <summary>
        /// The configuration for this smoothing dialog
        /// </summary>
        public override XElement Configuration { get => null; set { } }
        /// <summary>
        /// response to ValueChangedEvent of m_comboMethod to change parameter ranges of nud parameter items and update the trace preview sample accordingly.
        /// </summary>
        /// <param name="sender"> Smoothing method combobox</param>
        /// <param name="e">Event of the method change</param>
        protected override void OnMethodChange(Object sender, EventArgs e)
        {
            // The 0, 0 parameters are placeholders; this instance is used only to query ranges,
            // defaults and increments for the chosen method.
            SmoothType selectedType = new SmoothType(GetSelectedType(), 0, 0);
            // Value handlers are detached while ranges and defaults change, so each setter does
            // not start its own preview; one UpdatePreview runs at the end.
            m_nudParam1.ValueChanged -= ParameterValueChangedEvent;
            m_nudParam2.ValueChanged -= ParameterValueChangedEvent;

            // Limits are set before Value, because NumericUpDown throws when Value lies outside
            // Minimum and Maximum.
            m_nudParam1.Minimum = selectedType.GetParameterMinimumValue(0);
            m_nudParam1.Maximum = selectedType.GetParameterMaximumValue(0);
            m_nudParam1.Value = selectedType.GetParameterDefaultValue(0);
            m_nudParam1.Increment = selectedType.GetParameterValueIncrement(0);

            m_nudParam2.Minimum = selectedType.GetParameterMinimumValue(1);
            m_nudParam2.Maximum = selectedType.GetParameterMaximumValue(1);
            m_nudParam2.Value = selectedType.GetParameterDefaultValue(1);
            m_nudParam2.Increment = selectedType.GetParameterValueIncrement(1);

            m_nudParam1.ValueChanged += ParameterValueChangedEvent;
            m_nudParam2.ValueChanged += ParameterValueChangedEvent;
            UpdatePreview();
        }
        /// <summary>
        /// Update the sample trace preview for this smoothing dialog.
        /// </summary>
        protected override void UpdatePreview()
        {
            // Does nothing until the x-range controls exist, or while a calculation is running; a
            // change made during a run does not queue another preview.
            if (m_nud_xMin == null || m_backgroundCalculator.IsBusy)
            {
                return;
            }
            try
            {
                // The as cast gives null for any other trace type, and the next line then throws
                // into the catch below.
                var inputTrace = m_inputController.GetTrace(m_comboInputTrace.SelectedIndex) as TraceDataWithArray;
                m_settings.PrimaryYAxisUnit = inputTrace.GetYAxisUnit();

                // Inputs are disabled for the whole background run and enabled again only in the
                // completion handler or in the catch.
                EnableInputControls(false);
                m_preview.ShowWaitOverlay();

                //Set up input trace in the preview window with matching unit and input units
                string inputName = "Input";
                m_preview.SetTrace(InputTraceInPrevew, inputTrace, inputName);

                //Setup parameters for Sample Trace calculation
                SmoothOperationParameters parameters = new SmoothOperationParameters();
                parameters.indexOfInputTrace = (int)InputTraceInPrevew;
                parameters.selectedType = GetSelectedType();
                // Parameters are truncated to whole numbers, so a value of 2.7 is sent as 2.
                parameters.param1 = (int)m_nudParam1.Value;
                parameters.param2 = (int)m_nudParam2.Value;
                parameters.xMin = (double)m_nud_xMin.Value;
                parameters.xMax = (double)m_nud_xMax.Value;
                parameters.xUnit = m_combo_xUnit.SelectedItem as Unit;
                parameters.displayUnitX = inputTrace.GetXAxisUnit();
                parameters.displayUnitY = inputTrace.GetYAxisUnit();

                // Everything the worker needs is copied into parameters here, so the worker thread
                // does not read UI controls.
                m_backgroundCalculator.RunWorkerAsync(parameters);
            }
            catch (Exception e)
            {
                const string caption = "Failure";
                MessageBox.Show("UpdatePreview() failed: " + e.Message + e.StackTrace, caption,
                  MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                EnableInputControls(true);
            }
        }
        /// <summary>
        /// Updates the preview of the sample trace if the xAxisRange of the sample trace changes
        /// </summary>
        /// <param name="sender">smoothing parameter</param>
        /// <param name="e">event of the change</param>
        protected override void OnXAxisRangeChange(Object sender, EventArgs e)
        {
            // The range controller can set SuppressUpdate while it changes several range values,
            // which avoids one preview per change.
            if (!m_xRangeController.SuppressUpdate)
            {
                UpdatePreview();
            }
        }
        /// <summary>
        /// Conducts Smoothing in the background thread
        /// </summary>
        /// <param name="sender">background worker</param>
        /// <param name="e">Smoothing parameters</param>
        private void backgroundCalculator_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread; exceptions thrown here reach the completion handler through
            // e.Error.
            SmoothOperationParameters p = e.Argument as SmoothOperationParameters;
            XAxisRange r = new XAxisRange(p.xMin, p.xMax, p.xUnit);
            RalleLin.TraceMath.SmoothTrace smoothOperation = new RalleLin.TraceMath.SmoothTrace(r);
            // The int index is cast straight to the wrapper's SmoothType, so the combo order must
            // match that enum.
            smoothOperation.Method = new SmoothType(p.selectedType, 0, 0);
            smoothOperation.Parameter1 = p.param1;
            smoothOperation.Parameter2 = p.param2;
            smoothOperation.SetInput((uint)p.indexOfInputTrace, m_view);
            smoothOperation.SetOutput(OutputTraceInPrevew, m_view);
            ITrace outputTrace = m_preview.Traces[OutputTraceInPrevew];
            ITrace inputTrace = m_preview.Traces[InputTraceInPrevew];

            outputTrace.Show = true;
            outputTrace.data.Name = "Output";
            // The name and comment set here are replaced on the UI thread once the calculation is
            // done.
            outputTrace.data.Comment = inputTrace.data.Comment;

            smoothOperation.DoOperation(new RalleLin.TraceMath.TraceMathSettings(m_preview.Traces, m_view));
            // The result is converted back to the input trace's display units, so input and output
            // appear on the same axes.
            outputTrace.data.ConvertXAxisDataTo(p.displayUnitX);
            outputTrace.data.ConvertYAxisDataTo(p.displayUnitY);
            e.Result = outputTrace; //set the return value
        }
        /// <summary>
        /// Set the Preview
        /// </summary>
        /// <param name="sender">background worker</param>
        /// <param name="e">Worker event</param>
        private void backgroundCalculator_CalculationDone(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error the method returns early with inputs enabled again; reading e.Result in
            // that case would rethrow.
            if (!e.Cancelled && e.Error != null)
            {
                const string caption = "Failure";
                MessageBox.Show(string.Format("Failed to smooth the given input trace. {0:S}", e.Error.Message), caption,
              MessageBoxButtons.OK, MessageBoxIcon.Stop);
                EnableInputControls(true);
                return;
            }
            ITrace outputTrace = e.Result as ITrace;
            ITraceData inputTraceData = m_inputController.GetTrace(m_comboInputTrace.SelectedIndex);
            m_preview.UpdateDisplay(false, true);
            m_preview.RedrawDisplay(true);
            // An input with an empty name gives the output the name "Smoothed"; an empty comment
            // keeps the comment copied by the worker.
            if (inputTraceData.Name != "")
            {
                outputTrace.data.Name = inputTraceData.Name;
            }
            else
            {
                outputTrace.data.Name = "Smoothed";
            }
            if (inputTraceData.Comment != "")
            {
                outputTrace.data.Comment = inputTraceData.Comment;
            }
            EnableInputControls(true);
        }
        /// <summary>
        /// Select Input traces from available traces in the diagram
        /// </summary>
        /// <param name="traces">traces from the diagram</param>
        /// <param name="idx">index of the traces</param>
        /// <returns>True if the trace can be smoothed</returns>
        private static bool IsOkInputTrace(ITraceCollection traces, uint idx)
        {
            // Empty trace slots are rejected before their data is read.
            if (traces[idx].Empty)
            {
                return false;
            }
            ITraceData data = traces[idx].data;
            return data.IsInterferogram() || data.IsSpectrum() || data.IsOscilloscopeSampling() ||
                data.IsRawInterferogram() || data.IsRawSpectrum();
        }
        /// <summary>
        /// Updates the preview sample trace after any parameter change.
        /// </summary>
        /// <param name="sender">Current smoothing parameter</param>
        /// <param name="e">Event of the parameter change</param>
        private void OnParametersChange(Object sender, EventArgs e)
        {
            UpdatePreview();
        }
        /// <summary>
        /// Get the current selected smoothing method
        /// </summary>
        /// <returns>Selected smoothing method</returns>
        private int GetSelectedType()
        {
            // With nothing selected the value of SmoothType.None is used in place of -1.
            if (-1 == m_comboMethod.SelectedIndex)
            {
                return (int)SmoothType.None;
            }
            return m_comboMethod.SelectedIndex;
        }
        /// <summary>
        /// Enable or Disable the input controls for this smoothing dialog
        /// </summary>
        /// <param name="enable">Enable/Disable smoothing option controls</param>
        private void EnableInputControls(bool enable)
        {
            m_comboMethod.Enabled = enable;
            m_nudParam1.Enabled = enable;
            m_nudParam2.Enabled = enable;
            m_nud_xMin.Enabled = enable;
            m_nud_xMax.Enabled = enable;
            if (m_okButton != null)
            {
                m_okButton.Enabled = enable;
            }
            // The markers button can be null, so it is checked before it is enabled.
            if (m_button_GetFromMarkers != null)
            {
                m_button_GetFromMarkers.Enabled = enable;
            }
        }
        //IDisposable
        /// <summary>
        /// Dispose the background worker(m_backgroundCalculator) in the class.
        /// </summary>
        /// <param name="isDisposing">true when called from Dispose()</param>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                try
                {
                }
                finally
                {
                    // finally makes sure the worker is disposed even if cleanup placed in the try
                    // block throws.
                    m_backgroundCalculator.Dispose();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because disposing already released the worker.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Store the smoothing method and the parameters selected for the current smoothing process
        /// </summary>
        private class SmoothOperationParameters
        {
            /// <summary>
            /// Plain fields are filled on the UI thread and only read on the worker thread.
            /// </summary>
            public int indexOfInputTrace;
            public int selectedType;
            public int param1;
            public int param2;
            public double xMin;
            public double xMax;
            public Unit xUnit;
            public Unit displayUnitX;
            public Unit displayUnitY;
        }
    }
}
