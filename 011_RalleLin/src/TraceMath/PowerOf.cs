/*
 * Raises a base to an exponent for each pairing of scalar, trace function and array trace, with
 * the first argument as the base and the second as the exponent. Two scalars go through Math.Pow
 * into m_scalarResult. Any pairing of functions or scalars without an array builds a symbolic
 * DortaTo.PowerOf expression. Pairings with an array trace are worked element by element in Single
 * arrays, which recomputes YMin/YMax and sets the y unit to noUnit. When OutputIsFirstTerm or
 * OutputIsSecondTerm, that term's data is changed in place; otherwise a term is first copied into
 * the output with CopyDataToOutput and the copy is changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTo;

using RalleLin.Data;

namespace RalleLin.TraceMath
{
    /// <summary>
    /// Performs the PowerOf binary math operator on the two operation arguments, given by the SetInput functions.
    /// </summary>
    public sealed class PowerOf : BinaryMathOperator
    {
        public PowerOf()
        {
        }

        #region IOperation Members
        /// <summary>
        /// Gets the name of the operation.
        /// </summary>
        public override string Name
        {
            get { return "PowerOf"; }
        }

        protected override String OperatorCharacter()
        {
            return "^";
        }

        protected override SelteTia.SpectrumMathOperator MathLibOperator
        {
            get { return SelteTia.SpectrumMathOperator.Power; }
        }

        /// <summary>
        /// Performs maths on two scalar arguments.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(PhysicalValue firstArgument, PhysicalValue secondArgument)
        {
            PhysicalValue xValue = firstArgument;
            // The exponent is converted into the base's unit, using the active trace's excitation
            // wavelength, before Math.Pow. The result is always stored without a unit, so 2 ^ 3
            // gives 8 with Unit.noUnit.
            PhysicalValue yValue = firstArgument.unit.ConvertValueTo(secondArgument, GetExcitationWavelengthFromActiveTrace());

            double value = Math.Pow(xValue.value, yValue.value);
            m_scalarResult = new PhysicalValue(value, Unit.noUnit);
        }

        /// <summary>
        /// Performs maths on two trace function arguments.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(TraceDataFunction firstArgument, TraceDataFunction secondArgument)
        {
            // Both functions are cloned so that unit conversion and range changes never reach the
            // input arguments.
            TraceDataFunction functionPowerOf = (TraceDataFunction)firstArgument.Clone();
            TraceDataFunction functionExponent = (TraceDataFunction)secondArgument.Clone();

            // What unit to the data of the exponent function are in?
            functionExponent.ConvertXAxisDataTo(functionPowerOf.GetXAxisUnit());
            functionExponent.ConvertYAxisDataTo(functionPowerOf.GetYAxisUnit());

            // This runs after the exponent's x data are converted to the base's x unit, so both
            // functions use one axis when their ranges are combined.
            SetXRangeOfFirstFunction(functionPowerOf, functionExponent);

            // The base's own function is combined with the exponent's displayed function into one
            // symbolic expression. The expression is evaluated later, not sampled here.
            functionPowerOf.SetFunction(new DortaTo.PowerOf(functionPowerOf.GetFunction(), functionExponent.GetDisplayedFunction()));
            functionPowerOf.ReinterpretYAxisUnit(new NoUnit());

            CopyDataToOutput(functionPowerOf);
        }

        /// <summary>
        /// Performs maths on two arguments that represent a trace function and a trace.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(TraceDataFunction firstArgument, TraceDataWithArray secondArgument)
        {
            // Both term ranges are read before any data is changed, so
            // CheckDefinitionRangeOfOutput compares the ranges the terms had on entry.
            var xAxisRangeFirst = FirstTerm.XRange;
            var xAxisRangeSecond = SecondTerm.XRange;

            // The function is turned into a spectrum with help from the trace argument. The using
            // block disposes that temporary spectrum only after CopyDataToOutput has copied it, or
            // cloned it if no output was set.
            using (TraceDataWithArray spectrum = GetSpectrumFromFunction(firstArgument, secondArgument))
            {
                PowerOfArray(spectrum, secondArgument);
                CopyDataToOutput(spectrum);
                CheckDefinitionRangeOfOutput(xAxisRangeFirst, xAxisRangeSecond, spectrum.ExcitationWavelengthRaman);
            }
        }

        /// <summary>
        /// Performs maths on two arguments that represent a trace function and a scalar.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(TraceDataFunction firstArgument, PhysicalValue secondArgument)
        {
            TraceDataFunction output = (TraceDataFunction)firstArgument.Clone();
            
            // Where the scalar-with-scalar case passes the active trace's excitation wavelength,
            // this conversion passes double.MaxValue. The scalar exponent is converted into the
            // function's y unit.
            PhysicalValue yValue = output.GetYAxisUnit().ConvertValueTo(secondArgument, double.MaxValue);
            
            output.SetFunction(new DortaTo.PowerOf(output.GetFunction(), new DortaTo.Scalar(yValue.value)));
            output.ReinterpretYAxisUnit(new NoUnit());

            CopyDataToOutput(output);
        }

        /// <summary>
        /// Performs maths on two arguments that represent a scalar and a trace function.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(PhysicalValue firstArgument, TraceDataFunction secondArgument)
        {
            TraceDataFunction output = (TraceDataFunction)secondArgument.Clone();
            
            // The scalar here is the base and the function is the exponent, so the operand order
            // inside DortaTo.PowerOf is reversed from the case above.
            PhysicalValue yValue = output.GetYAxisUnit().ConvertValueTo(firstArgument, double.MaxValue);
            
            output.SetFunction(new DortaTo.PowerOf(new DortaTo.Scalar(yValue.value), output.GetFunction()));
            output.ReinterpretYAxisUnit(new NoUnit());
            
            CopyDataToOutput(output);
        }

        /// <summary>
        /// The output trace is the base and is overwritten in place. The exponent trace is only
        /// read.
        /// </summary>
        private static void PowerOfArray(TraceDataWithArray outputTrace, TraceDataWithArray exponentTrace)
        {
            // Only lengths are compared here, so two traces with equal lengths but different x
            // grids are still paired index by index.
            if (outputTrace.GetLength() != exponentTrace.GetLength())
            {
                throw new CalculationFailureException("Cannot calculate the power of one trace raised to another, the length of the two traces must equal.");
            }

            // Peform maths and update y-extrema of output - this could go wrong if different traces are in different y-units.
            ISpectrum outputSpectrum = outputTrace.GetSpectrum();
            ISpectrum exponentSpectrum = exponentTrace.GetSpectrum();

            IList<Single> outputArray = outputSpectrum.Value;
            IList<Single> exponentArray = exponentSpectrum.Value;
            
            // The names are swapped against their use: yMinimum, seeded with double.MinValue and
            // raised by Math.Max, ends as the largest result. yMaximum ends as the smallest. That
            // is why they are stored crosswise below.
            double yMinimum = double.MinValue;
            double yMaximum = double.MaxValue;

            for (Int32 index = 0; index < outputSpectrum.Length; ++index)
            {
                // Math.Pow returns NaN for a negative base with a non-integer exponent, for
                // example -8 ^ 0.5.
                double result = Math.Pow(outputArray[index], exponentArray[index]);
                yMaximum = Math.Min(yMaximum, result);
                yMinimum = Math.Max(yMinimum, result);
                // The cast to Single turns results beyond float range into infinity, for example
                // 10 ^ 40.
                outputArray[index] = (Single)result;
            }
            outputSpectrum.yAxisUnit = Unit.noUnit;
            outputSpectrum.YMin = yMaximum;
            outputSpectrum.YMax = yMinimum;
        }

        /// <summary>
        /// Do the maths when the first term is the output.
        /// 1. Unit conversion.
        /// 2. Interpolation.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override SelteTia.OperationResult DoMathFirstTermIsOutput(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
        {
            // The first trace is converted into the second trace's x and y units. If the first
            // trace is empty, its units are only reinterpreted.
            ConvertUnitsOfTrace(firstArgument, secondArgument);

            // Calculate range of trace results (inside our outside).
            var mergedXRange = firstArgument.GetXAxisRange().IntersectionWith(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman);

            // The fast path is taken only when both ranges already equal their intersection and
            // the lengths match. Then the arrays line up point for point without clipping or
            // resampling.
            if (mergedXRange.Equals(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman) && mergedXRange.Equals(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman)
                && firstArgument.GetSpectrum().Length == secondArgument.GetSpectrum().Length)
            {
                PowerOfArray(firstArgument, secondArgument);
            }
            else
            {
                // Only a clone of the exponent trace is clipped and resampled, so the caller's
                // second argument keeps its data. The first trace is the output and is changed
                // directly.
                using (TraceDataWithArray newSecondArgument = secondArgument.Clone() as TraceDataWithArray)
                {
                    TraceMathHelper.SetXAxisRangeOfTrace(firstArgument, mergedXRange, this.Settings);
                    TraceMathHelper.SetXAxisRangeOfTrace(newSecondArgument, mergedXRange, this.Settings);
                    // The length is compared using the clone after clipping.
                    if (firstArgument.GetSpectrum().Length > newSecondArgument.GetSpectrum().Length)
                    {
                        // The shorter trace is resampled to the longer one's length. For example,
                        // 600 base points against 500 exponent points after clipping stretch the
                        // exponent clone to 600.
                        TraceMathHelper.SetLengthOfTrace(newSecondArgument, firstArgument.GetSpectrum(), this.Settings);
                    }
                    else
                    {
                        TraceMathHelper.SetLengthOfTrace(firstArgument, newSecondArgument.GetSpectrum(), this.Settings);
                    }
                    PowerOfArray(firstArgument, newSecondArgument);
                }
            }
            // Failures surface as exceptions from PowerOfArray or the helpers, so a returned
            // result always reports success.
            return new SelteTia.OperationResult(SelteTia.FTSFlag.Success);
        }

        /// <summary>
        /// Performs maths on two arguments that represent a two traces.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
        {
            // There are three cases. The output may be the first term, the second term, or
            // neither. In the last case the first term is copied into the output and the copy
            // takes the first-term path.
            if (OutputIsFirstTerm())
            {
                DoMathFirstTermIsOutput(firstArgument, secondArgument);
                return;
            }
            else if (OutputIsSecondTerm())
            {
                // With the exponent as output, the second trace is converted into the first's
                // units and clipped to the shared range. The base is then worked on as a clone.
                ConvertUnitsOfTrace(secondArgument, firstArgument);

                // Calculate range of trace results (inside our outside).
                var mergedXRange = secondArgument.GetXAxisRange().IntersectionWith(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman);
                TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, mergedXRange, this.Settings);
                // The base is cloned so that clipping and resampling never change the first
                // argument. The clone receives the power results, and these are copied into the
                // output at the end.
                using (TraceDataWithArray firstArgumentCopy = (TraceDataWithArray)firstArgument.Clone())
                {
                    if (mergedXRange.Equals(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman) && mergedXRange.Equals(firstArgumentCopy.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman)
                        && firstArgumentCopy.GetSpectrum().Length == secondArgument.GetSpectrum().Length)
                    {
                        PowerOfArray(firstArgumentCopy, secondArgument);
                    }
                    else
                    {
                        TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, mergedXRange, this.Settings);
                        TraceMathHelper.SetXAxisRangeOfTrace(firstArgumentCopy, mergedXRange, this.Settings);
                        if (secondArgument.GetSpectrum().Length > firstArgumentCopy.GetSpectrum().Length)
                        {
                            TraceMathHelper.SetLengthOfTrace(firstArgumentCopy, secondArgument.GetSpectrum(), this.Settings);
                        }
                        else
                        {
                            TraceMathHelper.SetLengthOfTrace(secondArgument, firstArgumentCopy.GetSpectrum(), this.Settings);
                        }
                        PowerOfArray(firstArgumentCopy, secondArgument);
                    }
                    CopyDataToOutput(firstArgumentCopy);
                }
            }
            else
            {
                // The return value of DoMathFirstTermIsOutput is not checked, because that method
                // always reports success.
                TraceDataWithArray firstArgumentCopy = (TraceDataWithArray)CopyDataToOutput(firstArgument);
                DoMathFirstTermIsOutput(firstArgumentCopy, secondArgument);
            }
        }

        /// <summary>
        /// The scalar is the base and each array element is the exponent. For example, 2 ^ [0, 1,
        /// 3] gives [1, 2, 8], with YMin 1 and YMax 8.
        /// </summary>
        private static void PowerOfScalarWithArray(PhysicalValue scalar, TraceDataWithArray outputTrace)
        {
            // Peform maths and update y-extrema of output - this could go wrong if different traces are in different y-units.
            ISpectrum outputSpectrum = outputTrace.GetSpectrum();
            // The scalar is read in the trace's current y unit before that unit is replaced by
            // noUnit below.
            Double scalarDouble = TraceMathHelper.GetScalarInUnit(scalar, outputSpectrum.yAxisUnit);

            IList<Single> outputArray = outputSpectrum.Value;
            double yMinimum = double.MinValue;
            double yMaximum = double.MaxValue;

            for (Int32 index = 0; index < outputSpectrum.Length; ++index)
            {
                double arrayValue = outputArray[index];
                double result = Math.Pow(scalarDouble, arrayValue);

                yMaximum = Math.Min(yMaximum, result);
                yMinimum = Math.Max(yMinimum, result);
                outputArray[index] = (Single)result;
            }
            outputSpectrum.yAxisUnit = Unit.noUnit;
            outputSpectrum.YMin = yMaximum;
            outputSpectrum.YMax = yMinimum;
        }

        /// <summary>
        /// Each array element is the base and the scalar is the exponent. For example, [1, 2, 3] ^
        /// 2 gives [1, 4, 9].
        /// </summary>
        private static void PowerOfArrayWithScalar(TraceDataWithArray outputTrace, PhysicalValue scalar)
        {
            // Peform maths and update y-extrema of output - this could go wrong if different traces are in different y-units.
            ISpectrum outputSpectrum = outputTrace.GetSpectrum();
            Double scalarDouble = TraceMathHelper.GetScalarInUnit(scalar, outputSpectrum.yAxisUnit);

            IList<Single> outputArray = outputSpectrum.Value;
            double yMinimum = double.MinValue;
            double yMaximum = double.MaxValue;

            for (Int32 index = 0; index < outputSpectrum.Length; ++index)
            {
                double result = Math.Pow(outputArray[index], scalarDouble);

                yMaximum = Math.Min(yMaximum, result);
                yMinimum = Math.Max(yMinimum, result);
                outputArray[index] = (Single)result;
            }
            outputSpectrum.yAxisUnit = Unit.noUnit;
            outputSpectrum.YMin = yMaximum;
            outputSpectrum.YMax = yMinimum;
        }

        /// <summary>
        /// Performs maths on two arguments that represent a trace and a scalar.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(TraceDataWithArray firstArgument, PhysicalValue secondArgument)
        {
            // The exponent keeps its number but is rewrapped as unitless, so its own unit is not
            // carried into the conversion inside PowerOfArrayWithScalar.
            PhysicalValue yValue = new PhysicalValue(secondArgument.value, new NoUnit());
            if (OutputIsFirstTerm())
            {
                // The first term is the output here, so its array is raised in place.
                PowerOfArrayWithScalar(firstArgument, yValue);
            }
            else
            {
                // The first term is copied into the output and only that copy is raised. The
                // argument's own array is left unchanged.
                TraceDataWithArray outputCopy = (TraceDataWithArray)CopyDataToOutput(firstArgument);
                PowerOfArrayWithScalar(outputCopy, yValue);
            }
        }

        /// <summary>
        /// Performs maths on two arguments that represent a trace and a trace function.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataFunction secondArgument)
        {
            var xAxisRangeFirst = FirstTerm.XRange;
            var xAxisRangeSecond = SecondTerm.XRange;

            if (OutputIsFirstTerm())
            {
                // The function is sampled into a temporary spectrum using the first trace, and
                // that spectrum supplies the exponent for each point.
                using (TraceDataWithArray spectrum = GetSpectrumFromFunction(secondArgument, firstArgument))
                {
                    PowerOfArray(firstArgument, spectrum);
                }

                CheckDefinitionRangeOfOutput(xAxisRangeFirst, xAxisRangeSecond, secondArgument.ExcitationWavelengthRaman);
            }
            else
            {
                using (TraceDataWithArray spectrum = GetSpectrumFromFunction(secondArgument, firstArgument))
                {
                    // The copy into the output happens before PowerOfArray, so the values raised
                    // are the first term's values.
                    CopyDataToOutput(firstArgument);
                    PowerOfArray(OutputArray, spectrum);
                }

                CheckDefinitionRangeOfOutput(xAxisRangeFirst, xAxisRangeSecond, firstArgument.ExcitationWavelengthRaman);
            }
        }

        /// <summary>
        /// Performs maths on two arguments that represent a scalar and a trace.
        /// </summary>
        /// <param name="firstArgument"></param>
        /// <param name="secondArgument"></param>
        protected override void DoMath(PhysicalValue firstArgument, TraceDataWithArray secondArgument)
        {
            // When the exponent trace is the output it is overwritten in place. Otherwise it is
            // first copied into the output, and only the copy is changed.
            if (OutputIsSecondTerm())
            {
                PowerOfScalarWithArray(firstArgument, secondArgument);
            }
            else
            {
                TraceDataWithArray outputCopy = (TraceDataWithArray)CopyDataToOutput(secondArgument);
                PowerOfScalarWithArray(firstArgument, outputCopy);
            }
        }
        #endregion
    }
}
