using RalleLin;
using RalleLin.Data;
using RalleLin.Plugins;
using RalleLin.TraceMath;
using System;
using System.Drawing;
namespace RalleLin
{
    /// <summary>
    /// A displayed trace. data holds the raw device data and Spectrum holds the converted,
    /// displayed form.
    /// </summary>
    public interface ITrace
    {
        // Event fires when data or visibility of trace has changed
        event EventHandler OnVisibilityChange;

        // Data always contains the latest read from device measurement data, never the transformed data
        // Use Spectrum instead
        ITraceData data { get; set; }

        // Last err message
        string LastErrorMessage { get; set; }

        // If this trace is not the current trace, this property specifies
        // at which index (one out of MaximumCapacity) this trace is designated for
        int DesignatedIndex { get; set; }

        // This property is used to quickly query the index of the trace
        // within its TraceCollection owner. If no owner is set then the value is -1,
        int Index { get; }     

        // This property is used to query the time of the last update of the trace
        DateTime LastUpdated { get; set; }

        // In which display view currently displayed
        DisplayView DisplayedInView { get; }

        // The TraceCollection object to which this trace currently belongs to
        ITraceCollection Owner { get; set; }

        // If false then even if there is data in this trace this data will
        // not be displayed on the screen
        bool Show { get; set; }

        // The color to use when displaying the trace
        System.Drawing.Color Color { get; set; }

        // The axis to which this trace refers to
        PlotAxis Axis { get; set; }

        // Serialize transform operation
        string GetUpdateOptionString();

        // Deserialize transform operation, using the passed IDeviceManagerWithPlugins instance
        // to serialize units and other information such as wavelength ranges
        void SetUpdateOptionString(string value, IDeviceManagerWithPlugins deviceManager);

        // This property determines if the trace is WRITE, AVERAGE, REALTIME OR FIXED
        Source UpdateSource { get; set; }

        bool IsWrite();
        /// <summary>
        /// A trace that is fixed is never changed by automatic updates, but Clear still empties it.
        /// </summary>
        bool IsFix(); // If this trace is in fixed mode then it is not affected by any automatic updates

        // Set to fix, clear will not stop updating
        void SetToFix();

        // Set come current spectrum to this trace and stop with updating
        void SetToWrite(string instrumentSerial, ushort channelIndex, string channelIdentifier, string wavelengthRange);

        // Use this method to write the result of update from source type to the trace
        void SetToWriteFromUpdateSource();

        // Set to accept all traces of current measurements as average
        void SetToAverage(uint numberOfAverages, bool autoFix,
                                    String instrumentSerial, ushort channelIndex, string channelIdentifier, string wavelengthRange);

        // 'option' contains the exact details on what to do with the result
        void SetToUpdateFromDevice(IOperationWithDataFromDevice option);
        void SetNewUpdateOption(IOperation option);

        string Name { get; set; }
        string Comment { get; set; }
        /// <summary>
        /// True while the trace holds no valid data. Check it before reading Spectrum.
        /// </summary>
        bool Empty { get; } // True if no data is valid (is not initialized yet)
        bool IsFunction { get; }

        SpectrumType TypeOfSpectrum { get; }
        TraceType TypeOfTrace { get; }

        // This property does implicit conversion/interpretation based on type. 'data' property on the other side
        // preserves the original form of a trace. However, directory write however traces are stored
        // in a platform independent format, meaning no conversion/interpretation to any physical unit takes place.
        ISpectrum Spectrum { get; set; }

        Unit DisplayedXAxisUnit();
        Unit DisplayedYAxisUnit();

        /// <summary>
        /// Clears even fixed traces. needUserConfirmation decides whether the user is asked first.
        /// </summary>
        void Clear(bool needUserConfirmation); // Clear data irregardless of trace being fixed

        void SaveToFile(string fileNameAndPath, SpectrumFileFormat fileFormat);
        void SaveToFile(string fileNameAndPath, SpectrumFileFormat fileFormat, TextFileOptions optionsForSavingTextFile);
    }
}
