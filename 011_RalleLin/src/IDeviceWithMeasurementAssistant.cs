namespace RalleLin
{
    /// <summary>
    /// Marks a device that the measurement assistants can drive.
    /// </summary>
    public interface IDeviceWithMeasurementAssistant
    {
    }
}
