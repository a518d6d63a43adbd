/*
 * A single-method contract for an action run through DoAction, which IMainMenu accepts as the tag
 * of its update notification.
 */
namespace FTSUserInterface.Controllers
{
    public interface IActionController
    {
        void DoAction();
    }
}
