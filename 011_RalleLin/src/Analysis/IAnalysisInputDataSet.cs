namespace RalleLin.Analysis
{
    /// <summary>
    /// Analysis input 
    /// 
    /// List the traces that will be used for analysis
    /// All the associated data should be listed here so that an analysis controller has
    /// access to all the relevant data needed to take care of the analysis.
    /// 
    /// A class inheriting from this interface can be created for each controller, in order
    /// to keep the effect of adding new controllers local to those controllers only.
    /// </summary>
    public interface IAnalysisInputDataSet
    {
        /// <summary>
        /// user setting parameter
        /// </summary>
        SoftwareSettings settings { get; set; }

        /// <summary>
        /// device manager to control devices
        /// </summary>
        IDeviceManager DeviceManager { get; set; }

        /// <summary>
        /// spectrum traces that can control user interface
        /// </summary>
        ITraceCollection SpectrumTraces { get; set; }

        /// <summary>
        /// interferogram traces that can control user interface
        /// </summary>
        ITraceCollection InterferogramTraces { get; set; }
        
        /// <summary>
        /// raw interferogram traces that cannot control user interface
        /// </summary>
        ITraceCollection RawInterferogramTraces { get; set; }
        
        /// <summary>
        /// oscilloscope sampling traces that can control user interface
        /// </summary>
        ITraceCollection OscilloscopeSamplingTraces { get; set; }
        
        /// <summary>
        /// raw spectrum traces that cannot control user interface
        /// </summary>
        ITraceCollection RawSpectrumTraces { get; set; }
    }
}
