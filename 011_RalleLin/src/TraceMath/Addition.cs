/*
 * Each DoMath overload handles one pairing of argument kinds: scalar, function-backed trace or
 * array-backed trace. Scalar pairs produce m_scalarResult. Function pairs build a DortaTo
 * expression tree on a clone. Array pairs first align units, x range and point count, then call
 * MathLib.SpectrumBinaryMath with the MathLibOperator value. A result is written either into the
 * term that is itself the output, or into a fresh output made by CopyDataToOutput.
 */
using System;
using System.Linq;
using SelteTia;
using DortaTo;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    /// <summary>
    /// A text math expression "A + B" conveys that at each data point we get an output value by
    /// adding the input data for A and B at that same data point.
    /// </summary>
    /// <seealso cref="ITraceMathExpression"/>
    public sealed class Addition : BinaryMathOperator
    {
        public Addition()
        { }

        public override string Name
        {
            get { return "Addition"; }
        }

        protected override string OperatorCharacter()
        {
            return "+";
        }

        public override int Precedence()
        {
            return 4;
        }

        protected override SpectrumMathOperator MathLibOperator
        {
            get { return SpectrumMathOperator.Addition; }
        }

        protected override void DoMath(PhysicalValue firstArgument, PhysicalValue secondArgument)
        {
            var firstTerm = firstArgument;
            // The second value is converted into the first value's unit before the add, so the
            // result takes the first argument's unit.
            var secondTerm = firstArgument.unit.ConvertValueTo(secondArgument, GetExcitationWavelengthFromActiveTrace());
            m_scalarResult = PhysicalValue.Add(firstTerm, secondTerm, GetExcitationWavelengthFromActiveTrace());
        }

        protected override void DoMath(TraceDataFunction firstArgument, TraceDataFunction secondArgument)
        {
            // Both functions are cloned so neither input is changed. The second term's axes are
            // converted to the first term's units, so the sum carries the first term's units and
            // uses the second term's displayed function.
            var firstTerm = firstArgument.Clone() as TraceDataFunction;
            var secondTerm = secondArgument.Clone() as TraceDataFunction;
            secondTerm.ConvertXAxisDataTo(firstTerm.GetXAxisUnit());
            secondTerm.ConvertYAxisDataTo(firstTerm.GetYAxisUnit());
            SetXRangeOfFirstFunction(firstTerm, secondTerm);
            firstTerm.SetFunction(new DortaTo.Addition(firstTerm.GetFunction(), secondTerm.GetDisplayedFunction()));
            CopyDataToOutput(firstTerm);
        }

        protected override void DoMath(TraceDataFunction firstArgument, PhysicalValue secondArgument)
        {
            var firstTerm = firstArgument.Clone() as TraceDataFunction;
            //special treatment for percentage and decibel
            if (secondArgument.unit == Unit.percent)
            {
                // A percentage scales the function rather than shifting it: +10 % gives factor 1 +
                // 10/100 = 1.1.
                var factor = 1 + secondArgument.value / 100;
                firstTerm.SetFunction(new DortaTo.Multiplication(firstTerm.GetFunction(), new Scalar(factor)));
            }
            else if (secondArgument.unit == Unit.dB)
            {
                // A decibel value also scales the function: +3 dB gives factor 10^0.3, which is
                // about 1.995.
                var factor = System.Math.Pow(10, 0.1 * secondArgument.value);
                firstTerm.SetFunction(new DortaTo.Multiplication(firstTerm.GetFunction(), new Scalar(factor)));
            }
            else
            {
                // Any other unit is converted into the trace's y unit and added as a constant
                // offset.
                PhysicalValue value2 = firstTerm.GetYAxisUnit().ConvertValueTo(secondArgument, double.MaxValue);
                firstTerm.SetFunction(new DortaTo.Addition(firstTerm.GetFunction(), new Scalar(value2.value)));
            }

            CopyDataToOutput(firstTerm);
        }

        protected override void DoMath(PhysicalValue firstArgument, TraceDataFunction secondArgument)
        {
            // Unlike the function-plus-scalar case, there is no percent or dB branch here. The
            // scalar is converted to the y unit and becomes the left operand.
            var secondTerm = secondArgument.Clone() as TraceDataFunction;
            PhysicalValue value2 = secondTerm.GetYAxisUnit().ConvertValueTo(firstArgument, double.MaxValue);
            secondTerm.SetFunction(new DortaTo.Addition(new Scalar(value2.value), secondTerm.GetFunction()));
            CopyDataToOutput(secondTerm);
        }

        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
        {
            OperationResult result;
            // There are three cases. Either the first term is the output and is modified in place,
            // or the second term is the output and is modified in place, or the first term is
            // copied to the output and the output serves as the first term.
            if (OutputIsFirstTerm())
            {
                result = DoMathFirstTermIsOutput(firstArgument, secondArgument);
            }
            else if (OutputIsSecondTerm())
            {
                ConvertUnitsOfTrace(secondArgument, firstArgument);
                // Both traces are restricted to the intersection of their x ranges, so only the
                // overlapping points are summed.
                XAxisRange xRange = secondArgument.GetXAxisRange().IntersectionWith(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman);
                TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, xRange, Settings);
                if (// they're not just equal, they're the same
                    xRange.Equals(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman) &&
                    xRange.Equals(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman) &&
					// and the length of the spectrum is the same
					firstArgument.GetSpectrum().Length == secondArgument.GetSpectrum().Length)
                {
                    // This is the fast path, taken when both traces already span exactly the
                    // intersection with equal point counts. Swapping the operand order does not
                    // change a sum.
                    result = MathLib.SpectrumBinaryMath(GetRawSpectrum(secondArgument), GetRawSpectrum(firstArgument), MathLibOperator);
                }
                else
                {
                    // The first input is cloned so it stays untouched, and the clone is disposed
                    // when the block ends.
                    using (TraceDataWithArray temporarySecondInput = (TraceDataWithArray)firstArgument.Clone())
                    {
                        TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, xRange, Settings);
                        TraceMathHelper.SetXAxisRangeOfTrace(temporarySecondInput, xRange, Settings);
					    // The trace with fewer points is set to the length of the longer one. For
					    // example, with 1000 and 500 points, the 500-point trace becomes 1000
					    // points.
					    if(secondArgument.GetSpectrum().Length > temporarySecondInput.GetSpectrum().Length)
					    {
		                    TraceMathHelper.SetLengthOfTrace(temporarySecondInput, secondArgument.GetSpectrum(), Settings);
	                    }
	                    else
	                    {
		                    TraceMathHelper.SetLengthOfTrace(secondArgument, temporarySecondInput.GetSpectrum(), Settings);
	                    }
                        result = MathLib.SpectrumBinaryMath(GetRawSpectrum(secondArgument), GetRawSpectrum(temporarySecondInput), MathLibOperator);
                    }
                }
            }
            else
            {
                TraceDataWithArray output = (TraceDataWithArray)CopyDataToOutput(firstArgument);
                result = DoMathFirstTermIsOutput(output, secondArgument);
            }
            // A failing OperationResult from any branch is raised here.
            CheckResultForFailure(result);
        }

        protected override void DoMath(TraceDataWithArray firstArgument, PhysicalValue secondArgument)
        {
            if (OutputIsFirstTerm())
            {
                // When the output is a separate trace, the first argument is copied to it first,
                // so the scalar is added to the copy rather than to the input.
                TraceMathHelper.AddScalarToArray(firstArgument, secondArgument);
            }
            else
            {
                TraceMathHelper.AddScalarToArray((TraceDataWithArray)CopyDataToOutput(firstArgument), secondArgument);
            }
        }

        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataFunction secondArgument)
        {
            // The definition ranges of both terms are captured before the math so they can be
            // checked against the output afterwards.
            XAxisRange firstDefRange = FirstTerm.XRange;
            XAxisRange secondDefRange = SecondTerm.XRange;
            // build a temporary spectrum from the function
            if (OutputIsFirstTerm())
            {
                using (var temporarySpectrum = GetSpectrumFromFunction(secondArgument, firstArgument))
                {
                    OperationResult result = MathLib.SpectrumBinaryMath(GetRawSpectrum(firstArgument), GetRawSpectrum(temporarySpectrum), MathLibOperator);
                    CheckResultForFailure(result);
                }
                CheckDefinitionRangeOfOutput(firstDefRange, secondDefRange, secondArgument.ExcitationWavelengthRaman);
            }
            else
            {
                using (var temporarySpectrum = GetSpectrumFromFunction(secondArgument, firstArgument))
                {
                    // The first argument is copied to the output inside the using block, so the
                    // temporary spectrum is still alive when it is added to OutputArray.
                    CopyDataToOutput(firstArgument);
                    OperationResult result = MathLib.SpectrumBinaryMath(GetRawSpectrum(OutputArray), GetRawSpectrum(temporarySpectrum), MathLibOperator);
                    CheckResultForFailure(result);
                }
                CheckDefinitionRangeOfOutput(firstDefRange, secondDefRange, firstArgument.ExcitationWavelengthRaman);
            }
        }

        protected override void DoMath(TraceDataFunction firstArgument, TraceDataWithArray secondArgument)
        {
            XAxisRange firstDefRange = FirstTerm.XRange;
            XAxisRange secondDefRange = SecondTerm.XRange;
            // Here the temporary spectrum receives the sum and is then copied to the output. Both
            // steps must happen before the using block disposes it.
            using (var temporarySpectrum = GetSpectrumFromFunction(firstArgument, secondArgument))
            {
                OperationResult result = MathLib.SpectrumBinaryMath(GetRawSpectrum(temporarySpectrum), GetRawSpectrum(secondArgument), MathLibOperator);
                CheckResultForFailure(result);
                CopyDataToOutput(temporarySpectrum);
                CheckDefinitionRangeOfOutput(firstDefRange, secondDefRange, temporarySpectrum.ExcitationWavelengthRaman);
            }
        }
        protected override void DoMath(PhysicalValue firstArgument, TraceDataWithArray secondArgument)
        {
            // Addition commutes, so scalar-plus-array reuses the array-plus-scalar path.
            DoMath(secondArgument, firstArgument);
        }
    }
}
