/*
 * Writes a reference fit's outcome into a trace collection it does not create, in a fixed layout:
 * the measured spectrum at index 0, the fitted polynomial at index 1, and each scaled reference
 * from index 2 upward. Display stores the result, resets every trace, then fills the slots in that
 * order. ShowPolynomial only toggles whether slot 1 is visible, and its value carries over from
 * one fit to the next. The reference fit window listens to this object's property-change
 * notifications to redraw its graph.
 */
using FTSUserInterface.Controllers;
using FTSUserInterface.Controllers.FileIO;
using System;
using RalleLin;
using RalleLin.Data;
using RalleLin.Spectroscopy.Fit;

namespace FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit
{
    /// <summary>
    /// Displays the result of a reference fit with a predetermined arrangement displayed in 
    /// a trace collection. All traces in the collection are cleared when a new result is displayed.
    /// </summary>
    sealed class FitResultDisplay : NotifyPropertyChangeBase
    {
        /// <summary>
        /// The collection is kept for the object's lifetime and every later call writes into it, so
        /// a null one is refused up front.
        /// </summary>
        public FitResultDisplay(ITraceCollection traces)
        {
            if (traces == null)
            {
                throw new ArgumentNullException("traces", "Cannot display the fit result if the trace collection is null");
            }

            _fitResultTraces = traces;
        }

        public bool ShowPolynomial
        {
            get { return _showPolynomial; }
            set
            {
                if (_showPolynomial != value)
                {
                    _showPolynomial = value;
                    // Before any fit, or when the last fit had no polynomial, this does nothing;
                    // the flag is still stored and applied by the next Display.
                    ShowPolynomialTrace();
                    NotifyPropertyChanged("ShowPolynomial");
                }
            }
        }

        public bool ExistsPolynomial
        {
            get { return _lastResult != null && _lastResult.Polynomial != null; }
        }

        public void Display(FitResult result, TraceDataWithArray measuredSpectrum)
        {
            // Stored first because ExistsPolynomial, ShowPolynomialTrace and ShowReferences all
            // read it; ShowReferences calls a method on it, so result is expected to be non-null.
            _lastResult = result;

            // Resetting first means traces left over from an earlier fit with more references end
            // up empty but shown, and every colour returns to its index default.
            ClearAllTraces();
            ShowMeasuredTrace(measuredSpectrum);
            ShowPolynomialTrace();
            ShowReferences();

            NotifyPropertyChanged("ExistsPolynomial");
        }

        private void ClearAllTraces()
        {
            foreach (ITrace trace in _fitResultTraces.AllTraces())
            {
                trace.Clear(false);
                trace.SetToFix();
                trace.Show = true;
                trace.Axis = PlotAxis.Left;
                trace.Color = ColorController.DefaultTraceColor((uint)trace.Index);
            }
        }

        private void ShowMeasuredTrace(TraceDataWithArray measuredSpectrum)
        {
            _fitResultTraces.SetData(IndexOfMeasuredTrace, measuredSpectrum);
            ITrace trace = _fitResultTraces.GetTrace(IndexOfMeasuredTrace);
            trace.Name = "Measured";
            trace.Show = true;
        }

        private void ShowPolynomialTrace()
        {
            if (!ExistsPolynomial)
            {
                return;
            }

            _fitResultTraces.SetData(IndexOfPolynomialTrace, _lastResult.Polynomial);

            var polyTrace = _fitResultTraces.GetTrace(IndexOfPolynomialTrace);
            polyTrace.Name = "Polynomial";
            // Follows the toggle rather than the Show = true set in ClearAllTraces, so the
            // polynomial stays hidden until ShowPolynomial is set to true.
            polyTrace.Show = ShowPolynomial;
        }

        private void ShowReferences()
        {
            // Starts after the measured and polynomial slots; for example, three scaled references
            // land in traces 2, 3 and 4, even when no polynomial was fitted.
            uint i = 2;
            var listscaledReference = _lastResult.GetScaledReferences();
            foreach (ISpectrum scaledReference in listscaledReference)
            {
                Trace refTrace = new Trace(TraceDataWithArray.Wrap(scaledReference));
                _fitResultTraces.SetData(i, refTrace);
                ITrace resultTrace = _fitResultTraces.GetTrace(i);
                resultTrace.Name = refTrace.Name;
                resultTrace.Show = true;
                i++;
            }
        }

        /// <summary>
        /// Saves the fit result traces to file
        /// </summary>
        public void SaveSpectra()
        {
            SaveTraceController saveTraceController = new SaveTraceController(DisplayView.Spectrum);
            saveTraceController.Save(_fitResultTraces);
        }

        private ITraceCollection _fitResultTraces;
        private FitResult _lastResult;
        private bool _showPolynomial;
        
        private const int IndexOfMeasuredTrace = 0;
        private const int IndexOfPolynomialTrace = 1;
    }
}
