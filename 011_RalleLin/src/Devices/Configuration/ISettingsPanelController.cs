/*
 * Controller that builds the settings user interface and applies the settings, returning a string
 * from the apply step.
 */
namespace RalleLin.Devices.Configuration
{
    public interface ISettingsPanelController
    {
        void SetupUserInterface();
        string ApplySettings();
    }
}
