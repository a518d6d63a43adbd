/*
 * Builds a tree of spectrum devices and trace views, where each checked leaf node activates an
 * auto-save item. It also moves settings back and forth between the selected node's item and the
 * dialog's controls. Items live in m_tempAutoSaveSettings and are found by the device, type and
 * serial stored in a leaf's NodeTagDto tag. Checking a node or storing the controls goes through
 * GetOrAddItem, so an item is created on first use. Showing a node only builds a throwaway
 * NewItem, so merely viewing a node adds nothing. The selected node and its tag are shared state
 * that UpdateItemFromUi and UpdateUiFromItem both read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleLin;
using RalleLin.AutoSaveData;
using RalleLin.FileIO;
using RalleLin.UserInterface;

namespace FTSGUI
{
	public partial class AutoSaveDialog
	{
		/// <summary>
		/// Fills the tree with one node per spectrum device and one group per trace view; checked
		/// nodes are the activated auto-save items.
		/// </summary>
		private void SetupTreeView()
		{
			tvDevicesAndTracesLabels = new Dictionary<AutoSaveItemType, string>();
			tvDevicesAndTracesLabels[AutoSaveItemType.Spectrum] = "Spectra";
			tvDevicesAndTracesLabels[AutoSaveItemType.Interferogram] = "Interferograms";

			// Clearing first lets a repeated setup replace the tree instead of appending a second
			// copy of every node.
			tvDevicesAndTraces.Nodes.Clear();
			MakeAllDevicesNodes();
			MakeSpectrumTracesNode();
			MakeInterferogramTracesNode();
			MakeRawSpectrumTracesNode();
			MakeRawInterferogramTracesNode();
			// Expanding comes last, after all nodes exist, so every group opens down to its
			// leaves.
			tvDevicesAndTraces.ExpandAll();
		}

		/// <summary>
		/// A device node holds the kinds of data the device delivers: spectra, and interferograms
		/// when it acquires them.
		/// </summary>
		private TreeNode MakeNodeForDevice(ISpectrumDevice device)
		{
			// The node text is the model followed by the serial in parentheses, e.g. model "X" and
			// serial "42" give "X (42)".
			TreeNode deviceNode = new TreeNode(device.GetDeviceModel() + " (" + device.GetSerial() + ")");
			deviceNode.Nodes.Add(MakeDeviceGenericNode(device, AutoSaveItemType.Spectrum));
			// Only devices of this interface get an interferogram child; all others offer spectra
			// alone.
			if (device is IMultipleChannelInterferogramAcquiringDevice)
			{
				deviceNode.Nodes.Add(MakeDeviceGenericNode(device, AutoSaveItemType.Interferogram));
			}
			return deviceNode;
		}

		/// <summary>
		/// Setting a child's Checked raises this handler again for that child, so a check on a
		/// group node reaches every leaf below it. Group nodes return after forwarding, so only
		/// tagged leaves change items.
		/// </summary>
		private void tvDevicesAndTraces_afterCheck(object sender, TreeViewEventArgs e)
		{
			// A group node passes its state on to its children, which then update their items.
			if (0 != e.Node.Nodes.Count)
			{
				foreach (TreeNode childNode in e.Node.Nodes)
				{
					childNode.Checked = e.Node.Checked;
				}
				return;
			}

			FTSGUIController.AutoSave.NodeTagDto nodeInfo = e.Node.Tag as FTSGUIController.AutoSave.NodeTagDto;
			if (null == nodeInfo)
			{
				return;
			}

			// Unchecking also goes through GetOrAddItem, so a leaf without an item gets one
			// stored, marked inactive.
			AutoSaveItem item = GetOrAddItem(nodeInfo);
			item.AutoSaveActivated = e.Node.Checked;
			item.SaveThisNow = e.Node.Checked;

			// A newly checked item is selected, so that its settings are shown for editing.
			if (e.Node.Checked && tvDevicesAndTraces.SelectedNode != e.Node)
			{
				tvDevicesAndTraces.SelectedNode = e.Node;
			}
		}

		/// <summary>
		/// Stores what the user interface shows into the item of the selected node.
		/// </summary>
		private void UpdateItemFromUi()
		{
			if (null == m_selectedNodeInfo)
			{
				return;
			}

			// GetOrAddItem makes sure edits made on a node that was never checked are still kept,
			// in a new item.
			AutoSaveItem item = GetOrAddItem(m_selectedNodeInfo);
			// The tick of the item's node says whether it is active.
			item.AutoSaveActivated = m_selectedNode.Checked;
			string directory = comboBox_saveDirectory.SelectedItem as string;
			// With no string selected in the directory box, the item gets an empty directory.
			item.FileDirectory = (null == directory) ? string.Empty : directory;
			item.FilePrefix = textBox_filePrefix.Text;
			item.FileSuffix = textBox_fileSuffix.Text;
			item.UseTimestampInsteadIfFileIndex = checkBox_useTimeStamp.Checked;
			item.FileFormat = (SpectrumFileFormat)comboBox_fileFormat.SelectedItem;
			item.LimitFilesPerSubDirectory = radio_SplitFilesInSubDirectories.Checked;
			item.MaxFilesPerDirectory = (int)numericUpDown_filesPerDirecoryLimit.Value;

			// The radios are tested in order: time limit, then every Xth update, and any other
			// state means no interval limit.
			if (radio_LimitSaveInterval.Checked)
			{
				item.LimitTimeBetweenSaves = AutoSaveInterval.Time;
			}
			else if (radio_SaveEvery_Xth_Spectrum.Checked)
			{
				item.LimitTimeBetweenSaves = AutoSaveInterval.Updates;
			}
			else
			{
				item.LimitTimeBetweenSaves = AutoSaveInterval.None;
			}
			// All interval values are stored whatever mode is chosen, so switching modes later
			// keeps the numbers entered.
			item.LimitBetweenSavesHours = (int)numericUpDown_timeBetweenSavesHours.Value;
			item.LimitBetweenSavesMinutes = (int)numericUpDown_timeBetweenSavesMinutes.Value;
			item.LimitBetweenSavesSeconds = (double)numericUpDown_timeBetweenSavesSeconds.Value;
			item.LimitBetweenSavesUpdates = (int)numericUpDown_SaveEvery_Xth_Spectrum.Value;
			// Any state other than the Average radio being checked stores Discard.
			item.IntervalAction = radioButton_AverageSpectra.Checked ? SaveIntervalAction.Average : SaveIntervalAction.Discard;

			item.LimitTimeForAutoSaving = radioButton_useCollectDataTimeLimitation.Checked;
			item.LimitTimeForAutoSavingHours = (int)numericUpDown_collectDataForHours.Value;
			item.LimitTimeForAutoSavingMinutes = (int)numericUpDown_collectDataForMinutes.Value;
		}

		/// <summary>
		/// Shows the settings of the selected node's item; a node without an item shows the
		/// defaults of a new one.
		/// </summary>
		private void UpdateUiFromItem()
		{
			if (null == m_selectedNodeInfo)
			{
				groupBox_fileName.Enabled = false;
				return;
			}

			// The item is looked up without adding it, so selecting a node alone never creates an
			// item.
			AutoSaveItem item = m_tempAutoSaveSettings.GetItem(m_selectedNodeInfo.SourceDevice, m_selectedNodeInfo.SourceType, m_selectedNodeInfo.SourceSerial);
			if (null == item)
			{
				item = NewItem(m_selectedNodeInfo);
			}

			label_currentDevice.Text = Module1.FormatItemForUser(item);
			groupBox_fileName.Enabled = true;

			SetDisplayDirectory(item.FileDirectory);
			textBox_filePrefix.Text = item.FilePrefix;
			textBox_fileSuffix.Text = item.FileSuffix;
			checkBox_useTimeStamp.Checked = item.UseTimestampInsteadIfFileIndex;
			// A format that the combo box does not list leaves the previous selection in place.
			if (comboBox_fileFormat.Items.Contains(item.FileFormat))
			{
				comboBox_fileFormat.SelectedItem = item.FileFormat;
			}
			radio_SplitFilesInSubDirectories.Checked = item.LimitFilesPerSubDirectory;
			radio_AllFilesInSameDirectory.Checked = !item.LimitFilesPerSubDirectory;
			WinFormUtil.SetValueOfNud(numericUpDown_filesPerDirecoryLimit, item.MaxFilesPerDirectory);

			radio_LimitSaveInterval.Checked = (AutoSaveInterval.Time == item.LimitTimeBetweenSaves);
			radio_SaveEvery_Xth_Spectrum.Checked = (AutoSaveInterval.Updates == item.LimitTimeBetweenSaves);
			radio_SaveEverySpectrum.Checked = (AutoSaveInterval.None == item.LimitTimeBetweenSaves);
			WinFormUtil.SetValueOfNud(numericUpDown_timeBetweenSavesHours, item.LimitBetweenSavesHours);
			WinFormUtil.SetValueOfNud(numericUpDown_timeBetweenSavesMinutes, item.LimitBetweenSavesMinutes);
			WinFormUtil.SetValueOfNud(numericUpDown_timeBetweenSavesSeconds, (decimal)item.LimitBetweenSavesSeconds);
			WinFormUtil.SetValueOfNud(numericUpDown_SaveEvery_Xth_Spectrum, item.LimitBetweenSavesUpdates);
			radioButton_AverageSpectra.Checked = (SaveIntervalAction.Average == item.IntervalAction);
			radioButton_DiscardSpectra.Checked = (SaveIntervalAction.Discard == item.IntervalAction);

			radioButton_useCollectDataTimeLimitation.Checked = item.LimitTimeForAutoSaving;
			radioButton_SaveUntilDisabled.Checked = !item.LimitTimeForAutoSaving;
			WinFormUtil.SetValueOfNud(numericUpDown_collectDataForHours, item.LimitTimeForAutoSavingHours);
			WinFormUtil.SetValueOfNud(numericUpDown_collectDataForMinutes, item.LimitTimeForAutoSavingMinutes);

			// The handler runs once, after every field is set, so it sees the whole new state.
			OnUpdateFinalFileName(this, EventArgs.Empty);
		}

		/// <summary>
		/// The key is device, type and serial. A missing item is created and added, so later calls
		/// with the same tag return that same object.
		/// </summary>
		private AutoSaveItem GetOrAddItem(FTSGUIController.AutoSave.NodeTagDto nodeInfo)
		{
			AutoSaveItem item = m_tempAutoSaveSettings.GetItem(nodeInfo.SourceDevice, nodeInfo.SourceType, nodeInfo.SourceSerial);
			if (null == item)
			{
				item = NewItem(nodeInfo);
				m_tempAutoSaveSettings.AddItem(item);
			}
			return item;
		}

		private AutoSaveItem NewItem(FTSGUIController.AutoSave.NodeTagDto nodeInfo)
		{
			// The name is the type text, a space, then the friendly name, or SourceDevice when the
			// friendly name is null.
			string source = (null == nodeInfo.UserFriendlyName) ? nodeInfo.SourceDevice : nodeInfo.UserFriendlyName;
			AutoSaveItem item = new AutoSaveItem(ConvertToString(nodeInfo.SourceType) + " " + source, false);
			item.SourceDevice = nodeInfo.SourceDevice;
			item.SourceSerial = nodeInfo.SourceSerial;
			item.SourceType = nodeInfo.SourceType;
			return item;
		}
	}
}
