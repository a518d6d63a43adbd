using System;
using System.Xml.Linq;

using DortaTo;

using RalleLin.Data;

namespace RalleLin.TraceMath
{
    /// <summary>
    /// Base class for classes that implement math operations.
    /// </summary>
    public abstract class Operation : IOperation, IUnaryOperator, ITraceMathInputArgument, IRealTimeOption
    {
        private SelteTia.ILibraryMath _mathLib;
        protected ITraceMathArgument operationOutput;
        protected PhysicalValue m_scalarResult;

        /// <summary>
        /// Assigns a trace / function as the input to the operation.
        /// </summary>
        /// <param name="argument"></param>
        public abstract void SetInput(ITraceMathInputArgument argument);

        /// <summary>
        /// Assigns a trace / function as the input to the operation.
        /// </summary>
        /// <param name="argument"></param>
        public abstract void SetInput(ITraceData argument);

        /// <summary>
        /// Assigns a trace / function as the input to the operation.
        /// </summary>
        /// <param name="argument"></param>
        public abstract void SetInput(ITrace argument);

        /// <summary>
        /// Assigns a trace / function as the input to the operation.
        /// </summary>
        /// <param name="indexIntoTraceCollection"></param>
        /// <param name="view"></param>
        public abstract void SetInput(uint indexIntoTraceCollection, DisplayView view);

        /// <summary>
        /// Clears anything that needs to be cleared before a calculation can be run.
        /// </summary>
        public abstract void ClearTemporaries();

        /// <summary>
        /// Gets the name of the operation.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets whether the operation is empty.
        /// </summary>
        public abstract bool IsEmpty { get; }
        
        /// <summary>
        /// Is the result of this operation a function, as opposed to an spectrum data.
        /// </summary>
        public abstract bool IsFunction { get; }
        
        /// <summary>
        /// Is the result of this operation a spectrum - spectrum trace or displayed data of interferogram trace.
        /// </summary>
        public abstract bool IsSpectrum { get; }

        /// <summary>
        /// Is the result of this operation an interferogram - interferogram trace or background of spectrum trace.
        /// </summary>
        public abstract bool IsInterferogram { get; }

        /// <summary>
        /// Raw spectrum trace.
        /// </summary>
        public abstract bool IsRawSpectrum { get; }

        /// <summary>
        /// Raw interferogram trace.
        /// </summary>
        public abstract bool IsRawInterferogram { get; }
                            
        /// <summary>
        /// Is the result of this operation a scalar value, as opposed to a trace.
        /// </summary>
        public abstract bool IsScalar { get; }

        /// <summary>
        /// What wavelength (or frequency) range is the operation defined over if the operation is applied to a trace with the given x-axis range.
        /// </summary>
        public abstract XAxisRange XRange { get; }

        /// <summary>
        /// Gets a short description that names the operation, but does not give details about the arguments or supply any parameter values.
        /// </summary>
        /// <returns></returns>
        public abstract string CompactDescription();

        /// <summary>
        /// Does this operation depend on a certain trace of the trace collection, thereby requiring it to be present for the operation to succeed.
        /// </summary>
        /// <param name="traceIndex">Index of the trace to test for dependency.</param>
        /// <returns></returns>
        public abstract bool DependsOn(uint traceIndex);

        /// <summary>
        /// Is the operation directly updated in real-time data.
        /// 
        /// Directly updated means, traces are not copied when the spectrum arrives, but are calculated when required, or as soon as they are required.
        /// Indirectly updated traces are copied as soon as the spectrum arrives, and are resumed calculation when required. In time the calculation can
        /// take up lots of space, because we are updating the raw trace every shot. If some of the calculations are intermediate, it becomes unnecessary
        /// to keep all this data in memory.
        /// </summary>
        /// <returns></returns>
        public abstract bool IsDirectlyUpdated(String serial, ushort channelIndex);

        /// <summary>
        /// The central collection of traces in the program has had the given trace index deleted from the collection. 
        /// This requires an update to the inputs to this operation.
        /// </summary>
        /// <param name="indexToRemove">The index of the trace that was removed from the trace collection.</param>
        public abstract void OnRemovedTraceIndex(uint indexToRemove);

        /// <summary>
        /// Checks the parameters before performing a calculation.
        /// </summary>
        protected abstract void CheckParameters();

        /// <summary>
        /// Run the calculation itself. If it is not too complicated, best to do it in place - as boxed arguments are passed by value in C#.
        /// </summary>
        protected abstract void DoMath();

