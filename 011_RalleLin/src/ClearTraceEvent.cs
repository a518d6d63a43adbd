namespace RalleLin
{
	/// <summary>
	/// Represents the type which to clear -> Spectrum or spectral range
	/// </summary>
	public enum TraceSelection
	{
		/// <summary>
		/// Clears only the spectrum parts of a spectra
		/// </summary>
		SPECTRUM,
		/// <summary>
		/// Clears only the spectral range of a spectra
		/// </summary>
		WAVELENGTHS,
        /// <summary>
        /// Selects both the spectrum and the wavelength values.
        /// </summary>
        ALL
	}

	/// <summary>
	/// Event raised to notify subscribers that a trace has been cleared.
	/// </summary>
	public class TraceClearEventArgs : TraceChangeEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TraceClearEventArgs"/> class.
		/// </summary>
		/// <param name="traceIndex">The index of the cleared trace.</param>
		/// <param name="selection">Controls wether the spectrum or the wavelenths values shall be cleared.</param>
		public TraceClearEventArgs(uint traceIndex, TraceSelection selection) : base(traceIndex)
		{
			// The base is built with an empty property name, so ChangedProperty is always empty
			// for clear events.
			this.Selection = selection;
		}

		/// <summary>
		/// Contains whether wewant to clear the TraceSelection or the wavelength values
		/// </summary>
		public TraceSelection Selection { get; private set; }
	}
}
