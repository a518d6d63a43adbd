/*
 * Builds the catalogue of trace math functions shown in a function picker dialog, and writes the
 * user's pick back into the math window's expression. ShowDialog fills the dialog from
 * ListAllFunctions, which gathers signature-to-description pairs from the Add helpers into one
 * dictionary. The calculation type decides whether real-time update functions are included, and
 * the display view decides whether Envelope entries appear. The connected instruments decide which
 * device-based forms are offered. Because every helper adds into the same dictionary, each key
 * they produce must be distinct, or Dictionary.Add throws.
 */
namespace FTSUserInterface.Controllers
{
	using Dialogs;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using RalleLin;
	using RalleLin.TraceMath;
	using RalleLin.Plugins;


	/// <summary>
	/// For displaying a dialog with functions and their descriptions.
	/// </summary>
	/// <remarks>This dialog allows the user to retrieve a function with description and append the function to the expression in the <see cref="IAdvancedMathWindow">the InstantMathWindow</see>.</remarks>
	internal sealed class MathFunctionDialogController
	{
		/// <summary>
		/// Compared with MathCalculationType.RealTime in ListAllFunctions; only that value adds the
		/// device and update functions.
		/// </summary>
		private MathCalculationType _calculationType;
		private IMathFunctionDialog _dialog;
		private IAdvancedMathWindow _dialogOwner;
		/// <summary>
		/// Queried each time the list is built, so the device-based entries match the instruments
		/// connected at the moment the dialog is opened.
		/// </summary>
		private IDeviceManagerWithPlugins _deviceManager;
		/// <summary>
		/// Only Interferogram and RawInterferogram add Envelope entries, both in the basic list and
		/// in the device forms.
		/// </summary>
		private DisplayView _displayView;

		/// <summary>
		/// Setting the Math calculation type, the math function dialog and its owner.
		/// </summary>
		/// <param name="mode">Indicates the calculation type, real time or stored traces.</param>
		/// <param name="userDialog">The math functions dialog that needs to be displayed.</param>
		/// <param name="owner">The instant math window.</param>
		/// <param name="deviceManager">Required to get information about the currently connected devices, to display the device names in functions such as write and average.</param>
		/// <param name="displayView">Required to decide which functions to display.</param>
		public MathFunctionDialogController(MathCalculationType mode,
											IMathFunctionDialog userDialog,
											IAdvancedMathWindow owner,
											IDeviceManagerWithPlugins deviceManager,
											DisplayView displayView)
		{
			_calculationType = mode;
			_dialog = userDialog;
			_dialogOwner = owner;
			_deviceManager = deviceManager;
			_displayView = displayView;
		}

		/// <summary>
		/// Rebuilds the function list on every call, then shows the dialog modally over owner;
		/// nothing changes unless the result is OK. On OK the selected function is joined to any
		/// existing expression with ' + '. For example, picking Sqrt(TRACE / Scalar) while the
		/// expression is 'A' gives 'A + Sqrt(TRACE / Scalar)'. An empty or null expression is
		/// replaced by the function alone.
		/// </summary>
		public void ShowDialog(Form owner)
		{
			_dialog.SetFunctions(ListAllFunctions());
			if (DialogResult.OK == _dialog.ShowModalDialog(owner))
			{
				string function = _dialog.SelectedFunction;
				string currentExpression = _dialogOwner.ExpressionToCalculate;
				if (!string.IsNullOrEmpty(currentExpression))
				{
					// append the function to the existing expression.
					_dialogOwner.ExpressionToCalculate = currentExpression + " + " + function;
				}
				else
				{
					// set the function as default expressoin.
					_dialogOwner.ExpressionToCalculate = function;
				}
			}
		}

		/// <summary>
		/// Keys are the function signatures shown to the user and values are their descriptions.
		/// Helpers run in the order basic, trigonometric, statistics, spectroscopy, with the
		/// real-time ones last.
		/// </summary>
		private Dictionary<string, string> ListAllFunctions()
		{
			Dictionary<string, string> allFunctions = new Dictionary<string, string>();
			AddBasicMathFunctions(ref allFunctions);
			AddTrigonometricFunctions(ref allFunctions);
			AddStatisticsFunctions(ref allFunctions);
			AddSpectroscopyFunctions(ref allFunctions);

			// For any other calculation type the list holds only the static math functions.
			if (_calculationType == MathCalculationType.RealTime)
			{
				AddRealTimeFunctions(ref allFunctions);
			}

			return allFunctions;
		}

