/*
 * Base class for peak/valley track analyses that links the analysis options to a threshold panel,
 * a range helper and the result table. UpdateResult first pushes Options into the threshold panel
 * and the range helper, then refreshes the display and the title bar. Edits in the threshold panel
 * flow back into Options through UpdateThreshold, and the handler is detached while the panel is
 * being filled so that this round trip does not feed back into itself. Option-backed properties
 * clamp their values and write only on change. The commands bound to the table delegate to
 * abstract or virtual row actions that subclasses fill in.
 */
using FTSUserInterface.Analysis.DataTable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using RalleLin;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// This class contains all the functionality that is common to all
    /// analysis that have a "peak valley track" - style view.
    /// 
    /// It maintains a member variable of type IDataTableResultController, which serves
    /// to implement the specific behavior for laying out the table.
    /// </summary>
    internal abstract class PeakValleyTrackViewModel : DataTableAnalysisViewModelBase
    {
        /// <summary>
        /// Clamp bounds for the MaximumNumber and MinPeakHeight setters; the getters apply only the
        /// lower bounds.
        /// </summary>
        private static double MaximumNumberLowerLimit = 1;
        private static double MaximumNumberUpperLimit = 2048;
        private static double MinPeakHeightLowerLimit = 0.01;
        private static double MinPeakHeightUpperLimit = 2048;

        protected AnalysisRangeHelper _analysisRange;
        protected IAnalysisThreshold _thresholdOptionsPanel;

        /// <summary>
        /// Back the two header-size properties; only the width setter triggers ResizeTable.
        /// </summary>
        private DataGridLength _peakValleyColumnHeaderHeight;
        private DataGridLength _peakValleyColumnHeaderWidth;

        protected abstract void SetDisplayPeakPoints(bool value);

        protected abstract void SetDisplayPeakLines(bool value);

        protected abstract void DisplayItemAtSelectedRow();

        protected abstract void AddFixedMarkerToPositionOfSelectedRow();

        protected abstract void AddMovableMarkerToPositionOfSelectedRow();

        internal PeakValleyTrackViewModel(IAnalysisTitleBar titleBar, IAnalysisThreshold thresholdOptions, IAnalysisRangeController rangeOptions, SoftwareSettings settings) :
            base(titleBar, settings, true, true)
        {
            _thresholdOptionsPanel = thresholdOptions;
            // The threshold panel's Auto button is hidden for this kind of analysis.
            _thresholdOptionsPanel.VisibilityOfAutoButton = System.Windows.Visibility.Collapsed;
            _analysisRange = new AnalysisRangeHelper(rangeOptions, this);
            _analysisRange.RunAutoSetup += DoRunAutoSetup;
            _thresholdOptionsPanel.PropertyChanged += _thresholdOptionsPanel_PropertyChanged;
            SelectedItemInTable = null;
            // An Auto-typed DataGridLength sizes the header to its content.
            DataGridLength resizeToFit = new DataGridLength(1, DataGridLengthUnitType.Auto);
            PeakValleyColumnHeaderHeight = resizeToFit;
            // Set window print screen size to default values
            FloatingWindowPrintScreenHeight = 600;
            FloatingWindowPrintScreenWidth = 1100;
        }

        #region Display of results

        public System.Windows.Input.ICommand SelectColumns
        {
            get
            {
                // Each read of these command properties creates a new RelayCommand.
                return new RelayCommand(LetUserSelectColumns);
            }
        }

        public System.Windows.Input.ICommand DisplayItemOfSelectedRow
        {
            get
            {
                // The CanExecute delegates call virtual methods that return false by default, so
                // these actions stay disabled unless a subclass overrides them.
                return new RelayCommand(DisplayItemAtSelectedRow, CanDisplayItemAtSelectedRow);
            }
        }

        public System.Windows.Input.ICommand AddFixedMarkerToSelectedRow
        {
            get
            {
                return new RelayCommand(AddFixedMarkerToPositionOfSelectedRow, CanAddFixedMarkerToPositionOfSelectedRow);
            }
        }

        public System.Windows.Input.ICommand AddMovableMarkerToSelectedRow
        {
            get
            {
                return new RelayCommand(AddMovableMarkerToPositionOfSelectedRow, CanAddMovableMarkerToPositionOfSelectedRow);
            }
        }

        public override void RegisterDisplay(IDisplay display)
        {
            base.RegisterDisplay(display);
            _analysisRange.RegisterDisplay(display);
        }

        protected override void OnSpectrumTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
            // Only a visibility change on the analysed trace refreshes the title bar;
            // TraceAnalysisResult must already be set when these events arrive.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnInterferogramTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
        }

        protected override void OnOscilloscopeSamplingTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
        }

        protected override void OnRawInterferogramTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
        }

        protected override void OnRawSpectrumTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
            if (e.Index == TraceAnalysisResult.analyzedTrace.index)
            {
                UpdateTitleBar();
            }
        }

        public override void UpdateOptions()
        {
            // Without options there is nothing to copy into the panels.
            if (Options == null)
            {
                return;
            }

            UpdateThresholdOptions();
            _analysisRange.UpdateOptions();
        }

        public override void UpdateResult()
        {
            // Options are copied into the panels before the display is redrawn, so the redraw and
            // the panels show the same values.
            UpdateOptions();
            UpdateDisplay();
            UpdateTitleBar();
        }

        private void UpdateThresholdOptions()
        {
            try
            {
                // Detaching first keeps SetThreshold's own PropertyChanged notifications from
                // being written straight back into Options; the finally block reattaches the
                // handler even if SetThreshold throws.
                _thresholdOptionsPanel.PropertyChanged -= _thresholdOptionsPanel_PropertyChanged;
                _thresholdOptionsPanel.SetThreshold(Options);
            }
            finally
            {
                _thresholdOptionsPanel.PropertyChanged += _thresholdOptionsPanel_PropertyChanged;
            }
        }

        #region Number of peaks

        public double MaximumNumber
        {
            get
            {
                // Falls back to 1 when the option is missing and never reports less than 1, so a
                // stored 0 reads as 1.
                return Math.Max(MaximumNumberLowerLimit,
                    Options.GetValue(FTSAnalysisOptions.MaxNumber, 1));
            }
            set
            {
                // Clamped into the range 1 to 2048 (5000 becomes 2048, 0 becomes 1) and compared
                // against the current value, so an unchanged value causes no update.
                value = Math.Max(MaximumNumberLowerLimit,
                    Math.Min(MaximumNumberUpperLimit, value));
                if (value != MaximumNumber)
                {
                    Options.UpdateParameter(
                        FTSAnalysisOptions.MaxNumber,
                        new PhysicalValue(value, RalleLin.Unit.noUnit), true);
                }
            }
        }

        #endregion

        #region Minimum peak height

        public double MinPeakHeight
        {
            get
            {
                // Same pattern with a floor of 0.01: a stored 0.001 reads as 0.01, and writes are
                // clamped into the range 0.01 to 2048.
                return Math.Max(MinPeakHeightLowerLimit,
                    Options.GetValue(FTSAnalysisOptions.MinStrength, 1));
            }
            set
            {
                value = Math.Max(MinPeakHeightLowerLimit,
                    Math.Min(MinPeakHeightUpperLimit, value));
                if (value != MinPeakHeight)
                {
                    Options.UpdateParameter(
                        FTSAnalysisOptions.MinStrength,
                        new PhysicalValue(value, RalleLin.Unit.noUnit), true);
                }
            }
        }
        #endregion
        #region Threshold

        private void _thresholdOptionsPanel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateThreshold();
        }

        private void UpdateThreshold()
        {
            // Any property change on the panel, whatever its name, rewrites only the Threshold
            // entry from the panel's current value.
            Dictionary<string, PhysicalValue> settings = new Dictionary<string, PhysicalValue>();
            settings[FTSAnalysisOptions.Threshold] = _thresholdOptionsPanel.ThresholdValue();
            Options.UpdateParameters(settings);
        }
        #endregion

        #region Column Selection

        private void LetUserSelectColumns()
        {
            SelectColumnsWindow selection = new SelectColumnsWindow(this._resultController);
            bool? result = selection.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true, which the OK button sets,
            // refreshes the result, while Cancel or closing the window leaves it as is.
            if (result.HasValue && result.Value == true)
            {
                UpdateResult();
            }
        }

        #endregion

	    protected override void ShowSettings()
	    {
            View.ShowSettingsWindow(new PeakValleyTrackAnalysisSettingsView(this), AnalysisTitle);
	    }

        #region Analysis appearance

        public bool DisplayAnalysisRegion
        {
            get
            {
                return Options.GetBooleanValue(
                    FTSAnalysisOptions.DisplayAnalysisRegion, true);
            }
            set
            {
                // The display is redrawn only when SetBooleanSetting reports through its return
                // value that the setting was applied.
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
                return Options.GetBooleanValue(
                    FTSAnalysisOptions.FillAnalysisRegion, true);
            }
            set
            {
                if (SetBooleanSetting(FTSAnalysisOptions.FillAnalysisRegion, value))
                {
                    UpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color that is used for this analysis. The color determines 
        /// the markers, panel background and analysis region color.
        /// </summary>
        public System.Drawing.Color AnalysisColor
        {
            get
            {
                // Falls back to the Color of the options object viewed as IDrawableAnalysisOption
                // when no displayed colour is stored.
                return Options.GetColorValue(FTSAnalysisOptions.DisplayedOptionsColor, (Options as IDrawableAnalysisOption).Color);
            }
            set
            {
                if (value != AnalysisColor)
                {
                    // Unlike the boolean settings, the colour setter raises its own change
                    // notification after redrawing.
                    Options.UpdateParameter(FTSAnalysisOptions.DisplayedOptionsColor, value, false);
                    UpdateDisplay();
                    NotifyPropertyChanged("AnalysisColor");
                }
            }
        }

        public bool DisplayPeakPoints
        {
            get
            {
                return Options.GetBooleanValue(FTSAnalysisOptions.DisplayPositionPoints, true);
            }
            set
            {
                if (SetBooleanSetting(FTSAnalysisOptions.DisplayPositionPoints, value))
                {
                    // The subclass copies the flag onto its current result before the redraw, so
                    // the result and the options agree.
                    SetDisplayPeakPoints(value);
                    UpdateDisplay();
                }
            }
        }

        public bool DisplayPeakLines
        {
            get
            {
                return Options.GetBooleanValue(FTSAnalysisOptions.DisplayPositionLines, true);
            }
            set
            {
                if (SetBooleanSetting(FTSAnalysisOptions.DisplayPositionLines, value))
                {
                    SetDisplayPeakLines(value);
                    UpdateDisplay();
                }
            }
        }
        #endregion

        #region Result interactions

        /// <summary>
        /// Checks whether the display at the row selection can be executed.
        /// </summary>
        /// <returns> True if the function can be executed, false if the function cannot be executed.</returns>
        protected virtual bool CanDisplayItemAtSelectedRow()
        {
            // The defaults are false, which disables the matching commands; PeakTrackViewModel
            // overrides them.
            return false;
        }

        /// <summary>
        /// Checks whether a fixed marker on the trace plot (to provide additional position information) can be added.
        /// </summary>
        /// <returns> True if the function can be executed, false if the function cannot be executed.</returns>
        protected virtual bool CanAddFixedMarkerToPositionOfSelectedRow()
        {
            return false;
        }

        /// <summary>
        /// Checks whether a movable marker on the trace plot (to provide additional position information) can be added. 
        /// </summary>
        /// <returns> True if the function can be executed, false if the function cannot be executed.</returns>
        protected virtual bool CanAddMovableMarkerToPositionOfSelectedRow()
        {
            return false;
        }

        #endregion

        #region Property accessors
        public string RangeTitleAndValue
        {
            get
            {
                return _analysisRange.RangeTitleAndValue;
            }
        }

        public string ThresholdTitleAndValue()
        {
            return _thresholdOptionsPanel.GetThresholdTitleAndValue;
        }

        /// <summary>
        /// Gets/Sets the column width size type way for resizing.
        /// </summary>
        public DataGridLength PeakValleyColumnHeaderHeight
        {
            get
            {
                return _peakValleyColumnHeaderHeight;
            }
            set
            {
                _peakValleyColumnHeaderHeight = value;
                NotifyPropertyChanged("PeakValleyColumnHeaderHeight");
            }
        }
        /// <summary>
        /// Gets/Sets the column width size type way for resizing.
        /// </summary>
        public DataGridLength PeakValleyColumnHeaderWidth
        {
            get
            {
                return _peakValleyColumnHeaderWidth;
            }
            set
            {
                // Notification is raised only when the width actually changes, but ResizeTable
                // runs on every assignment.
                if (_peakValleyColumnHeaderWidth != value)
                {
                    _peakValleyColumnHeaderWidth = value;
                    NotifyPropertyChanged("PeakValleyColumnHeaderWidth");
                }
                ResizeTable();
            }
        }

        /// <summary>
        /// Does nothing by default; PeakTrackViewModel overrides it to rebuild the table from its
        /// result.
        /// </summary>
        public virtual void ResizeTable()
        {

        }

        public virtual int NrOfActiveColumsInResultController()
        {
            return _resultController.NrOfActiveColums;
        }

        #endregion

        #endregion
    }
}
