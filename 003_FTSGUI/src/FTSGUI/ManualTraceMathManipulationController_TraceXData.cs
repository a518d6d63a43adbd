/*
 * Adds a list of traces that can supply x-axis data to the math controller. It is built in
 * RegisterTraces, and dialogs show it as "Trace" plus a letter. Dialog selections are positions in
 * that list and are mapped back to trace indices through m_traceWithXAxisData.
 */
using System.Collections.Generic;
using System.Linq;

namespace FTSGUI
{
	using RalleLin;
	using RalleLin.Data;

	abstract class ManualTraceMathManipulationController_TraceXData
		: ManualTraceMathManipulationController
	{
		/// <summary>
		/// Null when no trace qualifies, so readers must check for null.
		/// </summary>
		protected ushort[] m_traceWithXAxisData;
		
		public override void RegisterTraces(ITraceCollection t, DisplayView view)
		{
			base.RegisterTraces(t, view);

			ushort numXAxisTraces = 0;
			// The first pass counts the traces so the array can be sized exactly; the second pass
			// fills it. For example, with trace 0 empty, 1 holding data, 2 a function and 3
			// holding data, the array is [1, 3].
			for(ushort i = 0; i < m_traces.Number; i++)
			{
				if (TraceContainsXAxisData(i)) ++numXAxisTraces;
			}
			if (0 == numXAxisTraces)
			{
				m_traceWithXAxisData = null;
			}
			else
			{
				m_traceWithXAxisData = new ushort[numXAxisTraces];
				int itemIndex = 0;
				for (ushort i = 0; i < m_traces.Number; i++)
				{
					if (TraceContainsXAxisData(i))
					{
						m_traceWithXAxisData[itemIndex] = i;
						++itemIndex;
					}
				}
			}
		}

        /// <param name="excludedTrace">index of trace to exclude from the list of returned traces.  Specify -1 to not exclude any traces.</param>
        public string[] ListPossibleXSourceTraces(int excludedTrace)
		{
			// Returns an empty array when no trace has x-axis data.
			if (null == m_traceWithXAxisData) return new string[0];

			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
			foreach (ushort idx in m_traceWithXAxisData)
			{
                // The excluded value is a trace index, not a list position, and list positions
                // match m_traceWithXAxisData only when nothing is excluded.
                if (excludedTrace < 0 || idx != excludedTrace)
                {
                    list.Add("Trace " + Trace.GetLetterStringFromIndex(idx, m_view));
                }
            }
			return list.ToArray();
		}

        /// <summary>
        /// Convenience function for ListPossibleXSourceTraces(int excludedTrace) that specifies -1 as the excludedTrace, so that no traces are excluded
        /// </summary>
        public string[] ListPossibleXSourceTraces()
        {
            return ListPossibleXSourceTraces(-1);
        }

        protected virtual bool TraceContainsXAxisData(ushort index)
		{
			// A trace qualifies when it is not empty and is not a function.
			return (!m_traces[index].Empty && !(m_traces.GetTrace((int)index).IsFunction));
		}
	}
}
