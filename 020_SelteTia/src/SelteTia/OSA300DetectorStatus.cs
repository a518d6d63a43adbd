/*
 * Detector status bits, each a distinct power of two so they combine with OR, and 0 means Ok.
 */
namespace SelteTia
{
    public enum OSA300DetectorStatus
    {
        /// <summary>
        /// Without [Flags], ToString on a combination such as BiasOverload | FilterActivated prints
        /// 17, not the names.
        /// </summary>
        Ok = 0x00000000,
        BiasOverload = 0x00000001,
        PDTempOverload = 0x00000002,
        DACError = 0x00000004,
        AttenuatorMoving = 0x00000008,
        FilterActivated = 0x00000010
    };
}
