/*
 * Implements division for every pairing of scalar, function trace and array trace, one DoMath
 * overload per pairing. Before dividing, the divisor is converted into the dividend's units.
 * Several results then have their y unit reinterpreted as no unit. Array results are written
 * either in place into the term that is the output, or into a copy made by CopyDataToOutput.
 * MathLib results go through CheckResultForFailure.
 */
using System;
using SelteTia;
using RalleLin.Data;


namespace RalleLin.TraceMath
{
	/// <summary>
	/// Division of two terms.
	/// </summary>
	public sealed class Division : BinaryMathOperator
	{
		#region Constructors

		/// <summary>
		/// Called by Parser
		/// </summary>
		public Division()
		{
		}


		/// <summary>
		/// Sets the dividend as first input and the divisor as second input.
		/// </summary>
		public Division(ITraceData nominator, ITraceData denominator)
		{
			this.SetInput(nominator);
			this.SetSecondInput(denominator);
		}
		#endregion Constructors

		#region Methods

		protected override string OperatorCharacter()
		{
			return "/";
		}
		public override int Precedence()
		{
			return 3;
		}

		public override string Name
		{
			get { return "Division"; }
		}
		protected override SpectrumMathOperator MathLibOperator
		{
			get
			{
				return SpectrumMathOperator.SpectrumMathOperatorDivision;
			}
		}
		/// <summary>
		/// The divisor is converted into the dividend's unit, using the active trace's excitation
		/// wavelength, before the plain numbers are divided. The quotient gets Unit.unknownY. A
		/// zero divisor yields an infinite or NaN double rather than an exception.
		/// </summary>
		protected override void DoMath(PhysicalValue firstArgument, PhysicalValue secondArgument)
		{
			var value1 = firstArgument;
			var value2 = firstArgument.unit.ConvertValueTo(secondArgument, this.GetExcitationWavelengthFromActiveTrace());
			m_scalarResult = new PhysicalValue(value1.value / value2.value, Unit.unknownY);
		}
		/// <summary>
		/// Works on clones, so neither input trace changes. The divisor's x and y data are
		/// converted to the dividend's units and the x range is adjusted by
		/// SetXRangeOfFirstFunction. The result is a symbolic division node, stored with no y unit
		/// and copied to the output.
		/// </summary>
		protected override void DoMath(TraceDataFunction firstArgument, TraceDataFunction secondArgument)
		{
			var f1 = firstArgument.Clone() as TraceDataFunction;
			var f2 = secondArgument.Clone() as TraceDataFunction;
			f2.ConvertXAxisDataTo(f1.GetXAxisUnit());
			f2.ConvertYAxisDataTo(f1.GetYAxisUnit());
			this.SetXRangeOfFirstFunction(f1, f2);

			f1.SetFunction(new DortaTo.Division(f1.GetFunction(), f2.GetDisplayedFunction()));
			f1.ReinterpretYAxisUnit(new NoUnit());
			this.CopyDataToOutput(f1);
		}
		/// <summary>
		/// The scalar, converted into the function's y unit, becomes a constant divisor node; the
		/// clone keeps its y unit.
		/// </summary>
		protected override void DoMath(TraceDataFunction firstArgument, PhysicalValue secondArgument)
		{
			var f1 = firstArgument.Clone() as TraceDataFunction;
			PhysicalValue value2 = f1.GetYAxisUnit().ConvertValueTo(secondArgument, double.MaxValue);

			f1.SetFunction(new DortaTo.Division(f1.GetFunction(), new DortaTo.Scalar(value2.value)));
			this.CopyDataToOutput(f1);
		}
		/// <summary>
		/// Mirror of the previous overload: the converted scalar becomes the numerator over the
		/// cloned function.
		/// </summary>
		protected override void DoMath(PhysicalValue firstArgument, TraceDataFunction secondArgument)
		{
			var f2 = secondArgument.Clone() as TraceDataFunction;
			PhysicalValue value1 = f2.GetYAxisUnit().ConvertValueTo(firstArgument, double.MaxValue);

			f2.SetFunction(new DortaTo.Division(new DortaTo.Scalar(value1.value), f2.GetFunction()));
			this.CopyDataToOutput(f2);
		}
		/// <summary>
		/// The quotient goes to whichever term is the output, or to a copy of the dividend when
		/// neither is.
		/// </summary>
		protected override void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
		{
			OperationResult res;
			if (this.OutputIsFirstTerm())
			{
				res = this.DoMathFirstTermIsOutput(firstArgument, secondArgument);
				firstArgument.ReinterpretYAxisUnit(new NoUnit()); //assume the input had a wrong unit, which would be cancelled by the division in most cases.
			}
			else if (this.OutputIsSecondTerm())
			{
				// The result must end up in the divisor's buffer. So the divisor is first brought
				// to the dividend's units and trimmed to the x range both terms share.
				this.ConvertUnitsOfTrace(secondArgument, firstArgument);
				var targetRange = secondArgument.GetXAxisRange().IntersectionWith(firstArgument.GetXAxisRange(), (double)firstArgument.ExcitationWavelengthRaman);
				TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, targetRange, this.Settings);

				// Order matters because the binary call below writes into its first spectrum.
				// Inverting the divisor and then multiplying it by the dividend leaves
				// dividend/divisor in place. For example, a divisor point of 2 becomes 0.5, and
				// 0.5 × 6 gives 3 for a dividend point of 6.
				res = MathLib.SpectrumUnaryMath(GetRawSpectrum(secondArgument), SpectrumMathOperator.SpectrumMathOperatorInvert); // n = 1/n;
				this.CheckResultForFailure(res);

				// Multiplication is done directly only when both terms already span the target
				// range with the same number of points.
				if (targetRange.Equals(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman) &&
				    targetRange.Equals(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman) &&
					firstArgument.GetSpectrum().Length == secondArgument.GetSpectrum().Length)
				{
					res = MathLib.SpectrumBinaryMath(GetRawSpectrum(secondArgument), GetRawSpectrum(firstArgument), SpectrumMathOperator.SpectrumMathOperatorMultiplication); // "1/n" or "1/n + d" is already in the first term.
				}
				else
				{
					// Otherwise a clone of the dividend is trimmed and resampled, so the dividend
					// itself stays unchanged. The shorter trace is interpolated to the longer
					// one's length; 500 points against 1000 makes both 1000.
					using (var tempData = firstArgument.Clone() as TraceDataWithArray)
					{
						//convert to the same range so that the data can be added together.
						TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, targetRange, this.Settings);
						TraceMathHelper.SetXAxisRangeOfTrace(tempData, targetRange, this.Settings);
						
						//make the same length with linear interpolation
						if (secondArgument.GetSpectrum().Length > tempData.GetSpectrum().Length)
							TraceMathHelper.SetLengthOfTrace(tempData, secondArgument.GetSpectrum(), this.Settings);
						else
							TraceMathHelper.SetLengthOfTrace(secondArgument, tempData.GetSpectrum(), this.Settings);
						
						res = MathLib.SpectrumBinaryMath(GetRawSpectrum(secondArgument), GetRawSpectrum(tempData), SpectrumMathOperator.SpectrumMathOperatorMultiplication); // "1/n" or "1/n + d" is already in the first term.
					}
				}
                secondArgument.ReinterpretYAxisUnit(new NoUnit()); 
            }
			else
			{
				var spectrumCopy = this.CopyDataToOutput(firstArgument) as TraceDataWithArray;
				res = this.DoMathFirstTermIsOutput(spectrumCopy, secondArgument);
				spectrumCopy.ReinterpretYAxisUnit(new NoUnit()); //assume the input had a wrong unit, which would be cancelled by the division in most cases.
			}
			// Checks the last MathLib result of whichever branch ran.
			this.CheckResultForFailure(res);
		}
		protected override void DoMath(TraceDataWithArray firstArgument, PhysicalValue secondArgument)
		{
			// The divisor is applied as its reciprocal in the array's y unit, so dividing by 4
			// multiplies every point by 0.25. A zero divisor makes the factor infinite.
			PhysicalValue value2 = firstArgument.GetYAxisUnit().ConvertValueTo(secondArgument, double.MaxValue);
			if (this.OutputIsFirstTerm())
			{
				TraceMathHelper.MultiplyArrayWithScalar(firstArgument, new PhysicalValue(1.0 / value2.value, new NoUnit()));
			}
			else
			{
				var spectrumCopy = this.CopyDataToOutput(firstArgument) as TraceDataWithArray;
				TraceMathHelper.MultiplyArrayWithScalar(spectrumCopy, new PhysicalValue(1.0 / value2.value, new NoUnit()));
			}
		}

		protected override void DoMath(TraceDataWithArray firstArgument, TraceDataFunction secondArgument)
		{
			// Both ranges are read before any data changes, so the definition-range check sees the
			// terms as they were on entry.
			var rangeOfFirstTerm = this.FirstTerm.XRange;
			var rangeOfSecondTerm = this.SecondTerm.XRange;
			OperationResult res;

			if (this.OutputIsFirstTerm())
			{
				// The temporary spectrum built from the function is disposed once MathLib has
				// divided the array by it.
				using (var spec = this.GetSpectrumFromFunction(secondArgument, firstArgument))
				{
					res = MathLib.SpectrumBinaryMath(GetRawSpectrum(firstArgument), GetRawSpectrum(spec), this.MathLibOperator);
					this.CheckResultForFailure(res);
				}
				firstArgument.ReinterpretYAxisUnit(new NoUnit()); //assume the input had a wrong unit, which would be cancelled by the division in most cases.
				this.CheckDefinitionRangeOfOutput(rangeOfFirstTerm, rangeOfSecondTerm, secondArgument.ExcitationWavelengthRaman);
			}
			else
			{
				using (var spec = this.GetSpectrumFromFunction(secondArgument, firstArgument))
				{
					this.CopyDataToOutput(firstArgument);
					res = MathLib.SpectrumBinaryMath(GetRawSpectrum(OutputArray), GetRawSpectrum(spec), this.MathLibOperator);
					this.CheckResultForFailure(res);

				}
				this.OutputArray.ReinterpretYAxisUnit(new NoUnit()); //assume the input had a wrong unit, which would be cancelled by the division in most cases.
				this.CheckDefinitionRangeOfOutput(rangeOfFirstTerm, rangeOfSecondTerm, firstArgument.ExcitationWavelengthRaman);

			}
		}

		/// <summary>
		/// The function is turned into a temporary spectrum and divided by the array inside it. The
		/// result is copied to the output before the temporary is disposed.
		/// </summary>
		protected override void DoMath(TraceDataFunction firstArgument, TraceDataWithArray secondArgument)
		{
			var rangeOfFirstTerm = this.FirstTerm.XRange;
			var rangeOfSecondTerm = this.SecondTerm.XRange;

			using (var spec = this.GetSpectrumFromFunction(firstArgument, secondArgument))
			{
				var res = MathLib.SpectrumBinaryMath(GetRawSpectrum(spec), GetRawSpectrum(secondArgument), this.MathLibOperator);
				this.CheckResultForFailure(res);
				spec.ReinterpretYAxisUnit(new NoUnit()); //assume the input had a wrong unit, which would be canceled by the division in most cases.
				this.CopyDataToOutput(spec);
				this.CheckDefinitionRangeOfOutput(rangeOfFirstTerm, rangeOfSecondTerm, spec.ExcitationWavelengthRaman);
			}
		}

		/// <summary>
		/// The scalar is read from FirstTerm and converted into the array's y unit. It is then
		/// divided by each point in double and stored back as float. For a scalar of 10, points 2
		/// and -5 become 5 and -2, and a point of 0 becomes infinity.
		/// </summary>
		protected override void DoMath(PhysicalValue firstArgument, TraceDataWithArray secondArgument)
		{
			ISpectrum spectrum;
			PhysicalValue val;

			if (this.OutputIsSecondTerm())
			{
				spectrum = this.OutputArray.GetSpectrum();
				val = (PhysicalValue)this.FirstTerm.GetValue();
				PhysicalValue temp = spectrum.yAxisUnit.ConvertValueTo(val, double.MaxValue);
				var dvalue = temp.value;

				for (int t = 0; t < (long)spectrum.Length; ++t)
					spectrum.Value[t] = (float)(dvalue / (double)spectrum.Value[t]);

				// The range is taken from the divided values, since the order of values depends on
				// the sign of the scalar and of each point.
				spectrum.UpdateYLimits();
			}
			else
			{
				// Same computation as above, but on a copy of the divisor, so the input trace is
				// left unchanged.
				spectrum = (this.CopyDataToOutput(secondArgument) as TraceDataWithArray).GetSpectrum();
				val = (PhysicalValue)this.FirstTerm.GetValue();
				PhysicalValue temp = spectrum.yAxisUnit.ConvertValueTo(val, double.MaxValue);
				var dvalue = temp.value;

				for (int t = 0; t < (long)spectrum.Length; ++t)
					spectrum.Value[t] = (float)(dvalue / (double)spectrum.Value[t]);

				spectrum.UpdateYLimits();
			}
		}
		#endregion Methods
	}
}
