/*
 * Keeps the latest peak-track result and shows it as a table, row actions and markers on the main
 * display. A 300 ms timer checks on a thread-pool thread whether Result now holds a different
 * object. If it does, the timer builds a table from that object and passes it to UpdateResult.
 * Setting Result checks the type, carries the display-line and display-point flags over from the
 * previous result, and mirrors the result into TraceAnalysisResult. The row commands index the
 * result's parallel arrays with the selected row to zoom the display or place markers, and
 * Dispose(true) stops and releases the timer.
 */
using FTSUserInterface.Analysis.DataTable;
using System;
using System.Linq;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;

namespace FTSUserInterface.Analysis
{
    internal sealed class PeakTrackViewModel : PeakValleyTrackViewModel, IDisposable
    {
        /// <summary>
        /// _result is the result last assigned through Result; _oldresult is the one the timer last
        /// turned into a table, and the two are compared by reference only.
        /// </summary>
        private PeakTrackData _result = null;
        private PeakTrackData _oldresult = null;
        private System.Timers.Timer timer;
        /// <summary>
        /// Taken with TryEnter in OnTimedEvent, so a tick that overlaps a running table build
        /// returns at once instead of waiting.
        /// </summary>
        private readonly object _tableLock = new object();

        internal PeakTrackViewModel(IAnalysisTitleBar titleBar, IAnalysisThreshold thresholdOptions, IAnalysisRangeController rangeOptions, RalleLin.SoftwareSettings settings) : base(titleBar, thresholdOptions, rangeOptions, settings)
        {
            _resultController = new PeakTrackResultController();
            // AutoReset defaults to true, so Elapsed fires every 300 ms on a thread-pool thread
            // until Dispose(true) stops it.
            timer = new System.Timers.Timer(300);
            timer.Elapsed += OnTimedEvent;
            timer.Start();

        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // The check is by reference: assigning a new PeakTrackData, even one with identical
            // contents, triggers one rebuild, while changes made inside the current object do not.
            if (_result != null && _oldresult != _result && System.Threading.Monitor.TryEnter(_tableLock))
            {
                try
                {
                    // The snapshot, the table built from it and its publication all happen under
                    // the lock; a tick that finds a build still running skips, so a result
                    // assigned during generation waits for the next tick and an older table can
                    // never replace a newer one.
                    _oldresult = _result;
                    UpdateResult(_resultController.GenerateTable(_oldresult));
                }
                finally
                {
                    System.Threading.Monitor.Exit(_tableLock);
                }
            }

        }
        #region IAnalysisViewModel

        public override string AnalysisTitle
        {
            get
            {
                // The trailing space matters because PrintDisplay appends AnalysisLetter directly
                // to this title.
                return "Peak track of Spectrum ";
            }
        }

        public static string MinPeakHeightName
        {
            get
            {
                return "Min Peak Height [dB]";
            }
        }

        public override IAnalysisResult Result
        {
            get
            {
                return _result;
            }

            set
            {
                // Because the cast is done with 'as', a null result can mean either a null value
                // or a wrong type, so value itself is tested first to pick the right exception.
                PeakTrackData result = value as PeakTrackData;
                if (value == null)
                {
                    throw new System.ArgumentNullException("value", "Cannot set the result to null in the Peak Track analysis. ");
                }
                else if (result == null)
                {
                    throw new System.ArgumentException("Invalid type of analysis result passed to the Peak Track analysis.", "value");
                }
                else
                {
                    // The very first result keeps its own flags; every later one inherits the
                    // flags from the result it replaces.
                    if (_result != null)
                    {
                        // copy display settings from _result to new result
                        result.DisplayPositionLines = _result.DisplayPositionLines;
                        result.DisplayPositionPoints = _result.DisplayPositionPoints;
                    }
                    _result = result;
                    // The base class's trace-visibility handlers compare event indices against
                    // TraceAnalysisResult.analyzedTrace.index, so it must follow _result.
                    TraceAnalysisResult = _result;
                }
            }
        }

        public override void UpdateResult()
        {
            base.UpdateResult();
        }

        public override void ResizeTable()
        {
            if (_result != null)
            {
                // This builds the table synchronously on the caller's thread and does not update
                // _oldresult, so the next timer tick still compares against the previous snapshot.
                UpdateResult(_resultController.GenerateTable(_result));
            }
        }

        #endregion

        #region PeakValleyTrackViewModel

