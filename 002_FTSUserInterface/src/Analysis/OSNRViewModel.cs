/*
 * Shows OSNR analysis results and rebuilds the result table on a 300 ms System.Timers.Timer
 * instead of on each result assignment. Setting Result only stores the new OSNRData and carries
 * over the line and point display switches. A timer tick that finds a result not yet tabled hands
 * it to the OSNR result controller and publishes the table through the base class's UpdateResult,
 * while ResizeTable builds the table at once. Row-based actions zoom the display or place markers
 * at the selected peak and share one bounds check. Dispose(true) stops the timer.
 */
using System;
using System.Timers;
using FTSUserInterface.Analysis.DataTable;
using RalleLin;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// ViewModel for performing OSNR analysis.
    /// </summary>
    internal sealed class OSNRViewModel : PeakValleyTrackViewModel, IDisposable
    {
        private OSNRData _result;

        /// <summary>
        /// The result the last table was built from. The timer compares it with _result to decide
        /// whether a rebuild is due.
        /// </summary>
        private OSNRData _oldresult;

        // timer is used every 300 msseconds to create the table
        private Timer timer;
        /// <summary>
        /// Held for the whole table build. System.Timers.Timer raises ticks on thread-pool threads,
        /// and the lock keeps overlapping ticks from building in parallel.
        /// </summary>
        private readonly object _tableLock = new object();

        /// <summary>
        /// init
        /// </summary>
        internal OSNRViewModel(IAnalysisTitleBar titleBar, IAnalysisThreshold thresholdOptions,
            IAnalysisRangeController rangeOptions, SoftwareSettings settings)
            : base(titleBar, thresholdOptions, rangeOptions, settings)
        {
            _resultController = new OSNRResultController();
            // The timer starts here and keeps ticking until Dispose(true) stops it.
            timer = new Timer(300);
            timer.Elapsed += OnTimedEvent;
            timer.Start();
        }

        /// <summary>
        /// set the result in the resultcontroller
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (_result != null && _oldresult != _result && System.Threading.Monitor.TryEnter(_tableLock))
            {
                try
                {
                    // The snapshot, the table built from it and its publication all happen under
                    // the lock; a tick that finds a build still running skips, so a result set in
                    // the meantime waits for the next tick.
                    _oldresult = _result;
                    UpdateResult(_resultController.GenerateTable(_oldresult));
                }
                finally
                {
                    System.Threading.Monitor.Exit(_tableLock);
                }
            }
        }

        public override string AnalysisTitle
        {
            get { return "OSNR of Spectrum "; }
        }

        public override IAnalysisResult Result
        {
            get { return _result; }
            set
            {
                // The value is cast before the checks, so null and wrong-type input raise
                // different exceptions: ArgumentNullException for null, ArgumentException for any
                // other type.
                OSNRData analysisResult = value as OSNRData;
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set the result to null in OSNR analysis. ");
                }
                if (analysisResult == null)
                {
                    throw new ArgumentException("Invalid type of analysis result passed to OSNR analysis.", "value");
                }
                // The previous result's line and point display switches are copied to the new one,
                // so a fresh measurement keeps what the user toggled. No table is built here; the
                // next timer tick picks the new result up.
                if (_result != null)
                {
                    analysisResult.DisplayPositionLines = _result.DisplayPositionLines;
                    analysisResult.DisplayPositionPoints = _result.DisplayPositionPoints;
                }
                _result = analysisResult;
                TraceAnalysisResult = _result;
            }
        }

        public override void UpdateResult()
        {
            base.UpdateResult();
        }

        public override void UpdateResultWithChannel(int channelIndex)
        {
            throw new NotSupportedException();
        }

        public override void ResizeTable()
        {
            // Builds the table synchronously from the current result rather than waiting for a
            // tick. With no result it does nothing.
            if (_result != null)
                UpdateResult(_resultController.GenerateTable(_result));
        }

        protected override string GetWarningForUser()
        {
            if (_result == null)
            {
                return string.Empty;
            }
            // The result's own error message takes precedence over the base class warning.
            if (!string.IsNullOrEmpty(_result.ErrorMessage))
            {
                return _result.ErrorMessage;
            }
            return base.GetWarningForUser();
        }

        protected override void SetDisplayPeakPoints(bool value)
        {
            // Writes to the current result, so a result must have been set before these display
            // switches are used.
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
            // Zooms to the selected peak. The x range spans two widths either side of the
            // position, and the y range spans the power-to-noise gap plus a tenth of it above and
            // below. Example: position 1550, width 0.1, power -10 and noise -40 give x 1549.8 to
            // 1550.2 and y -43 to -7.
            double xMin = _result.Position[index] - 2 * _result.Width[index];
            double xMax = _result.Position[index] + 2 * _result.Width[index];

            // Power and noise go through the trace's y-axis unit ConvertValueTo with a PowerdBm
            // target before the range is built.
            double power = _result.analyzedTrace.yAxisUnit.ConvertValueTo(_result.Power_dBm[index], new PowerdBm(), Double.MaxValue);
            double noise = _result.analyzedTrace.yAxisUnit.ConvertValueTo(_result.Noise_dBm[index], new PowerdBm(), Double.MaxValue);
            double scaling = power - noise;
            double upper = power + 0.1 * scaling;
            double lower = noise - 0.1 * scaling;

            MainDisplay.SetDisplayRange(_result.analyzedTrace.axis, new DisplayRange(xMin, xMax, lower, upper));
            MainDisplay.UpdateGraph(false, false);
        }

        protected override bool CanAddFixedMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            // Shared by the zoom and both marker actions. Those methods index the result arrays
            // directly, so they rely on this check that a result exists and the selected row lies
            // in 0 to Number - 1.
            return (_result != null) && (index >= 0) && (index < _result.Number);
        }

        protected override void AddFixedMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            MainDisplay.AddFixedMarker(_result.Position[index], _result.xAxisUnit, (int)_result.analyzedTrace.index);
        }

        protected override bool CanAddMovableMarkerToPositionOfSelectedRow()
        {
            return CanAddFixedMarkerToPositionOfSelectedRow();
        }

        /// <summary>
        /// Sets the line markers to the peak position and its right point, and the level markers to the peak power and the noise level
        /// </summary>
        protected override void AddMovableMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();

            MainDisplay.EnableLineMarker(0, true);
            MainDisplay.EnableLineMarker(1, true);
            MainDisplay.EnableLevelMarker(0, true);
            MainDisplay.EnableLevelMarker(1, true);

            // Line and level markers 0 and 1 are taken over, and whatever positions they held are
            // overwritten.
            MainDisplay.LineMarkers().GetMarker(0).Position = _result.Position[index];
            MainDisplay.LineMarkers().GetMarker(1).Position = _result.RightPt[index];

            double power = _result.analyzedTrace.yAxisUnit.ConvertValueTo(_result.Power_dBm[index], new PowerdBm(), Double.MaxValue);
            MainDisplay.LevelMarkers().GetMarker(0).Position = power;
            double noise = _result.analyzedTrace.yAxisUnit.ConvertValueTo(_result.Noise_dBm[index], new PowerdBm(), Double.MaxValue);
            MainDisplay.LevelMarkers().GetMarker(1).Position = noise;
        }

        ~OSNRViewModel()
        {
            // The finalizer path passes false, so the timer is not touched there.
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Stopping before disposing ends the ticks. Nulling the field makes a second Dispose
            // call skip this block.
            if (disposing)
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public override int NrOfActiveColumsInResultController()
        {
            return _resultController.NrOfActiveColums;
        }
    }
}
