namespace RalleLin
{
    /// <summary>
    /// Should be implemented in those devices where GetStitchedIndex() doesn't return 0x8000 because the firmware might return garbarge otherwise
    /// </summary>
    public interface IDeviceWithStitchedChannel
    {
        /// <summary>
        /// Returns the index of the stitched channel for devices that provide it.
        /// </summary>
        ushort GetStitchedChannelIndex();
    }
}
