using System;
using SelteTia;
using RalleLin.Data;
using RalleLin.FileIO;
namespace RalleLin {
  // spectrum update event (trace collection, trace index)
  public class AutoSaveSource_Trace : IAutoSaveSource, IEquatable<AutoSaveSource_Trace> {
    public RalleLin.ITraceCollection traceCollection { get; set; }
    public int traceIndex { get; set; }
    public event EventHandler<SpectrumUpdateEventArgs> OnSpectrumUpdated;
    #region Constructor(s)
    public AutoSaveSource_Trace(ITraceCollection source, int indexOfTrace) {
      this.traceCollection = source;
      this.traceIndex = indexOfTrace;
      // The subscription ties this source's lifetime to the trace collection until the handler
      // unsubscribes.
      this.traceCollection.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnUpdatedTrace);
    }
    #endregion
    #region Overrides
    public override bool Equals(object obj) {
      AutoSaveSource_Trace aSrc = obj as AutoSaveSource_Trace;
      if (obj == null || aSrc == null) return false;
      return Equals(aSrc);
    }

    public bool Equals(AutoSaveSource_Trace other) {
      return ((traceCollection == other.traceCollection) && (traceIndex == other.traceIndex));
    }

    public override int GetHashCode() {
      // Combines collection hash and index with multiplier 19, e.g. index 2 adds 38.
      return (traceCollection.GetHashCode() + 19 * traceIndex);
    }
    #endregion

    #region Trace update event handler 
    /// This event is necessary because traces in a trace collection (i.e. spectra) are themselves NOT thread safe and they can be changed by other threads (especially when traces are stitched). 
    /// It is much easier to update the changes spectrum when the update message comes from the trace collection - one never knows if traces have been deleted while accessing them from another thread
    /// To solve the problem of a trace collection knowing only about traces and not spectra, a trace collection shall update the traces request to update the whole spectrum. This will then be
    /// saved here.
    private void OnUpdatedTrace(object sender, TraceUpdateEventArgs e) {
      // The collection raises one event for all traces; only this source's index goes further.
      if (traceIndex != e.Index) return;
      ISpectrum spc = traceCollection.GetTrace(traceIndex).Spectrum;
      // A null spectrum is skipped silently; the handler unsubscribes only when nobody listens.
      if (spc != null && OnSpectrumUpdated != null) OnSpectrumUpdated(this, new SpectrumUpdateEventArgs(spc));
      else if (OnSpectrumUpdated == null) { traceCollection.OnChangeTrace -= new EventHandler<TraceUpdateEventArgs>(OnUpdatedTrace); }
    }
    #endregion
  }
}
