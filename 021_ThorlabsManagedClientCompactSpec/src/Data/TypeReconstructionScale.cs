/*
 * X-axis scale codes; bit 0x20 is set for wavelength scales and bit 0x40 for chart scales.
 */
namespace Thorlabs.ManagedClient.CompactSpectrograph.Data
{
    public enum TypeReconstructionScale
    {
        WavenumberSensor = 0,
        WavelengthSensor = 0x20,
        WavenumberChart = 0x40,
        WavelengthChart = 0x60,
    }
}
