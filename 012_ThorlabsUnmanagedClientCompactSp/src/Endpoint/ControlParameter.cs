/*
 * Selector values that the native caller passes as paramSelect to SetSpectrometerParameter; each
 * suffix names which target argument carries the value.
 */
namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;

public enum ControlParameter 
{
    ExposureMs_float = 46,
    HwAve_int = 4,
    ShutterOpen_bool = 51,
    InputHardwareTrigger_bool = 47,
    HwTrigInAveNoWait_bool = -47,
    Gain_float = 19,
    Offset_float = 28,
    HwTrigInSlope_bool = 48,
    HwTrigOutDelayMs_float = 50,

    UseAmplitudeCorrection_bool = -1,
}
