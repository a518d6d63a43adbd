namespace SelteTia
{
    /// <summary>
    /// Text message from the library; message holds length single-byte characters.
    /// </summary>
    public unsafe delegate void StringCallback(sbyte* message, uint length);
}
