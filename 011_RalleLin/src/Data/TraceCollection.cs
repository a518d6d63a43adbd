using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RalleLin.Data.Undo;
using RalleLin.FileIO;
using RalleLin.TraceMath;
using T = RalleLin.TraceLogGUI;

namespace RalleLin.Data {
  /// <summary>
  /// A collection of traces and operations on traces.
  /// </summary>
  public class TraceCollection : ITraceCollection, IEnumerable {
    public readonly static uint MAX_CAPACITY = 26;
    /// <summary>
    /// Notification of a trace being updated (changes in the configuration or the values).
    /// </summary>
    public event EventHandler<TraceUpdateEventArgs> OnChangeTrace =
      delegate ( object d, TraceUpdateEventArgs e ) { }; // Notifies any gui4 that a trace has changed

    /// <summary>
    /// Notification of the trace collection changing which trace in the collection is the active one.
    /// </summary>
    public event EventHandler<TraceUpdateEventArgs> OnActiveTraceChange =
      delegate ( object d, TraceUpdateEventArgs e ) { };

    /// <summary>
    /// Notification of a trace being hidden/shown.
    /// </summary>
    public event EventHandler<TraceUpdateEventArgs> OnTraceVisibilityChanged =
      delegate ( object d, TraceUpdateEventArgs e ) { };

    /// <summary>
    /// Notification of progress when writing traces to files asynchronously.
    /// </summary>
    public event EventHandler<FileIOProgressEventArgs> FileWriteProgress = delegate ( object d, FileIOProgressEventArgs e ) { };



    private static readonly object _lockObject = new object ( );

    /// <summary>
    /// The collection of traces in this trace collection.
    /// </summary>
    private Trace[ ] _trace;

    /// <summary>
    /// A zero-based index for the active trace.
    /// </summary>
    private uint _indexOfActiveTrace;

    /// <summary>
    /// The display settings used for generating the new data.
    /// </summary>
    private DisplaySettings _lastUsedDisplaySettings;

    /// <summary>
    /// The number of traces in this collection.
    /// </summary>
    private uint _numberOfTraces;

    /// <summary>
    /// Used for restoring data after undo. 
    /// </summary>
    private UndoStack _undoBuffer;

    /// <summary>
    /// Used for restoring data after undo. 
    /// </summary>
    private UndoStack _redoBuffer;

    /// <summary>
    /// Default constructor, creates a trace collection containing five traces. 
    /// </summary>
    public TraceCollection ( ) : this ( 5 ) { }

    /// <summary>
    /// Create a trace collection containing the indicated number of traces. The
    /// number of traces may be changed later.
    /// </summary>
    /// <param name="capacity">A number in the range 1..maximum_capacity. Zero is set to 1,
    /// larger than maximum_capacity causes an exception.</param>
    public TraceCollection(uint capacity)
    {
      if ( capacity > MAX_CAPACITY ) {
        throw new ArgumentException(
          string.Format( "An attempt was made to create a TraceCollection with {0:D} elements. " +
            "Maximum allowed is {1:D}", capacity, MAX_CAPACITY ) );
      }
      // A capacity of zero is raised to one, so the collection always holds at least one trace,
      // which the constructor then uses as the write trace.
      capacity = Math.Max( 1, capacity );
      _trace = new Trace[ capacity ];
      _undoBuffer = new UndoStack ( );
      _redoBuffer = new UndoStack ( );

      for ( uint i = 0; i < capacity; ++i ) {
        _trace[ i ] = new Trace ( this );
        _trace[ i ].OnVisibilityChange += NotifyTraceVisibilityChange;
      }

      _numberOfTraces = capacity;
      // Index 0 already matches the field's default, so this setter makes no change and raises no
      // event.
      ActiveTraceIdx = 0;
      _trace[ 0 ].SetToWrite ( string.Empty, 0, string.Empty, string.Empty ); // Let _trace<0> be an arbitrary measurement (from instrument) trace
      _trace[ 0 ].Show = true; // make sure to make the write trace visible    
    }

    /// <summary>
    /// The maximum number of traces supported by this collection.
    /// </summary>
    public uint MaximumCapacity {
      get { return MAX_CAPACITY; }
    }

    /// <summary>
    /// Change the capacity of the trace collection, i.e., the number of traces.
    /// If the new number is smaller than the number of traces in the collection
    /// at the moment, trailing traces are deleted. If the new number is larger
    /// than the present number, new empty placeholders are created. The contents
    /// of traces that were already present are not changed.
    /// </summary>
    /// <param name="capacity">The number of traces, must be in the range
    /// [1;maximum_capacity]</param>
    public void SetCapacity(uint capacity)
    {
      if ( capacity < 1 ) {
        throw new ArgumentOutOfRangeException( "capacity",
          "Attempted to set the the number of traces to zero, this is not allowed." );
      } else if ( capacity > MAX_CAPACITY ) {
        throw new ArgumentOutOfRangeException( "capacity",
          string.Format( "TraceCollection cannot store more than {0} traces.",
                         MAX_CAPACITY ) );
      } else if ( capacity == _numberOfTraces ) {
        return;
      }
      bool traceRemoved = capacity < _numberOfTraces;
      uint originalCapacity = _numberOfTraces;
      // Shrinking drops the trailing traces without unsubscribing their visibility handlers.
      Array.Resize( ref _trace, ( int ) capacity );
      if ( capacity > originalCapacity ) {
        for ( uint i = _numberOfTraces; i < capacity; ++i ) {
          _trace[ i ] = new Trace ( this );
          _trace[ i ].OnVisibilityChange += NotifyTraceVisibilityChange;
        }
      }
      _numberOfTraces = capacity;
      // If the active trace was removed, the last remaining trace becomes active, and the setter
      // makes it visible.
      if ( ActiveTraceIdx >= capacity ) {
        ActiveTraceIdx = capacity - 1;
      }
      // Both stacks are trimmed of entries for the removed traces.
      if ( traceRemoved && UndoAvailable ( ) ) {
        _undoBuffer.RemoveIndices ( _numberOfTraces, originalCapacity );
      }
      if ( traceRemoved && RedoAvailable ( ) ) {
        _redoBuffer.RemoveIndices ( _numberOfTraces, originalCapacity );
      }
    }

