namespace SelteTia
{
    /// <summary>
    /// Bitmask with instrument status flags. 0 indicates OK,
    /// no other values should appear during operation.
    /// </summary>
    public enum OSA300StageStatusFlags
    {
        /// <summary>
        /// A bitmask. PowerOn marks state rather than an error.
        /// </summary>
        Ok = 0x00000000,
        StageVSError = 0x00000001,
        QuadratureSignalError = 0x00000002,
        QuadratureCounterOverload = 0x00000004,
        ControlErrorThreshold = 0x00000008,
        PosRefIndexNotDetected = 0x00000010,
        PowerOn = 0x00000020,
    };
}
