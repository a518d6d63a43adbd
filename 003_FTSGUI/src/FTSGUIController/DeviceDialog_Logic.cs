/*
 * Builds and queries the device tree shown in a device dialog. The device manager's plugin types
 * are walked to cache one record per connected spectrum device, at construction and again in
 * InitializeDevices, and one per single-value device, rebuilt on each tree fill.
 * PopulateDeviceList turns these records into a Spectrometers branch and an optional Sensors
 * branch. Each device node is tagged with its record and gets an icon appended to the tree's
 * ImageList. Later calls read the tree back: they resolve the selected node to a record, select or
 * re-icon the node of the manager's active spectrum device, and pass an activation or a sensor
 * display request to the manager or to the registered owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using RalleLin.Plugins;
using System.Drawing;
using System.Windows.Forms;

namespace FTSGUIController
{
    partial class DeviceDialog_Logic : DialogLogic
    {
        /// <summary>
        /// Filled in plugin-type order by RebuildSpectrumDeviceList, which the constructor already
        /// runs; the tree, the count and GetAllSpectrumDevices all read this cached array.
        /// </summary>
        private SpectrumDevice[] m_specDevices;
        /// <summary>
        /// Rebuilt on every tree fill, so it holds the connections as they were at the last
        /// PopulateDeviceList call.
        /// </summary>
        private SingleValueDevice[] m_svDevices;
        private SoftwareSettings m_userSettings;
        private IDeviceManagerWithPlugins m_deviceManager;
        /// <summary>
        /// Fallback for device types without their own icon; null until SetDefaultIcon is called.
        /// </summary>
        private Image m_defaultDeviceIcon;

        /// <summary>
        /// Receives ShowSingleValueDevice requests; stays null until RegisterSingleValueDeviceOwner
        /// is called.
        /// </summary>
        private ISingleValueDeviceOwner m_svDeviceOwner;

        public DeviceDialog_Logic(SoftwareSettings UserSettings, IDeviceManagerWithPlugins DeviceManager)
        {
            m_userSettings = UserSettings;
            m_deviceManager = DeviceManager;
            // The spectrum list is cached right away, so the count and device getters work before
            // InitializeDevices is called.
            RebuildSpectrumDeviceList();
            return;
        }
        public void RegisterSingleValueDeviceOwner(ISingleValueDeviceOwner v)
        {
            m_svDeviceOwner = v;
            return;
        }
        public void SetDefaultIcon(Image image)
        {
            m_defaultDeviceIcon = image;
            return;
        }
        public int GetSpectrumDeviceNum()
        {
            return (m_specDevices != null) ? (m_specDevices.Length) : (0);
        }
        public IEnumerable<T> ListAll<T>() where T : class
        {
            IEnumerable<T> ret = m_deviceManager.ListAll<T>();
            // KeepAlive holds this instance reachable until the result is in hand; the same call
            // ends most methods of this class.
            GC.KeepAlive(this);
            return ret;
        }
        public void InitializeDevices()
        {
            // The manager reloads its devices from the plugins in the user settings, and the cache
            // is rebuilt after that so the records do not keep devices from before the reload.
            m_deviceManager.InitializeDeviceList(m_userSettings.Plugins);
            RebuildSpectrumDeviceList();
            return;
        }
        public void PopulateDeviceList(TreeView treeView)
        {
            // Clearing first keeps repeated fills from stacking branches; the ImageList is not
            // cleared, so each fill appends one more icon per device.
            treeView.Nodes.Clear();
            PopulateDeviceListWithSpectrumDevices(treeView);
            PopulateDeviceListWithSVDevices(treeView);
            return;
        }
        /// <summary>
        /// Adds one branch for the spectrum devices: a node per device type holding a node per
        /// connected device, tagged with its SpectrumDevice, e.g. Spectrometers > OSA > OSA203(M00123).
        /// </summary>
        private void PopulateDeviceListWithSpectrumDevices(TreeView treeView)
        {
            TreeNode root = new TreeNode("Spectrometers");
            for (uint i = 0; i < m_deviceManager.SpectrumDeviceTypeNum; ++i)
            {
                ISpectrumDevicePlugin type = m_deviceManager.GetSpectrumDeviceType(i);
                TreeNode typeNode = new TreeNode(type.Name);
                // Reads the cached list, not a fresh one, so devices connected since the last
                // InitializeDevices do not appear here.
                foreach (SpectrumDevice device in m_specDevices)
                {
                    // Matches by reference to the plugin instance, so each device lands only under
                    // the type that listed it.
                    if (device.type != type)
                        continue;
                    // Must run before the node is built, because it sets the iconIndex used for
                    // both the normal and the selected image.
                    SetIconOfDevice(device, treeView);
                    TreeNode deviceNode = new TreeNode(device.device.GetDeviceModel() + "(" + device.device.GetSerial() + ")", device.iconIndex, device.iconIndex);
                    deviceNode.Tag = device;
                    typeNode.Nodes.Add(deviceNode);
                }
                // Types with no connected device are left out.
                if (typeNode.Nodes.Count > 0)
                    root.Nodes.Add(typeNode);
            }
            // Unlike Sensors, this root is added even when empty, so a tree with no device has
            // exactly one node; the selection checks below treat a count of one or less as nothing
            // to pick.
            treeView.Nodes.Add(root);
            root.ExpandAll();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds the branch of the single-value devices, built the same way from a fresh list; it
        /// is left out when no such device is connected.
        /// </summary>
        private void PopulateDeviceListWithSVDevices(TreeView treeView)
        {
            // Sensors are read again from the manager on every fill, unlike the cached spectrum
            // list.
            RebuildSingleValueDeviceList();
            TreeNode root = new TreeNode("Sensors");
            for (uint i = 0; i < m_deviceManager.SingleValueDeviceTypeNum; ++i)
            {
                ISingleValueDevicePlugin type = m_deviceManager.GetSingleValueDeviceType(i);
                TreeNode typeNode = new TreeNode(type.Name);
                foreach (SingleValueDevice device in m_svDevices)
                {
                    if (device.type != type)
                        continue;
                    SetIconOfDevice(device, treeView);
                    TreeNode deviceNode = new TreeNode(device.device.GetDeviceModel() + "(" + device.device.GetSerial() + ")", device.iconIndex, device.iconIndex);
                    deviceNode.Tag = device;
                    typeNode.Nodes.Add(deviceNode);
                }
                if (typeNode.Nodes.Count > 0)
                    root.Nodes.Add(typeNode);
            }
            if (root.Nodes.Count > 0)
            {
                treeView.Nodes.Add(root);
                root.ExpandAll();
            }
            GC.KeepAlive(this);
        }

        public void MarkActiveDeviceInTree(TreeView deviceList)
        {
            // Nothing is marked when no spectrum device is cached or when the manager reports no
            // active one.
            if ((m_specDevices != null) && (m_specDevices.Length > 0))
            {
                ISpectrumDevice activeDevice = m_deviceManager.GetActive<ISpectrumDevice>();
                if (null != activeDevice)
                {
                    MarkDevice(deviceList.Nodes, activeDevice);
                }
                GC.KeepAlive(this);
            }
            return;
        }
        public void SelectActiveDeviceInTree(TreeView deviceList)
        {
            if ((m_specDevices != null) && (m_specDevices.Length > 0))
            {
                ISpectrumDevice activeDevice = m_deviceManager.GetActive<ISpectrumDevice>();
                if (null != activeDevice)
                {
                    // Looks exactly two levels below each root, which is where PopulateDeviceList
                    // puts device nodes, e.g. Spectrometers > OSA > device; the outer loop visits
                    // the roots and the middle one the type nodes.
                    foreach (TreeNode typeNode in deviceList.Nodes)
                    {
                        foreach (TreeNode deviceNode in typeNode.Nodes)
                        {
                            foreach (TreeNode sn in deviceNode.Nodes)
                            {
                                SpectrumDevice device = sn.Tag as SpectrumDevice;
                                if (null != device && device.device == activeDevice)
                                {
                                    // Stops at the first match; with no match, the current
                                    // selection is left as it is.
                                    deviceList.SelectedNode = sn;
                                    GC.KeepAlive(this);
                                    return;
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            return;
        }
        public void SetAsActiveDevice(SpectrumDevice device)
        {
            // A null record, or one missing its device or type, is ignored without error.
            if (null != device)
            {
                if ((null != device.device) && (null != device.type))
                {
                    m_deviceManager.SetActiveInstrument(device.device);
                    GC.KeepAlive(this);
                }
            }
            return;
        }
        /// <summary>
        /// A tree of one node at most holds only the Spectrometers root, so nothing can be chosen;
        /// otherwise the result is true only if the selection resolves to a spectrum device, so a
        /// sensor node gives false.
        /// </summary>
        public bool CanSelectDeviceSelectedInTree(TreeView node)
        {
            if (node.GetNodeCount(true) <= 1)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (node.SelectedNode == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            return ((null != GetSelectedSpectrumDevice(node)) ? (true) : (false));
        }
        /// <summary>
        /// A tagged node is cast, giving null if it holds a SingleValueDevice, and an untagged node
        /// with exactly one child is resolved through that child. Selecting a type node with one
        /// device, or a root with one type holding one device, therefore yields that device; with
        /// two children the result is null.
        /// </summary>
        private SpectrumDevice GetSelectedSpectrumDevice(TreeNode node)
        {
            if (null != node.Tag)
            {
                SpectrumDevice ret = node.Tag as SpectrumDevice;
                GC.KeepAlive(this);
                return ret;
            }
            else
            {
                if (node.GetNodeCount(false) != 1)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else
                {
                    SpectrumDevice ret = GetSelectedSpectrumDevice(node.FirstNode);
                    GC.KeepAlive(this);
                    return ret;
                }
            }
        }
        /// <summary>
        /// Same empty-tree and no-selection guards as CanSelectDeviceSelectedInTree, returning null
        /// instead of false.
        /// </summary>
        public SpectrumDevice GetSelectedSpectrumDevice(TreeView deviceList)
        {
            if (deviceList.GetNodeCount(true) <= 1)
            {
                GC.KeepAlive(this);
                return null;
            }
            if (deviceList.SelectedNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            SpectrumDevice ret = GetSelectedSpectrumDevice(deviceList.SelectedNode);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Mirrors the spectrum resolver; a node tagged with a SpectrumDevice casts to null here.
        /// </summary>
        private SingleValueDevice GetSelectedSingleValueDevice(TreeNode node)
        {
            if (null != node.Tag)
            {
                SingleValueDevice ret = node.Tag as SingleValueDevice;
                GC.KeepAlive(this);
                return ret;
            }
            else
            {
                if (node.GetNodeCount(false) != 1)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                else
                {
                    SingleValueDevice ret = GetSelectedSingleValueDevice(node.FirstNode);
                    GC.KeepAlive(this);
                    return ret;
                }
            }
        }
        public SingleValueDevice GetSelectedSingleValueDevice(TreeView deviceList)
        {
            if (deviceList.GetNodeCount(true) <= 1)
            {
                GC.KeepAlive(this);
                return null;
            }
            if (deviceList.SelectedNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            SingleValueDevice ret = GetSelectedSingleValueDevice(deviceList.SelectedNode);
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// Returns the cached array itself, so callers share the same record objects that the tree
        /// nodes are tagged with.
        /// </summary>
        public SpectrumDevice[] GetAllSpectrumDevices()
        {
            return m_specDevices;
        }
        public void ShowSingleValueDevice(ISingleValueDevice device)
        {
            // Requires RegisterSingleValueDeviceOwner to have been called, because the owner is
            // used without a null check.
            m_svDeviceOwner.ShowSingleValueDeviceDialog(device);
            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// Takes the type's icon, or else the default, and records the ImageList position where it
        /// is appended; the index is read before the add, so for an empty list the first device
        /// gets 0 and the next 1. The tree must have an ImageList assigned.
        /// </summary>
        private void SetIconOfDevice(SingleValueDevice device, TreeView treeView)
        {
            Image icon = device.type.Icon;
            if (null == icon)
            {
                icon = m_defaultDeviceIcon;
            }
            device.iconIndex = treeView.ImageList.Images.Count;
            if (null != icon)
            {
                treeView.ImageList.Images.Add(icon);
            }
            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// Same as the sensor overload, for spectrum device records.
        /// </summary>
        private void SetIconOfDevice(SpectrumDevice device, TreeView treeView)
        {
            Image icon = device.type.Icon;
            if (null == icon)
            {
                icon = m_defaultDeviceIcon;
            }
            device.iconIndex = treeView.ImageList.Images.Count;
            if (null != icon)
            {
                treeView.ImageList.Images.Add(icon);
            }
            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// Walks the nodes depth first. A node tagged with a SpectrumDevice gets the fixed image
        /// index 1 if it holds the active device, and its own iconIndex otherwise, which clears
        /// earlier marks. Untagged nodes with children are descended into, while nodes tagged with
        /// a SingleValueDevice are left alone.
        /// </summary>
        private void MarkDevice(TreeNodeCollection nodes, ISpectrumDevice activeDevice)
        {
            foreach (TreeNode node in nodes)
            {
                SpectrumDevice device = node.Tag as SpectrumDevice;
                if (null != device)
                {
                    ISpectrumDevice dev = device.device;
                    if (activeDevice != dev)
                    {
                        node.SelectedImageIndex = device.iconIndex;
                        node.ImageIndex = device.iconIndex;
                    }
                    else
                    {
                        node.SelectedImageIndex = 1;
                        node.ImageIndex = 1;
                    }
                }
                else if ((null != node.Nodes) && (node.Nodes.Count > 0))
                {
                    MarkDevice(node.Nodes, activeDevice);
                }
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Builds one record per connected device, grouped by type in index order; types A with two
        /// devices and B with one give A1, A2, B1, and the new array replaces the old one.
        /// </summary>
        private void RebuildSpectrumDeviceList()
        {
            List<SpectrumDevice> devList = new List<SpectrumDevice>();
            for (uint i = 0; i < m_deviceManager.SpectrumDeviceTypeNum; ++i)
            {
                foreach (ISpectrumDevice dev in m_deviceManager.GetSpectrumDeviceType(i).GetAllConnectedDevices())
                {
                    SpectrumDevice devData = new SpectrumDevice();
                    devData.type = m_deviceManager.GetSpectrumDeviceType(i);
                    devData.device = dev;
                    devList.Add(devData);
                }
            }
            m_specDevices = devList.ToArray();
            GC.KeepAlive(this);
            return;
        }

        private void RebuildSingleValueDeviceList()
        {
            // The array is sized from the manager's SingleValueDeviceNum and filled in type order,
            // so that count must equal the total number of connected devices over all types.
            m_svDevices = new SingleValueDevice[m_deviceManager.SingleValueDeviceNum];
            uint index = 0;
            for (uint i = 0; i < m_deviceManager.SingleValueDeviceTypeNum; ++i)
            {
                foreach (ISingleValueDevice dev in m_deviceManager.GetSingleValueDeviceType(i).GetAllConnectedDevices())
                {
                    m_svDevices[index] = new SingleValueDevice();
                    m_svDevices[index].type = m_deviceManager.GetSingleValueDeviceType(i);
                    m_svDevices[index].device = dev;
                    ++index;
                }
            }
            GC.KeepAlive(this);
            return;
        }
    }
}
