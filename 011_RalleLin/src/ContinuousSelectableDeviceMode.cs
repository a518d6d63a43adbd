namespace RalleLin
{
    /// <summary>
    /// A device mode that is set to any value between its minimum and its maximum.
    /// </summary>
    public interface ContinuousSelectableDeviceMode : SelectableDeviceMode<double>
    {
    }
}
