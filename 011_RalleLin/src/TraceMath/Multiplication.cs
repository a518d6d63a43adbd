/*
 * Implements the binary * operator, with precedence 3, for every pairing of scalar, function and
 * array-trace operands. Each overload brings the second operand into the first operand's units,
 * combines the data and leaves the product in the operation output. Array paths hand the
 * arithmetic to MathLib.SpectrumBinaryMath with the Multiplication operator; function paths build
 * a DortaTo.Multiplication expression. When the output is one of the operands the work happens in
 * place; otherwise the first operand is copied to the output first. Products of two traces get
 * NoUnit, and a product of two scalars gets a null unit.
 */
using System;
using DortaTo;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class Multiplication : BinaryMathOperator
    {
        public Multiplication()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return "Multiplication";
            }
        }

        protected override string OperatorCharacter()
        {
            return "*";
        }

        public override int Precedence()
        {
            return 3;
        }

        protected override SpectrumMathOperator MathLibOperator
        {
            get
            {
                return SpectrumMathOperator.Multiplication;
            }
        }

        protected override void DoMath(PhysicalValue firstArgument, PhysicalValue secondArgument)
        {
            PhysicalValue x = firstArgument;
            // The second scalar is converted into the first scalar's unit before the values are
            // multiplied. The active trace's excitation wavelength is passed along for conversions
            // that need it.
            PhysicalValue y = firstArgument.unit.ConvertValueTo(secondArgument, GetExcitationWavelengthFromActiveTrace());
            // The product is stored with a null unit.
            m_scalarResult = new PhysicalValue(x.value * y.value, null);
        }

        protected override void DoMath(TraceDataFunction firstArgument, TraceDataFunction secondArgument)
        {
            // Both functions are cloned, so the unit conversions below leave the inputs unchanged.
            TraceDataFunction convertedFirstTerm = firstArgument.Clone() as TraceDataFunction;
            TraceDataFunction convertedSecondTerm = secondArgument.Clone() as TraceDataFunction;
            convertedSecondTerm.ConvertXAxisDataTo(convertedFirstTerm.GetXAxisUnit());
            convertedSecondTerm.ConvertYAxisDataTo(convertedFirstTerm.GetYAxisUnit());

            // The first clone's x range is set from both functions before the product is built.
            SetXRangeOfFirstFunction(convertedFirstTerm, convertedSecondTerm);

            // The first clone's function is multiplied by the second's displayed function, and the
            // result is marked unitless.
            convertedFirstTerm.SetFunction(new DortaTo.Multiplication(convertedFirstTerm.GetFunction(), convertedSecondTerm.GetDisplayedFunction()));
            convertedFirstTerm.ReinterpretYAxisUnit(new NoUnit());
            CopyDataToOutput(convertedFirstTerm);
        }

        protected override void DoMath(TraceDataFunction firstArgument, PhysicalValue secondArgument)
        {
            TraceDataFunction convertedData = firstArgument.Clone() as TraceDataFunction;
            // The scalar is converted into the function's y-axis unit and then multiplied in as a
            // constant DortaTo.Scalar.
            PhysicalValue convertedScalar = convertedData.GetYAxisUnit().ConvertValueTo(secondArgument);
            convertedData.SetFunction(new DortaTo.Multiplication(convertedData.GetFunction(), new DortaTo.Scalar(convertedScalar.value)));

            CopyDataToOutput(convertedData);
        }

        protected override void DoMath(PhysicalValue firstArgument, TraceDataFunction secondArgument)
        {
            TraceDataFunction convertedData = secondArgument.Clone() as TraceDataFunction;
            PhysicalValue convertedScalar = convertedData.GetYAxisUnit().ConvertValueTo(firstArgument);
            // Same as the overload above, but with the scalar as the left factor.
            convertedData.SetFunction(new DortaTo.Multiplication(new DortaTo.Scalar(convertedScalar.value), convertedData.GetFunction()));

            CopyDataToOutput(convertedData);
        }

        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
        {
            OperationResult operationResult;

            // Three cases. If the output is the first operand, the first operand is changed in
            // place. If the output is the second operand, the second operand is changed in place
            // with the first as multiplier. Otherwise the first operand is copied to the output
            // and the product is computed there.
            if (OutputIsFirstTerm())
            {
                operationResult = DoMathFirstTermIsOutput(firstArgument, secondArgument);
                firstArgument.ReinterpretYAxisUnit(new NoUnit());
            }
            else
                if (OutputIsSecondTerm())
                {
                    // The units of the two traces are aligned, and the second operand is cut to
                    // the x range both cover, using the first operand's Raman excitation
                    // wavelength.
                    ConvertUnitsOfTrace(secondArgument, firstArgument);
                    XAxisRange intersectingRange = secondArgument.GetXAxisRange().IntersectionWith(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman);
                    TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, intersectingRange, Settings);
                    // Direct multiplication runs only when both ranges equal the intersection and
                    // the spectra have equal length, e.g. 1024 points over the same range on both
                    // sides.
                    if (intersectingRange.Equals(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman)
                        && intersectingRange.Equals(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman)
                        && firstArgument.GetSpectrum().Length == secondArgument.GetSpectrum().Length)
                    {
                        operationResult = MathLib.SpectrumBinaryMath(GetRawSpectrum(secondArgument), GetRawSpectrum(firstArgument), MathLibOperator);
                    }
                    else
                    {
                        // Otherwise a clone of the first operand is cut to the same range. The
                        // shorter of the two is then brought to the longer one's length through
                        // SetLengthOfTrace. The clone is disposed afterwards, so the first operand
                        // itself keeps its data.
                        using (TraceDataWithArray tempTerm = firstArgument.Clone() as TraceDataWithArray)
                        {
                            TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, intersectingRange, Settings);
                            TraceMathHelper.SetXAxisRangeOfTrace(tempTerm, intersectingRange, Settings);
                            if (secondArgument.GetSpectrum().Length > tempTerm.GetSpectrum().Length)
                                TraceMathHelper.SetLengthOfTrace(tempTerm, secondArgument.GetSpectrum(), Settings);
                            else
                                TraceMathHelper.SetLengthOfTrace(secondArgument, tempTerm.GetSpectrum(), Settings);
                            operationResult = MathLib.SpectrumBinaryMath(GetRawSpectrum(secondArgument), GetRawSpectrum(tempTerm), MathLibOperator);
                        }
                    }
                    secondArgument.ReinterpretYAxisUnit(new NoUnit());
                }
                else
                {
                    TraceDataWithArray outputData = CopyDataToOutput(firstArgument) as TraceDataWithArray;
                    operationResult = DoMathFirstTermIsOutput(outputData, secondArgument);
                    outputData.ReinterpretYAxisUnit(new NoUnit());
                }


            // All three branches report through this one failure check.
            CheckResultForFailure(operationResult);
        }

        protected override void DoMath(TraceDataWithArray firstArgument, PhysicalValue secondArgument)
        {
            // Multiplication by a scalar is left to TraceMathHelper, applied either to the first
            // operand in place or to a copy placed in the output.
            if (OutputIsFirstTerm())
            {
                TraceMathHelper.MultiplyArrayWithScalar(firstArgument, secondArgument);
            }
            else
            {
                TraceMathHelper.MultiplyArrayWithScalar(CopyDataToOutput(firstArgument) as TraceDataWithArray, secondArgument);
            }
        }

        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataFunction secondArgument)
        {
            // Both terms' x ranges are captured first and later handed to
            // CheckDefinitionRangeOfOutput.
            XAxisRange firstRange = FirstTerm.XRange;
            XAxisRange secondRange = SecondTerm.XRange;

            if (OutputIsFirstTerm())
            {
                // GetSpectrumFromFunction builds a temporary array trace from the function and the
                // array operand; the using block disposes it after the multiplication.
                using (TraceDataWithArray spectrumFromFunction = GetSpectrumFromFunction(secondArgument, firstArgument))
                {
                    OperationResult result = MathLib.SpectrumBinaryMath(GetRawSpectrum(firstArgument), GetRawSpectrum(spectrumFromFunction), MathLibOperator);
                    CheckResultForFailure(result);
                }
                CheckDefinitionRangeOfOutput(firstRange, secondRange, secondArgument.ExcitationWavelengthRaman);
            }
            else
            {
                using (TraceDataWithArray spectrumFromFunction = GetSpectrumFromFunction(secondArgument, firstArgument))
                {
                    // The array operand is copied to the output first, so the multiplication runs
                    // on OutputArray.
                    CopyDataToOutput(firstArgument);
                    OperationResult result = MathLib.SpectrumBinaryMath(GetRawSpectrum(OutputArray), GetRawSpectrum(spectrumFromFunction), MathLibOperator);
                    CheckResultForFailure(result);
                }
                CheckDefinitionRangeOfOutput(firstRange, secondRange, firstArgument.ExcitationWavelengthRaman);
            }
        }

        protected override void DoMath(TraceDataFunction firstArgument, TraceDataWithArray secondArgument)
        {
            XAxisRange firstRange = FirstTerm.XRange;
            XAxisRange secondRange = SecondTerm.XRange;

            using (TraceDataWithArray spectrumFromFunction = GetSpectrumFromFunction(firstArgument, secondArgument))
            {
                OperationResult result = MathLib.SpectrumBinaryMath(GetRawSpectrum(spectrumFromFunction), GetRawSpectrum(secondArgument), MathLibOperator);
                CheckResultForFailure(result);
                // Here the temporary trace holds the product, and it is copied to the output
                // before it is disposed.
                CopyDataToOutput(spectrumFromFunction);
                CheckDefinitionRangeOfOutput(firstRange, secondRange, spectrumFromFunction.ExcitationWavelengthRaman);
            }
        }

        protected override void DoMath(PhysicalValue firstArgument, TraceDataWithArray secondArgument)
        {
            // Multiplication commutes, so scalar times array reuses the array-times-scalar
            // overload.
            DoMath(secondArgument, firstArgument);
        }
    }
}
