using FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;
using System.Diagnostics.Contracts;
using System.Threading;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    /// <summary>
    /// This class represenst resources that may be used by all of the pages of the MeasurementAssisatant
    /// </summary>
    internal sealed class MeasurementAssistantResources : GraphOwningResources
    {
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public MeasurementAssistantResources(IPageFactory pageFactory,
                                             DataPlot.DataPlotControl graph,
                                             Controllers.Helpers.DeviceSelector deviceSelector,
                                             SynchronizationContext context)
            : base(graph, context)
        {
            // No null checks here: the view model validates the page factory before building this.
            PageFactory = pageFactory;
            Devices = deviceSelector;
            // Null means no cut: spectra are drawn over their full range until a range is chosen.
            XAxisRange = null;
        }

        /// <summary>
        /// If this property holds a valid value, the collected spectrum should be cut according to the x-axis range.
        /// </summary>
        public XAxisRange? XAxisRange { get; set; }

        /// <summary>
        /// Lets the user browse for a file and returns the file path.
        /// Returs null if the user chose no file.
        /// </summary>
        /// <param name="filter">A filter for the type of files that the user may choose.</param>
        /// <returns>The path of the file that the user has successfully chosen or null.</returns>
        public static string LetUserBrowseForFile(string filter)
        {
            Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
            openDialog.Filter = filter;

            // ShowDialog returns null or false when cancelled; both yield null here.
            if (openDialog.ShowDialog().GetValueOrDefault())
            {
                return openDialog.FileName;
            }

            return null;
        }

        /// <summary>
        /// Gets the background trace that is displayed by the data graph of the Measurement Assistant.
        /// </summary>
        public Trace GetBackgroundTrace()
        {
            // Trace slots are fixed by index: 0 is background, 1 is sample, 2 is the calculated
            // trace.
            return Graph.Traces.GetTrace(0) as Trace;
        }

        /// <summary>
        /// Sets the given trace as the background trace that is displayed by the data graph of the Measurement Assistant.
        /// </summary>
        public void SetAsBackgroundTrace(ITrace trace)
        {
            Graph.Traces.SetData(0u, trace);
        }

        /// <summary>
        /// Gets the sample trace that is displayed by the data graph of the Measurement Assistant.
        /// </summary>
        public Trace GetSampleTrace()
        {
            return Graph.Traces.GetTrace(1) as Trace;
        }

        /// <summary>
        /// Gets the calculated trace that is displayed by the data graph of the Measurement Assistant.
        /// </summary>
        public Trace GetCalculatedTrace()
        {
            return Graph.Traces.GetTrace(2) as Trace;
        }


        /// <summary>
        /// Updates the calculated trace in the data graph of the Measurement Assistant.
        /// </summary>
        public void UpdateCaclulatedTrace()
        {
            // We recalculate the trace that depends on the sample trace:
            try
            {
                // Calculation and conversion failures are swallowed, so the calculated trace may
                // stay stale after a sample update.
                Graph.Traces.UpdateTracesDependingOn(1u);
            }
            catch (RalleLin.TraceMath.CalculationFailureException) 
            {
            }
            catch (RalleLin.ConversionException)
            {
            }
        }
        /////////////////////
        // PROPERTIES
        /////////////////////

        public IPageFactory PageFactory { get; private set; }

        public Controllers.Helpers.DeviceSelector Devices { get; private set; }
    }
}
