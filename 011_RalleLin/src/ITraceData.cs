using SelteTia;
using System;

namespace RalleLin
{
    /// <summary>
    /// Data that makes up a particular trace.
    /// </summary>
    public interface ITraceData: IDataWithUnitInfo
    {
        // Deletes all the 'dynamic-data' buffers of the object, i.e. m_Spectrum.value, m_Spectrum.phi, and for those that derive
        // from interferogram, also m_Interferogram.value and m_Interferogram.w_phase. Note that the remainder of the object is not freed
        // which can be proactively released by the caller by calling Clear() alternatively. In other words Free()
        // basically acts like an object _"Destructor"_ whereas Clear() only clears all the data leaving the object state
        // as though it was just created
        void Clear();

        // Set pointers to 0 and release allocated memory without leaving data cleared.
        // Note that these arrays internally are guaranteed to be allocated with 32-alignment.
        void Free();
        bool IsEmpty();
        ITraceData Clone();

        // Returns human-readable description of the type.
        // Note: 'type' should evaluate to one of any of the known ENUMs
        string TypeDescription { get; }

        /// <summary>
        /// Always holds a defined SpectrumType, so a switch over it can rely on known cases.
        /// </summary>
        SpectrumType Type { get; } // Should always contain a valid type upon subsequent calls of switch(Type) {...}

        // Serialized Update option object, which defines the method/device how data of this
        // object is being updated. Client can for instance set this string to default full device sweep.
        // Note clients cannot set a ReadFreeRunData option on a device that doesn't support it.
        string LastRealTimeUpdateOption { get; set; }

        /// <summary>
        /// Starts as "" and not null, so callers can concatenate it without checking.
        /// </summary>
        string ShownLabel // Gets shown label of this data (for instance on the trace), init: ""
        {
            get;
            set;
        } // Sets shown label here converted from CFG string

        bool IsSpectrum();
        bool IsInterferogram();
        bool IsRawSpectrum();
        bool IsRawInterferogram();
        bool IsOscilloscopeSampling();

        // Name of trace (some transform function such as add etc.), init to ""
        string Name { get; set; } // Init string is empty
        string Comment { get; set; } // Init to ""
        /// <summary>
        /// FileName starts as null, unlike Name and Comment, so check it for null before use.
        /// </summary>
        string FileName { get; set; } // Init to null string

        // Timestamp of when data belonging to this object was updated
        DateTime TimeStamp { get; set; }

        // Returns data from existing member 'spectrum' or 'interferogram': x-array & y-array
        Unit GetXAxisUnit();
        Unit GetYAxisUnit();

        // Conversion functions (no-op if no current raw data was acquired)
        // The implementation of this interface guarantees that this data object current m_Spectrum.type or
        // m_Interferogram.type will not change; however if the data leaves the conversion to such type then it
        // is up to the client to make sure that the object integrity is maintained, for instance when
        // requesting conversion to electo-power the flags ePowerCalibrated, ePowerCalibratedRelativeOnly must hold
        void ConvertXAxisDataTo(Unit newUnit); // Convert current data to a new unit. If the same as current then returns w/o action
        void ConvertYAxisDataTo(Unit newUnit);

        /// Convenience method, convert current data to the given new scaling and scaling mode
        void ConvertYAxisDataTo(AxisScaling scaling, AxisPowerMode powerMode);

        /// <summary>
        /// Applies both conversions in one call.
        /// </summary>
        void ConvertUnits(Unit xAxisUnit, AxisScaling yAxisScaling, AxisPowerMode yAxisPowerMode);

        // This function is used when loading file data which cannot be directly interpreted, instead mode set to new unit
        // For instance Amplitude unit could be interpreted as Absolute Power if led signal data in this 'data' trace
        // contains calibration floats.
        // Call this function when we want Calibration Mode X1 spectrum to show as X2 spectrum (i.e. spectrum
        // recorded in vacuum now shown in air)
        void ReinterpretXAxisUnit(Unit newUnit);
        // Sample use: Treat led signal as Absolute Power unit again vs calibrated power
        // That role is performed by acquired final led signal for a spectrum
        void ReinterpretYAxisUnit(Unit newUnit);

        // This the method used to convert from any type of input 'data' member (Interferogram, Grating, etc.)
        // it returns the converted data; as opposed to ConvertTo method that actually sets the object
        // into the proper physical unit
        ISpectrum GetSpectrum();

        ISpectrum GetDisplayedSpectrum(); // The currently shown spectrum based on all settings (averages, etc.)
        /// <summary>
        /// Call this after changing averaging or other settings so that GetDisplayedSpectrum
        /// reflects them.
        /// </summary>
        void UpdateDisplayedData(); // Update the displayed spectrum based on all settings (averages, etc.)

        event EventHandler<RalleLin.FileIO.FileIOProgressEventArgs> FileWriteProgress;
        event EventHandler<RalleLin.FileIO.FileIOProgressEventArgs> FileReadProgress;

        // Saves the available interferogram based on the requested format. Use .GetTypeDescription() method to query
        // the type of the saved Interferogram. Saves the included metadata if possible in the respective file format
        // to support restoration of the metadata on the next Load() if the file type supports it.
        void SaveToFile(string fileName, SpectrumFileFormat format);
        /// <summary>
        /// Completes in the background. Progress is reported through FileWriteProgress.
        /// </summary>
        void SaveToFileAsynchronously(string fileName, SpectrumFileFormat format, AsynchronousFileIOData asynchMetaData);
    }
}
