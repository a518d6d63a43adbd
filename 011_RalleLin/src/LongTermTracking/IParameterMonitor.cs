using System;
using System.Collections.Generic;
using RalleLin.LongTermTracking.Parameters;
using RalleLin.Analysis;

namespace RalleLin.LongTermTracking
{
    /// <summary>
    /// Collects a long-term trend for chosen parameters. Setup picks what is tracked from
    /// GetPossibleParameters; GetMonitoredParameters stays empty until Setup has been called.
    /// </summary>
    public interface IParameterMonitor
    {
        event EventHandler OnUpdatedMonitor;
        event EventHandler UnitChanged;

        LongTermTimingManager MeasurementTiming { get; }
        void SetLongTermTimingMaster(LongTermTimingManager master);

        void ClearData();
        /// <summary>
        /// Return a list of parameters which can be monitored with this IParameterMonitor type.
        /// </summary>
        /// <returns>Array of all possible parameters names.</returns>
        ParameterIdentifyer[] GetPossibleParameters();
        LinkedList<ParameterIdentifyer> GetPossibleParameterList();

        /// <summary>
        /// Return a list of the currently monitored parameters. Will be empty right after initialization.
        /// </summary>
        /// <returns>Array of all currently monitored parameters names</returns>
        ParameterIdentifyer[] GetMonitoredParameters();

        /// <summary>
        /// Sets which parameters should be monitored in the long term trend.
        /// </summary>
        /// <param name="parameters">All parameters which should be monitored</param>
        /// <param name="sourceDescription">Explanation where the data originated from.</param>
        void Setup(ParameterIdentifyer[] parameters, string sourceDescription);

        TimeSeriesGroup CollectedData { get; }
        ITimeSeries[] GetTimeSeriesData();
        /// <summary>
        /// Add a new point into the trend.
        /// </summary>
        /// <param name="analysisResult">Current analysis result of the hardware, or an object representing the calculation of a mathematical parameter.</param>
        void Update(IAnalysisController analysisResult);
        /// <summary>
        /// Second way to add a point: take it straight from a device instead of from an analysis
        /// result or a math parameter.
        /// </summary>
        void Update(IDevice device);
    }
}
