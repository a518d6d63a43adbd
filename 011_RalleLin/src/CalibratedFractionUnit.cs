/*
 * Converts values, spectra and function expressions between the calibrated intensity code and the
 * calibrated log intensity code for the two subclasses that share this base. Each path picks its
 * operation from the source unit. A linear source is taken to its base-10 logarithm, and a log
 * source is raised as a power of ten. Any other source raises ConversionException, except that a
 * spectrum marked as having no unit is only relabelled.
 */
using System;
using DortaTo;
using SelteTia;
using RalleLin.MathFunctions;

namespace RalleLin
{
	public abstract class CalibratedFractionUnit : YAxisUnit
	{
		#region Protected methods
		
		protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
		{
			if (previousUnit == Unit.calibratedIntensity)
			{
				// Zero and negative intensities have no logarithm, so they map to 0.0, the same
				// result as an input of 1.0; for example, -0.5 and 1.0 both give 0.0.
				if (value <= 0.0) 
				{
					return 0.0;
				}
				return Math.Log10(value);
			}
			if (previousUnit == Unit.calibratedLogIntensity)
			{
				return Math.Pow(10.0, value);
			}         

			throw new ConversionException(this, previousUnit);
		}

		protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
		{
			if (spectrum.YAxisUnit == (Int32)this)
			{
				return;
			}
			
			// A spectrum with no unit only receives this unit's code, and its values stay as they
			// are.
			if (spectrum.YAxisUnit == Unit.noUnit)
			{
				spectrum.YAxisUnit = (Int32) this;
			}
			else if (spectrum.YAxisUnit == Unit.calibratedIntensity)
			{
				LibraryMath math = new LibraryMath();
				if (math.LogSpectrum(spectrum, 10).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32) this;
			}
			else if (spectrum.YAxisUnit == Unit.calibratedLogIntensity)
			{
				LibraryMath math = new LibraryMath();
				if (math.PowSpectrum(spectrum, 10.0).Failure)
				{
					throw new ConversionException(this, spectrum);
				}
				spectrum.YAxisUnit = (Int32) this;
			}
			else
			{
				throw new ConversionException(this, spectrum);
			}
		}

		public override void ConvertFunctionTo(IFunction function)
		{
			if (Equals(function.OutputUnit))
			{
				return;
			}
			
			if (function.OutputUnit == Unit.calibratedIntensity)
			{
				function.function = new Log10(function.function);
				function.OutputUnit = Copy();
			}
			else if (function.OutputUnit == Unit.calibratedLogIntensity)
			{
				function.function = new Pow10(function.function);
				function.OutputUnit = Copy();
			}
			else
			{
				throw new ConversionException(this, function);
			}
		}
		#endregion

		#region Public methods

		public override bool CanConvertTo(Unit otherUnit)
		{
			return otherUnit is CalibratedFractionUnit;
		}

		#endregion
	}
}
