namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    /// <summary>
    /// Single-byte replies of the board to a command.
    /// </summary>
    public enum ResponseError : byte {
        /// <summary>Command accepted</summary>
        ACK = 0x06
    }
}
