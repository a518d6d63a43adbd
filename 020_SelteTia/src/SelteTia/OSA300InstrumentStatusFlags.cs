namespace SelteTia
{
    /// <summary>
    /// Bitmask with instrument status flags. 0 indicates OK,
    /// no other values should appear during operation.
    /// </summary>
    public enum OSA300InstrumentStatusFlags
    {
        /// <summary>
        /// The values are not in bit order. DataError sits above the two detector signal-limit
        /// bits, so compare by value, not by position.
        /// </summary>
        Ok = 0x00000000,
        VSError = 0x00000001,
        ReferenceOff = 0x00000002,
        ReferenceWarmingUp = 0x00000008,
        ReferenceAccuracy = 0x00000010,
        ShutterInMotion = 0x00000020,
        ShutterError = 0x00000040,
        MotorError = 0x00000100,
        I2CEnvironmentError = 0x00000200,
        DACErrorSPIBus0 = 0x00000800,
        DACErrorSPIBus1 = 0x00001000,
        TriggerRecieved = 0x00002000,
        DataError = 0x00010000,
        DetectorSignalLimitX1X3 = 0x00004000,
        DetectorSignalLimitX4X6 = 0x00008000,
        /// <summary>
        /// The TBD bits have no meaning assigned yet.
        /// </summary>
        TBD1 = 0x00000004,
        TBD2 = 0x00000080,
        TBD3 = 0x00000400
    };
}
