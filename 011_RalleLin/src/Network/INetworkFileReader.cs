using System;

namespace RalleLin.Network
{
    /// <summary>
    /// Used to read files from the network in a semi file-like fashion (URLS can't be uses as files in filesystem functions)
    /// More like a stream, but also guarding against bad connections and  file-size. Allows a UI overlay for the loading.
    /// </summary>
    public interface INetworkFileReader: IDisposable
    {
        Uri    URL { get; set; }
        long   GetFileSize_Bytes();
        /// <summary>
        /// The size is a long, but Read takes and returns int counts, so a large file needs several
        /// reads.
        /// </summary>
        int    Read(Byte[] destinationBuffer, int maxBytes);
    }
}
