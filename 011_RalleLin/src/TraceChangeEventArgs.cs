namespace RalleLin
{
	/// <summary>
	/// Event raised to notify subscribers that a trace has changed.
	/// </summary>
	public class TraceChangeEventArgs : System.EventArgs
	{
		/// <summary>
		/// Creates a <see cref="TraceChangeEventArgs"/> containing the provided Trace index.
		/// </summary>
		/// <param name="traceIndex"></param>
		public TraceChangeEventArgs(uint traceIndex) : this(traceIndex, string.Empty)
		{
		}

		/// <summary>
		/// Creates a <see cref="TraceChangeEventArgs"/> containing the provided Trace index.
		/// </summary>
		/// <param name="traceIndex"></param>
		public TraceChangeEventArgs(uint traceIndex, string propertyName)
		{
			// The index is unsigned, so a trace index can never be negative here.
			TraceIndex = traceIndex;
			// A null property name is stored as an empty string, so subscribers never see null in
			// ChangedProperty.
			ChangedProperty = (propertyName == null ? string.Empty : propertyName);
		}

		/// <summary>
		/// Gets the index of the changed trace.
		/// </summary>
		public uint TraceIndex { get; private set; }

		/// <summary>
		/// Gets the name of the changed property.
		/// </summary>
		public string ChangedProperty { get; private set; }
	}
}