        /// <summary>
        /// Runs one calculation and returns the appropriate result.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public virtual object DoOperation(ITraceMathSettings settings)
        {
            // The settings are stored first because ClearTemporaries, CheckParameters and DoMath
            // may read them, and CopyDataToOutput hands them on to the output.
            this.Settings = settings;
            // Cached results from an earlier run are dropped before the parameters are checked, so
            // a rerun never reuses a stale input.
            ClearTemporaries();
            CheckParameters();
            DoMath();
            // Runs after DoMath so that the raw and displayed data of the output agree with
            // whatever DoMath wrote.
            UpdateUnitsOfOutput();

            // The notification is raised only after the units are updated, so listeners see the
            // finished output.
            PostOperationEvent();

            // A null output, or a scalar output, falls through to GetValue, which returns the
            // scalar result or a null trace.
            if (operationOutput != null && !operationOutput.IsScalar)
            {
                return GetTrace();
            }

            return GetValue();
        }

        private void UpdateUnitsOfOutput()
        {
            if (operationOutput != null)
            {
                // With displayed data as the source, the background copy is brought in line;
                // otherwise the displayed data is regenerated from the raw data.
                if(UseDisplayedData)
                {
                    UpdateBackgroundSpectrum(operationOutput.GetData());
                }
                else
                {
                    UpdateDisplayedSpectrum(operationOutput.GetData());
                }
            }
        }

        /// <summary>
        /// Lets the object know what trace data to write the output to.
        /// </summary>
        /// <param name="outputArgument">The trace or function we are writing the output to.</param>
        public virtual void SetOutput(ITraceMathArgument outputArgument)
        {
            this.operationOutput = outputArgument;
        }

        /// <summary>
        /// Sets the output of this math to something that's not a specific math operation.
        /// </summary>
        /// <param name="outputArgument"></param>
        public virtual void SetOutput(ITrace outputArgument)
        {
            operationOutput = new TraceArgument(outputArgument);
        }

        /// <summary>
        /// Lets the object know what trace data to write the output to.
        /// </summary>
        /// <param name="outputArgument">The trace or function we are writing the output to.</param>
        public virtual void SetOutput(ITraceData outputArgument)
        {
            operationOutput = new TraceArgument(outputArgument);
        }

        /// <summary>
        /// Sets the output to be identified by one of these index pairs.
        /// </summary>
        /// <param name="indexIntoTraceCollection"></param>
        /// <param name="view"></param>
        public virtual void SetOutput(uint indexIntoTraceCollection, DisplayView view)
        {
            operationOutput = new IndexArgument(indexIntoTraceCollection, view);
        }
        
        /// <summary>
        /// A reference to the maths library we are using to do the maths.
        /// </summary>
        public SelteTia.ILibraryMath MathLib
        {
            // Created on first use, so an operation works without a library being injected; a
            // library assigned through the setter replaces it, for example in tests.
            get { if (_mathLib == null) { _mathLib = new SelteTia.LibraryMath(); } return _mathLib; }
            set { _mathLib = value; }
        }

        /// <summary>
        /// Get the output data. Make sure the output has been set first.
        /// </summary>
        /// <returns></returns>
        public ITraceData GetData()
        {
            if (operationOutput == null)
            {
                return null;
            }

            return operationOutput.GetData();
        }

        /// <summary>
        /// Get the output trace. Make sure the output has been set first.
        /// </summary>
        /// <returns></returns>
        public virtual ITrace GetTrace()
        {
            if (operationOutput != null)
            {
                return operationOutput.GetTrace();
            }

            return null;
        }

        /// <summary>
        /// Get the output trace or the scalar value of the output trace's wavelength/wavenumber.
        /// </summary>
        /// <returns></returns>
        public virtual object GetValue()
        {
            if (IsScalar)
            {
                return m_scalarResult;
            }

            return GetTrace();
        }

        /// <summary>
        /// Mainly used internally to decide whether to read displayed spectrum or non-background subtracted spectrum.
        /// </summary>
        public bool UseDisplayedData { get; set; }
        
        /// <summary>
        /// Should trace change notifications be sent.
        /// </summary>
        public bool Notify { get; set; }

        /// <summary>
        /// If there are any settings for the maths operation, they will go here.
        /// </summary>
        public virtual ITraceMathSettings Settings { get; set; }

