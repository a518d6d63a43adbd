/*
 * Settings panel with a read-only flag and two calls, one that reads values from its dialog and
 * one that stores values to it.
 */
namespace RalleLin.Devices.Configuration
{
    public interface IOSASettingsPanel
    {
        bool ReadOnly { get; set; }
        void ReadValuesFromDialog();
        void StoreValuesToDialog();
    }
}
