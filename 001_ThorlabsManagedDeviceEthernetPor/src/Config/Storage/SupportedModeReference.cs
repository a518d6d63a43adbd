/*
 * Maps each operating mode to the TCP port that ConnectSettings validation expects for it.
 */
using System;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

public static class SupportedModeReference {
    internal const int PortTcp_Jeti = 2101; // Berry Spec

    /// <summary>
    /// Only Jeti has a port; Default and Shutter yield 0.
    /// </summary>
    public static readonly
        Func<SupportedMode, int>
        PortTcpByMode =
              (mode)
            => mode switch {
                SupportedMode.Jeti => PortTcp_Jeti,
                _ => 0
           };
} // static class SupportedModeReference
