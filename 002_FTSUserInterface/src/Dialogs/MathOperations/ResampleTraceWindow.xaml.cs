/*
 * Lets the user resample one array-backed trace in place, in one of three ways: by a scale factor,
 * by keeping every n-th point from a start index, or onto the points of another trace. The view
 * model checks the trace index and the array data, builds the template list and exposes three
 * radio-style booleans derived from ResamplingType. ResamplingFactor and FinalSpectrumLength are
 * kept consistent with the current spectrum length. On OK, RunResampling builds the matching
 * operation with the active trace as both input and output, pushes an undo entry, runs it and then
 * asks the GUI to reload and redraw the trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using RalleLin;
using RalleLin.TraceMath; // for the math operation
using RalleLin.Data;

namespace FTSUserInterface.Dialogs.MathOperations
{
  /// <summary>
  /// Interaction logic for ResampleTraceWindow.xaml
  /// </summary>
  public partial class ResampleTraceWindow : Window
  {
    private readonly ResampleTraceWindowViewModel _viewModel;

    public ResampleTraceWindow(ResampleTraceWindowViewModel viewModel) {
      if (viewModel == null) {
        throw new ArgumentNullException("viewModel", "The view model must not be null when displaying a resample trace window.");
      }

      _viewModel = viewModel;

      InitializeComponent();

      this.DataContext = _viewModel;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e) {
      // The window closes even when RunResampling returns early because no template trace is
      // selected.
      _viewModel.RunResampling();
      Close();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) {
      Close();
    }
  }

  /// <summary>
  /// The one who runs the resampling
  /// </summary>
  public class ResampleTraceWindowViewModel : NotifyPropertyChangeBase {
    #region Private instance variables

    private TraceDataWithArray _data;
    private ITrace _activeTrace;
    private ITraceCollection _traces;

    private ITraceLoadInterface _gui;

    #endregion // Private instance variables

    #region Construction

    public ResampleTraceWindowViewModel(ITraceCollection traces, int traceToResample, ITraceLoadInterface gui) {
      if (traces == null) {
        throw new ArgumentNullException("traces", "Cannot resample a trace if no traces are given.");
      }

      // Checked against the trace count before GetTrace is called with it.
      if (traceToResample < 0 || traceToResample >= traces.Number) {
        throw new ArgumentException("Cannot resample the trace, the index is invalid", "traceToResample");
      }

      _gui = gui;
      _traces = traces;
      _activeTrace = traces.GetTrace(traceToResample);
      // The as-cast yields null for non-array data, which is rejected just below; the length of
      // this spectrum drives the factor/length conversions.
      _data = traces.GetTrace(traceToResample).data as TraceDataWithArray;

      if (_data == null) {
        throw new ArgumentException("Cannot resample a trace which is not an array.", "traceToResample");
      }

      this.ExplanationString = "Resample the contents of Trace " + Trace.GetLetterStringFromIndex((uint)traceToResample, traces.GetTrace(traceToResample).DisplayedInView);

      BuildTemplateTraceList(traces, traceToResample);

      this.ResamplingType = ResampleTraceOption.ScaleFactor;

      // The factor field starts at 0, so this assignment passes the tolerance check and sets
      // FinalSpectrumLength to the full length (e.g. 1000 points gives 1000).
      this.ResamplingFactor = 1.0;

      // An interval of 1 from start 0 keeps every point.
      this.ResamplingPointInterval = 1;
      this.ResamplingPointStart = 1;

      // The start ends at 0; the value 1 set just before it only raises one extra notification.
      this.ResamplingPointStart = 0;
    }
    #endregion // Construction

    #region View properties

    public string ExplanationString {
      get;
      private set;
    }

    private ResampleTraceOption _setType;
    public ResampleTraceOption ResamplingType {
      get {
        return _setType;
      }
      set {
        if (value != _setType) {
          _setType = value;
          NotifyPropertyChanged("ResamplingType");

          // update all other bindings too
          NotifyPropertyChanged("UseUniformResampling");
          NotifyPropertyChanged("UsePickPointsResampling");
          NotifyPropertyChanged("UseTemplateTraceResampling");
        }
      }
    }

    public bool UseUniformResampling {
      get {
        return this.ResamplingType == ResampleTraceOption.ScaleFactor;
      }
      // Clearing this choice falls back to PickDataPoints, while clearing either of the other two
      // falls back to ScaleFactor.
      set {
        if (value) {
          this.ResamplingType = ResampleTraceOption.ScaleFactor;
        } else {
          this.ResamplingType = ResampleTraceOption.PickDataPoints;
        }
      }
    }

    public bool UseTemplateTraceResampling {
      get {
        return this.ResamplingType == ResampleTraceOption.FromTrace;
      }
      set {
        if (value) {
          this.ResamplingType = ResampleTraceOption.FromTrace;
        } else {
          this.ResamplingType = ResampleTraceOption.ScaleFactor;
        }
      }
    }

    public bool UsePickPointsResampling {
      get {
        return this.ResamplingType == ResampleTraceOption.PickDataPoints;
      }
      set {
        if (value) {
          this.ResamplingType = ResampleTraceOption.PickDataPoints;
        } else {
          this.ResamplingType = ResampleTraceOption.ScaleFactor;
        }
      }
    }

    private double _setResamplingFactor;

    public double ResamplingFactor {
      get {
        return _setResamplingFactor;
      }
      set {
        // The 1e-9 tolerance ignores tiny changes. A real change recomputes the length, e.g. 1000
        // points at factor 1.5 gives Round(1500) = 1500.
        if (Math.Abs(value - _setResamplingFactor) > 1e-9) {
          _setResamplingFactor = value;
          _finalSpectrumLength = (int)Math.Round((_data.GetSpectrum()).Length * _setResamplingFactor);

          NotifyPropertyChanged("ResamplingFactor");
          NotifyPropertyChanged("FinalSpectrumLength");
        }
      }
    }

    public int FinalSpectrumLength {
      get {
        return _finalSpectrumLength;
      }
      set {
        if (_finalSpectrumLength != value) {
          _finalSpectrumLength = value;

          // The inverse conversion, e.g. 1500 / 1000 gives 1.5. It writes the field directly, so
          // the ResamplingFactor setter does not round the typed length again.
          this._setResamplingFactor = (double)_finalSpectrumLength / _data.GetSpectrum().Length;

          NotifyPropertyChanged("ResamplingFactor");
          NotifyPropertyChanged("FinalSpectrumLength");
        }
      }
    }

    private int _finalSpectrumLength;

    public bool AllowTemplateResampling {
      get {
        // More than one entry is needed because the list always holds the "None" item; at least
        // one real template must exist.
        return AvailableTemplateTraces != null && AvailableTemplateTraces.Count() > 1;
      }
    }

    public Visibility ShowDisabledWarning {
      get {
        if (AllowTemplateResampling) {
          return Visibility.Collapsed;
        } else {
          return Visibility.Visible;
        }
      }
    }

    #region Template Trace selection

    private IEnumerable<ComboBoxValueItem<int>> _availableTemplateTraces;

    public IEnumerable<ComboBoxValueItem<int>> AvailableTemplateTraces {
      get {
        return _availableTemplateTraces;
      }
      private set {
        _availableTemplateTraces = value;
        NotifyPropertyChanged("AvailableTemplateTraces");
      }
    }

    private int _indexOfTemplateSpectrum;

    public int CurrentTemplateTrace {
      get {
        return _indexOfTemplateSpectrum;
      }
      set {
        if (value != _indexOfTemplateSpectrum) {
          _indexOfTemplateSpectrum = value;
          NotifyPropertyChanged("CurrentTemplateTrace");
        }
      }
    }

    private void BuildTemplateTraceList( ITraceCollection traces, int traceToResample ) {
      List<ComboBoxValueItem<int>> availableTraces = new List<ComboBoxValueItem<int>>();

      // The -1 "None" item is also the initial selection, and RunResampling refuses it.
      availableTraces.Add(new ComboBoxValueItem<int>(-1, "None"));

      if (traces == null) {
        this.AvailableTemplateTraces = availableTraces;
        this.CurrentTemplateTrace = -1; // none
        return;
      }

      foreach (ITrace singleTrace in traces.NonEmptyTraces()) {
        // Function traces and empty traces are left out because they cannot serve as a template.
        if (HasXAxisData(singleTrace)) {
          int traceIndex = singleTrace.Index;

          if (traceIndex >= 0) {
            // can't use self w/ resample
            if (traceIndex != traceToResample) {
              // Display of "B-1"
              ComboBoxValueItem<int> t = new ComboBoxValueItem<int>(traceIndex, "Trace " + Trace.GetLetterStringFromIndex((uint)traceIndex, singleTrace.DisplayedInView));
              
              availableTraces.Add(t);
            }
          }
        }
      }

      this.AvailableTemplateTraces = availableTraces;
      this.CurrentTemplateTrace = -1; // none
    }

    /// <summary>
    /// Returns false for a null, function or empty trace, and true otherwise.
    /// </summary>
    private static bool HasXAxisData(ITrace singleTrace) {
      if (singleTrace == null || singleTrace.IsFunction || singleTrace.Empty) {
        return false;
      }

      return true;
    }
    #endregion // Template Trace selection

    #region Pick Data Points selection
    private int _step;

    public int ResamplingPointInterval {
      get {
        return _step;
      }
      set {
        if (value != _step) {
          _step = value;
          NotifyPropertyChanged("ResamplingPointInterval");
        }
      }
    }

    private int _startIndex;

    public int ResamplingPointStart {
      get {
        return _startIndex;
      }
      set {
        if (value != _startIndex) {
          _startIndex = value;
          NotifyPropertyChanged("ResamplingPointStart");
        }
      }
    }

    #endregion // Pick Data Points selection

    #endregion // View properties

    public void RunResampling() {
      SpectrumResampling resamplingOperation;

      // Any type other than ScaleFactor or FromTrace falls through to data picking.
      if (ResampleTraceOption.ScaleFactor == this.ResamplingType) {
        resamplingOperation = new SpectrumResamplingUsingScaling(this.ResamplingFactor);
      } else if (ResampleTraceOption.FromTrace == this.ResamplingType) {
        // The -1 "None" value selects no template trace, so nothing is resampled.
        if (CurrentTemplateTrace < 0) {
          System.Windows.Forms.MessageBox.Show("No template trace is selected.", "Error when resampling", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
          return;
        }
        // CurrentTemplateTrace holds the trace's collection index, taken from the combo box item's
        // value.
        resamplingOperation = new SpectrumResamplingUsingTemplateSpectrum(_traces.GetTrace(CurrentTemplateTrace).Spectrum);
      } else {
        resamplingOperation = new SpectrumResamplingUsingDataPicking(ResamplingPointStart, ResamplingPointInterval);
      }

      // Input and output are the same trace, so the resampled data replaces the original.
      resamplingOperation.SetInput(_activeTrace);
      resamplingOperation.SetOutput(_activeTrace);

      // The undo entry is pushed before the operation and stays even if the calculation fails.
      _traces.PushUndo((uint)_activeTrace.Index);
      try {
        // resample operation
        resamplingOperation.DoOperation(new TraceMathSettings(null, _activeTrace.DisplayedInView));
      } catch (CalculationFailureFromFTSLibException err) {
        // Only this exception type is caught; any other exception propagates out of the OK click.
        System.Windows.Forms.MessageBox.Show(err.Message, "Error when resampling", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
      }

      // The GUI is refreshed even after a failed calculation.
      UpdateGUI();
    }

    private void UpdateGUI() {
      if (_gui != null) {
        try {
          // A ConversionException from reloading is swallowed, so the graph is still refreshed
          // below.
          _gui.OnRawTraceLoaded((uint)(_activeTrace.Index));
        } catch (RalleLin.ConversionException) {
        }

        _gui.RefreshGraph(false, false);
      }
    }
  }

  
}