        /// <summary>
        /// Get a measure of the operator's precedence.
        /// </summary>
        /// <returns>The operator's precedence.</returns>
        public virtual int Precedence()
        {
            return 1;
        }

        /// <summary>
        /// Get our contribution to the parsable form of the math expression.
        /// </summary>
        /// <returns>Our portion of the parsable form, on a menu (for example double) parameter, this might only be the text of the parameter, rather than the text of the menu item.</returns>
        public virtual string ParsableString()
        {
            return CompactDescription();
        }

        /// <summary>
        /// Get a fuller form of the math expression. CompactDescription() returns (for example, 'FftToSpectrogram(Interferogram, 1550)' 
        /// or for something simpler 'Add(Trace 1,Trace 5)'), FullDescription() would return something more readable, with the operators, 
        /// rather than the function names (so 'Interferogram FFT 1550', or 'Trace 1 + Trace 5').
        /// </summary>
        /// <returns>The full description of this operation and what it is doing.</returns>
        public virtual string FullDescription()
        {
            return CompactDescription();
        }

        /// <summary>
        /// Gets a value indicating whether the method needs any arguments.
        /// </summary>
        /// <returns>True if the method needs any arguments, false otherwise.</returns>
        public virtual bool NeedsArgument()
        {
            return true;
        }

        /// <summary>
        /// Is the operation directly updated in real-time data.
        /// </summary>
        /// <returns>True if the operation is directly updated, false otherwise.</returns>
        public virtual bool IsDirectlyUpdated()
        {
            // A null serial and channel 0 are passed on to the abstract overload, which decides
            // what they mean.
            return IsDirectlyUpdated(null);
        }

        public virtual bool IsDirectlyUpdated(string serial)
        {
            return IsDirectlyUpdated(serial, 0);
        }

        /// <summary>
        /// Only applies to unary operators, but must be doable recursively, hence placed on instance of Argument.
        /// </summary>
        /// <param name="lookUpTableOfIndexes"></param>
        public virtual void RearrangeTraceIndices(uint[] lookUpTableOfIndexes)
        {
            if (operationOutput != null)
            {
                operationOutput.RearrangeTraceIndices(lookUpTableOfIndexes);
            }
        }

        /// <summary>
        /// Configuration of the object as XML.
        /// </summary>
        public virtual XElement Configuration
        {
            set { }
        }

        /// <summary>
        /// If the output for this operation is defined by an index, then return that index, otherwise return -1.
        /// </summary>
        /// <returns></returns>
        public int IndexOfOutputTrace()
        {
            // Only index outputs have an index; trace and data outputs give -1.
            IndexArgument argument = this.operationOutput as IndexArgument;
            if(argument == null)
            {
                return -1;
            }

            // The index is a uint, so one above int.MaxValue would wrap to a negative number here.
            return (int)argument.GetIndex();
        }

        /// <summary>
        /// Key to what the argument is supposed to mean when saved and loaded, but not needed for autosave or backup.
        /// </summary>
        public static readonly string ArgumentElement = "Argument";

        #region Internal Helpers

        /// <summary>
        /// Gets whatever spectrum the user wants, displayed or raw.
        /// </summary>
        /// <param name="trace"></param>
        /// <returns></returns>
        protected SpectrumBase GetSpectrum(TraceDataWithArray trace)
        {
            // The same switch as in UpdateUnitsOfOutput, so the inputs are read from the same data
            // set that is kept consistent afterwards.
            if (UseDisplayedData)
            {
                return trace.GetDisplayedSpectrum() as SpectrumBase;
            }

            return trace.GetSpectrum() as SpectrumBase;
        }


        /// <summary>
        /// Tests whether the operation output is a scalar. If it is, a CalculationFailureException is raised (casting a scalar result to a trace is not allowed, scalar values must be used inside traces) .
        /// </summary>
        protected void AssertOutputIsNotScalar()
        {
            // A null output passes, because CopyDataToOutput later creates a trace output for it.
            if (operationOutput != null && operationOutput.IsScalar)
            {
                throw new CalculationFailureException("Cannot store the result of a calculation in a scalar value.");
            }
        }

        /// <summary>
        /// Returns a specific parameter in native FTS format.
        /// </summary>
        /// <param name="trace"></param>
        /// <returns></returns>
        protected SelteTia.SpectrumStruct GetRawSpectrum(TraceDataWithArray trace)
        {
            return GetSpectrum(trace).ViewData();
        }

