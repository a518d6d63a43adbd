using System;
using RalleLin;
using RalleLin.Data;
using DataPlot;

namespace FTSGUIController
{
    /// <summary>
    /// Preview area of the trace math dialogs: a plot of its own on a trace collection of its own,
    /// so an operation can be tried on copies of the traces before the result is applied.
    /// </summary>
    internal class PreviewController
    {
        private readonly ITraceCollection m_traces;
        private readonly DataPlotControl m_display;

        /// <summary>
        /// Without a trace collection, the preview makes one of its own.
        /// </summary>
        public PreviewController(SoftwareSettings settings, ITraceCollection traces)
        {
            m_traces = traces ?? new TraceCollection();
            m_display = new DataPlotControl(settings, m_traces);
            m_display.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        public ITraceCollection Traces => m_traces;

        public DataPlotControl Display => m_display;

        public void SetTraceNum(uint number)
        {
            m_traces.Number = number;
        }

        /// <summary>
        /// Shows a copy of the data in the given slot under the given name.
        /// </summary>
        public void SetTrace(uint index, ITraceData data, string name)
        {
            m_traces.SetData(index, data);
            m_traces[index].data.Name = name;
            m_traces[index].Show = true;
        }

        public void ShowWaitOverlay()
        {
            m_display.ShowWaitOverlay(true);
        }

        /// <summary>
        /// Also takes away the wait overlay, since the result is now shown.
        /// </summary>
        public void UpdateDisplay(bool rescaleX, bool rescaleY)
        {
            m_display.ShowWaitOverlay(false);
            m_display.UpdateDisplay(rescaleX, rescaleY);
        }

        public void RedrawDisplay(bool recalculate)
        {
            m_display.RedrawDisplay(recalculate);
        }
    }
}
