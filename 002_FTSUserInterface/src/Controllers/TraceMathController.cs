/*
 * Drives a math-expression dialog that computes either a scalar value or new trace data from the
 * registered traces. The constructor fixes an optional output trace index, where a negative value
 * lets the user pick. RegisterUserInterface must run before ShowDialog, which otherwise throws;
 * ShowDialog then wires the dialog's events and replays the stored history. A calculate request
 * flows from OnNewExpression through GenerateExpressionAndUpdateUI to GenerateExpression, which
 * parses the text, converts it to an operation and runs it against _mathSettings; results and
 * error text go back to the dialog. The input history outlives each dialog session and can be
 * saved and restored as XML through Configuration.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using RalleLin.TraceMath;
using RalleLin.TraceMath.Intermediate;
using RalleLin.TraceMath.Parsing;

using RalleLin;
using RalleLin.Data;
using RalleLin.Formatting;
using RalleLin.Plugins;

namespace FTSUserInterface.Controllers
{
    public class TraceMathController : TraceManipulationController
    {
        /// <summary>
        /// Holds -1 while the user is not browsing history; otherwise it is the history index
        /// currently shown in the expression box. It keeps the default 0 until ShowDialog resets it
        /// after SetupAndShow.
        /// </summary>
        int _historyBrowsingEntryIndex;
        IUserInterface _userInterface;
        /// <summary>
        /// Kept for the controller's lifetime so that a reopened dialog shows earlier work; the
        /// Configuration setter replaces it wholesale.
        /// </summary>
        UserInputHistory _userInputHistory;
        FTSUserInterface.Dialogs.IAdvancedMathWindow _dialog;
        ITraceMathParser _parser;
        ITraceMathExpressionCreator _expressionCreator;
        protected ITraceMathSettings _mathSettings;
        protected IDeviceManagerWithPlugins _deviceManager;
        protected DisplayView _displayView;
        
        /// <summary>
        /// A non-negative indexOfSetOutputTrace pins every trace result to that index, while a
        /// negative one lets the dialog's selection decide. CurrentDisplayView starts as Spectrum
        /// whatever displayView is passed; RegisterUserInterface later copies the display's view.
        /// </summary>
        public TraceMathController(Dialogs.IAdvancedMathWindow dialog, int indexOfSetOutputTrace, IDeviceManagerWithPlugins deviceManager, DisplayView displayView)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog", "The dialog passed to AdvancedTraceMathController was null.");
            }

            SetOutputTrace = indexOfSetOutputTrace;
            CurrentDisplayView = DisplayView.Spectrum;
            _dialog = dialog;
            _userInputHistory = new UserInputHistory();
            _deviceManager = deviceManager;
            _displayView = displayView;
        }

        public event EventHandler OnClosing;

        public override void RegisterTraces(ITraceDataOwner allTraces, DisplayView view)
        {
            base.RegisterTraces(allTraces, view);
            // The settings are built from the inherited traces collection that the base
            // registration sets, for the given view.
            _mathSettings = new TraceMathSettings(traces, view);
        }

        public override void RegisterTraces(ITraceCollection traces, DisplayView view)
        {
            base.RegisterTraces(traces, view);
            // Registering a plain trace collection turns off the dialog's view toggle, so
            // dialog_OnUserSwitchDisplayView and dialog_SetupDisplayView return early from then
            // on.
            _dialog.EnableDisplayViewSwitching = false;
            _mathSettings = new TraceMathSettings(traces, view);
        }

        /// <summary>
        /// Created lazily on first use; assigning null makes the next read create a fresh
        /// TraceMathParser.
        /// </summary>
        internal ITraceMathParser Parser
        {
            get
            {
                if (_parser == null)
                {
                    _parser = new TraceMathParser();
                }
                return _parser;
            }
            set
            {
                _parser = value;
            }
        }

        /// <summary>
        /// Created lazily like Parser, and GenerateExpression uses it to turn the parsed
        /// intermediate form into a runnable operation.
        /// </summary>
        internal ITraceMathExpressionCreator ExpressionCreator
        {
            get
            {
                if (_expressionCreator == null)
                {
                    _expressionCreator = new TraceMathExpressionCreator();
                }
                return _expressionCreator;
            }
            set
            {
                _expressionCreator = value;
            }
        }

        /// <summary>
        /// Takes the view shown on the display, so the expression help and the trace labels match
        /// the screen, then applies it when view switching is enabled.
        /// </summary>
        public void RegisterUserInterface(IUserInterface userInterface)
        {
            _userInterface = userInterface;
            CurrentDisplayView = _userInterface.Display.CurrentDisplayView;
            dialog_SetupDisplayView();
        }

        /// <summary>
        /// Builds one line naming the trace labels of the current view (no line for any other
        /// view), then fixed syntax hints. The function example differs between the interferogram
        /// kinds and the spectrum kinds.
        /// </summary>
        public virtual string Explanation
        {
            get
            {
                StringBuilder builder = new StringBuilder(120);
                switch (CurrentDisplayView)
                {
                    case DisplayView.Spectrum:
                        builder.AppendLine(" • Traces in Spectrum view are labeled from A to Z");
                        break;
                    case DisplayView.Interferogram:
                        builder.AppendLine(" • Traces in Interferogram view are labeled 'Int1', 'Int2', etc.");
                        break;
                    case DisplayView.RawSpectrum:
                        builder.AppendLine(" • Traces in Raw Spectrum view are labeled from A to Z");
                        break;
                    case DisplayView.RawInterferogram:
                        builder.AppendLine(" • Traces in Raw Interferogram view are labeled 'RawInt1', 'RawInt2', etc.");
                        break;
                }
                builder.AppendLine(" • Use full stop (.) as decimal mark.");
                builder.AppendLine(" • Allowed Operators are: -, +, *, / and ^.");
                if (CurrentDisplayView == DisplayView.Interferogram || CurrentDisplayView == DisplayView.RawInterferogram)
                {
                    builder.AppendLine(" • To update data from a trace: FUNCTION(TRACE), e.g., Mean(A) or Derivative(B, 2)");
                }
                else if (CurrentDisplayView == DisplayView.Spectrum || CurrentDisplayView == DisplayView.RawSpectrum)
                {
                    builder.AppendLine(" • To update data from a trace: FUNCTION(TRACE), e.g., HoldMin(A) or Median(B)");
                }
                builder.AppendLine(" • Use the button 'Fx' to view all available functions.");
                builder.AppendLine(" • Use round parentheses to change calculation order");

                return builder.ToString();
            }
        }

        /// <summary>
        /// Subclasses can prefill the expression box; the base class starts empty.
        /// </summary>
        public virtual string InitialExpression
        {
            get
            {
                return string.Empty;
            }
        }

        protected virtual string WindowTitle()
        {
            return "Enter a Mathematical Operation to Calculate";
        }

        protected virtual bool EnableUserToggleSpectrumResampling()
        {
            return true;
        }

        /// <summary>
        /// Output traces and texts are set before SetupAndShow. The handlers attached here are
        /// detached again in OnDialogClosing. History browsing is reset only after SetupAndShow
        /// returns.
        /// </summary>
        public void ShowDialog()
        {
            if (_userInterface == null)
            {
                throw new InvalidOperationException("Cannot show the Trace Math Dialog before a UI has been registered.");
            }

            SetupOutputTracesInDialog();
            _dialog.ExplanationStringForUser = Explanation;
            _dialog.ExpressionToCalculate = InitialExpression;

            _dialog.OnUserClickedCalculate += OnNewExpression;
            _dialog.OnDialogClosing += OnDialogClosing;
            _dialog.OnRequestFunctionHelp += dialog_OnRequestFunctionHelp;
            _dialog.OnGetPreviousHistoryItem += dialog_OnGetPreviousHistoryItem;
            _dialog.OnGetNextHistoryItem += dialog_OnGetNextHistoryItem;
            _dialog.OnCancelHistoryBrowsing += dialog_OnCancelHistoryBrowsing;
            _dialog.OnUserSwitchDisplayView += dialog_OnUserSwitchDisplayView;
             
            // Replays the kept history oldest first, so a reopened dialog lists earlier
            // expressions in their original order.
            foreach (UserEntry entry in _userInputHistory)
            {
                _dialog.AddToHistory(entry.expression, entry.result);
            }

            // Resampling is switched on at each showing; whether the user may switch it off is
            // left to the overridable EnableUserToggleSpectrumResampling.
            _dialog.UserAllowSpectrumResampling = true;
            _dialog.EnableUserToggleSpectrumResampling = EnableUserToggleSpectrumResampling();

            _dialog.WindowTitle = WindowTitle();

            _dialog.SetupAndShow();
            ResetHistoryBrowsing();
        }

        /// <summary>
        /// Toggles only between Spectrum and Interferogram; from either raw view it goes to
        /// Spectrum. The settings are rebuilt because they are tied to the view, and the output
        /// list is refreshed so its labels match.
        /// </summary>
        void dialog_OnUserSwitchDisplayView(object sender, EventArgs e)
        {
            if (!_dialog.EnableDisplayViewSwitching)
            {
                return;
            }

            if (CurrentDisplayView == DisplayView.Spectrum)
            {
                SetView(DisplayView.Interferogram);
            }
            else
            {
                SetView(DisplayView.Spectrum);
            }

            _mathSettings = new TraceMathSettings(traces, CurrentDisplayView);
            SetupOutputTracesInDialog();
        }

        /// <summary>
        /// Applies CurrentDisplayView to the controller and rebuilds the view-bound settings and
        /// output-trace labels; it does nothing when switching is disabled.
        /// </summary>
        void dialog_SetupDisplayView()
        {
            if (!_dialog.EnableDisplayViewSwitching)
            {
                return;
            }

            SetView(CurrentDisplayView);
            _mathSettings = new TraceMathSettings(traces, CurrentDisplayView);
            SetupOutputTracesInDialog();
        }

        void dialog_OnRequestFunctionHelp(object sender, EventArgs e)
        {
            // The help dialog gets the same calculation type and view as this controller and is
            // shown owned by the math dialog.
            MathFunctionDialogController mathFunctionDialogController = new MathFunctionDialogController(CalculationType, new Dialogs.MathFunctionDialog(), _dialog, _deviceManager, CurrentDisplayView);
            mathFunctionDialogController.ShowDialog(_dialog as Form);
        }

        void dialog_OnCancelHistoryBrowsing(object sender, EventArgs e)
        {
            ResetHistoryBrowsing();
        }

        void ResetHistoryBrowsing()
        {
            _historyBrowsingEntryIndex = -1;
        }

        /// <summary>
        /// Steps toward newer entries only while browsing is active; at the newest entry it stays
        /// put, and with browsing inactive (-1) it does nothing.
        /// </summary>
        void dialog_OnGetNextHistoryItem(object sender, EventArgs e)
        {
            if (_userInputHistory.Count == 0 || _historyBrowsingEntryIndex < 0)
            {
                return;
            }
            if (_historyBrowsingEntryIndex < _userInputHistory.Count - 1)
            {
                _historyBrowsingEntryIndex++;
                UserEntry entry = _userInputHistory[_historyBrowsingEntryIndex];
                _dialog.ExpressionToCalculate = entry.expression;
            }
        }

        /// <summary>
        /// The first press jumps to the newest entry, and each later press steps toward older ones,
        /// stopping at index 0. For example, with three entries successive presses show indexes 2,
        /// 1, 0, 0.
        /// </summary>
        void dialog_OnGetPreviousHistoryItem(object sender, EventArgs e)
        {
            if (_userInputHistory.Count == 0)
            {
                return;
            }

            if (_historyBrowsingEntryIndex < 0)
            {
                _historyBrowsingEntryIndex = _userInputHistory.Count - 1;
                UserEntry entry = _userInputHistory[_historyBrowsingEntryIndex];
                _dialog.ExpressionToCalculate = entry.expression;
                return;
            }

            if (_historyBrowsingEntryIndex > 0)
            {
                _historyBrowsingEntryIndex--;
                UserEntry entry = _userInputHistory[_historyBrowsingEntryIndex];
                _dialog.ExpressionToCalculate = entry.expression;
            }
        }


        /// <summary>
        /// Serializes as AdvancedMathWindowContents with one PreviousOperation per entry, each
        /// holding Entry and Result, oldest first.
        /// </summary>
        public XElement Configuration
        {
            get
            {
                XElement mathWindowElement = new XElement("AdvancedMathWindowContents");
                foreach (UserEntry entry in _userInputHistory)
                {
                    XElement item = new XElement("PreviousOperation");
                    item.Add(new XElement("Entry", entry.expression));
                    item.Add(new XElement("Result", entry.result));
                    mathWindowElement.Add(item);
                }

                return mathWindowElement;
            }
            set
            {
                // A null value leaves the current history untouched.
                if (value == null)
                {
                    return;
                }

                _userInputHistory = new UserInputHistory();

                IEnumerable<XElement> previousOperations = value.Elements("PreviousOperation");
                foreach (var element in previousOperations)
                {
                    XElement entryElement = element.Element("Entry");
                    XElement resultElement = element.Element("Result");
                    string expression = entryElement != null ? entryElement.Value : null;
                    string result = resultElement != null ? resultElement.Value : null;
                    // Operations lacking an Entry or Result element are dropped; empty texts are
                    // still accepted.
                    if (expression != null && result != null)
                    {
                        _userInputHistory.Add(expression, result);
                    }
                }
            }
        }

        /// <summary>
        /// Negative means the user chooses the output trace; otherwise this index is always used.
        /// </summary>
        protected int SetOutputTrace { get; private set; }

        /// <summary>
        /// Subclasses override this; it is passed both to the function help dialog and to the
        /// intermediate context in GenerateExpression.
        /// </summary>
        protected virtual MathCalculationType CalculationType { get { return MathCalculationType.OneTime; } }

        /// <summary>
        /// Scalar results only go into the history, while trace results are written into
        /// selectedOutputTrace. Only calculation failures, empty arguments and ArgumentException
        /// are handled here; parse, conversion, circular-reference and setup errors propagate to
        /// OnNewExpression.
        /// </summary>
        protected virtual void GenerateExpressionAndUpdateUI(string usersExpression, uint selectedOutputTrace)
        {
            bool calculatesScalarValue = false;
            bool undoPushed = false;
            if (string.IsNullOrWhiteSpace(usersExpression))
            {
                DisplayErrorMessage("Please enter an expression to calculate", MessageBoxIcon.Hand);
                return;
            }

            try
            {
                IOperation newExpression = GenerateExpression(usersExpression, selectedOutputTrace);
                newExpression.Notify = true;
                bool incrementNumTraces = false;
                calculatesScalarValue = newExpression.IsScalar;
                if (calculatesScalarValue)
                {
                    CalculateValueOfScalarExpression(newExpression);
                }
                else
                {
                    OutputTrace = selectedOutputTrace;
                    // traces.Number is the index of the "New Trace" entry from
                    // ListAvailableOutputTraces. For example, with two traces, selecting index 2
                    // grows the UI to three traces before the result is written.
                    if (selectedOutputTrace == traces.Number)
                    {
                        _userInterface.NumberOfTraces += 1;
                        incrementNumTraces = true;
                    }
                    // The undo snapshot is taken before the target trace is changed, so PopUndo in
                    // the handlers below can restore it if the operation throws.
                    PushUndo();
                    undoPushed = true;
                    traces[selectedOutputTrace].SetToFix();
                    newExpression.DoOperation(_mathSettings);
                    NotifyGUIOfSuccess();
                    // The history records the operation's parsable form rather than the raw input,
                    // plus the output trace's label for the current view.
                    AddToHistory(newExpression.ParsableString(), string.Format("Stored in Trace {0:S}", Trace.GetLetterStringFromIndex(OutputTrace, CurrentDisplayView)));
                }
                // Clears any error left from an earlier attempt once this one succeeds.
                _dialog.ErrorMessage = string.Empty;
                // The list is rebuilt so the new trace appears by name and a fresh "New Trace"
                // slot is offered if capacity allows.
                if (incrementNumTraces)
                {
                    string[] availableTraces = ListAvailableOutputTraces();
                    // The new trace was appended at the selected index; for example with traces
                    // A and B plus the new C, index 2 is selected.
                    int indexOfNewTrace = (int)selectedOutputTrace;
                    _dialog.SetAvailableOutputTraces(availableTraces, indexOfNewTrace);
                }
            }
            catch (CalculationFailureException e)
            {
                StatusMessage = String.Format("Failed to calculate Expression: {0:S}", e.Message);

                DisplayErrorMessage(StatusMessage, MessageBoxIcon.Hand);
                // Undo is popped only if it was pushed, so the scalar path and failures before
                // PushUndo leave the undo stack as it was.
                if (undoPushed)
                {
                    PopUndo();
                }
            }
            catch (CalculationArgumentEmptyException e)
            {
                StatusMessage = String.Format("Could not calculate, {0:S}", e.Message);
                DisplayErrorMessage(StatusMessage, MessageBoxIcon.Hand);
                if (undoPushed)
                {
                    PopUndo();
                }
            }
            catch (ArgumentException e)
            {
                StatusMessage = String.Format("Failed to calculate Expression: {0:S}", e.Message);
                DisplayErrorMessage(StatusMessage, MessageBoxIcon.Hand);
                if (undoPushed)
                {
                    PopUndo();
                }
            }
        }

        /// <summary>
        /// Runs the operation and formats its value to DigitsToShow digits. A value without a unit
        /// keeps only the first element of the separated format; a value with a unit uses
        /// FormatValue.
        /// </summary>
        protected void CalculateValueOfScalarExpression(IOperation newExpression)
        {
            const int DigitsToShow = 9;

            newExpression.DoOperation(_mathSettings);
            // The boxed value is unboxed as PhysicalValue; a value of any other type throws
            // InvalidCastException.
            PhysicalValue scalar = (PhysicalValue)newExpression.GetValue();
            if (scalar.HasNoUnit())
            {
                string[] value = NumberFormat.FormatValueSeparateUnit(scalar, DigitsToShow);
                AddToHistory(newExpression.ParsableString(), value[0]);
            }
            else
            {
                AddToHistory(newExpression.ParsableString(), NumberFormat.FormatValue(scalar, DigitsToShow));
            }
        }

        /// <summary>
        /// A fixed SetOutputTrace overrides the dialog's selection. Spaces are stripped before
        /// parsing, so "A + B" becomes "A+B". The resampling option is read just before
        /// calculating, and history browsing ends with each calculation.
        /// </summary>
        protected void OnNewExpression(object sender, EventArgs e)
        {
            uint selectedOutputTrace = (uint)(SetOutputTrace >= 0 ? SetOutputTrace : _dialog.SelectedOutputTrace);
            string expressionString = _dialog.ExpressionToCalculate.Replace(" ", "");
            UpdateMathSettings();

            ResetHistoryBrowsing();
            
            try
            {
                GenerateExpressionAndUpdateUI(expressionString, selectedOutputTrace);
            }
            catch (ArgumentException expc)
            {
                StatusMessage = expc.Message;
                DisplayErrorMessage(expc.Message, MessageBoxIcon.Hand);
            }
            catch (ConversionException expc)
            {
                StatusMessage = String.Format("Failed to convert the units in parse the expression, {0:S}", expc.Message);
                DisplayErrorMessage(expc.Message, MessageBoxIcon.Hand);
            }
            catch (CircularReferenceException expc)
            {
                StatusMessage = expc.Message;
                DisplayErrorMessage(expc.Message, MessageBoxIcon.Hand);
            }
            catch (MathParseException expc)
            {
                StatusMessage = String.Format("Failed to parse the expression, {0:S}", expc.Message);
                DisplayErrorMessage(expc.Message, MessageBoxIcon.Hand);
            }
            catch (TraceMathSetupException expc)
            {
                StatusMessage = String.Format("Failed to parse the expression, {0:S}", expc.Message);
                DisplayErrorMessage(expc.Message, MessageBoxIcon.Hand);
            }
            catch (CalculationArgumentEmptyException expc)
            {
                StatusMessage = String.Format("Could not calculate, {0:S}", expc.Message);
                DisplayErrorMessage(StatusMessage, MessageBoxIcon.Hand);
            }
            catch (CalculationFailureException expc)
            {
                StatusMessage = String.Format("Could not calculate, {0:S}", expc.Message);
                DisplayErrorMessage(StatusMessage, MessageBoxIcon.Hand);
            }
            // The math window is brought to the front whether the calculation succeeded or failed.
            _dialog.BringWindowToFront();
        }

        /// <summary>
        /// Allowing resampling makes operations cut the x-axes to the range the traces share;
        /// otherwise the None option is set.
        /// </summary>
        void UpdateMathSettings()
        {
            if (_dialog.UserAllowSpectrumResampling)
            {
                _mathSettings.XAxisRangeOption = TraceMathExtrapolation.CutToIntersection;
            }
            else
            {
                _mathSettings.XAxisRangeOption = TraceMathExtrapolation.None;
            }
        }

        /// <summary>
        /// Detaches every handler that ShowDialog attached, so the closed dialog no longer calls
        /// into this controller, then releases it and raises OnClosing.
        /// </summary>
        protected void OnDialogClosing(object sender, EventArgs e)
        {
            _dialog.OnUserClickedCalculate -= OnNewExpression;
            _dialog.OnDialogClosing -= OnDialogClosing;
            _dialog.OnRequestFunctionHelp -= dialog_OnRequestFunctionHelp;
            _dialog.OnGetPreviousHistoryItem -= dialog_OnGetPreviousHistoryItem;
            _dialog.OnGetNextHistoryItem -= dialog_OnGetNextHistoryItem;
            _dialog.OnCancelHistoryBrowsing -= dialog_OnCancelHistoryBrowsing;
            _dialog.OnUserSwitchDisplayView -= dialog_OnUserSwitchDisplayView;
            _dialog = null;
            if (OnClosing != null)
            {
                OnClosing(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes to both the kept history and the dialog's visible list, so the two stay in the
        /// same order.
        /// </summary>
        protected void AddToHistory(string expression, string result)
        {
            _userInputHistory.Add(expression, result);
            _dialog.AddToHistory(expression, result);
        }

        /// <summary>
        /// With a fixed output the dialog shows a single label such as "Trace " plus that trace's
        /// label plus " = "; otherwise it shows the full list with the first empty trace
        /// preselected. The view label only distinguishes Spectrum from every other view.
        /// </summary>
        void SetupOutputTracesInDialog()
        {
            if (SetOutputTrace >= 0)
            {
                _dialog.SelectedOutputTrace = SetOutputTrace;
                _dialog.SetAvailableOutputTraces("Trace " + Trace.GetLetterStringFromIndex((uint)SetOutputTrace, CurrentDisplayView) + " = ");
            }
            else
            {
                string[] availableTraces = ListAvailableOutputTraces();
                int firstEmptyTrace = GetFirstEmptyTrace();
                _dialog.SetAvailableOutputTraces(availableTraces, firstEmptyTrace);
            }
            if (CurrentDisplayView == DisplayView.Spectrum)
            {
                _dialog.DisplayCurrentView("Spectrum View");
            }
            else
            {
                _dialog.DisplayCurrentView("Interferogram View");
            }

        }

        /// <summary>
        /// Returns one "Trace " entry per existing trace, plus "New Trace" at index traces.Number
        /// when below capacity. For example, with 2 traces and room for more, the result has 3
        /// entries, the last being "New Trace".
        /// </summary>
        string[] ListAvailableOutputTraces()
        {
            uint numberAvailableTraces = traces.Number;
            if (traces.Number < traces.MaximumCapacity)
            {
                numberAvailableTraces++;
            }

            string outPutTracePrefix = "Trace ";
            string[] availableOutputTraces = new string[numberAvailableTraces];
            for(uint index = 0; index < traces.Number; index++)
            {
                availableOutputTraces[index] = outPutTracePrefix + Trace.GetLetterStringFromIndex(index, CurrentDisplayView);
            }
            
            if (numberAvailableTraces > traces.Number)
            {
                availableOutputTraces[traces.Number] = "New Trace";
            }
            return availableOutputTraces;
        }

        /// <summary>
        /// Returns the index of the first empty trace, or 0 when no trace is empty or none exist;
        /// it never points at the "New Trace" slot.
        /// </summary>
        int GetFirstEmptyTrace()
        {
            int firstEmptyTrace = 0;
            for (int index = 0; index < traces.Number; index++)
            {                    
                if (traces[index].Empty)
                {
                    firstEmptyTrace = index;
                    break;
                }
            }
            return firstEmptyTrace;
        }

        /// <summary>
        /// Parses for the current view, converts with a context carrying the calculation type,
        /// view, output trace and device manager, then attaches the current settings so later runs
        /// use the resampling option.
        /// </summary>
        protected virtual IOperation GenerateExpression(string usersExpression, uint outputTrace)
        {
            TraceMathIntermediateExpression intermediateExpression = Parser.Parse(usersExpression, CurrentDisplayView);
            IIntermediateTraceMathContext context = new IntermediateTraceMathContext(CalculationType, CurrentDisplayView, outputTrace, _deviceManager);
            IOperation newExpression = ExpressionCreator.Convert(intermediateExpression, context);
            newExpression.Settings = _mathSettings;
            return newExpression;
        }

        /// <summary>
        /// Shows the message in the dialog's error area.
        /// </summary>
        void DisplayErrorMessage(string messageForUser, MessageBoxIcon icon)
        {
            _dialog.ErrorMessage = messageForUser;
        }
     }
}
