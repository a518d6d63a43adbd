/*
 * Stitches two stored traces into an output trace the user chooses. ListStitchableTraces builds
 * the input list from traces that hold data and are not functions, and records in
 * m_possibleInputTraces the real trace index behind each list position. GetUserInput maps the
 * dialog's input selections back through that array, so the list must be built for the current
 * trace set before the selections are read. CheckUserInputData rejects empty inputs, function
 * inputs and inputs with different units. GetOperator then wires both inputs, the output and the
 * overlap option into a Stitch operation.
 */
using System;
using System.Windows.Forms;
using DataPlot;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;

namespace FTSGUI
{
    internal class StitchTracesController : ManualTraceMathManipulationController
    {
        /// <summary>
        /// Position k in the input list shown to the user maps to trace index
        /// m_possibleInputTraces[k]; the array is rebuilt on every ListStitchableTraces call.
        /// </summary>
        protected ushort[] m_possibleInputTraces;

        protected ushort m_inputTrace2;
        /// <summary>
        /// Raw dialog selection, cast directly to Stitch.OverlappingRegionOption in GetOperator.
        /// </summary>
        protected uint m_overlappingRegionOption;

        public string[] ListStitchableTraces()
        {
            string[] possibleInputStringTraces = new string[m_traces.Number];
            m_possibleInputTraces = new ushort[m_traces.Number];

            uint numPossibleInput = 0;

            //actual index
            //note that placeholders do not count.
            for (ushort i = 0; i < m_traces.Number; ++i)
            {
                // Only traces that hold data and are not functions may be stitched, so empty slots
                // never reach the list.
                if (m_traces[i].Empty == false && m_traces.GetTrace(i).IsFunction == false)
                {
                    m_possibleInputTraces[numPossibleInput] = i;

                    string description = @"Trace " + Trace.GetLetterStringFromIndex(i, this.m_view);
                    possibleInputStringTraces[numPossibleInput] = description;

                    ++numPossibleInput;
                }//end if
            }//end for

            // Trims both arrays to the eligible count. For example, with 5 traces where only
            // indices 0, 2 and 4 qualify, both arrays shrink to 3 and list position 1 maps to
            // trace 2.
            if (numPossibleInput < m_traces.Number)
            {
                Array.Resize<string>(ref possibleInputStringTraces, (int)numPossibleInput);
                Array.Resize<ushort>(ref m_possibleInputTraces, (int)numPossibleInput);
            }

            return possibleInputStringTraces;
        }



        /// <summary>
        /// Every trace, empty or not, is offered as output, so a list position equals the trace
        /// index. That is why GetUserInput uses SelectedOutputTrace without mapping.
        /// </summary>
        public string[] GetPossibleOutputTraces()
        {
            string[] possibleOutputStringTraces = new string[m_traces.Number];

            //actual index
            for (ushort i = 0; i < m_traces.Number; ++i)
            {
                string description = @"Trace " + Trace.GetLetterStringFromIndex(i, this.m_view);
                possibleOutputStringTraces[i] = description;
            }//end for

            return possibleOutputStringTraces;
        }

        public string[] ListOptions()
        {
            string[] options = new string[2] { "Keep Original Data Points", "Average Traces" };
            return options;
        }

        /// <summary>
        /// No checks are possible before selection; validation happens in CheckUserInputData once
        /// both inputs are known.
        /// </summary>
        protected override void CheckInputData()
        {
        }

        protected override void GetUserInput()
        {
            StitchTracesDialog dialog = new StitchTracesDialog(this);
            dialog.Configuration = m_settings.GetDialogConfiguration(typeof(StitchTracesDialog));

            if (DialogResult.OK != dialog.ShowDialog())
            {
                throw new OperationCanceledException();
            }

            m_outputTrace = dialog.SelectedOutputTrace;

            // Input selections are list positions, not trace indices, and are translated through
            // the mapping built by ListStitchableTraces.
            m_inputTrace = m_possibleInputTraces[dialog.SelectedInputTrace_1];
            m_inputTrace2 = m_possibleInputTraces[dialog.SelectedInputTrace_2];
            m_overlappingRegionOption = dialog.SelectedOption;

            // The configuration is saved only after OK, because a cancel throws before reaching
            // this line.
            m_settings.StoreDialogConfiguration(typeof(StitchTracesDialog), dialog.Configuration);
        }

        protected override void CheckUserInputData()
        {
            ITraceData data1 = m_traces.GetTrace(m_inputTrace).data;
            ITraceData data2 = m_traces.GetTrace(m_inputTrace2).data;
            // Checks run in a fixed order: emptiness, input 1 as a function, input 2 as a
            // function, y-axis units, then x-axis units. The first failure sets m_statusMessage
            // and throws.
            if (data1.IsEmpty() == false && data2.IsEmpty() == false)
             {
                TraceDataFunction function1 = data1 as TraceDataFunction;
                TraceDataFunction function2 = data2 as TraceDataFunction;
                
                if (null != function1)
                {
                    m_statusMessage = string.Format("Cannot stitch traces, input trace 1 is a function.");
                    throw new ArgumentException(m_statusMessage);
                }
                else if (null != function2)
                {
                    m_statusMessage = string.Format("Cannot stitch traces, input trace 2 is a function.");
                    throw new ArgumentException(m_statusMessage);
                }
                else if (data1.GetYAxisUnit().ToInt() != data2.GetYAxisUnit().ToInt())
                {
                    m_statusMessage = string.Format("Cannot stitch together two traces with different y-axis units.");
                    throw new ArgumentException(m_statusMessage);
                }
                else if (data1.GetXAxisUnit().ToInt() != data2.GetXAxisUnit().ToInt())
                {
                    m_statusMessage = string.Format("Cannot stitch together two traces with different x-axis units.");
                    throw new ArgumentException(m_statusMessage);
                }
            }
            else
            {
                m_statusMessage = string.Format("Cannot stitch traces, one input trace is empty.");
                throw new ArgumentException(m_statusMessage);
            }//end if
        }

        protected override void GenerateSuccessStatusMessage()
        {
            m_statusMessage = "Traces Succesfully Stitched.";
        }

        protected override void GenerateFailureStatusMessage(Exception error)
        {
            string message = @"Spectrum Stitch Failed: {0:S}.";
            m_statusMessage = string.Format(message, error.Message);
        }

        protected override Operation GetOperator()
        {
            Stitch operation = new Stitch();
            operation.SetInput(m_traces[m_inputTrace]);
            operation.SetSecondInput(m_traces[m_inputTrace2]);
            operation.SetOutput(m_traces[m_outputTrace]);

            operation.OverlapRegionOption = (Stitch.OverlappingRegionOption)m_overlappingRegionOption;

            return operation;
        }
    }
}
