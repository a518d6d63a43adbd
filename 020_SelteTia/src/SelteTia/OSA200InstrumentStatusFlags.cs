namespace SelteTia
{
    /// <summary>
    /// Bitmask with instrument status flags. 0 indicates OK,
    /// no other values should appear during operation.
    /// </summary>
    public enum OSA200InstrumentStatusFlags
    {
        /// <summary>
        /// A bitmask, so several faults can be set at once. Test bits with a mask rather than
        /// equality.
        /// </summary>
        Ok = 0x00000000,
        VSError = 0x00000001,
        ReferenceLow = 0x00000002,
        ReferenceHigh = 0x00000004,
        ReferenceWarmingUp = 0x00000008,
        ReferenceError = 0x00000010,
        BiasError = 0x00000020,
        DCServoOverload = 0x00000040,
        DetectorTemperatureOverload = 0x00000080,
        MotorTimeout = 0x00000100,
        USBTransferError = 0x00000200,
        MotorEndpointError = 0x00000400,
        /// <summary>
        /// Set while the aiming beam is on, even though the summary says only Ok is expected.
        /// </summary>
        AimingBeamOn = 0x00000800,
        DataError = 0x00010000
    };
}
