/*
 * Subtracts the second operand from the first for every pairing of scalar, function trace and
 * array trace, with one DoMath overload per pairing chosen by the base operator. Scalars are
 * converted into the other operand's unit before subtracting, and percent or dB scalars applied to
 * traces become factors rather than offsets. Function results are built as new symbolic
 * expressions on clones. Array results are written in place into whichever argument is the output,
 * or into a copy made by CopyDataToOutput; the OutputIsFirstTerm and OutputIsSecondTerm checks
 * decide which array may be overwritten.
 */
using RalleLin.Data;
using DortaTo;

namespace RalleLin.TraceMath
{
    using SelteTia;
    using System;

    /// <summary>
    /// Math Operator implementing simple subtraction. I.e. 'trace1 - trace2' = result
    /// </summary>
    public sealed class Subtraction : BinaryMathOperator
    {
        #region Construction
        public Subtraction() : base()
        {
        }
        #endregion Construction

        #region Accessors
        public override string Name
        {
            get { return "Subtraction"; }
        }

        protected override string OperatorCharacter()
        {
            return "-";
        }
        public override int Precedence()
        {
            return 4;
        }
        /// <summary>
        /// Selects the library operation that every array-with-array call in this class passes to
        /// MathLib.SpectrumBinaryMath.
        /// </summary>
        protected override SpectrumMathOperator MathLibOperator
        {
            get
            {
                return SpectrumMathOperator.SPECTRUM_SUBTRACT;
            }
        }
        #endregion Accessors

        #region Methods
        /// <summary>
        /// Scalar minus scalar: the second value is converted into the first value's unit, using
        /// the active trace's excitation wavelength for conversions that need it, so the scalar
        /// result carries the first operand's unit.
        /// </summary>
        protected override void DoMath(PhysicalValue firstArgument, PhysicalValue secondArgument)
        {
            PhysicalValue a = firstArgument;
            PhysicalValue b = firstArgument.unit.ConvertValueTo(secondArgument, GetExcitationWavelengthFromActiveTrace());

            this.m_scalarResult = PhysicalValue.Subtract(a, b, base.GetExcitationWavelengthFromActiveTrace());
        }

        /// <summary>
        /// Function minus function: both arguments are cloned, the second clone is brought into the
        /// first's X and Y units, and the X range is narrowed to the common part. The first clone's
        /// expression minus the second clone's displayed expression then becomes the function that
        /// is copied to the output.
        /// </summary>
        protected override void DoMath(TraceDataFunction firstArgument, TraceDataFunction secondArgument)
        {
            // work on a copy of the function to keep the output data
            TraceDataFunction function1 = firstArgument.Clone() as TraceDataFunction;
            TraceDataFunction function2 = secondArgument.Clone() as TraceDataFunction;

            // set the secound function to the output unit and scaleing factor of the first one (convert secondArgument)
            function2.ConvertXAxisDataTo(function1.GetXAxisUnit());
            function2.ConvertYAxisDataTo(function1.GetYAxisUnit());

            // adjust X-Ranges the minimal common range
            SetXRangeOfFirstFunction(function1, function2);

            // set the new trace data. This will first display the new values, but it will also reset the 
            // wavelength range of the trace and potentially clear the interferogram!
            function1.SetFunction(new DortaTo.Subtraction(function1.GetFunction(), function2.GetDisplayedFunction()));

            base.CopyDataToOutput(function1);
        }