        /// <summary>
        /// Formats this operation for a user message.
        /// </summary>
        /// <returns></returns>
        protected string FormatOperationForUserMessage()
        {
            if (operationOutput != null)
            {
                return operationOutput.ToString();
            }
            return Name;
        }

        /// <summary>
        /// Performs a check for failure of of the operation, in which case it is raising an exception.
        /// </summary>
        /// <param name="resultFromLib"></param>
        protected void CheckResultForFailure(SelteTia.OperationResult resultFromLib)
        {
            if (resultFromLib.Failure == true)
            {
                string failedOperation = FormatOperationForUserMessage();
                
                String returnCodeError = resultFromLib.ErrorMessage;
                // A message from the library is used as it stands; the code table only applies
                // when the library gave no text.
                if(returnCodeError == null)
                {
                    switch((SelteTia.FTSFlag)resultFromLib.ReturnCode)
                    {
                        case SelteTia.FTSFlag.ParameterError: returnCodeError = "'Error in one of the passed parameters'."; break;
                        case SelteTia.FTSFlag.NotImplemented: returnCodeError = "'Method not implemented'."; break;
                        case SelteTia.FTSFlag.DimensionMismatch: returnCodeError = "'Dimension mismatch' - this can be caused by the arguments having different sizes or different x-axis ranges.."; break;
                        case SelteTia.FTSFlag.OutOfMemory: returnCodeError = "'Out of memory'."; break;
                        default: returnCodeError = string.Format("'Unknown error, error code was {0:D}'", resultFromLib.ReturnCode); break;
                    }
                }

                // This appends the library message again when it exists, so a message that is set
                // appears twice in the text.
                if (!string.IsNullOrEmpty(resultFromLib.ErrorMessage))
                {
                    returnCodeError += resultFromLib.ErrorMessage;
                }

                // The result is kept on the exception so that callers can inspect the return code.
                throw new CalculationFailureFromFTSLibException("Failed to calculate " + failedOperation
                    + ". An error was returned from FTSLib, the error message was: " + returnCodeError, resultFromLib);
            }
        }

        /// <summary>
        /// Converts the trace to be in the same units as the model trace.
        /// </summary>
        /// <param name="trace"></param>
        /// <param name="modelTrace"></param>
        protected void ConvertUnitsOfTrace(TraceDataWithArray trace, TraceDataWithArray modelTrace)
        {
            // The model is only read here; it supplies both axis units.
            Unit xUnit = (Unit)GetRawSpectrum(modelTrace).XAxisUnit;
            Unit yUnit = (Unit)GetRawSpectrum(modelTrace).YAxisUnit;

            // An empty trace has no values to convert, so its units are only relabelled.
            if (trace.IsEmpty())
            {
                trace.ReinterpretXAxisUnit(xUnit);
                trace.ReinterpretYAxisUnit(yUnit);
                return;
            }

            ISpectrum outputSpectrum = trace.GetSpectrum();

            // Each axis is converted only when it differs, which avoids rescaling the values a
            // second time when the units already match.
            if (xUnit != outputSpectrum.xAxisUnit)
            {
                xUnit.ConvertSpectrumTo(outputSpectrum);
            }

            if (yUnit != outputSpectrum.yAxisUnit)
            {
                yUnit.ConvertSpectrumTo(outputSpectrum);
            }
        }

        /// <summary>
        /// Queries whether an argument represents an array trace, rather than a tracefunction or scalar.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        protected static bool IsArrayData(ITraceMathInputArgument arg)
        {
            // Anything that is neither a scalar nor a function is treated as an array trace,
            // whether spectrum or interferogram.
            return !arg.IsScalar && !arg.IsFunction;
        }

        /// <summary>
        /// To be overridden in operations that are performed on interferograms, so that the two datasets (raw and displayed) remain consistent.
        /// </summary>
        /// <param name="source"></param>
        protected virtual void UpdateBackgroundSpectrum(ITraceData source)
        {
            // For a spectrum this replaces the raw data with the displayed data; other data types
            // are left as they are.
            if(source is TraceData_Spectrum)
            {
                ISpectrum newBackground = ((TraceData_Spectrum)source).GetDisplayedSpectrum();
                ((TraceData_Spectrum)source).SetData(newBackground);
            }
        }

