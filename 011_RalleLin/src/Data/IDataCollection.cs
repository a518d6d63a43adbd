using System;

namespace RalleLin.Data
{
    /// <summary>
    /// Data collection that is associated with one or more instruments.
    /// </summary>
    public interface IDataCollection : ITraceDataOwner
    {
        /// <summary>
        /// Called when new spectrum arrives
        /// </summary>
        event EventHandler<TraceMeasuredEventArgs> NewSpectrumArrived;

        /// <summary>
        /// Called when new interferogram arrives
        /// </summary>
        event EventHandler<TraceMeasuredEventArgs> NewInterferogramArrived;

        /// <summary>
        /// Called when new raw interferogram arrives
        /// </summary>
        event EventHandler<TraceMeasuredEventArgs> NewRawInterferogramArrived;

        /// <summary>
        /// Called when new oscilloscope sampling arrives
        /// </summary>
        event EventHandler<TraceMeasuredEventArgs> NewOscilloscopeSamplingArrived;

        /// <summary>
        /// Called when new raw spectrum arrives
        /// </summary>
        event EventHandler<TraceMeasuredEventArgs> NewRawSpectrumArrived;

        /// <summary>
        /// Called when new value arrives
        /// </summary>
        event EventHandler<SingleValueMeasuredEventArgs> NewValueMeasured;

        /// <summary>
        /// Retrieves settings from this data collection.
        /// </summary>
        SoftwareSettings Settings { get; }

        //-- data collection for spectrum sensing devices --//

        /// <summary>
        /// Updates last measured trace with given display view
        /// </summary>
        /// <param name="device">device to get last measured data</param>
        /// <param name="channelIndex">index of channel</param>
        /// <param name="view">display view</param>
        uint OnNewMeasurement(ISpectrumDevice device, ushort channelIndex, DisplayView view);
        /// <summary>
        /// Each update method refreshes one trace kind for one channel of a device and matches one
        /// of the arrival events above.
        /// </summary>
        void UpdateInterferogram(ISpectrumDevice device, ushort channelIndex);
        void UpdateRawInterferogram(ISpectrumDevice device, ushort channelIndex);
        void UpdateOscilloscopeSampling(ISpectrumDevice device, ushort channelIndex);
        void UpdateRawSpectrum(ISpectrumDevice device, ushort channelIndex);

        /// <summary>
        /// Background correction is switched per channel but queried per device, so one channel's
        /// state may not show the others.
        /// </summary>
        void EnableBackgroundCorrectionForDevice(ISpectrumDevice device, ushort channelIndex, bool enable);
        bool IsEnabledBackgroundCorrection(ISpectrumDevice device);
        /// <summary>
        /// Unsigned 64 bit count, so long continuous runs do not overflow it.
        /// </summary>
        ulong NumberOfCollectedSpectra(ISpectrumDevice device, ushort channelIndex);

        //-- data collection for single value sensor --//
        /// <summary>
        /// Called when measure new single value
        /// </summary>
        /// <param name="device">single value device</param>
        /// <param name="channelIndex">index of channel</param>
        /// <param name="reading">new reading sensor</param>
        void OnNewValue(ISingleValueDevice device, ushort channelIndex, ISingleValueDeviceReading reading);
        /// <summary>
        /// Shortcut to the interferogram traces without going through GetTracesInView.
        /// </summary>
        ITraceCollection GetInterferogramTraces();

        /// <summary>
        /// Returns last measured trace arrays of ISpectrumDevice instance with given display view
        /// </summary>
        /// <param name="device">device to get last measured data</param>
        /// <param name="channelIndex">index of channel</param>
        /// <param name="view">display view</param>
        TraceDataWithArray GetLastMeasured(ISpectrumDevice device, ushort channelIndex, DisplayView view);
    }
}
