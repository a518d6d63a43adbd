namespace SelteTia
{
    /// <summary>
    /// Instructs the file write function how to write the phase or imaginary arrays
    /// </summary>
    public enum PhiDataFormat
    {
        /// <summary>
        /// None writes no phase or imaginary array.
        /// </summary>
        None = 0,
        PhaseArray = 1,
        ImaginaryArray = 2
    };
}