		private void AddBasicMathFunctions(ref Dictionary<string, string> allFunctions)
		{
			allFunctions.Add("Abs(TRACE / Scalar)", "Absolute of the provided trace or value.");
			allFunctions.Add("Exp(TRACE / Scalar)", "Exponential function of the provided trace or value.");
			allFunctions.Add("Sqrt(TRACE / Scalar)", "Square root of the provided trace or value.");
			allFunctions.Add("Log10(TRACE / Scalar)", "Base 10 logarithm of the provided trace or value.");
			allFunctions.Add("Ln(TRACE / Scalar)", "Natural logarithm of the provided trace or value.");
			allFunctions.Add("Log(B, TRACE / Scalar)", "Base 'B' logarithm of the provided trace or value (B must be a positive scalar.)");
			allFunctions.Add("Derivative(TRACE, Order)", "Calculates the derivative using Savitsky Golay.\r\n" +
					"• TRACE: the trace to derive\r\n• Order: the order, must be between 1 and 5.");
			allFunctions.Add("Derivative_FD(TRACE, Order)", "Calculates the derivative using the Finite Difference method.\r\n" +
					"• TRACE: the trace to derive\r\n• Order: the order, must be between 1 and 5.");
			allFunctions.Add("Stitch(TRACE1, TRACE2)", "Merges the two traces into one.");
			allFunctions.Add("Cut(TRACE, Position1, Position2)", "Cuts the x-axis range of a trace.\r\n" +
					"• Trace: the trace to cut\r\n• Position1: the lower (smaller) edge of the new spectrum\r\n" +
					"• Position2: the upper (higher) edge of the new spectrum");

			// Envelope(TRACE) is offered only in the interferogram views; its key differs from the
			// device form Envelope(SERIAL...) added in AddFunctions, so both can be present
			// together.
			if (_displayView == DisplayView.Interferogram || _displayView == DisplayView.RawInterferogram)
			{
				allFunctions.Add("Envelope(TRACE)", "Calculates the envelope of the provided interferogram trace.");
			}
		}

		private static void AddSpectroscopyFunctions(ref Dictionary<string, string> allFunctions)
		{
			allFunctions.Add("Transmission(SampleTrace, BackgroundTrace)", "Calculates transmission.\r\n" +
					"• SampleTrace: the trace with the sample\r\n• BackgroundTrace: the background trace");
			allFunctions.Add("Absorbance(SampleTrace, BackgroundTrace)", "Calculates absorbance.\r\n" +
					"• SampleTrace: the trace with the sample\r\n• BackgroundTrace: the background trace");
		}

		private static void AddTrigonometricFunctions(ref Dictionary<string, string> allFunctions)
		{
			allFunctions.Add("Cos(TRACE / Scalar)", "Cosine of the provided trace or value.");
			allFunctions.Add("Sin(TRACE / Scalar)", "Sine of the provided trace or value.");
			allFunctions.Add("Tan(TRACE / Scalar)", "Tangent of the provided trace or value.");
		}

		private static void AddStatisticsFunctions(ref Dictionary<string, string> allFunctions)
		{
			allFunctions.Add("Min(TRACE)", "Returns the minimum value of the provided trace.");
			allFunctions.Add("Max(TRACE)", "Returns the maximum value of the provided trace.");
			allFunctions.Add("Mean(TRACE)", "Returns the mean (average) value of the provided trace.");
			allFunctions.Add("Median(TRACE)", "Returns the median value of the provided trace.");
			allFunctions.Add("Stdev(TRACE)", "Returns the standard deviation of the provided trace.");
			allFunctions.Add("Sum(TRACE)", "Returns the sum of all values in the provided trace.");
			allFunctions.Add("Length(TRACE)", "Returns the length of the provided trace.");
			allFunctions.Add("ValueOf(TRACE, Position)", "Returns the value of the provided trace at the given x-axis position. " +
					"(Uses the unit currently selected in the GUI.)");
		}

