namespace SelteTia
{
    /// <summary>
    /// The low byte appears to give the base model number and higher nibbles the variant. Virtual
    /// models have distinct values, so test exact values rather than masking.
    /// </summary>
    public enum InstrumentModel
    {
        Unknown = 0,
        OSA201 = 1,
        OSA201B = 0x00000011,
        OSA201C = 0x00000021,
        OSA202 = 2,
        OSA202C = 0x00000022,
        OSA203 = 3,
        OSA203B = 0x00000013,
        OSA203C = 0x00000023,
        OSA205 = 5,
        OSA205C = 0x00000025,
        OSA206 = 6,
        OSA206C = 0x00000026,
        OSA207 = 7,
        OSA207C = 0x00000027,
        OSA212C = 0x00000028,
        Redstone302 = 0x00002002,
        Redstone305 = 0x00002005,
        VirtualOSA201 = 0x00000100,
        VirtualOSA201C = 0x00002100,
        VirtualOSA202 = 0x00000200,
        VirtualOSA202C = 0x00002200,
        VirtualOSA203 = 0x00000300,
        VirtualOSA203B = 0x00001300,
        VirtualOSA203C = 0x00002300,
        VirtualOSA205 = 0x00000500,
        VirtualOSA205C = 0x00002500,
        VirtualRedstone302 = 0x00002102,
        VirtualRedstone305 = 0x00002105
    };
}
