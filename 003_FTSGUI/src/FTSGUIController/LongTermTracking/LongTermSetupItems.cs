/*
 * Describes an item that can be offered for long-term tracking: a name under which it is
 * serialized and a list of parameter identifiers. The analysis-result variant takes its parameters
 * from a parameter monitor and its name from its analysis controller's mode.
 */
using System.Collections.Generic;
using RalleLin;
using RalleLin.LongTermTracking;
using RalleLin.LongTermTracking.Parameters;
using RalleLin.Analysis;

namespace FTSGUIController.LongTermTracking
{
    abstract class LongTermSetupItem
    {
        public abstract string SerializedName
        {
            get;
        }

        public LinkedList<ParameterIdentifyer> parameters;
    }

    class LongTermSetup_AnalysisResult : LongTermSetupItem
    {
        public IParameterMonitor parameterMonitor;
        public IAnalysisController controller;
        public Unit xAxisUnit;
        public Unit yAxisUnit;
        public string Source;
        public DisplayView AnalyzedView;
        public XAxisRange xAxisRange;
        public int Index;

        /// <summary>
        /// Item for the results of one analysis controller; all parameters the monitor can track
        /// are offered.
        /// </summary>
        public LongTermSetup_AnalysisResult(IAnalysisController analysisController, IParameterMonitor monitor)
        {
            controller = analysisController;
            parameterMonitor = monitor;
            // Stores the reference to the returned list without copying it.
            parameters = monitor.GetPossibleParameterList();
        }

        public override string SerializedName
        {
            get
            {
                // Read from the controller on each access, not cached when the item is built.
                return controller.Mode().Name;
            }
        }
    }
}
