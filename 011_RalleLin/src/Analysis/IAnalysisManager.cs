using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Interface for managing analysis controllers.
    /// </summary>
    public interface IAnalysisManager : IEnumerable
    {
        /// <summary>
        /// register user settings
        /// </summary>
        /// <param name="settings">user setting parameter</param>
        void RegisterUserSettings(SoftwareSettings settings);

        /// <summary>
        /// register device manager
        /// </summary>
        /// <param name="deviceManager">device manager to control devices</param>
        void RegisterDeviceManager(IDeviceManager deviceManager);

        /// <summary>
        /// register interferogram, spectrum, raw interferogram, raw spectrum and oscilloscope sampling traces
        /// </summary>
        /// <param name="interferogramTraces">interferogram traces</param>
        /// <param name="spectrumTraces">spectrum traces</param>
        /// <param name="rawInterferogramTraces">raw interferogram traces</param>
        /// <param name="rawSpectrumTraces">raw spectrum traces</param>
        /// <param name="oscilloscopeSamplingTraces">oscilloscope sampling traces</param>
        void RegisterTraceCollections(ITraceCollection interferogramTraces,
                                       ITraceCollection spectrumTraces,
                                       ITraceCollection rawInterferogramTraces,
                                       ITraceCollection rawSpectrumTraces,
                                       ITraceCollection oscilloscopeSamplingTraces);

        /// <summary>
        /// Adds a new analysis to the manager.
        /// </summary>
        /// <param name="controller">analysis controller to add</param>
        /// <returns>True id sucessful.</returns>
        bool Add(IAnalysisController controller);

        /// <summary>
        /// Check if a certain analysis controller is managed by this manager.
        /// </summary>
        /// <param name="controller">analysis controller to add</param>
        /// <returns>true if managed</returns>
        bool Contains(IAnalysisController controller);

        /// <summary>
        /// Removes an analysis from the manager.
        /// </summary>
        /// <param name="controller">analysis controller to remove</param>
        /// <returns>true if it was successfully removed</returns>
        bool Remove(IAnalysisController controller);

        /// <summary>
        /// Get the number of managed analysis controllers.
        /// </summary>
        /// <returns>number of analysis controllers</returns>
        int Count();

        /// <summary>
        /// Clone this analysis manager.
        /// </summary>
        /// <returns>clone of this analysis manager</returns>
        IAnalysisManager Clone();

        /// <summary>
        /// Returns all known analysis modes.
        /// </summary>
        IAnalysisMode[] GetAllKnownAnalysisModes();

        /// <summary>
        /// Gets input data that can be used for all analysis controllers.
        /// </summary>
        /// <returns>input data set with an update trace and a raw trace</returns>
        IAnalysisInputDataSet GetInputData();

        /// <summary>
        /// Updates display units of all analysis controllers.
        /// </summary>
        void UpdateDisplayUnits();
        
        /// <summary>
        /// Returns a collection of results that can be drawn in a specific graph view.
        /// </summary>
        /// <param name="view">display view</param>
        /// <returns>Returns a collection of results that can be drawn in a specific graph view.</returns>
        LinkedList<IDrawableAnalysisResult> GetResultsForGraph(DisplayView view);
        
        /// <summary>
        /// Returns a collection of options that can be drawn in a specific graph view.
        /// </summary>
        /// <param name="view">display view</param>
        /// <returns>Returns a collection of options opions that can be drawn in a specific graph view.</returns>
        LinkedList<IDrawableAnalysisOption> GetOptionsForGraph(DisplayView view);
    }
}
