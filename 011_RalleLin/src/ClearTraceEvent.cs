namespace RalleLin
{
	/// <summary>
	/// Event raised to notify subscribers that a trace has been cleared.
	/// </summary>
	public class TraceClearEventArgs : TraceChangeEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TraceClearEventArgs"/> class.
		/// </summary>
		/// <param name="traceIndex">The index of the cleared trace.</param>
		/// <param name="selection">Controls which traces shall be cleared.</param>
		public TraceClearEventArgs(uint traceIndex, TraceSelection selection) : base(traceIndex)
		{
			// The base is built with an empty property name, so ChangedProperty is always empty
			// for clear events.
			this.Selection = selection;
		}

		/// <summary>
		/// Contains which traces shall be cleared
		/// </summary>
		public TraceSelection Selection { get; private set; }
	}
}
