/*
 * View model for a power analysis. It keeps the latest PowerData result, formats the power for
 * display, feeds running statistics, and exposes commands and settings to the view. The
 * constructor requires an options panel and connects an AnalysisRangeHelper to it, listening for
 * auto-setup requests and range changes. A change of the analyzed range clears the statistics,
 * while a change of the displayed range is announced again to the view. Results arrive through the
 * Result setter, which updates the statistics and properties. UpdateResult then refreshes the
 * displayed value, options, title bar and display, in that order. Dark-room or normal brushes are
 * chosen once, in the constructor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using RalleLin;
using RalleLin.Analysis;
using RalleLin.Formatting;

namespace FTSUserInterface.Analysis
{
    using Colors = System.Windows.Media.Colors;

    internal sealed class PowerAnalysisViewModel : DisplayedAnalysisWithStatisticsViewModelBase
    {
        /// <summary>
        /// Connects the options panel and the registered displays. Its events reset the statistics
        /// and refresh the range text.
        /// </summary>
        private AnalysisRangeHelper _analysisRange;
        /// <summary>
        /// Null until the first result is set. PowerValue, GetWarningForUser and
        /// TogglePowerDifference each check for this.
        /// </summary>
        private PowerData _result;
        /// <summary>
        /// Holds the difference-mode flag and the reference power that PowerValue and
        /// IsShowingDifference read.
        /// </summary>
        private PowerDisplay _powerValue;
        private PowerAnalysisProperties _analysisProperties;
        private Brush _background;
        private Brush _statisticsBackground;
        private Brush _foreground;

        // Properties
        /// <summary>
        /// Gets the command for toggling whether the expanded properties of the power result is shown.
        /// </summary> 
        public ICommand TogglePropertiesView
        {
            // Each read of this property builds a new RelayCommand around
            // TogglePropertiesVisibility.
            get { return new RelayCommand(TogglePropertiesVisibility); }
        }

        /// <summary>
        /// Creates a new PowerAnalysisViewModel.
        /// </summary>
        /// <param name="optionsPanel">The options panel for selecting the analysis range.</param>
        /// <param name="titleBar">The title bar the views should update. May be null.</param>
        /// <param name="settings">The settings used as a context for the analysis.</param>
        public PowerAnalysisViewModel(IAnalysisRangeController optionsPanel, IAnalysisTitleBar titleBar, 
                SoftwareSettings settings)
            :base(titleBar, settings, true, true)
        {
            // Without a panel the range helper cannot be built, so construction stops here.
            if(optionsPanel == null)
            {
                throw new ArgumentNullException("optionsPanel", "The power options panel must not be null.");
            }
            _analysisRange = new AnalysisRangeHelper(optionsPanel, this);
            // These subscriptions let range edits made later through the panel reach this view
            // model.
            _analysisRange.RunAutoSetup += DoRunAutoSetup;
            _analysisRange.PropertyChanged += _analysisRange_PropertyChanged;
            _powerValue = new PowerDisplay();
            _analysisProperties = new PowerAnalysisProperties();

            Statistics = new PowerStatistics();
            // The statistics start with DigitsInRange set to 0.
            Statistics.DigitsInRange = 0;
            // Power analysis opens as a floating window by default. The title and brushes are set
            // last, once the helpers and statistics exist.
            DefaultAnalysisWindowPosition = ViewDefaultPosition.Floating;
            SetTitleForFloatingWindow();
            CheckForDarkRoomMode();
        }

        // Commands
        public ICommand ToggleDifferenceView
        {
            get { return new RelayCommand(TogglePowerDifference); }
        }

        public ICommand EditWavelengthRange
        {
            get { return new RelayCommand(LetUserEditAnalysisRange); }
        }

        public ICommand ToggleShowOptionsInGraph
        {
            get { return new RelayCommand(ToggleOptionsVisibility); }

        }

        private void TogglePowerDifference()
        {
            // Needs a result. Toggling before the first result is set does nothing.
            if (_result == null)
            {
                return;
            }
            // When difference mode is switched on, the current power becomes the reference. Both
            // bound properties are then announced again so the view redraws the value and the
            // indicator.
            _powerValue.TogglePowerDifferenceDisplay(_result.Power);
            NotifyPropertyChanged("PowerValue");
            NotifyPropertyChanged("IsShowingDifference");
        }

        /// <summary>
        /// Register an IDisplay in the system to contain the spectrum from which the power level is obtained.
        /// </summary>
        /// <param name="newDisplay">The IDisplay in use, where the spectrum is plotted.</param>
        public override void RegisterDisplay(IDisplay display)
        {
            // The spectrum trace analyzed is the on the MainWindow
            base.RegisterDisplay(display);
            // The range helper receives the same display that the base class registered.
            _analysisRange.RegisterDisplay(display);
        }

        protected override void OnSpectrumTraceVisibilityChanged(Object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
            // Only visibility changes of the trace behind the current result, taken from
            // TraceAnalysisResult as set in the Result setter, refresh the title bar.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index)
            {
                UpdateTitleBar();
            }
        }

        protected override void OnInterferogramTraceVisibilityChanged(Object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
            // Don't care.
        }

        protected override void OnOscilloscopeSamplingTraceVisibilityChanged(Object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
            // Don't care.
        }

        protected override void OnRawInterferogramTraceVisibilityChanged(Object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
            // Don't care.
        }

        protected override void OnRawSpectrumTraceVisibilityChanged(Object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
            // Same rule as for the spectrum trace: only the analyzed trace's index triggers a
            // title update.
            if (e.Index == TraceAnalysisResult.analyzedTrace.index)
            {
                UpdateTitleBar();
            }
        }

        /// <summary>
        /// Gets the power value to display.
        /// </summary>
        public string PowerValue
        {
            get
            {
                // Returns empty text before any result and the invalid-value resource for a NaN
                // power. Otherwise the result is formatted by PowerDisplay according to difference
                // mode.
                if (_result == null)
                {
                    return string.Empty;
                }
                else if (double.IsNaN(_result.Power.value))
                {
                    return FTSUserInterface.Properties.Resources.InvalidValue;
                }
                return _powerValue.DisplayValue(_result.Power);
            }
        }

        /// <summary>
        /// Gets a flag indicating that the displayed value is different from the reference.
        /// </summary>
        public bool IsShowingDifference
        {
            get { return _powerValue.ShowDifference; }
        }

        /// <summary>
        /// Gets a string with the user-relevant version of the analyzed range.
        /// </summary>
        public string DisplayedWavelengthRange
        {
            get
            {
                return _analysisRange.RangeDisplayedToUser.ToString();
            }
        }

        private void _analysisRange_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Statistics collected over the previous analyzed range are cleared when that range
            // changes. A change to the displayed range only re-announces the range text.
            if (e.PropertyName.Equals("AnalyzedRange"))
            {
                Statistics.Clear();
            }
            else if (e.PropertyName.Equals("RangeDisplayedToUser"))
            {
                NotifyPropertyChanged("DisplayedWavelengthRange");
            }
        }

        public override string AnalysisTitle
        {
            get
            {
                return "Power of Spectrum Trace ";
            }
        }

        protected override string GetWarningForUser()
        {
            // The result's own error message comes first, then the clipped-interferogram warning,
            // then any warning from the base class.
            if (_result == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(_result.ErrorMessage))
            {
                return _result.ErrorMessage;
            }
            else if (_result.saturatedInterferogram)
            {
                return "Interferogram is clipped.";
            }
            else
            {
                return base.GetWarningForUser();
            }
        }

        public override IAnalysisResult Result
        {
            get
            {
                // Note: We don't backup the obsolete data when updating
                return _result;
            }

            set
            {
                // Null is checked on value, not on the cast, so a null argument gives
                // ArgumentNullException and a wrong type gives ArgumentException.
                PowerData powerValue = value as PowerData;
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set the result to null in power analysis. ");
                }
                else if (powerValue == null)
                {
                    throw new ArgumentException("Invalid type of analysis result passed to power analysis.", "value");
                }
                _result = powerValue;
                TraceAnalysisResult = _result;
                // The excitation wavelength of the analyzed trace goes with the power.
                // PowerStatistics uses it to convert dBm to mW, and it throws for any other unit.
                Statistics.Update(_result.Power, _result.analyzedTrace.excitationWavelength);
                _analysisProperties.Update(_result, GetAnalyzedTrace());
                // Only Properties is announced here. The displayed value and title bar refresh
                // later, in UpdateResult.
                NotifyPropertyChanged("Properties");
            }
        }

        public override IAnalysisOptions Options { get; set; }

        /// <summary>
        /// Gets the properties of the analysis for display.
        /// </summary>
        public PowerAnalysisProperties Properties
        {
            get { return _analysisProperties; }
        }

        /// <summary>
        /// Returns the visibility of the expanded properties - used by the contextual menu.
        /// </summary>
        /// <returns>True if the control is visible, False otherwise</returns>
        public bool IsShowingProperties()
        {
            return _analysisProperties.Visibility == Visibility.Visible;
        }

        private void TogglePropertiesVisibility()
        {
            // Switches between Visible and Collapsed. Any other state, such as Hidden, becomes
            // Visible.
            if (_analysisProperties.Visibility == Visibility.Visible)
            {
                _analysisProperties.Visibility = Visibility.Collapsed;
            }
            else
            {
                _analysisProperties.Visibility = Visibility.Visible;
            }
        }

        public override void UpdateResult()
        {
            // PowerValue is announced first. Options then update the range before the base
            // options, and the title bar and display follow.
            NotifyPropertyChanged("PowerValue");
            UpdateOptions();
            UpdateTitleBar();
            UpdateDisplay();
        }

        public override void UpdateResultWithChannel(int channelIndex)
        {
            // Power analysis has no per-channel update, so any call throws.
            throw new NotSupportedException();
        }

        public override void UpdateOptions()
        {
            // The order of the following lines matters: We first obtain new settings for the AnalysisRange (from the spectrum plot)
            // and also update the options.
            _analysisRange.UpdateOptions();
            base.UpdateOptions();
        }

        private void LetUserEditAnalysisRange()
        {
            _analysisRange.LetUserEditAnalysisRange();
        }

        private void ToggleOptionsVisibility()
        {
            // Goes through the setter below, which redraws only when the setting reports a change.
            DisplayAnalysisRegion = !DisplayAnalysisRegion;
        }

        protected override void ShowSettings()
        {
            View.ShowSettingsWindow(new PowerAnalysisSettingsView(this), AnalysisTitle);
        }

        // Settings
        public bool DisplayAnalysisRegion
        {
            get
            {
                // Defaults to true when the option is absent. The same default applies to
                // FillAnalysisRegion.
                return Options.GetBooleanValue(FTSAnalysisOptions.DisplayAnalysisRegion, true);
            }
            set
            {
                // The display is redrawn only when SetBooleanSetting returns true.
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
                // The stored color option takes priority. Otherwise the color of the options, seen
                // as IDrawableAnalysisOption, is used as the default.
                var drawableAnalysisOption = Options as IDrawableAnalysisOption;
                return Options.GetColorValue(FTSAnalysisOptions.DisplayedOptionsColor, drawableAnalysisOption.Color);
            }
            set
            {
                // Comparing with the getter skips the update, redraw and notification when the
                // color has not changed.
                if (value != this.AnalysisColor)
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

        public Brush Background
        {
            get { return _background; }
            set
            {
                _background = value;
                NotifyPropertyChanged("Background");
            }
        }

        public Brush StatisticsBackground
        {
            get { return _statisticsBackground; }
            set
            {
                _statisticsBackground = value;
                NotifyPropertyChanged("StatisticsBackground");
            }
        }


        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                NotifyPropertyChanged("Foreground");
            }
        }

        private void CheckForDarkRoomMode()
        {
            // Dark-room mode uses white text on black with a dark slate gray statistics area.
            // Otherwise both backgrounds use the system ControlLightLight color with black text.
            if (Settings.Graph.DarkRoomModeActive)
            {
                Background = new SolidColorBrush(Colors.Black);
                Foreground = new SolidColorBrush(Colors.White);
                StatisticsBackground = new SolidColorBrush(Colors.DarkSlateGray);
            }
            else
            {
                System.Drawing.Color color = System.Drawing.SystemColors.ControlLightLight;
                // The System.Drawing color is copied channel by channel into the WPF Color that
                // the brush needs.
                Color control = Color.FromArgb(color.A, color.R, color.G, color.B);
                Background = new SolidColorBrush(control);
                Foreground = new SolidColorBrush(Colors.Black);
                StatisticsBackground = new SolidColorBrush(control);
            }
        }
    }
}
