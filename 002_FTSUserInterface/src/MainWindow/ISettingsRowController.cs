/*
 * Declares a settings row controller that refreshes itself when Update is called.
 */
namespace FTSUserInterface.MainWindow
{
    public interface ISettingsRowController
    {
        void Update();
    }
}
