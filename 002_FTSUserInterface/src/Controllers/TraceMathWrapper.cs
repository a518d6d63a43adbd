/*
 * Offers addition, subtraction, multiplication, division, minimum and maximum over whole traces by
 * running the library's operator classes, each with fresh default settings for Spectrum view that
 * ignore acquisition settings. The params methods fold any number of traces left to right into one
 * output, returning null for none and the input itself for one. Each computed result has its
 * displayed data refreshed before it is returned.
 */
using System;


using RalleLin;
using RalleLin.TraceMath;
using RalleLin.Data;


namespace FTSUserInterface.Controllers
{
    public class TraceMathWrapper : ITraceMath
    {
        public ITrace Min(params ITrace[] args)
        {
            // The cast selects the Comparison overload of DoOperation rather than the
            // IBinaryOperator one.
            return DoOperation((Comparison)new MinimumOfTraces(), args);
        }

        public ITrace Max(params ITrace[] args)
        {
            return DoOperation((Comparison)new MaximumOfTraces(), args);
        }

        public ITrace Add(params ITrace[] args)
        {
            return DoOperation(new Addition(), args);
        }

        public ITrace Subtract(ITrace firstTrace, ITrace secondTrace)
        {
            return DoOperation(new Subtraction(), firstTrace, secondTrace);
        }

        public ITrace Multiply(ITrace firstTrace, ITrace secondTrace)
        {
            return DoOperation(new Multiplication(), firstTrace, secondTrace);
        }

        public ITrace Divide(ITrace numeratorTrace, ITrace denominatorTrace)
        {
            return DoOperation(new Division(), numeratorTrace, denominatorTrace);
        }

        /// <summary>
        /// Sets both inputs and runs the operator once; its result becomes the returned trace.
        /// </summary>
        static ITrace DoOperation(IBinaryOperator operation, ITrace a, ITrace b)
        {
            operation.SetInput(new TraceArgument(a));
            operation.SetSecondInput(new TraceArgument(b));
            ITrace result = operation.DoOperation(DefaultSettings()) as ITrace;
            result.data.UpdateDisplayedData();
            return result;
        }

        /// <summary>
        /// The first pair produces the output trace, which then serves as both the input and the
        /// output while each further trace is fed in as the second input. For example, Add(A, B, C)
        /// computes A+B, then adds C into that result. An empty-argument error in a later step is
        /// swallowed by RunOperation.
        /// </summary>
        static ITrace DoOperation(IBinaryOperator operation, ITrace[] args)
        {
            if (args == null || args.Length == 0)
            {
                return null;
            }
            if (args.Length == 1)
            {
                return args[0];
            }
            
            operation.SetInput(new TraceArgument(args[0]));
            operation.SetSecondInput(new TraceArgument(args[1]));
            ITrace output = operation.DoOperation(DefaultSettings()) as ITrace;

            operation.SetInput(new TraceArgument(output));
            operation.SetOutput(new TraceArgument(output));

            for (int index = 2; index < args.Length; index++)
            {
                operation.SetSecondInput(new TraceArgument(args[index]));
                RunOperation(operation);
            }
            output.data.UpdateDisplayedData();
            return output;
        }

        /// <summary>
        /// The output starts as a clone of the first trace's data, so args[0] is not altered. Each
        /// further trace is then compared into it in turn; for example, Max(A, B, C) copies A,
        /// applies B, then C.
        /// </summary>
        static ITrace DoOperation(Comparison operation, ITrace[] args)
        {
            if (args == null || args.Length == 0)
            {
                return null;
            }
            if (args.Length == 1)
            {
                return args[0];
            }

            ITrace output = new Trace(args[0].data.Clone());
            operation.SetInput(new TraceArgument(args[1]));
            operation.SetOutput(output);
            
            RunOperation(operation);

            for (int index = 2; index < args.Length; index++)
            {                
                operation.SetInput(new TraceArgument(args[index]));                
                RunOperation(operation);                
            }
            output.data.UpdateDisplayedData();

            return output;
        }

        /// <summary>
        /// Swallows an empty-argument error so the fold continues with the next trace.
        /// </summary>
        static void RunOperation(IUnaryOperator op)
        {
            try
            {
                op.DoOperation(DefaultSettings());
            }
            catch (CalculationArgumentEmptyException)
            {

            }
        }

        /// <summary>
        /// No trace collection is given because the operands are passed directly as arguments.
        /// </summary>
        static TraceMathSettings DefaultSettings()
        {
            TraceMathSettings settings = new TraceMathSettings(null, DisplayView.Spectrum);            
            settings.IgnoreAcquisitionSettings = true;
            return settings;
        }
    }
}
