/*
 * Drives the curve-fit analysis view. It holds the latest CurveFitData, the options it reads and
 * writes, the analysis-range helper and the fit-quality list. A new run calls
 * OnNewAnalysisStarted, which shows a wait message. Then the Result setter clears that flag and
 * carries the user's display choices over. Then UpdateResult refreshes the range options, plot,
 * title, fit-quality list and the table built by the result controller. Display settings are
 * stored in the options and mirrored into the result, and each change calls UpdateDisplay.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FTSUserInterface.Analysis.DataTable;
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Dialogs.Components;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Settings;

namespace FTSUserInterface.Analysis
{
    sealed class CurveFitAnalysisViewModel : DataTableAnalysisViewModelBase
    {
        /// <summary>
        /// Keeps the analysis range in step with the range controller and the display, and raises
        /// RunAutoSetup, which DoRunAutoSetup handles.
        /// </summary>
        private AnalysisRangeHelper _analysisRange;
        private CurveFitData _result;

        private readonly IListViewControlModel _listviewControlModel;

        /// <summary>
        /// True between OnNewAnalysisStarted and the next Result assignment; while it is set, the
        /// warning shows the wait message.
        /// </summary>
        private bool _isUpdatingAnalysis;
        private IAnalysisOptions _options;

        /// <summary>
        /// Reused for every refresh and handed to the list view model. It is cleared each time, so
        /// rows never pile up.
        /// </summary>
        private LinkedList<ItemProperty> _resultList;
        private DataGridLength _curveFitColumnHeaderHeight;
        private DataGridLength _curveFitColumnHeaderWidth;

        /// <summary>
        /// The range helper is created with this view model and subscribed to before any display is
        /// registered, and the column header height starts as automatic.
        /// </summary>
        internal CurveFitAnalysisViewModel(IAnalysisTitleBar titleBar, IAnalysisRangeController rangeOptions, IListViewControlModel listviewControlModel, SoftwareSettings settings) :
            base(titleBar, settings, false, true)
        {
            _isUpdatingAnalysis = false;

            _resultController = new CurveFitResultPanelController();
            _listviewControlModel = listviewControlModel;
            _listviewControlModel.SetColumnWidth(105, 75, 0);

            _resultList = new LinkedList<ItemProperty>();

            _analysisRange = new AnalysisRangeHelper(rangeOptions, this);
            _analysisRange.RunAutoSetup += DoRunAutoSetup;

            DataGridLength tmpDataGridLength = new DataGridLength(1.0, DataGridLengthUnitType.Auto);
            CurveFitColumnHeaderHeight = tmpDataGridLength;

            FloatingWindowPrintScreenHeight = 500;
            FloatingWindowPrintScreenWidth = 1100;
        }

        #region Command Bindings
        /// <summary>
        /// Enabled only once a result exists, because the edit dialog is seeded with the current
        /// fitted function.
        /// </summary>
        public ICommand EditFunction => new RelayCommand(LetUserEditFunction, CanUserEditFunction);
        #endregion

        /// <summary>
        /// The range helper needs the same display as the base so it can show the range there.
        /// </summary>
        public override void RegisterDisplay(IDisplay display)
        {
            base.RegisterDisplay(display);
            _analysisRange.RegisterDisplay(display);
        }

        public override string AnalysisTitle
        {
            get
            {
                if (AnalyzedView == DisplayView.Interferogram)
                {
                    return "Curve Fit on Interferogram Trace ";
                }
                else
                {
                    return "Curve Fit on Spectrum Trace ";
                }
            }
        }

        /// <summary>
        /// Each visibility handler refreshes the title bar only when the changed trace has the
        /// analyzed trace's index and belongs to the analyzed view. A trace with the same index in
        /// another view is ignored.
        /// </summary>
        protected override void OnSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == (int)TraceAnalysisResult.analyzedTrace.index && AnalyzedView == DisplayView.Spectrum)
            {
                UpdateTitleBar();
            }
        }
        protected override void OnInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == (int)TraceAnalysisResult.analyzedTrace.index && AnalyzedView == DisplayView.Interferogram)
            {
                UpdateTitleBar();
            }
        }
        protected override void OnOscilloscopeSamplingTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == (int)TraceAnalysisResult.analyzedTrace.index && AnalyzedView == DisplayView.OscilloscopeSampling)
            {
                UpdateTitleBar();
            }
        }
        protected override void OnRawInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == (int)TraceAnalysisResult.analyzedTrace.index && AnalyzedView == DisplayView.RawInterferogram)
            {
                UpdateTitleBar();
            }
        }
        protected override void OnRawSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == (int)TraceAnalysisResult.analyzedTrace.index && AnalyzedView == DisplayView.RawSpectrum)
            {
                UpdateTitleBar();
            }
        }

        /// <summary>
        /// The wait message comes first, so an old error is not shown during a running fit. After
        /// that: nothing without a result, then the result's error, then the base warning.
        /// </summary>
        protected override string GetWarningForUser()
        {
            if (_isUpdatingAnalysis)
            {
                return "Performing curve fit, please wait...";
            }

            if (_result == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(_result.ErrorMessage))
            {
                return _result.ErrorMessage;
            }

            return base.GetWarningForUser();
        }

        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            // Also hands the options to the result controller, which uses them when it generates
            // the table.
            set
            {
                _options = value;
                _resultController.RegisterAnalysisOptions(value);
            }
        }

        public override IAnalysisResult Result
        {
            get { return _result; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set the result to null in curve fit analysis. ");
                }

                if (!(value is CurveFitData curveFitData))
                {
                    throw new ArgumentException("Invalid type of analysis result passed to curve fit analysis.", nameof(value));
                }

                // Copies the display-components flag and both colours from the previous result
                // into the new one, so a re-run keeps the user's choices. The very first result
                // keeps its own values.
                _isUpdatingAnalysis = false;
                if (_result != null)
                {
                    curveFitData.DisplayFunctionComponents = _result.DisplayFunctionComponents;
                    curveFitData.ColorOfTerms = _result.ColorOfTerms;
                    curveFitData.ColorOfSum = _result.ColorOfSum;
                }
                _result = curveFitData;
                TraceAnalysisResult = _result;
            }
        }

        public override void UpdateOptions()
        {
            _analysisRange.UpdateOptions();
        }

        /// <summary>
        /// Order: range options, plot, title, fit-quality list, and then the results table only
        /// when a result exists.
        /// </summary>
        public override void UpdateResult()
        {
            UpdateOptions();
            UpdateDisplay();
            UpdateTitleBar();
            UpdateFitQualityView();

            if (_result != null)
            {
                UpdateResult(_resultController.GenerateTable(_result));
            }
        }

        public override void UpdateResultWithChannel(int channelIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Marks the fit as running, so the title bar shows the wait message until the next Result
        /// arrives.
        /// </summary>
        public override void OnNewAnalysisStarted()
        {
            _isUpdatingAnalysis = true;
            UpdateTitleBar();
        }

        protected override void ShowSettings()
        {
            var view = new CurveFitAnalysisSettingsView(this);
            View.ShowSettingsWindow(view, AnalysisTitle);
        }

        /// <summary>
        /// Each boolean setting redraws only when SetBooleanSetting reports a change.
        /// </summary>
        public bool DisplayAnalysisRegion
        {
            get { return Options.GetBooleanValue(FTSAnalysisOptions.DisplayAnalysisRegion, true); }
            set
            {
                if (SetBooleanSetting(FTSAnalysisOptions.DisplayAnalysisRegion, value))
                {
                    UpdateDisplay();
                }
            }
        }

        public bool FillAnalysisRegion
        {
            get { return Options.GetBooleanValue(FTSAnalysisOptions.FillAnalysisRegion, true); }
            set
            {
                if (SetBooleanSetting(FTSAnalysisOptions.FillAnalysisRegion, value))
                {
                    UpdateDisplay();
                }
            }
        }

        public bool DisplayFunctionComponents
        {
            get { return Options.GetBooleanValue(FTSAnalysisOptions.DisplayFunctionComponents, true); }
            set
            {
                if (SetBooleanSetting(FTSAnalysisOptions.DisplayFunctionComponents, value))
                {
                    // Also copied into the current result, and from there the Result setter
                    // carries it into the next run.
                    _result.DisplayFunctionComponents = value;
                    UpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Reads DisplayedColor2 from the options, falling back to the result's term colour. The
        /// setter does nothing for an unchanged colour; otherwise it stores the colour in both
        /// places, redraws and notifies.
        /// </summary>
        public Color ColorOfTerms
        {
            get { return Options.GetColorValue(FTSAnalysisOptions.DisplayedColor2, _result.ColorOfTerms); }
            set
            {
                if (value != ColorOfTerms)
                {
                    Options.UpdateParameter(FTSAnalysisOptions.DisplayedColor2, value, false);
                    _result.ColorOfTerms = value;
                    UpdateDisplay();
                    NotifyPropertyChanged("ColorOfTerms");
                }
            }
        }

        /// <summary>
        /// Same pattern as ColorOfTerms, backed by DisplayedColor1.
        /// </summary>
        public Color ColorOfSum
        {
            get { return Options.GetColorValue(FTSAnalysisOptions.DisplayedColor1, _result.ColorOfSum); }
            set
            {
                if (value != ColorOfSum)
                {
                    Options.UpdateParameter(FTSAnalysisOptions.DisplayedColor1, value, false);
                    _result.ColorOfSum = value;
                    UpdateDisplay();
                    NotifyPropertyChanged("ColorOfSum");
                }
            }
        }

        private bool CanUserEditFunction()
        {
            return _result != null;
        }

        /// <summary>
        /// On OK the edited function goes into the options' ModelFunction; cancelling changes
        /// nothing.
        /// </summary>
        private void LetUserEditFunction()
        {
            var curveFitOptions = _options as ICurveFitAnalysisOptions;
            var editView = new EditFunctionDialog(_result.Function);
            if (editView.ShowDialog().GetValueOrDefault())
            {
                curveFitOptions.ModelFunction = editView.Function;
            }
        }

        /// <summary>
        /// Defaults to the options' own colour, read through IDrawableAnalysisOption, when
        /// DisplayedOptionsColor supplies none.
        /// </summary>
        public Color AnalysisColor
        {
            get { return Options.GetColorValue(FTSAnalysisOptions.DisplayedOptionsColor, (Options as IDrawableAnalysisOption).Color); }
            set
            {
                if (value != AnalysisColor)
                {
                    Options.UpdateParameter(FTSAnalysisOptions.DisplayedOptionsColor, value, false);
                    UpdateDisplay();
                    NotifyPropertyChanged("AnalysisColor");
                }
            }
        }

        /// <summary>
        /// Rebuilds the five quality rows with invariant formatting. G4 keeps four significant
        /// digits (0.000123456 becomes 0.0001235), F4 keeps four decimals (0.987654 becomes
        /// 0.9877), and D prints the plain integer. Without a result the list is emptied and
        /// SetList is not called.
        /// </summary>
        private void UpdateFitQualityView()
        {
            _resultList.Clear();

            if (_result == null)
            {
                return;
            }

            _resultList.AddLast(new ItemProperty("RSS", _result.ResidualSumOfSquares.ToString("G4", NumberFormatInfo.InvariantInfo)));
            _resultList.AddLast(new ItemProperty("R²", _result.RSquare.ToString("F4", NumberFormatInfo.InvariantInfo)));
            _resultList.AddLast(new ItemProperty("Adj.-R²", _result.AdjustedRSquare.ToString("F4", NumberFormatInfo.InvariantInfo)));
            _resultList.AddLast(new ItemProperty("Deg. of Freedom", _result.residualDegreesOfFreedom.ToString("D", NumberFormatInfo.InvariantInfo)));
            _resultList.AddLast(new ItemProperty("RMSE", _result.RootMeanSquareError.ToString("G4", NumberFormatInfo.InvariantInfo)));

            _listviewControlModel.SetList(_resultList);
        }

        /// <summary>
        /// Text drawn in the bottom strip of the screenshot.
        /// </summary>
        public string RangeTitleAndValue { get { return _analysisRange.RangeTitleAndValue; } }

        public DataGridLength CurveFitColumnHeaderHeight
        {
            get { return _curveFitColumnHeaderHeight; }
            set
            {
                _curveFitColumnHeaderHeight = value;
                NotifyPropertyChanged(nameof(CurveFitColumnHeaderHeight));
            }
        }

        /// <summary>
        /// Setting the width also runs a full UpdateResult, so the view assigns it only when the
        /// value actually changes.
        /// </summary>
        public DataGridLength CurveFitColumnHeaderWidth
        {
            get { return _curveFitColumnHeaderWidth; }
            set
            {
                _curveFitColumnHeaderWidth = value;
                NotifyPropertyChanged(nameof(CurveFitColumnHeaderWidth));
                UpdateResult();
            }
        }
    }
}
