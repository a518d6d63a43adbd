/*
 * Reads the argument's y value at one x position and returns it as a scalar. The position is
 * converted into the argument's x unit before sampling, and the converted value is kept for the
 * descriptions. Scalar arguments pass through unchanged. Values sampled from arrays also get the
 * trace's offset and scale applied.
 */
namespace RalleLin.TraceMath
{
    using Data;
    using Formatting;

    public sealed class ValueOfTrace : UnaryOperator
    {
        public ValueOfTrace(PhysicalValue xAxisPosition)
            : base()
        {            
            // Position is the value given at construction; PositionUsedInLastCalculation holds it
            // in the argument's x unit after the last calculation and starts as the same value.
            Position = xAxisPosition;
            PositionUsedInLastCalculation = xAxisPosition;
		}

        private PhysicalValue Position { get; set;}

        private PhysicalValue PositionUsedInLastCalculation { get; set;}

        public override string FullDescription()
        {
            return Name + "(" + input.FullDescription() + ", " + PositionToParsableString() + ")";
        }

        public override string Name
        {
            get { return "ValueOf"; }
        }

        private string PositionToParsableString()
        {
            // A unitless position is written as its number alone, taken from the first element of
            // the separately formatted value.
            if (PositionUsedInLastCalculation.unit == Unit.noUnit)
                return NumberFormat.FormatValueSeparateUnit(PositionUsedInLastCalculation)[0];
            else
                return NumberFormat.FormatValue(PositionUsedInLastCalculation);
        }

        public override string CompactDescription()
        {
            return ParsableString();
        }

        public override string ParsableString()
        {
            return Name + "(" + input.ParsableString() + ", " + PositionToParsableString() + ")";
        }

        public override bool IsFunction
        {
            get { return false; }
        }

        public override bool IsSpectrum
        {
            get { return false; }
        }

        public override bool IsInterferogram
        {
            get { return false; }
        }

        public override bool IsRawSpectrum
        {
            get { return false; }
        }

        public override bool IsRawInterferogram
        {
            get { return false; }
        }

        /// <summary>
        /// Whatever the argument's kind, the result is a scalar, which is why every other kind flag
        /// is false.
        /// </summary>
        public override bool IsScalar
        {
            get { return true; }
        }

        protected override void DoMathWithScalarInput()
        {
            m_scalarResult = (PhysicalValue)input.GetValue();
        }

        private void UpdatePositionUsedInLastCalculation(Unit xAxisUnitOfInput, double excitationWavelength)
        {
            // The cases are tried in order. The same unit is used as is. A length unit against a
            // spectrum x unit is first scaled by 1e7 and tagged as vacuum nanometres before
            // conversion. Any other convertible pair is converted directly. An unconvertible pair
            // fails with both units in the message.
            if (Position.unit == xAxisUnitOfInput)
            {
                PositionUsedInLastCalculation = Position;
            }
            else if (Position.unit is LengthUnit && xAxisUnitOfInput is SpectrumXAxisUnit)
            {
                PhysicalValue positionAsWavelength = new PhysicalValue(Position.value * 1e7, Unit.nmVac);
                PositionUsedInLastCalculation = xAxisUnitOfInput.ConvertValueTo(positionAsWavelength, excitationWavelength);
            }
            else if (Position.unit.CanConvertTo(xAxisUnitOfInput))
            {
                PositionUsedInLastCalculation = xAxisUnitOfInput.ConvertValueTo(Position, excitationWavelength);
            } 
            else
                throw new CalculationFailureException(string.Format("Invalid parameters to {0:S}. The unit of the position could not be converted to the x-axis unit of the trace. The position had the unit: '{1}' and the trace had the x-axis unit: '{2}'.", Name, Position.unit, xAxisUnitOfInput));
        }

        protected override void DoMathWithFunctionInput()
        {
            TraceDataFunction inputFunction = GetInputAsFunction();
            UpdatePositionUsedInLastCalculation(inputFunction.GetXAxisUnit(), inputFunction.ExcitationWavelengthRaman);
            m_scalarResult = new PhysicalValue(inputFunction.GetValueAtX(PositionUsedInLastCalculation.value), inputFunction.GetYAxisUnit());
        }

        protected override void DoMathWithArrayInput()
        {
            TraceDataWithArray inputTrace = GetInputAsArray();
            UpdatePositionUsedInLastCalculation(inputTrace.GetXAxisUnit(), inputTrace.ExcitationWavelengthRaman);
            m_scalarResult = new PhysicalValue(inputTrace.GetValueAtX(PositionUsedInLastCalculation.value), inputTrace.GetYAxisUnit());
            // The sampled value is then shifted by the trace's offset and multiplied by its scale
            // factor; sample 10 with offset 2 and scale 0.5 gives 4.
            m_scalarResult.value = ScaleValueWithArrayScaling(m_scalarResult.value, GetInputAsArray());
        }
    }
}