    /// <summary>
    /// Grab the lock variable and if another thread has it, wait until it can be accessed.
    /// </summary>
    public void Lock()
    {
      // Lock and Unlock must be called in pairs on the same thread. The lock object is static, so
      // all collections share a single lock.
      Monitor.Enter ( _lockObject );
    }

    /// <summary>
    /// Release the lock.
    /// </summary>
    public void Unlock()
    {
      Monitor.Exit ( _lockObject );
    }

    #region ---------------------- Enumerators ---------------------------

    /// <summary>
    /// Returns the enumeration object of non-empty traces. The default enumerator excludes 
    /// empty traces because accessing an empty trace would fail.
    /// </summary>
    public virtual IEnumerator GetEnumerator()
    {
      return new NonEmptyTraceEnumerator ( this );
    }

    /// <summary>
    /// I feel as if this is equivalent to just calling GetEnumerator, what is the point
    /// of this method other than perhaps legacy reasons?
    /// </summary>
    public virtual IEnumerable NonEmptyTraces()
    {
      return new NonEmptyTraceEnumerable ( this );
    }

    public virtual IEnumerable NonEmptyTraces(bool onlyVisible)
    {
      if ( onlyVisible ) {
        return new NonEmptyVisibleTraceEnumerable ( this );
      }
      return new NonEmptyTraceEnumerable ( this );
    }

    public virtual IEnumerable NonEmptyVisibleTraces()
    {
      return new NonEmptyVisibleTraceEnumerable ( this );
    }

    public virtual IEnumerable AllTraces()
    {
      return new TraceEnumerable ( this );
    }
    #endregion

    #region -------------------- Traces as a group -----------------------

    /// <summary>
    /// The size of the trace collection. May be set to shrink or grow this collection.
    /// </summary>
    public virtual uint Number {
      get { return _numberOfTraces; }
      set { SetCapacity ( value ); }
    }

    /// <summary>
    /// Checks that a given index is feasible for this trace collection.
    /// </summary>
    private void MakeSureIsValidTraceIndex(int traceIndex)
    {
      if ( traceIndex >= _numberOfTraces ) {
        throw new ArgumentOutOfRangeException(
          string.Format ( "Invalid trace index ({0:D}) passed to TraceCollection with size {1:D}",
                          traceIndex, _numberOfTraces ) );
      }
    }

    /// <summary>
    /// Checks that a given index is feasible for this trace collection.
    /// </summary>
    private void MakeSureIsValidTraceIndex(uint traceIndex)
    {
      if ( traceIndex >= _numberOfTraces ) {
        throw new ArgumentOutOfRangeException(
          string.Format ( "Invalid trace index ({0:D}) passed to TraceCollection with size {1:D}",
                          traceIndex, _numberOfTraces ) );
      }
    }

    /// <summary>
    /// Get the trace at the requested position.
    /// </summary>
    public ITrace GetTrace(int index)
    {
      MakeSureIsValidTraceIndex ( index );
      return _trace[ index ];
    }

    /// <summary>
    /// Get the trace at the requested position.
    /// </summary>
    public ITrace GetTrace(uint index)
    {
      MakeSureIsValidTraceIndex ( index );
      return _trace[ index ];
    }

    /// <summary>
    /// An indexer to easily get and set the spectrum data. Unfortunately, the index has to be cast
    /// to a uint in the code using it.
    /// 
    /// On setting, the active trace isn't changed, just the trace at index.
    /// </summary>
    /// <param name="index">Must be in the range [0, number of traces).</param>
    public ITrace this[ int index ] {
      get {
        MakeSureIsValidTraceIndex ( index );
        return _trace[ index ];
      }
      set {
        MakeSureIsValidTraceIndex ( index );
        SetData ( ( uint )index, value );
      }
    }

    /// <summary>
    /// An indexer for easier getting and setting. On setting, the active trace is not changed, just the trace
    /// at the given index is replaced with the value given.
    /// </summary>
    /// <param name="index">Must be in the range [0, number of traces).</param>
    public ITrace this[ uint index ] {
      get {
        MakeSureIsValidTraceIndex ( index );
        return _trace[ index ];
      }
      set {
        MakeSureIsValidTraceIndex ( index );
        SetData ( index, value );
      }
    }


    /// <summary>
    /// The trace which is currently active. Should an exception be thrown for attempting
    /// to get the active trace from an empty trace collection? Or should an empty trace be returned
    /// instead?
    /// </summary>
    public ITrace ActiveTrace()
    {
      return _trace[ ActiveTraceIdx ];
    }

    /// <summary>
    /// The index of the active trace. Notifies this object that the ActiveTraceChange event is
    /// triggered on setting this property.
    /// </summary>
    public uint ActiveTraceIdx {
      get { return _indexOfActiveTrace; }
      set {
        if ( value != _indexOfActiveTrace ) {
          uint oldActiveTraceIdx = _indexOfActiveTrace;
          _indexOfActiveTrace = value;
          // The index is stored before GetTrace is called, so an out-of-range value throws only
          // after the field has already changed.
          bool wasVisible = GetTrace(_indexOfActiveTrace).Show;
          GetTrace(_indexOfActiveTrace).Show = true;
          NotifyChangedActiveTrace((int)oldActiveTraceIdx, !wasVisible);
        }
      }
    }

