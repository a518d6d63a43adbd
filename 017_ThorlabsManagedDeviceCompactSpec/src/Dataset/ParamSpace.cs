namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

/// <summary>
/// Storage spaces for calibration parameters: factory defaults, custom, or local to the host.
/// </summary>
public enum ParamSpace
{
    Factory,
    Custom,
    Local,

    // Names under which the client core reads the same spaces

    /// <summary>Factory defaults (same as Factory)</summary>
    kLevelFactory = Factory,

    /// <summary>Custom set (same as Custom)</summary>
    kLevelCustom = Custom,

    /// <summary>The set active in this session, held on the host (same as Local)</summary>
    kLevelActive = Local,
}
