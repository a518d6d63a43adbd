namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Datasets;

///<summary> 
/// mirrors ControllerState of TLCCS_X API SDK
/// fixed length buffer, to pass data to host
///</summary>
public unsafe struct MarshalSpectrometerInfo
{
    public int SpectrometerHandle;
    public int SpectrumLength;
    /// <summary>
    /// Sized one above IdMaxChars, presumably leaving room for a terminating zero.
    /// </summary>
    public fixed byte id[256];
}
