using System;
using System.Globalization;
using System.Xml.Linq;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// The base class for simple binary operators like adding, dividing, multiplying, xData, yData, etc.
	/// </summary>
	public abstract class BinaryOperator : Operation, IBinaryOperator, IUnaryOperator
	{
		#region Private Properties

		private static readonly string XMLConfig_Argument = "Argument";
		private static readonly string XMLConfig_Argument1 = "Argument1";
		private static readonly string XMLConfig_Argument2 = "Argument2";
		private static readonly string XMLConfig_Reversed = "Reversed";
		private static readonly string XMLConfig_Scalar = "Scalar";

		#endregion

		#region Terms

		/// <summary>
		/// First term of this binary operation.
		/// </summary>
		protected ITraceMathInputArgument FirstTerm { get; set; }

		/// <summary>
		/// Second term of this binary operation.
		/// </summary>
		protected ITraceMathInputArgument SecondTerm { get; set; }
		#endregion

		#region Math
		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called if both terms are scalars.
		/// </summary>
		protected virtual void DoMath(PhysicalValue firstArgument, PhysicalValue secondArgument)
		{}

		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called when both term are functions.
		/// </summary>
		protected virtual void DoMath(TraceDataFunction firstArgument, TraceDataFunction secondArgument)
		{}

		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called when both terms are arrays.
		/// </summary>
		protected virtual void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
		{}

		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called when the first term is a function and the second term is a scalar
		/// </summary>
		protected virtual void DoMath(TraceDataFunction firstArgument, PhysicalValue secondArgument)
		{}

		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called when the first term is a scalar and the second term is a function.
		/// </summary>
		protected virtual void DoMath(PhysicalValue firstArgument, TraceDataFunction secondArgument)
		{}

		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called when the first term is an array and the second term is a scalar
		/// </summary>
		protected virtual void DoMath(TraceDataWithArray firstArgument, PhysicalValue secondArgument)
		{}

		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called when the first term is an array and the second term is a function.
		/// </summary>
		protected virtual void DoMath(TraceDataWithArray firstArgument, TraceDataFunction secondArgument)
		{}

		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called when the first term is a function and the second term is an array.
		/// </summary>
		protected virtual void DoMath(TraceDataFunction firstArgument, TraceDataWithArray secondArgument)
		{}

		/// <summary>
		/// Is called by the subclass to do to do the actual math on the terms, the function is called after the parameters is checked.
		/// This method is called when the first term is a scalar and the second term is an array.
		/// </summary>
		protected virtual void DoMath(PhysicalValue firstArgument, TraceDataWithArray secondArgument)
		{}

	    #endregion
		#region Checking

		/// <summary>
		/// Checks if both terms have the same type: Both are scalars, both are interferograms, both are spectra, etc.
		/// </summary>
		protected override void CheckParameters()
		{
			// Must run first: every later step reads FirstTerm and SecondTerm and would throw a
			// NullReferenceException on a missing term instead of a CalculationFailureException
			// with the operation name.
			CheckParametersExists();	// 1. Check that FirstTerm and SecondTerm are not null

			// A newly created math trace may not have passed its settings down to the terms yet,
			// so they are pushed here before any term is asked for its type, data or range.
			FirstTerm.Settings = this.Settings;  // 2. explicitly set the settings in the terms, since we might not get the settings when a new math-trace is created. 
			SecondTerm.Settings = this.Settings; 
			if (operationOutput != null) operationOutput.Settings = this.Settings;

			// Runs after the settings are pushed so that each term, and the output, read displayed
			// or original data consistently before the type and range checks look at that data.
			SetupArgumentParameters();  // 3. Setup argument parameters
			AssertOutputIsNotScalar();  // 4. Assert that the output is not a scalar

			// If FirstTerm and SecondTerm - they have the same type: Both are scalars, both are interferograms, etc.
			if (!FirstTerm.IsScalar && !SecondTerm.IsScalar && (FirstTerm.GetTrace().TypeOfTrace != TraceType.Function && SecondTerm.GetTrace().TypeOfTrace != TraceType.Function && FirstTerm.GetTrace().TypeOfTrace != SecondTerm.GetTrace().TypeOfTrace))
			{
				// Functions are exempt because they can be evaluated on any x-axis; only two
				// non-scalar, non-function traces of different TraceType are rejected.
				throw new CalculationFailureException("Could not calculate " + Name + ". Inputs have different type.");
			}

			// Only NoFixedDefinitionRange demands matching inputs here; the other extrapolation
			// options adapt the range later, for example by cutting the output in
			// CheckDefinitionRangeOfOutput.
			if (Settings.XAxisRangeOption == TraceMathExtrapolation.None)          // if the extrapolation method is NoFixedDefinitionRange -> check x-axis ranges of inputs
				CheckXAxisRangesOfTerms();
		}

		/// <summary>
		/// Checks if the units of the x-axis of the two terms are equal and if the x-axis range of the two terms are "approximatly" equal.
		/// </summary>
		protected virtual void CheckXAxisRangesOfTerms()
		{
			// Equal length is only required when both terms carry arrays; a scalar or function
			// term has no sample count to compare against.
			if (IsArrayData(FirstTerm) && IsArrayData(SecondTerm))
				AssertTracesHaveSameLength(FirstTerm.GetData() as TraceDataWithArray, SecondTerm.GetData() as TraceDataWithArray);

			// When the result overwrites one term, the Raman excitation wavelength for unit
			// conversion is taken from the other term, whose data is not being replaced.
			if (OutputIsFirstTerm() && !SecondTerm.IsScalar)
			{
				AssertTracesHaveSameXAxisRange(FirstTerm, SecondTerm, SecondTerm.GetData().ExcitationWavelengthRaman);
				return;
			}
			if (OutputIsSecondTerm() && !FirstTerm.IsScalar)
			{
				AssertTracesHaveSameXAxisRange(FirstTerm, SecondTerm, FirstTerm.GetData().ExcitationWavelengthRaman);
				return;
			}
			// Neither term is the output, so the first term supplies the excitation wavelength; a
			// scalar on either side skips the range check completely.
			if (!FirstTerm.IsScalar && !SecondTerm.IsScalar)
				AssertTracesHaveSameXAxisRange(FirstTerm, SecondTerm, FirstTerm.GetData().ExcitationWavelengthRaman);
		}

		/// <summary>
		/// Checks if the first term and second term is set, not null. if not, throw exception to the user
		/// </summary>
		protected virtual void CheckParametersExists()
		{
			if (FirstTerm == null)
				throw new CalculationFailureException("We seem to have encountered an error in the code, the first argument to the operation '" + Name + "' is not set.");

			if (SecondTerm == null)
				throw new CalculationFailureException("We seem to have encountered an error in the code, the second argument to the operation '" + Name + "' is not set.");

			// Settings are assigned before IsEmpty because the emptiness of an index-based term
			// may depend on the trace collection held in the settings.
			FirstTerm.Settings = this.Settings;
			if (FirstTerm.IsEmpty)
				throw new CalculationArgumentEmptyException("The argument '" + FirstTerm.ParsableString() + "' to " + ParsableString() + " is empty.");

			SecondTerm.Settings = this.Settings;
			if (SecondTerm.IsEmpty)
				throw new CalculationArgumentEmptyException("The argument '" + SecondTerm.ParsableString() + "' to " + ParsableString() + " is empty.");
		}

		/// <summary>
		/// Setup the terms to use correct data.
		/// 
		/// If the settings specifies this operation to use Original Trace Data, we set the source term to this value, otherwise it defaults to use Displayed Trace Data. (Just like all other Math Trace Operations)
		/// </summary>
		protected void SetupArgumentParameters()
		{
			// The output follows the same displayed or original choice as the inputs, so an
			// in-place result is written to the same data the inputs were read from.
			if(null != operationOutput) operationOutput.UseDisplayedData = UseDisplayedData;

			FirstTerm.UseDisplayedData = UseDisplayedData;
			SecondTerm.UseDisplayedData = UseDisplayedData;
		}

		#endregion
		#region Operation Input Checks

		///<returns>bool-true if both terms evaluate as scalar, otherwise false</returns>
		private bool BothInputsAreScalar()
		{
			return FirstTerm.IsScalar && SecondTerm.IsScalar;
		}
        
		///<returns>bool-true if both terms evaluate as a function, otherwise false</returns>
		private bool BothInputsAreFunctions()
		{
			return FirstTerm.IsFunction && SecondTerm.IsFunction;
		}
        
		///<returns>bool-true if the arraydata evaluates as a spectrum, interferogram, raw spectrum, or raw interferogram, otherwise false</returns>
		private static bool IsArrayArgument(ITraceMathInputArgument arg)
		{
			return arg.IsSpectrum || arg.IsInterferogram || arg.IsRawInterferogram || arg.IsRawSpectrum;
		}
        
		///<returns>bool-true if both arrays evaluates as a spectrum, interferogram, raw spectrum, or raw interferogram, otherwise false</returns>
		private bool BothInputsAreArrays()
		{
			return IsArrayArgument(FirstTerm) && IsArrayArgument(SecondTerm);
		}
		/// <summary>
		/// If settings are set, the ITraceMath traces collection is not empty and the ITraceMath active trace is set, returns the traces excitationWavelength as a double.
		/// </summary>
		protected double GetExcitationWavelengthFromActiveTrace()
		{
			// Stays 0 when there are no settings, no active trace or no spectrum, so callers
			// always get a number; 0 stands for no excitation wavelength.
			double excitationWavelength = 0;

			if (Settings != null)
				if (Settings.Traces.ActiveTrace() != null)
					if (Settings.Traces.ActiveTrace().Spectrum != null)
						excitationWavelength = Settings.Traces.ActiveTrace().Spectrum.ExcitationWavelengthRaman;

			return excitationWavelength;
		}

		#endregion
        /// <summary>
		/// Do the binary operation
		/// </summary>
		protected override void DoMath()
		{
			// The settings are pushed again because DoMath can be called without CheckParameters
			// having run first with the current settings.
			FirstTerm.Settings = this.Settings ;
			SecondTerm.Settings = this.Settings;  

			// The branch order matters: scalar and function pairs are tested before the array
			// cases, so a term is always sent to the most specific DoMath overload, and each
			// branch returns at once.
			try
			{
				// Both input are scalars, do magic
				if (BothInputsAreScalar())
				{
					DoMath ((PhysicalValue)FirstTerm.GetValue (), (PhysicalValue)SecondTerm.GetValue ());
					return;
				}

				// Both arguments are math function traces. Do some functional math!
				if (BothInputsAreFunctions( ))
				{
					DoMath (FirstTerm.GetData() as TraceDataFunction, SecondTerm.GetData() as TraceDataFunction);
					return;
				}

				// Special case: One function and one scalar argument
				if (FirstTerm.IsScalar && SecondTerm.IsFunction)
				{
					DoMath ((PhysicalValue)FirstTerm.GetValue(), SecondTerm.GetData() as TraceDataFunction);
					return;
				}
				if (FirstTerm.IsFunction && SecondTerm.IsScalar)
				{
					DoMath ( FirstTerm.GetData() as TraceDataFunction, (PhysicalValue)SecondTerm.GetValue());
					return;
				}

				// Special case: Array and scalar or function
				if(IsArrayArgument(FirstTerm) && SecondTerm.IsScalar)
				{
					DoMath ( FirstTerm.GetData() as TraceDataWithArray, (PhysicalValue)SecondTerm.GetValue());
					return;
				}
				if(IsArrayArgument(FirstTerm) && SecondTerm.IsFunction)
				{
					DoMath (FirstTerm.GetData() as TraceDataWithArray, SecondTerm.GetData() as TraceDataFunction);
					return;
				}
				if(FirstTerm.IsScalar && IsArrayArgument(SecondTerm))
				{
					DoMath ((PhysicalValue)FirstTerm.GetValue(), SecondTerm.GetData() as TraceDataWithArray);
					return;
				}
				if(FirstTerm.IsFunction && IsArrayArgument(SecondTerm))
				{
					DoMath (FirstTerm.GetData() as TraceDataFunction, SecondTerm.GetData() as TraceDataWithArray);
					return;
				}

				// Both arguments are arrays.
				if (BothInputsAreArrays())
				{
					DoMath ( FirstTerm.GetData() as TraceDataWithArray, SecondTerm.GetData() as TraceDataWithArray);
					return;
				}

				// Reached only when a term is none of scalar, function or one of the four array
				// kinds.
				throw new CalculationFailureException("There is an error in the code, we have ended up in a location which shouldn't happen."); 
			}
			catch (ConversionException e)
			{
				// Unit conversion failures inside any DoMath overload become a
				// CalculationFailureException that names the operation, with the original
				// exception kept as the inner exception.
				throw new CalculationFailureException(
					string.Format("The units of the arguments to '{0:S}' cannot be converted to each other.", 
						ParsableString()
					), 
					e);
			}
		}

		#region Helpers
		/// <returns> True if the operation output (Operation Output) argument is set and is equal to the FirstTerm data-object, otherwise returns false.</returns>
		protected bool OutputIsFirstTerm()
		{
			// Equals against the term detects in-place operations, where the result replaces one
			// of the inputs.
			return operationOutput != null && operationOutput.Equals(FirstTerm);
		}
		/// <returns> True if the operation output (Operation Output) argument is set and is equal to the SecondTerm data-object, otherwise returns false.</returns>
		protected bool OutputIsSecondTerm()
		{
			return operationOutput != null && operationOutput.Equals(SecondTerm);
		}

		/// <summary>
		/// Check if tracedata are of the same type and length.  If not, throw exception to the user.
		/// </summary>
		protected void AssertTracesHaveSameLength(TraceDataWithArray traceA, TraceDataWithArray traceB)
			{
			// Silently passes when either cast produced null, so a term that is not array data
			// never fails this check.
			if (traceA != null && traceB != null && GetSpectrum(traceA).Length != GetSpectrum(traceB).Length)
			{
				string operationName = FormatOperationForUserMessage();
				throw new ArgumentException("Could not calculate trace " + operationName + ". Inputs are of different length (length1 = " + GetSpectrum(traceA).Length + " and length2 = " + GetSpectrum(traceB).Length + ") ");
			}
		}
		/// <summary>
		/// Check if traces have the same length and the same XAxis range
		/// </summary>
		protected void AssertTracesHaveSameXAxisRange(ITraceMathInputArgument traceA, ITraceMathInputArgument traceB, double excitationWavelength)
		{
			if (!TraceMathHelper.TracesHaveSameXAxisRange(traceA, traceB, excitationWavelength))
			{
				string operationName = FormatOperationForUserMessage();
				throw new CalculationFailureException("Could not calculate trace " + operationName + ". Inputs have different x-axis ranges.");
			}
		}
        /// <summary>
        /// Set the xRange of the first argument to the second argument if it is smaller or use the first if it is larger.
        /// </summary>
        protected void SetXRangeOfFirstFunction(TraceDataFunction value1, TraceDataFunction value2)
        {
            XAxisRange xRange1 = new XAxisRange(value1.XMin, value1.XMax, value1.GetXAxisUnit());
            XAxisRange xRange2 = new XAxisRange(value2.XMin, value2.XMax, value2.GetXAxisUnit());
            // Only GetRangeFromSpectrum widens both functions to the union of their ranges.
            // Example: ranges [1400, 1500] and [1450, 1600] both become [1400, 1600]. Every other
            // option leaves the functions unchanged.
            if (Settings.XAxisRangeOption == TraceMathExtrapolation.GetRangeFromSpectrum)
            {
                value1.SetXMin(Math.Min(xRange1.Low, xRange2.Low));
                value1.SetXMax(Math.Max(xRange1.High, xRange2.High));
                value2.SetXMin(Math.Min(xRange1.Low, xRange2.Low));
                value2.SetXMax(Math.Max(xRange1.High, xRange2.High));
            }
        }
		/// <summary>
		/// Check if the result of this Operation need to be cut according to user settings - if so, use the cutter operation. 
		/// </summary>
		protected void CheckDefinitionRangeOfOutput(XAxisRange firstTermRange, XAxisRange secondTermRange, double excitationWavelength)
		{
			// Cutting applies only to CutToIntersection and only when the output holds array data.
			if (Settings.XAxisRangeOption != TraceMathExtrapolation.CutToIntersection || OutputArray == null)
				return;

			var output = OutputArray;

			// get output definition range
			var definitionRange = firstTermRange.IntersectionWith(secondTermRange, excitationWavelength);
			// The intersection is expressed in the output's x unit before it is compared with the
			// output's own range, so a wavelength range and a wavenumber range can be compared.
			definitionRange = output.GetXAxisUnit().ConvertValueTo(definitionRange, excitationWavelength);
			// check if definition range equals output range
			if (definitionRange.Equals(output.GetSpectrum().GetXAxisRange(), excitationWavelength))
				return;

			// cut output to new range
			var cutter = new CutTrace(definitionRange);
			// Input and output are the same argument, so the cut replaces the operation's result
			// in place.
			cutter.SetInput(operationOutput);
			cutter.SetOutput(operationOutput);
			cutter.DoOperation(Settings);
		}

		/// <summary>
		/// Converts a function into a spectrum by applying the values of this function onto the x values of a reference array
		/// </summary>
		/// <param name="function">function to convert</param>
		/// <param name="modelArray">data from this array will be used as reference to figure out the length of the spectrum and the x-Axisunits.</param>
		/// <returns></returns>
		protected virtual TraceDataWithArray GetSpectrumFromFunction(TraceDataFunction function, TraceDataWithArray modelArray)
		{
			ISpectrum spectrum = GetSpectrum(modelArray);
			return TraceDataWithArray.Wrap(function.GenerateSpectrum(spectrum));
		}
		#endregion
		#region Getters
		/// <summary>
		/// Gets the output of the operation for easier use.
		/// </summary>
		protected TraceDataWithArray OutputArray
		{
			// Null when the output is a scalar or a function; this getter throws if
			// operationOutput itself is not set.
			get { return operationOutput.GetData() as TraceDataWithArray; }
		}
		#endregion

		#region Serialization

		#region Configuration

		public override XElement Configuration
		{
			set
			{
				// The element named Scalar marks the newer format of one trace argument plus one
				// scalar; without it, the Argument1 and Argument2 format is read.
				if (value == null)
					throw new ArgumentNullException("value", "There seems to be an error somewhere in the code, cannot set the configuration of an BinaryOperator to null.");

				// Try to load the new configuration version - should pass unless we have an old version of the file loaded.
				var scalarXmlConfig = value.Element(XMLConfig_Scalar);
				if (null != scalarXmlConfig)
				{
					double scalarValue = 0;
					ScalarArgument scalarArg = null;
					// Parsing with the invariant culture reads "1.5" the same way on every locale;
					// text that cannot be parsed becomes a scalar of 0.0 instead of an error.
					if (double.TryParse(scalarXmlConfig.Value, NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out scalarValue))
						scalarArg = new ScalarArgument(scalarValue);
					else
						scalarArg = new ScalarArgument(0.0);

					var reversed = value.Element(XMLConfig_Reversed);
					bool isReversed = false;
					if (null != reversed)
						isReversed = Boolean.Parse(reversed.Value);

					var argument = value.Element(XMLConfig_Argument);
					ITraceMathInputArgument tracearg = null;
					if (null != argument)
					{
						LegacyTraceOptionFactory factory = new Data.LegacyTraceOptionFactory();
						tracearg = factory.CreateArgument(argument);
					}
					else
						tracearg = new IndexArgument(0, DisplayView.Spectrum);

					// Reversed puts the scalar in the first position, so for example "5 - trace"
					// and "trace - 5" are both restored in the right order.
					if (isReversed)
					{
						FirstTerm = scalarArg;
						SecondTerm = tracearg;
					}
					else
					{
						FirstTerm = tracearg;
						SecondTerm = scalarArg;
					}
				}
				else
				{
					// Load the legacy version of the filile
					LegacyTraceOptionFactory argumentFactory = new LegacyTraceOptionFactory();

					XElement argument = value.Element(XMLConfig_Argument1);
					// A missing element leaves that term unchanged; it is not cleared.
					if(null != argument)
						FirstTerm = argumentFactory.CreateArgument(argument);

					argument = value.Element(XMLConfig_Argument2);
					if (null != argument)
						SecondTerm = argumentFactory.CreateArgument(argument);
				}
			}
		}

		/// <summary>
		/// Tell both arguments to clear their temporaries.
		/// </summary>
		public override void ClearTemporaries()
		{
			if(null != FirstTerm)
				FirstTerm.ClearTemporaries();

			if(null != SecondTerm)
				SecondTerm.ClearTemporaries();
		}

		#endregion
		#region Argument Collection
		/// <summary>
		/// Sets the first term of the operation for binary operations.
		/// 
		/// If you want to configure an operation where both terms are sourced from
		/// a particular trace, use the two SetInput and SetSecondInput functions.
		/// </summary>
		/// <param name="argument">The first term of the operation.</param>
		public override void SetInput(ITraceMathInputArgument argument)
		{
			// In case of using a operation as argument we will store it as an OperationArgument.
			// This is necessary because of an issue in operation clone that is using
			// the SetInput method and with the original constructor would have cloned the
			// argument several times - partcularly undesirable for hodels and benchies.
			Operation operation = argument as Operation;
			// Operations are wrapped in an OperationArgument instead of being stored directly, so
			// cloning an operation does not clone the argument several times.
			if (operation != null)
				FirstTerm = new OperationArgument(operation);
			else
				FirstTerm = argument;
		}

		/// <summary>
		/// Sets the first term of the operation to a trace.
		/// This will use the baseline of the trace regardless of the global setting of this operation.
		/// </summary>
		/// <param name="argument">The ITrace to use as argument.</param>
		public override void SetInput(ITrace argument)
		{
			SetInput(new TraceArgument(argument));
		}


		/// <summary>
		/// Sets the first term of the operation to a ITraceData.
		/// </summary>
		/// <param name="argument">The ITraceData to use as argument.</param>
		public override void SetInput(ITraceData argument)
		{
			SetInput(new TraceArgument(argument));
		}

		/// <summary>
		/// Sets the first term of the operation to a the trace given by the index into
		/// an instances Traces collection.
		/// </summary>
		/// <param name="indexIntoTraceCollection">The index into an ITraceMath instances Traces collection.</param>
		/// <param name="view">Determines which type of Data object to use.</param>
		public override void SetInput(uint indexIntoTraceCollection, DisplayView view)
		{
			IndexArgument input = new IndexArgument(indexIntoTraceCollection, view);
			SetInput(input);
		}
		#endregion
		#region Second Argument Collection

		/// <summary>
		/// Sets the second term of the operation for binary operations.
		/// 
		/// If you want to configure an operation where both terms are sourced from
		/// a particular trace, use the two SetInput and SetSecondInput functions.
		/// </summary>
		/// <param name="argument">The second term of the operation.</param>
		public void SetSecondInput(ITraceMathInputArgument argument)
		{
			// In case of using a operation as argument we will store it as an OperationArgument.
			// This is necessary because of an issue in operation clone that is using
			// the SetInput method and with the original constructor would have cloned the
			// argument several times - partcularly undesirable for hodels and benchies.
			Operation operation = argument as Operation;
			if (operation != null)
				SecondTerm = new OperationArgument(operation);
			else
				SecondTerm = argument;
		}

		/// <summary>
		/// Sets the second term of the operation to a trace.
		/// This will use the baseline of the trace regardless of the global setting of this operation.
		/// </summary>
		/// <param name="argument">The ITrace to use as argument.</param>
		public void SetSecondInput(ITrace argument)
		{
			SetSecondInput(new TraceArgument(argument));
		}


		/// <summary>
		/// Sets the second term of the operation to a ITraceData.
		/// </summary>
		/// <param name="argument">The ITraceData to use as argument.</param>
		public void SetSecondInput(ITraceData argument)
		{
			SetSecondInput(new TraceArgument(argument));
		}

		/// <summary>
		/// Sets the second term of the operation to a the trace given by the index into
		/// an instances Traces collection.
		/// </summary>
		/// <param name="indexIntoTraceCollection">The index into an ITraceMath instances Traces collection.</param>
		/// <param name="view">Determines which type of Data object to use.</param>
		public void SetSecondInput(uint indexIntoTraceCollection, DisplayView view)
		{
			SetSecondInput(new IndexArgument(indexIntoTraceCollection, view));
		}
		#endregion

		#endregion

		/// <summary>
		/// Property allows the setting of the Settings of a Math Trace.
		/// Setting the Settings also sets the settings of both arguments to value.
		/// </summary>
		public override ITraceMathSettings Settings
		{
			get { return base.Settings; }
			set
			{
				// The terms are updated only if already set; terms set later get the settings
				// again in CheckParameters and DoMath.
				base.Settings = value;
				if (null != FirstTerm)
					FirstTerm.Settings = value;
				if (null != SecondTerm)
					SecondTerm.Settings = value;
			}
		}



		#region Properties
		/// <summary>
		/// Used to find out if the related operation is empty (i.e. the result will be empty), 
		/// that is if either term is empty.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				// Throws NullReferenceException if either term is unset; the same holds for the
				// type properties below.
				return FirstTerm.IsEmpty || SecondTerm.IsEmpty;
			}
		}

		/// <summary>
		/// Returns whether the evaluated result of the operation is a spectrum.
		/// </summary>
		public override bool IsSpectrum
		{
			get
			{
				// The result counts as a spectrum if either term is one, so an array combined with
				// a scalar or function takes the array's type.
				return FirstTerm.IsSpectrum || SecondTerm.IsSpectrum;
			}
		}

		/// <summary>
		/// Returns whether the evaluated result of the operation is an interferogram.
		/// </summary>
		public override bool IsInterferogram
		{
			get
			{
				return FirstTerm.IsInterferogram || SecondTerm.IsInterferogram;
			}
		}

		/// <summary>
		/// Returns whether the evaluated result of the operation is a raw spectrum.
		/// </summary>
		public override bool IsRawSpectrum
		{
			get
			{
				return FirstTerm.IsRawSpectrum || SecondTerm.IsRawSpectrum;
			}
		}

		/// <summary>
		/// Returns whether the evaluated result of the operation is a raw interferogram.
		/// </summary>
		public override bool IsRawInterferogram
		{
			get
			{
				return FirstTerm.IsRawInterferogram || SecondTerm.IsRawInterferogram;
			}
		}

		/// <summary>
		/// Returns whether the evaluated result of the operation is a scalar.
		/// </summary>
		public override bool IsScalar
		{
			get
			{
				if(null != Settings)
				{
					// Settings are pushed first because an index-based term needs the trace
					// collection to know whether it is a scalar.
					FirstTerm.Settings = Settings;
					SecondTerm.Settings = Settings;
				}
				return FirstTerm.IsScalar && SecondTerm.IsScalar;
			}
		}
		#endregion

		/// <summary>
		/// Returns either the input range of the first or second term depends on settings.
		/// </summary>
		public override XAxisRange XRange
		{
			get
			{
				// Under GetRangeFromSpectrum the range is the intersection of both terms, with the
				// excitation wavelength taken from the second term; otherwise the first term's
				// range is used as it is.
				if (Settings != null && Settings.XAxisRangeOption == TraceMathExtrapolation.GetRangeFromSpectrum)
				{
					double excitationWavelength = 0;
					if(null != SecondTerm && null != SecondTerm.GetData())
						excitationWavelength = SecondTerm.GetData().ExcitationWavelengthRaman;
					return FirstTerm.XRange.IntersectionWith(SecondTerm.XRange, excitationWavelength);
				}
				else 
					return FirstTerm.XRange;
			}
		}

		/// <summary>
		/// Returns true if either of the two terms reference the given trace index.
		/// </summary>
		public override bool DependsOn(uint traceIndex)
		{
			return FirstTerm.DependsOn(traceIndex) || SecondTerm.DependsOn(traceIndex);
		}

		/// <summary>
		/// Returns true if either of the two terms are directly updated by the process.
        /// <param name="serial">a string to identify the Kernel, it is the serial number of the OSA</param>
        /// <param name="channelIndex">Index of a sampling channel of the OSA.</param>
		/// </summary>
		public override bool IsDirectlyUpdated(string serial, ushort channelIndex)
		{
			return FirstTerm.IsDirectlyUpdated(serial, channelIndex)
				|| SecondTerm.IsDirectlyUpdated(serial, channelIndex);
		}

		/// <summary>
		/// Sets the trace index to uint.MaxValue for all direct referernces to the trace with the given index.
		/// </summary>
		/// <param name="indexToRemove">The index of the trace that got removed.</param>
		public override void OnRemovedTraceIndex(uint indexToRemove)
		{
			if(null != FirstTerm)
				FirstTerm.OnRemovedTraceIndex(indexToRemove); 
			if (null != SecondTerm)
				SecondTerm.OnRemovedTraceIndex(indexToRemove); 
		}

		/// <summary>
		/// Rearranges the direct references to traces to match the new indices in a traces collection compared to the old indices
		/// </summary>
		/// <param name="lookUpTableOfIndexes">The LUT to use for rearranging trace-indices. look was removeIndex for more information.</param>
		public override void RearrangeTraceIndices(uint[] lookUpTableOfIndexes)
		{
			// The base class remaps its own indices first, then each term remaps the indices it
			// references.
			base.RearrangeTraceIndices(lookUpTableOfIndexes);
			if(null != FirstTerm)
				FirstTerm.RearrangeTraceIndices(lookUpTableOfIndexes); 
			if (null != SecondTerm)
				SecondTerm.RearrangeTraceIndices(lookUpTableOfIndexes);
		}
        /// <returns> The name of this operation</returns>
		public override string CompactDescription()
		{
			return Name;
		}
	}
}
