namespace FTSUserInterface.Controllers
{
	using Dialogs;
	using System;
	using System.Text;
	using RalleLin;
	using RalleLin.Data;
	using RalleLin.Devices;
	using RalleLin.TraceMath;
	using RalleLin.TraceMath.Intermediate;
	using RalleLin.Plugins;

	/// <summary>
	/// Handles the conversion of a user defined expression to a tree of operations and the usage of these operations.
	/// </summary>
	/// <remarks>A controller for a Real Time Trace Math method that bases its calculations on information obtained directly from the device, and
	/// on traces retrieved from a <see cref="ITraceDataOwner"/>. These traces can be changed, which can impact data update.</remarks>
	public class RealTimeTraceMathController : TraceMathController
	{
		public RealTimeTraceMathController(IAdvancedMathWindow dialog,
											uint indexOfOutputTrace,
											IDeviceManagerWithPlugins deviceManager,
											DisplayView displayView) :
											base(dialog, (int)indexOfOutputTrace, deviceManager, displayView)
		{
			// A real-time update option belongs to a trace in one view, so switching views is
			// disabled while this dialog is open.
			dialog.EnableDisplayViewSwitching = false;
		}

		/// <summary>
		/// For notifying the owner of a window if the realtimer controller was asked to.
		/// </summary>
		public event EventHandler OnNewUpdateOptionSet;

		/// <summary>
		/// Gets the type of calculation that is currently being performed.
		/// </summary>
		protected override MathCalculationType CalculationType
		{
			get
			{
				return MathCalculationType.RealTime;
			}
		}

		/// <summary>
		/// Gets a string explaining instant math operations.
		/// </summary>
		public override string Explanation
		{
			get
			{
				StringBuilder explanation = new StringBuilder(120);
				switch (CurrentDisplayView)
				{
					case DisplayView.Spectrum:
						explanation.AppendLine(" • Traces in Spectrum view are labeled from A to Z");
						break;
					case DisplayView.Interferogram:
						explanation.AppendLine(" • Traces in Interferogram view are labeled 'Int1', 'Int2', etc.");
						break;
					case DisplayView.RawSpectrum:
						explanation.AppendLine(" • Traces in Raw Spectrum view are labeled from A to Z");
						break;
					case DisplayView.RawInterferogram:
						explanation.AppendLine(" • Traces in Raw Interferogram view are labeled 'RawInt1', 'RawInt2', etc.");
						break;
				}

				explanation.AppendLine(" • Use full stop (.) as decimal mark.");
				explanation.AppendLine(" • Allowed Operators are: -, +, *, / and ^");

				// The multi-channel syntax takes precedence; single-channel help is shown only
				// when no multi-channel instrument is connected.
				if (_deviceManager.IsTrulyMultiChannelInstrumentConnected())
				{
					if (CurrentDisplayView == DisplayView.Spectrum || CurrentDisplayView == DisplayView.RawSpectrum)
					{
						explanation.AppendLine(" • To update data from a specific device and channel: " +
					   "FUNCTION(SERIAL:CHANNEL), e.g., Write(SN00123:D1)\r\n    or Average(SN00123:Stitched, 5, Fix)");
					}
					else
					{
						explanation.AppendLine(" • To update data from a specific device and channel: " +
								"FUNCTION(SERIAL:CHANNEL), e.g., Write(SN00123:D1)\r\n    or Average(SN00123:D2, 10)");
					}
					explanation.AppendLine(" • To update data from the default channel of the active device: " +
							"FUNCTION(), e.g., Write() or Average(5, Fix)");
				}
				else if (_deviceManager.IsTrulySingleChannelInstrumentConnected())
				{
					if (CurrentDisplayView == DisplayView.Spectrum || CurrentDisplayView == DisplayView.RawSpectrum)
					{
						explanation.AppendLine(" • To update data from a specific device: FUNCTION(SERIAL), e.g., Write(SN00123)\r\n" +
					   "   or Average(SN00123, 5, Fix)");
						explanation.AppendLine(" • To update data from the active device: FUNCTION(), e.g., Write() or Average(5, Fix)");
					}
					else
					{
						explanation.AppendLine(" • To update data from a specific device: FUNCTION(SERIAL), e.g., Write(SN00123) or Envelope(SN00123)");
						explanation.AppendLine(" • To update data from the active device, e.g., Write() or Envelope()");
					}
				}

				if (CurrentDisplayView == DisplayView.Spectrum || CurrentDisplayView == DisplayView.RawSpectrum)
				{
					explanation.AppendLine(" • To update data from a trace: FUNCTION(TRACE), e.g., MinHold(A) or Median(B)");
				}
				else
				{
					explanation.AppendLine(" • To update data from a trace: FUNCTION(TRACE), e.g., Mean(A) or Derivative(B, 2)");
				}
				explanation.AppendLine(" • Use the button 'Fx' to view all available functions.");
				explanation.AppendLine(" • Use round parentheses to change calculation order");
				return explanation.ToString();
			}
		}

