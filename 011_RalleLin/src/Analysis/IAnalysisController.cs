using System;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Generic interface for analyzing spectrums.
    /// 
    /// An actual analysis should be implemented as an IAnalyzer. Please refer to this interface for
    /// further details.
    /// </summary>
    public interface IAnalysisController
    {
        /// <summary>
        /// Returns the mode of the analysis controller.
        /// 
        /// Note that you can get the actual analyzer by calling GetAnalyzer.
        /// </summary>
        IAnalysisMode Mode();

        /// <summary>
        /// Clones this analysis controller, including settings.
        /// </summary>
        IAnalysisController Clone();

        /// <summary>
        /// Options that are driving the analysis.
        /// 
        /// The idea of analysis controllers is to make it possible to run the same analysis
        /// with different options. The analysis controller always has an associated set of
        /// options.
        /// 
        /// The actual analysis takes place in the IAnalyzer. An IAnalysisController which just
        /// wraps the IAnalyzer can be generated generically, so there only needs
        /// to exist one IAnalysisController.
        /// </summary>
        IAnalysisOptions Options { get; set; }

        /// <summary>
        /// The view should make use of an IAnalysisView.
        /// 
        /// View is where the analysis is done, therefore the view can be attached to an IAnalysisController.
        /// This makes it easier to work with the controller.
        /// </summary>
        IAnalysisView View { get; set; }

        /// <summary>
        /// Result of the last completed analysis.
        /// 
        /// Can be null if there has not been any analysis done at all.
        /// </summary>
        IAnalysisResult LastResult { get; }

        /// <summary>
        /// Extra data for whatever purpose you need.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// Event that is fired when IAnalysisController wants to update the Spectrum.
        /// 
        /// This event was added so the MainForm can tell the Analysis to start analyzing again.
        /// This is nice for longterm trace, because that requires continuous updates.
        /// </summary>
        event EventHandler<AnalysisControllerEventArgs> OnUpdate;

        /// <summary>
        /// Event that is fired when IAnalysisController wants to close.
        /// </summary>
        event EventHandler<AnalysisControllerEventArgs> OnQuit;

        /// <summary>
        /// Event that is fired when IAnalysisController wants to start a long term tracking view.
        /// </summary>
        event EventHandler<AnalysisControllerEventArgs> OnStartLongTermAnalysis;

        /// <summary>
        /// Event that is fired when IAnalysisController wants to tell the form1 something related to multichannel mode of ASE analysis.
        /// </summary>
        event EventHandler<AnalysisEventArgs> OnRequestToForm1;

        /// <summary>
        /// Check that spectrum has no problem of being analyzed.
        /// </summary>
        /// <param name="inputData">Input data set that contains raw traces and updated traces.</param>
        bool IsValidInput(IAnalysisInputDataSet inputData);

        /// <summary>
        /// Initialize settings and property to analyze spectrum.
        /// </summary>
        /// <param name="displayedRange">displayed range that contains x axis range and Y axis range in units.</param>
        void InitializeSettings(DisplayRange? displayedRange);

        /// <summary>
        /// Set the analysis input data that contains raw traces and updated traces to analyze.
        /// </summary>
        /// <param name="inputData">Input data set that contains raw traces and updated traces.</param>
        void SetInputData(IAnalysisInputDataSet inputData);

        /// <summary>
        /// Updates all results with new settings and input data.
        /// </summary>
        IAnalysisResult Update();

        /// <summary>
        /// Updates asynchronously.
        /// </summary>
        void UpdateAsynchronously();

        /// <summary>
        /// Updates current display unit.
        /// </summary>
        /// <param name="xAxisUnit">new X axis unit</param>
        /// <param name="yAxisUnits">new Y axis units</param>
        /// <param name="yAxisUnitOfActiveTrace">Y axis unit of currently active trace</param>
        /// <param name="excitationWavelength">excitation wavelength</param>
        void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength);

        /// <summary>
        /// Get a string for this particular analysis controller and parameter name.
        /// 
        /// Some analysis controllers might want to customize the text depending on whatever
        /// they need to.
        /// </summary>
        /// <param name="parameterName">name of the parameter that should be converted.</param>
        /// <returns>replaced name of parameter</returns>
        string GetParameterName(string parameterName);
    }
}
