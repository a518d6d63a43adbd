/*
 * Base for operations with one argument: it holds that argument, forwards settings, trace-index
 * bookkeeping and descriptions to it, and mirrors its kind (scalar, function, spectrum and so on)
 * unless a subclass overrides a flag. Before a calculation, CheckParameters validates the argument
 * and pushes the current settings into it and into the output; DoMath then dispatches to the
 * scalar, function or array hook that a subclass fills in. Results are written into an output
 * argument that is created lazily as a clone of the input data, and the helpers copy fresh input
 * data into it before each calculation.
 */
namespace RalleLin.TraceMath
{
    using System;
    using System.Xml.Linq;
    using Data;
    using SelteTia;

    public abstract class UnaryOperator : Operation
    {
        protected UnaryOperator()
            : base()
        {
            Notify = true;
        }

        protected UnaryOperator(bool enableNotification)
            : base()
        {
            Notify = enableNotification;
        }

        /// <summary>
        /// The single argument, null until SetInput or the Configuration setter assigns it. Members
        /// that test for null report no dependency and direct updating; the kind flags and
        /// descriptions dereference it, so it must be set before they are used.
        /// </summary>
        protected ITraceMathInputArgument input { get; set; }

        public override void SetInput(ITraceMathInputArgument argument)
        {
            // Operations are wrapped in an OperationArgument, so a nested operation is handled
            // like any other argument; other argument kinds are stored as given.
            if (argument is Operation)
                input = new OperationArgument(argument as Operation);
            else
                input = argument;
        }

        public override ITraceMathSettings Settings
        {
            get
            {
                return base.Settings;
            }
            set
            {
                // The new settings reach the argument at once; CheckParameters and DoMath assign
                // them again before each calculation, so a later replaced argument still gets
                // them.
                base.Settings = value;
                if (input != null)
                {
                    input.Settings = value;
                }
            }
        }

        public override void SetInput(ITrace argument)
        {
            SetInput(new TraceArgument(argument));            
        }

        public override void SetInput(ITraceData argument)
        {
            SetInput(new TraceArgument(argument));
        }

        public override void SetInput(uint indexIntoTraceCollection, DisplayView view)
        {
            SetInput(new IndexArgument(indexIntoTraceCollection, view));
        }

        public override bool IsEmpty
        {
            get { return input.IsEmpty; }
        }

        public override bool IsFunction
        {            
            get { return input.IsFunction; }
        }

        public override bool IsSpectrum
        {            
            get { return input.IsSpectrum; }
        }

        public override bool IsInterferogram
        {
            get { return input.IsInterferogram; }
        }

        public override bool IsRawSpectrum
        {
            get { return input.IsRawSpectrum; }
        }

        public override bool IsRawInterferogram
        {
            get { return input.IsRawInterferogram; }
        }

        public override bool IsScalar
        {
            get { return input.IsScalar; }
        }

        public override XAxisRange XRange
        {
            get
            {
                return input.XRange;
            }
        }

        public override bool DependsOn(uint traceIndex)
        {
            if (input == null)
                return false;
            else
                return input.DependsOn(traceIndex);
        }

        public override bool IsDirectlyUpdated()
        {
            if (input == null)
                return true;
            else
                return input.IsDirectlyUpdated();
        }

        public override bool IsDirectlyUpdated(string serial, ushort channelIndex)
        {
            if (input == null)
                return true;
            else
                return input.IsDirectlyUpdated(serial, channelIndex);
        }

        public override void OnRemovedTraceIndex(uint indexToRemove)
        {
            if(input!=null)
                input.OnRemovedTraceIndex(indexToRemove);
        }

        public override void RearrangeTraceIndices(uint[] lookUpTableOfIndexes)
        {            
            // The base rearranges its own indices first, then the same lookup table is handed to
            // the argument so nested references stay consistent.
            base.RearrangeTraceIndices(lookUpTableOfIndexes);
            if (input != null)
            {
                input.RearrangeTraceIndices(lookUpTableOfIndexes);
            }
        }

        public override string CompactDescription()
        {
            // Descriptions nest the argument's own text: a Name of N and an argument text A give
            // "N(A)".
            return Name + "(" + input.CompactDescription() + ")";
        }

        public override string FullDescription()
        {
            return Name + "(" + input.FullDescription() + ")";
        }

        public override string ParsableString()
        {
            return Name + "(" + input.ParsableString() + ")";
        }

        public override void ClearTemporaries()
        {
            if (input != null)
                input.ClearTemporaries();
        }

