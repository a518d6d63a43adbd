namespace FTSUserInterface.Controllers
{
	using System;
	using RalleLin;
	using RalleLin.Data;
	using RalleLin.TraceMath;

	/// <summary>
	/// Base class for a controller to manipulate traces.
	/// </summary>
	public abstract class TraceManipulationController
	{
		/// <summary>
		/// The trace collection that is manipulated.
		/// </summary>
		protected ITraceCollection traces { get; private set; }
		private ITraceDataOwner _allTraceCollections;

		/// <summary>
		/// The current display view.
		/// </summary>
		protected DisplayView CurrentDisplayView { get; set; }

		/// <summary>
		/// The status message that will be returned.
		/// </summary>
		protected string StatusMessage { get; set; }

		/// <summary>
		/// The ui interface object that we need to notify.
		/// </summary>
		private ITraceLoadInterface _traceLoadInterface;

		/// <summary>
		/// Gets the input trace.
		/// </summary>
		protected uint InputTrace { get; private set; }

		/// <summary>
		/// Gets the output trace.
		/// </summary>
		protected uint OutputTrace { get; set; }

		/// <summary>
		/// Derived classes must call one of the RegisterTraces overloads before using traces,
		/// InputTrace or OutputTrace.
		/// </summary>
		protected TraceManipulationController() {}

		/// <summary>
		/// Sets the display view. This resets the 'selected' traces that this controller works with
		/// </summary>
		/// <param name="view">The currently visible display view.</param>
		protected void SetView(DisplayView view)
		{
			// Requires the ITraceDataOwner registration; after the ITraceCollection overload
			// _allTraceCollections is null and this call would throw.
			this.traces = _allTraceCollections.GetTracesInView(view);
			this.CurrentDisplayView = view;
		}

		/// <summary>
		/// Register the trace collection to manipulate and the display vew into <see cref="ITraceDataOwner"/>. Throws an exception if allTraces is null.
		/// </summary>
		/// <param name="allTraces">A trace data owner consting of spectrum and interferogram traces.</param>
		/// <param name="view">The current display view.</param>
		public virtual void RegisterTraces(ITraceDataOwner allTraces, DisplayView view)
		{
			if (allTraces == null)
			{
				throw new ArgumentNullException(nameof(allTraces), "There seems to be an error in the code, attempted to do math on a null trace collection.");
			}

			this._allTraceCollections = allTraces;
			this.SetView(view);
			// Input and output default to the active trace of the newly selected view.
			SetDefaultInputAndOutputTrace();
		}

		/// <summary>
		/// Register the trace collection to manipulate and the display vew into <see cref="ITraceDataOwner"/>. Throws an exception if traces are null.
		/// </summary>
		/// <param name="traces">A trace collection, consisting of either interferogram or spectrum traces.</param>
		/// <param name="view">The current display view.</param>
		public virtual void RegisterTraces(ITraceCollection traces, DisplayView view)
		{
			if (traces == null)
			{
				throw new ArgumentNullException(nameof(traces), "There seems to be an error in the code, attempted to do math on a null trace collection.");
			}

			// Cleared so that an owner from an earlier registration is not used against this
			// single collection.
			this._allTraceCollections = null;
			this.traces = traces;
			this.CurrentDisplayView = view;
			SetDefaultInputAndOutputTrace();
		}

		private void SetDefaultInputAndOutputTrace()
		{
			InputTrace = traces.ActiveTraceIdx;
			OutputTrace = traces.ActiveTraceIdx;
		}

		/// <summary>
		/// Register the gui for notification purposes. 
		/// </summary>
		/// <param name="gui">The owner of a particular trace.</param>
		/// <remarks>Ideally, the owner of this controller implements the <see cref="ITraceLoadInterface"/> interface.</remarks>
		public virtual void RegisterGUIInterface(ITraceLoadInterface gui)
		{
			this._traceLoadInterface = gui;
		}

		/// <summary>
		/// Push this trace as undo without modifying it.
		/// </summary>
		protected void PushUndo()
		{
			// Records the current output trace so a later PopUndo can restore it.
			traces.PushUndo(OutputTrace);
		}

		/// <summary>
		/// Pop the undo and replace the trace with the undone one.
		/// </summary>
		protected void PopUndo()
		{
			traces.PopUndo();
		}

		/// <summary>
		/// Notifies the interface of success. Only required when a new trace was created and stored.
		/// </summary>
		protected void NotifyGUIOfSuccess()
		{
			// The GUI registration is optional; without one, success is silently not reported.
			if (_traceLoadInterface != null)
			{
				_traceLoadInterface.OnRawTraceLoaded(OutputTrace);
				_traceLoadInterface.RefreshGraph(false, false);
			}
		}
	}
}