        /// <summary>
        /// To be overridden in operations that are performed on spectra, so that the two datasets (raw and displayed) remain consistent.
        /// </summary>
        /// <param name="source"></param>
        protected virtual void UpdateDisplayedSpectrum(ITraceData source)
        {
            if (source != null)
            {
                source.UpdateDisplayedData();
            }
        }

        protected virtual void PostOperationEvent()
        {
            // Only Argument outputs can raise the update; other ITraceMathArgument implementations
            // are skipped silently.
            if (Notify && operationOutput != null && operationOutput is Argument)
            {
                Argument outputAsArgument = operationOutput as Argument;
                outputAsArgument.OnUpdatedTrace();
            }
        }

        /// <summary>
        /// Gets a mathematical (DortaTo) function out of an operation argument - may be a scalar, a trace function or a spectrum (trace or displayed data).
        /// </summary>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected static MathFunction GetFunction(ITraceMathInputArgument argument)
        {
            if (argument.IsScalar)
            {
                // Only the numeric value is kept, and its unit is dropped; callers must line up
                // the units beforehand.
                return new Scalar(((PhysicalValue)argument.GetValue()).value);
            }

            // Any argument that is not a scalar must hold TraceDataFunction data, otherwise the
            // cast gives null and the call throws.
            return (argument.GetData() as TraceDataFunction).GetDisplayedFunction();
        }

        /// <summary>
        /// Obtain the displayed y-axis unit of the argument.
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        protected static Unit GetDisplayedYAxisUnit(ITraceMathInputArgument arg)
        {
            if (arg.IsScalar)
            {
                return ((PhysicalValue)arg.GetValue()).unit;
            }

            return arg.GetData().GetYAxisUnit();
        }

        /// <summary>
        /// Helper function to copy / clone the result data of the calculation to the output or creates a new trace as output.
        /// Any physical changes to the output array must be made before calling this function, otherwise these changes are lost!
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected ITraceData CopyDataToOutput(ITraceData result)
        {
            // Lets the function support a programmer using it without assigning some output destination.
            if (operationOutput == null)
            {
                // The result is cloned so that the new output does not share data with the
                // temporary result.
                operationOutput = new TraceArgument(result.Clone());
                operationOutput.Settings = this.Settings;
                return operationOutput.GetData();
            }
            operationOutput.Settings = this.Settings;
            // With an existing output, the data is copied into it, and the output's own data is
            // returned instead of the argument.
            return operationOutput.CopyDataFromTrace(result);
        }

        /// <summary>
        /// Helper function to copy / clone the result data of the calculation to the output or creates a new trace as output.
        /// Any physical changes to the output array must be made before calling this function, otherwise these changes are lost!
        /// </summary>
        /// <param name="spectrum"></param>
        /// <returns></returns>
        protected ITraceData CopyDataToOutput(ISpectrum spectrum)
        {
            // The spectrum is wrapped, and then cloned or copied by the overload above.
            return CopyDataToOutput(TraceDataWithArray.Wrap(spectrum));
        }

        /// <summary>
        /// Converts the operation argument into a literal string representation, which may be parsed back into the same operation.
        /// </summary>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected string ArgumentAsParsableString(IRealTimeOption argument)
        {
            // Parentheses are added only when the argument binds more loosely, meaning it has a
            // higher precedence number. For example, an argument of 2 inside an operation of 1 is
            // written as "(a + b)".
            if (argument.Precedence() > this.Precedence())
            {
                return string.Format("({0:S})", argument.ParsableString());
            }
            else
            {
                return string.Format("{0:S}", argument.ParsableString());
            }
        }
        
        /// <summary>
        /// Converts the operation argument into a user friendly, short form string.
        /// </summary>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected string ArgumentAsCompactString(ITraceMathInputArgument argument)
        {
            if (argument.Precedence() > this.Precedence())
            {
                return string.Format("({0:S})", argument.CompactDescription());
            }
            else
            {
                return string.Format("{0:S}", argument.CompactDescription());
            }
        }

        /// <summary>
        /// Converts the operation argument into a user friendly string, one that contains instructions for a human reader, like parenthesis to split terms.
        /// </summary>
        /// <param name="argument"></param>
        /// <returns></returns>
        protected string ArgumentAsOperationString(ITraceMathInputArgument argument)
        {
            if (argument.Precedence() > this.Precedence())
            {
                return string.Format("({0:S})", argument.FullDescription());
            }
            else
            {
                return string.Format("{0:S}", argument.FullDescription());
            }
        }
        #endregion

    }
}
