/*
 * Works out the units the main graph should show from the traces that are currently visible. A
 * trace counts only if it is shown and not empty, and the y-axis query also checks which axis the
 * trace belongs to. Both queries return MixedUnits as soon as two counted traces disagree.
 * UpdateYAxisUnits stores the left and right results in the settings and uses NoUnit when an axis
 * has no counted trace. The y-axis scan holds the collection lock and releases it in a finally
 * block.
 */
using FTSGUI;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;


namespace FTSGUIController
{ 
    internal class MainGraph_UnitController
    {
        public MainGraph_UnitController(ITraceCollection traces, SoftwareSettings settings)
        {
            m_traces = traces;
            m_settings = settings;
        }

        public void UpdateYAxisUnits()
        {
            Unit primaryUnit = GetYAxisUnit(PlotAxis.Left);
            if (primaryUnit != null)
            {
                m_settings.PrimaryYAxisUnit = primaryUnit;
            }
            else
            {
                m_settings.PrimaryYAxisUnit = new NoUnit();
            }

            Unit secondaryUnit = GetYAxisUnit(PlotAxis.Right);
            if (secondaryUnit != null)
            {
                m_settings.SecondaryYAxisUnit = secondaryUnit;
            }
            else
            {
                m_settings.SecondaryYAxisUnit = new NoUnit();
            }
        }

        public Unit GetXAxisUnits()
        {
            Unit unit = null;

            foreach (Trace trace in m_traces.NonEmptyTraces())
            {
                if (!trace.Show)
                    continue;

                if (null == unit)
                {
                    unit = trace.DisplayedXAxisUnit();
                }
                else if (unit != trace.DisplayedXAxisUnit())
                {
                    return new MixedUnits();
                }
            }

            // When no shown trace is found, the unit already stored in the settings is kept.
            if (null == unit)
            {
                return m_settings.xAxisUnit;
            }

            return unit;   
        }

        private Unit GetYAxisUnit(PlotAxis axis)
        {
            int result = 0;
            int usedTraces = 0;

            try
            {
                m_traces.Lock();

                // The first loop finds the first matching trace, and the second continues after
                // it. If none match, first equals Number, the second loop never runs, and
                // usedTraces stays 0, so the method returns null.
                int first;
                for (first = 0; first < m_traces.Number; ++first)
                {
                    if (m_traces[first].Show && m_traces[first].Axis == axis && !m_traces[first].Empty)
                    {
                        result = (int) m_traces[first].DisplayedYAxisUnit();
                        usedTraces = 1;
                        break;
                    }
                }

                for (int i = first + 1; i < m_traces.Number; ++i)
                {
                    if (m_traces[i].Show && m_traces[i].Axis == axis && !m_traces[i].Empty)
                    {
                        ++usedTraces;
                        if (result != (int) m_traces[i].DisplayedYAxisUnit())
                        {
                            // Returning here still runs the finally block, so the lock is
                            // released.
                            return new MixedUnits();
                        }
                    }
                }
            }
            finally
            {
                m_traces.Unlock();
            }

            if (usedTraces == 0)
                return null;

            // The unit is compared and rebuilt from its integer value. For example, two matching
            // left-axis traces give usedTraces 2 and Unit.Create of their shared value.
            return Unit.Create(result);
        }

        private ITraceCollection m_traces;
        private SoftwareSettings m_settings;
    }
}