        protected override string GetWarningForUser()
        {
            // With no result there is nothing to warn about; a non-empty error message on the
            // result takes precedence over the base class warning.
            if (_result == null)
            {
                return string.Empty;
            }
            else if (!string.IsNullOrEmpty(_result.ErrorMessage))
            {
                return _result.ErrorMessage;
            }
            else return base.GetWarningForUser();
        }

        protected override void SetDisplayPeakPoints(bool value)
        {
            // These dereference _result, so a result must have been assigned before the display
            // flags are toggled.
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
            // Zooms to two FWHM on each side and 10% of the peak height above and below. Example:
            // centroid 1550, FWHM 0.2 gives x from 1549.6 to 1550.4; peak -10 and baseline -50
            // give dif 40, so y runs from -54 to -6.
            double dataLeftBound = _result.centroidPosition[index] - 2 * _result.FWHM[index];
            double dataRightBound = _result.centroidPosition[index] + 2 * _result.FWHM[index];
            double dif = _result.peakLevel[index] - _result.baselineLevel[index];
            double dataTopBound = _result.peakLevel[index] + 0.10 * dif;
            double dataBottomBound = _result.baselineLevel[index] - 0.10 * dif;
            MainDisplay.SetDisplayRange(_result.analyzedTrace.axis, new DisplayRange(dataLeftBound, dataRightBound, dataBottomBound, dataTopBound));
            MainDisplay.UpdateGraph(false, false);
        }

        protected override bool CanAddFixedMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            // This range check is the guard for all three row actions, since each of them indexes
            // the result arrays with the selected row directly.
            return (_result != null && 0 <= index && index < _result.Number);
        }

        protected override void AddFixedMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            // The marker is tied to the analysed trace through its index, cast to int for
            // AddFixedMarker.
            MainDisplay.AddFixedMarker(_result.centroidPosition[index], _result.xAxisUnit, (int)_result.analyzedTrace.index);
        }

        protected override bool CanAddMovableMarkerToPositionOfSelectedRow()
        {
            return CanAddFixedMarkerToPositionOfSelectedRow();
        }

        protected override void AddMovableMarkerToPositionOfSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            MainDisplay.EnableLineMarker(0, true);
            MainDisplay.EnableLineMarker(1, true);
            MainDisplay.EnableLevelMarker(0, true);
            MainDisplay.EnableLevelMarker(1, true);
            MainDisplay.LineMarkers().GetMarker(0).Position = _result.centroidPosition[index];
            // Line marker 0 marks the centroid and line marker 1 marks the peak's RightPt; level
            // marker 0 is at the peak level and level marker 1 is offset below it by the minimum
            // peak height.
            MainDisplay.LineMarkers().GetMarker(1).Position = _result.RightPt[index];
            MainDisplay.LevelMarkers().GetMarker(0).Position = _result.peakLevel[index];
            double y_location = 0.0;
            // for linear y-axis
            if (_result.yAxisUnit.IsLinear())
            {
                // For a linear axis the peak level is divided by the minimum peak height after it
                // has been converted with MilliWatt.dBmTomW, rather than having the height
                // subtracted.
                y_location = _result.peakLevel[index] / MilliWatt.dBmTomW(_result.minPeakHeight_dB);
            }
            // dBm and dBm/nm
            else if (_result.yAxisUnit == (long)Unit.dBm || _result.yAxisUnit == (long)Unit.dBmNorm)
            {
                // In dBm units the height is subtracted directly: peak -10 and minimum height 3
                // put marker 1 at -13.
                y_location = _result.peakLevel[index] - _result.minPeakHeight_dB;
            }
            // dBc/nm
            else
            {
                // For every other logarithmic unit only a tenth of the height is subtracted: peak
                // -10 and minimum height 3 give -10.3.
                y_location = _result.peakLevel[index] - 0.1 * _result.minPeakHeight_dB;
            }
            MainDisplay.LevelMarkers().GetMarker(1).Position = y_location;
        }

        ~PeakTrackViewModel()
        {

            // The finalizer path passes false, so the timer is left alone there.
            this.Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (timer != null)
                {
                    // The timer is stopped before it is disposed, and the field is nulled so that
                    // a second Dispose(true) skips this block.
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        #endregion
        public override int NrOfActiveColumsInResultController()
        {
            return _resultController.NrOfActiveColums;
        }

        public override void UpdateResultWithChannel(int channelIndex)
        {
        }
    }
}
