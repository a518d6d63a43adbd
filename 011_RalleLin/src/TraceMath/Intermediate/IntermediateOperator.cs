/*
 * Abstract base for the operator nodes of an intermediate expression: each subclass names itself,
 * lists the argument counts it allows, validates the runtime input arguments and turns them into
 * an executable IOperation. The base supplies shared error-message builders, an exact-count check
 * that throws TraceMathSetupException, and type tests that compare the exact runtime type, so
 * subclasses of the listed argument types do not match.
 */
using System.Collections.Generic;

namespace RalleLin.TraceMath.Intermediate
{
    internal abstract class IntermediateOperator
    {
        protected static readonly string messageTooManyArgumentsToOperation = "Too many arguments to the operation ";
        protected static readonly string messageMissingArgumentsToOperation = "Missing argument to the operation ";

        public abstract string Name { get; }
        public abstract IEnumerable<int> AllowedArgumentNum();
        public abstract IOperation GetOperation(IList<ITraceMathInputArgument> arguments, IIntermediateTraceMathContext context);
        public abstract void ValidateArguments(IList<ITraceMathInputArgument> arguments, MathCalculationType mode);

        protected string NameWithinQuotes()
        {
            return "'" + this.Name + "'";
        }

        protected string InvalidArgument(ITraceMathInputArgument argument)
        {
            return "Invalid argument '" + argument.ToString() + "' to the operation '" + Name + "'";
        }
        protected string MessageOfBothArgumentsMustBeTraces()
        {
            return "Invalid arguments to the operation '" + this.Name + "'. The two arguments must both be traces.";
        }

        /// <summary>
        /// Index, trace and operation arguments count as traces; scalar and string arguments do
        /// not.
        /// </summary>
        protected static bool IsTraceArgument(ITraceMathInputArgument argument)
        {
            return argument.GetType() == typeof(IndexArgument) ||
                argument.GetType() == typeof(TraceArgument) ||
                argument.GetType() == typeof(OperationArgument);
        }


        protected IntermediateOperator()
        {
        }

        protected static bool NoArguments(IList<ITraceMathInputArgument> arguments)
        {
            return arguments == null || arguments.Count == 0;
        }

        protected void VerifyArgumentCountMatches(int expectedNumber, IList<ITraceMathInputArgument> arguments)
        {
            var amount = expectedNumber.ToString() + " arguments";
            if (1 == expectedNumber)
            {
                amount = "one argument";
            }
            else if (2 == expectedNumber)
            {
                amount = "two arguments";
            }
            // && binds tighter than ||, so this reads as (positive count and no list) or too few;
            // with a null list and a positive expected number the first clause is true and Count
            // is never read. Expecting 2 with one argument throws the missing message, with three
            // the too-many one.
            if (expectedNumber > 0 && NoArguments(arguments) || arguments.Count < expectedNumber)
            {
                throw new TraceMathSetupException(
                    IntermediateOperator.messageMissingArgumentsToOperation + NameWithinQuotes() + ". There must be exactly " + amount, this);
            }
            if (arguments.Count > expectedNumber)
            {
                throw new TraceMathSetupException(
                    IntermediateOperator.messageTooManyArgumentsToOperation + NameWithinQuotes() + ". There must be exactly " + amount, this);
            }
        }

        /// <summary>
        /// By default scalar, index and operation arguments pass, while TraceArgument and
        /// StringArgument are refused; overrides can widen or narrow this.
        /// </summary>
        protected virtual bool AcceptsArgumentOfType(System.Type argumentType)
        {
            return (argumentType == typeof(ScalarArgument) ||
                    argumentType == typeof(IndexArgument) ||
                    argumentType == typeof(OperationArgument));
        }
    }

}
