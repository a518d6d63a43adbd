/*
 * Turns the state of two pairs of movable markers on a display into bindable texts, visibility
 * flags, lock icons and commands for a marker panel. Line markers have an X position and a Y
 * reading, and level markers have values on the left and right Y axes. Every text getter reads
 * positions and values from MainDisplay when it is called. FormatXValue, FormatYValue and
 * FormatYAxisValue choose SI prefixes and decimal counts from the current units, the shown X range
 * and the decimal settings. CheckIfModeHasChangedAndUpdateTrace copies the axis units from
 * SoftwareSettings before several reads, based on the display mode the settings report. Nothing
 * caches the texts, so setters, UpdateDisplay and OnTraceChange raise PropertyChanged for the
 * derived names and bound views then read them again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using FTSUserInterface.Analysis;
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs;
using FTSUserInterface.MainWindow.Views;
using Resources = FTSUserInterface.Properties.Resources;
using RalleLin;
using RalleLin.FileIO;
using RalleLin.Formatting;
using RalleLin.Settings;
using MessageBox = System.Windows.MessageBox;

namespace FTSUserInterface.MainWindow
{
    /// <summary>
    /// Change notification goes through NotifyPropertyChanged with property names written as
    /// strings, so renaming any property here means updating every string that refers to it.
    /// </summary>
    public class MovableMarkerDisplayViewModel : NotifyPropertyChangeBase
    {
        /// <summary>
        /// Serves as the default fixed decimal count, as the automatic decimal count for values of
        /// 100 or more, and, minus one (3), as the decimal count for zero.
        /// </summary>
        private const int TYPICAL_DECIMALS = 4;
        /// <summary>
        /// In automatic mode a value below 100 gets this many decimals minus its decimal exponent:
        /// 0.0123 has exponent -2 and gets 4 - (-2) = 6 decimals, while 12.3 has exponent 1 and
        /// gets 3.
        /// </summary>
        private const int TYPICAL_SIGNIFICANT_DIGITS = 4;
        /// <summary>
        /// This limit applies to the absolute value: at or above it, automatic mode uses
        /// TYPICAL_DECIMALS and quotient formatting uses no decimals at all.
        /// </summary>
        private const double UPPER_BOUND_FOR_NO_DECIMALS = 100.0;

        /// <summary>
        /// Supplies every marker collection; all marker texts and flags query it when they are read
        /// rather than keeping copies.
        /// </summary>
        protected IDisplay MainDisplay
        {
            get;
            private set;
        }
        
        /// <summary>
        /// display, view and titleBar must not be null. settings may be null, and then the axis
        /// units never leave the defaults set below and no secondary X text is built. The lock icon
        /// updates at the end read markers 0 and 1 of both collections, so the display must already
        /// hold both pairs.
        /// </summary>
        public MovableMarkerDisplayViewModel(IDisplay display, IMovableMarkerView view, IAnalysisTitleBar titleBar,
                                             SoftwareSettings settings, bool showSecondaryY)
        {
            if (null == display)
            {
                throw new ArgumentNullException("display", "Cannot display the movable markers if the display is null.");
            }

            if (null == view)
            {
                throw new ArgumentNullException("view", "Cannot display the movable markers if the view is null.");
            }

            if (null == titleBar)
            {
                throw new ArgumentNullException("titleBar", "Cannot display the movable markers if the titleBar is null.");
            }


            MainDisplay = display;
            View = view;
            TitleBar = titleBar;
            _settings = settings;
            // These default units stay in place until CheckIfModeHasChangedAndUpdateTrace finds a
            // display mode in the settings.
            XAxisUnit = new Wavenumbers();
            YAxisUnit = new MilliWatt();
            // The backing fields start as false and 0, so both setters see a change and raise
            // their notifications even during construction.
            AutoDetermineDecimals = true;
            DecimalsToDisplay = TYPICAL_DECIMALS;

            // The left axis is always flagged as shown. GetLevelMarkerText and LevelMarkerDiffText
            // read both keys through the indexer, so both entries must stay present.
            ShowYAxis = new Dictionary<PlotAxis, bool>();
            ShowYAxis[PlotAxis.Left] = true;
            ShowYAxis[PlotAxis.Right] = showSecondaryY;

            // The backing fields start as false, so these assignments go through the change branch
            // and raise notifications.
            ShowLineMarkerDifference = true;
            ShowLevelMarkerDifference = true;

            // Show the settings button
            titleBar.ShowSettingsButton = Visibility.Visible;
            titleBar.ShowTimeSeriesButton = Visibility.Collapsed;

            // Set up the analysis windows titlebar
            titleBar.Title = "Movable Markers";
            // No trace is tied to this window, so the trace information area of the title bar is
            // hidden.
            titleBar.UpdateTraceInformation(string.Empty, Visibility.Collapsed, Color.Black, false);
            // From here on, a close click on the title bar runs Close, which also closes Window,
            // and a settings click opens the settings view.
            titleBar.UserClickedClose += _titleBar_OnQuit;
            titleBar.UserClickedSettingsButton += _titleBar_ShowSettings;

            // The first icons reflect the markers' current lock state. Computing them can unlock a
            // pair in which only one marker reports locked.
            UpdateLineMarkerLockIcon();
            UpdateLevelMarkerLockIcon();
        }

        public IMovableMarkerView View
        {
            get;
            private set;
        }

        /// <summary>
        /// Window is assigned from outside and Close dereferences it, so it must be set before
        /// Close runs or the title bar's close button is clicked.
        /// </summary>
        public IDisplayedAnalysisControl Window
        {
            get;
            set;
        }

        public IAnalysisTitleBar TitleBar
        {
            get;
            private set;
        }


        private ITraceCollection _traces;
        /// <summary>
        /// Assigning a different collection refreshes the units and marker texts through
        /// OnTraceChange before Traces itself is notified. Assigning the same reference does
        /// nothing.
        /// </summary>
        public ITraceCollection Traces
        {
            get
            {
                return _traces;
            }
            set
            {
                if (_traces != value)
                {
                    _traces = value;
                    OnTraceChange();
                    NotifyPropertyChanged("Traces");
                }
            }
        }

        /// <summary>
        /// CheckIfModeHasChangedAndUpdateTrace may replace this value, and doing so raises no
        /// change notification of its own.
        /// </summary>
        public Unit XAxisUnit
        {
            get;
            set;
        }

        public Unit YAxisUnit
        {
            get;
            set;
        }

        private bool _autoDetermineDecimals;
        /// <summary>
        /// Switching between automatic and fixed decimals changes every formatted number, so both
        /// mode flags and all marker and difference texts are notified.
        /// </summary>
        public bool AutoDetermineDecimals
        {
            get
            {
                return _autoDetermineDecimals;
            }
            set
            {
                if (value != _autoDetermineDecimals)
                {
                    _autoDetermineDecimals = value;
                    NotifyOfNumberOfDecimalsChanged();
                    NotifyOfLineMarkerTextChanged();
                    NotifyOfLevelMarkerTextChanged();
                }
            }
        }

        /// <summary>
        /// This is the inverse of AutoDetermineDecimals, and its setter routes through that
        /// property so all notifications come from a single place.
        /// </summary>
        public bool FixedNumberOfDecimals
        {
            get
            {
                return !AutoDetermineDecimals;
            }
            set
            {
                AutoDetermineDecimals = !value;
            }
        }

        private uint _decimalsToDisplay;
        /// <summary>
        /// GetNumberOfDigitsToUse reads this value only when AutoDetermineDecimals is false, but a
        /// change still refreshes all texts.
        /// </summary>
        public uint DecimalsToDisplay
        {
            get
            {
                return _decimalsToDisplay;
            }
            set
            {
                if (value != _decimalsToDisplay)
                {
                    _decimalsToDisplay = value;
                    NotifyOfNumberOfDecimalsChanged();
                    NotifyOfLineMarkerTextChanged();
                    NotifyOfLevelMarkerTextChanged();
                }
            }
        }

        /// <summary>
        /// Invariant formatting keeps '.' as the decimal separator whatever the machine's culture
        /// settings are.
        /// </summary>
        public static IFormatProvider NumberFormat
        {
            get
            {
                return NumberFormatInfo.InvariantInfo;
            }
        }

        /// <summary>
        /// This separator joins the lines inside every multi-line marker text.
        /// </summary>
        public static string NewLine
        {
            get
            {
                return FileSystem.NewLineWindows;
            }
        }


        /// <summary>
        /// X Axis values used for determining how many decimals to show
        /// </summary>
        public double MinXShown
        {
            get;
            set;
        }

        /// <summary>
        /// MaxXShown and MinXShown are set from outside. When MaxXShown counts as zero,
        /// FormatXValue picks the prefix from the value itself; otherwise it picks the prefix from
        /// MaxXShown and the decimals from the range width.
        /// </summary>
        public double MaxXShown
        {
            get;
            set;
        }

        private bool _showLineMarkerDifference;
        /// <summary>
        /// True shows the 2-1 difference in LineMarkerDiffText, and false shows the 2/1 quotient.
        /// </summary>
        public bool ShowLineMarkerDifference
        {
            get
            {
                return _showLineMarkerDifference;
            }
            set
            {
                if (value != _showLineMarkerDifference)
                {
                    _showLineMarkerDifference = value;
                    NotifyPropertyChanged("ShowLineMarkerDifference");
                    NotifyPropertyChanged("LineMarkerDiffText");
                }
            }
        }

        private bool _showLevelMarkerDifference;
        /// <summary>
        /// True shows the 4-3 difference in LevelMarkerDiffText, and false shows the 4/3 quotient
        /// of the left-axis values.
        /// </summary>
        public bool ShowLevelMarkerDifference
        {
            get
            {
                return _showLevelMarkerDifference;
            }
            set
            {
                if (value != _showLevelMarkerDifference)
                {
                    _showLevelMarkerDifference = value;
                    NotifyPropertyChanged("ShowLevelMarkerDifference");
                    NotifyPropertyChanged("LevelMarkerDiffText");
                }
            }
        }

        /// <summary>
        /// Reading a missing key through the indexer throws KeyNotFoundException, so any
        /// replacement dictionary needs both Left and Right. Replacing it raises no notification.
        /// </summary>
        public Dictionary<PlotAxis, bool> ShowYAxis
        {
            get;
            set;
        }

        /// <summary>
        /// The view is closed before the hosting window.
        /// </summary>
        public void Close()
        {
            View.CloseView();
            Window.Close();
        }


        /// <summary>
        /// Units are resynchronised first so the texts re-read after the notifications use the
        /// current axis units. Any value other than Line is treated as Level.
        /// </summary>
        public void UpdateDisplay(MovableMarker markerType)
        {
            CheckIfModeHasChangedAndUpdateTrace();

            // Line markers
            if (MovableMarker.Line == markerType)
            {
                NotifyOfLineMarkerTextChanged();
                NotifyPropertyChanged("ShowLineMarker1");
                NotifyPropertyChanged("ShowLineMarker2");
                NotifyPropertyChanged("ShowAllLineMarkers");
            }

            // Level markers
            else
            {
                NotifyOfLevelMarkerTextChanged();
                NotifyPropertyChanged("ShowLevelMarker1");
                NotifyPropertyChanged("ShowLevelMarker2");
                NotifyPropertyChanged("ShowAllLevelMarkers");
            }

        }

        private void _titleBar_OnQuit(object sender, EventArgs e)
        {
            Close();
        }

        private void _titleBar_ShowSettings(object sender, EventArgs e)
        {
            // The settings view is built on this same instance, so whatever it changes lands
            // directly in these properties and raises their notifications.
            View.ShowSettingsWindow(new MovableMarkerSettingsView(this), TitleBar.Title);
        }

        /// <summary>
        /// Reading this property can unlock the markers, because AreMarkersLocked clears a
        /// half-locked pair. The setter toggles only when the requested state differs from the
        /// current one.
        /// </summary>
        public bool AreLineMarkersLocked
        {
            get
            {
                return AreMarkersLocked(MainDisplay.LineMarkers());
            }
            set
            {
                if (value != AreMarkersLocked(MainDisplay.LineMarkers()))
                {
                    OnToggleLineMarkerLock();
                }
            }
        }

        /// <summary>
        /// This mirrors AreLineMarkersLocked for the level pair, with the same side effect on read.
        /// </summary>
        public bool AreLevelMarkersLocked
        {
            get
            {
                return AreMarkersLocked(MainDisplay.LevelMarkers());
            }
            set
            {
                if (value != AreMarkersLocked(MainDisplay.LevelMarkers()))
                {
                    OnToggleLevelMarkerLock();
                }
            }
        }

        /// <summary>
        /// The bool matches ShowLineMarkerDifference and ShowLevelMarkerDifference: true means
        /// difference and false means quotient. A new array is built on every read.
        /// </summary>
        public static IEnumerable<ComboBoxValueItem<bool>> AvailableMarkerOptions
        {
            get
            {
                return new ComboBoxValueItem<bool>[]
                {
                    new ComboBoxValueItem<bool>(false, "Quotient"),
                    new ComboBoxValueItem<bool>(true, "Difference")
                };
            }
        }

        /// <summary>
        /// The pair counts as locked only when both markers report locked. If exactly one does,
        /// both are unlocked and false is returned. The collection must hold markers at indices 0
        /// and 1.
        /// </summary>
        public static bool AreMarkersLocked(IMarkerCollection markers)
        {
            if (markers.GetMarker(0).IsLocked && markers.GetMarker(1).IsLocked)
            {
                return true;
            }
            else
            {
                if (markers.GetMarker(0).IsLocked || markers.GetMarker(1).IsLocked)
                {
                    // If a marker is locked to another marker, that's where the input comes from.
                    // If not, that means we have inconsistent state (from not being able to lock to another marker for some reason
                    //  earlier), so we unlock the marker to avoid erroneous state.
                    markers.GetMarker(0).Unlock();
                    markers.GetMarker(1).Unlock();
                }
                return false;
            }
        }

        private BitmapImage _lockLineMarkersIcon;
        /// <summary>
        /// The private setter notifies on every assignment, even when the image is unchanged.
        /// </summary>
        public BitmapImage LockLineMarkersIcon
        {
            get
            {
                return _lockLineMarkersIcon;
            }
            private set
            {
                _lockLineMarkersIcon = value;
                NotifyPropertyChanged("LockLineMarkersIcon");
            }
        }

        private BitmapImage _lockLevelMarkersIcon;
        public BitmapImage LockLevelMarkersIcon
        {
            get
            {
                return _lockLevelMarkersIcon;
            }
            private set
            {
                _lockLevelMarkersIcon = value;
                NotifyPropertyChanged("LockLevelMarkersIcon");
            }
        }

        /// <summary>
        /// This goes through AreMarkersLocked, so choosing the icon can unlock a half-locked pair.
        /// </summary>
        private static Bitmap LockMarkersIcon(IMarkerCollection markers)
        {
            if (AreMarkersLocked(markers))
            {
                return Resources.Lock_24;
            }
            else
            {
                return Resources.Unlock_24;
            }
        }

        /// <summary>
        /// A temporary Bitmap is built from the resource image and disposed right after conversion;
        /// the bound property keeps the converted BitmapImage.
        /// </summary>
        private void UpdateLineMarkerLockIcon()
        {
            using (Bitmap bm = new Bitmap(LockMarkersIcon(MainDisplay.LineMarkers())))
            {
                LockLineMarkersIcon = ImageConversion.ConvertToBitmapImage(bm);
            }
        }

        /// <summary>
        /// The order matters: the lock is toggled first, then the icon is rebuilt from the new
        /// state, then the bound flag is notified.
        /// </summary>
        private void OnToggleLineMarkerLock()
        {
            ToggleLockedState(MainDisplay.MovableMarkers(MovableMarker.Line));
            UpdateLineMarkerLockIcon();
            NotifyPropertyChanged("AreLineMarkersLocked");
        }

        /// <summary>
        /// Line marker index 0 is labelled 1 and index 1 is labelled 2. For level markers, indices
        /// 0 and 1 are labelled 3 and 4.
        /// </summary>
        private void OnSetLineMarker1()
        {
            View.ShowMarkerDialog(MovableMarker.Line, 0);
        }

        private void OnSetLineMarker2()
        {
            View.ShowMarkerDialog(MovableMarker.Line, 1);
        }

        private void OnSetLevelMarker3()
        {
            View.ShowMarkerDialog(MovableMarker.Level, 0);
        }
        private void OnSetLevelMarker4()
        {
            View.ShowMarkerDialog(MovableMarker.Level, 1);
        }


        private void UpdateLevelMarkerLockIcon()
        {
            using (Bitmap bm = new Bitmap(LockMarkersIcon(MainDisplay.LevelMarkers())))
            {
                LockLevelMarkersIcon = ImageConversion.ConvertToBitmapImage(bm);
            }
        }

        private void OnToggleLevelMarkerLock()
        {
            ToggleLockedState(MainDisplay.MovableMarkers(MovableMarker.Level));
            UpdateLevelMarkerLockIcon();
            NotifyPropertyChanged("AreLevelMarkersLocked");
        }

        /// <summary>
        /// The collection is fetched through MovableMarkers(type), the same path that
        /// LockMarkerDistance uses.
        /// </summary>
        private static void ToggleLockedState(IMarkerCollection markers)
        {
            // If the first marker is locked, we simply unlock both.
            // Otherwise, we lock the first marker to the second.
            if (markers.GetMarker(0).IsLocked)
            {
                markers.GetMarker(0).Unlock();
            }
            else
            {
                markers.GetMarker(0).LockTo(markers.GetMarker(1));
            }
        }


        /// <summary>
        /// Both markers must be enabled. The collection must hold indices 0 and 1.
        /// </summary>
        public static bool AreBothMarkersVisible(IMarkerCollection markers)
        {
            return markers.GetMarker(0).IsEnabled && markers.GetMarker(1).IsEnabled;
        }

        /// <summary>
        /// This is true if any of the four markers is enabled. It is computed on every read and is
        /// never notified from this class.
        /// </summary>
        public bool IsAnyMarkerVisible
        {
            get
            {
                return IsAnyVisible(MainDisplay.LineMarkers()) || IsAnyVisible(MainDisplay.LevelMarkers());
            }
        }

        /// <summary>
        /// The index goes straight to GetMarker with no range check here.
        /// </summary>
        public bool ShowMarker(MovableMarker type, int index)
        {
            return MainDisplay.MovableMarkers(type).GetMarker(index).IsEnabled;
        }

        public bool ShowLineMarker1
        {
            get
            {
                return MainDisplay.LineMarkers().GetMarker(0).IsEnabled;
            }
        }

        public bool ShowLineMarker2
        {
            get
            {
                return MainDisplay.LineMarkers().GetMarker(1).IsEnabled;
            }
        }

        /// <summary>
        /// This is computed from the two flags above, and UpdateDisplay notifies it together with
        /// them.
        /// </summary>
        public bool ShowAllLineMarkers
        {
            get
            {
                return ShowLineMarker1 && ShowLineMarker2;
            }
        }

        public bool ShowLevelMarker1
        {
            get
            {
                return MainDisplay.LevelMarkers().GetMarker(0).IsEnabled;
            }
        }
        public bool ShowLevelMarker2
        {
            get
            {
                return MainDisplay.LevelMarkers().GetMarker(1).IsEnabled;
            }
        }

        public bool ShowAllLevelMarkers
        {
            get
            {
                return ShowLevelMarker1 && ShowLevelMarker2;
            }
        }

        /// <summary>
        /// The collection counts as visible as soon as one marker in it is enabled.
        /// </summary>
        private static bool IsAnyVisible(IMarkerCollection markers)
        {
            return markers.NumberOfEnabledMarkers() != 0;
        }

        /// <summary>
        /// Each read wraps the handler in a new RelayCommand; no CanExecute condition is supplied.
        /// </summary>
        public System.Windows.Input.ICommand ToggleLineMarkersLock
        {
            get
            {
                return new RelayCommand(OnToggleLineMarkerLock);
            }
        }

        public System.Windows.Input.ICommand ToggleLevelMarkersLock
        {
            get
            {
                return new RelayCommand(OnToggleLevelMarkerLock);
            }
        }

        public System.Windows.Input.ICommand SetLineMarker1
        {
            get
            {
                return new RelayCommand(OnSetLineMarker1);
            }
        }

        public System.Windows.Input.ICommand SetLineMarker2
        {
            get
            {
                return new RelayCommand(OnSetLineMarker2);
            }
        }

        public System.Windows.Input.ICommand SetLevelMarker3
        {
            get
            {
                return new RelayCommand(OnSetLevelMarker3);
            }
        }

        public System.Windows.Input.ICommand SetLevelMarker4
        {
            get
            {
                return new RelayCommand(OnSetLevelMarker4);
            }
        }

        /// <summary>
        /// This only disables the markers on the display and raises no notifications, so bound
        /// flags and texts change only after UpdateDisplay or a similar refresh.
        /// </summary>
        public void DisableAllCursors()
        {
            MainDisplay.EnableLineMarker(0, false);
            MainDisplay.EnableLineMarker(1, false);
            MainDisplay.EnableLevelMarker(0, false);
            MainDisplay.EnableLevelMarker(1, false);
        }

        public void ToggleShowLineMarkerDifference()
        {
            ShowLineMarkerDifference = !ShowLineMarkerDifference;
        }

        public void ToggleShowLevelMarkerDifference()
        {
            ShowLevelMarkerDifference = !ShowLevelMarkerDifference;
        }

        /// <summary>
        /// Unlike the toggle, this sets an explicit state. Only the marker state changes here; the
        /// icons and lock flags follow when their update methods next run.
        /// </summary>
        public void LockMarkerDistance(MovableMarker bars, bool enableLock)
        {
            IMarkerCollection markers = MainDisplay.MovableMarkers(bars);

            if (enableLock)
            {
                markers.GetMarker(0).LockTo(markers.GetMarker(1));
            }
            else
            {
                markers.GetMarker(0).Unlock();
            }
        }

        /// <summary>
        /// The returned label names the mode not currently shown: while the difference is
        /// displayed, the button offers the quotient, and the other way round.
        /// </summary>
        private static string GetSwitchDiffQuotientText(bool useDifference)
        {
            if (useDifference)
            {
                return Resources.ShowQuotient;
            }
            else
            {
                return Resources.ShowDifference;
            }
        }

        public string SwitchLineDiffQuotientText
        {
            get
            {
                return GetSwitchDiffQuotientText(ShowLineMarkerDifference);
            }
        }

        public string SwitchLevelDiffQuotientText
        {
            get
            {
                return GetSwitchDiffQuotientText(ShowLevelMarkerDifference);
            }
        }

        /// <summary>
        /// These label prefixes start each marker text. Line markers use 1 and 2, and level markers
        /// use 3 and 4.
        /// </summary>
        private static readonly string Marker1Str = "1:    ";
        private static readonly string Marker2Str = "2:    ";
        private static readonly string Marker3Str = "3:    ";
        private static readonly string Marker4Str = "4:    ";

        /// <summary>
        /// float.Epsilon is the smallest positive subnormal float. Halving and comparing against it
        /// accepts exactly zero and values of magnitude float.Epsilon, whose half rounds to zero.
        /// NaN fails the comparison and so never counts as zero.
        /// </summary>
        public static bool IsZero(float value)
        {
            return Math.Abs(value * 0.5f) < float.Epsilon;
        }

        /// <summary>
        /// The cast to float comes first, so a double small enough to underflow to zero counts as
        /// zero: 1e-50 does, while 1e-40 survives as a float subnormal and does not.
        /// </summary>
        public static bool IsZero(double value)
        {
            return IsZero((float)value);
        }

        /// <summary>
        /// Index 0 gives the label 1, and any other index gives the label 2.
        /// </summary>
        public static string GetLineMarkerName(int indexOfLineMarker)
        {
            if (0 == indexOfLineMarker)
                return Marker1Str;
            else
                return Marker2Str;
        }

        /// <summary>
        /// Index 0 gives the label 3, and any other index gives the label 4.
        /// </summary>
        public static string GetLevelMarkerName(int indexOfLevelMarker)
        {
            if (0 == indexOfLevelMarker)
                return Marker3Str;
            else
                return Marker4Str;
        }

        /// <summary>
        /// Finite and infinite readings pass through unchanged. A NaN reading becomes negative
        /// infinity when YAxisUnit equals one of the four listed unit codes, and 0.0 for any other
        /// unit.
        /// </summary>
        public double GetYAxisDisplayValue(double lineMarkerValue)
        {
            if (!double.IsNaN(lineMarkerValue))
            {
                return lineMarkerValue;
            }
            else
            {
                if ((YAxisUnit == 32771) ||
                    (YAxisUnit == 32772) ||
                    (YAxisUnit == 32786) ||
                    (YAxisUnit == 32788))
                {
                    return double.NegativeInfinity;
                }
                else
                {
                    return 0.0;
                }
            }
        }

        /// <summary>
        /// Traced in automatic mode: zero gives 3; 1500 gives 4; 50 has exponent 1 and gives 3; 5
        /// gives 4; 0.05 has exponent -2 and gives 6. An infinite value meets the 100 limit and
        /// gives 4. Fixed mode returns DecimalsToDisplay whatever the value is.
        /// </summary>
        private int GetNumberOfDigitsToUse(double value)
        {
            if (AutoDetermineDecimals)
            {
                if (IsZero(value))
                {
                    return TYPICAL_DECIMALS - 1;
                }
                else if (Math.Abs(value) >= UPPER_BOUND_FOR_NO_DECIMALS)
                {
                    return TYPICAL_DECIMALS;
                }
                else
                {
                    return TYPICAL_SIGNIFICANT_DIGITS - (int)MagnitudeOfValue(value);
                }
            }
            else
            {
                return (int)DecimalsToDisplay;
            }
        }

        /// <summary>
        /// Differences are labelled with the differentiated form of the unit rather than the unit
        /// itself.
        /// </summary>
        private static string PrintUnit(Unit unit, bool difference)
        {
            if (difference)
            {
                return unit.Differentiate().ToString();
            }

            return unit.ToString();
        }

        /// <summary>
        /// Divides by the power of ten found by MagnitudeOfValue, which keeps the sign: 0.00042
        /// becomes 4.2, 123000 becomes 1.23 and -350000 becomes -3.5.
        /// </summary>
        private static double ScaleToZeroToTenRange(double value)
        {
            double power = MagnitudeOfValue(value);
            return value * Math.Pow(10.0, -power);
        }

        /// <summary>
        /// This is the floor of log10 of the absolute value: 0.05 gives -2, 5 gives 0 and 100 gives
        /// 2. Zero gives negative infinity.
        /// </summary>
        private static double MagnitudeOfValue(double value)
        {
            // Note that we want to return the value as double so that the caller can use the cast in whichever way it wants
            return (Math.Floor(Math.Log10(Math.Abs(value))));
        }

        /// <summary>
        /// Values of 100 or more get 0 decimals, and smaller ones get 2 minus their exponent: 42
        /// gives 1, 1.5 gives 2 and 0.25 gives 3.
        /// </summary>
        private static int NumberOfDigitsToUseForQuotient(double value)
        {
            value = Math.Abs(value);

            if (value >= UPPER_BOUND_FOR_NO_DECIMALS)
            {
                // The value does not need any decimals for the typical number that the user encounters
                return 0;
            }
            else
            {
                return 2 - (int)MagnitudeOfValue(value);
            }
        }

        /// <summary>
        /// A null unit triggers a unit resync and falls back to XAxisUnit. For units that take SI
        /// prefixes, the value is rescaled to a chosen prefix: with a unit prefix order of 0 and a
        /// chosen prefix of 3, 12345 becomes 12.345 followed by the symbol for prefix 3. Otherwise
        /// the value goes to FormatValue_NoPrefix, with either the value itself or the shown range
        /// width deciding the decimals.
        /// </summary>
        public string FormatXValue(double value, /* Defines whether the formatting should be based on the
                                                   * axis limits, or of the individual value provided.  */
                                   bool useOwn,
                                   Unit unit)
        {
            // The number passed is only the builder's initial capacity; longer text still fits.
            StringBuilder sb = new StringBuilder(30); // Value should only have 30 characters

            if (null == unit)
            {
                CheckIfModeHasChangedAndUpdateTrace();

                unit = XAxisUnit;
            }

            if (unit.CanUseSIPrefix())
            {
                // Determine the suitable SI prefix the *first* time we do this
                double unitPrefixOrder = unit.PrefixOrder();
                int prefix;
                int nDigits;
                if (!IsZero(value))
                {
                    // Unless useOwn is set, the prefix comes from MaxXShown, so every value
                    // formatted under the same zoom shares one prefix.
                    if (IsZero(MaxXShown) || useOwn)
                    {
                        // No Min and Max given, or we want to display the format of the value specified
                        prefix = RalleLin.Formatting.NumberFormat.GetSuitablePrefixOrder(value, unitPrefixOrder);
                    }
                    else
                    {
                        // Min and Max are given, determine format based on them
                        prefix = RalleLin.Formatting.NumberFormat.GetSuitablePrefixOrder(MaxXShown, unitPrefixOrder);
                    }
                    // The shift is the unit's own prefix order minus the chosen one, so the number
                    // and the prefix symbol appended below describe the same quantity.
                    value *= Math.Pow(10, unitPrefixOrder - prefix);
                }
                else
                {
                    // Special case for zero
                    prefix = (int)unitPrefixOrder;
                    nDigits = TYPICAL_DECIMALS - 1; // 0.0
                }

                if (IsZero(MinXShown) || useOwn)
                {
                    nDigits = GetNumberOfDigitsToUse(value);
                }
                else
                {
                    nDigits = GetNumberOfDigitsToUse(MinXShown);

                    // The decimals follow the shown range width, rescaled to the chosen prefix:
                    // with the prefix equal to the unit's order, a width of 800 gives 0 decimals
                    // and a width of 2.5 gives 2.
                    nDigits = NumberOfDigitsToUseForQuotient((MaxXShown - MinXShown) * Math.Pow(10, (unitPrefixOrder - prefix)));
                }

                // Output order is the fixed-point number, a space, the prefix symbol, then the
                // unit name without its prefix.
                sb.Append(value.ToString(GetFormatString(nDigits), NumberFormat));
                sb.Append(" ");
                sb.Append(Unit.GetSIPrefix(prefix));
                sb.Append(unit.ToStringWithoutPrefix());

            }
            else
            {

                // No SI prefix
                if (useOwn)
                {
                    // With useOwn set, the value also decides its own decimal count.
                    return FormatValue_NoPrefix(value, value, unit, false);
                }
                else
                {
                    // The shown range width decides the decimals here, so positions across one
                    // zoom level show the same precision.
                    return FormatValue_NoPrefix(value, MaxXShown - MinXShown, unit, false);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Formats with the current YAxisUnit as a plain value, not a difference.
        /// </summary>
        public string FormatYValue(double value)
        {
            return FormatYValue(value, false);
        }

        /// <summary>
        /// A resync happens only when YAxisUnit is null. It can stay null if no display mode
        /// matches, and the public overload then uses UnknownUnit.
        /// </summary>
        private string FormatYValue(double value, bool difference)
        {
            if (null == YAxisUnit)
            {
                CheckIfModeHasChangedAndUpdateTrace();
            }

            return FormatYValue(value, YAxisUnit, difference);
        }

        /// <summary>
        /// Units without SI prefixes, NaN and infinities go to FormatValue_NoPrefix. Otherwise the
        /// value is rescaled to a prefix and printed with the "g" format, where nDigits counts
        /// significant digits: 12.345 gets 3 and prints as 12.3. Normalized units get "/" and the X
        /// axis unit appended.
        /// </summary>
        public string FormatYValue(double value, Unit yAxisUnit, bool difference)
        {
            if (null == yAxisUnit)
            {
                yAxisUnit = new UnknownUnit();
            }

            if (!yAxisUnit.CanUseSIPrefix() || Double.IsNaN(value) || Double.IsInfinity(value))
            {
                string output = FormatValue_NoPrefix(value, value, yAxisUnit, difference);
                if (yAxisUnit.IsNormalized())
                {
                    output = output + "/" + XAxisUnit;
                }
                return output;
            }


            // We have special handling for values very close to zero,
            //  for which we display it as being zero.
            double unitPrefixOrder = yAxisUnit.PrefixOrder();
            int prefix;
            int nDigits = 0;
            string format;

            if (!IsZero(value))
            {

                prefix = RalleLin.Formatting.NumberFormat.GetSuitablePrefixOrder(value, unitPrefixOrder);
                value *= Math.Pow(10.0, unitPrefixOrder - prefix);

                nDigits = GetNumberOfDigitsToUse(value);
                format = string.Format("g{0:D0}", nDigits);

            }
            else
            {

                // Special case for zero
                prefix = (int)unitPrefixOrder;
                // Zero is printed in fixed-point with three decimals, as 0.000, in the unit's own
                // prefix.
                format = GetFormatString(TYPICAL_DECIMALS - 1); // 0.0

            }

            StringBuilder sb = new StringBuilder(30); // Value should only have 30 characters
            sb.Append(value.ToString(format, NumberFormat));
            sb.Append(" ");
            sb.Append(Unit.GetSIPrefix(prefix));
            sb.Append(yAxisUnit.ToStringWithoutPrefix());
            if (yAxisUnit.IsNormalized())
            {
                sb.Append("/" + XAxisUnit);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Resynchronises units when YAxisUnit is null, then formats with it.
        /// </summary>
        public string FormatYAxisValue(double value, bool showOtherAxis)
        {
            if (null == YAxisUnit)
            {
                CheckIfModeHasChangedAndUpdateTrace();
            }

            return FormatYAxisValue(value, YAxisUnit, showOtherAxis);
        }

        /// <summary>
        /// For log units and the two listed unit codes, the counterpart in the equivalent unit is
        /// appended as "( = ...)". This is skipped when showOtherAxis is true and the other axis
        /// already shows a counterpart.
        /// </summary>
        public string FormatYAxisValue(double value, Unit unit, bool showOtherAxis)
        {
            string yValue = FormatYValue(value, unit, false);
            if (!showOtherAxis && ShouldPrintEquivalentValueForUnit(unit))
            {
                yValue += PrintEquivalentValue(value, unit);
            }
            return yValue;
        }

        /// <summary>
        /// The value is converted from unit into its equivalent unit and formatted as a plain
        /// value, never as a difference.
        /// </summary>
        private string PrintEquivalentValue(double value, Unit unit)
        {
            Unit equivalentUnit = GetEquivalentUnit(unit);

            var equivalentValue = equivalentUnit.ConvertValueTo(value, unit, double.MaxValue);

            string formattedEquivalentValue = FormatYValue(equivalentValue, equivalentUnit, false);
            return " ( = " + formattedEquivalentValue + ")";
        }

        /// <summary>
        /// This decides which units get an equivalent value appended: every log unit plus the two
        /// listed codes.
        /// </summary>
        private static bool ShouldPrintEquivalentValueForUnit(Unit queriedUnit)
        {
            return UnitProperties.IsLogUnit(queriedUnit) ||
                   queriedUnit == 32773 ||
                   queriedUnit == 32774;
        }

        /// <summary>
        /// A log unit maps to its linear equivalent and any other unit to its logarithmic one, so
        /// this should be called only for units accepted by ShouldPrintEquivalentValueForUnit.
        /// </summary>
        private static Unit GetEquivalentUnit(Unit queriedUnit)
        {
            if (UnitProperties.IsLogUnit(queriedUnit))
            {
                return UnitConversions.GetLinearEquivalent(queriedUnit);
            }
            else
            {
                return UnitConversions.GetLogarithmicEquivalent(queriedUnit);
            }
        }

        /// <summary>
        /// Any enum value other than Line or Level throws ArgumentException.
        /// </summary>
        public string GetMarkerDiffText(MovableMarker markerIdentifier)
        {
            switch (markerIdentifier)
            {
                case MovableMarker.Line:
                    return LineMarkerDiffText;
                case MovableMarker.Level:
                    return LevelMarkerDiffText;
                default:
                    throw new ArgumentException("Unhandled markerIdentifier in MovableMarkerDisplayViewModel.GetMarkerDiffText.");
            }
        }

        public string LineMarker1Text
        {
            get
            {
                return GetMarkerText(MovableMarker.Line, 0);
            }
        }

        public string LineMarker2Text
        {
            get
            {
                return GetMarkerText(MovableMarker.Line, 1);
            }
        }

        public string LevelMarker3Text
        {
            get
            {
                return GetMarkerText(MovableMarker.Level, 0);
            }
        }

        public string LevelMarker4Text
        {
            get
            {
                return GetMarkerText(MovableMarker.Level, 1);
            }
        }

        /// <summary>
        /// Dispatches to the line or level builder, and throws for any other enum value.
        /// </summary>
        public string GetMarkerText(MovableMarker markerIdentifier, int index)
        {
            switch (markerIdentifier)
            {
                case MovableMarker.Line:
                    return GetLineMarkerText(index);
                case MovableMarker.Level:
                    return GetLevelMarkerText(index);
                default:
                    throw new ArgumentException("Unhandled markerIdentifier in MovableMarkerDisplayViewModel.GetMarkerText.");
            }
        }

        /// <summary>
        /// Unlike GetMarkerText, any value other than Line is treated as Level here instead of
        /// throwing.
        /// </summary>
        public double GetMarkerPosition(MovableMarker markerIdentifier, int index)
        {
            if (markerIdentifier == MovableMarker.Line)
            {
                return LineMarkerPosition(index);
            }
            else
            {
                return LevelMarkerPosition(index);
            }
        }

        /// <summary>
        /// Scientific notation is used above 100000 in magnitude or for non-zero magnitudes below
        /// 0.0001, so 250000 and 0.00005 switch while 0.0001 and exact zero stay fixed. Infinity
        /// switches and NaN does not.
        /// </summary>
        private static bool ValueNeedsScientificFormat(double value)
        {
            double absoluteValue = Math.Abs(value);
            return absoluteValue > 100000.0 || (absoluteValue < 0.0001 && absoluteValue > double.Epsilon);
        }

        /// <summary>
        /// In scientific form the digit count comes from the mantissa: 0.00042 has mantissa 4.2,
        /// gets 4 digits and prints as 4.2000e-004. In fixed form rangeValue decides the digits,
        /// and for X axis values that is often the shown range width rather than the value itself.
        /// </summary>
        private string FormatValue_NoPrefix(double value, double rangeValue, Unit unit, bool difference)
        {
            StringBuilder sb = new StringBuilder(30);

            if (ValueNeedsScientificFormat((value)))
            {
                int nDigits = GetNumberOfDigitsToUse(ScaleToZeroToTenRange(value));
                string format = string.Format("e{0:D0}", nDigits);
                sb.Append(value.ToString(format, NumberFormat));
            }
            else
            {
                int nDigits = GetNumberOfDigitsToUse(rangeValue);
                sb.Append(value.ToString(GetFormatString(nDigits), NumberFormat));
            }

            sb.Append(" ");
            sb.Append(PrintUnit(unit, difference));

            return sb.ToString();
        }

        /// <summary>
        /// Builds a fixed-point format string, for example "F3" for three decimals.
        /// </summary>
        private static string GetFormatString(int nDigitsToUse)
        {
            return string.Format("F{0:D0}", nDigitsToUse);
        }

        private double LineMarkerPosition(int index)
        {
            return MainDisplay.LineMarkers().GetMarker(index).Position;
        }

        /// <summary>
        /// Line markers always report their reading on the left axis.
        /// </summary>
        private double LineMarkerValue(int index)
        {
            return MainDisplay.LineMarkers().GetMarker(index).GetValue(PlotAxis.Left);
        }

        private double LevelMarkerValue(PlotAxis axis, int index)
        {
            return MainDisplay.LevelMarkers().GetMarker(index).GetValue(axis);
        }

        private double LevelMarkerPosition(int index)
        {
            return MainDisplay.LevelMarkers().GetMarker(index).Position;
        }

        /// <summary>
        /// Produces the label and X position, an optional indented secondary X line, then a line
        /// holding the Y reading. A NaN reading is replaced through GetYAxisDisplayValue before
        /// formatting.
        /// </summary>
        private string GetLineMarkerText(int idx)
        {
            string markerName = GetLineMarkerName(idx);
            double linePos = LineMarkerPosition(idx);
            string posText = FormatXValue(LineMarkerPosition(idx), false, XAxisUnit);

            double value = GetYAxisDisplayValue(LineMarkerValue(idx));
            string valueText = FormatYAxisValue(value, false);

            string excitationUnitText = "";
            // The secondary X line appears only when settings exist, a secondary axis option is
            // chosen and a spectrum is shown. The position is converted using the active trace's
            // Raman excitation wavelength.
            if ((null != _settings) && (_settings.Graph.SecondaryXAxisOption != 0) && (_settings.IsShowingSpectrum))
            {
                Unit secondaryXUnit = (Unit)_settings.Graph.SecondaryXAxisOption;

                double secondaryXValue = secondaryXUnit.ConvertValueTo(linePos, XAxisUnit, GetExcitationWavelengthFromActiveTrace());
                string secondaryPosText = FormatXValue(secondaryXValue, false, secondaryXUnit);
                excitationUnitText = NewLine + "       " + secondaryPosText;
            }

            return markerName + posText + excitationUnitText + NewLine + "    " + valueText;
        }

        /// <summary>
        /// Returns 0.0 when there is no trace collection, no active trace or no spectrum.
        /// </summary>
        private double GetExcitationWavelengthFromActiveTrace()
        {
            double excitationWavelength = 0.0;
            if ((Traces != null) && (Traces.ActiveTrace() != null) && (Traces.ActiveTrace().Spectrum != null))
            {
                excitationWavelength = Traces.ActiveTrace().Spectrum.ExcitationWavelengthRaman;
            }

            return excitationWavelength;
        }

        /// <summary>
        /// The difference form prints the X difference with useOwn set, so its decimals follow the
        /// difference itself, and the Y difference in the differentiated unit. The quotient form
        /// divides marker 2 by marker 1: positions 1000 and 1500 give 1.5, which gets 2 decimals
        /// and prints as 1.50.
        /// </summary>
        public string LineMarkerDiffText
        {
            get
            {
                if (ShowLineMarkerDifference)
                {
                    double diff = LineMarkerPosition(1) - LineMarkerPosition(0);
                    string excitationUnitText = "";
                    if ((null != _settings) && (_settings.Graph.SecondaryXAxisOption != 0) && (_settings.IsShowingSpectrum))
                    {
                        Unit secondaryXUnit = (Unit)_settings.Graph.SecondaryXAxisOption;

                        // Each position is converted first and the results are subtracted, because
                        // converting the difference directly would not give the same result when
                        // the conversion is not linear.
                        double secondaryXValue2 = secondaryXUnit.ConvertValueTo(LineMarkerPosition(1), XAxisUnit, GetExcitationWavelengthFromActiveTrace());
                        double secondaryXValue1 = secondaryXUnit.ConvertValueTo(LineMarkerPosition(0), XAxisUnit, GetExcitationWavelengthFromActiveTrace());
                        double secondaryDiffValue = secondaryXValue2 - secondaryXValue1;
                        string secondaryDiffText = FormatXValue(secondaryDiffValue, true, secondaryXUnit);
                        excitationUnitText = NewLine + "       " + secondaryDiffText;
                    }

                    return                        "2-1: " + FormatXValue(diff, true, XAxisUnit)
                                  + excitationUnitText
                                  + NewLine + "    " + FormatYValue(LineMarkerValue(1) - LineMarkerValue(0), true);
                }
                else
                {
                    double xRatio = LineMarkerPosition(1) / LineMarkerPosition(0);
                    double yRatio = LineMarkerValue(1) / LineMarkerValue(0);

                    int nDigitsX = NumberOfDigitsToUseForQuotient(xRatio);
                    int nDigitsY = NumberOfDigitsToUseForQuotient(yRatio);

                    return                        "2/1: " + xRatio.ToString(GetFormatString(nDigitsX), NumberFormat)
                                  + NewLine
                                  + yRatio.ToString(GetFormatString(nDigitsY), NumberFormat);
                }
            }
        }

        private string GetLevelMarkerText(int idx)
        {
            string markerName = GetLevelMarkerName(idx);
            // Passing the right-axis flag as showOtherAxis leaves the equivalent value off the
            // left line whenever the right axis value is printed as well.
            string text = FormatYAxisValue(LevelMarkerValue(PlotAxis.Left, idx), MainDisplay.GetDisplayedUnit(PlotAxis.Left), ShowYAxis[PlotAxis.Right]);

            if (ShowYAxis[PlotAxis.Right])
            {
                // Add equivalent percentage value to marker text
                string yIntVal2 = FormatYAxisValue(LevelMarkerValue(PlotAxis.Right, idx), MainDisplay.GetDisplayedUnit(PlotAxis.Right), ShowYAxis[PlotAxis.Left]);
                // The right-axis line is wrapped in parentheses and placed under the left value.
                return markerName + "Left: " + text + NewLine + "(Right: " + yIntVal2 + ")";
            }
            else
            {
                return markerName + text;
            }
        }

        /// <summary>
        /// The difference form subtracts marker 3 from marker 4 on the left axis and adds the
        /// right-axis difference when that axis is shown. The quotient uses the left axis only:
        /// values 2 and 5 give 2.5 and print as 4/3: 2.50.
        /// </summary>
        public string LevelMarkerDiffText
        {
            get
            {
                if (ShowLevelMarkerDifference)
                {
                    string text = "4-3: " + FormatYValue(LevelMarkerValue(PlotAxis.Left, 1) - LevelMarkerValue(PlotAxis.Left, 0), MainDisplay.GetDisplayedUnit(PlotAxis.Left), true);
                    if (ShowYAxis[PlotAxis.Right])
                    {
                        // Add equivalent percentage value to marker text
                        return text + NewLine + "  (" + FormatYValue(LevelMarkerValue(PlotAxis.Right, 1) - LevelMarkerValue(PlotAxis.Right, 0), MainDisplay.GetDisplayedUnit(PlotAxis.Right), true) + ")";
                    }
                    else
                    {
                        return text;
                    }
                }
                else
                {
                    double quotient = LevelMarkerValue(PlotAxis.Left, 1) / LevelMarkerValue(PlotAxis.Left, 0);
                    int nDigits = NumberOfDigitsToUseForQuotient(quotient);
                    return "4/3: " + quotient.ToString(GetFormatString(nDigits), NumberFormat);
                }
            }
        }

        /// <summary>
        /// Set once in the constructor and possibly null; every use of it checks for null first.
        /// </summary>
        private readonly SoftwareSettings _settings;

        /// <summary>
        /// Texts are notified only for marker types that have at least one enabled marker, after
        /// the units have been resynchronised.
        /// </summary>
        public virtual void OnTraceChange()
        {
            CheckIfModeHasChangedAndUpdateTrace();
            if (ShowLineMarker1 || ShowLineMarker2)
            {
                NotifyOfLineMarkerTextChanged();
            }

            if (ShowLevelMarker1 || ShowLevelMarker2)
            {
                NotifyOfLevelMarkerTextChanged();
            }
        }

        /// <summary>
        /// These names must match the text property names exactly, or bound views will not refresh.
        /// </summary>
        private void NotifyOfLineMarkerTextChanged()
        {
            NotifyPropertyChanged("LineMarker1Text");
            NotifyPropertyChanged("LineMarker2Text");
            NotifyPropertyChanged("LineMarkerDiffText");
        }

        private void NotifyOfLevelMarkerTextChanged()
        {
            NotifyPropertyChanged("LevelMarker3Text");
            NotifyPropertyChanged("LevelMarker4Text");
            NotifyPropertyChanged("LevelMarkerDiffText");
        }

        /// <summary>
        /// Both flags are notified because each one is derived from the same field.
        /// </summary>
        private void NotifyOfNumberOfDecimalsChanged()
        {
            NotifyPropertyChanged("AutoDetermineDecimals");
            NotifyPropertyChanged("FixedNumberOfDecimals");
        }

        /// <summary>
        /// The first mode the settings report wins, checked in the order spectrum, interferogram,
        /// raw interferogram, raw spectrum. With null settings or no matching mode, the units stay
        /// as they are. Assignments here raise no notifications.
        /// </summary>
        private void CheckIfModeHasChangedAndUpdateTrace()
        {
            if (_settings != null && _settings.IsShowingSpectrum)
            {
                if(XAxisUnit != _settings.SpectrumDisplay.XAxisUnit)
                {
                    XAxisUnit = _settings.SpectrumDisplay.XAxisUnit;
                }

                if (YAxisUnit != _settings.SpectrumDisplay.PrimaryYAxisUnit)
                {
                    YAxisUnit = _settings.SpectrumDisplay.PrimaryYAxisUnit;
                }
            }
            else if (_settings != null && _settings.IsShowingInterferogram)
            {
                if (XAxisUnit != _settings.InterferogramDisplay.XAxisUnit)
                {
                    XAxisUnit = _settings.InterferogramDisplay.XAxisUnit;
                }

                if (YAxisUnit != _settings.InterferogramDisplay.PrimaryYAxisUnit)
                {
                    YAxisUnit = _settings.InterferogramDisplay.PrimaryYAxisUnit;
                }
            }
            else if (_settings != null && _settings.IsShowingRawInterferogram)
            {
                if (XAxisUnit != _settings.RawInterferogramDisplay.XAxisUnit)
                {
                    XAxisUnit = _settings.RawInterferogramDisplay.XAxisUnit;
                }

                if (YAxisUnit != _settings.RawInterferogramDisplay.PrimaryYAxisUnit)
                {
                    YAxisUnit = _settings.RawInterferogramDisplay.PrimaryYAxisUnit;
                }
            }
            else if (_settings != null && _settings.IsShowingRawSpectrum)
            {
                if (XAxisUnit != _settings.RawSpectrumDisplay.XAxisUnit)
                {
                    XAxisUnit = _settings.RawSpectrumDisplay.XAxisUnit;
                }

                if (YAxisUnit != _settings.RawSpectrumDisplay.PrimaryYAxisUnit)
                {
                    YAxisUnit = _settings.RawSpectrumDisplay.PrimaryYAxisUnit;
                }
            }
        }
    }
}
