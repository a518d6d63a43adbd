/*
 * Settings panel that is handed option lists with an initial index for source type and resolution,
 * and exposes each selection as an integer.
 */
namespace RalleLin.Devices.Configuration
{
    public interface IBasicOSASettingsSetupPanel
    {
        void SetupSourceTypeSelector(string[] availableTypes, int selectedType);
        int SelectedSourceTypeValue { get; set; }
        void SetupResolutionSelector(string[] availableTypes, int selectedType);
        int SelectedResolutionValue { get; set; }
    }
}
