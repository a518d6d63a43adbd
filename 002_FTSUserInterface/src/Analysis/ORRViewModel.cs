/*
 * Turns an ORR analysis result into rows for a list view. Assigning Result stores the ORRData and
 * rebuilds the rows. Each row label is built from the start distance and one entry of Distances,
 * and each value is one entry of Levels. The rows go to the list view control model. Trace
 * visibility events refresh the title bar only when they concern the analyzed trace in the view
 * that was analyzed.
 */
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs.Components;
using FTSUserInterface.MainWindow;
using FTSUserInterface.Printing;
using Resources = FTSUserInterface.Properties.Resources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;

namespace FTSUserInterface.Analysis {
    internal sealed class ORRViewModel : DisplayedAnalysisViewModelBase {
        /// <summary>
        /// Null until Result is assigned. GetWarningForUser checks for null, but UpdateResultList
        /// dereferences it directly.
        /// </summary>
        ORRData _result;
        IListViewControlModel _listviewControlModel;
        /// <summary>
        /// Reused between updates: cleared, refilled and handed to SetList each time. The four
        /// placeholder rows in the tuple table below are replaced once a result arrives, because
        /// that table is resized to the number of levels.
        /// </summary>
        LinkedList<ItemProperty> resultList = new LinkedList<ItemProperty>();
        (string label, double result, string description)[] _resultTable =
        {
                ("A", 0, "dB"),
                ("B", 0, "dB"),
                ("C", 0, "dB"),
                ("D", 0, "dB")
            };

        /// <summary>
        /// Throws if the list view model is null. It then sets three column widths, fixes the
        /// floating-window print height at 800 and sets the floating-window title.
        /// </summary>
        public ORRViewModel(IAnalysisTitleBar titleBar, SoftwareSettings settings, IListViewControlModel listviewControlModel)
             : base(titleBar, settings, true, false) {
            if (listviewControlModel == null) {
                throw new ArgumentNullException("listviewControlModel", "The list view must not be null.");
            }
            _listviewControlModel = listviewControlModel;
            _listviewControlModel.SetColumnWidth(110, 90, 100);
            FloatingWindowPrintScreenHeight = 800.0; 
            SetTitleForFloatingWindow();
        }

        public override void RegisterDisplay(IDisplay display) {
            base.RegisterDisplay(display); 
        }

        public override string AnalysisTitle { 
            get{
                return "ORR on Spectrum ";
            }
        } 


        public override IAnalysisResult Result {
            get {
                return _result;
            }
            set {
                // The null test comes before the type test, so null gives ArgumentNullException
                // while a non-null object of another type gives ArgumentException.
                var newValue = value as ORRData;
                if (value == null) {
                    throw new ArgumentNullException("value", "Cannot set the result to null in ORR analysis. ");
                }
                if (newValue == null) {
                    throw new ArgumentException("Invalid type of analysis result passed to ORR analysis.", "value");
                }
                _result = newValue;
                // The visibility handlers compare event indices with
                // TraceAnalysisResult.analyzedTrace.index, so it must point at the new result.
                TraceAnalysisResult = _result;
                UpdateResultList();
            }
        }

        protected override void OnSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e) {
            // Reacts only when both the trace index and the displayed view match the analysis. The
            // four handlers below apply the same rule to their own view kinds.
            if ((e.Index == TraceAnalysisResult.analyzedTrace.index) && DisplayView.Spectrum == AnalyzedView) {
                UpdateTitleBar();
            }
        }

        protected override void OnInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e) {
            if ((e.Index == TraceAnalysisResult.analyzedTrace.index) && DisplayView.Interferogram == AnalyzedView) {
                UpdateTitleBar();
            }
        }

        protected override void OnOscilloscopeSamplingTraceVisibilityChanged(object sender, TraceUpdateEventArgs e) {
            if ((e.Index == TraceAnalysisResult.analyzedTrace.index) && DisplayView.OscilloscopeSampling == AnalyzedView) {
                UpdateTitleBar();
            }
        }
        protected override void OnRawInterferogramTraceVisibilityChanged(object sender, TraceUpdateEventArgs e) {
            if ((e.Index == TraceAnalysisResult.analyzedTrace.index) && DisplayView.RawInterferogram == AnalyzedView) {
                UpdateTitleBar();
            }
        }

        protected override void OnRawSpectrumTraceVisibilityChanged(object sender, TraceUpdateEventArgs e) {
            if ((e.Index == TraceAnalysisResult.analyzedTrace.index) && DisplayView.RawSpectrum == AnalyzedView) {
                UpdateTitleBar();
            }
        }

        /// <summary>
        /// Rebuilds the table before clearing the list. When Levels is empty no rows are added, but
        /// SetList is still called, so the view is emptied rather than left stale.
        /// </summary>
        private void UpdateResultList(){
            UpdateParametersResultFromORRData();
            resultList.Clear();
            if (_result.Levels.Count != 0) {
                foreach (var entry in _resultTable) {
                    string valueText;
                    // Labels built from the result are frequency ranges, so they take the default
                    // branch, which keeps four significant digits, e.g. -12.3456 becomes "-12.35".
                    switch (entry.label.ToLower()) {
                        case "number of values":
                            valueText = string.Format("{0}", (int)entry.result);
                            break;
                        case "contains nan":
                        case "contains inf":
                            valueText = (int)entry.result == 1 ? Resources.Yes : Resources.No;
                            break;
                        default:
                            valueText = string.Format("{0:G4}", entry.result);
                            break;
                    }
                    resultList.AddLast(new ItemProperty() { Name = entry.label, Value = valueText, ToolTip = entry.description });
                }
            }
            // Called whether or not rows were added.
            _listviewControlModel.SetList(resultList);
        }

        public override IAnalysisOptions Options {
            get;
            set;
        }

        public override void UpdateResult() {
            UpdateOptions();
            UpdateTitleBar();
            UpdateDisplay();
        } 

        public override void UpdateOptions() {
        }

        private void UpdateParametersResultFromORRData() {
            // Distances are multiplied by 1000 before formatting. For StartDistance 0.2 and
            // Distances [0.5, 1.25], the labels read "200 GHz - 500 GHz" and "200 GHz - 1250 GHz".
            double startFrequency = _result.StartDistance * 1000;
            // Each row spans from the common start to its own distance, not from the previous
            // row's end. _resultTable is sized to hold one row per level.
            Array.Resize(ref _resultTable, _result.Levels.Count);
            for (int i = 0; i < _result.Levels.Count; i++) {
                // Distances is indexed by level position, so it needs at least Levels.Count
                // entries or an IndexOutOfRangeException follows.
                double endFrequency = _result.Distances[i] * 1000;
                _resultTable[i].label = string.Format("{0:0.##} GHz - {1:0.##} GHz", startFrequency, endFrequency);
                _resultTable[i].result = _result.Levels[i];
                _resultTable[i].description = "dB";
            }
        }

        public override void UpdateResultWithChannel(int channelIndex) {
        }

        /// <summary>
        /// Returns an empty warning before any result exists. A result's ErrorMessage takes
        /// precedence over the base class warning.
        /// </summary>
        protected override string GetWarningForUser() {
            if (_result == null) {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(_result.ErrorMessage)) {
                return _result.ErrorMessage;
            }
            return base.GetWarningForUser();
        }
    }
}
