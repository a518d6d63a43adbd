/*
 * Tracks autosave controllers in a set, keeping at most one per source as found by Source.Equals.
 * Enable swaps out a controller already bound to the same source, and adding and removing keep
 * each controller's Owner in step: it is set to this manager on add, and cleared before the
 * controller is disposed on removal.
 */
using System;
using System.Collections.Generic;
using RalleLin.FileIO;

namespace RalleLin.AutoSaveData
{
    /// <summary>
    /// This class is an implementation of the <see cref="IAutoSaveManager"/>.
    /// </summary>
    public class AutoSaveManager : IAutoSaveManager
    {
        /// <summary>
        /// Constructs the Autosave Manager.
        /// </summary>
        public AutoSaveManager()
        {
            m_controllers = new HashSet<AutoSaveController>();
        }

        /// <summary>
        /// The set of registered controllers; membership alone decides what List and
        /// IsAnyAutoSaveControllerRunning report.
        /// </summary>
        private HashSet<AutoSaveController> m_controllers;

        public virtual void Enable(AutoSaveController newController)
        {
            if (newController == null || newController.Source == null)
            {
                throw new ArgumentNullException("newController", "Invalid controller passed to Autosave Manager");
            }
            AutoSaveController former = FindControllerWithSource(newController.Source);
            // Re-enabling the same controller, or one equal to it, returns early so the registered
            // one is not disposed.
            if (former != null && (ReferenceEquals(former, newController) || former.Equals(newController)))
            {
                return;
            }
            if (former != null)
            {
                Disable(former);
            }
            AddController(newController);
        }

        public virtual void Disable(AutoSaveController controller)
        {
            if (controller == null || controller.Source == null)
            {
                throw new ArgumentNullException("controller", "Invalid controller passed to var Save Manager");
            }
            // Removes every controller bound to this source, searching again after each removal;
            // it stops early once the passed instance itself has been removed and disposed.
            for (AutoSaveController toDisable = FindControllerWithSource(controller.Source);
                 toDisable != null;
                 toDisable = FindControllerWithSource(controller.Source))
            {
                m_controllers.Remove(toDisable);
                bool once = ReferenceEquals(toDisable, controller);
                toDisable.Owner = null;
                toDisable.Dispose();
                if (once) break;
            }
        }

        public virtual AutoSaveController[] List()
        {
            AutoSaveController[] list = new AutoSaveController[m_controllers.Count];
            m_controllers.CopyTo(list, 0);
            return list;
        }

        /// <summary>
        /// True whenever any controller is registered, without asking the controllers about their
        /// own state.
        /// </summary>
        public virtual bool IsAnyAutoSaveControllerRunning()
        {
            return (m_controllers.Count > 0);
        }

        private AutoSaveController FindControllerWithSource(IAutoSaveSource source)
        {
            foreach (AutoSaveController item in m_controllers)
            {
                if (item.Source.Equals(source))
                {
                    return item;
                }
            }
            return null;
        }

        private void AddController(AutoSaveController controller)
        {
            controller.Owner = this;
            m_controllers.Add(controller);
        }
    }
}