    /// <summary>
    /// emit message if the given value was different from the stored value
    /// </summary>
    /// <param name="previousValue"></param>
    /// <param name="visibilityChanged"></param>
    private void NotifyChangedActiveTrace(int previousValue, bool visibilityChanged)
    {
      // Events are raised only on a real change, which makes it safe to call this after operations
      // that may have left the index unchanged.
      if ( previousValue != _indexOfActiveTrace ) {
        OnActiveTraceChange (
          this, new TraceUpdateEventArgs ( this, previousValue, false, visibilityChanged ) );
      }
    }

    /// <summary>
    /// Returns the index of a trace in this trace collection. Returns a negative integer if the 
    /// given trace is not a part of this trace collection.
    /// </summary>
    public int IndexOf(ITrace trace)
    {
      if ( null == trace ) {
        return -1;
      }
      for ( int i = 0; i < _numberOfTraces; ++i ) {
        if ( trace == _trace[ i ] ) {
          return i;
        }
      }
      return -1;
    }
    #endregion

    /// <summary>
    /// Delete trace contents.
    /// </summary>
    public void Clear(uint index)
    {
      GetTrace ( index ).Clear ( false );
      NotifyTraceChange ( index, true, false );
    }

    #region ------------------- Update Sources ------------------------------
    /// <summary>
    /// Correct traces in accordance with the incoming spectrum. To pass display settings to the Trace's
    /// data, use the longer version of this method.
    /// </summary>
    /// <param name="newData"></param>
    public int RegisterNewData(ISpectrum newData)
    {
      return RegisterNewData ( newData, null );
    }

    /// <summary>
    /// Correct traces in accordance with the incoming spectrum; use the given display settings to generate the new traces.
    /// </summary>
    /// <param name="newData"></param>
    /// <param name="displaySettings"></param>
    public int RegisterNewData(ISpectrum newData, DisplaySettings displaySettings)
    {
      // Sized to the trace count because each trace index is recorded at most once per pass in the
      // shown loops: a trace is either directly updated in the first loop or handled by Update in
      // the second, and Update returns false for directly updated traces.
      uint[ ] indices = new uint[ _numberOfTraces ]; // employed for sending one message per update
      int countChanges = 0;
      _lastUsedDisplaySettings = displaySettings;

      TraceDataWithArray data = TraceDataWithArray.Wrap ( newData );
      lock ( _lockObject ) {
        // First we update the traces that are directly updated
        for ( uint i = 0; i < _numberOfTraces; ++i ) {
          // The first pass handles only traces fed straight from this spectrum's instrument serial
          // and channel, so traces derived from them see the fresh values in the second pass.
          if ( _trace[ i ].GetUpdateOption ( ).IsDirectlyUpdated ( newData.InstrumentSerial, newData.ChannelIndex ) ) {
            // The false argument suppresses the per-trace event here; notifications are collected
            // in indices and raised after the lock is released.
            if ( UpdateTrace ( i, data, displaySettings, false ) ) {
              indices[ countChanges ] = i;
              ++countChanges;
            }
          } else if ( _trace[ i ].IsFix ( ) ) {
            // A fixed trace has no source to fail, so any stale error message from earlier updates
            // is cleared on every incoming spectrum.
            _trace[ i ].LastErrorMessage = String.Empty;
          }
        }

        // Then, the traces that are constructed from other traces (with expressions)

        // Some examples on possible mistakes concerning trace updating order:
        //   If trace1 is determined from realtimeinst and trace2 determined from trace1 and
        //   we update so that 2 is updated before 1, trace 2 would keep the old value of trace1.
        // 
        //   If trace1 is determined from realtimeinstrument, trace2 from trace1 and finally
        //   trace3 from trace 1 and trace 2, and the updating order is 1, 3, 2, then 
        //   trace 3 would keep the old value of trace 2.
        //   In case of cyclic dependencies, however, one can't know which of the traces are relevant.
        for ( uint i = 0; i < _numberOfTraces; ++i ) {
          // Derived traces are recalculated in index order in a single pass, so a trace that
          // depends on a higher-numbered trace sees that trace's value from before this spectrum.
          // Update also raises its own change event, so such traces are notified twice, once here
          // and once after the lock.
          if ( Update ( i, _lastUsedDisplaySettings ) ) {
            indices[ countChanges ] = i;
            ++countChanges;
          }
        }
      }

      // Actual notifications are sent outside the lock of Data.
      for ( uint i = 0; i < (uint)countChanges; ++i ) {
        uint changedIndex = indices[ i ];
        NotifyTraceChange ( changedIndex, true, false );
      }
      return countChanges;
    }


    /// <summary>
    /// Update the trace with the display settings that were used for the last update operation.
    /// </summary>
    /// <param name="index">The trace that should be updated by its defining Source and expression.</param>
    public bool Update(uint index)
    {
      return Update ( index, _lastUsedDisplaySettings );
    }