        protected override void DoMath()
        {
            // Settings are passed down before the kind is queried. The test order matters: an
            // argument reporting both scalar and function goes to the scalar hook, and anything
            // neither scalar nor function goes to the array hook.
            input.Settings = Settings;
            if (input.IsScalar)
            {
                DoMathWithScalarInput();
            }
            else if (input.IsFunction)
            {
                DoMathWithFunctionInput();
            }
            else
            {
                DoMathWithArrayInput();
            }
        }

        public override XElement Configuration
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "There seems to be an error somewhere in the code, cannot set the configuration"
                                                                           + " of an UnaryOperator to null.");
                }

                // A missing Argument element is accepted only when NeedsArgument is false, and
                // then the current input stays as it was; otherwise the legacy factory builds a
                // new argument from the element, replacing any previous input.
                XElement argumentElement = value.Element(Operation.ArgumentElement);
                if (argumentElement == null)
                {
                    if (NeedsArgument())
                    {
                        throw new ArgumentException("XML configuration given to TraceRealTimeUpdateOption.Create does not represent "
                                                  + "a valid TraceRealTimeUpdateOption - Missing argument to unary update option. ");
                    }
                    return; //  We are done here, no argument is needed.
                }

                LegacyTraceOptionFactory converter = new LegacyTraceOptionFactory();
                input = converter.CreateArgument(argumentElement);
            }
        }

        /// <summary>
        /// The three hooks are empty here, so a subclass that does not override one produces no
        /// result for that input kind.
        /// </summary>
        protected virtual void DoMathWithScalarInput()
        {
        }

        protected virtual void DoMathWithFunctionInput()
        {
        }

        protected virtual void DoMathWithArrayInput()
        {
        }

        protected override void CheckParameters()
        {
            // The checks run in order: a missing argument fails first, then settings are pushed so
            // IsEmpty is evaluated under them, then an empty argument fails with its own exception
            // type, and finally the output is synchronised and asserted not to be scalar.
            if (input == null)
                throw new CalculationFailureException("No argument was provided to " + Name + ".");

            input.Settings = Settings;
            if (input.IsEmpty)
                throw new CalculationArgumentEmptyException("The argument '" + input.ParsableString() + "' to " + ParsableString() + " is empty.");

            if (operationOutput != null)
            {
                operationOutput.Settings = Settings;
            }

            AssertOutputIsNotScalar();
        }

        protected ITraceMathArgument GetOutput()
        {
            // Created only on the first call, as a clone of the input data at that moment; later
            // calls return the same argument.
            if (operationOutput == null)
                operationOutput = new TraceArgument(input.GetData().Clone());
            return operationOutput;
        }

        protected SpectrumStruct GetOutputSpectrum()
        {
            // Each call overwrites the output with the current input data, so subclasses modify
            // the returned spectrum in place starting from the input's values. It throws if the
            // output is not an array or has no raw spectrum.
            GetOutput().CopyDataFromTrace(input.GetData());
            if (GetOutputArray() == null || GetRawSpectrum(GetOutputArray()) == null)
            {
                throw new ArgumentException("Exception in GetOutputSpectrum(). Resulting output trace is null. ");
            }
            return GetRawSpectrum(GetOutputArray());
        }

        protected void SetupArgumentParameter()
        {
            input.UseDisplayedData = UseDisplayedData;
        }

        protected TraceDataFunction PrepareOutputFunction()
        {
            ITraceMathArgument outputArgument = GetOutput();
            // The copy is skipped when the output and input arguments compare equal, and a
            // non-function output fails.
            if(!input.Equals(outputArgument))
                outputArgument.CopyDataFromTrace(input.GetData());
            TraceDataFunction outputFunction = outputArgument.GetData() as TraceDataFunction;
            if (outputFunction == null)
                throw new ArgumentException("The output to the unary operator was not a function as expected.");
            return outputFunction;
        }

        protected virtual TraceDataWithArray GetInputAsArray()
        {
            return input.GetData() as TraceDataWithArray;
        }

        protected virtual TraceDataWithArray GetOutputArray()
        {
            return GetOutput().GetData() as TraceDataWithArray;
        }

        protected virtual TraceDataFunction GetInputAsFunction()
        {
            return input.GetData() as TraceDataFunction;
        }

        protected static double ScaleValueWithArrayScaling(double value, TraceDataWithArray trace)
        {
            // Example: with an offset of 2 and a scale factor of 0.5, a value of 10 becomes (10 -
            // 2) * 0.5 = 4.
            return (value - trace.Offset) * trace.ScaleFactor;
        }
    }
}
