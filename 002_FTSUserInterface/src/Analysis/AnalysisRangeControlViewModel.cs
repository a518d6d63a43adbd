/*
 * Holds the range the user has selected and the allowed range that bounds it, and keeps the two
 * consistent as values, units and the display change. The selected range can come from typed low
 * and high values, the visible part of the display, or the enabled line markers. It can also be
 * requested from listeners through the RunAutoSetup event. RegisterDisplay seeds both ranges from
 * the display's full bottom-axis range and subscribes to marker moves, and follow-markers mode
 * then re-reads the markers on each move. A unit change converts both ranges using the excitation
 * wavelength. Every change to the selected range goes through SetNewRange, which raises the
 * LowValue, HighValue and Range notifications.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using FTSUserInterface.Dialogs;
using RalleLin;

namespace FTSUserInterface.Analysis
{
    internal sealed class AnalysisRangeControlViewModel : NotifyPropertyChangeBase, IAnalysisRangeController
    {
        /// <summary>
        /// Selected range in the unit of _allowedRange. It is assigned only in the constructor, in
        /// RegisterDisplay and in SetNewRange, and is always replaced as a whole.
        /// </summary>
        private ValueRange _setRange;
        /// <summary>
        /// Sets the bounds used by CoerceNewValue and supplies the unit shown in Title.
        /// </summary>
        private XAxisRange _allowedRange;

        private IDisplay _display;
        /// <summary>
        /// Can become true only while AllowFollowMarkers holds, and OnUserMoveLineMarker clears it
        /// once fewer than two markers are enabled.
        /// </summary>
        private bool _doFollowMarkers;

        public AnalysisRangeControlViewModel()
        {
            _setRange = ValueRange.EmptyRange();
            _allowedRange = XAxisRange.FullRange();
        }

        /// <summary>
        /// SetUnit returns early when the unit is unchanged, but LowValue and HighValue are still
        /// notified, so bindings re-read them either way.
        /// </summary>
        public void UpdateOptions(double excitationWavelength)
        {
            if (_display != null)
            {
                SetUnit(_display.GetXAxisUnit(), excitationWavelength);
            }

            NotifyPropertyChanged("LowValue");
            NotifyPropertyChanged("HighValue");
        }

        #region Commands
        [SuppressMessage("Microsoft.Design", "CA1003", Justification = "Must raise events")]
        public event EventHandler RunAutoSetup;

        /// <summary>
        /// Each get builds a new RelayCommand, enabled only when a display is registered and at
        /// least one marker is enabled.
        /// </summary>
        public ICommand GetFromMarkers
        {
            get { return new RelayCommand(GetCurrentRangeFromMarkers, CanGetCurrentRangeFromMarkers); }
        }

        public ICommand GetFromDisplayRange
        {
            get
            {
                return new RelayCommand(GetCurrentRangeFromDisplay, CanGetCurrentRangeFromDisplay);
            }
        }

        public ICommand AutoSetupRange
        {
            get
            {
                return new RelayCommand(GetCurrentRangeFromAutoSetup, CanAutoSetupRange);
            }
        }
        #endregion

        #region Display and markers

        public void RegisterDisplay(IDisplay display)
        {
            // Detaching from the old display first stops it from calling into this view model
            // after it has been replaced.
            if (null != _display)
            {
                _display.OnLineMarkerMove -= OnUserMoveLineMarker;
            }

            _display = display;

            // Display can be null: e.g. when closing the analysis view, the display will be unregistered.

            if (null != _display)
            {
                // Both ranges are reset to the display's full range by direct assignment, so no
                // change notifications are raised here.
                var fullDisplayRange = _display.GetFullDisplayRange(PlotAxis.Bottom);

                _allowedRange = new XAxisRange(fullDisplayRange.XMin, fullDisplayRange.XMax, _display.GetXAxisUnit());
                _setRange = new ValueRange(fullDisplayRange.XMin, fullDisplayRange.XMax);

                _display.OnLineMarkerMove += OnUserMoveLineMarker;
            }
        }

        private void OnUserMoveLineMarker(object sender, EventArgs e)
        {
            // AllowFollowMarkers is computed, so it is re-notified on every move in case the
            // number of enabled markers has changed.
            NotifyPropertyChanged("AllowFollowMarkers");
            if (!AllowFollowMarkers && DoFollowMarkers)
            {
                DoFollowMarkers = false;
            }

            if (DoFollowMarkers)
            {
                GetCurrentRangeFromMarkers();
            }
        }

        public bool AllowFollowMarkers
        {
            get
            {
                if (_display == null)
                {
                    return false;
                }

                // Following needs at least two enabled markers, while GetFromMarkers needs only
                // one.
                return _display.LineMarkers().NumberOfEnabledMarkers() >= 2;
            }
        }

        public bool DoFollowMarkers
        {
            get { return _doFollowMarkers; }

            set
            {
                if (AllowFollowMarkers)
                {
                    _doFollowMarkers = value;
                }
                else
                {
                    _doFollowMarkers = false;
                }

                // Switching following on snaps the selected range to the markers at once.
                if (_doFollowMarkers)
                {
                    GetCurrentRangeFromMarkers();
                }
            }
        }
        #endregion

        #region Derived range properties

        /// <summary>
        /// Needs at least one enabled marker, since the first one seeds the min and max; callers
        /// reach this only when at least one is enabled.
        /// </summary>
        private void GetCurrentRangeFromMarkers()
        {
            // With a single enabled marker, min and max both equal its position, which gives a
            // zero-width range. Markers at 1550, 1530 and 1560 give 1530 to 1560.
            var enabledMarkers = _display.LineMarkers().GetEnabledMarkers();

            var xMin = enabledMarkers[0].Position;
            var xMax = enabledMarkers[0].Position;

            foreach (var marker in _display.LineMarkers().GetEnabledMarkers())
            {
                xMin = Math.Min(xMin, marker.Position);
                xMax = Math.Max(xMax, marker.Position);
            }

            // SetNewRange doesn't clamp, so marker positions outside the allowed range are kept as
            // they are.
            SetNewRange(new ValueRange(xMin, xMax));
        }

        public string Title
        {
            get { return "Range [" + _allowedRange.Unit + "]"; }
        }
        #endregion

        #region Properties

        public ValueRange Range
        {
            get { return _setRange; }

            // Unlike LowValue and HighValue, setting Range skips CoerceNewValue.
            set { SetNewRange(value); }
        }

        public double LowValue
        {
            get { return _setRange.Min; }

            set { UpdateLowValue(value); }
        }

        public double HighValue
        {
            get { return _setRange.Max; }

            set { UpdateHighValue(value); }
        }

        public XAxisRange AllowedRange
        {
            get { return _allowedRange; }

            set { SetAllowedRange(value); }
        }

        public void SetRangeUnit(Unit value, double excitationWavelength)
        {
            SetUnit(value, excitationWavelength);
        }

        public Unit GetRangeUnit()
        {
            return _allowedRange.Unit;
        }

        /// <summary>
        /// A null unit is treated as NoUnit, and a unit equal to the current one by == changes
        /// nothing.
        /// </summary>
        public void SetUnit(Unit newUnit, double excitationWavelength)
        {
            if (null == newUnit)
            {
                newUnit = new NoUnit();
            }

            if (_allowedRange.Unit == newUnit)
            {
                return;
            }

            if (newUnit.CanConvertTo(_allowedRange.Unit))
            {
                var newAllowedRange = newUnit.ConvertValueTo(_allowedRange, excitationWavelength);
                // The selected range is converted from _allowedRange.Unit, so this must run before
                // AllowedRange is replaced on the next line.
                var convertedCurrentValueRange = newUnit.ConvertValueTo(new XAxisRange(Range, _allowedRange.Unit), excitationWavelength);

                // Assigning AllowedRange first clamps the old, unconverted selection and notifies.
                // Range then overwrites it with the converted values.
                AllowedRange = newAllowedRange;
                Range = (ValueRange)convertedCurrentValueRange;
            }
            else
            {
                // For an unconvertible unit the bounds become infinite, so coercion leaves the
                // selected numbers as they are, now read in the new unit.
                AllowedRange = new XAxisRange(double.NegativeInfinity, double.PositiveInfinity, newUnit);
            }

            NotifyPropertyChanged("Title");
        }

        public void UpdateLowValue(double newValue)
        {
            newValue = CoerceNewValue(newValue);
            SetNewRange(new ValueRange(newValue, _setRange.Max));
        }

        public void UpdateHighValue(double newValue)
        {
            newValue = CoerceNewValue(newValue);
            SetNewRange(new ValueRange(_setRange.Min, newValue));
        }

        /// <summary>
        /// Clamps into the allowed range, inclusive at both ends. With 1500 to 1600 allowed, 1650
        /// becomes 1600 and 1400 becomes 1500.
        /// </summary>
        public double CoerceNewValue(double newValue)
        {
            // Stay closed on both ends of range
            newValue = Math.Max(_allowedRange.Low, newValue);
            newValue = Math.Min(_allowedRange.High, newValue);

            return newValue;
        }

        private void SetAllowedRange(XAxisRange newAllowedRange)
        {
            if (newAllowedRange.Equals(null, double.MaxValue))
            {
                throw new ArgumentNullException("newAllowedRange", "The allowed range must not be null.");
            }

            // Title is notified only when the unit differs from the previous one.
            bool isTitleChanged = _allowedRange.Equals(null, double.MaxValue) || _allowedRange.Unit != newAllowedRange.Unit;

            _allowedRange = newAllowedRange;

            // The current selection is clamped to the new bounds. A selection of 1400 to 1700
            // against 1500 to 1600 becomes 1500 to 1600.
            double coercedLowValue = CoerceNewValue(_setRange.Min);
            double coercedHighValue = CoerceNewValue(_setRange.Max);

            SetNewRange(new ValueRange(coercedLowValue, coercedHighValue));

            if (isTitleChanged)
            {
                NotifyPropertyChanged("Title");
            }
        }

        private void SetNewRange(ValueRange newRange)
        {
            _setRange = newRange;

            // Notifications are raised even when the new range equals the old one, with Range
            // raised last.
            SendNotificationOfChangeOfRangeValues();
        }

        private void SendNotificationOfChangeOfRangeValues()
        {
            NotifyPropertyChanged("LowValue");
            NotifyPropertyChanged("HighValue");
            NotifyPropertyChanged("Range");
        }

        public string RangeTitleAndValue
        {
            get
            {
                return Title + ": " + LowValue.ToString("F4") + " - " + HighValue.ToString("F4");
            }
        }
        #endregion

        #region Control Commands

        private void GetCurrentRangeFromDisplay()
        {
            var displayRange = _display.GetDisplayRange(PlotAxis.Bottom);

            // Trims 3% of the visible width from each end. A visible 1500 to 1600 gives 1503 to
            // 1597, and this goes through Range, so no clamping is applied.
            double chopToDisplayLowValue = displayRange.XMin + 0.03*(displayRange.XMax - displayRange.XMin);
            double chopToDisplayHighValue = displayRange.XMax - 0.03*(displayRange.XMax - displayRange.XMin);

            Range = new ValueRange(chopToDisplayLowValue, chopToDisplayHighValue);
        }

        private bool CanGetCurrentRangeFromDisplay()
        {
            return _display != null;
        }

        private bool CanGetCurrentRangeFromMarkers()
        {
            return _display != null && _display.LineMarkers().NumberOfEnabledMarkers() > 0;
        }

        private void GetCurrentRangeFromAutoSetup()
        {
            // CanAutoSetupRange disables the command when there are no subscribers, so this check
            // only guards direct calls.
            if (RunAutoSetup != null)
            {
                RunAutoSetup(this, EventArgs.Empty);
            }
        }

        private bool CanAutoSetupRange()
        {
            return RunAutoSetup != null;
        }
        #endregion
    }
}
