using System.Collections.Generic;
using System.Linq;

namespace RalleLin
{
    /// <summary>
    /// Registry of the auto save controllers currently running in the background. Enable and
    /// Disable are idempotent, so repeated calls leave the registry unchanged.
    /// </summary>
    public interface IAutoSaveManager
    {
        /// Adds the passed controller to the list of actively running auto save controllers.
        /// If the controller is alreay enabled, this method does nothing.
        void Enable(AutoSaveController controller);

        /// Removes the passed controller from the list of actively running auto save controllers.
        /// If the controller is not present in the list of actively running controllers, this method does nothing.
        void Disable(AutoSaveController controller);

        /// Returns an array of actively registered auto save controllers.
        AutoSaveController[] List();

        /// Checks whether there is any auto save controller is actively savings spectra in the background
        bool IsAnyAutoSaveControllerRunning();
    }
}
