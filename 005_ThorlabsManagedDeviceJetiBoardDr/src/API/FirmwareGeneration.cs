namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    /// <summary>
    /// Ordered firmware levels. Each higher value adds the features noted on the line.
    /// </summary>
    public enum FirmwareGeneration {
        Initial = 0, // '0' => tint, xxx, polystep, filter, msec
        FirstRelease = 1, // '1' => not exists: (post slitwidth)
        Add13and14 = 2, // '2' => not exists: (post instrumental Function correction) with Filter <=(USB direct) ; '3' => support of HW-Control-Led
        HwControlLED = 3
    }
}
