/*
 * Drives the fixed-marker table. It holds the current FixedMarkerData, rebuilds the table through
 * a FixedMarkerResultController, and turns row commands and cell edits into changes on the markers
 * and the main display. Setting Result only stores the data. A timer started in the constructor
 * fires every 300 ms on a thread-pool thread, and when a different result object has been set it
 * generates and publishes a new table under _tableLock. A cell edit converts the typed position
 * from the display prefix into the marker's unit, moves the marker and requests an asynchronous
 * update. Dispose stops and releases the timer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using RalleLin;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    internal sealed class FixedMarkerViewModel : DataTableAnalysisViewModelBase
    {
        internal FixedMarkerViewModel(IAnalysisTitleBar titleBar, SoftwareSettings settings)
            : base(titleBar, settings, true, true)
        {
            SelectedItemInTable = null;
            TitleBar.TraceLabelVisibility = Visibility.Collapsed;
            // The controller builds the tables and holds the column choice edited in
            // SelectColumnsWindow. OnCellEditEnding casts it back to this type to read the prefix
            // factor.
            _resultController = new FTSUserInterface.Analysis.DataTable.FixedMarkerResultController();


            // System.Timers.Timer raises Elapsed on thread-pool threads and repeats every 300 ms
            // until it is stopped.
            timer = new System.Timers.Timer(300);
            timer.Elapsed += OnTimedEvent;
            timer.Start();

        }


        private FixedMarkerData _result;

        private FixedMarkerData _oldresult;

        private System.Timers.Timer timer;
        private readonly object _tableLock = new object();
        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // This is a reference comparison, so only a newly assigned result object triggers a
            // rebuild. In-place changes such as Move or Remove on the same object do not pass this
            // test.
            if (_result != null && _oldresult != _result && System.Threading.Monitor.TryEnter(_tableLock))
            {
                try
                {
                    // Runs on a timer thread, not the UI thread. The snapshot, the table built
                    // from it and its publication all happen under the lock; a tick that finds a
                    // build still running skips.
                    _oldresult = _result;
                    UpdateResult(_resultController.GenerateTable(_oldresult));
                }
                finally
                {
                    System.Threading.Monitor.Exit(_tableLock);
                }
            }
        }

        protected override Visibility TraceLabelLetterVisibility => Visibility.Collapsed;

        public ICommand SelectColumns => new RelayCommand(LetUserSelectColumns);

        /// <summary>
        /// Both commands share one can-execute check, so removing is enabled exactly when showing
        /// is.
        /// </summary>
        public ICommand DisplayItemOfSelectedRow => new RelayCommand(DisplayItemAtSelectedRow, CanDisplayItemAtSelectedRow);

        public ICommand RemoveItemOfSelectedRow => new RelayCommand(RemoveItemAtSelectedRow, CanDisplayItemAtSelectedRow);

        public override string AnalysisTitle => "Fixed Markers";

        protected override void OnSpectrumTraceVisibilityChanged(object sender, RalleLin.Data.TraceUpdateEventArgs e)
        {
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
        }

        public override IAnalysisResult Result
        {
            get
            {
                return _result;
            }

            set
            {
                // The null check comes before the type check, so null gets ArgumentNullException
                // rather than ArgumentException.
                var resultCasted = value as FixedMarkerData;

                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set the result to null in peak track analysis. ");
                }
                if (resultCasted == null)
                {
                    throw new ArgumentException("Invalid type of analysis result passed to peak track analysis.", "value");
                }

                _result = resultCasted;
            }
        }

        public override void UpdateOptions()
        {

        }

        /// <summary>
        /// The order is options, then display values, then title bar.
        /// </summary>
        public override void UpdateResult()
        {

            // update options with current values
            UpdateOptions();


            // update results from _result
            UpdateDisplay();

            // update title bar
            UpdateTitleBar();

        }

        public override void UpdateResultWithChannel(int channelIndex)
        {
            throw new NotImplementedException();
        }

        protected override string GetWarningForUser()
        {
            return string.Empty;
        }

        protected override void ShowSettings()
        {
            LetUserSelectColumns();
        }

        private void LetUserSelectColumns()
        {
            var selectColumnsWindow = new SelectColumnsWindow(_resultController);
            var viewIsFinished = selectColumnsWindow.ShowDialog();

            // Only an accepted dialog (true) rebuilds. Cancel or close (false or null) leaves the
            // table as it is.
            if (viewIsFinished.HasValue && viewIsFinished.Value)
            {
                UpdateResult();
            }
        }

        public void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            int selectedRow = IndexOfCurrentlySelectedRow();
            // Commas become dots, so "1,5" and "1.5" both parse with the invariant culture. Text
            // like "1.000,5" becomes "1.000.5" and fails.
            string value = (e.EditingElement as TextBox).Text.Replace(',', '.');

            double res;

            if (double.TryParse(value, System.Globalization.NumberStyles.Float, 
                System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out res))
            {
                // Inputs from the GUI are assumed to be in the preferred unit
                PhysicalValue oldPosition = _result.GetMarker(selectedRow).Position;
                // The displayed value is divided by the prefix factor to get back to the marker's
                // stored unit. For example, with a factor of 1000, a typed 1500 is stored as 1.5,
                // and the unit is kept from the old position.
                double factor = (_resultController as Analysis.DataTable.FixedMarkerResultController).PrefixFactorOfPosition();
                res /= factor;
                PhysicalValue newPosition = new PhysicalValue(res, oldPosition.unit);
                _result.Move(selectedRow, newPosition);

                // Move changes the same result object, so the timer's reference check will not
                // rebuild. A refresh is requested from the options controller instead.
                Options.Controller.UpdateAsynchronously();

            }
            else
            {
                // Cancelling keeps the cell in edit mode when the text does not parse, for example
                // "abc".
                e.Cancel = true;
            }
        }

        private bool CanDisplayItemAtSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            // The index must lie inside the marker count. With no selection the index is below
            // zero, so both row commands are disabled.
            return _result != null && index >= 0 && index < _result.Number;
        }

        private void DisplayItemAtSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            FixedMarker selectedMarker = _result.GetMarker(index);

            DisplayRange currentDisplayRange = MainDisplay.GetDisplayRange(selectedMarker.Axis);
            DisplayRange absoluteDisplayRange = MainDisplay.GetFullDisplayRange(selectedMarker.Axis);

            XAxisRange current = new XAxisRange(currentDisplayRange.XMin, currentDisplayRange.XMax, MainDisplay.GetXAxisUnit());
            // This keeps the current zoom width and centres it on the marker. For example, with a
            // view of 100–200 and a marker at 180, the new range is 130–230.
            XAxisRange newRange = new XAxisRange(selectedMarker.Position.value - current.Width * 0.5, selectedMarker.Position.value + current.Width * 0.5, MainDisplay.GetXAxisUnit());

            if (newRange.High <= absoluteDisplayRange.XMax && newRange.Low >= absoluteDisplayRange.XMin)
            {
                MainDisplay.SetDisplayRange(selectedMarker.Axis, new DisplayRange(newRange.Low, newRange.High, currentDisplayRange.YMin, currentDisplayRange.YMax));
            }
            else
            {
                // if the wanted range is not fully available, use the maximal symmetric one
                double availableWidth = Math.Max(0.001,
                                                 Math.Min(absoluteDisplayRange.XMax - selectedMarker.Position.value, selectedMarker.Position.value - absoluteDisplayRange.XMin));

                double min = selectedMarker.Position.value - availableWidth;
                double max = selectedMarker.Position.value + availableWidth;

                MainDisplay.SetDisplayRange(selectedMarker.Axis, new DisplayRange(min, max, currentDisplayRange.YMin, currentDisplayRange.YMax));
            }
            // Both branches keep the current y range and change only x.
            MainDisplay.UpdateGraph(false, false);
        }

        private void RemoveItemAtSelectedRow()
        {
            int index = IndexOfCurrentlySelectedRow();
            _result.Remove(index);
            // The timer does not react to the in-place Remove, so the table is rebuilt here
            // directly.
            UpdateResult(_resultController.GenerateTable(_result));
            UpdateDisplay();
        }

        /// <summary>
        /// Closing the analysis disposes this view model; the timer is stopped and released with
        /// it. Opening the analysis again builds a new view model with its own timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The base is disposed first. Setting the field to null makes a second Dispose skip
            // the timer.
            if (disposing && timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }
    }
}
