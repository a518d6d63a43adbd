namespace RalleLin.Devices
{
    /// <summary>
    /// Values are passed in events, so listeners must allow for calls that are not started by the
    /// user or that arrive from another thread.
    /// </summary>
    public enum DeviceSetupEventType
    {
        /// <summary>
        /// Fires when a device starts to setup for uncommon environmental conditions
        /// It can happen spontaneously.
        /// </summary>
        AutoSetup = 0,

        /// <summary>
        /// Fires when a device finishes instrument maintenance with internal reference source 
        /// This can happen spontaneously
        /// </summary>
        InternalAlignment = 1,

        /// <summary>
        /// Fires when a device finishes instrument maintenance with external reference source 
        /// This event may be called by a thread
        /// </summary>
        ExternalAlignment = 2,

        /// <summary>
        /// Fires when a device installation starts or ends while the device is being connected
        /// </summary>
        StartupConnecting = 3,

        /// <summary>
        /// Carries an information message of a device installation
        /// </summary>
        INFORMATION_MESSAGE = 4
    }
}
