namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    /// <summary>
    /// The numeric gaps are deliberate. The text variants and RAW sit at offsets from the base
    /// commands.
    /// </summary>
    public enum MeasureCommand {
        BATT = 0,
        DARK = 1,
        FLIC = 2,
        LIGHT = 3,
        REFE = 4,
        TEMPE = 5,
        TIADAPT = 6,
        DARKtext = 11,// execution without any results in spectra buffer
        LIGHTtext = 13,// execution without any results in spectra buffer
        RAW = 23 // last measured spectra for connection with SpectraSuite/Irradiance from JAZ/MayaPRO
    }
}
