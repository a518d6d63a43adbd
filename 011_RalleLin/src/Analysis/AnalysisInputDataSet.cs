namespace RalleLin.Analysis
{
    /// <summary>
    /// General Analysis input, containing all information an <see cref="IAnalysisController"/> would need to perform
    /// its tasks.
    /// </summary>
    public class AnalysisInputDataSet : IAnalysisInputDataSet
    {
        #region Properties
        #region Data Settings

        /// <summary>
        /// An instance of <see cref="RalleLin.SoftwareSettings" /> containing all user data
        /// </summary>
        public virtual SoftwareSettings settings { get; set; }

        #endregion Data Settings

        #region Data Devices

        /// <summary>
        /// An instance of <see cref="IDeviceManager"/> containing information on the device
        /// </summary>
        public virtual IDeviceManager DeviceManager { get; set; }

        #endregion Data Devices

        #region Data Trace Collections

        /// <summary>
        /// An instance of an <see cref="ITraceCollection"/> containing all the data traces in the spectrum domain
        /// </summary>
        public virtual ITraceCollection SpectrumTraces { get; set; }

        /// <summary>
        /// An instance of an <see cref="ITraceCollection"/> containing all traces used for the spectrum domain
        /// </summary>
        public virtual ITraceCollection InterferogramTraces { get; set; }

        /// <summary>
        /// An instance of an <see cref="ITraceCollection"/> containing all traces used for the raw interferogram domain
        /// </summary>
        public virtual ITraceCollection RawInterferogramTraces { get; set; }

        /// <summary>
        /// An instance of an <see cref="ITraceCollection"/> contiaining all traces used for the oscilloscope sampling domain
        /// </summary>
        public virtual ITraceCollection OscilloscopeSamplingTraces { get; set; }

        /// <summary>
        /// An instance of an <see cref="ITraceCollection"/> containing all traces used for the raw spectrum domain
        /// </summary>
        public virtual ITraceCollection RawSpectrumTraces { get; set; }

        #endregion
        #endregion
    }
}
