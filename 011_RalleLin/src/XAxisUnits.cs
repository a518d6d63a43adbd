using System;

namespace RalleLin
{
	/// <summary>
	/// A class managing the different X Axis unit possibilities
	/// </summary>
	public static class XAxisUnits
	{
		/// <summary>
		/// Get all valid X Axis units for a given view type
		/// </summary>
		/// <param name="view">The view to parse</param>
		/// <returns>The relevant unit selection (i.e., what allows unit switch)</returns>
		public static Unit[] AllowedXUnitInView(DisplayView view)
		{
			// Returns a new array on each call, so callers may change it. A view not listed throws
			// ArgumentException.
			switch (view)
			{
				case (DisplayView.Spectrum):
					Unit[] spectrumUnits = {
					                       	Unit.nmVac,
					                       	Unit.nmVac,
					                       	Unit.nmAir,
					                       	Unit.wavenumbers,
					                       	Unit.hz,
					                       	Unit.Kelvin
					                       };
					return spectrumUnits;
				case (DisplayView.Interferogram):
					Unit[] interfUnits = {
					                     	Unit.cm
					                     };
					return interfUnits;
				// Raw interferogram and oscilloscope sampling have no physical axis, so only pixel
				// positions are offered.
				case (DisplayView.RawInterferogram):
				case (DisplayView.OscilloscopeSampling):
					Unit[] rawInterfUnits = {
					                        	Unit.pixels
					                        };
					return rawInterfUnits;
				case (DisplayView.RawSpectrum):
					Unit[] rawUnits = {
						Unit.pixels
					};
					return rawUnits;
				default:
					throw new ArgumentException(String.Format("Unknown view: {0:D}.", (Int32) view));
			}
		}
	}
}
