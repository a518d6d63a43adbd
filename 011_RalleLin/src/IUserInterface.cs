using RalleLin.FileIO;
using System;

namespace RalleLin
{
    /// <summary>
    /// Main window API for scripts and plugins.
    /// </summary>
    public interface IUserInterface : IUserInteractionInterface, IStatusDisplay
    {
        int MaximumNumberOfTraces { get; }

        // I/E get/set number of traces the system currently requests, LIMIT IS EQUAL TO MaximumNumberOfTraces
        int NumberOfTraces { get; set; }

        // Get/Set active measurement trace
        ITrace GetActiveTrace(DisplayView view);
        void SetActiveTrace(DisplayView view, int index);

        // Get/Set measurement data
        ITrace GetTrace(DisplayView view, int index);

        void SetTrace(DisplayView view, int index, ITrace value);

        // Get/Set spectrum traces
        ITrace GetSpectrumTrace(int index);
        void SetSpectrumTrace(int index, ITrace trace);

        // Get/Set interferogram traces
        ITrace GetInterferogramTrace(int index);
        void SetInterferogramTrace(int index, ITrace trace);

        // Allocate new trace for user manipulation and file/data serialization tasks
        ITraceCollection CreateNewTraceCollection(int size);

        // Provides the user access to the currently running spectrum display
        IDisplay Display { get; }

        // Saves a screenshot with the current display settings to disk
        void SaveScreenshot(String fileNameAndPath, ImageFileFormat formatOfImageFile);

        // Saves all current traces to disk
        void SaveAllTraces(String fileNameAndPath);

        void SaveAllTraces(DisplayView view, String fileNameAndPath);

        // Clears all currently registered traces
        void ClearAllTraces();

        /// Gets the AutoSave manager for the active view. For more details, look at the IAutoSaveManager interface
        IAutoSaveManager AutoSave { get; }
    }

    // Additional UserInterface components needed to be implemented by the User Interface platform window
    public interface ITraceAwareController
    {
        void RegisterSpectrumTraces(ITraceCollection spectrumTraces);
        void RegisterInterferogramTraces(ITraceCollection interferogramTraces);
        void RegisterOscilloscopeSamplingTraces(ITraceCollection oscilloscopeSamplingTraces);
        void RegisterRawInterferogramTraces(ITraceCollection rawInterferogramTraces);
        void RegisterRawSpectrumTraces(ITraceCollection rawSpectrumTraces);
    }
}
