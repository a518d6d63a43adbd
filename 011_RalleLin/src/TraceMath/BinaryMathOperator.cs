using System;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// We implement binary math operations at a basic level based on the OSA Math library.
	/// Since for Left and Right terms as well as the output itself could be raw or processed traces, we have a
	/// number of specialized functions to combine the terms in different ways - yet the functions for all
	/// supported binary operations like +, -, / and * are very similar.
	/// </summary>
	public abstract class BinaryMathOperator : BinaryOperator
	{
		protected abstract string OperatorCharacter();

		public override bool IsFunction
		{
			get
			{
				// The result is a function only when both operands are functions; otherwise it is
				// sampled data.
				return FirstTerm.IsFunction && SecondTerm.IsFunction;
			}
		}
		/// <summary>
		/// Gives an English description of the math operation in longhand.
		/// </summary>
		/// <returns></returns>
		public override string FullDescription()
		{
			return string.Format("{0:S} {1:S} {2:S}", ArgumentAsOperationString(FirstTerm), OperatorCharacter(), ArgumentAsOperationString(SecondTerm)); ;
		}

		public override string CompactDescription()
		{
			return string.Format("{0:S}{1:S}{2:S}", ArgumentAsCompactString(FirstTerm), OperatorCharacter(), ArgumentAsCompactString(SecondTerm));
		}

		public override string ParsableString()
		{
			return string.Format("{0:S}{1:S}{2:S}", ArgumentAsParsableString(FirstTerm), OperatorCharacter(), ArgumentAsParsableString(SecondTerm));
		}

		protected abstract SelteTia.SpectrumMathOperator MathLibOperator { get; }

		/// <summary>
		/// The first argument is modified in place and holds the result; the second stays unchanged
		/// because resampling works on a clone.
		/// </summary>
		protected virtual OperationResult DoMathFirstTermIsOutput(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
		{
			// make sure all traces have the same units
			ConvertUnitsOfTrace(firstArgument, secondArgument);
			OperationResult result;
			XAxisRange xRange = firstArgument.GetXAxisRange().IntersectionWith(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman);
			if (// they're not just equal, they're the same
                xRange.Equals(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman) &&
				// they're not just equal, they're the same
                xRange.Equals(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman) &&
				// and the length of the spectrum is the same
				firstArgument.GetSpectrum().Length == secondArgument.GetSpectrum().Length)
			{
				result = MathLib.SpectrumBinaryMath(GetRawSpectrum(firstArgument), GetRawSpectrum(secondArgument), MathLibOperator);
			}
			else
			{
				using (TraceDataWithArray temporarySecondInput = (TraceDataWithArray)secondArgument.Clone())
				{
					// Both traces are cut to the common x range before their point counts are
					// matched.
					TraceMathHelper.SetXAxisRangeOfTrace(firstArgument, xRange, Settings);
					TraceMathHelper.SetXAxisRangeOfTrace(temporarySecondInput, xRange, Settings);
					if (firstArgument.GetSpectrum().Length > temporarySecondInput.GetSpectrum().Length)
					{
						TraceMathHelper.SetLengthOfTrace(temporarySecondInput, firstArgument.GetSpectrum(), Settings);
					}
					else
					{
						TraceMathHelper.SetLengthOfTrace(firstArgument, temporarySecondInput.GetSpectrum(), Settings);
					}
					result = MathLib.SpectrumBinaryMath(GetRawSpectrum(firstArgument), GetRawSpectrum(temporarySecondInput), MathLibOperator);
				}
			}
			return result;
		}
	}
}
