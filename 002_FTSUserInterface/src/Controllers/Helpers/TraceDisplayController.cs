/*
 * Static helpers over a trace collection. One works out which Y unit an axis should show from the
 * visible, non-empty traces on it; the other finds the first empty trace to use as an output.
 */
using RalleLin.Data;
using RalleLin;

namespace FTSUserInterface.Controllers.Helpers
{
    public static class TraceDisplayController
    {
        #region Y-Axis Handling

        public static Unit GetYAxisUnit(ITraceCollection traces, PlotAxis axis)
        {
            if(null == traces)
            {
                throw new System.ArgumentNullException("traces", "Cannot get the unit to display if the trace collection is null.");
            }

            int unit = 0;
            int index;
            int numberOfTracesOnAxis = 0;

            // Finds the first shown, non-empty trace on the axis and takes its unit. If there is
            // none, index ends at Number and the second loop does not run.
            for (index = 0; index < traces.Number; index++)
            {
                ITrace trace = traces.GetTrace(index);

                if (trace.Show && trace.Axis == axis && !trace.Empty)
                {
                    unit = (int)trace.DisplayedYAxisUnit();
                    numberOfTracesOnAxis = 1;
                    break;
                }
            }

            // Checks every later qualifying trace against that unit. Example: traces 1 and 3 share
            // a unit while trace 2 is hidden with another, which gives that unit; a visible trace
            // 4 with a different unit returns MixedUnits at once.
            for (int subIndex = index + 1; subIndex < traces.Number; subIndex++)
            {
                ITrace trace = traces.GetTrace(subIndex);

                if (trace.Show && trace.Axis == axis && !trace.Empty)
                {
                    ++numberOfTracesOnAxis;

                    if (unit != trace.DisplayedYAxisUnit())
                    {
                        return new MixedUnits();
                    }
                }
            }

            if (0 == numberOfTracesOnAxis)
            {
                return new NoUnit();
            }

            return (Unit)unit;
        }

        #endregion

        public static int GetAvailableOutputTrace(ITraceCollection traces)
        {
            if (null == traces)
            {
                throw new System.ArgumentNullException("traces", "Cannot get the an available output trace from a null trace collection.");
            }

            // Searches by position and returns -1 when every trace holds data or the collection is
            // empty.
            for (int index = 0; index < traces.Number; ++index)
            {
                if (traces.GetTrace(index).Empty)
                {
                    return index;
                }
            }

            return -1;
        }
    }
}
