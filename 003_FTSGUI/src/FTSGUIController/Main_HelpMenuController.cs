/*
 * Rebuilds the help drop-down from scratch on every update. It starts from an empty item array and
 * adds the user guide and license entries when those files are found. It then appends each loaded
 * device plugin's help files as a group under a separator. The button is enabled only if at least
 * one item results, and the old drop-down items are replaced by the new array. Clicking an entry
 * opens the path stored in its Tag through the operating system. A plugin that throws while
 * listing its files is logged, and the remaining plugins are still processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FTSGUI;
using FTSUserInterface.Services;
using FTSUserInterface.Controls;
using RalleLin;
using RalleLin.Plugins;


namespace FTSGUIController
{
    class Main_HelpMenuController : SubMenuController
    {
        public Main_HelpMenuController(ISoftwareStateManager curState, IButtonStateManager buttonStateManager)
            : base(curState, buttonStateManager)
        {
        }

        protected override void UpdateMenuItems()
        {
            PopulateHelpOptions();
        }

        private void PopulateHelpOptions()
        {
            // Starting from an empty array on each call keeps items from piling up across updates;
            // second_index is always the next free slot, which equals the array length.
            m_view.tsbShowHelp_QuickSetItem = new ToolStripItem[0];
            int second_index = m_view.tsbShowHelp_QuickSetItem.Length; //we store 2 options for now, need to make sure all are available and only enable if they are

            string pdfFilepath = @"DortaLia User Guide.pdf";
            if (GlobalData.FileSystem().DoesFileExist(pdfFilepath, true))//this assembly has some knowledge about the file locations WRT the current running assembly, the helper holds this information
            {
                // The array grows by one only when the file is found, so a missing guide leaves no
                // gap.
                int size = second_index + 1;
                System.Array.Resize(ref m_view.tsbShowHelp_QuickSetItem, size);//increase the array to add another menu option
                m_view.tsbShowHelp_QuickSetItem[second_index] = CreateToolstripMenuItem("DortaLia User Guide", pdfFilepath);
                m_view.tsbShowHelp_QuickSetItem[second_index].ToolTipText = "Open the DortaLia User Guide";
                // Advancing the index puts the license after the guide, or at slot 0 when no guide
                // was added.
                second_index = size;
            }

            string licenseFilepath = @"License.rtf";
            if (GlobalData.FileSystem().DoesFileExist(licenseFilepath, true))
            {
                System.Array.Resize(ref m_view.tsbShowHelp_QuickSetItem, second_index + 1);
                m_view.tsbShowHelp_QuickSetItem[second_index] = CreateToolstripMenuItem("DortaLia EULA", licenseFilepath);
                m_view.tsbShowHelp_QuickSetItem[second_index].ToolTipText = "Open the DortaLia End-User License Agreement";
            }

            // Plugin entries are appended after the built-in ones, reading the array's current
            // length as their starting point.
            AppendHelpOptionsFromPlugins();

            //enable/disable the button for ShowHelp and update the DropDownItems
            m_view.tsbShowHelp.Enabled = (m_view.tsbShowHelp_QuickSetItem.Length > 0);
            // The drop-down is cleared before the new array is added, so it shows only the items
            // built in this call.
            m_view.tsbShowHelp.DropDownItems.Clear();
            m_view.tsbShowHelp.DropDownItems.AddRange(m_view.tsbShowHelp_QuickSetItem);
            foreach (ToolStripItem mi in m_view.tsbShowHelp_QuickSetItem)
            {
                // Separators are skipped here because only menu items carry a file path in their
                // Tag.
                if (mi is System.Windows.Forms.ToolStripMenuItem)
                {
                    mi.Click += new EventHandler(tsbShowHelp_Click);
                }
            }

        }

        /// <summary>
        /// Each plugin's group starts with a separator, added just before its first listed file. A
        /// file that is absent from the plugins directory is skipped. If none of a plugin's files
        /// exist, the array ends with that separator, and it is removed by shrinking the array by
        /// one. Example: with two existing items, a plugin lists two missing files, so the array
        /// becomes [item, item, separator]; spacerIndex is 2, and resizing to 2 drops the
        /// separator. A plugin that lists no files adds nothing.
        /// </summary>
        private void AppendHelpOptionsFromPlugins()
        {
            string msg;

            foreach (IDevicePlugin pi in GlobalData.DeviceManager().GetAllLoadedPluginInterfaces())
            {
                try
                {
                    // Each plugin starts from the current length, so its items follow earlier
                    // groups.
                    int second_index = m_view.tsbShowHelp_QuickSetItem.Length;
                    bool removeSpacing = false;
                    foreach (KeyValuePair<string, string> filenameKeyValue in pi.GetHelpFiles())
                    {
                        if (removeSpacing == false)
                        {
                            int newSize = second_index + 1;
                            System.Array.Resize(ref m_view.tsbShowHelp_QuickSetItem, newSize);//increase the array to add another menu option
                            m_view.tsbShowHelp_QuickSetItem[second_index] = new ToolStripSeparator();
                            second_index = newSize;
                            removeSpacing = true;
                        }

                        // The key is a file name relative to the plugins directory, and the value
                        // is the menu text.
                        string pdfFilepath = Path.Combine(GlobalData.DeviceManager().GetPluginsDirectory(), filenameKeyValue.Key);
                        if (!GlobalData.FileSystem().DoesFileExist(pdfFilepath, false))
                        {
                            continue;
                        }

                        ToolStripMenuItem newItem = CreateToolstripMenuItem(filenameKeyValue.Value, pdfFilepath);
                        msg = "Open the {0}";
                        newItem.ToolTipText = String.Format(msg, filenameKeyValue.Value);

                        int size = second_index + 1;
                        System.Array.Resize(ref m_view.tsbShowHelp_QuickSetItem, size);//increase the array to add another menu option
                        m_view.tsbShowHelp_QuickSetItem[second_index] = newItem;
                        second_index = size;
                    }

                    //removeMenuSpacer
                    int spacerIndex = second_index - 1;
                    if (spacerIndex >= 0 && m_view.tsbShowHelp_QuickSetItem[spacerIndex] is ToolStripSeparator)
                    {
                        System.Array.Resize(ref m_view.tsbShowHelp_QuickSetItem, spacerIndex);//remove the separator as it's not needed
                    }
                }
                catch (Exception ex)
                {
                    // Entries already appended for the failing plugin stay in the array, and the
                    // loop continues with the next plugin.
                    msg = "Failed to Get Help Files from {0}, error was: {1}";
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, String.Format(msg, pi.Name, ex.ToString()));
                }
            }
        }

        /// <summary>
        /// The Tag holds a file path, which is opened with the application associated with the
        /// file. Any failure is shown to the user in a message box instead of propagating.
        /// </summary>
        private void tsbShowHelp_Click(object sender, EventArgs e)
        {
            string pdfLink = (sender as ToolStripMenuItem).Tag.ToString();
            try
            {
                System.Diagnostics.Process.Start(pdfLink);
            }
            catch (Exception error)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Failed to open {0:S}. Error Message recieved was {1:S}", pdfLink, error.Message), "Sorry!", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Uses the same touch-screen styling as the other menus; the Tag carries the file path
        /// that the click handler opens.
        /// </summary>
        private ToolStripMenuItem CreateToolstripMenuItem(string name, string pdfLink)
        {
            ToolStripMenuItem newItem = new ToolStripMenuItem();
            newItem.Name = "newItem";
            newItem.AutoSize = true;
            newItem.DisplayStyle = TouchScreenMenuButton.DefaultDisplayStyle();
            newItem.ImageTransparentColor = TouchScreenMenuButton.TransparentColor();
            newItem.TextAlign = TouchScreenMenuButton.Alignment();
            newItem.TextImageRelation = TouchScreenMenuButton.TextToImageAlignment();
            newItem.Size = new System.Drawing.Size(60, 60);
            newItem.Text = name;
            newItem.Tag = pdfLink;
            return newItem;
        }
    }
}
