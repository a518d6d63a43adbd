using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;
using System;
using System.Collections;
namespace RalleLin
{
    // Interface for accessing all traces (including current trace) of the same type.
    //
    // Use pop_undo & push_undo for instance in Undo/Redo operations
    public interface ITraceCollection: IEnumerable
    {
        // Event fires when any of the traces managed by this class has changed
        event EventHandler<TraceUpdateEventArgs> OnChangeTrace;

        // OnActiveTraceChange event fires when ActiveTrace is modified
        event EventHandler<TraceUpdateEventArgs> OnActiveTraceChange;

        // Triggers when trace visibility has changed
        event EventHandler<TraceUpdateEventArgs> OnTraceVisibilityChanged;

        // Manually trigger the OnChangeTrace event
        void OnUpdatedTrace(uint index);

        // Clients cannot increase this value, it is beyong control of clients
        // How many traces we can have. This is our number of undo operations
        uint MaximumCapacity { get; }

        // Can only be used to reduce the capacity. Can be used for update operations that are 
        // very sensitive to memory usage
        void SetCapacity(uint capacity);

        // When lock is in effect no new data is allowed into this or any of the contained traces
        // no matter what process source is (even force register is Ignored).
        void Lock();
        void Unlock();

        IEnumerable NonEmptyTraces();

        // returns all traces, even empty ones
        IEnumerable AllTraces();

        // Number of registered traces at this time. Number <= MaximumCapacity
        uint Number { get; set; }

        // Get trace at 'index' (except current trace)
        ITrace GetTrace(int index);
        ITrace GetTrace(uint index);

        // Convenience method, use GetTrace() internally
        ITrace this[int index] { get; set; }
        ITrace this[uint index] { get; set; }

        // Returns reference to 'active' trace
        ITrace ActiveTrace(); // Convenience method, is internally calls GetTrace(m_active_trace_idx);

        uint ActiveTraceIdx { get; set; }

        // Returns the index of 'trace'
        int IndexOf(ITrace trace);

        // Remove the trace at the specified index, and update all indices in this TraceCollection
        // Except for Current trace
        void Clear(uint index);

        // Register new data by the device manager to this trace collection
        // Warning: 'this' will take ownership of the provided SpectrumData pair data
        // Note: If multiple data are registered instantaneously then they will be
        // stored in Last-In-First-Recently-Out Order as opposed to FIFRO because the (Last-In-First-Out) process
        // will have to execute before this process can read out the next data
        int RegisterNewData(ISpectrum newData); // Simply calls GetTrace with layout of current settings of this and makes call
        /// <summary>
        /// Returns the index of the slot that receives the data.
        /// </summary>
        int RegisterNewData(ISpectrum newData, DisplaySettings displaySettings);
        void SetData(uint index, ITraceData newData);
        /// <summary>
        /// Copies the data only; the target keeps its name, color and other settings.
        /// </summary>
        void SetData(uint index, ITrace newData); // Copies only data, no settings

        // Rebuild all AverageOf(current, 4) type automatically updated traces which are dependent
        // on the modified trace index
        void UpdateTracesDependingOn(uint indexOfTrace);

        // Updates one trace at 'index'. Note: If 'index' is out of bounds or 
        // not referenced, then the new data is ignored (we have no place to put it to).
        // Returns true on success or false if the passed parameter was invalid
        bool Update(uint index); // Convenience: if no displaySettings passed then lastUsedDisplaySettings are assumed
        bool Update(uint index, DisplaySettings displaySettings);

        // displaySettings of last call to Update, or init values if none was made. This property is mainly
        // used when updating trace when updating displaySettings
        // Note: this can be used for example in conversion to available display units, where traces need
        // to be converted from current settings to the ones set in display configurator
        DisplaySettings LastUsedDisplaySettings { get; }

        /// <summary>
        /// PushUndo saves the state of slot index, and PopUndo discards the most recent saved
        /// state.
        /// </summary>
        void PushUndo(uint index);
        void PopUndo();

        // Undo/Redo operations (returns true on availability)
        // Returns the index of the data that was switched into active
        int Undo();
        int Redo();
        bool UndoAvailable();
        int LevelsOfUndo();
        bool RedoAvailable();
        int LevelsOfRedo();

        // Copy or move trace data from one trace to another (supports Current, copies settings as well)
        void CopyTrace(uint destination, uint source);
        void RemoveTrace(uint index);
        void MoveTrace(uint destination, uint from);

        // Save all traces to file
        void SaveToFile(string fileName, SpectrumFileFormat format);
        void SaveToFile(string fileName, SpectrumFileFormat format, TextFileOptions optionsForSavingTextFile);

        // Load spectrum from file
        void LoadFromFile(uint index, string fileName);

        // Call when any named (indexed) Trace object was somehow modified into this class (use isXXChange)
        void NotifyTraceChange(uint index, bool contentsChanged, bool displaySettingsChanged);

        /// <summary>
        /// Returns the number of traces reset, so the reset can later be undone in one step.
        /// </summary>
        int ResetTraces(); // Returns number of traces that were reset for quick undo redo

    }
}