		/// <summary>
		/// Gets a string for the window title depending on the instant math type.
		/// </summary>
		/// <returns></returns>
		protected override string WindowTitle()
		{
			return "Set the update option of "
					+ CurrentDisplayView.ToString().ToLower()
					+ " trace "
					+ Trace.GetLetterStringFromIndex((uint)SetOutputTrace, CurrentDisplayView);
		}

		/// <summary>
		/// Returns false, because resampling doesn't matter for Instant Math.
		/// </summary>
		/// <returns>Always False.</returns>
		protected override bool EnableUserToggleSpectrumResampling()
		{
			return false;
		}

		/// <summary>
		/// Gets the update option string as initial expression for display, but empty if fixed.
		/// </summary>
		public override string InitialExpression
		{
			get
			{
				// Guards an output index outside the current collection, which can happen after a
				// view change, by showing an empty expression.
				if (SetOutputTrace >= 0 && traces is not null && SetOutputTrace < traces.Number)
				{
					string updateOption = traces.GetTrace(SetOutputTrace).GetUpdateOptionString();
					// A fixed trace has no live expression to edit, so the field starts empty.
					if (updateOption.ToUpper().Equals("FIXED"))
					{
						return string.Empty;
					}
					return updateOption;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Overrides the functionno calculate the value of the provided expression. This function needs to call either CalculateValueOfScalarExpression or CalculateValueOfTraceExpression.
		/// </summary>
		/// <param name="usersExpression">The expression the user provided.</param>
		/// <param name="selectedOutputTrace">The index of the selected output trace.</param>
		protected override void GenerateExpressionAndUpdateUI(string usersExpression, uint selectedOutputTrace)
		{
			IOperation newOperation = GenerateExpression(usersExpression, selectedOutputTrace);
			// Notifications are turned off before the operation is attached to a trace.
			newOperation.Notify = false;

			if (newOperation.IsScalar)
			{
				CalculateValueOfScalarExpression(newOperation);
			}
			else
			{
				CalculateValueOfTraceExpression(newOperation, selectedOutputTrace);
			}
		}

		/// <summary>
		/// Generates the operation tree by parsing and using the expression converter from parsed tree to operation tree.
		/// </summary>
		/// <param name="usersExpression">The expression defined by the user.</param>
		/// <param name="outputTrace">The index of the output trace.</param>
		/// <returns></returns>
		protected override IOperation GenerateExpression(string usersExpression, uint outputTrace)
		{
			TraceMathIntermediateExpression parsed = Parser.Parse(usersExpression, CurrentDisplayView);
			IntermediateTraceMathContext context = new IntermediateTraceMathContext(CalculationType,
																					CurrentDisplayView,
																					outputTrace,
																					_deviceManager);
			IOperation op = ExpressionCreator.Convert(parsed, context);
			op.Settings = _mathSettings;
			return op;
		}

		private void CalculateValueOfTraceExpression(IOperation newOperation, uint selectedOutputTrace)
		{
			// Will throw a CircularReferenceException if necessary.
			if (newOperation.DependsOn(selectedOutputTrace))
			{
				throw new CircularReferenceException("Cannot update a trace from itself.");
			}

			// Valid operation. 
			OutputTrace = selectedOutputTrace;
			ITrace selectedTrace = traces.GetTrace(OutputTrace);
			// Device-backed operations are attached through the device path; all others become a
			// plain update option.
			if (newOperation is IOperationWithDataFromDevice opWithData)
			{
				// then set to update from device the operation they depend on
				selectedTrace.SetToUpdateFromDevice(opWithData);
			}
			else
			{
				selectedTrace.SetNewUpdateOption(newOperation);
			}

			// The trace is made visible so the new live data can be seen right away.
			selectedTrace.Show = true;
			OnNewUpdateOptionSet?.Invoke(this, EventArgs.Empty);

			// Add the history item.
			string parsable = newOperation.ParsableString();
			AddToHistory(parsable, string.Empty);
		}
	}
}
