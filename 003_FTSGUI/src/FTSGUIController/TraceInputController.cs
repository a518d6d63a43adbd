using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;

namespace FTSGUIController
{
    /// <summary>
    /// Input trace selector of the trace math dialogs: lists the traces that the dialog accepts as
    /// input in a combo box and maps the combo index back to the trace.
    /// </summary>
    internal class TraceInputController
    {
        private readonly ITraceCollection m_traces;
        private readonly DisplayView m_view;
        private readonly Control m_container;
        private readonly Func<ITraceCollection, uint, bool> m_isOkInputTrace;
        private readonly List<uint> m_listedTraces = new List<uint>();
        private ComboBox m_combo;

        /// <summary>
        /// The container is either the combo box itself or the control that gets a new one.
        /// </summary>
        public TraceInputController(ITraceCollection traces, DisplayView view, Control container, Func<ITraceCollection, uint, bool> isOkInputTrace)
        {
            m_traces = traces;
            m_view = view;
            m_container = container;
            m_isOkInputTrace = isOkInputTrace;
        }

        /// <summary>
        /// Fills the combo with every accepted trace and selects the active one when it is listed,
        /// else the first.
        /// </summary>
        public ComboBox PopulateCombo()
        {
            if (null == m_combo)
            {
                m_combo = m_container as ComboBox;
                if (null == m_combo)
                {
                    m_combo = new ComboBox();
                    m_combo.DropDownStyle = ComboBoxStyle.DropDownList;
                    m_combo.FormattingEnabled = true;
                    m_combo.Location = new System.Drawing.Point(99, 19);
                    m_combo.Name = "combo_inputTrace";
                    m_combo.Size = new System.Drawing.Size(124, 21);
                    m_combo.TabIndex = 0;
                    m_container.Controls.Add(m_combo);
                }
            }

            m_combo.Items.Clear();
            m_listedTraces.Clear();
            for (uint index = 0; index < m_traces.Number; index++)
            {
                if (m_isOkInputTrace(m_traces, index))
                {
                    m_listedTraces.Add(index);
                    m_combo.Items.Add("Trace " + Trace.GetLetterStringFromIndex(index, m_view));
                }
            }

            if (m_listedTraces.Count > 0)
            {
                int active = m_listedTraces.IndexOf(m_traces.ActiveTraceIdx);
                m_combo.SelectedIndex = Math.Max(0, active);
            }
            return m_combo;
        }

        /// <summary>
        /// The data of the trace listed at the given combo index.
        /// </summary>
        public ITraceData GetTrace(int comboIndex)
        {
            if (comboIndex < 0 || comboIndex >= m_listedTraces.Count)
                throw new ArgumentOutOfRangeException("comboIndex", "No input trace is selected.");
            return m_traces[m_listedTraces[comboIndex]].data;
        }
    }
}
