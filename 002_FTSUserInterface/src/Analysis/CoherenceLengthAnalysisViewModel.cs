/*
 * Holds a single coherence-length result for an interferogram trace and turns it into the value,
 * title, warning and colours that the analysis view shows. Setting Result checks the type and
 * hands the result to the base class as the trace result. It also feeds the length and the
 * excitation wavelength into CoherenceLengthStatistics, which accepts only centimetres.
 * UpdateValueToDisplay derives the shown value, and IsValidValue checks that derived value, so it
 * depends on the display value having been refreshed first. The constructor picks the brushes for
 * dark-room or normal mode once.
 */
using System;
using System.Windows;
using System.Windows.Media;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Settings;
using Unit = RalleLin.Unit;

namespace FTSUserInterface.Analysis
{
    using Colors = System.Windows.Media.Colors;

    sealed class CoherenceLengthAnalysisViewModel : InterferogramSingleValueAnalysisViewModel
    {
        /// <summary>
        /// Latest result. It is null until Result is first set, and every member below treats null
        /// as nothing to show.
        /// </summary>
        private CoherenceLengthData _result;

        private Brush _background;

        private Brush _foreground;

        private Brush _statisticsBackground;

        /// <summary>
        /// Statistics must exist before any result arrives, because the Result setter updates it.
        /// </summary>
        internal CoherenceLengthAnalysisViewModel(IAnalysisTitleBar titleBar, SoftwareSettings settings) : 
            base(titleBar, settings)
        {
            Statistics = new CoherenceLengthStatistics();
            DefaultAnalysisWindowPosition = ViewDefaultPosition.Floating;
            SetTitleForFloatingWindow();

            CheckForDarkRoomMode();

            NumberOfDigits = 2;
        }

        /// <summary>
        /// Null and any type other than CoherenceLengthData are rejected before any state changes,
        /// so a bad value leaves the previous result, trace link and statistics untouched.
        /// </summary>
        public override IAnalysisResult Result
        {
            get { return _result; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set the result to null in Coherence length analysis. ");
                }
                if (!(value is CoherenceLengthData coherenceLengthData))
                {
                    throw new ArgumentException("Invalid type of analysis result passed to Coherence length analysis.", nameof(value));
                }
                _result = coherenceLengthData;
                TraceAnalysisResult = _result;

                // The statistics throw ArgumentException if the length is not in cm, and by then
                // _result and TraceAnalysisResult have already been replaced.
                Statistics.Update(_result.coherenceLength, _result.analyzedTrace.excitationWavelength);
            }
        }

        /// <summary>
        /// With no result or an invalid length, the view shows NaN in cm so the unit matches real
        /// results; otherwise it shows the result's own PhysicalValue.
        /// </summary>
        protected override void UpdateValueToDisplay()
        {
            if (_result == null || !IsValidValue(_result.coherenceLength.value))
            {
                ValueToDisplay = new PhysicalValue(Double.NaN, Unit.cm);
            }
            else
            {
                ValueToDisplay = _result.coherenceLength;
            }
        }

        /// <summary>
        /// True when the interferometer limited the measurement, so the value reads as a lower
        /// bound; false when there is no result.
        /// </summary>
        protected override bool IsLowerLimitValue => _result != null && _result.limitedByInterferometer;
        /// <summary>
        /// Checks ValueToDisplay rather than the raw result, so a NaN set by UpdateValueToDisplay
        /// makes this false.
        /// </summary>
        protected override bool IsValidValue()
        {
            if (_result == null || !IsValidValue(ValueToDisplay.value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Basic users always get the generic trace title. Other levels name the analyzed device,
        /// or say it is unknown before a result exists.
        /// </summary>
        public override string AnalysisTitle
        {
            get
            {
                return Settings.UserExperienceLevel == UserExperienceLevel.Basic ? 
                    "Coherence Length Analysis of Interferogram Trace " : _result == null ? 
                        "Coherence Length Analysis of Unknown Device" : 
                        $"Coherence Length Analysis of Device {_result.AnalyzedDevice}";
            }
        }

        /// <summary>
        /// Order of precedence: no result gives no warning, then the result's own error text, then
        /// a hint that the analyzed trace is hidden. That hint is checked only when interferogram
        /// traces are available.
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

            if (GetTraces(DisplayView.Interferogram) != null && !AnalyzedTraceIsShown())
            {
                return "Analyzed trace is not shown.";
            }

            return string.Empty;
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

        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                NotifyPropertyChanged("Foreground");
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

        /// <summary>
        /// Chooses the three brushes once from the dark-room setting. The light variant copies the
        /// Windows Forms ControlLightLight system colour channel by channel into a WPF Color and
        /// uses it for both backgrounds.
        /// </summary>
        private void CheckForDarkRoomMode()
        {
            if (Settings.Graph.DarkRoomModeActive)
            {
                Background = new SolidColorBrush(Colors.Black);
                Foreground = new SolidColorBrush(Colors.White);
                StatisticsBackground = new SolidColorBrush(Colors.DarkSlateGray);
            }
            else
            {
                System.Drawing.Color controlLightLight = System.Drawing.SystemColors.ControlLightLight;
                var light = Color.FromArgb(controlLightLight.A, controlLightLight.R, controlLightLight.G, controlLightLight.B);
                Background = new SolidColorBrush(light);
                Foreground = new SolidColorBrush(Colors.Black);
                StatisticsBackground = new SolidColorBrush(light);
            }
        }

        /// <summary>
        /// Per-channel updates are not supported for this analysis and always throw.
        /// </summary>
        public override void UpdateResultWithChannel(int channelIndex)
        {
            throw new NotSupportedException();
        }
    }
}
