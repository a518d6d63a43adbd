namespace SelteTia
{
    /// <summary>
    /// Bitmask with instrument status flags. 0 indicates OK,
    /// no other values should appear during operation.
    /// </summary>
    public enum OSAInstrumentStatusFlags
    {
        /// <summary>
        /// Only Ok is defined, so other values should be read with the model-specific flag enums.
        /// </summary>
        Ok = 0x00000000
    };
}
