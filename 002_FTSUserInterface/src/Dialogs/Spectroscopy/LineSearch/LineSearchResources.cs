/*
 * Holds what the line-search dialog needs: the candidate input traces, the reference database, and
 * the graph and synchronization context passed to GraphOwningResources. Both collections are
 * checked for null at construction and cannot be replaced afterwards. SetInputTrace is the only
 * way this class changes the plot.
 */
using System;
using DataPlot;
using RalleLin;
using RalleLin.Spectroscopy;

namespace FTSUserInterface.Dialogs.Spectroscopy.LineSearch
{
    public class LineSearchResources : GraphOwningResources
    {
        public LineSearchResources(ITraceCollection inputTraces, ReferenceDatabase references, DataPlotControl graph, System.Threading.SynchronizationContext context)
            : base(graph, context)
        {
            if (inputTraces == null)
            {
                throw new ArgumentNullException("inputTraces", "Cannot search for spectrum lines given a null trace collection.");
            }

            if (references == null)
            {
                throw new ArgumentNullException("references", "Cannot search for spectrum lines given a null Reference Database.");
            }
            InputTraces = inputTraces;
            References = references;
        }

        public ITraceCollection InputTraces { get; private set; }
        public ReferenceDatabase References { get; private set; }

        /// <summary>
        /// Puts the chosen trace into slot 0 of the graph, overwriting whatever was shown there. It
        /// is drawn in black on the left axis, and the graph is then redrawn.
        /// </summary>
        public void SetInputTrace(ITrace inputTrace)
        {
            var traceCollection = Graph.Traces;

            traceCollection.SetData(0, inputTrace);
            var traceToShow = traceCollection.GetTrace(0);
            traceToShow.Show = true;
            traceToShow.Axis = PlotAxis.Left;
            traceToShow.Color = System.Drawing.Color.Black;
            UpdateGraph();
        }


    }
}
