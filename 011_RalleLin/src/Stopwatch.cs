/*
 * Adapts System.Diagnostics.Stopwatch to IStopwatch by passing every member straight through to
 * one private timer created in the constructor, so callers depend on the interface rather than the
 * framework class.
 */
using System.Diagnostics;

namespace RalleLin
{
	internal class Stopwatch : IStopwatch
	{
		private System.Diagnostics.Stopwatch _timer;

		public Stopwatch()
		{
			_timer = new System.Diagnostics.Stopwatch();
		}

		public System.TimeSpan Elapsed
		{
			get { return _timer.Elapsed; }
		}

		public long ElapsedMilliseconds
		{
			get { return _timer.ElapsedMilliseconds; }
		}

		public long ElapsedTicks
		{
			get { return _timer.ElapsedTicks; }
		}

		public bool IsRunning
		{
			get { return _timer.IsRunning; }
		}

		public void Reset()
		{
			_timer.Reset();
		}

		public void Restart()
		{
			_timer.Restart();
		}

		public void Start()
		{
			_timer.Start();
		}

		public void Stop()
		{
			_timer.Stop();
		}
	}
}