    /// <summary>
    /// Prevent any incorrect overloading of Trace: Make a local function that contained
    /// the check. 
    /// </summary>
    /// <param name="index">The trace that should be updated by its defining Source and expression.</param>
    /// <param name="displaySettings"></param>
    public bool Update(uint index, DisplaySettings displaySettings)
    {
      MakeSureIsValidTraceIndex ( index );
      // Directly updated and fixed traces are never recalculated from expressions; only derived
      // traces pass this check.
      if ( _trace[ index ].GetUpdateOption ( ).IsDirectlyUpdated ( ) || _trace[ index ].IsFix ( ) ) {
        return false;
      }
      _lastUsedDisplaySettings = displaySettings;
      try {
        // Passing null as new data asks the trace to rebuild itself from the other traces in this
        // collection.
        if ( _trace[ index ].Calculate ( this, null, index ) ) {
          // Unit conversion needs an X axis unit; settings without one leave the calculated data
          // in its original units.
          if ( null != displaySettings && null != displaySettings.XAxisUnit ) {
            ConvertTraceToDisplayedUnits ( index, displaySettings );
          }
          NotifyTraceChange ( index, true, false );
          return true;
        }

      } catch ( Exception ) {
        // In case of Compose source, exceptions may appear because of inconsistent trace states 
        // in the middle of an update. Just ignore exceptions here.
      }
      return false;
    }

    private void ConvertTraceToDisplayedUnits(uint index, DisplaySettings displaySettings)
    {
      MakeSureIsValidTraceIndex ( index );
      try {
        _trace[ index ].data.ConvertUnits ( displaySettings.XAxisUnit,
          displaySettings.YAxisScaling, displaySettings.YAxisPowerMode );
      } catch ( ConversionException e ) {
        T.AddTrace ( TraceLogLevel.Information,
          Resources.MSG_FailedToConvertTraceToDisplayedUnits + e.Message );

      }
    }

    private bool UpdateTrace(uint index, TraceDataWithArray newData, DisplaySettings displaySettings)
    {
      // This overload always reports true, even when the inner call found nothing to calculate.
      UpdateTrace ( index, newData, displaySettings, true );
      return true;
    }
    private bool UpdateTrace(uint index, TraceDataWithArray newData, DisplaySettings displaySettings, bool notify)
    {
      MakeSureIsValidTraceIndex ( index );
      if ( !_trace[ index ].Calculate ( this, newData, index ) ) {
        return false;
      }
      // New data from a realtime instrument should clear the undo buffer as the undo buffer contains
      // an outdated version in the trace of interest, misleading the undo.
      if ( _undoBuffer.Count > 0 ) {
        _undoBuffer.Clear ( );
      }

      // notify the file IO of the trace having been changed.
      UpdateTraceMetaData ( _trace[ index ].data );

      if ( null != displaySettings ) {
        ConvertTraceToDisplayedUnits ( index, displaySettings );
      }
      if ( notify ) {
        NotifyTraceChange ( index, true, false );
      }
      return true;
    }


    /// <summary>
    /// Overwrite a trace data at an index.
    /// </summary>
    /// <param name="index">The index of the trace that is to be replaced with data</param>
    /// <param name="newData">The data (a Trace is also an ITraceData)</param>
    public void SetData(uint index, ITraceData newData)
    {
      if ( newData is null ) {
        throw new ArgumentNullException ( "newData",
          "A null spectrum passed to TraceCollection.SetData. " );
      }
      MakeSureIsValidTraceIndex ( index );
      // The data is cloned so later changes by the caller do not reach the stored trace.
      _trace[ index ].data = newData.Clone ( );
      UpdateTraceMetaData ( _trace[ index ].data );
    }

    /// <summary>
    /// Overwrite a trace (set Source and ITraceData).
    /// </summary>
    /// <param name="index">The index of the trace.</param>
    /// <param name="newData">The new trace.</param>
    public void SetData(uint index, ITrace newData)
    {
      if ( newData is null ) {
        throw new ArgumentNullException ( "newData",
          "null spectrum passed to TraceCollection.SetData. " );
      }
      MakeSureIsValidTraceIndex ( index );
      // The old trace is unsubscribed first so it can no longer raise visibility events for this
      // slot after it has been replaced.
      _trace[ index ].OnVisibilityChange -= NotifyTraceVisibilityChange;
      // If the argument is an ITrace that is not a Trace, the cast gives null and the following
      // Owner assignment throws NullReferenceException after the old trace has already been
      // unsubscribed.
      _trace[ index ] = newData as Trace;
      _trace[ index ].Owner = this;
      _trace[ index ].OnVisibilityChange += NotifyTraceVisibilityChange;
      UpdateTraceMetaData ( _trace[ index ].data );
    }

    /// <summary>
    /// Suppose trace k is constructed from a set of traces by some arithmetic expression. 
    /// This function updates k. This function is called from GUI only.
    /// </summary>
    /// <param name="index">The trace number that was changed.</param>
    public void UpdateTracesDependingOn(uint index)
    {
      MakeSureIsValidTraceIndex ( index );
      for ( uint k = 0; k < _numberOfTraces; ++k ) {
        // Only direct dependents are updated, and each Update raises its own change event;
        // dependents of those dependents are not followed.
        if ( k != index && _trace[ k ].DependsOn ( index ) ) {
          Update ( k, _lastUsedDisplaySettings );
        }
      }
    }

    /// <summary>
    /// Notifies other modules that a trace has changed content and would need an update.
    /// </summary>
    /// <param name="index">The index of the trace that was changed.</param>
    public void OnUpdatedTrace(uint index)
    {
      MakeSureIsValidTraceIndex ( index );
      _trace[ index ].data.UpdateDisplayedData ( );
      UpdateTracesDependingOn ( index );
      NotifyTraceChange ( index, true, false );
    }

