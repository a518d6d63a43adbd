/*
 * Builds a settings tree view from serialized user settings. The tree gets one display-settings
 * section, chosen by the active display mode, followed by one top-level node per instrument found
 * under the plugins element. SetupTreeView clears the tree, serializes the settings once to XML
 * and passes that element to the helpers. The helpers pick elements by their Category or
 * InstrumentModel attribute. Instruments the device manager does not list are either shown greyed
 * out and unchecked, or skipped with their names appended to a list the caller supplies.
 * GenerateSmlFilename separately builds a library file name from a time stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FTSGUIController
{
    class AcquisitionSettingsHelper
    {
        public AcquisitionSettingsHelper() { }

        public static void SetupTreeView(System.Windows.Forms.TreeView treeview, 
                                         RalleLin.SoftwareSettings pUserSettings, 
                                         bool bDoShowNotConnectedDevices, 
                                         LinkedList<string> pNotShownDevicesList)
        {
            // With a null tree or null settings the method returns without clearing anything.
            if ((null != treeview) && (null != pUserSettings))
            {
                treeview.Nodes.Clear();

                System.Xml.Linq.XElement settings = pUserSettings.Serialize();

                System.Windows.Forms.TreeNode displayNode;

                // The first true display flag decides the section. When no flag is set, the
                // interferogram section is used.
                if (pUserSettings.IsShowingSpectrum)
                {
                    displayNode = GetDisplaySection(settings, "spec_DisplaySettings");
                    // Replaces the label, which GetDisplaySection set to the raw XML section name,
                    // while Tag keeps that name.
                    displayNode.Text = "Spectrum Display Settings";
                }
                else if (pUserSettings.IsShowingRawSpectrum)
                {
                    displayNode = GetDisplaySection(settings, "rawSpec_DisplaySettings");
                    displayNode.Text = "Raw Spectrum Display Settings";
                }
                else if (pUserSettings.IsShowingRawInterferogram)
                {
                    displayNode = GetDisplaySection(settings, "rawInt_DisplaySettings");
                    displayNode.Text = "Raw Interferogram Display Settings";
                }
                else if (pUserSettings.IsShowingOscilloscopeSampling)
                {
                    displayNode = GetDisplaySection(settings, "osc_DisplaySettings");
                    displayNode.Text = "Oscilloscope Display Settings";
                }
                else
                {
                    displayNode = GetDisplaySection(settings, "int_DisplaySettings");
                    displayNode.Text = "Interferogram Display Settings";
                }

                treeview.Nodes.Add(displayNode);
                displayNode.Expand();

                // Instrument nodes are added as siblings after the display section, not inside it.
                AddInstrumentsSection(treeview, settings, bDoShowNotConnectedDevices, pNotShownDevicesList);
            }
        }

        /// <summary>
        /// Names a library file after its saved time, e.g. 2024-03-14 09:05:00 gives
        /// "Settings_2024_03_14_09_05_00.sml", the form the library reads the saved time back from.
        /// </summary>
        public static string GenerateSmlFilename(DateTime savedTime)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Settings_{0:yyyy_MM_dd_HH_mm_ss}{1}",
                                 savedTime, RalleLin.Settings.AcquisitionSettingsLibraryItem.LibraryItemFileEnding);
        }

        #region local helpers
        private static System.Windows.Forms.TreeNode GetDisplaySection(System.Xml.Linq.XElement userSettings, string sectionString)
        {
            const string XMLSETTINGS_CATEGORY = "Category";
            const string XMLSETTINGS_CATEGORY_DISPLAY_VALUE = "DisplaySetting";

            System.Windows.Forms.TreeNode sectionNode = new System.Windows.Forms.TreeNode(sectionString);
            sectionNode.Name = "Node_" + sectionString;
            sectionNode.Checked = true;
            sectionNode.Tag = sectionString;

            // Descendants matches the section name at any depth. If several elements match, their
            // settings all merge into this one node. If none match, an empty section node is still
            // returned.
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> groupElement = userSettings.Descendants(sectionString);      
            foreach (System.Xml.Linq.XElement x in groupElement)
            {
                // Descendants walks every nested level, so any element carrying the display
                // category is added, including one nested inside another display setting.
                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> allDisplays = x.Descendants();
                foreach (System.Xml.Linq.XElement e in allDisplays)
                {
                    // get category tag
                    System.Xml.Linq.XAttribute ca = e.Attribute(XMLSETTINGS_CATEGORY);
                    if (ca != null)
                    {
                        if (ca.Value.Equals(XMLSETTINGS_CATEGORY_DISPLAY_VALUE)) // only a display setting element, we are interested in
                        {
                            System.Windows.Forms.TreeNode tn = GetSetting_AsTreeNode(e);
                            if (null != tn)
                            {
                                sectionNode.Nodes.Add(tn);
                            }
                        }
                    }
                }
            }
            return sectionNode;
        }

        private static System.Windows.Forms.TreeNode GetSetting_AsTreeNode(System.Xml.Linq.XElement element)
        {
            string sName = element.Name.ToString();
            // This label is only provisional, because both branches below overwrite Text.
            System.Windows.Forms.TreeNode node = new System.Windows.Forms.TreeNode("  " + sName);
            node.Name = "Parameter_" + sName;

            System.Text.StringBuilder sb = new StringBuilder(20);

            // Walks all nested elements, not just direct children, and joins them with "; ". For
            // example, an element Scale with children Min=0 and Max=10 becomes "Scale:  Min:  0;
            // Max:  10".
            uint count = 0; System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> subElements = element.Descendants();
            foreach (System.Xml.Linq.XElement se in subElements)
            {
                string ss = se.Name.ToString();
                if (0 == count)
                {
                    sb.Append(ss + ":  " + se.Value);
                }
                else
                {
                    sb.Append("; " + ss + ":  " + se.Value);
                }
                ++count;
            }

            if (count > 0)
            {
                node.Text = sName + ":  " + sb.ToString();
            }
            else // element has no sub elements. Use its value
            {
                // A leaf element shows its own value, e.g. "Color:  Red".
                node.Text = sName + ":  " + element.Value;
            }
            return node;
        }

        private static void AddInstrumentsSection(System.Windows.Forms.TreeView treeview,
                                                  System.Xml.Linq.XElement userSettings,
                                                  bool bDoShowNotConnectedDevices,
                                                  LinkedList<string> pNotShownDevicesList)
        {
            const string XMLSETTINGS_PLUGIN = "Plugins";
            const string XMLSETTINGS_INSTRUMENTMODEL = "InstrumentModel";

            // Elements only looks at direct children named Plugins, unlike the Descendants
            // searches elsewhere.
            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> plugins = userSettings.Elements(XMLSETTINGS_PLUGIN);
            foreach (System.Xml.Linq.XElement p in plugins)
            {
                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> allInstruments = p.Descendants();
                foreach (System.Xml.Linq.XElement inst in allInstruments)
                {
                    // get instrument model 
                    if (null != inst.Attribute(XMLSETTINGS_INSTRUMENTMODEL))
                    {
                        string model = (inst.Attribute(XMLSETTINGS_INSTRUMENTMODEL)).Value.ToString();
                        string instName = inst.Name.ToString();
                        // Whether a device counts as connected depends on both the model string
                        // and the element name.
                        bool deviceIsConnect = FTSGUI.GlobalData.DeviceManager().IsSpectrumDeviceInList(model, instName);

                        // When bDoShowNotConnectedDevices is true, disconnected instruments are
                        // still added, but greyed out, unchecked and collapsed.
                        if (!deviceIsConnect && !bDoShowNotConnectedDevices)
                        {
                            // skipping instruments which are not present
                            if (null != pNotShownDevicesList)
                            {
                                // The list is only appended to and never cleared here, so it keeps
                                // whatever entries the caller put in before.
                                pNotShownDevicesList.AddLast(instName);
                            }
                            continue; 
                        }

                        System.Windows.Forms.TreeNode instrumentNode = GetInstrumentSettings_AsTreeNode(inst, deviceIsConnect);
                        if (null != instrumentNode)
                        {
                            treeview.Nodes.Add(instrumentNode);

                            if (deviceIsConnect)
                            {
                                instrumentNode.Checked = true;
                                instrumentNode.Expand();
                            }
                            else
                            {
                                instrumentNode.Checked = false;
                                instrumentNode.Collapse();
                            }
                        }                        
                    }
                }
            }
        }

        private static System.Windows.Forms.TreeNode GetInstrumentSettings_AsTreeNode(System.Xml.Linq.XElement element, bool bDeviceIsConnected)
        {
            // we use the device description as a root node
            string devKey = element.Attribute("InstrumentModel").Value.ToString();
            string instName = element.Name.ToString();
            System.Windows.Forms.TreeNode instNode = new System.Windows.Forms.TreeNode(devKey + "(" + instName + ")");
            instNode.Name = "Node_" + instName;
            // Sets the same text as the constructor did. For example, model "ModelA" and element
            // "Dev1" give "ModelA(Dev1)".
            instNode.Text = ((devKey + "(") + instName) + ")";
            // Tag holds the element name, so code reading a checked node can tell instrument nodes
            // from display sections, whose Tag is the section string.
            instNode.Tag = instName;

            if (false == bDeviceIsConnected)
            { // device not connected, thus display the node in a disabled state
                instNode.ForeColor = System.Drawing.SystemColors.ControlDark;
            }

            const string XMLSETTINGS_CATEGORY = "Category";
            const string XMLSETTINGS_CATEGORY_INSTRUMENT_VALUE = "InstrumentSetting";

            const string COLON_AS_STRING_FORMATTER = ":  ";

            System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement> allInstruments = element.Descendants();
            foreach (System.Xml.Linq.XElement e in allInstruments)
            {
                // get category tag
                System.Xml.Linq.XAttribute ca = e.Attribute(XMLSETTINGS_CATEGORY);
                if (ca != null)
                {
                    if (ca.Value.Equals(XMLSETTINGS_CATEGORY_INSTRUMENT_VALUE)) // only an instrument setting element, we are interested in
                    {
                        string sName = e.Name.ToString();
                        System.Windows.Forms.TreeNode tn = new System.Windows.Forms.TreeNode("  " + sName);
                        // The Name comes from the instrument, so every parameter node under one
                        // instrument gets the same Name.
                        tn.Name = "Parameter_" + instName;
                        // The XElement value concatenates the text of all nested elements, so a
                        // setting with children shows them run together.
                        tn.Text = e.Name.ToString() + COLON_AS_STRING_FORMATTER + e.Value;

                        if (false == bDeviceIsConnected)
                        { // device not connected, thus display the node in a disabled state
                            tn.ForeColor = System.Drawing.SystemColors.ControlDark;
                        }

                        instNode.Nodes.Add(tn);
                    }
                }
            }
            return instNode;
        }
        #endregion
    }
}
