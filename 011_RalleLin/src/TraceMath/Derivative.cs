/*
 * Computes a derivative of order up to five of an array trace, by Savitzky-Golay or finite
 * differences, writing it into the output spectrum and making its y axis unitless; the two
 * subclasses only fix the method.
 */
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	public class Derivative : UnaryOperator, IArrayOutputOperation
	{
		public Derivative()
		{
			this.Method = DerivativeType.SavitzkyGolay;
			this.Order = 1;
		}

		public Derivative(DerivativeType type)
		{
			this.Method = type;
			this.Order = 1;
		}
		
		public override string Name
		{
			get
			{
				// The finite-difference method gets its own name, so the method shows in the
				// descriptions built from Name.
				if (this.Method == DerivativeType.Finite)
				{
					return "Derivative_FD";
				}
				return "Derivative";
			}
		}

		public override string FullDescription()
		{
			switch (this.Order)
			{
				case 1: return string.Format("the first order derivative of {0:S}", this.input.FullDescription());
				case 2: return string.Format("the second order derivative of {0:S}", this.input.FullDescription());
				case 3: return string.Format("the third order derivative of {0:S}", this.input.FullDescription());
				// Orders above three use a numeric suffix, e.g. 4 gives "the 4th order derivative
				// of ...".
				default: return string.Format("the {0:D}th order derivative of {1:S}", this.Order, this.input.FullDescription());
			}
		}

		public override string CompactDescription()
		{
			return this.ParsableString();
		}

		public override string ParsableString()
		{
			return this.Name + "(" +
				this.input.ParsableString() + ", " +
				this.Order.ToString() + ")";
		}
				
		public override bool IsFunction
		{
			get { return false; }
		}

		public override bool IsScalar
		{
			get { return false; }
		}

		public DerivativeType Method { get; set; }

		public uint Order { get; set; }

		protected override void CheckParameters()
		{
			base.CheckParameters();
			// Scalar and function inputs are rejected as well, so only array traces reach
			// DoMathWithArrayInput.
			if (this.Order > 5)
			{
				throw new CalculationFailureException("The order of the derivative cannot be higher than five.");
			}
			if (this.input.IsFunction)
			{
				throw new CalculationFailureException("Cannot calculate the derivative of a function.");
			}
			if (this.input.IsScalar)
			{
				throw new CalculationFailureException("Cannot calculate the derivative of a scalar value.");
			}
		}

		protected override void DoMathWithArrayInput()
		{
			SpectrumStruct output = this.GetOutputSpectrum();
			// The derivative is computed in place on the output spectrum, whose y limits must then
			// be refreshed from the new values.
			OperationResult result = MathLib.CalculateDerivative(output, this.Order, this.Method);
			this.CheckResultForFailure(result);
			output.UpdateYLimits();
			// The unit is reinterpreted, not converted, so the values stay as computed.
			this.operationOutput.GetData().ReinterpretYAxisUnit(Unit.noUnit);
		}
	}

	public class SavitskyGolayDerivative : Derivative
	{
		public SavitskyGolayDerivative()
			: base(DerivativeType.SavitzkyGolay)
		{ }
	}

	public class FiniteDifferenceDerivative : Derivative
	{
		public FiniteDifferenceDerivative()
			: base(DerivativeType.Finite)
		{ }
	}
}
