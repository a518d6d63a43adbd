namespace SelteTia
{
    public static partial class LibraryTrace
    {
        /// <summary>
        /// Copies the spectrum (header, arrays and log) into trace buffer index.
        /// </summary>
        public static unsafe OperationResult CopySpectrumToTraceBuffer(uint index, SpectrumStruct spectrum)
        {
            if (index >= NumberOfTraceBuffers() || null == spectrum)
            {
                return new OperationResult(FTSFlag.ParameterError);
            }
            Module1.CopySpectrum(Module1.FTS_Trace_Get(index), spectrum.Contents());
            return new OperationResult(0);
        }
    }
}
