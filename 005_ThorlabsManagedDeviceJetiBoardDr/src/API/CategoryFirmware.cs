namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    /// <summary>
    /// Top-level command groups of the firmware. The comments state which direction each group
    /// allows.
    /// </summary>
    public enum CategoryFirmware {
        General = 0,
        Parameter = 1, // set or get
        Configure = 2, // set or get
        Control = 3, // set or get
        Calculate = 4, // set or query
        Calibrate = 5, // set or query
        Memory = 6, // set only internal memory
        Measure = 7, // set or get
        Fetch = 8, // query only
        Status = 9, // query only
        Help = 10
    }
}
