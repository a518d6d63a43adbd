namespace RalleLin
{
    /// <summary>
    /// Device mode whose value can be selected within a range.
    /// </summary>
    public interface SelectableDeviceMode<T>
    {
        /// <summary>
        /// When Enabled is false, setting a value may have no effect.
        /// </summary>
        bool Enabled { get; }
        T MinimumValue();
        T MaximumValue();
        T CurrentValue();
        void Set(T value);
        /// <summary>
        /// SetAsync returns before the device has the new value.
        /// </summary>
        void SetAsync(T value);
    }
}
