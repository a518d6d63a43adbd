using System;

namespace RalleLin.Devices
{
    /// <summary>
    /// 
    /// Acquisition of Data with an AcquisitionDevice
    /// 
    /// Starting any acquisition may impose a change to the state of the instrument,
    /// since it may be turned on and off again automatically.
    ///
    /// </summary>
    public interface IAcquisitionDevice
    {
        /// <summary>
        /// Temporary errors allow acquisition to go on; fatal ones abort it.
        /// </summary>
        event EventHandler<DeviceExceptionEventArgs> OnTemporaryAcquisitionError;
        event EventHandler<DeviceExceptionEventArgs> OnFatalAcquisitionError;

        /// <summary>
        /// Start and cancel return an int status rather than throwing.
        /// </summary>
        int StartSingleAcquisition();
        int StartContinuousAcquisition();
        int CancelAcquisition();
        bool IsRunningAcquisition();
        bool IsRunningSingleAcquisition();
        bool IsRunningContinuousAcquisition();
        /// <summary>
        /// Progress and expected time are doubles; the interface does not fix their scale or unit.
        /// </summary>
        double GetAcquisitionProgress();
        double GetExpectedAcquisitionTime();
        string GetSeriesIdentifier();
    }
}