        /// <summary>
        /// Function minus scalar. Percent and dB scalars scale the curve instead of shifting it;
        /// any other unit is converted into the function's Y unit and subtracted as a constant.
        /// </summary>
        protected override void DoMath(TraceDataFunction firstArgument, PhysicalValue secondArgument)
        {
            TraceDataFunction temp = firstArgument.Clone() as TraceDataFunction;

            // Example: 10 % gives the factor 1 - 10/100 = 0.9, and 3 dB gives 1 / 10^0.3, about
            // 0.501.
            if (secondArgument.unit == Unit.percent)
            {
                double percent = (1.0 - secondArgument.value / 100.0);
                temp.SetFunction(new DortaTo.Multiplication(temp.GetFunction(), new Scalar(percent)));
            }
            else if (secondArgument.unit == Unit.dB)
            {
                double linearPercent = 1.0 / Math.Pow(10.0, (0.1 * secondArgument.value));
                temp.SetFunction(new DortaTo.Multiplication(temp.GetFunction(), new Scalar(linearPercent)));
            }
            else
            {
                // convert the second argument to the unit of the functions Y-Axis
                PhysicalValue converted = temp.GetYAxisUnit().
                    ConvertValueTo(secondArgument, firstArgument.ExcitationWavelengthRaman);

                temp.SetFunction(new DortaTo.Subtraction(temp.GetFunction(), new Scalar(converted.value)));
            }

            CopyDataToOutput(temp);
        }
        /// <summary>
        /// Scalar minus function: the scalar is converted into the function's Y unit and becomes
        /// the left operand, so the result is constant - f(x), not f(x) - constant.
        /// </summary>
        protected override void DoMath(PhysicalValue firstArgument, TraceDataFunction secondArgument)
        {
            TraceDataFunction temp = secondArgument.Clone() as TraceDataFunction;

            // convert the second argument to the unit of the functions Y-Axis
            PhysicalValue converted = temp.GetYAxisUnit().ConvertValueTo(firstArgument, secondArgument.ExcitationWavelengthRaman);
            // set the new Trace Data.
            temp.SetFunction(new DortaTo.Subtraction(new Scalar(converted.value), temp.GetFunction()));

            CopyDataToOutput(temp);
        }

        // DoMath on arrays

        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
        {
            OperationResult result;

            // Three cases by output. The first term is overwritten in place; or the second term is
            // overwritten through a reversed computation; or, when the output is both terms, the
            // first term is copied to the output and the copy is used as the first term.
            if (OutputIsFirstTerm())
            {
                result = DoMathFirstTermIsOutput(firstArgument, secondArgument);
            }
            else if (OutputIsSecondTerm())
            {
                // reverse of the normal case, will calculate FirstTerm - SecondTerm and store it in SecondTerm
                this.ConvertUnitsOfTrace(secondArgument, firstArgument);

                // this could be simpler for addition and subtraction, but keep the above for easier maintainance
                XAxisRange xrange = secondArgument.GetXAxisRange().IntersectionWith(firstArgument.GetXAxisRange(),
                                firstArgument.ExcitationWavelengthRaman);

                TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, xrange, Settings);

                // The library runs directly only when the common range equals both original ranges
                // and both spectra have the same point count. Otherwise both are cut to the common
                // range and resampled to equal length.
                if (xrange.Equals(secondArgument.GetXAxisRange(), secondArgument.ExcitationWavelengthRaman)
                       && xrange.Equals(firstArgument.GetXAxisRange(), firstArgument.ExcitationWavelengthRaman)
                       && firstArgument.GetSpectrum().Length == secondArgument.GetSpectrum().Length)
                {
                    // The second trace's raw data is the first operand here; the multiplication by
                    // -1 further down turns this order into first minus second.
                    result = MathLib.SpectrumBinaryMath(GetRawSpectrum(secondArgument),
                                                                                  GetRawSpectrum(firstArgument),
                                                                                  this.MathLibOperator);
                }
                else
                {   // xrange different from original range(s) so one or the other needs to be extrapolated 
                    // A clone of the first term is cut and resampled, so the first argument's own
                    // data is not changed; the using block releases the clone after the library
                    // call.
                    using (TraceDataWithArray firstTermCopy = firstArgument.Clone() as TraceDataWithArray)
                    {
                        // extraploate both equal length, then do the math.
                        TraceMathHelper.SetXAxisRangeOfTrace(secondArgument, xrange, Settings);
                        TraceMathHelper.SetXAxisRangeOfTrace(firstTermCopy, xrange, Settings);

                        // resample the arrays to have the same size
                        if (secondArgument.GetSpectrum().Length > firstTermCopy.GetSpectrum().Length)
                        {
                            TraceMathHelper.SetLengthOfTrace(firstTermCopy, secondArgument.GetSpectrum(), Settings);
                        }
                        else
                        {
                            TraceMathHelper.SetLengthOfTrace(secondArgument, firstTermCopy.GetSpectrum(), Settings);
                        }

                        result = MathLib.SpectrumBinaryMath(GetRawSpectrum(secondArgument), GetRawSpectrum(firstTermCopy),
                                                            this.MathLibOperator);
                    }
                }

                // The subtraction result must be checked here, because the negation below
                // overwrites result; the check after the branches covers the negation.
                CheckResultForFailure(result);

                // multiply with -1
                result = MathLib.MultiplyScalar(GetRawSpectrum(secondArgument), -1.0f);
            }
            else    // output is both first and second term
            {
                // The copy, not the first argument, receives the result, so the first argument
                // keeps its data.
                TraceDataWithArray copyOfFirst = CopyDataToOutput(firstArgument) as TraceDataWithArray;

                result = DoMathFirstTermIsOutput(copyOfFirst, secondArgument);
            }

