/*
 * Lets the main menu show or hide a software update notification text paired with an action.
 */
using FTSUserInterface.Controllers;

namespace FTSUserInterface.Controls
{
    public interface IMainMenu
    {
        void DisplaySoftwareUpdateNotification(string text, bool visible, IActionController tag);
    }
}
