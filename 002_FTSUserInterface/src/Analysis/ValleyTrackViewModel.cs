/*
 * Shows the valleys found in a spectrum as a table, and lets the user zoom to, or place markers
 * on, the valley in the selected row. The Result setter only stores incoming results. A 300 ms
 * timer then notices a new result object, then builds and publishes the table under _tableLock on
 * the timer's thread, while ResizeTable rebuilds directly from the current result. Row commands
 * read the result's per-valley arrays at the selected row index. The timer runs from construction
 * until Dispose(true) stops it.
 */
using System;
using System.Timers;
using FTSUserInterface.Analysis.DataTable;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Formatting;

namespace FTSUserInterface.Analysis
{
    internal sealed class ValleyTrackViewModel : PeakValleyTrackViewModel, IDisposable
    {
        #region fields
        /// <summary>
        /// Latest result assigned through Result.
        /// </summary>
        private ValleyTrackData _result;
        /// <summary>
        /// The result that the last timer-built table came from; the timer compares it with _result
        /// to skip rebuilding an unchanged result.
        /// </summary>
        private ValleyTrackData _oldresult;
        private Timer timer;
        /// <summary>
        /// TryEnter on this lock lets a timer tick skip, instead of waiting behind a table build
        /// that is still running.
        /// </summary>
        private readonly object _tableLock = new object();
        #endregion

        internal ValleyTrackViewModel(IAnalysisTitleBar titleBar,
                                      IAnalysisThreshold thresholdOptions,
                                      IAnalysisRangeController rangeOptions,
                                      SoftwareSettings settings) :
            base(titleBar, thresholdOptions, rangeOptions, settings)
        {
            _resultController = new ValleyTrackResultController();
            // With no synchronizing object set, System.Timers.Timer raises Elapsed on a
            // thread-pool thread, and this timer does so every 300 ms; the handler therefore
            // guards its work with a lock.
            timer = new Timer(300);
            timer.Elapsed += OnTimedEvent;
            timer.Start();
        }

        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            // A tick does nothing until a result exists that differs from the one last built.
            if (_result != null && _oldresult != _result && System.Threading.Monitor.TryEnter(_tableLock))
            {
                try
                {
                    // The snapshot, the table built from it and its publication all happen under
                    // the lock; a tick that finds a build still running skips, so a result
                    // assigned meanwhile is picked up on the next tick.
                    _oldresult = _result;
                    UpdateResult(_resultController.GenerateTable(_oldresult));
                }
                finally
                {
                    System.Threading.Monitor.Exit(_tableLock);
                }
            }
        }

        #region properties
        public override string AnalysisTitle
            => "Valley track of Spectrum ";

        public static string MinPeakHeightName
        {
            get
            {
                return "Min Valley Depth [dB]";
            }
        }

        public override IAnalysisResult Result
        {
            get => _result;
            set
            {
                ValleyTrackData resultTyped = value as ValleyTrackData;
                // A null value throws ArgumentNullException and a value of another type throws
                // ArgumentException, so _result never becomes null again once set.
                if (value == null)
                    throw new ArgumentNullException(nameof(value), "Cannot set the result to null in valley track analysis. ");
                if (resultTyped == null)
                    throw new ArgumentException("Invalid type of analysis result passed to valley track analysis.", nameof(value));

                // The user's choice of showing position lines and points carries over from the
                // previous result to each new one.
                if (_result != null)
                {
                    resultTyped.DisplayPositionLines = _result.DisplayPositionLines;
                    resultTyped.DisplayPositionPoints = _result.DisplayPositionPoints;
                }

                _result = resultTyped;
                TraceAnalysisResult = _result;
            }
        }
        #endregion

        #region member functions
        
        public override void UpdateResult() => base.UpdateResult();

        /// <summary>
        /// Rebuilds at once from the current result, without taking _tableLock and without updating
        /// _oldresult.
        /// </summary>
        public override void ResizeTable()
        {
            if (_result != null)
            {
                UpdateResult(_resultController.GenerateTable(_result));
            }
        }

        protected override string GetWarningForUser()
        {
            if (_result == null)
                return string.Empty;
            if (!string.IsNullOrEmpty(_result.ErrorMessage))
                return _result.ErrorMessage;
            return base.GetWarningForUser();
        }

        protected override void SetDisplayPeakPoints(bool value)
        {
            _result.DisplayPositionPoints = value;
        }

        protected override void SetDisplayPeakLines(bool value)
        {
            _result.DisplayPositionLines = value;
        }

        protected override bool CanDisplayItemAtSelectedRow()
        {
            return CanAddFixedMarkerToPositionOfSelectedRow();
        }

        protected override void DisplayItemAtSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            // Zooms to the selected valley. The x range spans two widths on either side of the
            // minimum, and the y range extends 10% of the depth above the baseline and below the
            // minimum. For example, a minimum at 1550 with width 0.2 gives 1549.6 to 1550.4, and a
            // baseline of -10 with a minimum of -30 gives diff 20, top -8 and bottom -32.
            double start = _result.minimumLocation[index] - 2 * _result.Width[index];
            double end = _result.minimumLocation[index] + 2 * _result.Width[index];
            double diff = _result.baselineLevel[index] - _result.minimumLevel[index];
            double topLevel = _result.baselineLevel[index] + 0.1 * diff;
            double bottomLevel = _result.minimumLevel[index] - 0.1 * diff;
            MainDisplay.SetDisplayRange(_result.analyzedTrace.axis, new DisplayRange(start, end, bottomLevel, topLevel));
            MainDisplay.UpdateGraph(false, false);
        }

        protected override bool CanAddFixedMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            // Valid rows are 0 to Number - 1. The zoom and both marker commands rely on this
            // check.
            return (_result != null) &&
                index >= 0 &&
                index < _result.Number;
        }

        protected override void AddFixedMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            MainDisplay.AddFixedMarker(_result.minimumLocation[index], _result.xAxisUnit, (int)_result.analyzedTrace.index);
        }

        protected override bool CanAddMovableMarkerToPositionOfSelectedRow()
            => CanAddFixedMarkerToPositionOfSelectedRow();

        protected override void AddMovableMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            // All four markers are enabled before their positions are written: the line markers go
            // to the minimum location and RightPt, and the level markers go to the baseline and
            // minimum levels.
            MainDisplay.EnableLineMarker(0, true);
            MainDisplay.EnableLineMarker(1, true);
            MainDisplay.EnableLevelMarker(0, true);
            MainDisplay.EnableLevelMarker(1, true);
            MainDisplay.LineMarkers().GetMarker(0).Position = _result.minimumLocation[index];
            MainDisplay.LineMarkers().GetMarker(1).Position = _result.RightPt[index];
            MainDisplay.LevelMarkers().GetMarker(0).Position = _result.baselineLevel[index];
            MainDisplay.LevelMarkers().GetMarker(1).Position = _result.minimumLevel[index];
        }
        #endregion

        #region Dispose

        ~ValleyTrackViewModel()
        {
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The timer is stopped and released only on explicit disposal; the finalizer passes
            // false and leaves it alone.
            if (disposing && timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }

        #endregion

        public override int NrOfActiveColumsInResultController() => _resultController.NrOfActiveColums;

        public override void UpdateResultWithChannel(int channelIndex)
        {
            throw new NotSupportedException();
        }
    }
}
