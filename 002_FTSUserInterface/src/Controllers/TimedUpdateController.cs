namespace FTSUserInterface.Controllers
{
	using System;
	using System.Timers;

	/// <summary>
	/// Used for timed and dependent updates in the GUI
	/// </summary>
	/// <remarks>
	/// This contoller implements IDisposable, check to dispose carefully.
	/// </remarks>
	internal class TimedUpdateController : IDisposable
	{
		/// <summary>
		/// Elapsed event handler for timed update.
		/// </summary>
		public EventHandler Update = (a, b) => { };

		private bool _isDisposed;

		private uint _updateCounter;
		private uint _oldUpdateCounter;
		private Timer _timer;

		/// <summary>
		/// Construct a 'TimedUpdateController' object.
		/// </summary>
		/// <param name="updateInterval">Specifies the time interval when timeout occures.</param>
		public TimedUpdateController(int updateInterval)
		{
			_updateCounter = 0;
			_oldUpdateCounter = 0;

			// Elapsed runs on a thread-pool thread, so Update handlers that touch the UI must
			// marshal themselves.
			_timer = new Timer(updateInterval);
			_timer.Elapsed += OnTimedEvent;
			_timer.Start();

			_isDisposed = false;
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Calls dispose.
		/// </summary>
		~TimedUpdateController()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if (this._isDisposed)
			{
				return;
			}

			// The finalizer path leaves the timer alone, since it may already have been finalized.
			if (disposing)
			{
				// Dispose managed resources.
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
			}

			// Indicate that the instance has been disposed.
			_isDisposed = true;
		}

		/// <summary>
		/// Should be called, if the trace has changed.
		/// </summary>
		public void NotifyOfUpdate()
		{
			// Only a counter is bumped here; the actual refresh waits for the next tick, so bursts
			// of changes are coalesced into one Update per interval.
			_updateCounter++;
		}

		/// <summary>
		/// Should be used in thd OnTimerEvent routine, if the trace has changed.
		/// </summary>
		public bool TraceHasUpdatedSinceLastTimerEvent
		{
			get
			{
				// Inequality rather than greater-than, so the check still holds after the uint
				// counter wraps around.
				return _oldUpdateCounter != _updateCounter;
			}
		}

		/// <summary>
		/// Elapsed event handler.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			if (TraceHasUpdatedSinceLastTimerEvent)
			{
				// The counter is recorded before Update is raised, so changes made during the
				// handler trigger another refresh on the next tick.
				_oldUpdateCounter = _updateCounter;
				Update(this, EventArgs.Empty);
			}
		}
	}
}
