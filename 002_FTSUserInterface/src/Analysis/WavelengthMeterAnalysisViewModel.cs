/*
 * Shows the wavelength-meter value of an interferogram as a single number with running statistics.
 * Each result assigned through Result is type-checked, stored, and fed into
 * WavelengthMeterStatistics together with the trace's excitation wavelength. UpdateValueToDisplay
 * converts the stored value into the spectrum display's x-axis unit, and IsValidValue decides
 * whether the shown value counts as valid. Background, foreground and statistics brushes are
 * chosen from the dark-room setting and raise property-change notifications whenever they are
 * assigned.
 */
using System;
using System.Windows.Media;
using System.Drawing;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Settings;
using System.Windows;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Provides the User Interface for the result of a wavelength meter analysis. It shows a number and detailed values.
    /// </summary>
    internal sealed class WavelengthMeterAnalysisViewModel : InterferogramSingleValueAnalysisViewModel
    {
        #region Private Fields
        private WavelengthMeterData _result;
        private System.Windows.Media.Brush _background;
        private System.Windows.Media.Brush _foreground;
        private System.Windows.Media.Brush _statisticsBackground;
        #endregion Private Fields
        #region Constructors and Others
        internal WavelengthMeterAnalysisViewModel(IAnalysisTitleBar titleBar,
                                                  SoftwareSettings settings) :
            base(titleBar, settings)
        {
            Statistics = new WavelengthMeterStatistics();
            NumberOfDigits = 5;
            DefaultAnalysisWindowPosition = ViewDefaultPosition.Floating;
            SetTitleForFloatingWindow();
            // CheckForDarkRoomMode is called only here, so the brushes reflect the dark-room
            // setting at construction.
            CheckForDarkRoomMode();
        }

        public override IAnalysisResult Result
        {
            get => _result;
            set
            {
                WavelengthMeterData resultTyped = value as WavelengthMeterData;
                // Null throws ArgumentNullException and any other result type throws
                // ArgumentException, so the statistics update below always receives a
                // wavelength-meter result.
                if (value == null)
                    throw new ArgumentNullException(nameof(value), "Cannot set the result to null in Detector signal analysis. ");
                if (resultTyped == null)
                    throw new ArgumentException("Invalid type of analysis result passed to wavelength meter analysis.", nameof(value));
                _result = resultTyped;
                if (_result != null)
                    TraceAnalysisResult = _result;
                // Every accepted result goes into the statistics, NaN values included, with the
                // analyzed trace's excitation wavelength available for unit conversion.
                Statistics.Update(_result.wavelengthMeterValue, resultTyped.analyzedTrace.excitationWavelength);
            }
        }

        protected override void UpdateValueToDisplay()
        {
            // Missing, NaN or infinite values are shown as NaN in nanometres vacuum and are not
            // converted.
            if (_result == null || double.IsNaN(_result.wavelengthMeterValue.value) || double.IsInfinity(_result.wavelengthMeterValue.value))
            {
                ValueToDisplay = new PhysicalValue(double.NaN, Unit.nmVac);
                return;
            }
            try
            {
                // The conversion is given the excitation wavelength. A ConversionException is
                // logged as an error, and the value is then shown unconverted in its own unit.
                ValueToDisplay = Settings.SpectrumDisplay.XAxisUnit.ConvertValueTo(_result.wavelengthMeterValue, _result.analyzedTrace.excitationWavelength);
            }
            catch (ConversionException)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to convert the wavelength meter value to the displayed unit, the value was: " + _result.wavelengthMeterValue.ToString());
                ValueToDisplay = _result.wavelengthMeterValue;
            }
        }

        protected override bool IsValidValue()
        {
            // The value is valid only when it passes the base check, a result exists, and that
            // result has no error message.
            if (!IsValidValue(ValueToDisplay.value))
                return false;
            if (_result == null)
                return false;
            return string.IsNullOrEmpty(_result.ErrorMessage);
        }

        #endregion Constructors and Others
        #region Properties

        public override string AnalysisTitle
        {
            get
            {
                // Basic users see the analyzed device in the title, or an unknown-device title
                // before any result arrives; other experience levels get a fixed title.
                if (Settings.UserExperienceLevel == UserExperienceLevel.Basic)
                {
                    if (_result == null)
                        return "Wavelength Meter Analysis of Unknown Device";
                    else
                        return string.Format("Wavelength Meter Analysis of Device {0}", _result.AnalyzedDevice);
                }
                else
                    return "Wavelength Meter Analysis of Interferogram Trace ";
            }
        }

        protected override string GetWarningForUser()
        {
            // Same priority as the other views: no result, then the result's error message, then
            // the visibility check, made only when interferogram traces exist.
            if (_result == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(_result.ErrorMessage))
                return _result.ErrorMessage;
            if (GetTraces(DisplayView.Interferogram) != null && !AnalyzedTraceIsShown())
                return "Analyzed trace is not shown.";
            return string.Empty;
        }

        public System.Windows.Media.Brush Background
        {
            get => _background;
            set
            {
                _background = value;
                // Each setter notifies on every assignment, even when the brush is unchanged.
                NotifyPropertyChanged("Background");
            }
        }

        public System.Windows.Media.Brush Foreground
        {
            get => _foreground;
            set
            {
                _foreground = value;
                NotifyPropertyChanged("Foreground");
            }
        }

        public System.Windows.Media.Brush StatisticsBackground
        {
            get => _statisticsBackground;
            set
            {
                _statisticsBackground = value;
                NotifyPropertyChanged("StatisticsBackground");
            }
        }

        #endregion Properties

        #region backgroundcolor
        private void CheckForDarkRoomMode()
        {
            if (Settings.Graph.DarkRoomModeActive)
            {
                Background = new SolidColorBrush(System.Windows.Media.Colors.Black);
                Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                StatisticsBackground = new SolidColorBrush(System.Windows.Media.Colors.DarkSlateGray);
            }
            else
            {
                // Outside dark-room mode, the system ControlLightLight color is copied channel by
                // channel into a WPF color and used for both backgrounds.
                var mediacolor = System.Drawing.SystemColors.ControlLightLight;
                var color = System.Windows.Media.Color.FromArgb(mediacolor.A, mediacolor.R, mediacolor.G, mediacolor.B);
                Background = new SolidColorBrush(color);                             
                Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                StatisticsBackground = new SolidColorBrush(color);
            }
        }

        #endregion backgroundcolor

        public override void UpdateResultWithChannel(int channelIndex)
        {
            // This view offers no per-channel update; every call throws.
            throw new NotSupportedException();
        }
    }
}
