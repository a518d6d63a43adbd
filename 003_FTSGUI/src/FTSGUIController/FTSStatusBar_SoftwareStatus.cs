/*
 * Shows or hides the auto-save icon on a status bar by polling the auto-save manager; the owner is
 * told only when the running state differs from the last state seen.
 */
namespace FTSGUIController
{
    class FTSStatusBar_SoftwareStatus
    {
        bool m_wasAutoSaveEnabled;
        RalleLin.IAutoSaveManager m_autoSaveManager;
        FTSUserInterface.Controls.IStatusBar m_owner;

        public FTSStatusBar_SoftwareStatus(FTSUserInterface.Controls.IStatusBar owner, RalleLin.IAutoSaveManager autoSave)
        {
            m_owner = owner;
            m_autoSaveManager = autoSave;
            m_wasAutoSaveEnabled = false;
        }

        public void Update()
        {
            // The stored state starts false, so an Update while nothing runs does nothing, and the
            // first Update after a controller starts shows the icon.
            bool newValue = m_wasAutoSaveEnabled;
            if (m_autoSaveManager.IsAnyAutoSaveControllerRunning() != newValue)
            {
                m_wasAutoSaveEnabled = m_autoSaveManager.IsAnyAutoSaveControllerRunning();
                if (m_autoSaveManager.IsAnyAutoSaveControllerRunning())
                {
                    // While any auto-save controller runs, the auto-save icon is shown; it goes
                    // when all stop.
                    m_owner.DisplayNotificationIcon(FTSUserInterface.Controls.StatusBarNotificationIcon.AutoSaveRunning, null);
                }
                else
                {
                    m_owner.DisplayNotificationIcon(FTSUserInterface.Controls.StatusBarNotificationIcon.NoIcon, null);
                }
            }
        }
    }
}