    /// <summary>
    /// Notifies listeners (event-based) that a trace has been altered.
    /// <param name="index">The index of the trace</param>
    /// <param name="contentsChanged">Whether the data of the trace changed</param>
    /// <param name="displaySettingsChanged">Whether the display parameters (visible, color, size, etc.) changed</param>
    /// </summary>
    public void NotifyTraceChange(uint index, bool contentsChanged, bool displaySettingsChanged)
    {
      // Set times pattern
      _trace[ index ].LastUpdated = DateTime.Now;
      OnChangeTrace ( this, new TraceUpdateEventArgs ( this, ( int )index, contentsChanged, displaySettingsChanged ) );
    }

    private void NotifyTraceVisibilityChange(object sender, EventArgs args)
    {
      ITrace trace = sender as ITrace;
      // Events from traces now owned by another collection, or with a negative index, are ignored,
      // so a trace that was moved elsewhere does not report against this collection.
      if ( trace != null && trace.Index >= 0 && this == trace.Owner ) {
        OnTraceVisibilityChanged ( this, new TraceUpdateEventArgs ( this, trace.Index, false, true ) );
      }
    }

    /// <summary>
    /// The last used display settings.
    /// </summary>
    public DisplaySettings LastUsedDisplaySettings {
      get { return _lastUsedDisplaySettings; }
    }
    #endregion ---------------------------- ------------------

    #region ------------------------- UNDO ---------------------------------------

    /// <summary>
    /// If an operation is entirely finished and the change is affecting no other trace or is isolated, then
    /// use this function for undo. Call PopUndo if cancelled.
    /// </summary>
    /// <param name="index">the trace index</param>
    public void PushUndo(uint index)
    {
      MakeSureIsValidTraceIndex ( index );
      // The snapshot is taken before the caller modifies the trace, so Undo restores the data as
      // it was at this moment.
      ITraceUndoInfo info = TraceUndoFactory.CreateUndoInfo ( index, _trace[ index ].data );
      _undoBuffer.Push ( info );
      // A new edit makes the redo history meaningless, so it is dropped.
      _redoBuffer.Clear ( ); // performing a new task -> redo is no longer possible
    }

    /// <summary>
    /// Remove the last undo information.
    /// </summary>
    public void PopUndo( )
    {
      if ( _undoBuffer.Count > 0 ) {
        _undoBuffer.Pop ( );
      }
    }

    /// <summary>
    /// Undoes the last operation if possible. Calls any UpdateTracesDependingOn
    /// that needs to be called.
    /// </summary>
    /// <returns>-1: no undo possible, otherwise the index of the changed trace</returns>
    public int Undo()
    {
      return UndoOperation ( _undoBuffer, _redoBuffer );
    }

    /// <summary>
    /// Redoes the last undo operation.
    /// </summary>
    /// <returns>-1: no redo possible, otherwise the index of the changed trace</returns>
    public int Redo()
    {
      return UndoOperation ( _redoBuffer, _undoBuffer );
    }

    /// <summary>
    /// In case of undo, use a _undoBuffer as a source stack, and use a destination stack. 
    /// </summary>
    /// <param name="sourceStack"></param>
    /// <param name="destinationStack"></param>
    private int UndoOperation(Stack<ITraceUndoInfo> sourceStack, Stack<ITraceUndoInfo> destinationStack)
    {
      // Undo and Redo share this path with the stacks swapped: undo pops from the undo stack and
      // pushes the current state onto the redo stack, and redo does the reverse.
      if ( sourceStack.Count == 0 ) {
        return -1;
      }
      ITraceUndoInfo lastUndoInfo = sourceStack.Pop ( );
      RedoUndoOperation ( lastUndoInfo, destinationStack );
      return ( int )lastUndoInfo.TraceIndex;
    }

    private void RedoUndoOperation(ITraceUndoInfo lastUndoInfo, Stack<ITraceUndoInfo> redoStack)
    {
      uint traceIndex = lastUndoInfo.TraceIndex;
      MakeSureIsValidTraceIndex ( traceIndex );
      // The current data is saved on the opposite stack before it is overwritten, so the operation
      // can be reversed again.
      PushRedo ( traceIndex, redoStack );
      lastUndoInfo.Undo ( _trace[ traceIndex ] );

      // The data of the trace was modified and the RealTimeOption of the trace might also be affected.
      OnUpdatedTrace ( traceIndex );
    }

    private void PushRedo(uint index, Stack<ITraceUndoInfo> redoStack)
    {
      MakeSureIsValidTraceIndex ( index );
      ITraceUndoInfo info = TraceUndoFactory.CreateUndoInfo ( index, _trace[ index ].data );
      redoStack.Push ( info );
    }

    public int LevelsOfUndo()
    {
      return _undoBuffer.Count;
    }

    public int LevelsOfRedo()
    {
      return _redoBuffer.Count;
    }

    public bool UndoAvailable()
    {
      return _undoBuffer.Count > 0;
    }

    public bool RedoAvailable()
    {
      return _redoBuffer.Count > 0;
    }
    #endregion

    /// <summary>
    /// Copy contents of 'source' to 'destination'.
    /// </summary>
    /// <param name="destination">The trace receiving data.</param>
    /// <param name="source">The trace to get data from.</param>
    public void CopyTrace(uint destination, uint source)
    {
      MakeSureIsValidTraceIndex ( destination );
      MakeSureIsValidTraceIndex ( source );
      if ( destination == source ) {
        throw new ArgumentException ( "Cannot copy a trace to itself.", "destination" );
      }

      // The destination's previous contents go on the undo stack first, so a copy can be undone.
      PushUndo ( destination );
      _trace[ destination ].data = _trace[ source ].data.Clone ( );

      NotifyTraceChange ( destination, true, true );
    }

