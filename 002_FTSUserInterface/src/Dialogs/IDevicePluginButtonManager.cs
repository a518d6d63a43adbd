using RalleLin.Plugins;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Interface designed to support FTS cockpit controls to use.
    /// This is used in the DeviceActionSelectorDialog
    /// </summary>
    public interface IDevicePluginButtonManager
    {
        /// <summary>
        /// Button state for the instrument series in use.
        /// </summary>
        ButtonState GetButtonStateFromGivenInstrumentSeriesIdentifier();
    }
}
