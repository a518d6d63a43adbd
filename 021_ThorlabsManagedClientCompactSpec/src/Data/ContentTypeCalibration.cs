/*
 * Kinds of calibration content, numbered from 0.
 */
namespace Thorlabs.ManagedClient.CompactSpectrograph.Data
{
    public enum ContentTypeCalibration
    {
        Fingerprint = 0,

        HighFrequency = 1,

        Neon = 2,
    }
}