            CheckResultForFailure(result);
        }

        /// <summary>
        /// Array minus scalar is done by adding the negated scalar. For percent and dB,
        /// AddScalarToArray multiplies, so a negated 10 % becomes the factor 0.9 and a negated 3 dB
        /// becomes 10^-0.3, about 0.501, the same as in the function case. Other units are
        /// converted into the array's Y unit, with Double.MaxValue passed as the excitation
        /// wavelength argument.
        /// </summary>
        protected override void DoMath(TraceDataWithArray firstArgument, PhysicalValue secondArgument)
        {
            PhysicalValue value;
            if (OutputIsFirstTerm())
            {
                if (secondArgument.unit == Unit.percent ||
                    secondArgument.unit == Unit.dB)
                {
                    TraceMathHelper.AddScalarToArray(firstArgument, secondArgument.Negate());
                }
                else
                {
                    value = firstArgument.GetYAxisUnit().ConvertValueTo(secondArgument, Double.MaxValue);
                    TraceMathHelper.AddScalarToArray(firstArgument, value.Negate());
                }
            }
            else
            {
                // When the first term is not the output, it is copied to the output and only the
                // copy is shifted or scaled.
                TraceDataWithArray copy = CopyDataToOutput(firstArgument) as TraceDataWithArray;

                if (secondArgument.unit == Unit.percent ||
                        secondArgument.unit == Unit.dB)
                {
                    TraceMathHelper.AddScalarToArray(copy, secondArgument.Negate());
                }
                else
                {
                    value = firstArgument.GetYAxisUnit().ConvertValueTo(secondArgument, Double.MaxValue);
                    TraceMathHelper.AddScalarToArray(copy, value.Negate());
                }
            }
        }

