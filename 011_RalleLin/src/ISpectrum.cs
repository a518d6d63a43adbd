using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleLin
{
    /// <summary>
    /// Axis-unit and calibration contract shared by spectra and trace data. The index functions
    /// take double, so fractional indices address positions between samples.
    /// </summary>
    public interface IDataWithUnitInfo
    {
        Unit xAxisUnit { get; set; }
        Unit yAxisUnit { get; set; }

        /// Exclitation wavelength of the raman laser in nanometers used for the unit conversion
        /// between wavelength and raman shift.
        double ExcitationWavelengthRaman { get; set; }

        double XMin { get; }
        double XMax { get; }

        /// Gets the range of the data along the x-axis.
        XAxisRange GetXAxisRange();

        /// Gets the array index for the passed value on x-axis calibration.
        double GetIndexAtX(double XValue);

        /// Gets the horizontal axis value based on the current x-axis calibration for the passed index.
        double GetXAtIndex(double Index);

        // Gets the vertical axis value based on the current y-axis calibration for the passed value on the x-axis.
        double GetValueAtX(double XValue);

        // Gets the vertical axis value based on the current y-axis calibration for the passed index.
        double GetValueAtIndex(double Index);
    }

    /// <summary>
    /// A single measured data set together with its acquisition metadata. Value holds Length
    /// points, and X and Phi are optional parallel arrays.
    /// </summary>
    public interface ISpectrum: IDataWithUnitInfo
    {
        /// <summary>
        /// This method makes sure that there is a pre-allocated array of values with
        /// an enough number of data points according to length. (Convenience)
        /// </summary>
        void Allocate(uint length, bool addX, bool addPhi);
        /// <summary>
        /// Clone yields an independent instance; use CopyTo to fill an existing destination
        /// instead.
        /// </summary>
        ISpectrum Clone();
        bool Equals(ISpectrum other);
        void Clear();

        SpectrumType Type { get; set; }

        double ReferenceWavelength
        {
            get; // Wavelength, Wavenumber, Raman Shift
            set;
        }

        DisplayView DisplayedInView { get; }

        IList<float> Value { get; } // Y-array
        /// <summary>
        /// When X is empty, point i lies at XMin + i*(XMax-XMin)/(Length-1). For example, 101
        /// points over 1500..1600 nm are spaced 1 nm apart.
        /// </summary>
        IList<float> X { get; } // If empty, X-range is calculated based on starting and ending X values

        /// Read-only array of phase values as delivered by the device.
        /// If no phase data available the collection stays empty.
        /// Note: We derived the term "Phi" from the fact that one of the key
        /// data inside interferograms is the so called "phase" of radiation
        /// and that the greek letter Phi is often used to denote phases in
        /// science literature.
        IList<float> Phi { get; }

        // NumberOfElements of Value array
        uint Length { get; set; }
        uint Capacity { get; set; }

        // Y-Limits
        double YMin { get; set; }
        double YMax { get; set; }

        // X-Limits
        double XMin { get; set; }
        double XMax { get; set; }

        uint AverageNum { get; set; }

        /// <summary>
        /// Counts averages already applied at interferogram level, separately from AverageNum
        /// applied at spectrum level.
        /// </summary>
        uint InterferogramAverageNum { get; set; } // For cascading averages

        bool RollingAverage { get; }

        ValueFormat xValueFormat { get; set; }
        PhiValueFormat phiValueFormat { get; set; }

        string InstrumentSerial { get; set; }
        string InstrumentSeries { get; }
        string SeriesIdentifier { get; set; }
        string SoftwareVersion { get; set; }
        string FirmwareVersion { get; set; }

        // For multi-channel devices
        ushort ChannelIndex { get; set; }

        string InstrumentModel { get; set; }
        string Name { get; set; }
        string Comment { get; set; }
        string InstrumentOperator { get; set; }
        DateTime TimeStamp { get; set; }
        DateTime TimeStampUTC { get; set; }

        SmoothType SmoothApplied { get; } // Smoothing type

        // Environmental Values (in Centigrade (Celsius), hPa and percent) if valid
        // Temperature and RelativeHumidity only valid in OSA devices
        // ExternalXXX if external sensor was present and configured,
        // otherwise, regular sensors were used for acquisition.
        float Temperature { get; set; }
        float Pressure { get; set; }
        float RelativeHumidity { get; set; }

        bool IsTemperatureValueMeasured { get; }
        bool IsPressureValueMeasured { get; }
        bool IsHumidityValueMeasured { get; }

        /// <summary>
        /// Ambient temperature in centigrade, as measured by the external temperature sensor device.
        /// Only valid if anExternal Environment Device is configured and available.
        /// </summary>
        float ExternalTemperature { get; set; }

        /// <summary>
        /// Ambient pressure in hPa, as measured by the external temperature sensor device.
        /// Only valid if anExternal Environment Device is configured and available.
        /// </summary>
        float ExternalPressure { get; set; }

        /// <summary>
        /// Ambient relative humidity in percent, as measured by the external temperature sensor device.
        /// Only valid if anExternal Environment Device is configured and available.
        /// </summary>
        float ExternalRelativeHumidity
        {
            get;
            set;
        }

        /// True, if the detector of this channel was known to be or was suspected
        /// to be saturated in this particular measurement. Else false.
        /// Note: The signal held in this spectrum may or may not be linear still.
        /// For instance, an interferogram may still not have reached the edge of the
        /// detector linearity, despite being marked as saturated. This particularly applies
        /// to interferograms, whose intensity is not constant for different optical positions.
        bool IsSaturated { get; }

        /// True, if the detector of this channel was known to be or was suspected
        /// to be non-linear in this particular measurement. Else false.
        bool IsNonLinear { get; }

        /// Some spectrum types save resolution data.
        double Resolution { get; set; }

        // When stored on disk, all data will be converted to specified 'aTargetADCBitCount' number of bits
        uint ADCBitCount { get; set; }

        // Calculate Y-Limits
        void UpdateYLimits();
        /// <summary>
        /// Recomputes YMin and YMax using only the points inside range, for example the zoomed
        /// region.
        /// </summary>
        void UpdateYLimits(XAxisRange range);

        // Convert both X-Unit and Y-Unit to the given new Unit
        void ConvertTo(Unit newUnit);

        void CopyTo(ISpectrum destination);

        void Save(string fullPathIncludingFilename, SpectrumFileFormat format);
        /// <summary>
        /// This overload saves in the given units without changing the in-memory units of the
        /// spectrum.
        /// </summary>
        void Save(string fullPathIncludingFilename, Unit xAxisUnit, Unit yAxisUnit, SpectrumFileFormat format);
    }
}
