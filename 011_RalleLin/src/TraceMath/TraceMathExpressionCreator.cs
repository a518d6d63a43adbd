/*
 * Turns a parsed intermediate expression tree into an operation tree that can be evaluated.
 * Composite nodes are converted depth first: their arguments are built before the factory creates
 * the node's own operator. Each new operator overwrites the shared output field, so after the walk
 * it holds the outermost one. The context stored by the public Convert is passed to every factory
 * call for composite nodes, and the returned root gets the context's output trace index and view
 * as its output.
 */
using System.Collections.Generic;

namespace RalleLin.TraceMath
{
    using System;
    using Intermediate;

    /// <summary>
    /// Converting a given intermediate expression into an evaluable operation.
    /// </summary>
    internal sealed class TraceMathExpressionCreator : ITraceMathExpressionCreator
    {
        private ITraceMathFactory factory;
        /// <summary>
        /// Created on first read if none was set, so a different factory can be set before
        /// conversion.
        /// </summary>
        internal ITraceMathFactory Factory
        {
            get
            {
                if (factory == null) { factory = new TraceMathFactory(); }
                return factory;
            }
            set { factory = value; }
        }

        private IIntermediateTraceMathContext context;
        /// <summary>
        /// The last operator created; Convert returns it as the root once the walk is done.
        /// </summary>
        private IOperation output;

        public TraceMathExpressionCreator()
            : base()
        {
        }

        public IOperation Convert(TraceMathIntermediateExpression intermediate,
                                                 IIntermediateTraceMathContext intermediateContext)
        {
            if (intermediate == null)
            {
                throw new ArgumentNullException("intermediate", "There is an error in the code here, the " +
                         "intermediate expression which was to be converted into an Operation (which can be evaluated)" +
                         " was null.");
            }

            if (intermediateContext == null)
            {
                throw new ArgumentNullException("intermediateContext", "There is an error in the code here, the " +
                            "intermediate context for converting an intermediate expression into an Operation (which can be evaluated)"
                            + " was null.");
            }

            // Must be stored before the recursive walk, which passes it to the factory for each
            // composite node.
            this.context = intermediateContext;

            IOperation root = Convert(intermediate.expression);

            root.SetOutput(new IndexArgument(context.IndexOfOutputTrace, intermediateContext.DisplayedView));

            return root;
        }

        /// <summary>
        /// Create a math argument that will be used as input to an operation, i.e. no output argument.
        /// </summary>
        /// <param name="argumentToConvert"></param>
        /// <returns></returns>
        private ITraceMathInputArgument CreateTraceMathArgument(IExpression argumentToConvert)
        {
            // Trace references become index arguments, nested expressions become operations
            // wrapped as arguments, constants become scalars and strings become string arguments;
            // any other kind throws.
            if (argumentToConvert is TraceParameter)
            {
                TraceParameter traceArgument = argumentToConvert as TraceParameter;

                return new IndexArgument(traceArgument.Index, traceArgument.View);
            }
            else if (argumentToConvert is CompositeExpression)
            {
                // The nested operator is built here, before the enclosing one, and ParseOperator
                // also writes it to output.
                CompositeExpression subExpression = argumentToConvert as CompositeExpression;

                // Parse the subexpression recursively
                return new OperationArgument(this.ParseOperator(subExpression));
            }
            else if (argumentToConvert is ConstantParameter)
            {
                return CreateScalarArgument(argumentToConvert as ConstantParameter);
            }
            else if(argumentToConvert is StringParameter)
            {
                return new StringArgument((argumentToConvert as StringParameter).GetValue());
            }
            else
            {
                throw new InvalidOperationException("There is an error in the code in " + GetType().Name +
                                    ", the argument to convert was of an unknown type: "
                                    + argumentToConvert.GetType().ToString());
            }
        }

        /// <summary>
        ///  Helper method to create a scalar value argument with the right type.
        /// </summary>
        /// <param name="constant"></param>
        /// <returns></returns>
        private static ScalarArgument CreateScalarArgument(ConstantParameter constant)
        {
            // Unitless constants keep their raw value, and Int32 values stay Int32. Constants with
            // a unit are scaled by 10 to the prefix order and paired with the unit created from
            // their code: a value of 5 with order 3 becomes 5000.
            if (constant.UnitOfValue == (uint)Unit.noUnit)
            {
                if (constant.TypeOfValue() == typeof(Int32))
                {
                    return new ScalarArgument((Int32)constant.GetValue());
                }
                else
                {
                    return new ScalarArgument(constant.GetValue());
                }
            }
            else
            {
                return new ScalarArgument(new PhysicalValue(
                        constant.GetValue() * Math.Pow(10.0, constant.PrefixOrder), Unit.Create(constant.UnitOfValue)));
            }
        }
        
        /// <summary>
        /// A bare trace at the root becomes the factory's trace operator with that trace as its
        /// input; the default factory gives a Copy. A bare constant becomes the factory's constant
        /// operator; the default factory gives one that sets the trace to that value. Any other
        /// root kind, including a string, throws.
        /// </summary>
        private IOperation Convert(IExpression intermediate)
        {
            if (intermediate is CompositeExpression)
            {
                CompositeExpression expr = intermediate as CompositeExpression;

                // The returned operator is not used, because ParseOperator has already stored the
                // outermost one in output.
                this.ParseOperator(expr);

                return output;
            }
            else if (intermediate is TraceParameter)
            {
                TraceParameter arg = intermediate as TraceParameter;

                this.output = this.Factory.GetOperator(arg);
                this.output.SetInput(new IndexArgument(arg.Index, arg.View));

                return output;
            }
            else if (intermediate is ConstantParameter)
            {
                ConstantParameter arg = intermediate as ConstantParameter;

                output = Factory.GetOperator(arg);

                return output;
            }

            throw new ArgumentException(String.Format(
                "TraceMathExpressionCreator cannot convert an Expression of type {0:S}",
                intermediate));
        }
        
       /// <summary>
       /// Each argument, including every nested expression, is fully converted before the factory
       /// call, so the last write to output comes from this node.
       /// </summary>
       private IOperation ParseOperator(CompositeExpression intermediate)
        {
            List<ITraceMathInputArgument> arguments = new List<ITraceMathInputArgument>(intermediate.Arguments.Count);

            foreach (IExpression arg in intermediate.Arguments)
            {
                arguments.Add(this.CreateTraceMathArgument(arg));
            }

            IOperation tempOperator = Factory.GetOperator(intermediate.operation, arguments, context);

            this.AddToOutput(tempOperator);

            return tempOperator;
        }

        /// <summary>
        /// The as cast leaves output null if the operator is not an IOperation.
        /// </summary>
        private void AddToOutput(IUnaryOperator op)
        {
            output = op as IOperation;
        }
    }
}
