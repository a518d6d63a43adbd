namespace SelteTia
{
    /// <summary>
    /// An asynchronous read into the trace buffers; NumberOfTracesRead tells how many of them
    /// hold spectra of the file once it is done.
    /// </summary>
    public class AsynchronousFileReadData : AsynchronousFileIOData
    {
        public AsynchronousFileReadData(uint identifier, DotNetFileIOProgressCallback callback)
            : base(identifier)
        {
            SetCallback(callback);
        }

        public uint NumberOfTracesRead { get; internal set; }
    }
}
