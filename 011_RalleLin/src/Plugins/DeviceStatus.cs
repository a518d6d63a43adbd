namespace RalleLin.Plugins
{
    /// <summary>
    /// Idle to Armed each add one low bit to 0x1000, and VSError to ReferenceError each add one low
    /// bit to 0x10000.
    /// </summary>
    public enum DeviceStatus
    {
        None = 0,
        Idle = 0x1001,
        Triggered = 0x1002,
        Transferring = 0x1004,
        Armed = 0x1008,


        VSError = 0x10001,

        ReferenceLow = 0x10002,
        ReferenceHigh = 0x10004,
        ReferenceWarmingUp = 0x10008,
        ReferenceError = 0x10010,

        // Connection states of plugin devices, one low bit each added to 0x100000.
        Offline = 0x100001,
        Initialised = 0x100002,
        Opened = 0x100004,
        Locked = 0x100008,

        DataError = 0x10000000
    }
}
