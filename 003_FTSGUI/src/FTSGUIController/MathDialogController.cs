/*
 * Forms the shared base of the trace-math dialogs: it keeps the settings, trace collection, view
 * and GUI that the host registers, builds the input combo, the output combo and a three-slot
 * preview, and writes a finished result back. Subclasses place the input trace in preview slot
 * InputTraceInPrevew and run an operation through DoOperation into slot OutputTraceInPrevew. Apply
 * then copies that slot's data into the trace chosen in the output combo. The Register methods
 * have to come first: SetupOutputSelector and SetupPreview read m_settings, and the input and
 * output setup read m_traces and m_view.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;

namespace FTSGUIController
{
    internal abstract class MathDialogController
    {
        #region Internals

        /// <summary>  Provides sub-controllers. </summary>
        protected ControllerFactory m_factory;

        /// <summary>
        /// Holds the scratch traces that operations run on, so the main collection changes only in
        /// Apply.
        /// </summary>
        protected PreviewController m_preview;
        protected OutputTraceSelector m_outputSelector;
        protected TraceInputController m_inputController;

        protected ComboBox m_comboInputTrace;
        protected ComboSelector m_comboOutputTrace;

        protected SoftwareSettings m_settings;
        protected ITraceCollection m_traces;
        protected DisplayView m_view;
        protected IUserInterface m_gui;

        #endregion

        public abstract void SetupInputSelector(Control gbTraces);
        public abstract void ShowDialog(IWin32Window parent);

        public abstract XElement Configuration { get; set; }

        public MathDialogController(ControllerFactory factory)
        {
            m_factory = factory;
        }

        protected abstract void OnMethodChange(object sender, EventArgs e);

        protected abstract void UpdatePreview();

        /// <summary>  Registers the settings. </summary>
        /// <param name="settings">  The settings to copy. </param>
        public virtual void RegisterSettings(SoftwareSettings settings)
        {
            // Keeps a SoftwareSettings instance built from the given one and sets that instance's
            // legend to show trace names; the preview and output selector are later built from it.
            SoftwareSettings softwareSettings = this.m_settings = new SoftwareSettings(settings);
            softwareSettings.Graph.LegendOption = LegendShowOption.Name;
            GC.KeepAlive(this);
        }

        /// <summary>  Registers the trace collection and view. </summary>
        /// <param name="traces">  The traces.</param>
        /// <param name="view">    The view.</param>
        public virtual void RegisterTraceCollection(ITraceCollection traces, DisplayView view)
        {
            m_traces = traces;
            // Also replaces any view a subclass constructor set.
            m_view = view;
        }

        public virtual void RegisterGUI(IUserInterface gui)
        {
            m_gui = gui;
        }

        /// <summary>
        /// Lists the traces that pass isOkInputTrace in a new input combo inside gbTraces and
        /// subscribes onInputTraceChanged to its selection changes.
        /// </summary>
        protected void SetupInputTraceCombo(Control gbTraces, Func<ITraceCollection, uint, bool> isOkInputTrace, EventHandler onInputTraceChanged)
        {
            // The input controller lists only traces of m_traces that pass isOkInputTrace;
            // subclasses later pass the combo's selected index to its GetTrace.
            m_inputController = new TraceInputController(m_traces, m_view, gbTraces, isOkInputTrace);
            m_comboInputTrace = m_inputController.PopulateCombo();
            m_comboInputTrace.SelectedIndexChanged += onInputTraceChanged;
        }

        /// <summary>  Setup output selector. </summary>
        /// <param name="gbOutputTrace">  The gb output trace.</param>
        public virtual void SetupOutputSelector(Control gbOutputTrace)
        {
            // Takes the view from m_settings rather than m_view, and passes m_gui as registered,
            // which is still null if RegisterGUI was not called.
            m_outputSelector = m_factory.NewOutputTraceSelector(m_traces, m_settings.DisplayView);
            m_outputSelector.RegisterGUI(m_gui);
            ComboBox comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.FormattingEnabled = true;
            comboBox.Location = new System.Drawing.Point(99, 19);
            comboBox.Name = "combo_outputTrace";
            comboBox.Size = new System.Drawing.Size(124, 21);
            comboBox.TabIndex = 1;
            gbOutputTrace.Controls.Add(comboBox);
            ComboSelector comboSelector;
            // Apply reads the selected index from this wrapper, so this method must run before
            // Apply.
            m_comboOutputTrace = (comboSelector = new ComboSelector(comboBox));
            m_outputSelector.RegisterAndSetupCombo(comboSelector);
            GC.KeepAlive(this);
        }

        /// <summary>  Setups the preview. </summary>
        /// <param name="gbPreview">       The gb preview.</param>
        public virtual void SetupPreview(Control gbPreview)
        {
            PreviewController preview = m_preview = m_factory.NewPreviewController(m_settings);

            // Three slots hold input slot 0 and output slot 1 by default; overrides of the slot
            // properties need to stay below 3.
            preview.SetTraceNum(3u);
            gbPreview.Controls.Add(m_preview.Display);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies this.
        /// </summary>
        /// <returns></returns>
        public virtual bool Apply()
        {
            int selectedIndex = m_comboOutputTrace.SelectedIndex;
            // Valid indices run from 0 to m_traces.Number inclusive, one past the last trace; with
            // 4 traces, index 4 passes and, with a GUI registered, counts as empty so no prompt
            // appears, index 2 holding data asks Yes/No first, and -1 throws below.
            if (selectedIndex >= 0 && selectedIndex <= m_traces.Number)
            {
                if (TraceContainsData(selectedIndex))
                {
                    if (DialogResult.Yes != MessageBox.Show(string.Format("This will replace the data in the selected output trace {0:S}. Proceed?", RalleLin.Data.Trace.GetLetterStringFromIndex((uint)selectedIndex, m_view)), "Replacing data in output trace", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
                    {
                        GC.KeepAlive(this);
                        // Declining leaves the output trace untouched and returns false to the
                        // caller.
                        return false;
                    }
                }
                PreviewController preview = m_preview;
                // Only the data of the preview's output slot is handed to the output selector; the
                // input slot is never written back.
                m_outputSelector.SetDataOfOutputTrace(preview.Traces.GetTrace(OutputTraceInPrevew).data);
                GC.KeepAlive(this);
                return true;
            }
            throw new ArgumentException("Selected output trace is not valid.");
        }

        /// <summary>
        /// Preview slot indices shared by DoOperation, UpdatePreview and Apply; subclasses can
        /// override them.
        /// </summary>
        protected virtual uint InputTraceInPrevew { get { return 0; } }
        protected virtual uint OutputTraceInPrevew { get { return 1; } }

        /// <summary>
        /// The operation must implement IUnaryOperator or the casts throw InvalidCastException; it
        /// reads and writes slots of the preview's traces, not of m_traces.
        /// </summary>
        protected void DoOperation(IOperation operation)
        {
            ((IUnaryOperator)operation).SetInput(InputTraceInPrevew, m_view);
            ((IUnaryOperator)operation).SetOutput(OutputTraceInPrevew, m_view);
            ((IUnaryOperator)operation).DoOperation(new TraceMathSettings(m_preview.Traces, m_view));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Traces the contains data.
        /// </summary>
        /// <param name="indexOfTraceIn_m_traces">The index of trace in m_traces.</param>
        /// <returns>
        ///   <c>true</c> if the specified trace contains data; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.ArgumentException">Selected trace is not valid.</exception>
        protected virtual bool TraceContainsData(int indexOfTraceIn_m_traces)
        {
            // An index equal to Number counts as empty only when a GUI is registered; without one
            // it falls through to the exception below.
            if (indexOfTraceIn_m_traces == m_traces.Number && m_gui != null)
            {
                return false;
            }
            if (indexOfTraceIn_m_traces < m_traces.Number && indexOfTraceIn_m_traces >= 0)
            {
                ITrace trace = m_traces[indexOfTraceIn_m_traces];
                bool result = !trace.Empty;
                GC.KeepAlive(this);
                return result;
            }
            throw new ArgumentException("Selected trace is not valid.");
        }
    }
}