    /// <summary>
    /// Remove trace 'index' from this trace collection.
    /// </summary>
    /// <param name="index">The trace to remove. An exception is thrown if this is
    /// out of bounds.</param>
    public void RemoveTrace(uint index)
    {
      MakeSureIsValidTraceIndex ( index );
      uint previousValue = _indexOfActiveTrace;
      // Checked before shifting, because the removed trace was active and its index no longer
      // refers to the same trace afterward.
      bool setDefaultActive = ( _indexOfActiveTrace == index );

      // Traces above index shift down by one; the last slot is cleared and the array is shrunk by
      // one.
      for ( uint i = index; i < _numberOfTraces - 1; ++i ) {
        _trace[ i ] = _trace[ i + 1 ];
      }
      _trace[ _numberOfTraces - 1 ] = null;
      Array.Resize( ref _trace, ( int ) ( _numberOfTraces - 1 ) );
      // With active index 0 and index 0 removed, this uint decrement wraps around to
      // uint.MaxValue; the setDefaultActive reset further down puts it back to 0.
      if ( _indexOfActiveTrace >= index ) {
        _indexOfActiveTrace--;
      }
      _numberOfTraces--;

      // Check for all the traces whether they depend on the deleted trace -> make it fixed
      // if so. Update trace indices in the updating dependance.
      for ( uint i = 0; i < _numberOfTraces; ++i ) {
        // Traces derived from the removed trace are turned into fixed traces so they keep their
        // current values; the others have their source indices renumbered for the shift.
        if ( _trace[ i ].DependsOn ( index ) ) {
          _trace[ i ].SetToFix ( );
        } else {
          _trace[ i ].GetUpdateOption ( ).OnRemovedTraceIndex ( index );
        }
      }
      // Any part of undo buffers using this trace must be removed.
      if ( setDefaultActive ) {
        _indexOfActiveTrace = 0;
      }
      if ( UndoAvailable ( ) ) {
        // The undo and redo stacks are given the index of the removed trace.
        _undoBuffer.OnRemovedTraceIndex ( index );
      }
      if ( RedoAvailable ( ) ) {
        _redoBuffer.OnRemovedTraceIndex ( index );
      }

      // Every trace from index upward now has a new index, so each one is reported as changed.
      for ( int i = (int)index; i < _trace.Length; ++i ) {
        NotifyTraceChange ( ( uint )i, true, true );
      }
      if ( _indexOfActiveTrace != previousValue ) {
        NotifyChangedActiveTrace ( ( int )previousValue, true );
      }
    }

    /// <summary>
    /// Move trace 'from' to the position 'destination', pushing the traces in between downwards or upwards. 
    /// </summary>
    /// <param name="destination">Where to move the trace to.</param>
    /// <param name="from">Which trace to move.</param>
    public void MoveTrace(uint destination, uint from)
    {
      MakeSureIsValidTraceIndex ( destination );
      MakeSureIsValidTraceIndex ( from );
      if ( destination == from ) {
        throw new ArgumentException ( "Cannot move a trace to itself.", "destination" );
      }

      uint previousValue = _indexOfActiveTrace;
      // oldIndices[i] ends up holding the previous index of the trace now in slot i. For example,
      // moving from 1 to 3 with four traces gives {0,2,3,1}, and the inverse newIndices is
      // {0,3,1,2}.
      uint[ ] oldIndices = new uint[ _numberOfTraces ];
      for ( uint i = 0; i < _numberOfTraces; ++i ) {
        oldIndices[ i ] = i;
      }

      Trace tempTrace = _trace[ from ];
      if ( from < destination ) {
        // Traces in between c and d will be moved downwards in the list by one index
        for ( uint i = from; i < destination; ++i ) {
          _trace[ i ] = _trace[ i + 1 ];
          oldIndices[ i ] = oldIndices[ i + 1 ];
        }
        // Update the active trace index if possible (=if it's not the trace being moved)
        if ( _indexOfActiveTrace > from && _indexOfActiveTrace <= destination ) {
          _indexOfActiveTrace--;
        } else if ( _indexOfActiveTrace == from ) {
          _indexOfActiveTrace = destination;
        }
      } else {
        // Traces in between c and d will be moved upwards in the list by one index
        for ( uint i = from; i >= destination + 1; --i ) {
          _trace[ i ] = _trace[ i - 1 ];
          oldIndices[ i ] = oldIndices[ i - 1 ];
        }
        // Update the active trace index if possible (=if it's not the trace being moved)
        if ( _indexOfActiveTrace >= destination && _indexOfActiveTrace < from ) {
          _indexOfActiveTrace++;
        } else if ( _indexOfActiveTrace == from ) {
          _indexOfActiveTrace = destination;
        }
      }
      _trace[ destination ] = tempTrace;
      oldIndices[ destination ] = from;

      // Update indices all dependencies
      uint[ ] newIndices = new uint[ _numberOfTraces ];
      // Inverts the permutation so that each trace's source references can map an old index to its
      // new one.
      for ( uint i = 0; i < _numberOfTraces; ++i ) {
        newIndices[ oldIndices[ i ] ] = i;
      }
      for ( uint i = 0; i < _numberOfTraces; ++i ) {
        _trace[ i ].GetUpdateOption ( ).RearrangeTraceIndices ( newIndices );
      }

      // Every slot between the two positions now holds a different trace, so each is reported as
      // changed.
      for ( uint i = Math.Min ( destination, from ); i <= Math.Max ( destination, from ); ++i ) {
        NotifyTraceChange ( i, true, true );
      }
      if ( _indexOfActiveTrace != previousValue ) {
        NotifyChangedActiveTrace ( ( int )previousValue, true );
      }
    }

