/*
 * Per-channel acquisition settings for gain, offset, wavenumber range, averaging and two smoothing
 * setups, which can be set either by one Set call or property by property.
 */
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface IChannelAcquisitionSettings
    {
        bool AutomaticGain
        {
            // U1 marshals the bool as one byte; every bool accessor in this interface carries the
            // same marshalling.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }
        int CurrentGainIndex { get; set; }
        int CurrentSignalOffset { get; set; }
        double CurrentDCSignal { get; }
        bool DCSignalIsUpToDate
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        double GetNextGainLevel();

        float MinimumWavenumber { get; set; }
        float MaximumWavenumber { get; set; }

        int AverageSpecNum { get; set; }
        bool RollingAverage
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        void SetSpectrumSmoothing(int sSmoothingType, int param1, int param2);
        int SpectrumSmoothType { get; set; }
        int SpectrumSmoothParameter0 { get; set; }
        int SpectrumSmoothParameter1 { get; set; }

        /// <summary>
        /// Takes ushort arguments, while the matching properties and SetSpectrumSmoothing use int,
        /// so callers must convert, and values below 0 or above 65535 do not fit.
        /// </summary>
        void SetInterferogramSmoothing(ushort sSmoothingType, ushort param1, ushort param2);
        int InterferogramSmoothType { get; set; }
        int InterferogramSmoothParameter0 { get; set; }
        int InterferogramSmoothParameter1 { get; set; }

        void SetToDefault();
    }
}
