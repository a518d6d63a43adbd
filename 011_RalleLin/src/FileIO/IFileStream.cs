using System;

namespace RalleLin.FileIO
{
    /// <summary>
    /// Interface that provides us file write capabilities
    /// </summary>
    public interface IFileStream : IDisposable
    {
        /// <summary>
        /// Mirrors Stream.Write, which lets tests replace the real file system.
        /// </summary>
        void Write(Byte[] data, Int32 offset, Int32 count);
        void Close();
    }
}