    /// <summary>
    /// Save all non-empty traces into file fileName.
    /// </summary>
    /// <param name="fileName">The file to write traces to.</param>
    /// <param name="format">The file format.</param>
    public void SaveToFile(string fileName, SpectrumFileFormat format)
    {
      // The default TextFileOptions value is passed as is; the text options are not forwarded to
      // the writer in this overload either.
      SaveToFile ( fileName, format, default, new SelteTia.FileIOInterface());
    }

    /// <summary>
    /// Save all non-empty traces into file fileName.
    /// </summary>
    /// <param name="fileName">The file to write traces to.</param>
    /// <param name="format">The file format.</param>
    /// <param name="optionsForSavingTextFile">The text file options, such as delimeter etc.</param>
    public void SaveToFile(string fileName, SpectrumFileFormat format,
      TextFileOptions optionsForSavingTextFile)
    {
      SaveToFile ( fileName, format, optionsForSavingTextFile, new SelteTia.FileIOInterface());
    }

    /// <summary>
    /// Save all non-empty traces into file fileName.
    /// </summary>
    /// <param name="fileName">The file to write traces to.</param>
    /// <param name="format">The file format.</param>
    /// <param name="optionsForSavingTextFile">The text file options, such as delimeter etc.</param>
    public void SaveToFile(string fileName, SpectrumFileFormat format,
      TextFileOptions optionsForSavingTextFile, SelteTia.IFileIO fileIO)
    {
      if ( fileName is null ) {
        throw new ArgumentNullException ( "fileName", "File name for saving trace collection was null." );
      }
      if ( string.IsNullOrWhiteSpace ( fileName ) ) {
        throw new ArgumentException ( "File name for saving trace collection was empty.",
          "fileName" );
      }
      // Writes all non-empty traces whether they are visible or not.
      List<SelteTia.SpectrumStruct> spectra = ListAllSpectrumStructs ( false );
      if ( spectra.Count == 0 ) {
        return;
      }
      if ( fileIO.WriteSpectra ( spectra, fileName, ( int )format ).Failure ) {
        throw new IOException ( "Failed to write the traces to file." );
      }
      // The configurations attached by ListAllSpectrumStructs exist only for the write, so they
      // are removed after it succeeds. If the write throws, they stay attached.
      ClearAllSpectrumConfigurations ( );
    }

    /// <summary>
    /// Save the non-empty traces (optionally only the visible ones) into file fileName in the background.
    /// </summary>
    /// <param name="fileName">The file to write traces to.</param>
    /// <param name="format">The file format.</param>
    /// <param name="optionsForSavingTextFile">The text file options, such as delimeter etc.</param>
    public void SaveToFileAsynchronously(string fileName, SpectrumFileFormat format,
      TextFileOptions optionsForSavingTextFile,
      SelteTia.AsynchronousFileIOData asynchMetaData, bool onlyVisible)
    {
      if ( fileName is null ) {
        throw new ArgumentNullException ( "fileName", "File name for saving trace collection was null." );
      }
      if ( string.IsNullOrWhiteSpace ( fileName ) ) {
        throw new ArgumentException ( "File name for saving trace collection was empty.",
          "fileName" );
      }
      List<SelteTia.SpectrumStruct> spectra = ListAllSpectrumStructs ( onlyVisible );
      if ( spectra.Count == 0 ) {
        return;
      }
      if ( AsyncFileWriteCallback == null ) {
        // The delegate is kept in a field so it stays reachable for as long as the native writer
        // may call it.
        AsyncFileWriteCallback = AsyncFileWriteProgressCB;
      }
      SelteTia.FileIOInterface fileIO = new SelteTia.FileIOInterface();
      asynchMetaData.SetCallback ( AsyncFileWriteCallback );
      // Only one file name is tracked, so a second save started before the first finishes replaces
      // the name reported in progress events.
      _spectrumFileNameBeingSaved = fileName;
      if ( fileIO.WriteSpectraAsynchronously ( spectra, fileName, ( int )format, asynchMetaData ).Failure ) {
        throw new IOException ( "Failed to write the traces to file." );
      }
    }
    private string _spectrumFileNameBeingSaved;
    /// <summary>
    /// Report of asynchronous file saved.
    /// </summary>
    private SelteTia.DotNetFileIOProgressCallback AsyncFileWriteCallback;
    private void AsyncFileWriteProgressCB(uint identifier, SelteTia.FTSFlag status,
      double percent_progress, string errorMessages)
    {
      // On any status other than complete, the file name is dropped and the temporary
      // configurations are cleared. After a completed write they are left attached.
      if ( ( int )SelteTia.FTSFlag.STATUS_COMPLETE != ( int )status ) {
        _spectrumFileNameBeingSaved = null;
        ClearAllSpectrumConfigurations ( );
      }
      FileWriteProgress ( this, FileIOProgressEventArgsFactory.CreateFileIOProgressEventArgs ( identifier,
        status, percent_progress, errorMessages, _spectrumFileNameBeingSaved ) );
    }

    private List<SelteTia.SpectrumStruct> ListAllSpectrumStructs(bool onlyVisible)
    {
      List<SelteTia.SpectrumStruct> spectra =
        new List<SelteTia.SpectrumStruct>();
      foreach ( Trace t in NonEmptyTraces ( onlyVisible ) ) {
        SpectrumBase s = t.Spectrum as SpectrumBase;
        if ( s != null ) {
          UpdateSpectrumConfiguration ( t, s );
          spectra.Add ( s.ViewData ( ) );
        }
      }
      return spectra;
    }

