/*
 * Shows the statistics of an analyzed trace as a list of name, value and unit rows. An analysis
 * result assigned through Result is kept as StatisticsData. Each figure is then rescaled to a
 * suitable SI prefix, stored with its unit string in _parameters, and rebuilt into resultList,
 * which is handed to the list view model. The range helper, created in the constructor from the
 * options panel, supplies the range text, option updates and auto-setup callbacks. It receives
 * each display through RegisterDisplay, alongside the base class. Visibility events from the trace
 * views refresh the title bar only when they concern the analyzed trace in the analyzed view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using FTSUserInterface.Dialogs.Components;

using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Formatting;

namespace FTSUserInterface.Analysis
{
    internal sealed class StatisticsViewModel : DisplayedAnalysisViewModelBase
    {
        #region fields

        /// <summary>
        /// Holds the link to the options panel. The constructor subscribes DoRunAutoSetup to its
        /// RunAutoSetup event, and range text and option updates are delegated to it.
        /// </summary>
        private AnalysisRangeHelper _analysisRange;
        private StatisticsData _statisticData;

        /// <summary>
        /// Reused on every refresh: UpdateResultList clears and refills this same instance before
        /// passing it to the list view model.
        /// </summary>
        private readonly LinkedList<ItemProperty> resultList = new LinkedList<ItemProperty>();

        private FTSUserInterface.Controls.IListViewControlModel _listviewControlModel;

        /// <summary>
        /// Fixed-order table of the displayed rows, where the tooltip slot carries the unit string.
        /// UpdateParametersResultFromStatisticsData writes each row by index (0 is the mean, 9 is
        /// Contains Inf), so reordering the entries here would attach values to the wrong names.
        /// </summary>
        private (string name, double value, string tooltip)[] _parameters = new (string name, double value, string tooltip)[]
        {
            ("Mean", 0 , "" ),
            ("Variance", 0 , "" ),
            ("Standard Deviation", 0 , "" ),
            ("RMS", 0 , "" ),
            ("Weighted Average", 0 , "" ),
            ("Minimum Value", 0 , "" ),
            ("Maximum Value", 0 , "" ),
            ("Number of Values", 0 , "" ),
            ("Contains NaN", 0 , "" ),
            ("Contains Inf", 0 , "" )
        };

        #endregion

        #region constructors
        public StatisticsViewModel(IAnalysisRangeController optionsPanel,
                                       IAnalysisTitleBar titleBar,
                                       SoftwareSettings settings,
                                       Controls.IListViewControlModel listviewControlModel) :
            base(titleBar, settings, true, true)           
        {
            // Both dependencies are checked before anything is wired, so a failed construction
            // leaves no event subscription on the options panel.
            if (optionsPanel == null)
                throw new ArgumentNullException(nameof(optionsPanel), "The statistics options panel must not be null.");
            if (listviewControlModel == null)
                throw new ArgumentNullException(nameof(listviewControlModel), "The list view must not be null.");

            _analysisRange = new AnalysisRangeHelper(optionsPanel, this);
            _analysisRange.RunAutoSetup += this.DoRunAutoSetup;
            _listviewControlModel = listviewControlModel;
            // Sets the widths of the result list's three columns.
            _listviewControlModel.SetColumnWidth(110.0, 90.0, 100.0);

            DefaultAnalysisWindowPosition = ViewDefaultPosition.Floating;
            FloatingWindowPrintScreenHeight = 800.0;
            SetTitleForFloatingWindow();
        }
        #endregion

        #region member functions

        public override void RegisterDisplay(IDisplay display)
        {
            base.RegisterDisplay(display);
            // The display is forwarded to the range helper as well, so the base class and the
            // helper both hold the same display.
            _analysisRange.RegisterDisplay(display);
        }

        protected override void OnSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // Only a visibility change of the analyzed trace, made while the analyzed view is the
            // spectrum, refreshes the title; changes to other traces or views are ignored.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index && DisplayView.Spectrum == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // Same filter as the spectrum handler, applied to the interferogram view.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index &&
                AnalyzedView == DisplayView.Interferogram)
            {
                UpdateTitleBar();
            }
        }
        
        protected override void OnOscilloscopeSamplingTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // Same filter, applied to the oscilloscope sampling view.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index && DisplayView.OscilloscopeSampling == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnRawInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // Same filter, applied to the raw interferogram view.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index && 
                DisplayView.RawInterferogram == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnRawSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e)
        {
            // Same filter, applied to the raw spectrum view.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index &&
                DisplayView.RawSpectrum == AnalyzedView)
            {
                UpdateTitleBar();
            }
        }

        public override string AnalysisTitle
        {
            get
            {
                string analyzedView = string.Empty;
                // Spectrum and any view not listed fall to the default branch, so
                // DisplayView.Spectrum yields "Statistics on Spectrum Trace " with a trailing
                // space.
                switch (AnalyzedView)
                {
                    case DisplayView.Interferogram:
                        analyzedView = "Interferogram";
                        break;
                    case DisplayView.RawInterferogram:
                        analyzedView = "Raw Interferogram";
                        break;
                    case DisplayView.RawSpectrum:
                        analyzedView = "Raw Spectrum";
                        break;
                    case DisplayView.OscilloscopeSampling:
                        analyzedView = "Oscilloscope";
                        break;
                    default:
                        analyzedView = "Spectrum";
                        break;
                }
                return $"Statistics on {analyzedView} Trace ";
            }
        }

        protected override string GetWarningForUser()
        {
            // Checked in priority order: no result gives no warning, and a result's error message
            // takes precedence over the visibility check. The "not shown" warning is considered
            // only when spectrum traces exist, whatever view is analyzed.
            if (_statisticData == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(_statisticData.ErrorMessage))
                return _statisticData.ErrorMessage;
            if (GetTraces(DisplayView.Spectrum) != null && !AnalyzedTraceIsShown())
                return "Analyzed trace is not shown.";
            return string.Empty;
        }

        public string DisplayedWavelengthRange => _analysisRange.RangeDisplayedToUser.ToString();

        public override IAnalysisResult Result
        {
            get => _statisticData;
            set
            {
                // A null or non-statistics value leaves _statisticData null, so Result then reads
                // back null. TraceAnalysisResult and the displayed list keep their previous
                // content.
                _statisticData = value as StatisticsData;
                if (_statisticData != null)
                {
                    TraceAnalysisResult = _statisticData;
                    UpdateResultList();
                }
            }
        }

        private void UpdateResultList()
        {

            // The values must be rescaled first, because the loop below reads only the cached
            // tuples.
            UpdateParametersResultFromStatisticsData();

            resultList.Clear();
            for (int i = 0; i < _parameters.Length; i++)
            {
                var tuple = _parameters[i];
                string resultString = string.Empty;
                // Formatting is chosen from the row name in lower case. The count is shown as an
                // integer, and the NaN and Inf flags show the localized Yes when the stored value
                // is exactly 1 and No otherwise. Every other figure gets four significant digits,
                // so 1234.567 becomes "1235".
                switch (tuple.name.ToLower())
                {
                    case "number of values":
                        resultString = string.Format("{0}", (int)tuple.value);
                        break;
                    case "contains nan":
                    case "contains inf":
                        resultString = ((int)tuple.value == 1) ? Properties.Resources.Yes : Properties.Resources.No;
                        break;
                    default:
                        resultString = string.Format("{0:G4}", tuple.value);
                        break;
                }
                resultList.AddLast(new ItemProperty()
                {
                    Name = tuple.name,
                    Value = resultString,
                    ToolTip = tuple.tooltip
                });
            }
            _listviewControlModel.SetList(resultList);
        }

        public override IAnalysisOptions Options { get; set; } = null;

        public override void UpdateResult()
        {
            // Order of steps: options are refreshed from the range helper first, then the title
            // bar, then the display.
            UpdateOptions();
            UpdateTitleBar();
            UpdateDisplay();
        }

        public override void UpdateOptions()
        {
            _analysisRange.UpdateOptions();
        }

        private void UpdateParametersResultFromStatisticsData()
        {
            // When the y unit is normalized, each y-based figure gets "/" plus the x unit name
            // appended to its unit string. The weighted average is scaled in the x unit and never
            // gets that suffix. The count is stored as-is with "-" as its unit, and the NaN and
            // Inf flags are stored as 1 or 0, which is what UpdateResultList tests for.
            Unit normalizedBy = _statisticData.yAxisUnit.IsNormalized() ? _statisticData.xAxisUnit : null;
            (_parameters[0].value, _parameters[0].tooltip) = ScaleToPrefix(_statisticData.mean, _statisticData.yAxisUnit, normalizedBy);
            // The variance is scaled through its square root, so the prefix is chosen for the y
            // unit itself. Squaring the scaled root gives the variance in that prefixed unit
            // squared. For instance, if a root of 0.002 W were scaled to 2 mW, the row would show
            // 4.
            var (scaledRoot, varianceUnit) = ScaleToPrefix(Math.Sqrt(_statisticData.variance), _statisticData.yAxisUnit, normalizedBy);
            (_parameters[1].value, _parameters[1].tooltip) = (scaledRoot * scaledRoot, varianceUnit);
            // The wrapping is applied after any normalization suffix, so a normalized unit reads
            // as (unit/xunit)².
            _parameters[1].tooltip = "(" + _parameters[1].tooltip + ")²";
            (_parameters[2].value, _parameters[2].tooltip) = ScaleToPrefix(_statisticData.standardDeviation, _statisticData.yAxisUnit, normalizedBy);
            (_parameters[3].value, _parameters[3].tooltip) = ScaleToPrefix(_statisticData.RMS, _statisticData.yAxisUnit, normalizedBy);
            (_parameters[4].value, _parameters[4].tooltip) = ScaleToPrefix(_statisticData.weightedAverage, _statisticData.xAxisUnit);
            (_parameters[5].value, _parameters[5].tooltip)  = ScaleToPrefix(_statisticData.minValue, _statisticData.yAxisUnit, normalizedBy);
            (_parameters[6].value, _parameters[6].tooltip) = ScaleToPrefix(_statisticData.maxValue, _statisticData.yAxisUnit, normalizedBy);
            (_parameters[7].value, _parameters[7].tooltip) = (_statisticData.numberOfValues, "-");
            (_parameters[8].value, _parameters[8].tooltip) = (_statisticData.containsNaN == true ? 1 : 0, string.Empty);
            (_parameters[9].value, _parameters[9].tooltip) = (_statisticData.containsInf == true ? 1 : 0, string.Empty);
        }

        private (double value, string prefixedUnit) ScaleToPrefix(double inputValue, Unit inputUnit, Unit normalizedBy = null)
        {
            // Units that take no SI prefix are returned unscaled, with their plain name plus any
            // normalization suffix.
            if (!inputUnit.CanUseSIPrefix())
                return (inputValue, normalizedBy == null ? inputUnit.Name : inputUnit.Name + "/" + normalizedBy.Name);

            var inputFormatted = new PhysicalValue(inputValue, inputUnit);

            // Element 1 of the split result is used as the returned unit string, rather than
            // anything derived from suitablePrefix.
            var valueAndUnit = NumberFormat.FormatValueSeparateUnit(inputFormatted);

            // The target prefix order is chosen from the value and the unit's current prefix
            // order, and the value is then rescaled to that order.
            var suitablePrefix = NumberFormat.GetSuitablePrefixOrder(inputFormatted.value, inputFormatted.unit.PrefixOrder());

            var valueScaled = NumberFormat.ScaleValueToNewPrefixOrder(inputFormatted, suitablePrefix);

            return (valueScaled, normalizedBy == null ? valueAndUnit[1] : valueAndUnit[1] + "/" + normalizedBy.Name);
        }

        protected override void ShowSettings()
        {
            View.ShowSettingsWindow(new StatisticsAnalysisSettingsView(this), AnalysisTitle);
        }

        #endregion

        public override void UpdateResultWithChannel(int channelIndex)
        {
            // This view offers no per-channel update; every call throws.
            throw new NotSupportedException();
        }

        public bool DisplayAnalysisRegion
        {
            // The lookup is given true as its default. The setter redraws only when
            // SetBooleanSetting returns true.
            get => Options.GetBooleanValue(FTSAnalysisOptions.DisplayAnalysisRegion, true);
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
            // Same pattern as DisplayAnalysisRegion: default true, and a redraw only when
            // SetBooleanSetting returns true.
            get => Options.GetBooleanValue(FTSAnalysisOptions.FillAnalysisRegion, true);
            set
            {
                if (SetBooleanSetting(FTSAnalysisOptions.FillAnalysisRegion, value))
                {
                    UpdateDisplay();
                }
            }
        }

        public Color AnalysisColor
        {
            get
            {
                IDrawableAnalysisOption drawableOptions = Options as IDrawableAnalysisOption;
                // The drawable options' own color is passed as the fallback default for the
                // displayed-options color.
                return Options.GetColorValue(FTSAnalysisOptions.DisplayedOptionsColor, drawableOptions.Color);
            }
            set
            {
                // Writing, redrawing and the AnalysisColor notification happen only when the new
                // value differs from what the getter currently returns.
                if (value != AnalysisColor)
                {
                    Options.UpdateParameter(FTSAnalysisOptions.DisplayedOptionsColor, value, false);
                    UpdateDisplay();
                    NotifyPropertyChanged("AnalysisColor");
                }
            }
        }

        public string RangeTitleAndValue { get => _analysisRange.RangeTitleAndValue; }
    }
}