		/// <summary>
		/// Device-based forms are added once per kind of connected instrument. With both
		/// multi-channel and single-channel instruments present, AddFunctions runs twice, with
		/// SERIAL[:CHANNEL] and then SERIAL, giving distinct keys such as Write(SERIAL[:CHANNEL])
		/// and Write(SERIAL). The trace-based Average, MaxHold and MinHold entries are added
		/// whatever is connected, so with no instrument the real-time part has only those three.
		/// </summary>
		private void AddRealTimeFunctions(ref Dictionary<string, string> allFunctions)
		{
			// Appended to each Average description, as Average is the only function whose
			// signature takes the Fix argument.
			string stopInfo = "\r\nIf 'Fix' is used, the trace will be set to 'Fixed' once the desired number of co-adds have been reached.";
			string instrumentInfo;

			if (_deviceManager.IsTrulyMultiChannelInstrumentConnected())
			{
				string command = "SERIAL[:CHANNEL]";
				string instrument = " from the given channel of the device with the given serial number.\r\nIf no channel is specified, the default channel is used.";
				string instrumentActiveDevice = " from the default channel of the active device.";
				AddFunctions(ref allFunctions, command, instrument, instrumentActiveDevice, stopInfo);
			}

			if (_deviceManager.IsTrulySingleChannelInstrumentConnected())
			{
				string command = "SERIAL";
				string instrument = " from the device with the given serial number.";
				string instrumentActiveDevice = " from the active device.";
				AddFunctions(ref allFunctions, command, instrument, instrumentActiveDevice, stopInfo);
			}

			// The two branches above use their own local strings; this value applies only to the
			// trace-based entries that follow.
			instrumentInfo = " in the given trace.";
			allFunctions.Add("Average(TRACE, Number[, Fix])", "Update data as an average with 'Number' co-adds of the data" + instrumentInfo + stopInfo);
			allFunctions.Add("MaxHold(TRACE)", "Update data as the maximum of the existing data and new data" + instrumentInfo);
			allFunctions.Add("MinHold(TRACE)", "Update data as the minimum of the existing data and new data" + instrumentInfo);
		}

		/// <summary>
		/// Adds the Write, Average, MaxHold and MinHold forms that take deviceCommand as their
		/// argument, plus Envelope in interferogram views, each described with instrumentInfo.
		/// </summary>
		private void AddFunctions(ref Dictionary<string, string> allFunctions, 
								string deviceCommand,
								string instrumentInfo,
								string instrumentInfoActiveDevice,
								string stopInfo)
		{
			allFunctions.Add(key: "Write("
							+ deviceCommand
							+ ")", value: "Update data"
							+ instrumentInfo);
			allFunctions.Add(key: "Average("
							+ deviceCommand + ", Number[, Fix])",
							value: "Update data as an average with 'Number' co-adds"
							+ instrumentInfo
							+ stopInfo);
			allFunctions.Add(key: "MaxHold("
							+ deviceCommand
							+ ")", value: "Update data as the maximum of the existing data and new data"
							+ instrumentInfo);
			allFunctions.Add(key: "MinHold("
							+ deviceCommand
							+ ")", value: "Update data as the minimum of the existing data and new data"
							+ instrumentInfo);

			if (_displayView == DisplayView.Interferogram || _displayView == DisplayView.RawInterferogram)
			{
				allFunctions.Add(key: "Envelope("
								+ deviceCommand
								+ ")", value: "Update data as the envelope of the interferogram "
								+ instrumentInfo);
			}

			// The argument-free forms for the active device have fixed keys, so this check keeps a
			// second call from adding them again and throwing on a duplicate key. When both
			// instrument kinds are connected the multi-channel call runs first, so these entries
			// carry its text 'from the default channel of the active device'.
			if (!allFunctions.ContainsKey("Write()"))
			{
				allFunctions.Add(key: "Average(Number[, Fix])", value: "Update data as an average with 'Number' co-adds"
																			+ instrumentInfoActiveDevice
																			+ stopInfo);
				allFunctions.Add(key: "MaxHold()", value: "Update data as the maximum of the existing data and new data"
															+ instrumentInfoActiveDevice);
				allFunctions.Add(key: "MinHold()", value: "Update data as the minimum of the existing data and new data"
															+ instrumentInfoActiveDevice);
				allFunctions.Add(key: "Write()", value: "Update data "
															+ instrumentInfoActiveDevice);
			}
		}
	}
}
