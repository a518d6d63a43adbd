/*
 * Declares debug switches that combine as bit flags, and the user experience levels.
 */
using System;

namespace RalleLin.Settings
{
    /// <summary>
    /// Each member is a distinct power of two, so switches combine with | and can be tested with
    /// HasFlag. For example, RawInterferogramEnabled | DCOffsetEnabled is 9. The value 0, meaning
    /// no switch is set, has no name.
    /// </summary>
    [Flags]
    public enum DebugLevel
    {
        RawInterferogramEnabled = 1,
        RawSpectrumEnabled = 2,
        ResampleReferenceEnabled = 4,
        DCOffsetEnabled = 8,
        OnlyRawEnabled = 16,
        SkipPiezoEnabled = 32,
        DontThrowAwayStageErrorsEnabled = 64,
        ServiceModeEnabled = 128,
        AutoGainLoggingEnabled = 256,
        DCOffsetTemperatureCompensatedEnabled = 512,
        KeepSaturatedEnabled = 1024,
        DisableAutoOffsetEnabled = 2048,
        AutoFilterLoggingEnabled = 4096
    }

    public enum UserExperienceLevel
    {
        Basic = 0,
        Advanced = 2,
        Service = 4,
        /// <summary>
        /// Basic is 0, so an unset field holds Basic, not NotDefined (-1).
        /// </summary>
        NotDefined = -1
    }
}
