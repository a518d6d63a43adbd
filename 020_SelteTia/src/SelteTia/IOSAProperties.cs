/*
 * Describes a whole instrument: air readings, serial and firmware, which air sensors exist,
 * reference wavelength sampling, aiming beam state, and the properties of each channel.
 */
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface IOSAProperties
    {
        float Temperature { get; set; }
        float Pressure { get; set; }
        float Humidity { get; set; }

        string GetSerial();
        string GetFirmwareVersion();
        [return:MarshalAs(UnmanagedType.U1)]
        bool HasPressureSensor();
        [return: MarshalAs(UnmanagedType.U1)]
        bool HasTemperatureSensor();
        [return: MarshalAs(UnmanagedType.U1)]
        bool HasHumiditySensor();
        /// <summary>
        /// Checks any AirMeasurementFlags value, where the three methods above each check one fixed
        /// sensor.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool HasSensor(AirMeasurementFlags flag);

        double ReferenceWavelength { get; }
        float SamplesPerReferenceWavel { get; }

        [return: MarshalAs(UnmanagedType.U1)]
        bool HasBlockingAimingBeam();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsBlockingAimingBeamOn();

        /// <summary>
        /// Holds one IOSAChannelProperties per channel in an array.
        /// </summary>
        IOSAChannelProperties[] ChannelProperties { get; }
    }
}
