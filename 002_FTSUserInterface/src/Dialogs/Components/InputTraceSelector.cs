using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;

namespace FTSUserInterface.Dialogs.Components
{
  /// <summary>
  /// This class is used to select an input trace for 
  /// applying Math operations and that sort of thing.
  /// </summary>
  sealed class InputTraceSelector : NotifyPropertyChangeBase {

    public InputTraceSelector(DisplayView view) {
      _inputSpectrumList = new List<ComboBoxTraceItem>();
      _view = view;
    }

    /// <summary>
    /// "Forget" the list of input traces. Sets the _inputSpectrumList to an empty list.
    /// </summary>
    public void ClearTraceList() {
      // The list is replaced rather than cleared, so any enumerable previously returned by List
      // still holds the old items. SelectedTrace is kept as it was.
      _inputSpectrumList = new List<ComboBoxTraceItem>();
    }

    public void AddTrace(ITrace trace) {
      ComboBoxTraceItem traceItem = new ComboBoxTraceItem(trace, "Trace " + Trace.GetLetterStringFromIndex((uint)trace.Index, _view));
      _inputSpectrumList.Add(traceItem);
    }

    public int SelectedIndex {
      set {
        // Out-of-range indices, including -1 for no selection, are ignored and leave SelectedTrace
        // unchanged.
        if (value >= 0 && _inputSpectrumList != null && value < _inputSpectrumList.Count) {
          SelectedTrace = _inputSpectrumList[value].SelectedValue;
        }
      }
    }
    private List<ComboBoxTraceItem> _inputSpectrumList;

    public IEnumerable<ComboBoxTraceItem> List {
      get {
        return _inputSpectrumList;
      }
    }

    private ITrace _selectedInputTrace;

    public ITrace SelectedTrace {
      get {
        return _selectedInputTrace;
      }
      set {
        if (_selectedInputTrace != value) {
          _selectedInputTrace = value;
          NotifyPropertyChanged("SelectedTrace");
        }
      }
    }


    private readonly DisplayView _view;
  }
}
