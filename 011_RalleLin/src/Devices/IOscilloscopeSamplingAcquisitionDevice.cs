namespace RalleLin.Devices
{
    /// <summary>
    /// Interface that should be implemented by any OSA device that allows for oscilloscope-sampling
    /// data acquisition, which allows us to sample its photo-diode raw-data at a composite rate that is
    /// higher than the value supported by the device/firmware.
    /// </summary>
    public interface IOscilloscopeSamplingAcquisitionDevice
    {
        /// <summary>
        /// Oscilloscope sampling has its own start calls, separate from spectrum acquisition.
        /// </summary>
        int StartSingleOscilloscopeSamplingAcquisition();
        int StartContinuousOscilloscopeSamplingAcquisition();
        /// <summary>
        /// Index into OscilloscopeTriggerEdges, which holds the edge names shown to the user.
        /// </summary>
        ushort OscilloscopeTriggerEdge { get; set; }
        string[] OscilloscopeTriggerEdges { get; }
        /// <summary>
        /// Alignment mode is switched on and off explicitly and can be queried with
        /// IsAlignmentModeOn.
        /// </summary>
        void TurnOnAlignmentMode();
        bool IsAlignmentModeOn();
        void TurnOffAlignmentMode();
    }
}