    private void UpdateSpectrumConfiguration(Trace singleTrace, SpectrumBase spec)
    {
      // The trace configuration is placed in the spectrum log, created if needed, so that it is
      // written to the file along with the data.
      SpectrumLog log = ( spec.Log == null ) ? new SpectrumLog ( spec ) : spec.Log;
      log.Configuration = singleTrace.Configuration;
      spec.Log = log;
    }

    private void ClearAllSpectrumConfigurations()
    {
      foreach ( object o in NonEmptyTraces ( onlyVisible: false ) ) {
        SpectrumBase s = ( ( ITrace )o ).Spectrum as SpectrumBase;
        if ( s != null && s.Log != null ) {
          s.Log.Configuration = null;
        }
      }
    }

    /// <summary>
    /// Read the indicated file and store its data into the indicated trace.
    /// </summary>
    /// <param name="index">The trace index to store the file data into.</param>
    /// <param name="fileName">The file to read spectrum from. If the file contains more than 1 spectrum, then be default the first is read.</param>
    public void LoadFromFile(uint index, string fileName)
    {
      LoadFromFile ( index, fileName, 0, new SelteTia.FileIOInterface() );
    }

    /// <summary>
    /// Read the indicated file and store its data into the indicated trace.
    /// </summary>
    /// <param name="index">The trace index to store the file data into.</param>
    /// <param name="fileName">The file to read spectrum from. If the file contains more than 1 spectrum, then be default the first is read.</param>
    public void LoadFromFile(uint index, string fileName, SelteTia.IFileIO fileIO)
    {
      LoadFromFile ( index, fileName, 0, fileIO );
    }

    /// <summary>
    /// Read the indicated file and store its data into the indicated trace.
    /// </summary>
    /// <param name="index">The trace index to store the file data into.</param>
    /// <param name="fileName">The file to read spectrum from.</param>
    /// <param name="indexOfSpectrumToRead">The 0-based index of the spectrum to read; generally this is 0.</param>
    public void LoadFromFile(uint index, string fileName, uint indexOfSpectrumToRead,
      SelteTia.IFileIO fileIO)
    {
      MakeSureIsValidTraceIndex ( index );
      if ( string.IsNullOrWhiteSpace ( fileName ) ) {
        throw new ArgumentException ( "Invalid file name, cannot load a trace from an empty file.",
          "fileName" );
      }

      int numberOfSpectraInFile = fileIO.CountSpectraInFile ( fileName );
      // Only a negative count is rejected here; a count of zero is caught by the next check for
      // every requested index.
      if ( numberOfSpectraInFile < 0 ) {
        throw new FileLoadException ( "No spectrum exist in file" );
      } else if ( ( uint )numberOfSpectraInFile <= indexOfSpectrumToRead ) {
        throw new FileLoadException ( "Requested spectrum number does not exist in file" );
      }

      // A library trace buffer at slot 0 is reused as the read target for every load.
      SelteTia.TraceSpectrumStruct spectrum =
        SelteTia.LibraryTrace.GetTrace ( 0 );
      if ( fileIO.ReadSpectrum ( spectrum, fileName, indexOfSpectrumToRead ).Failure ) {
        throw new FileLoadException ( "Error reading spectrum file" );
      }
      // Set trace parameters.
      CopySpectrumToTrace ( index, spectrum );
      // Only the file name is stored, not the full path.
      _trace[ index ].data.FileName = FileSystem.GetFileName ( fileName );
      NotifyTraceChange ( index, true, true );
    }

    /// <summary>
    /// Copy the digitized spectrum into a given spectrum trace. This function may cause an exception.
    /// </summary>
    /// <param name="destinationTrace">The 0-based index number of the spectrum trace.</param>
    /// <param name="spec">The spectrum to be copied in.</param>
    private TraceDataWithArray CopySpectrumToTrace(uint destinationTrace, SelteTia.SpectrumStruct spec)
    {
      MakeSureIsValidTraceIndex ( destinationTrace );
      TraceDataWithArray foo = TraceDataWithArray.Wrap(SpectrumFactory.CreateSpectrum(spec));
      _trace[ destinationTrace ].data = foo;
      UpdateTraceMetaData ( foo );
      return foo;
    }

    /// <summary>
    /// Reset the settings of all the traces and send a message for each trace to be updated.
    /// Any windows displaying traces should display only the write trace after this step. Used for starting a 
    /// new session where all current traces are to be removed.
    /// </summary>
    public int ResetTraces()
    {
      // Trace 0 becomes the visible write trace and becomes active; every other trace is set to
      // fixed and hidden. Data and undo history are not cleared.
      for ( uint i = 0; i < _trace.Length; ++i ) {
        if ( i == 0 ) {
          ActiveTraceIdx = 0;
          _trace[ 0 ].UpdateSource = default;
          _trace[ 0 ].SetToWriteFromUpdateSource ( );
          _trace[ 0 ].Show = true;
          _trace[ 0 ].Comment = "";
          _trace[ 0 ].Name = "";
        } else {
          if ( _trace != null ) {
            _trace[ i ].SetToFix ( );
            _trace[ i ].Show = false;
            _trace[ i ].Comment = "";
            _trace[ i ].Name = "";
          }
        }
      }
      return _trace.Length;
    }

    /// <summary>
    /// If the file to be saved is part of a top level structure containing multiple files
    /// (lab session), then this method may be called to enter such meta data to the file.
    /// </summary>
    /// <param name="trace"></param>
    protected virtual void UpdateTraceMetaData(ITraceData trace)
    {

    }

  }
}
