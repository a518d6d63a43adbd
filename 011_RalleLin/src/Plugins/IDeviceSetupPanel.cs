namespace RalleLin.Plugins
{
    /// <summary>
    /// Settings panel for one spectrum device. Give it the device and the user settings through the
    /// Register methods before calling Update or ApplySettings, which work on those objects. With
    /// ReadOnly set, the panel only displays.
    /// </summary>
    public interface IDeviceSetupPanel
    {
        /// <summary>
        /// Sets the reference of the current device to this object.
        /// </summary>
        /// <param name="device">Device based on the 'Interface' interface</param>
        void RegisterDevice(ISpectrumDevice device);

        /// <summary>
        /// Sets the reference to the top-level user settings.
        /// </summary>
        /// <param name="settings">User settings object.</param>
        void RegisterUserSettings(SoftwareSettings settings);

        /// <summary>
        /// Returns whether the setting interface should be a read-only display, which does not allow editing
        /// </summary>
        bool ReadOnly { get; set; }

        /// <summary>
        /// Updates the display according to the device information.
        /// </summary>
        void Update();

        /// <summary>
        /// Override this method if the plugin has settings that need to applied to the device before analysis is started.
        /// </summary>
        void ApplySettings();

        /// <summary>
        /// This method is called when the user level should be changed, to switch visible settings.
        /// </summary>
        void ToggleUserXPLevel();

        /// <summary>
        /// Specifies wether the 'Scope' button of the oscilloscope quck access should be visible or not.
        /// </summary>
        bool OscilloscopeMasterSwitchEnabled { get; set; }

    }
}
