/*
 * Holds instrument-wide acquisition settings: the interval, which air properties to measure, the
 * oscilloscope trigger edge, optical path difference bounds and the processing choices for
 * apodization, zero filling and phase correction.
 */
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface IDeviceAcquisitionSettings
    {
        int AcquisitionInterval { get; set; }
        bool MeasureTemperature { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        bool MeasurePressure { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        bool MeasureHumidity { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        /// <summary>
        /// Gives a flag-based counterpart to the three bool properties; add selects whether the
        /// given flag is set or cleared.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsMeasuringAirProperty(AirMeasurementFlags flag);
        void SetAirMeasurementFlag([MarshalAs(UnmanagedType.U1)]bool add, AirMeasurementFlags flag);

        ushort OscilloscopeTriggerEdge { get; set; }
        double MinimumOpticalPathDifference { get; set; }
        double MaximumOpticalPathDifference { get; set; }

        /// <summary>
        /// These three are plain ints, so the type does not restrict them to any set of codes.
        /// </summary>
        int Apodization { get; set; }
        int ZeroFillFactor { get; set; }
        int PhaseCorrectionType { get; set; }
    }
}
