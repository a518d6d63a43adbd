/*
 * Sets the enabled state of each file-menu button from the base class's state flags on every
 * UpdateMenuItems call. Saving and exporting need data and no busy device, while image saving and
 * printing need only some data. Scripting is blocked while a script runs, and the auto-save
 * configuration needs an attached spectrum device. For these last two, the button-state manager's
 * state for all spectrum devices is applied after the local rule. Disable takes the reason text
 * for the disabled state.
 */
using System.Windows.Forms;
using FTSUserInterface.Services;
using RalleLin;
using FTSUserInterface.Controls;

namespace FTSGUIController
{
    partial class Main_FileMenuController : SubMenuController
    {
        public Main_FileMenuController(ISoftwareStateManager curState, IButtonStateManager buttonStateManager)
            : base(curState, buttonStateManager)
        {
        }

        /// <summary>
        /// Both save-all buttons share the data-and-idle rule, and the image and print buttons
        /// share UpdateClearAll's data-only rule.
        /// </summary>
        protected override void UpdateMenuItems()
        {
            UpdateSaveSingle(m_view.tsbSaveSingleTrace);
            UpdateSaveSingle(m_view.tsbExportSingleTrace);
            UpdateAutoSave(m_view.tsbAutoSaveConfig);
            UpdateSaveAll(m_view.tsbSaveAll);
            UpdateSaveAll(m_view.tsbSaveAllVisible);
            UpdateClearAll(m_view.tsbSaveImage);
            UpdateClearAll(m_view.tsbPrint);
            UpdateScript(m_view.tsbScript);
        }

        /// <summary>
        /// The checks run in order, so an empty active trace is reported even when a device is also
        /// busy.
        /// </summary>
        private void UpdateSaveSingle(TouchScreenMenuButton button)
        {
            if (ActiveTraceIsEmpty)
            {
                button.Disable("the Active Trace is Empty");
            }
            else if (IsAnyDeviceBusy)
            {
                button.Disable("a Device is Updating. Stop the Device to Save Data.");
            }
            else
            {
                button.Enabled = true;
            }
        }

        private void UpdateSaveAll(TouchScreenMenuButton button)
        {
            if (!ExistsData)
            {
                button.Disable("no Trace Data exists");
            }
            else if (IsAnyDeviceBusy)
            {
                button.Disable("a Device is Updating. Stop the Device to Save Data.");
            }
            else
            {
                button.Enabled = true;
            }
        }

        /// <summary>
        /// Unlike saving, this data-only rule does not look at device activity, so image saving and
        /// printing stay available while a device updates.
        /// </summary>
        private void UpdateClearAll(TouchScreenMenuButton button)
        {
            if (!ExistsData)
            {
                button.Disable("no Trace Data exists");
            }
            else
            {
                button.Enabled = true;
            }
        }

        /// <summary>
        /// One script runs at a time; the device plugins decide whether scripting is offered.
        /// </summary>
        private void UpdateScript(TouchScreenMenuButton button)
        {
            if (IsScriptRunning)
            {
                button.Disable("a Script is Running");
            }
            else
            {
                button.Enabled = true;
            }

            // This is applied after the local check, so whatever state the manager sets takes
            // precedence over the Enabled value set above.
            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForAllSpectrumDevices(button));
        }

        /// <summary>
        /// Only the presence of an attached spectrum device is checked locally; the manager call
        /// below then applies the devices' own state for this button.
        /// </summary>
        private void UpdateAutoSave(TouchScreenMenuButton button)
        {
            if (!ExistsAttachedSpectrumDevices)
            {
                button.Disable("no Device exists");
            }
            else
            {
                button.Enabled = true;
            }

            m_buttonStateManager.SetButtonToState(button, m_buttonStateManager.GetButtonStateForAllSpectrumDevices(button));
        }
    }
}
