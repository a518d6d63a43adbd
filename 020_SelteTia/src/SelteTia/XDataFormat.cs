namespace SelteTia
{
    /// <summary>
    /// Form of the x axis of a spectrum: minimum and maximum only, or one float per point.
    /// </summary>
    public enum XDataFormat : byte
    {
        MINMAX_TYPE = 0,
        FLOAT_TYPE = 1,
    }
}
