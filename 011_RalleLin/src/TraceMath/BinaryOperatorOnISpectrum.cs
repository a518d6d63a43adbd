/*
 * Rejects scalar and function terms so that only array data reaches the subclass math, and
 * requires both inputs to have convertible y-axis and x-axis units. The base checks run first, so
 * unset, empty or differently typed terms fail before these rules.
 */
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// BinaryOperatorOnISpectrum
	/// </summary>
	public abstract class BinaryOperatorOnISpectrum : BinaryOperator
	{
		/// <summary>
		/// Check parameters before executing the trace math operation.
		/// </summary>
		protected override void CheckParameters()
		{
			// The base call also copies Settings into both terms, which the IsScalar and
			// IsFunction checks below then read.
			base.CheckParameters();

			// Scalar?
			if (FirstTerm.IsScalar)
				throw new CalculationFailureException("Cannot calculate " + Name + " with the first argument being a scalar value. Only spectra are accepted as arguments");

			if (SecondTerm.IsScalar)
				throw new CalculationFailureException("Cannot calculate " + Name + " with the second argument being a scalar value. Only spectra are accepted as arguments");

			// Function?
			if (FirstTerm.IsFunction)
				throw new CalculationFailureException("Cannot calculate " + Name + " with the first argument being a math function. Only spectra are accepted as arguments");

			if (SecondTerm.IsFunction)
				throw new CalculationFailureException("Cannot calculate " + Name + " with the second argument being a math function. Only spectra are accepted as arguments");

			// Scalar and function terms have been rejected above, so each term's data is read here
			// as array data.
			TraceDataWithArray spectrum1 = FirstTerm.GetData() as TraceDataWithArray;
			TraceDataWithArray spectrum2 = SecondTerm.GetData() as TraceDataWithArray;

			// Input data has different units
			if (!spectrum1.GetYAxisUnit().CanConvertTo(spectrum2.GetYAxisUnit()))
			{
				// The y-axis units are tested before the x-axis units, so inputs that differ in
				// both report only the y-axis.
				throw new CalculationFailureException("Could not calculate " + Name + ". Inputs have different y-axis units.");
			}

			// Input data has different units
			if (!spectrum1.GetXAxisUnit().CanConvertTo(spectrum2.GetXAxisUnit()))
			{
				throw new CalculationFailureException("Could not calculate " + Name + ". Inputs have different x-axis units.");
			}
		}
	}
}
