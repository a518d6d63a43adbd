/*
 * Lets a dialog choose which trace receives a computed result, then writes the result there. The
 * constructors fill the dialog's list with one entry per existing trace, plus "New Trace" when a
 * user interface is given and the collection has room, and preselect the first empty trace.
 * SetDataOfOutputTrace reads the choice: an existing trace is overwritten after an undo step is
 * pushed, while the entry just past the last trace adds a trace through the user interface.
 */
using System;
using System.Collections.Generic;
using RalleLin.Data;
using RalleLin;
using FTSUserInterface.Dialogs;

namespace FTSUserInterface.Controllers.Helpers
{
    public class OutputTraceSelector
    {
        private ITraceCollection m_traces;
        private DisplayView m_view;
        private IDialogWithOutputTraceSelection m_dialog;
        private IUserInterface m_gui;

        /// <summary>
        /// Without a user interface, no "New Trace" entry is offered and the graph is not refreshed
        /// after writing.
        /// </summary>
        public OutputTraceSelector(ITraceCollection traces, DisplayView view, IDialogWithOutputTraceSelection dialog)
        {
            m_traces = traces;
            m_view = view;
            m_gui = null;
            m_dialog = dialog;
            PopulateCombo();
            PopulateNameSelector();
        }

        public OutputTraceSelector(ITraceCollection traces, DisplayView view, IUserInterface userInterface, IDialogWithOutputTraceSelection dialog)
        {
            m_traces = traces;
            m_view = view;
            m_gui = userInterface;
            m_dialog = dialog;
            PopulateCombo();
            PopulateNameSelector();
        }

        public void SetDataOfOutputTrace(TraceData newData)
        {
            if(null == newData)
            {
                throw new ArgumentNullException("newData", "The trace passed to OutputTraceSelector.SetDataOfOutputTrace was null.");
            }
            else if (m_dialog.SelectedTraceItem < 0)
            {
                throw new InvalidOperationException("No output trace was selected.");
            }

            uint selectedOutputTrace = (uint)m_dialog.SelectedTraceItem;

            // Positions below Number name existing traces, and position Number is the "New Trace"
            // entry. Example: with three traces and room for a fourth, the list holds four
            // entries, and choosing the fourth (index 3) takes the next branch.
            if (selectedOutputTrace < m_traces.Number)
            {
                m_traces.PushUndo(selectedOutputTrace);
                SetData(selectedOutputTrace, newData);
            }
            else if (((null != m_gui) && (selectedOutputTrace == m_traces.Number)) && (m_traces.Number < m_traces.MaximumCapacity))
            {
                // The choice is refused when the user interface has no trace slot left, even if
                // the collection still has capacity.
                if (m_gui.NumberOfTraces == m_gui.MaximumNumberOfTraces)
                {
                    throw new InvalidOperationException("No available output trace");
                }

                ++m_gui.NumberOfTraces;
                SetData(selectedOutputTrace, newData);
            }
            else
            {
                throw new InvalidOperationException(String.Format("Ouput trace number {0:D} is not a valid option", selectedOutputTrace));
            }
        }

        private void PopulateCombo()
        {
            List<string> displayedOutputTraces = new List<string>();

            for (uint index = 0; index < m_traces.Number; index++)
            {
                displayedOutputTraces.Add("Trace " + Trace.GetLetterStringFromIndex(index, m_view));
            }

            if ((null != m_gui) && (m_traces.Number < m_traces.MaximumCapacity))
            {
                displayedOutputTraces.Add("New Trace");
            }

            int availableTrace = GetAvailableOutputTrace();

            // When no trace is empty, the last entry is preselected: "New Trace" if it was added,
            // otherwise the last existing trace. With no traces and no user interface, the list is
            // empty and -1 is passed.
            if (availableTrace < 0)
            {
                m_dialog.SetupSelector(displayedOutputTraces.ToArray(), displayedOutputTraces.Count - 1);
            }
            else
            {
                m_dialog.SetupSelector(displayedOutputTraces.ToArray(), availableTrace);
            }
        }

        /// <summary>
        /// Returns the Index of the first empty trace, which is used directly as the list position
        /// because entry i shows trace i.
        /// </summary>
        private int GetAvailableOutputTrace()
        {
            foreach (ITrace trace in m_traces.AllTraces())
            {
                if (trace.Empty)
                {
                    return (int)trace.Index;
                }
            }

            return -1;
        }

        private void PopulateNameSelector()
        {
            if (m_dialog.UserCanEditName)
            {
                m_dialog.SetUpNameSelector(new string[] { "Name", "Comment" }, 0);
            }
        }

        /// <summary>
        /// The name or comment is set on the data before it is copied into the collection. Traces
        /// that depend on the slot are updated only after the new data is in place.
        /// </summary>
        private void SetData(uint selectedOutputTrace, TraceData newTraceData)
        {
            SetNameOrComment(newTraceData);
            ITraceLoadInterface traceLoadUI = m_gui as ITraceLoadInterface;
            m_traces.SetData(selectedOutputTrace, newTraceData);
            m_traces.UpdateTracesDependingOn(selectedOutputTrace);
            m_traces[selectedOutputTrace].Show = true;
            // Set the result trace to fix
            m_traces[selectedOutputTrace].SetToFix();

            // The refresh happens only when the user interface also implements
            // ITraceLoadInterface.
            if (null != traceLoadUI)
            {
                traceLoadUI.OnRawTraceLoaded(selectedOutputTrace);
                traceLoadUI.RefreshGraph(false, false);
            }
        }

        /// <summary>
        /// Runs only when the dialog allows name editing; a selected entry that matches neither
        /// destination value leaves both Name and Comment as they were.
        /// </summary>
        private void SetNameOrComment(TraceData newData)
        {
            if (m_dialog.UserCanEditName)
            {
                if (m_dialog.SelectedNameItem == (int)OutputTraceDestination.StoreTraceName)
                {
                    newData.Name = m_dialog.SelectedName;
                }

                if (((int)OutputTraceDestination.StoreTraceComment) == m_dialog.SelectedNameItem)
                {
                    newData.Comment = m_dialog.SelectedName;
                }
            }
        }
    }
}
