namespace Thorlabs.SpectraData.Binary
{
    /// <summary>
    /// Type of binary data
    /// </summary>
    public enum TypeBinaryData : byte
    {
        /// <summary>8-bit unsigned byte data type</summary>
        NumByte,

        /// <summary>16-bit signed short data type</summary>
        NumShort,

        /// <summary>16-bit unsigned short data type</summary>
        NumUShort
    }
}
