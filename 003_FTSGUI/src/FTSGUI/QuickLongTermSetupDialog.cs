/*
 * Lets the user pick one trace to track over the long term, set its analysis parameters and file
 * output, and then start the measurement. The constructor builds the layout and docks the
 * file-stream panel in it. RegisterController needs AnalysisController to be set already; it fills
 * the trace list and builds the analysis setup from the last run and the last result. On Load, the
 * parameter panel and the file-stream settings are filled from the controller. Start writes the
 * chosen trace index and data view into the analysis options, saves the panel and file settings
 * back, and starts the measurement, while the combo selection handler keeps traceIndex and view in
 * step with the listed traces.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using FTSGUIController.LongTermTracking;

namespace FTSGUI
{
    class QuickLongTermSetupDialog : Form
    {
        /// <summary>
        /// Fixed size of each lookup table and the largest number of entries read for each trace
        /// kind; the loops in GetSelectableTraces index the controller's arrays up to this count.
        /// </summary>
        static private int numberOfTraces = 26;

        /// <summary>
        /// Supplies the trace lists, the parameter selection logic and the measurement start; it
        /// must be set through RegisterController before the form loads.
        /// </summary>
        protected FTSGUIController.LongTermTracking.TimeSeriesSetupController m_controller;
        /// <summary>
        /// Owns the panel shown in the Write to File group; it loads its settings from m_controller
        /// on Load and saves them back on Start.
        /// </summary>
        protected FTSGUIController.LongTermTracking.LongTermFileStreamPanelController m_fileStreamUIController;
        /// <summary>
        /// Built in CreateAnalysisSetup and then passed to the parameter panel and to
        /// StartLongTermMeasurement.
        /// </summary>
        protected FTSGUIController.LongTermTracking.LongTermSetup_AnalysisResult m_analysisSetup;

        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel_buttons;
        private Button btn_Cancel;
        private Button btn_Start;
        private GroupBox groupBox_WriteData;
        private Panel parameterSetupPanel;
        private GroupBox groupBox_Trace;
        private ComboBox combobox_Trace;

        /// <summary>
        /// Data view sent as DataView on Start; it starts as the constructor's display and follows
        /// the kind of the selected trace.
        /// </summary>
        private DisplayView view;
        /// <summary>
        /// The constructor's display, kept so that choosing Active Trace can restore view after
        /// another kind was picked.
        /// </summary>
        private DisplayView activeTraceMode;
        /// <summary>
        /// Trace index sent as TraceIndex on Start; -1 stands for the active trace.
        /// </summary>
        private int traceIndex;
        /// <summary>
        /// Number of combo entries of each kind; the selection handler uses these counts as offsets
        /// to find which table an entry belongs to.
        /// </summary>
        private int spectrumCount;
        private int interferogramCount;
        private int rawInterferogramCount;
        /// <summary>
        /// Trace indices per kind in combo order, padded with -1 after the last listed entry.
        /// </summary>
        private int[] spectrum;
        private int[] interferogram;
        private int[] rawInterferogram;

        private System.ComponentModel.Container components;

        /// <summary>
        /// The layout is built first so that groupBox_WriteData exists when the file-stream panel
        /// is added to it, and traceIndex -1 selects the active trace until the user picks another.
        /// </summary>
        public QuickLongTermSetupDialog(DisplayView display)
        {
            InitializeComponent();
            view = display;
            activeTraceMode = display;
            spectrum = new int[numberOfTraces];
            interferogram = new int[numberOfTraces];
            rawInterferogram = new int[numberOfTraces];
            traceIndex = -1;

            m_fileStreamUIController = new FTSGUIController.LongTermTracking.LongTermFileStreamPanelController();
            var panel = m_fileStreamUIController.GetPanel();
            panel.Dock = DockStyle.Fill;
            this.groupBox_WriteData.Controls.Add(panel);
        }

        /// <summary>
        /// Order matters: the trace list and the analysis setup both call AnalysisController, so
        /// that property must be set first, and the XMin/XMax defaults below read
        /// m_analysisSetup.xAxisUnit, which CreateAnalysisSetup fills.
        /// </summary>
        public void RegisterController(FTSGUIController.LongTermTracking.TimeSeriesSetupController c)
        {
            m_controller = c;

            GetSelectableTraces();

            CreateAnalysisSetup();

            // This applies only when the options support XMin: a bound not already present, from
            // earlier settings or copied from the last result by LoadXRangeFromLastResult, is
            // added as -1 in the setup's x unit. ContainsKey is checked first, so Add is only
            // reached for a missing key.
            if(AnalysisController.Options.
                ListAllParameters().
                        Contains(FTSAnalysisOptions.XMin))
            {
                if (!AnalysisController.Options.Parameters.
                    ContainsKey(FTSAnalysisOptions.XMin))
                {
                    var fromLowerBoundingSpectrum =
                        new PhysicalValue(
                            -1,
                            m_analysisSetup.xAxisUnit);

                    AnalysisController.Options.Parameters.
                        Add(FTSAnalysisOptions.XMin, fromLowerBoundingSpectrum);
                }
                if (!AnalysisController.Options.Parameters.
                    ContainsKey(FTSAnalysisOptions.XMax))
                {
                    var fromUpperBoundingSpectrum =
                            new PhysicalValue(
                                -1,
                                m_analysisSetup.xAxisUnit);
                    AnalysisController.Options.Parameters.
                        Add(FTSAnalysisOptions.XMax, fromUpperBoundingSpectrum);
                }
            }
        }

        /// <summary>
        /// Must be assigned before RegisterController, which uses it for the mode, the options and
        /// the last result.
        /// </summary>
        public IAnalysisController AnalysisController { get; set; }

        /// <summary>
        /// On the Dispose() path the component container goes first, and the finally block still
        /// disposes the base form if that throws; on the finalizer path only the base is called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    var t = this.components;
                    if (t != null)
                    {
                        t.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Builds the setup from the parameters the controller lists for the current mode, then
        /// lets the last run's saved configuration overwrite it. A TraceIndex from the options
        /// comes next, then units and x range from the last result, so each later step wins over
        /// the earlier ones.
        /// </summary>
        private void CreateAnalysisSetup()
        {
            m_analysisSetup = 
                new LongTermSetup_AnalysisResult(
                    AnalysisController, 
                    m_controller.ListParameters(AnalysisController.Mode()));
            m_controller.RestoreConfigurationFromLastRun(m_analysisSetup);

            PhysicalValue traceIndexParameter = new PhysicalValue();

            if(AnalysisController.Options.Parameters.
                TryGetValue(FTSAnalysisOptions.TraceIndex, out traceIndexParameter))
            {
                // The option holds the index as a physical value; its value is cast to Int32 for
                // the setup's Index.
                Int32 traceIndexValue =
                    (Int32)(traceIndexParameter.value);

                m_analysisSetup.Index =
                    traceIndexValue;
            }

            TryCopySettingsFromLastResult();
        }


        /// <summary>
        /// Chooses the units by the type of the last result. An AnalysisResultBase gives its units
        /// and, if it is a single-trace result, its x range; a FixedMarkerData gives its units
        /// through its getters; anything else, null included, sets unknown x and y units.
        /// </summary>
        private void TryCopySettingsFromLastResult()
        {
            var analyzeResult =
                AnalysisController.LastResult
                    as AnalysisResultBase;

            if (null != analyzeResult)
            {
                m_analysisSetup.xAxisUnit = analyzeResult.xAxisUnit;
                m_analysisSetup.yAxisUnit = analyzeResult.yAxisUnit;

                // The as-cast yields null for results that are not single-trace, which
                // LoadXRangeFromLastResult treats as nothing to copy.
                LoadXRangeFromLastResult(
                    analyzeResult as AnalysisDataOfSingleTrace);
            }
            else if (
                null != 
                    (AnalysisController.LastResult 
                        as FixedMarkerData))
            {
                var fixedDisplayAnalyzeResult =
                AnalysisController.LastResult
                    as FixedMarkerData;

                m_analysisSetup.xAxisUnit =
                    fixedDisplayAnalyzeResult.GetXAxisUnit();

                m_analysisSetup.yAxisUnit =
                    fixedDisplayAnalyzeResult.GetYAxisUnit();
            }
            else
            {
                m_analysisSetup.xAxisUnit = Unit.Create(Unit.unknownX);
                m_analysisSetup.yAxisUnit = Unit.Create(Unit.unknownY);
            }
        }

        /// <summary>
        /// Fills the combo box in a fixed order that the selection handler depends on: Active
        /// Trace, then spectrum, interferogram and raw interferogram traces. For each kind the
        /// controller's array is read until its first -1, a null array adds nothing, and the count
        /// records how many entries were listed. E.g. spectra {0, 2, -1, ...} give two entries,
        /// spectrum = {0, 2, -1, ...} and spectrumCount = 2. Setting the selection to the first
        /// item raises the selection handler, which resets traceIndex and view to the active trace.
        /// </summary>
        private void GetSelectableTraces()
        {
            // Initialize spectrum, interferogram, rawInterferogram values
            for (int i = 0; i < numberOfTraces; ++i)
            {
                spectrum[i] = -1;
                interferogram[i] = -1;
                rawInterferogram[i] = -1;
            }

            string activeTrace = "Active Trace";

            combobox_Trace.Items.Add(activeTrace);

            int[] spectrumTraceAll = m_controller.GetTracesFromTreeBuilder(DisplayView.Spectrum, AnalysisController.Mode());
            spectrumCount = 0;
            for (int i = 0; i < numberOfTraces; ++i)
            {
                if (spectrumTraceAll == null)
                    break;

                int spect = spectrumTraceAll[i];
                if (spect == -1)
                    break;

                spectrum[i] = spect;
                // The label uses the trace's letter for its view, so the same index can read
                // differently per kind.
                var specTrace = "Spectrum Trace " + Trace.GetLetterStringFromIndex((UInt32)spectrumTraceAll[i], DisplayView.Spectrum);

                ++spectrumCount;
                combobox_Trace.Items.Add(specTrace);
            }

            int[] interferogramTraceAll = m_controller.GetTracesFromTreeBuilder(DisplayView.Interferogram, AnalysisController.Mode());
            interferogramCount = 0;
            for (int i = 0; i < numberOfTraces; ++i)
            {
                if (interferogramTraceAll == null)
                    break;

                int interf = interferogramTraceAll[i];
                if (interf == -1)
                    break;

                interferogram[i] = interf;
                var interfTrace = "Interferogram Trace " + Trace.GetLetterStringFromIndex((UInt32)interferogramTraceAll[i], DisplayView.Interferogram);

                ++interferogramCount;
                combobox_Trace.Items.Add(interfTrace);
            }

            int[] rawInterferogramTraceAll = m_controller.GetTracesFromTreeBuilder(DisplayView.RawInterferogram, AnalysisController.Mode());
            rawInterferogramCount = 0;
            for (int i = 0; i < numberOfTraces; ++i)
            {
                if (rawInterferogramTraceAll == null)
                    break;

                int rawInterf = rawInterferogramTraceAll[i];
                if (rawInterf == -1)
                    break;

                // Raw interferogram entries are counted and listed, and the selection handler maps
                // them back into the raw interferogram table.
                rawInterferogram[i] = rawInterf;

                var rawTrace = "Raw Interferogram Trace " + Trace.GetLetterStringFromIndex((UInt32)rawInterferogramTraceAll[i], DisplayView.RawInterferogram);

                ++rawInterferogramCount;
                combobox_Trace.Items.Add(rawTrace);
            }

            // By default, the selected index will be "Active Trace"
            combobox_Trace.SelectedIndex = 0;
        }


        /// <summary>
        /// Lays out one column of four rows: the trace choice at 60 px, file output at 90 px, the
        /// parameter panel taking the remaining height, and the buttons at 43 px. Start is the
        /// accept button and Cancel the cancel button, so Enter and Escape trigger them.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(QuickLongTermSetupDialog));
            tableLayoutPanel1 = new TableLayoutPanel();
            panel_buttons = new Panel();
            btn_Cancel = new Button();
            btn_Start = new Button();
            parameterSetupPanel = new Panel();
            groupBox_WriteData = new GroupBox();
            groupBox_Trace = new GroupBox();
            combobox_Trace = new ComboBox();
            tableLayoutPanel1.SuspendLayout();
            panel_buttons.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(panel_buttons, 0, 3);
            tableLayoutPanel1.Controls.Add(parameterSetupPanel, 0, 2);
            tableLayoutPanel1.Controls.Add(groupBox_WriteData, 0, 1);
            tableLayoutPanel1.Controls.Add(groupBox_Trace, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 90F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 43F));
            tableLayoutPanel1.Size = new System.Drawing.Size(818, 582);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // panel_buttons
            // 
            panel_buttons.Controls.Add(btn_Cancel);
            panel_buttons.Controls.Add(btn_Start);
            panel_buttons.Dock = DockStyle.Fill;
            panel_buttons.Location = new System.Drawing.Point(3, 542);
            panel_buttons.Name = "panel_buttons";
            panel_buttons.Size = new System.Drawing.Size(812, 37);
            panel_buttons.TabIndex = 0;
            // 
            // btn_Cancel
            // 
            btn_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btn_Cancel.DialogResult = DialogResult.Cancel;
            btn_Cancel.Location = new System.Drawing.Point(728, 11);
            btn_Cancel.Name = "btn_Cancel";
            btn_Cancel.Size = new System.Drawing.Size(75, 23);
            btn_Cancel.TabIndex = 1;
            btn_Cancel.Text = "Cancel";
            btn_Cancel.UseVisualStyleBackColor = true;
            btn_Cancel.Click += new EventHandler(this.btn_Cancel_Click);
            // 
            // btn_Start
            // 
            btn_Start.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btn_Start.Location = new System.Drawing.Point(647, 11);
            btn_Start.Name = "btn_Start";
            btn_Start.Size = new System.Drawing.Size(75, 23);
            btn_Start.TabIndex = 0;
            btn_Start.Text = "Start";
            btn_Start.UseVisualStyleBackColor = true;
            btn_Start.Click += new EventHandler(this.btn_Start_Click);
            // 
            // parameterSetupPanel
            // 
            parameterSetupPanel.Dock = DockStyle.Fill;
            parameterSetupPanel.Location = new System.Drawing.Point(3, 93);
            parameterSetupPanel.Name = "parameterSetupPanel";
            parameterSetupPanel.Size = new System.Drawing.Size(812, 443);
            parameterSetupPanel.TabIndex = 0;
            // 
            // groupBox_Trace
            // 
            groupBox_Trace.Dock = DockStyle.Fill;
            groupBox_Trace.Location = new System.Drawing.Point(3, 3);
            groupBox_Trace.Name = "groupBox_Trace";
            groupBox_Trace.Controls.Add(combobox_Trace);
            groupBox_Trace.Size = new System.Drawing.Size(812, 50);
            groupBox_Trace.TabIndex = 1;
            groupBox_Trace.TabStop = false;
            groupBox_Trace.Text = "Select Trace";
            // 
            // groupBox_WriteData
            // 
            groupBox_WriteData.Dock = DockStyle.Fill;
            groupBox_WriteData.Location = new System.Drawing.Point(3, 3);
            groupBox_WriteData.Name = "groupBox_WriteData";
            groupBox_WriteData.Size = new System.Drawing.Size(812, 84);
            groupBox_WriteData.TabIndex = 1;
            groupBox_WriteData.TabStop = false;
            groupBox_WriteData.Text = "Write to File";
            // 
            // combobox_Trace
            // 
            combobox_Trace.DropDownStyle = ComboBoxStyle.DropDownList;
            combobox_Trace.FormattingEnabled = true;
            combobox_Trace.Location = new System.Drawing.Point(10, 17);
            combobox_Trace.Name = "combobox_Trace";
            combobox_Trace.Size = new System.Drawing.Size(200, 67);
            combobox_Trace.TabIndex = 2;
            combobox_Trace.SelectedIndexChanged += new EventHandler(comboBox_Trace_SelectedIndexChanged);
            // 
            // QuickLongTermSetupDialog
            // 
            AcceptButton = btn_Start;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btn_Cancel;
            ClientSize = new System.Drawing.Size(818, 620);
            Controls.Add(tableLayoutPanel1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "QuickLongTermSetupDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select Parameters to Monitor";
            this.Load += new EventHandler(this.QuickLongTermSetupDialog_Load);
            tableLayoutPanel1.ResumeLayout(false);
            panel_buttons.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Writes the trace index and the matching data view into the analysis options, saves the
        /// parameter panel and file-stream settings, sets an acquisition interval of 0 and a
        /// duration limit of 0, and starts the measurement. Any exception along the way is shown in
        /// a message box and the dialog stays open; only a run without an exception sets
        /// DialogResult to OK.
        /// </summary>
        private void btn_Start_Click(object sender,
            EventArgs e)
        {
            try
            {
                int newTraceIndex = traceIndex;
                m_analysisSetup.controller.Options.UpdateParameter(FTSAnalysisOptions.TraceIndex, newTraceIndex);
                // Only five views are accepted; any other value of view, which can come from the
                // display passed to the constructor, raises an exception that the catch below
                // shows to the user.
                switch (view)
                {
                    case DisplayView.Interferogram:
                        {
                            m_analysisSetup.controller.Options.UpdateParameter(
                                FTSAnalysisOptions.DataView, 
                                (int)DisplayView.Interferogram);
                            break;
                        }

                    case DisplayView.Spectrum:
                        {
                            m_analysisSetup.controller.Options.UpdateParameter(
                                FTSAnalysisOptions.DataView, 
                                (int)DisplayView.Spectrum);
                            break;
                        }

                    case DisplayView.OscilloscopeSampling:
                        {
                            m_analysisSetup.controller.Options.UpdateParameter(
                                FTSAnalysisOptions.DataView,
                                (int)DisplayView.OscilloscopeSampling);
                            break;
                        }

                    case DisplayView.RawInterferogram:
                        {
                            m_analysisSetup.controller.Options.UpdateParameter(
                                FTSAnalysisOptions.DataView,
                                (int)DisplayView.RawInterferogram);
                            break;
                        }

                    case DisplayView.RawSpectrum:
                        {
                            m_analysisSetup.controller.Options.UpdateParameter(
                                FTSAnalysisOptions.DataView,
                                (int)DisplayView.RawSpectrum);
                            break;
                        }

                    default:
                        throw new Exception("Invalid input for DisplayView enum");
                }


                var panel = this.parameterSetupPanel;
                var analysisSetup = m_analysisSetup;
                m_controller.ParameterSelection.SaveSettingsOfNode(analysisSetup, panel);
                ApplyFileStreamOptions();
                m_controller.AcquisitionInterval = 0;
                m_controller.LimitDuration(0);
                m_controller.StartLongTermMeasurement(m_analysisSetup);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    ex.Message, 
                    "Error", 
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }
            
            this.DialogResult = DialogResult.OK;
        }

        private void ApplyFileStreamOptions()
        {
            m_fileStreamUIController.SaveSettingsToController(m_controller);
        }

        private void LoadFileStreamOptions()
        {
            m_fileStreamUIController.LoadSettingsFromController(m_controller);
        }

        private void btn_Cancel_Click(object sender, 
            EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Runs after RegisterController has built m_analysisSetup. It loads the setup into the
        /// parameter panel and the saved file-stream options into their panel, so Start later saves
        /// back what the user edited.
        /// </summary>
        private void QuickLongTermSetupDialog_Load(object sender,
            EventArgs e)
        {
            var panel = this.parameterSetupPanel;
            var analysisSetup = this.m_analysisSetup;
            m_controller.ParameterSelection.LoadNewNode(analysisSetup, panel);
            LoadFileStreamOptions();
        }

        /// <summary>
        /// A null input, such as a last result that is not single-trace, changes nothing. XMin and
        /// XMax take the low and high ends of the last analyzed trace's x range, but only when the
        /// options support XMin and that bound is not already set; the setup's x range is copied
        /// whenever a trace is given.
        /// </summary>
        private void LoadXRangeFromLastResult(
            AnalysisDataOfSingleTrace 
                traceResult)
        {
            if (null != traceResult)
            {
                if (AnalysisController.Options.
                    ListAllParameters().
                            Contains(FTSAnalysisOptions.XMin))
                {
                    if (!AnalysisController.Options.Parameters.
                        ContainsKey(FTSAnalysisOptions.XMin))
                    {
                        PhysicalValue fromLowerBoundingSpectrum =
                            traceResult.analyzedTrace.
                                xAxisRange.
                                    LowValue();

                        AnalysisController.Options.Parameters.
                            Add(FTSAnalysisOptions.XMin, fromLowerBoundingSpectrum);
                    }
                    if (!AnalysisController.Options.Parameters.
                        ContainsKey(FTSAnalysisOptions.XMax))
                    {
                        PhysicalValue fromUpperBoundingSpectrum =
                            traceResult.analyzedTrace.
                                xAxisRange.
                                    HighValue();

                        AnalysisController.Options.Parameters.
                            Add(FTSAnalysisOptions.XMax, fromUpperBoundingSpectrum);
                    }
                }

                m_analysisSetup.xAxisRange =
                            traceResult.analyzedTrace.
                                xAxisRange;
            }
        }

        /// <summary>
        /// Maps the combo position back to a trace, with the counts as boundaries. With
        /// spectrumCount 2 and interferogramCount 1: position 0 is the active trace (traceIndex -1,
        /// view restored), positions 1 and 2 read spectrum[0] and spectrum[1], position 3 reads
        /// interferogram[3 - 2 - 1] = interferogram[0], and position 4 reads rawInterferogram[4 - 2
        /// - 1 - 1] = rawInterferogram[0]. A -1 table entry leaves traceIndex and view unchanged.
        /// </summary>
        private void comboBox_Trace_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (combobox_Trace.SelectedIndex == 0)                
            {
                traceIndex = -1;
                view = activeTraceMode;
            }
            else if (combobox_Trace.SelectedIndex <= spectrumCount)
            {
                int i = combobox_Trace.SelectedIndex - 1;
                int index = spectrum[i];
                if (index != -1)
                {
                    traceIndex = index;
                    view = DisplayView.Spectrum;
                }
            }
            else if (combobox_Trace.SelectedIndex <= spectrumCount + interferogramCount)
            {
                int i = combobox_Trace.SelectedIndex - spectrumCount - 1;
                int index = interferogram[i];
                if (index != -1)
                {
                    traceIndex = index;
                    view = DisplayView.Interferogram;
                }
            }
            else
            {
                int i = combobox_Trace.SelectedIndex - spectrumCount - interferogramCount - 1;
                int index = rawInterferogram[i];
                if (index != -1)
                {
                    traceIndex = index;
                    view = DisplayView.RawInterferogram;
                }
            }
        }

    }
}
