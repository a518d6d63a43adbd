/*
 * Contract for a system settings panel. It exposes the operator name, the Raman excitation
 * wavelength in nanometres, an Ethernet address, the device sleep time in minutes, four behaviour
 * switches, sleep timer visibility and the user experience level.
 */
using global::System;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Runtime.Versioning;
using global::RalleLin.Settings;
using global::FTSGUI;


namespace FTSGUI
{
    internal interface ISystemSettingsPanel
    {
        string OperatorName { get; set; }

        double ExcitationWavelengthRaman_nm { get; set; }

        string EthernetAddress { get; set; }

        uint DeviceSleepTime_Minutes { get; set; }

        /// <summary>
        /// Each boolean accessor is marshalled as a one-byte value (U1), for both get and set.
        /// </summary>
        bool IgnoreAimingBeamStatus
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        bool ClearDataOnDeviceModeChange
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        bool IgnoreInterferogramTraceUpdateForPowerDown
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        bool OscilloscopeMasterSwitchEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        /// <summary>
        /// Write-only: callers can show or hide the sleep timer through this property but cannot
        /// read its state back.
        /// </summary>
        bool InstrumentSleepTimerVisible
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        UserExperienceLevel UserExpLevel { get; set; }
    }
}
