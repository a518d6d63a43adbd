/*
 * Checks a trace against two lower/upper limit pairs, a MinY group and a MaxY group, and exposes
 * each verdict as a colour and as Pass/Fail text for binding. Two option sets are kept apart by
 * their OptionsIndex. The Options property hands out only the first set, so region, fill and
 * colour settings live there, while the limit properties read and write each set directly. Four
 * checkbox flags, set through ActicationDeactivation, decide which limit checks count towards each
 * verdict. UpdateResult raises the verdict change notifications, then refreshes options, title and
 * display, and an AnalysisRangeHelper ties the range panel and display to this view model.
 */
using System;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Colors = System.Windows.Media.Colors;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace FTSUserInterface.Analysis
{
    using Colors = System.Windows.Media.Colors;

    /// <summary>
    /// ViewModel for the pass/fail test analysis of a trace.
    /// </summary>
    internal sealed class PassFailTestAnalysisViewModel : DisplayedAnalysisViewModelBase
    {
        private AnalysisRangeHelper _analysisRange;

        private PassFailTestData _result;
        /// <summary>
        /// Checkbox flags 1 to 4 in declaration order. minMinY and maxMinY gate the MinY verdict;
        /// minMaxY and maxMaxY gate the MaxY verdict. All start unchecked, so both verdicts start
        /// grey and empty.
        /// </summary>
        private bool minMinY = false;
        private bool maxMinY = false;
        private bool minMaxY = false;
        private bool maxMaxY = false;

        /// <summary>
        /// _options1 backs the MinY limits and everything read through Options. _options2 backs
        /// only the MaxY limits.
        /// </summary>
        private IAnalysisOptions _options1;
        private IAnalysisOptions _options2;

        public PassFailTestAnalysisViewModel(IAnalysisRangeController optionsPanel, IAnalysisTitleBar titleBar, SoftwareSettings settings)
            : base(titleBar, settings, false, true)
        {
            if (optionsPanel == null)
            {
                throw new ArgumentNullException("optionsPanel", "The power options panel must not be null.");
            }

            // The helper links the range panel to this view model, and its RunAutoSetup event is
            // routed to DoRunAutoSetup.
            _analysisRange = new AnalysisRangeHelper(optionsPanel, this);
            _analysisRange.RunAutoSetup += DoRunAutoSetup;
            DefaultAnalysisWindowPosition = ViewDefaultPosition.Floating;
        }

        public override void RegisterDisplay(IDisplay display)
        {
            base.RegisterDisplay(display);
            // Base registration comes first, then the range helper gets the same display.
            _analysisRange.RegisterDisplay(display);
        }

        protected override void OnSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // Only a visibility change of the analyzed trace in the view being analyzed refreshes
            // the title. These handlers read TraceAnalysisResult, so a result must be set before
            // such events arrive.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index && DisplayView.Spectrum == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == TraceAnalysisResult.analyzedTrace.index && DisplayView.Interferogram == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnOscilloscopeSamplingTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == TraceAnalysisResult.analyzedTrace.index && DisplayView.OscilloscopeSampling == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnRawInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == TraceAnalysisResult.analyzedTrace.index && DisplayView.RawInterferogram == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }
        protected override void OnRawSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            if (e.Index == TraceAnalysisResult.analyzedTrace.index && DisplayView.RawSpectrum == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }

        public override string AnalysisTitle
        {
            get
            {
                var view = AnalyzedView;
                return "Pass/Fail Test Trace ";
            }
        }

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
            // Precedence runs from no warning without a result, to the result's error message, to
            // a hidden analyzed trace while spectrum traces exist.
            if (GetTraces(DisplayView.Spectrum) != null && !AnalyzedTraceIsShown())
            {
                return "Analyzed trace is not shown.";
            }
            return string.Empty;
        }

        public string DisplayedWavelengthRange
        {
            get
            {
                return _analysisRange.RangeDisplayedToUser.ToString();
            }
        }

        public override void UpdateResult()
        {
            // The verdict properties are computed on read and raise nothing themselves. These
            // notifications are what make bindings pick up a new result or changed checkbox flags.
            NotifyPropertyChanged("MinYResultBackground");
            NotifyPropertyChanged("MaxYResultBackground");
            NotifyPropertyChanged("MinYResultMessage");
            NotifyPropertyChanged("MaxYResultMessage");

            UpdateOptions();
            UpdateTitleBar();
            UpdateDisplay();
        }

        public override void UpdateOptions()
        {
            _analysisRange.UpdateOptions();
        }

        public override IAnalysisResult Result
        {
            get { return _result; }
            set
            {
                PassFailTestData analysisResult = value as PassFailTestData;
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set the result to null in power analysis. ");
                }
                if (analysisResult == null)
                {
                    throw new ArgumentException("Invalid type of analysis result passed to power analysis.", "value");
                }
                _result = analysisResult;
                TraceAnalysisResult = _result;
            }
        }

        public override IAnalysisOptions Options
        {
            get { return _options1; }
            set
            {
                // The cast throws InvalidCastException for other option types. OptionsIndex 1 or 2
                // chooses the slot, and any other index is dropped. The getter always returns
                // _options1.
                var _InVal = ((PassFailTestAnalysisOptions)value);
                if (_InVal.OptionsIndex == 1)
                    _options1 = value; 
                else if (_InVal.OptionsIndex == 2)
                    _options2 = value;
            }
        }

        protected override void ShowSettings()
        {
            View.ShowSettingsWindow(new PassFailAnalysisSettingsView(this), AnalysisTitle);
        }

        public bool DisplayAnalysisRegion
        {
            get
            {
                // Reads and writes go to _options1 through Options. The display is redrawn only
                // when SetBooleanSetting returns true.
                return Options.GetBooleanValue(FTSAnalysisOptions.DisplayAnalysisRegion, true);
            }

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
            get
            {
                return Options.GetBooleanValue(FTSAnalysisOptions.FillAnalysisRegion, true);
            }

            set
            {
                if (SetBooleanSetting(FTSAnalysisOptions.FillAnalysisRegion, value))
                {
                    UpdateDisplay();
                }
            }
        }

        public System.Drawing.Color AnalysisColor
        {
            get
            {
                // The stored colour option falls back to the options' drawable colour, so Options
                // must implement IDrawableAnalysisOption.
                return Options.GetColorValue(FTSAnalysisOptions.DisplayedOptionsColor,
                    (Options as IDrawableAnalysisOption).Color);
            }

            set
            {
                // Updating only on a real difference avoids a redraw and a notification when the
                // dialog returns the same colour.
                if (value != AnalysisColor)
                {
                    Options.UpdateParameter(FTSAnalysisOptions.DisplayedOptionsColor, value, false);
                    UpdateDisplay();
                    NotifyPropertyChanged("AnalysisColor");
                }
            }
        }

        public string RangeTitleAndValue
        {
            get
            {
                return _analysisRange.RangeTitleAndValue;
            }
        }

        /// <param name="check"> is true when the box is checked</param>
        /// <param name="nrOfCheckbox">number of the checkbox</param>
        public void ActicationDeactivation(bool check, int nrOfCheckbox)
        {
            // Checkbox numbers 1 to 4 map to the flags in declaration order, and any other number
            // changes nothing. No notification is raised here, so the verdict colours and messages
            // follow the new flags at the next UpdateResult.
            if (nrOfCheckbox == 1)
                minMinY = check;

            if (nrOfCheckbox == 2)
                maxMinY = check;

            if (nrOfCheckbox == 3)
                minMaxY = check;

            if (nrOfCheckbox == 4)
                maxMaxY = check;
        }
        public override void UpdateResultWithChannel(int channelIndex)
        {
            throw new NotSupportedException();
        }

        public double MinYLowestValue
        {
            // MinY limits come from _options1 and MaxY limits from _options2. Each accessor needs
            // its option set assigned through Options first.
            get => _options1.Parameters[FTSAnalysisOptions.YMin].value;
            set
            {
                _options1.UpdateParameter(FTSAnalysisOptions.YMin, value);
            }
        }

        public double MinYHighestValue
        {
            get => _options1.Parameters[FTSAnalysisOptions.YMax].value;
            set
            {
                _options1.UpdateParameter(FTSAnalysisOptions.YMax, value);
            }
        }

        public double MaxYLowestValue
        {
            get => _options2.Parameters[FTSAnalysisOptions.YMin].value;
            set
            {
                _options2.UpdateParameter(FTSAnalysisOptions.YMin, value);
            }
        }

        public double MaxYHighestValue
        {
            get => _options2.Parameters[FTSAnalysisOptions.YMax].value;
            set
            {
                _options2.UpdateParameter(FTSAnalysisOptions.YMax, value);
            }
        }

        public Brush MinYResultBackground
        {
            get
            {
                // Grey when there is no result or neither MinY checkbox is set. Otherwise only
                // enabled checks count, since && binds tighter than ||. Example: minMinY on,
                // maxMinY off, MinMinYTestPassed true and MaxMinYTestPassed false give green,
                // because the failed check is disabled. A new brush is created on each read.
                if (_result != null && (maxMinY || minMinY))
                {
                    if (!_result.MinMinYTestPassed && minMinY || !_result.MaxMinYTestPassed && maxMinY)
                    {
                        return new SolidColorBrush(Colors.OrangeRed);
                    }
                    else
                    {
                        return new SolidColorBrush(Colors.Green);
                    }
                }
                else
                {
                    return new SolidColorBrush(Colors.LightGray);
                }
            }
        }

        public Brush MaxYResultBackground
        {
            get
            {
                // Same rule as MinYResultBackground, applied to checkboxes 3 and 4 and the MaxY
                // test results.
                if (_result != null && (maxMaxY || minMaxY))
                {
                    if (!_result.MinMaxYTestPassed && minMaxY || !_result.MaxMaxYTestPassed && maxMaxY)
                    {
                        return new SolidColorBrush(Colors.OrangeRed);
                    }
                    else
                    {
                        return new SolidColorBrush(Colors.Green);
                    }
                }
                else
                {
                    return new SolidColorBrush(Colors.LightGray);
                }
            }
        }

        public string MaxYResultMessage
        {
            get
            {
                // Uses the same condition as MaxYResultBackground, so text and colour agree: empty
                // matches grey, Fail matches orange-red and Pass matches green. The two must be
                // changed together.
                if (_result != null && (maxMaxY || minMaxY))
                {

                    if (!_result.MinMaxYTestPassed && minMaxY || !_result.MaxMaxYTestPassed && maxMaxY)
                    {
                        return "Fail";
                    }
                    else
                    {
                        return "Pass";
                    }
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public string MinYResultMessage
        {
            get
            {
                // Mirrors MinYResultBackground's condition for the MinY text.
                if (_result != null && (maxMinY || minMinY))
                {

                    if (!_result.MinMinYTestPassed && minMinY || !_result.MaxMinYTestPassed && maxMinY)
                    {
                        return "Fail";
                    }
                    else
                    {
                        return "Pass";
                    }
                }
                else
                {
                    return String.Empty;
                }
            }
        }
    }
}
