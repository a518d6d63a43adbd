using System;
using System.Linq;
using System.IO;

namespace RalleLin.LongTermTracking
{
    /// <summary>
    /// A long running run that records parameters from new spectra or single values and writes them
    /// to a text stream.
    /// </summary>
    public interface ILongTermTest
    {
        /// <summary>
        /// Called when long-term test is ended
        /// </summary>
        event EventHandler OnLongTermTestFinished;

        /// <summary>
        /// Flag whether the long-term test is running now or not
        /// </summary>
        bool Running { get; set; }

        /// <summary>
        /// Flag whether the tracking reaches the time limitation or not
        /// </summary>
        bool HasReachedDurationLimit { get; }

        /// <summary>
        /// Number of parameter to track
        /// </summary>
        uint ParameterNum { get; }

        /// <summary>
        /// Handle new spectrum arrived event
        /// </summary>
        /// <param name="device">spectrum device instance</param>
        void OnNewSpectrumArrived(ISpectrumDevice device);

        /// <summary>
        /// Handle new single value measured event
        /// </summary>
        /// <param name="device">single value device instance</param>
        void OnNewSingleValueMeasured(ISingleValueDevice device);

        /// <summary>
        /// Gets timing to measure data
        /// </summary>
        /// <returns>timing to measure data</returns>
        ILongTermTestTiming GetMeasurementTiming();

        /// <summary>
        /// Gets tracked parameter value and time
        /// </summary>
        /// <param name="parameterIndex">index of target parameter</param>
        /// <returns>tracked parameter value and time</returns>
        ITimeSeries GetParameter(uint parameterIndex);

        /// <summary>
        /// the directory where stream will be written to
        /// </summary>
        string StreamDirectory { get; }

        /// <summary>
        /// Writes to disk
        /// </summary>
        /// <param name="stream">base stream to get text writer</param>
        /// <param name="options">options for the file to be written on the disk</param>
        void WriteToDisk(TextWriter stream, TextFileOptions options);

        /// <summary>
        /// Update stream from monitor
        /// </summary>
        /// <param name="stream">stream</param>
        /// <param name="monitor">monitor information</param>
        void UpdateOutputStream(TextWriter stream, IParameterMonitor monitor);

        /// <summary>
        /// Clear all data to re-track the parameter.
        /// </summary>
        void ClearData();
    }
}