        /// <summary>
        /// Array minus function: the function is turned into an array trace matched to the first
        /// argument and subtracted from it, either in place or after the array is copied to the
        /// output. The output's definition range is then checked against both terms' original X
        /// ranges.
        /// </summary>
        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataFunction secondArgument)
        {
            // Both ranges are read before any data is written, because the output can be one of
            // the terms.
            XAxisRange originalXRangeOne = this.FirstTerm.XRange;
            XAxisRange originalXRangeTwo = this.SecondTerm.XRange;

            // convert to raw spectrum
            if (OutputIsFirstTerm())
            {
                using (TraceDataWithArray outputSpectrum = GetSpectrumFromFunction(secondArgument, firstArgument))
                {
                    OperationResult subresult = MathLib.SpectrumBinaryMath(GetRawSpectrum(firstArgument),
                                                          GetRawSpectrum(outputSpectrum),
                                                          MathLibOperator);
                    this.CheckResultForFailure(subresult);
                }

                this.CheckDefinitionRangeOfOutput(originalXRangeOne, originalXRangeTwo,
                    secondArgument.ExcitationWavelengthRaman);
            }
            else
            {
                using (TraceDataWithArray outputSpectrum = GetSpectrumFromFunction(secondArgument, firstArgument))
                {
                    // The copy must happen before the library call, which then works on
                    // OutputArray rather than on the first argument.
                    this.CopyDataToOutput(firstArgument);

                    OperationResult subresult = MathLib.SpectrumBinaryMath(GetRawSpectrum(this.OutputArray),
                                                          GetRawSpectrum(outputSpectrum),
                                                          MathLibOperator);
                    this.CheckResultForFailure(subresult);

                    this.CheckDefinitionRangeOfOutput(originalXRangeOne, originalXRangeTwo,
                        firstArgument.ExcitationWavelengthRaman);
                }
            }
        }

        /// <summary>
        /// Function minus array: the function is sampled into array b, and b minus the array is
        /// computed into b. b is then copied to the output before the using block disposes it.
        /// </summary>
        protected override void DoMath(TraceDataFunction firstArgument, TraceDataWithArray secondArgument)
        {
            XAxisRange originalXRangeOne = this.FirstTerm.XRange;
            XAxisRange originalXRangeTwo = this.SecondTerm.XRange;

            using (TraceDataWithArray b = GetSpectrumFromFunction(firstArgument, secondArgument))
            {
                OperationResult subresult = MathLib.SpectrumBinaryMath(GetRawSpectrum(b),
                                                     GetRawSpectrum(secondArgument),
                                                     MathLibOperator);
                this.CheckResultForFailure(subresult);

                this.CopyDataToOutput(b);

                this.CheckDefinitionRangeOfOutput(originalXRangeOne, originalXRangeTwo, b.ExcitationWavelengthRaman);
            }
        }

        /// <summary>
        /// Scalar minus array is computed point by point, because the scalar is the left operand.
        /// </summary>
        protected override void DoMath(PhysicalValue firstArgument, TraceDataWithArray secondArgument)
        {
            if (this.OutputIsSecondTerm())
            {
                ISpectrum s = secondArgument.GetSpectrum();

                // convert the scalar to the yAxis of the trace
                PhysicalValue constValue = s.yAxisUnit.ConvertValueTo(firstArgument, double.MaxValue);

                double value = constValue.value;

                for (int i = 0; i < s.Length; i++)
                {
                    s.Value[i] = (float)(value - s.Value[i]);
                }

                // Both old limits are read before either is written, because each new limit comes
                // from the opposite old one. For data spanning 2 to 5 and a scalar of 10, the new
                // range is 10 - 5 = 5 to 10 - 2 = 8.
                double yMax = s.YMax;
                double yMin = s.YMin;

                s.YMin = value - yMax;
                s.YMax = value - yMin;
            }
            else
            {
                // Otherwise the array is copied to the output and the same computation runs on the
                // copy.
                TraceDataWithArray copy = CopyDataToOutput(secondArgument) as TraceDataWithArray;

                ISpectrum s = copy.GetSpectrum();

                // convert the scalar to the yAxis of the trace
                PhysicalValue constValue = s.yAxisUnit.ConvertValueTo(firstArgument, double.MaxValue);

                double value = constValue.value;

                for (int i = 0; i < s.Length; i++)
                {
                    s.Value[i] = (float)(value - s.Value[i]);
                }

                double yMax = s.YMax;
                double yMin = s.YMin;

                s.YMin = value - yMax;
                s.YMax = value - yMin;
            }
        }

        #endregion
    }
}
