using System;
using System.Linq;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// BinaryOperatorForSpectroscopy
	/// </summary>
	public abstract class BinaryOperatorForSpectroscopy : BinaryOperator
	{
		/// <summary>
		/// Constructor used by the derived operators.
		/// </summary>
		protected BinaryOperatorForSpectroscopy() { }

		/// <summary>
		/// Returns true if the inputs are not functions. This is overridden to false because we can't calculate a function from a spectrum, and
		/// that is a behavior of this operator.
		/// </summary>
		/// <value></value>
		public override bool IsFunction { get { return false; } }

		/// <summary>
		/// Returns the XRange of the first trace of the trace math as spectroscopy operator only process traces that have the same xrange.
		/// </summary>
		/// <value></value>
		public override XAxisRange XRange { get { return FirstTerm.XRange; } }

		/// <summary>
		/// Returns a concise human-readable description of this trace option.
		/// </summary>
		/// <returns></returns>
		public override string CompactDescription()
		{
			return string.Format("{0:S}({1:S}, {2:S})", Name, FirstTerm.CompactDescription(), SecondTerm.CompactDescription());
		}

		/// <summary>
		/// Returns a string describing this operations and its arguments.
		/// </summary>
		public override string ParsableString()
		{
			return string.Format("{0:S}({1:S}, {2:S})", Name, FirstTerm.ParsableString(), SecondTerm.ParsableString());
		}

		/// <summary>
		/// Check parameters before executing the trace math operation.
		/// This metho was overridden to include the restrinctions for these operations,
		///  operand1 and operand2 must not be scalar, must be measured, and if spectra have different units thrown an exception to the user.
		/// </summary>
		protected override void CheckParameters()
		{
			// Base checks run first, so null, empty, type and range failures are reported before
			// the stricter rules of this class.
			base.CheckParameters();

			// Function checks
			if (FirstTerm.IsFunction || SecondTerm.IsFunction)
				throw new CalculationFailureException("Cannot calculate " + Name + " with a math function as argument. Both arguments must be either scalar values or spectra.");


			// Check the type of the two terms
			if (FirstTerm.IsScalar && SecondTerm.IsScalar)
				return;

			// Scalar checks
			if (FirstTerm.IsScalar || SecondTerm.IsScalar)
				throw new CalculationFailureException("Cannot calculate " + Name + " with a scalar and a spectrum as argument. Both arguments must be either scalar values or spectra.");

            // Spectrum checks
			if (!FirstTerm.IsScalar && !SecondTerm.IsScalar)
			{
                // Only measured emission spectra are accepted; a null cast result here throws
                // NullReferenceException.
                TraceDataWithArray data1 = FirstTerm.GetData() as TraceDataWithArray;
                if (data1.Type != SpectrumType.EmissionSpectrum)
                {
                    throw new CalculationFailureException("Cannot calculate " + Name + " with the first argument not being a measured spectrum.");
                }

                TraceDataWithArray data2 = SecondTerm.GetData() as TraceDataWithArray;
                if (data2.Type != SpectrumType.EmissionSpectrum)
                {
                    throw new CalculationFailureException("Cannot calculate " + Name + " with the second argument not being a measured spectrum.");
                }

                // Input spectra have different units
                if (!data1.GetYAxisUnit().CanConvertTo(data2.GetYAxisUnit()))
				{
					throw new CalculationFailureException("Cannot calculate " + Name + " when the two arguments have different y-axis units.");
				}

			}
		}

	}
}
