using System;
using System.Windows.Forms;
using SelteTia;

namespace RalleLin.Devices
{
    /// <summary>
    /// receive data and error from device specific data update controller
    /// </summary>
    public interface IDataUpdateController
    {
        /// <summary> 
        /// Event: fires whenever interferograms come through
        /// </summary>
        event EventHandler<DataUpdateEventArgs> InterferogramsUpdated;

        /// <summary>
        /// Event: fires whenever spectra come through. 
        /// </summary>
        event EventHandler<DataUpdateEventArgs> SpectraUpdated;

        /// <summary>
        /// Event: fires whenever raw (i.e. unscaled, uncorrected, non-normalized) interferograms come through. 
        /// </summary>
        event EventHandler<DataUpdateEventArgs> RawInterferogramsUpdated;

        /// <summary>
        /// Event: fires whenever oscilloscope samplings come through. 
        /// </summary>
        event EventHandler<DataUpdateEventArgs> OscilloscopeSamplingsUpdated;

        /// <summary>
        /// Event: fires whenever raw (i.e. unscaled, uncorrected, non-normalized) spectra come through. 
        /// </summary>
        event EventHandler<DataUpdateEventArgs> RawSpectraUpdated;

        /// <summary> 
        /// Fires when a noncorrectable error, fatal and requiring user intervention, has occurred while acquiring interferogram/spectrum data indicating that we've had to
        /// abort the in-process acquisition.
        /// </summary>
        event EventHandler<DeviceExceptionEventArgs> FatalAcquisitionError;

        /// <summary> 
        /// Fires when a correctable error, transitory and not requiring user intervention, has occurred while acquiring interferogram/spectrum data.
        /// </summary>
        event EventHandler<DeviceExceptionEventArgs> TemporaryAcquisitionError;

    }
}
