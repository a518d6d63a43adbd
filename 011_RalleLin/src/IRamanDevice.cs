/*
 * Exposes the read-only excitation wavelength of a Raman device.
 */
namespace RalleLin
{
    public interface IRamanDevice
    {
        double ExcitationWavelength { get; }
    }
}
