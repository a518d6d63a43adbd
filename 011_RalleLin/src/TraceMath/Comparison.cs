using System;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// Comparisons compare two traces and return a non-scalar value.
	/// </summary>
	public abstract class Comparison : UnaryOperatorOnISpectrum, IArrayOutputOperation
	{
		/// <summary>
		/// Does the actual comparison on the given data.
		/// </summary>
		/// <param name="newData">The data to compare.</param>
		protected abstract void DoMath(TraceDataWithArray newData);

        /// <returns> The parsable string representation of this trace option (in this case comparison)</returns>
        public override string CompactDescription()
        {
            return this.ParsableString();
        }

        /// <returns> The parsable string representation of this trace option (in this case comparison)</returns>
		public override string ParsableString()
		{
			return string.Format("{0:S}({1:S})", Name, input.ParsableString());
		}

        /// <summary>
		/// Checks if two traces can be compared. Rough checks like matching y-unit or spectrum type as well
		/// as stricter checks for matching x-axis are available.
		/// </summary>
        /// <param name="firstArgument">Raw Trace Data of the first spectrum</param>
        /// <param name="secondArgument">Raw Trace Data of the second spectrum</param>
		protected bool AreComparable(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
		{
			// When the unit objects cannot be converted, the raw spectra's y units are compared;
			// equal raw y units still count as comparable.
			if (!firstArgument.GetXAxisUnit().CanConvertTo(secondArgument.GetXAxisUnit())
				|| !firstArgument.GetYAxisUnit().CanConvertTo(secondArgument.GetYAxisUnit()))
			{
				if (GetRawSpectrum(firstArgument).YAxisUnit != GetRawSpectrum(secondArgument).YAxisUnit)
					return false;
			}
			if(!BothTermsHaveSameLength(firstArgument, secondArgument)
				|| !BothTermsHaveSameType(firstArgument, secondArgument)
				|| !TermsHaveSameXAxisRange(firstArgument, secondArgument))
			{
				return false;
			}

			if (!this.Settings.IgnoreAcquisitionSettings && !BothTermsHaveSameAcquisitionSettings(firstArgument, secondArgument))
				return false;

			return true;
		}

        /// <param name="firstArgument">Raw Trace Data of the first spectrum</param>
        /// <param name="secondArgument">Raw Trace Data of the second spectrum</param>
        /// <returns>True if data values of both terms have the same length, otherwise false.</returns>
        private bool BothTermsHaveSameLength(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
		{
			SpectrumBase spectrum1 = GetSpectrum(firstArgument);
			SpectrumBase spectrum2 = GetSpectrum(secondArgument);

			// Two empty spectra are not comparable even though their lengths are equal.
			return spectrum1.Length == spectrum2.Length && spectrum1.Length != 0;
		}
        
		/// <param name="firstArgument">Raw Trace Data of the first spectrum</param>
        /// <param name="secondArgument">Raw Trace Data of the second spectrum</param>
        /// <returns>True if data values of both terms have the same type (for example: raw interferogram and raw interferogram), otherwise false.</returns>
        private static bool BothTermsHaveSameType(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
		{
			return firstArgument.Type == secondArgument.Type;
		}
        
		/// <param name="firstArgument">Raw Trace Data of the first spectrum</param>
        /// <param name="secondArgument">Raw Trace Data of the second spectrum</param>
        /// <returns>True if data values of both terms have the same xrange, otherwise false.</returns>
        private static bool TermsHaveSameXAxisRange(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
		{
			XAxisRange xRange1 = firstArgument.GetSpectrum().GetXAxisRange();
			XAxisRange xRange2 = secondArgument.GetSpectrum().GetXAxisRange();

			// Rescale xRange2 if the units do not match
			xRange2 = xRange1.Unit.ConvertValueTo(xRange2, secondArgument.GetSpectrum().ExcitationWavelengthRaman);

			// Use float precision - overlapping spectra is [1420, 1440] and the second trace have [1420.02380952381, 1439.97619047619].
			if (Math.Abs(xRange1.Low - xRange2.Low) > 0.001f * Math.Max(Math.Abs(xRange1.Low), Math.Abs(xRange2.Low)))
				return false;
			// Relative tolerance of 0.1% of the larger magnitude. Example: at 1440 the limit is
			// about 1.44, so a high end of 1439.976 passes.
			if (Math.Abs(xRange1.High - xRange2.High) > 0.001f * Math.Max(Math.Abs(xRange1.High), Math.Abs(xRange2.High)))
				return false;
			return true;
		}

		/// <param name="firstArgument">Raw Trace Data of the first spectrum</param>
        /// <param name="secondArgument">Raw Trace Data of the second spectrum</param>
        /// <returns>True if data values of both terms have the same apod, same sensitivity, same resolution, same integrationtime (for CCDSpectrum), otherwise false.</returns>
        private bool BothTermsHaveSameAcquisitionSettings(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
		{
			// If both are interferograms, we can do this test
			FTSpectrum ifg1 = GetSpectrum(firstArgument) as FTSpectrum;
			// Settings are compared only when both spectra are FT spectra; a mix of FT and non-FT
			// spectra passes this part.
			FTSpectrum ifg2 = GetSpectrum(secondArgument) as FTSpectrum;
			// If these are equal we know that both a not FTSpectra
			if (ifg1 != null && ifg2 != null )
			{
				if (ifg1.Apodization != ifg2.Apodization)
					return false ;

				if (ifg1.SensitivityMode != ifg2.SensitivityMode)
					return false ;

				if (ifg1.ResolutionMode != ifg2.ResolutionMode)
					return false ;
			}

			// If these are equal we know that both a not CCDSpectra
			CCDSpectrum cs1 = GetSpectrum(firstArgument) as CCDSpectrum;
			// Integration times must be equal to within float.Epsilon, which in practice means
			// exactly equal.
			CCDSpectrum cs2 = GetSpectrum(secondArgument) as CCDSpectrum;
			if(cs1 != null && cs2 != null )
			{
				// Use float precision
				if( Math.Abs (cs1.IntegrationTimeInSeconds - cs2.IntegrationTimeInSeconds) > float.Epsilon)
					return false ;
			}
			return true;
		}
	}
}
