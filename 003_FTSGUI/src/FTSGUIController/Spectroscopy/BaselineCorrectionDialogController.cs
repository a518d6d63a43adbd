/*
 * Runs a baseline-correction dialog. It fills two output selectors and a method selector, builds a
 * three-slot preview (slot 0 the chosen input, slot 1 the fitted baseline, slot 2 the input minus
 * the baseline) and writes the chosen results into the trace collection. RegisterGUI and
 * RegisterTraces must run before RegisterDialog, which throws otherwise. SetupTraceList,
 * SetupPreview and RegisterOptionsPanel supply the controls that ControlsAreSetup checks, and
 * until they exist the preview and options updates do nothing. Later edits to the input combo, the
 * polynomial order, the spline point count or a dragged baseline point all recompute the preview,
 * and Apply saves what the preview slots hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using FTSUserInterface.Controllers.Helpers;
using FTSGUI;

using RalleLin;
using RalleLin.Data;
using RalleLin.Spectroscopy.Baseline;

namespace FTSGUIController.Spectroscopy
{
    partial class BaselineCorrectionDialogController
    {


        public void RegisterSettings(SoftwareSettings settings)
        {
            // The preview is drawn with these settings, and legends list names so the preview's
            // traces show the names UpdatePreview gives them: Original, Baseline and Corrected.
            m_settings = new SoftwareSettings(settings);
            m_settings.Graph.LegendOption = LegendShowOption.Name;
            GC.KeepAlive(this);
        }

        public void RegisterGUI(IUserInterface gui)
        {
            m_gui = gui;
        }

        public void RegisterTraces(ITraceCollection traces, DisplayView view)
        {
            m_traces = traces;
            m_view = view;
        }

        public void RegisterDialog(IBaselineCorrectionDialog baselineCorrectionDialog)
        {
            // Both the GUI and the trace collection are read below to build the output lists, so
            // they must already be registered.
            if (m_gui == null)
            {
                throw new InvalidOperationException("The GUI Must be registered _before_ setting up the dialog.");
            }

            if (m_traces == null)
            {
                throw new InvalidOperationException("The Trace collection Must be registered _before_ setting up the dialog.");
            }

            if (baselineCorrectionDialog == null)
            {
                throw new ArgumentNullException("baselineCorrectionDialog");
            }


            dialog = baselineCorrectionDialog;

            // Setup Output Options that suit the settings
            List<OutputTraceIdentifyer> correctedOutputOptions = new List<OutputTraceIdentifyer>();

            // Layout of the list: entry 0 is Do Not Save (TraceIndex -1), entry i+1 is existing
            // trace i, and New Trace comes last if there is room. For example, 3 traces with
            // capacity 4 give 5 entries, and New Trace has TraceIndex 3.
            correctedOutputOptions.Add(new NoTraceIdentifyer());
            for (uint i = 0; i < m_traces.Number; i++)
            {
                correctedOutputOptions.Add(new OutputTraceIdentifyer((int)i, "Trace " + RalleLin.Data.Trace.GetLetterStringFromIndex(i, m_view)));
            }

            // New Trace carries the current count as its index, which is the index the appended
            // trace gets when SaveTrace adds it.
            if (m_traces.Number < m_traces.MaximumCapacity)
            {
                correctedOutputOptions.Add(new NewTraceIdentifyer((int)  m_traces.Number));
            }

            dialog.SaveCorrectedTraceSelector().SetUpOutputSelector(correctedOutputOptions.ToArray()); ;

            int avialableOutputTrace = FTSUserInterface.Controllers.Helpers.TraceDisplayController.GetAvailableOutputTrace(m_traces);

            // -1 from the helper means no available output trace was found. The last entry is
            // picked, which is New Trace when room allowed one, otherwise the highest existing
            // trace.
            if (avialableOutputTrace == -1)
            {
                int lastIndex = correctedOutputOptions.Count - 1;   // New Trace
                dialog.SaveCorrectedTraceSelector().SelectedItem = correctedOutputOptions[lastIndex];
            }
            else
            {
                // The +1 skips the Do Not Save entry at list index 0. For example, available trace
                // 2 selects list entry 3.
                dialog.SaveCorrectedTraceSelector().SelectedItem = correctedOutputOptions[avialableOutputTrace + 1];
            }

            string correctCaption = "Save Result To";
            dialog.SaveCorrectedTraceSelector().Label = correctCaption;

            // Setup Optional Output Options that suit the settings
            List<OutputTraceIdentifyer> baselineOutputOptions = new List<OutputTraceIdentifyer>
            {
                new NoTraceIdentifyer()
            };

            for (uint i = 0; i < m_traces.Number; i++)
            {
                baselineOutputOptions.Add(new OutputTraceIdentifyer((int)i, "Trace " + RalleLin.Data.Trace.GetLetterStringFromIndex(i, m_view)));
            }

            if (m_traces.Number < TraceCollection.MAX_CAPACITY)
            {
                baselineOutputOptions.Add(new NewTraceIdentifyer((int)m_traces.Number));
            }

            dialog.SaveBaselineTraceSelector().SetUpOutputSelector(baselineOutputOptions.ToArray());
            // The baseline output defaults to Do Not Save, so by default only the corrected trace
            // is written.
            dialog.SaveBaselineTraceSelector().SelectedItem = baselineOutputOptions[0];

            string baselineCaption = "Save Baseline To";
            dialog.SaveBaselineTraceSelector().Label = baselineCaption;

            // methods[0], the spline method, is selected initially. The array order is the order
            // offered in the selector.
            IBaselineCorrection[] methods = new IBaselineCorrection[]
            {
                new BaselineCorrectionUsingSpline(),
                new BaselineCorrectionUsingPolynomial(),
                new BaselineCorrectionUsingPolynomialBelow(),
                new BaselineCorrectionUsingPolynomialAbove()
            };

            dialog.SetupMethodSelector(methods);
            dialog.SelectedMethod = methods[0];

            // This is a no-op until the trace combo and options panel are registered.
            // RegisterOptionsPanel calls it again later.
            UpdateOptionsPanel();
        }

        public void ShowDialog(IWin32Window parent)
        {
            var form = new BaselineCorrectionDialog();
            form.StartPosition = FormStartPosition.CenterParent;
            // The form receives this controller, so the dialog's later calls land back here. Show
            // displays it without blocking the caller.
            form.RegisterController(this);
            form.Show(parent);
            GC.KeepAlive(this);
        }

        public void SetupTraceList(ComboBox comboTraces)
        {
            DisplayView displayView = m_view;
            // The input controller fills the combo only with traces that IsOkInputTrace accepts,
            // and it later maps combo indices back to traces in UpdatePreview.
            m_inputController = new TraceInputController(m_traces, displayView, comboTraces, IsOkInputTrace);
            m_inputController.PopulateCombo();
            m_comboTraces = comboTraces;
            // Picking another input trace rebuilds the whole preview.
            m_comboTraces.SelectedIndexChanged += OnDataChange;
            GC.KeepAlive(this);
        }

        public void SetupPreview(Control gbPreview)
        {
            m_preview = new PreviewController(m_settings, null);
            // The three slots are input, baseline and corrected. GenerateBaseline,
            // GenerateCorrectedData and the save methods read them by those positions.
            m_preview.SetTraceNum(3);
            gbPreview.Controls.Add(m_preview.Display);
            GC.KeepAlive(this);
        }

        public void RegisterOptionsPanel(Panel settingsPanel)
        {
            m_settingsPanel = settingsPanel;

            // The option controls must exist before UpdateOptionsPanel adds them to the panel and
            // before GenerateBaseline reads their values.
            SetupExplanationLabel();
            SetupPolynomialCombo();
            SetupSplineParameterInputs();

            UpdateOptionsPanel();
            UpdatePreview();
        }

        /// <summary>
        /// Tooltips work in either registration order: this sets them on controls that already
        /// exist, and the setup methods set them on controls created after m_tooltip is stored.
        /// </summary>
        public void RegisterTooltips(ToolTip tooltip)
        {
            m_tooltip = tooltip;
            if (m_nudSplinePointNum != null)
            {
                tooltip.SetToolTip(m_nudSplinePointNum, "The number of baseline points to fit the Cubic Hermite Spline to.\r\nThese are initially equally distributed over the input Trace\r\nbut can be moved freely using the mouse cursor. ");
            }
            if (m_combo_PolynomialOrder != null)
            {
                m_tooltip.SetToolTip(m_combo_PolynomialOrder, "The order of the polynomial to fit. ");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This will do a bunch of 'right things' when the baseline method is changed
        /// Called by the dialog when needed.
        /// </summary>
        public void UpdateDialogOnMethodChange()
        {
            UpdateOptionsPanel();
            UpdatePreview();
        }




        public string ToolTipForMethodSelector
        {
            get
            {
                // With no method selected the tooltip is empty.
                if (dialog.SelectedMethod != null)
                {
                    string result = dialog.SelectedMethod.Explanation();
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return string.Empty;
            }
        }

        public void UpdatePreview()
        {
            if (ControlsAreSetup())
            {
                try
                {



                    // The combo index goes through the input controller that filled the combo,
                    // rather than being used directly as a trace index.
                    TraceDataWithArray correspondingdata = m_inputController.GetTrace(m_comboTraces.SelectedIndex) as TraceDataWithArray;
                    m_preview.SetTrace(0, correspondingdata, "Original");

                    // GenerateBaseline reads preview slot 0, so the input must be set first.
                    ITraceData baselineTrace = GenerateBaseline();
                    m_preview.SetTrace(1, baselineTrace, "Baseline");
                    // Only a modifiable baseline raises user-change events. Each rebuild
                    // subscribes the newly generated baseline object, so dragging its points
                    // updates the corrected trace.
                    TraceDataModifiableFunction baselineData = m_preview.Traces[1].data as TraceDataModifiableFunction;
                    if (baselineData != null)
                    {
                        baselineData.OnUserChange += new EventHandler(OnUserMovedBaseline);
                    }


                    string correctedString = "Corrected";
                    // A null baseline, from a failed fit, gives a null corrected trace.
                    m_preview.SetTrace(2, GenerateCorrectedData(baselineTrace), correctedString);
                    m_preview.Display.UpdateDisplay(false, true);
                    m_preview.Display.RedrawDisplay(true);

                }
                catch (System.Exception e)
                {
                    // Any failure is reported in a message box and not rethrown, so an event
                    // handler calling this does not raise.
                    MessageBox.Show("UpdatePreview() failed: " + e.Message + e.StackTrace, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                GC.KeepAlive(this);
            }
        }

        public bool Apply()
        {
            IUserInteractionInterface userInterface = m_gui;
            try
            {
                // Only the Do Not Save entry reports Enabled false. Answering Yes returns true, so
                // the dialog may close with nothing written.
                if (!dialog.SaveBaselineTraceSelector().SelectedItem.Enabled && !dialog.SaveCorrectedTraceSelector().SelectedItem.Enabled)  // 'No Save' for both outputs
                {

                    if (userInterface != null)
                    {
                        // Settings are meaningless.
                        bool proceed = DialogResult.Yes == userInterface.ShowMessageBox_WF("Settings specify 'No Save' for both baseline corrected trace and baseline trace. This means that the dialog will close with no data being saved. Proceed with closign?", "Error in setup", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                        return proceed;
                    }
                    // Without a GUI to ask, the no-output case is refused.
                    return false;  // there's no GUI, invoke rude behaviour.
                }

                // Both outputs may not be saved to the same existing trace.
                if ((dialog.SaveBaselineTraceSelector().SelectedItem.TraceIndex == dialog.SaveCorrectedTraceSelector().SelectedItem.TraceIndex) &&
                    dialog.SaveBaselineTraceSelector().SelectedItem.Enabled &&
                    dialog.SaveCorrectedTraceSelector().SelectedItem.Enabled && 
                    !dialog.SaveBaselineTraceSelector().SelectedItem.IsNewTrace && 
                    !dialog.SaveCorrectedTraceSelector().SelectedItem.IsNewTrace)
                {
                    if (userInterface != null)
                    {
                        userInterface.ShowMessageBox_WF("Cannot save the baseline corrected data and the calculated baseline to the same trace. Please change one of the entries and try again.", "Error in setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }

                // An empty warning means neither output would overwrite a trace that holds data.
                string replacementWarning = GenerateReplacementWarning();

                if (!string.IsNullOrEmpty(replacementWarning))
                {
                    // Without a GUI the overwrite warning is skipped and saving goes ahead.
                    if (userInterface != null)
                    {
                        DialogResult result = userInterface.ShowMessageBox_WF(replacementWarning, "Replacing data in output trace", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.No)
                        {
                            return false;
                        }
                    }
                }


                // The corrected trace is written before the baseline. When both go to New Trace,
                // the corrected trace gets the first appended index and the baseline the next one.
                if (dialog.SaveCorrectedTraceSelector().SelectedItem.Enabled == true)
                {
                    SaveCorrectedTrace(dialog.SaveCorrectedTraceSelector());
                }

                if (dialog.SaveBaselineTraceSelector().SelectedItem.Enabled)
                {
                    SaveBaseline(dialog.SaveBaselineTraceSelector());
                }

                return true;
            }
            catch (System.Exception e)
            {
                // An exception from either save lands here and returns false. A corrected trace
                // written before the failure stays in the collection.
                if (userInterface != null)
                {
                    userInterface.ShowMessageBox_WF("Failed to apply baseline correction. Error given was: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
        }

        /// <summary>
        /// Is the trace number alreaady occupied?
        /// </summary>
        /// <param name="selectedOutputTrace"></param>
        /// <returns></returns>
        public bool TraceContainsData(int selectedOutputTrace)
        {
            // -1 is the Do Not Save index, which never holds data.
            if (selectedOutputTrace < 0)
            {
                return false;
            }
            // The index equal to the count is the New Trace slot, which counts as empty only when
            // a GUI is registered.
            if (selectedOutputTrace == m_traces.Number)
            {
                if (m_gui != null)
                {
                    return false;
                }
            }
            if (selectedOutputTrace > m_traces.Number)
            {
                throw new ArgumentException("Selected trace is not valid.");
            }
            bool result = !m_traces[selectedOutputTrace].Empty;
            GC.KeepAlive(this);
            return result;
        }

        public void SaveCorrectedTrace(ISelectOutputPanel selectedTrace)
        {
            if (!selectedTrace.SelectedItem.Enabled)
            {
                throw new ArgumentException("Selected output trace is not valid.");
            }



            // This saves the object in preview slot 2, so it matches what is displayed, including
            // corrections from dragged baseline points.
            ITraceData newTrace = m_preview.Traces[2].data;
            SaveTrace(selectedTrace, newTrace);
        }

        public void SaveBaseline(ISelectOutputPanel selectedTrace)
        {
            // Unlike SaveCorrectedTrace, which throws, a disabled selection here just returns.
            if (!selectedTrace.SelectedItem.Enabled)
            {
                GC.KeepAlive(this);
                return;
            }

            // The baseline in slot 1 is wrapped in a new TraceDataFunction and named Baseline. A
            // name chosen in the selector still replaces this name in SaveTrace.
            TraceDataFunction newTrace = new TraceDataFunction(m_preview.Traces[1].data as TraceDataFunction);
            newTrace.Name = "Baseline";

            SaveTrace(selectedTrace, newTrace);
        }


        private void OnDataChange(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        private void UpdateOptionsPanel()
        {
            if (ControlsAreSetup())
            {
                // The panel is emptied first, then the control for the selected method is added.
                // Methods that match neither type check leave the panel empty.
                m_settingsPanel.Controls.Clear();
                if (dialog.SelectedMethod as BaselineCorrectionUsingPolynomial != null)
                {
                    m_labelParameterExplanation.Text = "Order";
                    Control com_o_s = m_combo_PolynomialOrder;
                    m_settingsPanel.Controls.Add(com_o_s);
                    Control lab_e = m_labelParameterExplanation;
                    m_settingsPanel.Controls.Add(lab_e);
                    GC.KeepAlive(this);
                    return;
                }
                if (dialog.SelectedMethod as BaselineCorrectionUsingSpline != null)
                {
                    m_labelParameterExplanation.Text = "Number of Points";
                    Control lab_d = m_nudSplinePointNum;
                    m_settingsPanel.Controls.Add(lab_d);
                    Control lab_e = m_labelParameterExplanation;
                    m_settingsPanel.Controls.Add(lab_e);
                    GC.KeepAlive(this);
                    return;
                }
            }
        }



        /// <summary>
        /// This grows the GUI's trace count by one. The caller then writes to NumberOfTraces - 1,
        /// the new last trace. At the maximum count it throws, and Apply turns that into an error
        /// message.
        /// </summary>
        private void AddANewTrace()
        {
            int maxTraces = m_gui.MaximumNumberOfTraces;
            if (m_gui.NumberOfTraces == maxTraces)
            {
                throw new Exception("No available output trace");
            }

            int nOfTraces = m_gui.NumberOfTraces;
            m_gui.NumberOfTraces = nOfTraces + 1;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// An input must be non-empty and be an interferogram, spectrum, oscilloscope sampling, raw
        /// interferogram or raw spectrum.
        /// </summary>
        private static bool IsOkInputTrace(ITraceCollection traces, uint idx)
        {
            if (traces[idx].Empty)
            {
                return false;
            }

            ITraceData trace = traces[idx].data;
            int result;
            if (!trace.IsInterferogram() && !trace.IsSpectrum() && !trace.IsOscilloscopeSampling() && !trace.IsRawInterferogram() && !trace.IsRawSpectrum())
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result != 0;
        }

        private bool ControlsAreSetup()
        {
            int result;
            // SelectedIndex is -1 when nothing is selected, and that case blocks preview and
            // options updates like a missing control does.
            if ((m_comboTraces != null) && (m_comboTraces.SelectedIndex >= 0) && (m_settingsPanel != null) && (dialog != null))
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result != 0;
        }

        /// <summary>
        /// Setup the section that will tell the user what parameter the selected method uses
        /// </summary>
        private void SetupExplanationLabel()
        {
            m_labelParameterExplanation = new Label();
            m_labelParameterExplanation.AutoSize = true;
            // The label sits above the method's input control, which is placed lower in the panel.
            m_labelParameterExplanation.Location = new System.Drawing.Point(7, 20);
            m_labelParameterExplanation.Name = "m_labelParameterExplanation";
            m_labelParameterExplanation.Size = new System.Drawing.Size(167, 23);
            m_labelParameterExplanation.TabIndex = 1;

            GC.KeepAlive(this);
        }

        private void SetupPolynomialCombo()
        {
            m_combo_PolynomialOrder = new ComboBox();
            m_combo_PolynomialOrder.DropDownStyle = ComboBoxStyle.DropDownList;
            m_combo_PolynomialOrder.FormattingEnabled = true;
            m_combo_PolynomialOrder.Location = new System.Drawing.Point(34, 50);
            m_combo_PolynomialOrder.Name = "m_combo_PolynomialOrder";
            m_combo_PolynomialOrder.Size = new System.Drawing.Size(188, 21);
            m_combo_PolynomialOrder.TabIndex = 0;

            // Add the 5 options - constant, linear, parabolic, cubic and quartic
            string constantOption = "Constant";
            string linearOption = "1st order Polynomial";
            string parabolicOption = "2nd order Polynomial";
            string cubicOption = "3rd order Polynomial";
            string quarticOption = "4th order Polynomial";

            // Item order matters because GenerateBaseline uses SelectedIndex as the polynomial
            // order: Constant at index 0 gives order 0, and the 4th order item at index 4 gives
            // order 4.
            m_combo_PolynomialOrder.Items.Add(constantOption);
            m_combo_PolynomialOrder.Items.Add(linearOption);
            m_combo_PolynomialOrder.Items.Add(parabolicOption);
            m_combo_PolynomialOrder.Items.Add(cubicOption);
            m_combo_PolynomialOrder.Items.Add(quarticOption);

            m_combo_PolynomialOrder.SelectedIndex = 0;
            // Changing the order rebuilds the preview with a newly fitted baseline.
            m_combo_PolynomialOrder.SelectedIndexChanged += new EventHandler(OnDataChange);
            ToolTip tooltip = m_tooltip;
            if (tooltip != null)
            {
                tooltip.SetToolTip(m_combo_PolynomialOrder, "The order of the polynomial to fit. ");
            }
            GC.KeepAlive(this);
        }

        

        private void SetupSplineParameterInputs()
        {
            m_nudSplinePointNum = new NumericUpDown();
            m_nudSplinePointNum.Location = new System.Drawing.Point(34, 50);
            

            // The spline uses 3 to 128 base points and starts at 32. Every change rebuilds the
            // preview, which resets the baseline points the user had moved.
            m_nudSplinePointNum.Maximum = new decimal(128);
            m_nudSplinePointNum.Minimum = new decimal(3);
            m_nudSplinePointNum.Name = "m_nudSplinePointNum";
            m_nudSplinePointNum.Size = new System.Drawing.Size(188, 21);
            m_nudSplinePointNum.TabIndex = 15;
            m_nudSplinePointNum.Value = new decimal(32);
            m_nudSplinePointNum.ValueChanged += new System.EventHandler(this.OnDataChange);

            ToolTip tooltip = m_tooltip;
            if (tooltip != null)
            {
                tooltip.SetToolTip(m_nudSplinePointNum, "The number of baseline points to fit the Cubic Hermite Spline to.\r\nThese are initially equally distributed over the input Trace\r\nbut can be moved freely using the mouse cursor. ");
            }
            GC.KeepAlive(this);
        }

        private void OnUserMovedBaseline(object obj, EventArgs e)
        {
            // The sender is the baseline the user edited. Only slot 2 is recomputed, and the
            // edited baseline in slot 1 is kept, so the moved points survive.
            TraceDataModifiableFunction traceDataModifiableFunction = obj as TraceDataModifiableFunction;

            m_preview.SetTrace(2, GenerateCorrectedData(traceDataModifiableFunction), "Corrected");
            m_preview.Display.UpdateDisplay(false, false);
            m_preview.Display.RedrawDisplay(true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the Data of the output trace
        /// </summary>
        /// <param name="selectedOutputTrace">The Index</param>
        /// <param name="newData">The new data.</param>
        private void SetData(int selectedOutputTrace, ITraceData newData)
        {
            FTSGUIMainUserInterface FTSGUiInstance = m_gui as FTSGUIMainUserInterface;

            // Change the output Trace
            m_traces.PushUndo((uint)selectedOutputTrace);
            m_traces.SetData((uint)selectedOutputTrace, newData);
            m_traces[selectedOutputTrace].Show = true;
            m_traces[selectedOutputTrace].SetToFix();

            // Refreshing happens only when the GUI is the main user interface type. Other
            // IUserInterface implementations get no refresh from here.
            if (FTSGUiInstance != null)
            {
                FTSGUiInstance.OnRawTraceLoaded((uint)selectedOutputTrace);
                FTSGUiInstance.RefreshGraph(false, false);
            }
            GC.KeepAlive(this);
        }

        private void SaveTrace(ISelectOutputPanel selectedTrace, ITraceData newData)
        {
            // The selector's name or comment text is applied to the data before it is stored. The
            // other option values leave name and comment unchanged.
            if (selectedTrace.SelectedNameOrCommentOption == SetNameOrCommentOption.SETNAMEORCOMMENTOPTION_SET_NAME)
            {
                newData.Name = selectedTrace.SetNameOrComment;
            }
            else
            {
                if (selectedTrace.SelectedNameOrCommentOption == SetNameOrCommentOption.SETNAMEORCOMMENTOPTION_SET_COMMENT)
                {
                    newData.Comment = selectedTrace.SetNameOrComment;
                }
            }
            // The comment below holds because enabled outputs were chosen. AddANewTrace still
            // throws when the GUI is at its maximum trace count.
            if (selectedTrace.SelectedItem.IsNewTrace)
            {
                // So long as the user's chosen enabled outputs, this will always succeed. 
                AddANewTrace();
                SetData(m_gui.NumberOfTraces - 1, newData);
                GC.KeepAlive(this);
                return;
            }
            SetData(selectedTrace.SelectedItem.TraceIndex, newData);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Generate a string explaining what data will be replaced and by whom (if they'll be replaced)
        /// </summary>
        /// <returns></returns>
        private string GenerateReplacementWarning()
        {
            OutputTraceIdentifyer correctedIndex = dialog.SaveCorrectedTraceSelector().SelectedItem;
            OutputTraceIdentifyer baselineIndex = dialog.SaveBaselineTraceSelector().SelectedItem;

            // Without any output, or with both outputs going to new traces, nothing existing can
            // be overwritten.
            if (!baselineIndex.Enabled && !correctedIndex.Enabled)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }
            if (baselineIndex.IsNewTrace && correctedIndex.IsNewTrace)
            {
                GC.KeepAlive(this);
                return string.Empty;
            }
            // TraceContainsData returns false for -1 and the New Trace index, so mixed selections
            // fall through to the single-trace messages. For example, corrected set to trace 0
            // with data and baseline set to Do Not Save gives the one-trace message for trace 0.
            if (TraceContainsData(correctedIndex.TraceIndex) && TraceContainsData(baselineIndex.TraceIndex))
            {
                string result = string.Format("This will replace the data in the selected output traces {0:S} and {1:S}. Proceed?",
                    RalleLin.Data.Trace.GetLetterStringFromIndex((uint)(correctedIndex.TraceIndex), RalleLin.DisplayView.Spectrum),
                    RalleLin.Data.Trace.GetLetterStringFromIndex((uint)(baselineIndex.TraceIndex), RalleLin.DisplayView.Spectrum));
                GC.KeepAlive(this);
                return result;
            }
            if (TraceContainsData(correctedIndex.TraceIndex))
            {
                string result = string.Format("This will replace the data in the selected output trace {0:S}. Proceed?",
                    RalleLin.Data.Trace.GetLetterStringFromIndex((uint)(correctedIndex.TraceIndex), RalleLin.DisplayView.Spectrum));
                GC.KeepAlive(this);
                return result;
            }
            if (TraceContainsData(baselineIndex.TraceIndex))
            {
                string result = string.Format("This will replace the data in the selected output trace {0:S}. Proceed?",
                    RalleLin.Data.Trace.GetLetterStringFromIndex((uint)(baselineIndex.TraceIndex), RalleLin.DisplayView.Spectrum));
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return string.Empty;
        }

        private ITraceData GenerateBaseline()
        {
            try
            {
                IBaselineCorrection selectedMethod = dialog.SelectedMethod;
                BaselineCorrectionUsingPolynomial method = selectedMethod as BaselineCorrectionUsingPolynomial;

                // Values from the option controls are used only while the control is visible in
                // the panel. Otherwise the method keeps its own current setting. Math.Max turns
                // the -1 of an empty selection into order 0.
                if (method != null && m_combo_PolynomialOrder.Visible)    // override default poly method
                {
                    method.PolynomialOrder = (uint)Math.Max(0, m_combo_PolynomialOrder.SelectedIndex);
                }
                else
                {
                    BaselineCorrectionUsingSpline splineMethod = selectedMethod as BaselineCorrectionUsingSpline;
                    if (splineMethod != null && m_nudSplinePointNum.Visible) 
                    {
                        decimal value = m_nudSplinePointNum.Value;
                        // The decimal-to-uint conversion keeps the 3 to 128 range set on the
                        // spinner.
                        splineMethod.NumberOfBasePoints = (uint)value;
                    }
                }

                // The fit uses the input in preview slot 0, which UpdatePreview sets before
                // calling this.
                TraceDataWithArray correspondingdata = m_preview.Traces[0].data as TraceDataWithArray;
                ITraceData baseline = selectedMethod.CalculateBaseline(correspondingdata);
                GC.KeepAlive(this);
                return baseline;
            }
            catch (System.Exception e)
            {
                // After a failure the null result makes GenerateCorrectedData return null, so the
                // corrected slot is cleared and no exception leaves the method.
                MessageBox.Show("Baseline creation failed: " + e.Message + e.StackTrace, "Failure", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return null;    // don't do anything.
        }


        /// <summary>
        /// The original trace of the preview with the baseline subtracted at each of its points.
        /// A missing baseline gives null.
        /// </summary>
        private ITraceData GenerateCorrectedData(ITraceData baseline)
        {
            TraceDataWithArray original = m_preview.Traces[0].data as TraceDataWithArray;
            if (null == baseline || null == original)
            {
                return null;
            }

            // The subtraction is done on a clone, so the original in slot 0 is not changed.
            TraceDataWithArray corrected = original.Clone() as TraceDataWithArray;
            ISpectrum spectrum = corrected.GetSpectrum();
            for (int i = 0; i < spectrum.Length; ++i)
            {
                // The baseline is evaluated at each point's x value rather than by index, so
                // baseline and input need not share a sampling grid. For example, a value of 5.0
                // with a baseline of 1.2 at that x gives 3.8.
                spectrum.Value[i] = (float)(spectrum.Value[i] - baseline.GetValueAtX(spectrum.GetXAtIndex(i)));
            }
            GC.KeepAlive(this);
            return corrected;
        }

        /// <summary>
        /// The trace combo and the options panel are supplied by the dialog, and ControlsAreSetup
        /// requires both.
        /// </summary>
        private ComboBox m_comboTraces;
        private Panel m_settingsPanel;

        private SoftwareSettings m_settings;
        private ITraceCollection m_traces;
        private DisplayView m_view;
        private IUserInterface m_gui;

        /// <summary>
        /// This is set only by RegisterDialog, which also fills its selectors.
        /// </summary>
        private IBaselineCorrectionDialog dialog;
        /// <summary>
        /// Its three slots (input, baseline, corrected) are the source of every saved result.
        /// </summary>
        private PreviewController m_preview;

        private ComboBox m_combo_PolynomialOrder;
        private NumericUpDown m_nudSplinePointNum;
        private Label m_labelParameterExplanation;

        private ToolTip m_tooltip;

        private TraceInputController m_inputController;
    }
}
