/*
 * Shows a fixed-size window that lists status messages as a tree, with OK, warning and error
 * icons. The constructor stores the messages and sets the title (Setup), builds the controls
 * (InitializeComponent), then fills the tree (SetupTreeView), which reads both m_statuses and
 * tvDevicesAndTraces, so that order is required. UpdateStatuses repeats Setup, then clears and
 * refills the tree only when NeedsToUpdate reports that the list changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelteTia;
using RalleLin;

namespace FTSGUI
{
    public class StatusDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplies the three status icons, looked up under the FTSStatusBar type;
        /// InitializeComponent reads the window icon through its own manager for StatusDialog.
        /// </summary>
        private ComponentResourceManager resources;
        List<ErrorMessage> m_statuses;
        ISpectrumDevice specDevice;
        private System.Windows.Forms.TreeView tvDevicesAndTraces;
        /// <summary>
        /// Image-list positions of the icons, recorded as SetupTreeView adds them; in OK, warning,
        /// error order they come out as 0, 1 and 2.
        /// </summary>
        System.UInt16 m_okPicIndex;
        System.UInt16 m_warningPicIndex;
        System.UInt16 m_errorPicIndex;
        private System.ComponentModel.Container components = null;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public StatusDialog(List<ErrorMessage> errorMessages)
        {
            // Stays true unless every setup step finishes, so if any of them throws, the finally
            // block disposes the half-built form before the exception leaves the constructor.
            bool throwOutNewDialog = true;
            try
            {
                resources = new ComponentResourceManager(typeof(FTSStatusBar));
                Setup(errorMessages);
                InitializeComponent();
                // InitializeComponent turns MinimizeBox off, so setting it after that call is what
                // makes this value hold.
                MinimizeBox = true;
                SetupTreeView();
                throwOutNewDialog = false;
            }
            finally
            {
                if (throwOutNewDialog)
                {
                    base.Dispose(true);
                }
            }
        }

        public void SetOwnerWindow(Form owner)
        {
            if (owner != null)
                Owner = owner;
        }

        public void UpdateStatuses(List<ErrorMessage> newStatuses)
        {
            // When the statuses are unchanged, the existing nodes are kept instead of being
            // cleared and rebuilt.
            if (NeedsToUpdate(newStatuses))
            {
                Setup(newStatuses);
                RebuildTreeView();
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        private void DisposeComponents() {
            if (components != null)
            {
                components.Dispose();
            }
        }


        /// <summary>
        /// Set up the little status colored icons
        /// </summary>
        private void SetupTreeView()
        {
            ImageList illist = new ImageList();

            string resourceString;
            resourceString = "OkayIcon";
            illist.Images.Add((Image)resources.GetObject(resourceString));
            m_okPicIndex = (ushort)(illist.Images.Count - 1);

            resourceString = "WarningIcon";
            illist.Images.Add((Image)resources.GetObject(resourceString));
            m_warningPicIndex = (ushort)(illist.Images.Count - 1);

            resourceString = "ErrorIcon";
            illist.Images.Add((Image)resources.GetObject(resourceString));
            m_errorPicIndex = (ushort)(illist.Images.Count - 1);

            tvDevicesAndTraces.ImageList = illist;

            // Set up parent nodes.
            resourceString = "Device Health";
            // The device-health group is always the first root node, and the placement of messages
            // below relies on it being at index 0.
            tvDevicesAndTraces.Nodes.Add(CreateParentNode(resourceString));

            IMultipleChannelSpectrumDevice multiDevice = GlobalData.DeviceManager().GetActive<IMultipleChannelSpectrumDevice>();
            // Per-channel groups appear only for a device with more than one channel, added after
            // the device-health node in OSAChannels order.
            if (multiDevice != null && multiDevice.OSAChannels.Length > 1)
            {
                foreach (OSAChannel channel in multiDevice.OSAChannels)
                {
                    tvDevicesAndTraces.Nodes.Add(CreateParentNode(multiDevice.GetChannelIdentifier(channel.ChannelIndex)));
                }
            }

            // Add the child nodes.
            foreach (ErrorMessage error in m_statuses)
            {
                if (error.isDeviceMessage || multiDevice == null || multiDevice.OSAChannels.Length <= 1)
                {
                    tvDevicesAndTraces.Nodes[0].Nodes.Add(CreateNodeFromStatus(error));
                }
                else
                {
                    // Offset by one to skip the device-health node; for example, a message with
                    // channelIndex 0 goes under Nodes[1], the first channel group.
                    int kludgedIndex = error.channelIndex + 1;
                    tvDevicesAndTraces.Nodes[kludgedIndex].Nodes.Add(CreateNodeFromStatus(error));
                }
            }

            // Update parent nodes.
            foreach (System.Windows.Forms.TreeNode parent in tvDevicesAndTraces.Nodes)
            {	
                UpdateParentNodeWithNewChildNode(parent);
            }

            tvDevicesAndTraces.ExpandAll();
        }


        /// <summary>
        /// The tree uses OwnerDrawAll, so this handler runs for every node, and setting DrawDefault
        /// hands the drawing back to the control.
        /// </summary>
        private void tvDevicesAndTraces_DrawNode
                            (object sender, DrawTreeNodeEventArgs e)
        {
            // Draw the node text as usual.
            e.DrawDefault = true;
        }

        // Figure out if we need to change the image for the parent node.
        private void UpdateParentNodeWithNewChildNode(TreeNode parent)
        {
            // Starts from the parent's own tag (NoProblems) and keeps the lowest numeric child
            // tag, so lower values count as worse. A parent with no children shows the OK icon,
            // and any result other than NoProblems or Warning shows the error icon.
            int maxSeverity = (int)parent.Tag;
            foreach (TreeNode child in parent.Nodes)
            {
                int childImageIndex = (int)child.Tag;
                if (childImageIndex < maxSeverity)
                    maxSeverity = childImageIndex;
            }

            if ((int)AcquisitionErrorSeverityFlag.NoProblems == maxSeverity)
            {
                parent.ImageIndex = (int)m_okPicIndex;
                parent.SelectedImageIndex = (int)m_okPicIndex;
            }
            else if ((int)AcquisitionErrorSeverityFlag.Warning == maxSeverity)
            {
                parent.ImageIndex = (int)m_warningPicIndex;
                parent.SelectedImageIndex = (int)m_warningPicIndex;
            }
            else
            {
                parent.ImageIndex = (int)m_errorPicIndex;
                parent.SelectedImageIndex = (int)m_errorPicIndex;
            }
        }

        private bool NeedsToUpdate(List<ErrorMessage> newMessages)
        {
            bool encounteredError;
            if (m_statuses == null)
                return true;
            if (m_statuses.Count != newMessages.Count)
                return true;
            foreach (ErrorMessage newMessage in newMessages)
            {
                encounteredError = false;
                foreach (ErrorMessage currentMessage in m_statuses)
                {
                    // Once a current message equals the new one, the flag stays set, so this only
                    // checks that each new message appears somewhere in m_statuses using ==. With
                    // equal counts, order and duplicates are not compared: old [A, B] and new [A,
                    // A] count as unchanged.
                    if (encounteredError || currentMessage == newMessage)
                    {
                        encounteredError = true;
                    }
                    else
                    {
                        encounteredError = false;
                    }
                }
                if (!encounteredError)
                    return true;

            }
            return false;
        }

        private void RebuildTreeView()
        {
            // Clearing first is needed because SetupTreeView appends root nodes and then indexes
            // them from 0; otherwise the old groups would stay in front and receive the new
            // messages.
            tvDevicesAndTraces.Nodes.Clear();
            SetupTreeView();
            tvDevicesAndTraces.Refresh();
        }

        /// <summary>
        /// Copies the errorMessages list parameter for later comparison when updating the list.
        /// </summary>
        /// <param name="newStatuses">List of <see cref="ErrorMessage"/> objects to display on the dialog.</param>
        private void Setup(List<ErrorMessage> newStatuses)
        {
            m_statuses = newStatuses;
            specDevice = GlobalData.DeviceManager().GetActive<ISpectrumDevice>();
            if (specDevice != null)
            {
                Text = string.Format("Status Messages for {0}", specDevice.GetSerial());
            }
            else
            {
                Text = "Status Messages";
            }
        }

        private TreeNode CreateParentNode(string identifier)
        {
            // Image 0 is only a starting icon that UpdateParentNodeWithNewChildNode replaces; the
            // NoProblems tag is the baseline the children are compared against.
            TreeNode parent = new TreeNode(identifier, 0, 0);
            parent.Tag = AcquisitionErrorSeverityFlag.NoProblems;

            return parent;
        }

        private TreeNode CreateNodeFromStatus(ErrorMessage error)
        {
            // The severity's integer value serves directly as the image index and, through the
            // tag, as the value the parent compares.
            int index = (int)error.errorSeverity;
            TreeNode node = new TreeNode(error.errorString, index, index);
            node.Tag = error.errorSeverity;
            node.ToolTipText = error.errorString;
            return node;
        }


        /// <summary>
        /// Places the tree at (10, 10) at 560 by 180 inside a 580 by 200 client area, leaving a
        /// 10-pixel margin on every side.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StatusDialog));
            this.tvDevicesAndTraces = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // tvDevicesAndTraces
            // 
            this.tvDevicesAndTraces.Anchor = ((AnchorStyles)(AnchorStyles.None));
            this.tvDevicesAndTraces.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tvDevicesAndTraces.CheckBoxes = false;
            this.tvDevicesAndTraces.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.tvDevicesAndTraces.FullRowSelect = false;
            this.tvDevicesAndTraces.Location = new System.Drawing.Point(10, 10);
            this.tvDevicesAndTraces.Name = "tvDevicesAndTraces";
            this.tvDevicesAndTraces.Size = new System.Drawing.Size(560, 180);
            this.tvDevicesAndTraces.ShowNodeToolTips = true;
            this.tvDevicesAndTraces.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.tvDevicesAndTraces_DrawNode);
            // 
            // StatusDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(580, 200);
            this.Controls.Add((Control)this.tvDevicesAndTraces);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StatusDialog";
            this.ResumeLayout(false);
            
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing) {
            if (disposing)
            {
                try
                {
                    // The finally block still disposes the form when releasing the components
                    // throws, and the return inside the try does not skip it.
                    DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
}
