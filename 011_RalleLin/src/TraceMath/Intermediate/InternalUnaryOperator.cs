/*
 * Base classes that turn an operator node into an IOperation: the unary variants check for exactly
 * one accepted argument and wire it as the single input, and the binary variant checks for exactly
 * two and wires them as first and second input. Subclasses only provide the concrete operation
 * through CreateOperator.
 */
using System.Collections.Generic;

namespace RalleLin.TraceMath.Intermediate
{
    //Just a base class

    internal abstract class InternalUnaryOperator : IntermediateOperator
    {
        public override IEnumerable<int> AllowedArgumentNum()
        {
            return new int[] { 1 };
        }

        public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
        {
            // Validation runs before arguments[0] is read, so a missing argument surfaces as a
            // TraceMathSetupException rather than an index error.
            this.ValidateArguments(arguments, context.CalculationMode);
            var op = this.CreateOperator();

            op.SetInput(arguments[0]);
            return op;
        }

        public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
        {
            this.VerifyArgumentCountMatches(1, arguments);
            if (!this.AcceptsArgumentOfType(arguments[0].GetType()))
            {
                throw new TraceMathSetupException(this.InvalidArgument(arguments[0]), this);
            }
        }

        protected abstract IOperation CreateOperator();

        protected InternalUnaryOperator()
        {
        }
    }
    internal abstract class InternalUnaryOperatorOnTraceOnly : InternalUnaryOperator
    {
        public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
        {
            base.ValidateArguments(arguments, mode);
            // The base check has already refused strings through AcceptsArgumentOfType unless a
            // subclass overrides it; this adds scalars, so only index and operation arguments
            // remain under the default rule.
            if (arguments[0].GetType() == typeof(ScalarArgument) || arguments[0].GetType() == typeof(StringArgument))
            {
                throw new TraceMathSetupException(this.InvalidArgument(arguments[0]) + ". The first argument must be a trace.", this);
            }
        }

        protected InternalUnaryOperatorOnTraceOnly()
        {
        }
    }

    internal abstract class InternalBinaryOperator : IntermediateOperator
    {
        public override IEnumerable<int> AllowedArgumentNum()
        {
            return new int[] { 2 };
        }

        public override IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context)
        {
            this.ValidateArguments(arguments, context.CalculationMode);

            var op = this.CreateOperator();
            op.SetInput(arguments[0]);
            op.SetSecondInput(arguments[1]);

            return op as IOperation;
        }

        public override void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode)
        {
            // Only the count is checked here; the types of the two arguments are not tested.
            this.VerifyArgumentCountMatches(2, arguments);
        }

        protected abstract IBinaryOperator CreateOperator();

        protected InternalBinaryOperator()
        {
        }
    }
}
