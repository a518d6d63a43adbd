using RalleLin;
using RalleLin.Data;
using FTSUserInterface.Dialogs;

namespace FTSGUIController
{
    /// <summary>
    /// Output trace selector of the trace math dialogs: shows the choice of output trace in a
    /// combo selector and hands the writing of the result on to the user interface library's
    /// output trace selector.
    /// </summary>
    internal class OutputTraceSelector : IDialogWithOutputTraceSelection
    {
        private readonly ITraceCollection m_traces;
        private readonly DisplayView m_view;
        private IUserInterface m_gui;
        private ComboSelector m_combo;
        private FTSUserInterface.Controllers.Helpers.OutputTraceSelector m_selector;

        public OutputTraceSelector(ITraceCollection traces, DisplayView view)
        {
            m_traces = traces;
            m_view = view;
        }

        /// <summary>
        /// With a user interface, "New Trace" is offered too.
        /// </summary>
        public void RegisterGUI(IUserInterface gui)
        {
            m_gui = gui;
        }

        public void RegisterAndSetupCombo(ComboSelector combo)
        {
            m_combo = combo;
            m_selector = new FTSUserInterface.Controllers.Helpers.OutputTraceSelector(m_traces, m_view, m_gui, this);
        }

        public void SetDataOfOutputTrace(ITraceData newData)
        {
            m_selector.SetDataOfOutputTrace((TraceData)newData);
        }

        #region IDialogWithOutputTraceSelection

        public void SetupSelector(string[] traceItems, int initiallySelectedTraceItem)
        {
            m_combo.Items = traceItems;
            m_combo.SelectedIndex = initiallySelectedTraceItem;
        }

        public int SelectedTraceItem
        {
            get { return m_combo.SelectedIndex; }
            set { m_combo.SelectedIndex = value; }
        }

        public bool UserCanEditName => false;

        public void SetUpNameSelector(string[] nameItems, int initiallySelecteNameItem)
        {
        }

        public int SelectedNameItem { get; set; }

        public string SelectedName { get; set; }

        #endregion
    }
}
