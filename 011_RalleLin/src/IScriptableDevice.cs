namespace RalleLin
{
    /// <summary>
    /// Marks a device that scripts can drive.
    /// </summary>
    public interface IScriptableDevice
    {
    }
}
