namespace SelteTia
{
    /// <summary>
    /// View of one of the library's trace buffers (0 to LibraryTrace.NumberOfTraceBuffers() - 1).
    /// The buffer belongs to the library and stays when this view is disposed.
    /// </summary>
    public unsafe class TraceSpectrumStruct : SpectrumStruct
    {
        public TraceSpectrumStruct(uint traceIndex)
            : base(Module1.FTS_Trace_Get(traceIndex))
        {
        }
    }
}
