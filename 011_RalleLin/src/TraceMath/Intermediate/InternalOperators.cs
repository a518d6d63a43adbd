/*
 * Concrete operators for the arithmetic symbols: each pairs the name it prints under with a new
 * instance of the matching operation, while argument checking and wiring come from the unary or
 * binary base class.
 */
namespace RalleLin.TraceMath.Intermediate
{
    internal sealed class IntermediateAdd : InternalBinaryOperator
    {
        public override string Name
        {
            get
            {
                return "+";
            }
        }
        /// <summary>
        /// CreateOperator runs once per GetOperation call, so every built operation gets its own
        /// Addition instead of sharing one.
        /// </summary>
        protected override IBinaryOperator CreateOperator()
        {
            return new Addition();
        }
    }

    internal sealed class IntermediateSubtract : InternalBinaryOperator
    {
        public override string Name
        {
            get
            {
                return "-";
            }
        }
        protected override IBinaryOperator CreateOperator()
        {
            return new Subtraction();
        }
    }

    /// <summary>
    /// Both negation classes print as '_' and create the same Negate operation; the parser picks
    /// this one when an operand is not scalar and the scalar one otherwise, so the pair differs
    /// only in type.
    /// </summary>
    internal sealed class IntermediateNegateTrace : InternalUnaryOperator
    {
        public override string Name
        {
            get
            {
                return "_";
            }
        }
        protected override IOperation CreateOperator()
        {
            return new Negate();
        }

    }

    internal sealed class IntermediateNegateScalar : InternalUnaryOperator
    {
        public override string Name
        {
            get
            {
                return "_";
            }
        }
        protected override IOperation CreateOperator()
        {
            return new Negate();
        }
    }

    internal sealed class IntermediateDivide : InternalBinaryOperator
    {
        public override string Name
        {
            get
            {
                return "/";
            }
        }
        protected override IBinaryOperator CreateOperator()
        {
            return new Division();
        }
    }

    internal sealed class IntermediateMultiply : InternalBinaryOperator
    {
        public override string Name
        {
            get
            {
                return "*";
            }
        }
        protected override IBinaryOperator CreateOperator()
        {
            return new Multiplication();
        }
    }

    /// <summary>
    /// Only the class and symbol differ from the other binary operators; validation allows exactly
    /// two arguments of any type.
    /// </summary>
    internal sealed class IntermediatePowerOf : InternalBinaryOperator
    {
        public override string Name
        {
            get
            {
                return "^";
            }
        }
        protected override IBinaryOperator CreateOperator()
        {
            return new PowerOf();
        }
    }
}
