namespace SelteTia
{
    /// <summary>
    /// Kind of status carried by an acquisition callback.
    /// </summary>
    public enum StatusType
    {
        Inactive = 0,
        Active = 1,
    }
}
