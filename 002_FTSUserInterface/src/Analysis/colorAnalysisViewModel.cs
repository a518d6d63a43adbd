/*
 * Shows the result of a color analysis. A ColorData result arrives through Result, is converted
 * into the color space picked with the three radio-button properties, and feeds rows to a list
 * view and a point to a chromaticity plot. The timer started in the constructor calls UpdateResult
 * every 300 ms once a result exists, which also pushes Options into the options panel, while edits
 * in that panel flow back into Options through UpdateThreshold. Calibrated spectrum traces are
 * offered as white standard spectra, and the chosen one is stored in the ColorAnalysisOptions.
 * Dispose stops the timer.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Timers;

using System.Drawing;

using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Dialogs.Components;

using RalleLin;
using RalleLin.Data;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    internal sealed class ColorAnalysisViewModel : DisplayedAnalysisViewModelBase, IDisposable
    {
        /// <summary>
        /// Options panel whose PropertyChanged drives UpdateThreshold; that subscription is removed
        /// only while UpdateOptions runs.
        /// </summary>
        private IAnalysisThreshold _optionsPanel;
        private ColorData _result;
        private IChromaticityPlotControl _chromaticityPlot;
        private IListViewControlModel _listviewControlModel;
        private System.Timers.Timer timer;
        private readonly System.Threading.SynchronizationContext _uiContext;
        /// <summary>
        /// Row labels for the list view; the first three are overwritten in place by
        /// ConvertResultFromColorData to match the selected color space, and the last three stay
        /// fixed.
        /// </summary>
        private readonly string[] parameters = new string[] { "x", "y", "z", "Dominant Wavelength", "Purity [%]", "CCT [K]" };
        /// <summary>
        /// Values shown in the list, index for index with parameters: three chromaticity
        /// coordinates, then dominant wavelength, purity and correlated color temperature. All zero
        /// until the first conversion.
        /// </summary>
        private double[] result = new double[6];

        // the indices of white standard spectra in SpectrumTraces, -1 means there is no standard spectrum
        private int _indexOfWhiteStandardSpectrum;

        #region Initialization

        /// <summary>
        /// Throws only for a null optionsPanel; listviewControlModel is used right away below, so
        /// it must be non-null as well.
        /// </summary>
        public ColorAnalysisViewModel(IAnalysisThreshold optionsPanel, IAnalysisTitleBar titleBar, IChromaticityPlotControl chromaticityPlot, SoftwareSettings settings, IListViewControlModel listviewControlModel)
            : base(titleBar, settings, true, false)
        {
            if (optionsPanel == null)
            {
                throw new ArgumentNullException("optionsPanel", "The color options panel must not be null.");
            }
            _optionsPanel = optionsPanel;
            // Panel edits reach Options through OptionsPanelPropertyChanged and UpdateThreshold.
            _optionsPanel.PropertyChanged += OptionsPanelPropertyChanged;
            _optionsPanel.RunAutoSetup += DoRunAutoSetup;

            _chromaticityPlot = chromaticityPlot;

            _listviewControlModel = listviewControlModel;
            _listviewControlModel.SetColumnWidth(110, 90, 0);

            FloatingWindowPrintScreenHeight = 500;

            // The Elapsed handler runs on a thread-pool thread, not the UI thread, so it posts
            // UpdateResult to the context captured here every 300 ms.
            _uiContext = System.Threading.SynchronizationContext.Current;
            // The timer auto-resets by default, so Elapsed fires every 300 ms until Dispose stops
            // it; a tick only repaints once a result has been set.
            timer = new System.Timers.Timer(300.0); //Timer evaluates every 300ms
            timer.Elapsed += OnTimedEvent;
            timer.Start();

            //add properties for white standard spectra
            EnableWhiteStandardSpectrum = false;
            // Set to -1 before ClearAvailableWhiteStandardSpectra so that its assignment of -1 to
            // CurrentWhiteStandardSpectrum finds no change and does not read Options.
            _indexOfWhiteStandardSpectrum = -1;
            ClearAvailableWhiteStandardSpectra();
        }

        public override void RegisterDisplay(IDisplay display)
        {
            base.RegisterDisplay(display);
        }

        /// <summary>
        /// The white standard choices depend on the registered traces, so the combo-box list is
        /// rebuilt from the new collection right after the base class stores it.
        /// </summary>
        public override void RegisterSpectrumTraces(ITraceCollection spectrumTraces)
        {
            base.RegisterSpectrumTraces(spectrumTraces);

            // update the range of allowed traces for calibrated input spectra
            UpdateListOfAvailableWhiteStandardSpectra();
        }

        #endregion

        #region DisplayedAnalysisViewModelBase

        /// <summary>
        /// Only a visibility change of the analyzed trace refreshes the title bar; other trace
        /// indices are ignored.
        /// </summary>
        protected override void OnSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == TraceAnalysisResult.analyzedTrace.index)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // result of analysis is independent of interferogram trace visibility
        }

        protected override void OnRawInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // result of analysis is independent of raw interferogram trace visibility
        }

        protected override void OnOscilloscopeSamplingTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // result of analysis is independent of oscilloscope sampling trace (visibility)
        }

        protected override void OnRawSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == TraceAnalysisResult.analyzedTrace.index)
            {
                UpdateTitleBar();
            }
        }

        public override string AnalysisTitle
        {
            get
            {
                return "Color of Spectrum Trace ";
            }
        }

        /// <summary>
        /// Checks run in order: no result yet gives no warning, an error message stored in the
        /// result wins over everything else, and the hidden-trace warning is only considered when
        /// spectrum traces are available.
        /// </summary>
        protected override string GetWarningForUser()
        {
            if (_result == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(_result.ErrorMessage))
            {
                return _result.ErrorMessage;
            }
            // if only 1 trace, then it has to be the analyzed trace; otherwise check status
            if (GetTraces(DisplayView.Spectrum) != null && !AnalyzedTraceIsShown())
            {
                return "Analyzed trace is not shown.";
            }

            // everything is fine
            return string.Empty;
        }


        //variables for white standard spectrum
        public bool EnableWhiteStandardSpectrum { get; set; }

        public IEnumerable<ComboBoxValueItem<int>> AvailableWhiteStandardSpectra { get; private set; }
        /// <summary>
        /// Index of the trace used as white standard, with -1 for none; setting it resolves the
        /// index against the current spectrum traces and stores that trace's spectrum data in the
        /// ColorAnalysisOptions.
        /// </summary>
        public int CurrentWhiteStandardSpectrum
        {
            get
            {
                return _indexOfWhiteStandardSpectrum;
            }
            set
            {
                // update white standard spectrum
                if (value != _indexOfWhiteStandardSpectrum)
                {
                    // Stored and announced even when Options is not a ColorAnalysisOptions, in
                    // which case only the index changes.
                    _indexOfWhiteStandardSpectrum = value;
                    ColorAnalysisOptions options = Options as ColorAnalysisOptions;
                    if (options != null)
                    {
                        ITraceCollection traces = GetTraces(DisplayView.Spectrum);
                        // Out-of-range indices, including the -1 "None" entry, clear the white
                        // standard instead of reading a trace. Example: with 3 traces, index 3 or
                        // -1 sets null, while index 2 reads the third trace.
                        if (_indexOfWhiteStandardSpectrum < 0 || _indexOfWhiteStandardSpectrum >= traces.Number)
                        {
                            options.WhiteStandardSpectrum = null;
                        }
                        else
                        {
                            // The as-cast yields null if the trace data is not spectrum data.
                            options.WhiteStandardSpectrum = traces.GetTrace(_indexOfWhiteStandardSpectrum).data as TraceData_Spectrum;
                        }
                    }

                    NotifyPropertyChanged("CurrentWhiteStandardSpectrum");
                }
            }
        }

        /// <summary>
        /// Resets the choices to the single "None" entry and the selection to -1, used when no
        /// spectrum traces are available.
        /// </summary>
        private void ClearAvailableWhiteStandardSpectra()
        {
            AvailableWhiteStandardSpectra = new ComboBoxValueItem<int>[] { new ComboBoxValueItem<int>(-1, "None") };
            CurrentWhiteStandardSpectrum = -1;
            NotifyPropertyChanged("AvailableWhiteStandardSpectra");
        }

        /// <summary>
        /// Rebuilds the combo-box items on every UpdateResult call: "None" first, then each
        /// non-empty trace whose displayed y-axis unit is calibrated, labelled with its trace
        /// letter.
        /// </summary>
        private void UpdateListOfAvailableWhiteStandardSpectra()
        {
            ITraceCollection traces = GetTraces(DisplayView.Spectrum);
            if (traces == null)
            {
                ClearAvailableWhiteStandardSpectra();
                return;
            }

            var newItemList = new List<ComboBoxValueItem<int>>();
            newItemList.Add(new ComboBoxValueItem<int>(-1, "None"));
            // add only calibrated traces
            foreach (ITrace trace in traces.NonEmptyTraces())
            {
                // Uncalibrated traces are skipped entirely and cannot be chosen as white standard.
                if (UnitProperties.IsCalibratedUnit(trace.DisplayedYAxisUnit()))
                {
                    int index = trace.Index;
                    if (index >= 0)
                    {
                        ComboBoxValueItem<int> spectrum = new ComboBoxValueItem<int>(index, "Trace " + Trace.GetLetterStringFromIndex((uint)index, DisplayView.Spectrum));
                        newItemList.Add(spectrum);
                    }
                }
            }
            // The selected index itself is not changed here, even if its trace is no longer in the
            // list.
            AvailableWhiteStandardSpectra = newItemList;
            NotifyPropertyChanged("AvailableWhiteStandardSpectra");
            // Raised so a bound selector matches the selection again against the replaced item
            // list.
            NotifyPropertyChanged("CurrentWhiteStandardSpectrum");
        }

        /// <summary>
        /// Runs on a thread-pool thread. The _result check sits inside the posted delegate, so it
        /// is evaluated on the UI thread when the work actually runs.
        /// </summary>
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            if (_uiContext != null)
            {
                _uiContext.Post(_ =>
                {
                    if (_result != null)
                    {
                        UpdateResult();
                    }
                }, null);
            }
            else if (_result != null)
            {
                // Without a captured context, the update runs directly on the timer thread.
                UpdateResult();
            }
        }

        public override IAnalysisResult Result
        {
            get
            {
                return _result;
            }
            set
            {
                var castedValue = value as ColorData;
                // A null value and a value of another result type raise different exceptions; the
                // cast is done first so both cases are told apart by the checks below.
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set the result to null in color analysis. ");
                }
                else if (castedValue == null)
                {
                    throw new ArgumentException("Invalid type of analysis result passed to color analysis.", "value");
                }

                _result = castedValue;
                // The same object is also handed to the base class as the trace analysis result,
                // which supplies the analyzed trace index the visibility handlers compare against.
                TraceAnalysisResult = _result;
            }
        }

        /// <summary>
        /// Converts the result into the chosen color space, moves the plot point, then builds six
        /// name/value rows for the list view.
        /// </summary>
        private void UpdateResultList()
        {
            ConvertResultFromColorData();
            UpdateColorDisplay();

            LinkedList<ItemProperty> intensityStatistics = new LinkedList<ItemProperty>();
            for (int i = 0; i < 6; i++) {
                string valueString;
                // Zero or negative values are shown as not available, e.g. a correlated color
                // temperature of 0.
                if (result[i] <= 0.0)
                {
                    valueString = Properties.Resources.NotAvailable;
                }
                else if (i < 3)
                {
                    // Chromaticity coordinates get four decimals, e.g. 0.31271 shows as 0.3127.
                    valueString = result[i].ToString("F4");
                }
                else
                {
                    // The remaining values use fixed-point format with the culture's default
                    // number of decimals, typically two, e.g. 6504.3 shows as 6504.30.
                    valueString = result[i].ToString("F");
                }

                intensityStatistics.AddLast(new ItemProperty() { Name = parameters[i], Value = valueString});
            }
            _listviewControlModel.SetList(intensityStatistics);
        }

        public override IAnalysisOptions Options { get; set; }
        #endregion

        /// <summary>
        /// The timer calls this on each tick once a result exists; list and plot are refreshed
        /// before options, title, white standard list and display.
        /// </summary>
        public override void UpdateResult()
        {
            UpdateResultList();
            UpdateOptions();
            UpdateTitleBar();
            UpdateColorDisplay();
            UpdateListOfAvailableWhiteStandardSpectra();
            UpdateDisplay();
        }

        /// <summary>
        /// Color analysis has no per-channel mode, so callers always get NotSupportedException.
        /// </summary>
        public override void UpdateResultWithChannel(int channelIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Does nothing without Options. The handler is detached first because SetThreshold can
        /// raise PropertyChanged, which would otherwise write the panel value straight back into
        /// Options through UpdateThreshold; the finally block reattaches it even if SetThreshold
        /// throws.
        /// </summary>
        public override void UpdateOptions()
        {
            if (Options == null)
            {
                return;
            }
            try
            {
                _optionsPanel.PropertyChanged -= OptionsPanelPropertyChanged;
                _optionsPanel.SetThreshold(Options);
            }
            finally
            {
                // re-register property changed event after we are finished with updating the option
                _optionsPanel.PropertyChanged += OptionsPanelPropertyChanged;
            }
        }

        /// <summary>
        /// Callback function if one of the properties of the options panel changes.
        /// This updates our options.
        /// </summary>
        /// <param name="sender">Object raising the event, unused.</param>
        /// <param name="e">Event arguments describing the property changed event, unused.</param>
        private void OptionsPanelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateThreshold();
        }

        /// <summary>
        /// Copies the panel's threshold into Options under the FTSAnalysisOptions.Threshold key;
        /// only that one parameter is passed.
        /// </summary>
        private void UpdateThreshold()
        {
            var dict = new Dictionary<string, PhysicalValue>();
            dict[FTSAnalysisOptions.Threshold] = _optionsPanel.ThresholdValue();
            Options.UpdateParameters(dict);
        }

        public string ThresholdTitleAndValue()
        {
            return _optionsPanel.GetThresholdTitleAndValue; 
        }

        /// <summary>
        /// Plots the first two converted coordinates, so the point follows the selected color
        /// space; before any conversion the array is zero and the point is (0, 0).
        /// </summary>
        public void UpdateColorDisplay()
        {
            PointF point = new PointF((float)result[0], (float)result[1]);
            _chromaticityPlot.SelectedPoint = point;
        }

        private bool _RadioBtnCIE1931_IsChecked = true;
        public bool RadioBtnCIE1931_IsChecked
        {
            get { return _RadioBtnCIE1931_IsChecked; }
            set
            {
                _RadioBtnCIE1931_IsChecked = value;
                // Only the newly checked button changes the plot's color space, but every setter
                // call, checked or unchecked, recomputes the list from whatever color space the
                // plot holds.
                if (_RadioBtnCIE1931_IsChecked == true) { _chromaticityPlot.SelectedColorSpace = ColorSpace.CIE1931; }
                UpdateResultList();
            }
        }

        private bool _RadioBtnCIE1960_IsChecked = false;
        public bool RadioBtnCIE1960_IsChecked
        {
            get { return _RadioBtnCIE1960_IsChecked; }
            set
            {
                _RadioBtnCIE1960_IsChecked = value;
                if (_RadioBtnCIE1960_IsChecked == true) { _chromaticityPlot.SelectedColorSpace = ColorSpace.CIE1960; }
                UpdateResultList();
            }
        }

        private bool _RadioBtnCIE1976_IsChecked = false;
        public bool RadioBtnCIE1976_IsChecked
        {
            get { return _RadioBtnCIE1976_IsChecked; }
            set
            {
                _RadioBtnCIE1976_IsChecked = value;
                if (_RadioBtnCIE1976_IsChecked == true) { _chromaticityPlot.SelectedColorSpace = ColorSpace.CIE1976; }
                UpdateResultList();
            }
        }

        /// <summary>
        /// Fills result from the ColorData: the first three entries and their labels depend on the
        /// plot's color space, the last three are copied unchanged. Any other color space leaves
        /// the first three entries and labels from the previous call.
        /// </summary>
        private void ConvertResultFromColorData()
        {
            switch (_chromaticityPlot.SelectedColorSpace)
            {
                case ColorSpace.CIE1931:
                    result[0] = _result.CIE1932_x; result[1] = _result.CIE1932_y; result[2] = _result.CIE1932_z;
                    parameters[0] = "x"; parameters[1] = "y"; parameters[2] = "z";
                    break;
                case ColorSpace.CIE1960:
                    // CIE 1960 u and v from x and y. Example: x = 0.3127, y = 0.3290 gives a
                    // denominator of 6.3226, u = 0.1978, v = 0.3122, and w = 1 - u - v = 0.4900.
                    result[0] = 4.0 * _result.CIE1932_x / (-2.0 * _result.CIE1932_x + 12.0 * _result.CIE1932_y + 3.0);
                    result[1] = 6.0 * _result.CIE1932_y / (-2.0 * _result.CIE1932_x + 12.0 * _result.CIE1932_y + 3.0);
                    result[2] = 1.0 - (result[0] + result[1]);
                    parameters[0] = "u"; parameters[1] = "v"; parameters[2] = "w";
                    break;
                case ColorSpace.CIE1976:
                    // CIE 1976 u´ and v´; with z = 1 - x - y the denominator equals the 1960 one.
                    // Example: x = 0.3127, y = 0.3290, z = 0.3583 gives u´ = 0.1978, v´ = 0.4683
                    // and w´ = 0.3339.
                    result[0] = 4.0 * _result.CIE1932_x / (3.0 * _result.CIE1932_z + 15.0 * _result.CIE1932_y + _result.CIE1932_x);
                    result[1] = 9.0 * _result.CIE1932_y / (3.0 * _result.CIE1932_z + 15.0 * _result.CIE1932_y + _result.CIE1932_x);
                    result[2] = 1.0 - (result[0] + result[1]);
                    parameters[0] = "u´"; parameters[1] = "v´"; parameters[2] = "w´";
                    break;
            }

            // These come straight from the result in every color space; values of zero or below
            // appear as not available in the list.
            result[3] = _result.mainWavelength_nm;
            result[4] = _result.colorPurity;
            result[5] = _result.correlatedColorTemperature;
        }

        /// <summary>
        /// Closing the analysis disposes this view model; the timer is stopped and released with
        /// it. Opening the analysis again builds a new view model with its own timer.
        /// </summary>
        public void Dispose()
        {
            // Stopping ends the periodic ticks; setting the field to null makes a repeated Dispose
            // do nothing.
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }
    }
}
