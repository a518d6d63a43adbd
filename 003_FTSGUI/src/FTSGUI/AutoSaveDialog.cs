/*
 * Lets the user set up auto-saving for each data source: a tree holds spectrum devices and groups
 * of non-empty spectrum, interferogram and raw traces, and the tabs edit file naming, output
 * directory, save interval and duration for the selected leaf. All edits go into a clone of the
 * settings given to the constructor, and the AutoSaveSettings property keeps returning the
 * passed-in object until ApplyAutoSaveSettingsIfValid succeeds and swaps the clone in. On a leaf
 * selection, UpdateItemFromUi runs while the previous selection is still stored, and
 * UpdateUiFromItem runs after the new one is stored. Validation rejects activated items without an
 * existing directory and pairs of items with identical naming settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FTSUserInterface.Settings;
using RalleLin;
using RalleLin.AutoSaveData;
using RalleLin.Data;
using RalleLin.FileIO;
using RalleLin.Settings;

namespace FTSGUI
{
	public partial class AutoSaveDialog : Form
	{
		/// <summary>
		/// Caption for each device tree node, keyed by save type; MakeDeviceGenericNode indexes it
		/// directly, so a save type without an entry throws KeyNotFoundException.
		/// </summary>
		private Dictionary<AutoSaveItemType, string> tvDevicesAndTracesLabels;
		private System.Windows.Forms.TextBox textBox_filePrefix;
		private System.Windows.Forms.TextBox textBox_fileSuffix;
		private System.Windows.Forms.CheckBox checkBox_useTimeStamp;
		private System.Windows.Forms.NumericUpDown numericUpDown_collectDataForMinutes;
		private System.Windows.Forms.NumericUpDown numericUpDown_collectDataForHours;
		private System.Windows.Forms.NumericUpDown numericUpDown_timeBetweenSavesSeconds;
		private System.Windows.Forms.NumericUpDown numericUpDown_timeBetweenSavesMinutes;
		private System.Windows.Forms.NumericUpDown numericUpDown_timeBetweenSavesHours;
		private System.Windows.Forms.NumericUpDown numericUpDown_filesPerDirecoryLimit;
		private System.Windows.Forms.ComboBox comboBox_fileFormat;
		private System.Windows.Forms.TreeView tvDevicesAndTraces;
		private System.Windows.Forms.FolderBrowserDialog m_folderBrowserDialog;
		private System.Windows.Forms.GroupBox groupBox_fileName;
		private System.Windows.Forms.Label label_Prefix;
		private System.Windows.Forms.Label label_Suffix;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button button_directoryBrowse;
		private System.Windows.Forms.Label lbl_Sources;
		private System.Windows.Forms.Label label_currentDevice;
		/// <summary>
		/// The five trace collections are read only by the Make*TracesNode builders, which list
		/// their non-empty traces.
		/// </summary>
		private ITraceCollection m_spectrumTraces;
		private ITraceCollection m_interferogramTraces;
		private ITraceCollection m_rawSpectrumTraces;
		private ITraceCollection m_rawInterferogramTraces;
		private ITraceCollection m_oscilloscopeSamplingTraces;
		/// <summary>
		/// The settings object handed out by the AutoSaveSettings property; it is replaced by the
		/// working copy only after validation passes.
		/// </summary>
		private RalleLin.Settings.AutoSaveSettings m_autoSaveSettings;
		/// <summary>
		/// Working copy cloned in the constructor; tree nodes and controls read from and write to
		/// this one, so Cancel leaves m_autoSaveSettings as passed in.
		/// </summary>
		private RalleLin.Settings.AutoSaveSettings m_tempAutoSaveSettings;
		/// <summary>
		/// Tag and node of the leaf last selected; both are set together in
		/// tvDevicesAndTraces_afterSelect.
		/// </summary>
		private FTSGUIController.AutoSave.NodeTagDto m_selectedNodeInfo;
		private TreeNode m_selectedNode;
		private System.Windows.Forms.RadioButton radio_SplitFilesInSubDirectories;
		private System.Windows.Forms.RadioButton radio_AllFilesInSameDirectory;
		private System.Windows.Forms.RadioButton radio_LimitSaveInterval;
		private System.Windows.Forms.RadioButton radio_SaveEverySpectrum;
		private System.Windows.Forms.ToolTip m_toolTip;
		private System.Windows.Forms.Label lbl_PreviewFileName;
		private System.Windows.Forms.ComboBox comboBox_saveDirectory;
		private System.Windows.Forms.RadioButton radioButton_useCollectDataTimeLimitation;
		private System.Windows.Forms.RadioButton radioButton_SaveUntilDisabled;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel_MainLayout;
		private System.Windows.Forms.TabControl tabControl_ConfigurationPages;
		private System.Windows.Forms.TabPage tabPage_File;
		private System.Windows.Forms.TabPage tabPage_Interval;
		private System.Windows.Forms.TabPage tabPage_Duration;
		private System.Windows.Forms.Panel panel_DialogButtons;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox groupBox_OutputDirectory;
		private System.Windows.Forms.Panel panel_GroupingTheDurationControls;
		private System.Windows.Forms.Panel panel_GroupingTheIntervalControls;
		private System.Windows.Forms.RadioButton radio_SaveEvery_Xth_Spectrum;
		private System.Windows.Forms.Label label_SaveEvery_Xth_spectrum;
		private System.Windows.Forms.NumericUpDown numericUpDown_SaveEvery_Xth_Spectrum;
		private System.Windows.Forms.GroupBox groupBox_BetweenSaves;
		private System.Windows.Forms.RadioButton radioButton_AverageSpectra;
		private System.Windows.Forms.RadioButton radioButton_DiscardSpectra;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Lets the dialog's content be embedded elsewhere: hiding OK/Cancel and dropping RowCount
		/// from 3 to 2 removes the fixed 32-pixel row that holds panel_DialogButtons, so the
		/// embedding host must apply settings itself.
		/// </summary>
		public TableLayoutPanel GetAutoSaveMainLayout()
		{
			btnOk.Visible = false;
			btnCancel.Visible = false;
			tableLayoutPanel_MainLayout.RowCount -= 1;
			return tableLayoutPanel_MainLayout;
		}

		public AutoSaveDialog(
			RalleLin.Settings.AutoSaveSettings currentAutoSaveSettings,
			ITraceCollection spectrumTraces,
			ITraceCollection interferogramTraces,
			ITraceCollection rawSpectrumTraces,
			ITraceCollection rawInterferogramTraces,
			ITraceCollection oscilloscopeSamplingTraces)
		{
			this.m_spectrumTraces = spectrumTraces;
			this.m_interferogramTraces = interferogramTraces;
			this.m_rawSpectrumTraces = rawSpectrumTraces;
			this.m_rawInterferogramTraces = rawInterferogramTraces;
			this.m_oscilloscopeSamplingTraces = oscilloscopeSamplingTraces;
			this.m_autoSaveSettings = currentAutoSaveSettings;
			// The clone must exist before the tree is built, because the node builders read
			// checked states from it.
			this.m_tempAutoSaveSettings = (RalleLin.Settings.AutoSaveSettings)currentAutoSaveSettings.Clone();

			// Controls must exist before the combo and tree are filled. Setting SelectedIndex in
			// SetupFileFormatCombo raises SelectedIndexChanged, which reads the prefix and suffix
			// text boxes to build the preview.
			InitializeComponent();

			SetupFileFormatCombo(comboBox_fileFormat);
			SetupTreeView();

			// Runs last because it needs the finished tree; setting SelectedNode raises the select
			// events that load the chosen item into the controls.
			MakeInitialSelection();
		}

		public void LoadHistory(ApplicationHistory history)
		{
			// Empty and duplicate entries are skipped by AddDirectory, so the combo ends up with
			// distinct non-empty paths in history order.
			foreach(string directory in history.RecentAutoSaveDirectories.List)
			{
				AddDirectory(directory);
			}

			// With no usable history the combo stays disabled until Browse adds a directory
			// through SetDisplayDirectory.
			if(comboBox_saveDirectory.Items.Count == 0)
			{
				comboBox_saveDirectory.Enabled = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public RalleLin.Settings.AutoSaveSettings AutoSaveSettings
		{
			get { return this.m_autoSaveSettings; }
		}

		public bool CanUpdateAutoSaveSettings()
		{
			// We go through the UI and collect what's on the user interface. After that we check
			// that Autosave is ok to be enabled and whether or not it's a good idea
			UpdateItemFromUi();
			// Only activated items are validated and announced; inactive items may keep invalid
			// directories.
			List<AutoSaveItem> activatedItems = this.m_tempAutoSaveSettings.GetAllActivatedItems();
			if (!ValidateSettingsOfAutoSaveItems(activatedItems))
			{
				// btnOk has DialogResult.OK, which the button assigns to the form before its Click
				// handler runs; resetting it to None here keeps the dialog open so the user can
				// correct the input.
				DialogResult = DialogResult.None;
				return false;
			}

			// Display message box informing the user that AutoSaving has been activated
			if (activatedItems.Count > 0)
			{
				DisplayAutoSaveMessage(activatedItems);
			}
			return true;
		}

		public bool ApplyAutoSaveSettingsIfValid()
		{
			bool canUpdateAutoSaveSettings = CanUpdateAutoSaveSettings();
			if (canUpdateAutoSaveSettings)
			{
				// After this, both fields refer to the same object, so later edits made through
				// the controls also change the settings returned by AutoSaveSettings.
				this.m_autoSaveSettings = this.m_tempAutoSaveSettings;
			}

			return (canUpdateAutoSaveSettings);
		}

		/// <summary>
		/// Joins the item names with commas and a final " and ": for three items A, B, C, count
		/// reaches 1 (", "), then 2, which equals Count - 1 (" and "), then 3 (nothing), giving "A,
		/// B and C". Two items give "A and B", and one item gives "A".
		/// </summary>
		public void DisplayAutoSaveMessage(List<AutoSaveItem> activatedItems)
		{
			System.Text.StringBuilder message = new System.Text.StringBuilder(50);

			message.Append("This will Start Auto Saving\r\n");

			int count         = 0;
			int activatedItem = activatedItems.Count;

			foreach (AutoSaveItem currentItem in activatedItems)
			{
				message.Append(Module1.FormatItemForUser(currentItem));
				count++;

				if (count == activatedItem - 1)
				{
					message.Append(" and ");
				}
				else if (activatedItem > 1)
				{
					if (count < activatedItem - 1)
					{
						message.Append(", ");
					}
				}
			}

			message.Append(".\r\n");
			message.Append("- Spectra will be stored on the next retrieval.\r\n");
			message.Append("- To stop saving, open this dialog again and uncheck the items in the list to the left.");

			MessageBox.Show(Form.ActiveForm, message.ToString(), "Starting Autosave", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
		}

		public bool ValidateSettingsOfAutoSaveItems(List<AutoSaveItem> activatedItem)
		{
			foreach (AutoSaveItem curAutoSaveItem in activatedItem)
			{
				// The checks stop at the first item whose directory does not exist; the rest are
				// not examined.
				if (false == System.IO.Directory.Exists(curAutoSaveItem.FileDirectory))
				{
					String message = "Auto saving can't be activated for '" + curAutoSaveItem.Name + "'. There is no valid directory specified.";

					MessageBox.Show(Form.ActiveForm, message, "Input error!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return false;
				}
			}

			// Compares every ordered pair and skips an item against itself. Items clash only when
			// directory, prefix, suffix, timestamp flag and format all match; a single difference,
			// such as one item saving CSV and the other SPC, lets both pass. String comparisons
			// are case-sensitive, and only the first clashing pair found is reported.
			foreach (AutoSaveItem item1 in activatedItem)
			{
				foreach (AutoSaveItem item2 in activatedItem)
				{
					if (false == Object.ReferenceEquals(item1, item2) &&
						(item1.FileDirectory).Equals(item2.FileDirectory) &&
						(item1.FilePrefix).Equals(item2.FilePrefix) &&
						(item1.FileSuffix).Equals(item2.FileSuffix) &&
						 item1.UseTimestampInsteadIfFileIndex == item2.UseTimestampInsteadIfFileIndex &&
						 item1.FileFormat == item2.FileFormat)
					{
						// This will be a pain for the users, but implementation will *FAR* be easier this way.
						// When its time to auto save, one would only have to check if a save is required without
						// having to keep track of other auto save activities.
						String message = "Auto saving can't be activated. '"
										 + Module1.FormatItemForUser(item1) + "' and '"
										 + Module1.FormatItemForUser(item2) +
										 "' have the same settings. These two options will overwrite each other. Change their output directories, file prefixes or file suffixes to make sure the don't produce the same file names.";
						MessageBox.Show(Form.ActiveForm, message, "Input error!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return false;
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Maps a save type to a fixed label. Any type not listed here, including values added to
		/// the enum later, yields "NotSpecified".
		/// </summary>
		private string ConvertToString(AutoSaveItemType sourceType)
		{
			string enumAsString = "NotSpecified";
			if (AutoSaveItemType.Spectrum == sourceType)
			{
				enumAsString = "Spectra";
			}
			else if (AutoSaveItemType.Interferogram == sourceType)
			{
				enumAsString = "Interferograms";
			}
			else if (AutoSaveItemType.SpectrumTrace == sourceType)
			{
				enumAsString = "SpectrumTrace";
			}
			else if (AutoSaveItemType.InterferogramTrace == sourceType)
			{
				enumAsString = "InterferogramTrace";
			}
			else if (AutoSaveItemType.RawSpectrum == sourceType)
			{
				enumAsString = "RawSpectra";
			}
			else if (AutoSaveItemType.RawInterferogram == sourceType)
			{
				enumAsString = "RawInterferograms";
			}
			else if (AutoSaveItemType.RawSpectrumTrace == sourceType)
			{
				enumAsString = "RawSpectrumTrace";
			}
			else if (AutoSaveItemType.RawInterferogramTrace == sourceType)
			{
				enumAsString = "RawInterferogramTrace";
			}
			return enumAsString;
		}



		/// <summary>
		/// Shared by the timestamp checkbox and both directory radio buttons. The
		/// files-per-directory limit is editable only while splitting into sub directories is
		/// chosen, and the preview is refreshed in every case.
		/// </summary>
		private void checkBox_useTimeStamp_CheckedChanged(object sender, EventArgs e)
		{
			this.numericUpDown_filesPerDirecoryLimit.Enabled = this.radio_SplitFilesInSubDirectories.Checked;
			this.OnUpdateFinalFileName(sender, e);
		}

		/// <summary>
		/// The form closes on its own through btnOk's DialogResult unless validation resets
		/// DialogResult to None.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			ApplyAutoSaveSettingsIfValid();
		}

		private void button_directoryBrowse_Click(object sender, EventArgs e)
		{
			MakeInitialSelectorForFolderBrowserDialog();
			if (DialogResult.OK == m_folderBrowserDialog.ShowDialog())
			{
				SetDisplayDirectory(m_folderBrowserDialog.SelectedPath);
			}
		}

		/// <summary>
		/// Preselects the combo's current directory in the browser only when it still exists on
		/// disk; otherwise the browser keeps whatever SelectedPath it last had.
		/// </summary>
		private void MakeInitialSelectorForFolderBrowserDialog()
		{
			String selectedDir = comboBox_saveDirectory.SelectedItem as String;
			if (false == String.IsNullOrEmpty(selectedDir) && System.IO.Directory.Exists(selectedDir))
			{
				m_folderBrowserDialog.SelectedPath = selectedDir;
			}
		}

		private void SetupFileFormatCombo(ComboBox combo)
		{
			// The items are boxed enum values, so OnUpdateFinalFileName and the
			// SelectedIndexChanged handler can cast SelectedItem straight back to
			// SpectrumFileFormat.
			combo.Items.AddRange(
				new object[] {
							SpectrumFileFormat.CSV,
							SpectrumFileFormat.SPC,
							SpectrumFileFormat.ThorlabsSPF2,
							SpectrumFileFormat.MatlabVersion5,
							SpectrumFileFormat.JCampDX,
							SpectrumFileFormat.Text});
			// Index 2 is ThorlabsSPF2, the default format of an auto-save item; reordering the list
			// changes the default format.
			combo.SelectedIndex = 2;
		}

		/// <summary>
		/// Builds the "Raw Interferogram traces" group. Each non-empty trace gets a leaf named by
		/// its letter string for the raw-interferogram view, and its settings key is that name, the
		/// type and an empty serial. The leaf starts checked only if a stored item exists and is
		/// activated, and the group is added only when at least one leaf exists.
		/// </summary>
		private void MakeRawInterferogramTracesNode()
		{
			List<TreeNode> colTreeNodes = new List<TreeNode>();
			foreach(Trace currentTrace in this.m_rawInterferogramTraces.NonEmptyTraces())
			{
				string TraceName = Trace.GetLetterStringFromIndex((uint)(currentTrace.Index), DisplayView.RawInterferogram);
				TreeNode interferogramTraceTreeNode = new TreeNode(TraceName);
				interferogramTraceTreeNode.Tag = new FTSGUIController.AutoSave.NodeTagDto(TraceName, string.Empty, AutoSaveItemType.RawInterferogramTrace);

				var item = m_tempAutoSaveSettings.GetItem(TraceName, AutoSaveItemType.RawInterferogramTrace, string.Empty);
				if (null != item)
				{
					interferogramTraceTreeNode.Checked = (item.AutoSaveActivated);
				}
				colTreeNodes.Add(interferogramTraceTreeNode);
			}

			if(colTreeNodes.Count > 0)
			{
				TreeNode interferogramTraceTreeNodes = new TreeNode("Raw Interferogram traces", colTreeNodes.ToArray());
				this.tvDevicesAndTraces.Nodes.Add(interferogramTraceTreeNodes);
			}
		}

		/// <summary>
		/// Same pattern for raw spectrum traces: one leaf per non-empty trace, keyed by letter
		/// name, RawSpectrumTrace and an empty serial. No group node is added when the collection
		/// has no non-empty traces.
		/// </summary>
		private void MakeRawSpectrumTracesNode()
		{
			List<TreeNode> colTreeNodes = new List<TreeNode>();
			foreach(Trace currentTrace in this.m_rawSpectrumTraces.NonEmptyTraces())
			{
				string TraceName = Trace.GetLetterStringFromIndex((uint)currentTrace.Index, DisplayView.RawSpectrum);
				TreeNode spectrumTraceTreeNode = new TreeNode(TraceName);
				FTSGUIController.AutoSave.NodeTagDto trace = new FTSGUIController.AutoSave.NodeTagDto(TraceName, string.Empty, AutoSaveItemType.RawSpectrumTrace);
				spectrumTraceTreeNode.Tag = trace;

				var item = m_tempAutoSaveSettings.GetItem(TraceName, AutoSaveItemType.RawSpectrumTrace, string.Empty);
				if(object.ReferenceEquals(null, item) == false)
				{
					spectrumTraceTreeNode.Checked = item.AutoSaveActivated;
				}
				colTreeNodes.Add(spectrumTraceTreeNode);
			}

			if(colTreeNodes.Count > 0)
			{
				TreeNode spectrumTraceTreeNodes = new TreeNode("Raw Spectrum traces", colTreeNodes.ToArray());
				this.tvDevicesAndTraces.Nodes.Add(spectrumTraceTreeNodes);
			}
		}

		/// <summary>
		/// Same pattern for interferogram traces, keyed by letter name, InterferogramTrace and an
		/// empty serial.
		/// </summary>
		private void MakeInterferogramTracesNode()
		{
			List<TreeNode> colTreeNodes = new List<TreeNode>();
			foreach(Trace currentTrace in this.m_interferogramTraces.NonEmptyTraces())
			{
				string TraceName = Trace.GetLetterStringFromIndex((uint)currentTrace.Index, DisplayView.Interferogram);
				TreeNode interferogramTraceTreeNode = new TreeNode(TraceName);
				interferogramTraceTreeNode.Tag = new FTSGUIController.AutoSave.NodeTagDto(TraceName, string.Empty, AutoSaveItemType.InterferogramTrace);

				var item = m_tempAutoSaveSettings.GetItem(TraceName, AutoSaveItemType.InterferogramTrace, string.Empty);
				if(null != item)
				{
					interferogramTraceTreeNode.Checked = (item.AutoSaveActivated);
				}
				colTreeNodes.Add(interferogramTraceTreeNode);
			}

			if(colTreeNodes.Count > 0)
			{
				TreeNode interferogramTraceTreeNodes = new TreeNode("Interferogram traces", colTreeNodes.ToArray());
				this.tvDevicesAndTraces.Nodes.Add(interferogramTraceTreeNodes);
			}
		}

		/// <summary>
		/// Same pattern for spectrum traces, keyed by letter name, SpectrumTrace and an empty
		/// serial.
		/// </summary>
		private void MakeSpectrumTracesNode()
		{
			List<TreeNode> colTreeNodes = new List<TreeNode>();
			foreach(Trace currentTrace in this.m_spectrumTraces.NonEmptyTraces())
			{
				string TraceName = Trace.GetLetterStringFromIndex((uint)currentTrace.Index, DisplayView.Spectrum);
				TreeNode spectrumTraceTreeNode = new TreeNode(TraceName);
				FTSGUIController.AutoSave.NodeTagDto trace = new FTSGUIController.AutoSave.NodeTagDto(TraceName, string.Empty, AutoSaveItemType.SpectrumTrace);
				spectrumTraceTreeNode.Tag = trace;

				var item = m_tempAutoSaveSettings.GetItem(TraceName, AutoSaveItemType.SpectrumTrace, string.Empty);
				if(object.ReferenceEquals(null, item) == false)
				{
					spectrumTraceTreeNode.Checked = (item.AutoSaveActivated);
				}
				colTreeNodes.Add(spectrumTraceTreeNode);
			}

			if(colTreeNodes.Count > 0)
			{
				TreeNode spectrumTraceTreeNodes = new TreeNode("Spectrum traces", colTreeNodes.ToArray());
				this.tvDevicesAndTraces.Nodes.Add(spectrumTraceTreeNodes);
			}
		}

		/// <summary>
		/// Adds one top-level node per spectrum device that the device manager lists, in the order
		/// it returns them.
		/// </summary>
		private void MakeAllDevicesNodes()
		{
			foreach(ISpectrumDevice device in GlobalData.DeviceManager().ListAll<ISpectrumDevice>())
			{
				TreeNode deviceNode = MakeNodeForDevice(device);
				tvDevicesAndTraces.Nodes.Add(deviceNode);
			}
		}

		/// <summary>
		/// Device items are keyed by model, save type and serial, so two devices of the same model
		/// stay separate as long as their serials differ. A node is checked only when its stored
		/// item is both activated and has SaveThisNow set; a missing item leaves it unchecked.
		/// </summary>
		private TreeNode MakeDeviceGenericNode(ISpectrumDevice device, AutoSaveItemType saveType)
		{
			FTSGUIController.AutoSave.NodeTagDto data = new FTSGUIController.AutoSave.NodeTagDto(device.GetDeviceModel(), device.GetSerial(), saveType);
			AutoSaveItem item = m_tempAutoSaveSettings.GetItem(device.GetDeviceModel(), saveType, device.GetSerial());

			TreeNode node = new TreeNode(tvDevicesAndTracesLabels[saveType]);
			node.Tag = data;

			if(null != item)
			{
				node.Checked = ((item.AutoSaveActivated)
							   && item.SaveThisNow);
			}

			return (node);
		}

		/// <summary>
		/// Picks the first checked child of any top-level node, in tree order. If none is checked,
		/// it picks the first child of the first top-level node that has children, and if no node
		/// has children, nothing is selected.
		/// </summary>
		private void MakeInitialSelection()
		{
			foreach(TreeNode deviceTreeNode in tvDevicesAndTraces.Nodes)
			{
				foreach(TreeNode childNode in deviceTreeNode.Nodes)
				{
					// we only check the 'first level of' nodes.
					if(childNode.Checked)
					{
						tvDevicesAndTraces.SelectedNode = childNode;
						return;
					}
				}
			}

			// if there's nothing selected we make the selection of the first device
			foreach(TreeNode device in tvDevicesAndTraces.Nodes)
			{
				foreach(TreeNode childNode in device.Nodes)
				{
					// Select the first children of the first device
					tvDevicesAndTraces.SelectedNode = childNode;
					return;
				}
			}
		}

		/// <summary>
		/// The tree is drawn entirely by the owner. Top-level group nodes are painted by hand as a
		/// stripe starting at x = 1 and 1.2 times the text width wide; for example, 100-pixel-wide
		/// bounds give a 120-pixel stripe. All child nodes use default drawing.
		/// </summary>
		private void tvDevicesAndTraces_DrawNode(object sender, DrawTreeNodeEventArgs e)
		{
			if(IsFirstLevel(e.Node))
			{
				Color backgroundColor;
				Color foregroundColor;
				// Get Background color and text color in accordance with drawing state of tree
				if((e.State & TreeNodeStates.Selected) != 0)
				{
					//  for selected node
					backgroundColor = System.Drawing.SystemColors.Highlight;
					foregroundColor = System.Drawing.SystemColors.HighlightText;
				}
				else
				{
					if((e.State & TreeNodeStates.Hot) != 0)
					{
						// for hot-tracked node
						backgroundColor = System.Drawing.SystemColors.HotTrack;
						foregroundColor = System.Drawing.SystemColors.HighlightText;
					}
					else
					{
						//  for other nodes
						backgroundColor = e.Node.BackColor;
						foregroundColor = e.Node.ForeColor;
					}
				}

				// Draw background node stripe
				Rectangle textMargin = e.Node.Bounds;
				Rectangle rectStripe = e.Node.Bounds;
				int width = (int)(textMargin.Width * 1.2);
				Rectangle rect = new Rectangle(1, rectStripe.Top, width, textMargin.Height);
				System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(backgroundColor);
				e.Graphics.FillRectangle(brush, rect);

				// Draw node text
				TextRenderer.DrawText(e.Graphics, e.Node.Text, e.Node.NodeFont, rect, foregroundColor, backgroundColor);

				// Draw focus rectangle around node text if node is selected and tree has focus
				if((e.State & TreeNodeStates.Focused) != 0)
				{
					ControlPaint.DrawFocusRectangle(e.Graphics, rect, foregroundColor, backgroundColor);
				}
				e.DrawDefault = false;
			}
			else
			{
				e.DrawDefault = true;
			}
		}

		/// <summary>
		/// A node without a parent is a top-level group or device node.
		/// </summary>
		private bool IsFirstLevel(TreeNode node)
		{
			bool isFirstLevel = (null == node.Parent);
			// This is the root node.
			return (isFirstLevel);
		}

		private void tvDevicesAndTraces_afterSelect(object sender, TreeViewEventArgs e)
		{
			// If the node has any children it's not a 'leaf' node.
			if(0 != e.Node.GetNodeCount(true))
			{
				return;
			}

			// We have to update the settings before updating the selection
			UpdateItemFromUi();

			m_selectedNodeInfo = e.Node.Tag as FTSGUIController.AutoSave.NodeTagDto;
			m_selectedNode = e.Node;

			UpdateUiFromItem();
		}

		/// <summary>
		/// Cancelling here keeps group nodes from ever becoming the selection, so the afterSelect
		/// handler and m_selectedNode only ever see leaves.
		/// </summary>
		private void tvDevicesAndTraces_beforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			if(0 != e.Node.GetNodeCount(true))
			{
				//if the node has any children it's not a leaf node. We can't be selecting it.
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Returns true only when a stored item exists for this key and is activated; a missing
		/// item counts as not activated.
		/// </summary>
		private bool IsThereAnotherOneActivatingThis(String sourceDevice, AutoSaveItemType sourceType, String sourceSerial)
		{
			var thisItem = m_tempAutoSaveSettings.GetItem(sourceDevice, sourceType, sourceSerial);
			if(null != thisItem)
			{
				if(thisItem.AutoSaveActivated)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Creates the controls and wires the handlers. The file-name group starts disabled.
		/// Numeric limits are 1 or more for files per directory, 0–59 for seconds (three decimals)
		/// and minutes, 0–99 for interval hours, and 2–10000 for every-Nth saves. The main layout
		/// has three rows, with the last one fixed at 32 pixels for the buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoSaveDialog));
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox_fileName = new System.Windows.Forms.GroupBox();
			this.lbl_PreviewFileName = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.comboBox_fileFormat = new System.Windows.Forms.ComboBox();
			this.checkBox_useTimeStamp = new System.Windows.Forms.CheckBox();
			this.label_Suffix = new System.Windows.Forms.Label();
			this.label_Prefix = new System.Windows.Forms.Label();
			this.textBox_fileSuffix = new System.Windows.Forms.TextBox();
			this.textBox_filePrefix = new System.Windows.Forms.TextBox();
			this.comboBox_saveDirectory = new System.Windows.Forms.ComboBox();
			this.radio_SplitFilesInSubDirectories = new System.Windows.Forms.RadioButton();
			this.radio_AllFilesInSameDirectory = new System.Windows.Forms.RadioButton();
			this.button_directoryBrowse = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.numericUpDown_filesPerDirecoryLimit = new System.Windows.Forms.NumericUpDown();
			this.radio_LimitSaveInterval = new System.Windows.Forms.RadioButton();
			this.radio_SaveEverySpectrum = new System.Windows.Forms.RadioButton();
			this.numericUpDown_timeBetweenSavesSeconds = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.numericUpDown_timeBetweenSavesMinutes = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_timeBetweenSavesHours = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.numericUpDown_collectDataForMinutes = new System.Windows.Forms.NumericUpDown();
			this.numericUpDown_collectDataForHours = new System.Windows.Forms.NumericUpDown();
			this.m_folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.tvDevicesAndTraces = new System.Windows.Forms.TreeView();
			this.label_currentDevice = new System.Windows.Forms.Label();
			this.lbl_Sources = new System.Windows.Forms.Label();
			this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.tabPage_File = new System.Windows.Forms.TabPage();
			this.groupBox_OutputDirectory = new System.Windows.Forms.GroupBox();
			this.tabPage_Interval = new System.Windows.Forms.TabPage();
			this.panel_GroupingTheIntervalControls = new System.Windows.Forms.Panel();
			this.label_SaveEvery_Xth_spectrum = new System.Windows.Forms.Label();
			this.numericUpDown_SaveEvery_Xth_Spectrum = new System.Windows.Forms.NumericUpDown();
			this.radio_SaveEvery_Xth_Spectrum = new System.Windows.Forms.RadioButton();
			this.tabPage_Duration = new System.Windows.Forms.TabPage();
			this.panel_GroupingTheDurationControls = new System.Windows.Forms.Panel();
			this.radioButton_useCollectDataTimeLimitation = new System.Windows.Forms.RadioButton();
			this.radioButton_SaveUntilDisabled = new System.Windows.Forms.RadioButton();
			this.tableLayoutPanel_MainLayout = new System.Windows.Forms.TableLayoutPanel();
			this.tabControl_ConfigurationPages = new System.Windows.Forms.TabControl();
			this.panel_DialogButtons = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBox_BetweenSaves = new System.Windows.Forms.GroupBox();
			this.radioButton_DiscardSpectra = new System.Windows.Forms.RadioButton();
			this.radioButton_AverageSpectra = new System.Windows.Forms.RadioButton();
			this.groupBox_fileName.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_filesPerDirecoryLimit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_timeBetweenSavesSeconds)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_timeBetweenSavesMinutes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_timeBetweenSavesHours)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_collectDataForMinutes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_collectDataForHours)).BeginInit();
			this.tabPage_File.SuspendLayout();
			this.groupBox_OutputDirectory.SuspendLayout();
			this.tabPage_Interval.SuspendLayout();
			this.panel_GroupingTheIntervalControls.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SaveEvery_Xth_Spectrum)).BeginInit();
			this.tabPage_Duration.SuspendLayout();
			this.panel_GroupingTheDurationControls.SuspendLayout();
			this.tableLayoutPanel_MainLayout.SuspendLayout();
			this.tabControl_ConfigurationPages.SuspendLayout();
			this.panel_DialogButtons.SuspendLayout();
			this.panel1.SuspendLayout();
			this.groupBox_BetweenSaves.SuspendLayout();
			this.SuspendLayout();
			//
			// btnOk
			//
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(420, 3);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 18;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			//
			// btnCancel
			//
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(501, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 19;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			//
			// groupBox_fileName
			//
			this.groupBox_fileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_fileName.Controls.Add(this.lbl_PreviewFileName);
			this.groupBox_fileName.Controls.Add(this.label11);
			this.groupBox_fileName.Controls.Add(this.comboBox_fileFormat);
			this.groupBox_fileName.Controls.Add(this.checkBox_useTimeStamp);
			this.groupBox_fileName.Controls.Add(this.label_Suffix);
			this.groupBox_fileName.Controls.Add(this.label_Prefix);
			this.groupBox_fileName.Controls.Add(this.textBox_fileSuffix);
			this.groupBox_fileName.Controls.Add(this.textBox_filePrefix);
			this.groupBox_fileName.Enabled = false;
			this.groupBox_fileName.Location = new System.Drawing.Point(24, 159);
			this.groupBox_fileName.Name = "groupBox_fileName";
			this.groupBox_fileName.Size = new System.Drawing.Size(542, 153);
			this.groupBox_fileName.TabIndex = 2;
			this.groupBox_fileName.TabStop = false;
			this.groupBox_fileName.Text = "File Name";
			//
			// lbl_PreviewFileName
			//
			this.lbl_PreviewFileName.AutoSize = true;
			this.lbl_PreviewFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbl_PreviewFileName.Location = new System.Drawing.Point(48, 115);
			this.lbl_PreviewFileName.Name = "lbl_PreviewFileName";
			this.lbl_PreviewFileName.Size = new System.Drawing.Size(162, 13);
			this.lbl_PreviewFileName.TabIndex = 13;
			this.lbl_PreviewFileName.Text = "File Names will be on the format: ";
			//
			// label11
			//
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(312, 24);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(58, 13);
			this.label11.TabIndex = 5;
			this.label11.Text = "File Format";
			this.m_toolTip.SetToolTip(this.label11, "Sets the File Format to Save In");
			//
			// comboBox_fileFormat
			//
			this.comboBox_fileFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_fileFormat.FormattingEnabled = true;
			this.comboBox_fileFormat.Location = new System.Drawing.Point(315, 37);
			this.comboBox_fileFormat.Name = "comboBox_fileFormat";
			this.comboBox_fileFormat.Size = new System.Drawing.Size(121, 21);
			this.comboBox_fileFormat.TabIndex = 7;
			this.m_toolTip.SetToolTip(this.comboBox_fileFormat, "Sets the File Format to Save In");
			this.comboBox_fileFormat.SelectedIndexChanged += new System.EventHandler(this.comboBox_fileFormat_SelectedIndexChanged);
			//
			// checkBox_useTimeStamp
			//
			this.checkBox_useTimeStamp.AutoSize = true;
			this.checkBox_useTimeStamp.Location = new System.Drawing.Point(51, 80);
			this.checkBox_useTimeStamp.Name = "checkBox_useTimeStamp";
			this.checkBox_useTimeStamp.Size = new System.Drawing.Size(258, 17);
			this.checkBox_useTimeStamp.TabIndex = 10;
			this.checkBox_useTimeStamp.Text = "Use Timestamp in File Name Instead of File Index";
			this.m_toolTip.SetToolTip(this.checkBox_useTimeStamp, "If Checked Then the Saved Files Will Contain the Date and Time of Measurement");
			this.checkBox_useTimeStamp.UseVisualStyleBackColor = true;
			this.checkBox_useTimeStamp.CheckedChanged += new System.EventHandler(this.checkBox_useTimeStamp_CheckedChanged);
			//
			// label_Suffix
			//
			this.label_Suffix.AutoSize = true;
			this.label_Suffix.Location = new System.Drawing.Point(166, 22);
			this.label_Suffix.Name = "label_Suffix";
			this.label_Suffix.Size = new System.Drawing.Size(83, 13);
			this.label_Suffix.TabIndex = 1;
			this.label_Suffix.Text = "File Name Suffix";
			this.m_toolTip.SetToolTip(this.label_Suffix, "Define a common suffix for the spectrum file names");
			//
			// label_Prefix
			//
			this.label_Prefix.AutoSize = true;
			this.label_Prefix.Location = new System.Drawing.Point(24, 24);
			this.label_Prefix.Name = "label_Prefix";
			this.label_Prefix.Size = new System.Drawing.Size(83, 13);
			this.label_Prefix.TabIndex = 1;
			this.label_Prefix.Text = "File Name Prefix";
			this.m_toolTip.SetToolTip(this.label_Prefix, "Define a common prefix for the spectrum file names");
			//
			// textBox_fileSuffix
			//
			this.textBox_fileSuffix.Location = new System.Drawing.Point(169, 38);
			this.textBox_fileSuffix.Name = "textBox_fileSuffix";
			this.textBox_fileSuffix.Size = new System.Drawing.Size(140, 20);
			this.textBox_fileSuffix.TabIndex = 6;
			this.m_toolTip.SetToolTip(this.textBox_fileSuffix, "Define a common suffix for the spectrum file names");
			this.textBox_fileSuffix.TextChanged += new System.EventHandler(this.OnUpdateFinalFileName);
			//
			// textBox_filePrefix
			//
			this.textBox_filePrefix.Location = new System.Drawing.Point(23, 39);
			this.textBox_filePrefix.Name = "textBox_filePrefix";
			this.textBox_filePrefix.Size = new System.Drawing.Size(140, 20);
			this.textBox_filePrefix.TabIndex = 5;
			this.m_toolTip.SetToolTip(this.textBox_filePrefix, "Define a common prefix for the spectrum file names");
			this.textBox_filePrefix.TextChanged += new System.EventHandler(this.OnUpdateFinalFileName);
			//
			// comboBox_saveDirectory
			//
			this.comboBox_saveDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox_saveDirectory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_saveDirectory.FormattingEnabled = true;
			this.comboBox_saveDirectory.Location = new System.Drawing.Point(16, 19);
			this.comboBox_saveDirectory.Name = "comboBox_saveDirectory";
			this.comboBox_saveDirectory.Size = new System.Drawing.Size(414, 21);
			this.comboBox_saveDirectory.TabIndex = 14;
			//
			// radio_SplitFilesInSubDirectories
			//
			this.radio_SplitFilesInSubDirectories.AutoSize = true;
			this.radio_SplitFilesInSubDirectories.Location = new System.Drawing.Point(51, 82);
			this.radio_SplitFilesInSubDirectories.Name = "radio_SplitFilesInSubDirectories";
			this.radio_SplitFilesInSubDirectories.Size = new System.Drawing.Size(189, 17);
			this.radio_SplitFilesInSubDirectories.TabIndex = 12;
			this.radio_SplitFilesInSubDirectories.TabStop = true;
			this.radio_SplitFilesInSubDirectories.Text = "Split Files into Sub Directories with:";
			this.radio_SplitFilesInSubDirectories.UseVisualStyleBackColor = true;
			this.radio_SplitFilesInSubDirectories.CheckedChanged += new System.EventHandler(this.checkBox_useTimeStamp_CheckedChanged);
			//
			// radio_AllFilesInSameDirectory
			//
			this.radio_AllFilesInSameDirectory.AutoSize = true;
			this.radio_AllFilesInSameDirectory.Location = new System.Drawing.Point(51, 59);
			this.radio_AllFilesInSameDirectory.Name = "radio_AllFilesInSameDirectory";
			this.radio_AllFilesInSameDirectory.Size = new System.Drawing.Size(174, 17);
			this.radio_AllFilesInSameDirectory.TabIndex = 11;
			this.radio_AllFilesInSameDirectory.TabStop = true;
			this.radio_AllFilesInSameDirectory.Text = "Save All Files in Same Directory";
			this.radio_AllFilesInSameDirectory.UseVisualStyleBackColor = true;
			this.radio_AllFilesInSameDirectory.CheckedChanged += new System.EventHandler(this.checkBox_useTimeStamp_CheckedChanged);
			//
			// button_directoryBrowse
			//
			this.button_directoryBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_directoryBrowse.Location = new System.Drawing.Point(464, 17);
			this.button_directoryBrowse.Name = "button_directoryBrowse";
			this.button_directoryBrowse.Size = new System.Drawing.Size(72, 23);
			this.button_directoryBrowse.TabIndex = 4;
			this.button_directoryBrowse.Text = "Browse...";
			this.button_directoryBrowse.UseVisualStyleBackColor = true;
			this.button_directoryBrowse.Click += new System.EventHandler(this.button_directoryBrowse_Click);
			//
			// label10
			//
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(302, 84);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(86, 13);
			this.label10.TabIndex = 3;
			this.label10.Text = "files per directory";
			//
			// numericUpDown_filesPerDirecoryLimit
			//
			this.numericUpDown_filesPerDirecoryLimit.Location = new System.Drawing.Point(249, 79);
			this.numericUpDown_filesPerDirecoryLimit.Name = "numericUpDown_filesPerDirecoryLimit";
			this.numericUpDown_filesPerDirecoryLimit.Size = new System.Drawing.Size(47, 20);
			this.numericUpDown_filesPerDirecoryLimit.TabIndex = 9;
			this.numericUpDown_filesPerDirecoryLimit.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			//
			// radio_LimitSaveInterval
			//
			this.radio_LimitSaveInterval.AutoSize = true;
			this.radio_LimitSaveInterval.Location = new System.Drawing.Point(15, 68);
			this.radio_LimitSaveInterval.Name = "radio_LimitSaveInterval";
			this.radio_LimitSaveInterval.Size = new System.Drawing.Size(183, 17);
			this.radio_LimitSaveInterval.TabIndex = 19;
			this.radio_LimitSaveInterval.TabStop = true;
			this.radio_LimitSaveInterval.Text = "Minimum Interval Between Save: ";
			this.radio_LimitSaveInterval.UseVisualStyleBackColor = true;
			//
			// radio_SaveEverySpectrum
			//
			this.radio_SaveEverySpectrum.AutoSize = true;
			this.radio_SaveEverySpectrum.Location = new System.Drawing.Point(15, 14);
			this.radio_SaveEverySpectrum.Name = "radio_SaveEverySpectrum";
			this.radio_SaveEverySpectrum.Size = new System.Drawing.Size(195, 17);
			this.radio_SaveEverySpectrum.TabIndex = 18;
			this.radio_SaveEverySpectrum.TabStop = true;
			this.radio_SaveEverySpectrum.Text = "Save Every Spectrum/Interferogram";
			this.radio_SaveEverySpectrum.UseVisualStyleBackColor = true;
			this.radio_SaveEverySpectrum.CheckedChanged += new System.EventHandler(this.radio_SaveEverySpectrum_CheckedChanged);
			//
			// numericUpDown_timeBetweenSavesSeconds
			//
			this.numericUpDown_timeBetweenSavesSeconds.DecimalPlaces = 3;
			this.numericUpDown_timeBetweenSavesSeconds.Location = new System.Drawing.Point(442, 66);
			this.numericUpDown_timeBetweenSavesSeconds.Maximum = new decimal(new int[] {
			59,
			0,
			0,
			0});
			this.numericUpDown_timeBetweenSavesSeconds.Name = "numericUpDown_timeBetweenSavesSeconds";
			this.numericUpDown_timeBetweenSavesSeconds.Size = new System.Drawing.Size(61, 20);
			this.numericUpDown_timeBetweenSavesSeconds.TabIndex = 17;
			//
			// label9
			//
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(509, 70);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(56, 13);
			this.label9.TabIndex = 3;
			this.label9.Text = "[seconds].";
			//
			// label8
			//
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(368, 70);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(70, 13);
			this.label8.TabIndex = 3;
			this.label8.Text = "[minutes] and";
			//
			// label7
			//
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(253, 70);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(60, 13);
			this.label7.TabIndex = 2;
			this.label7.Text = "[hours] and";
			//
			// numericUpDown_timeBetweenSavesMinutes
			//
			this.numericUpDown_timeBetweenSavesMinutes.Location = new System.Drawing.Point(317, 66);
			this.numericUpDown_timeBetweenSavesMinutes.Maximum = new decimal(new int[] {
			59,
			0,
			0,
			0});
			this.numericUpDown_timeBetweenSavesMinutes.Name = "numericUpDown_timeBetweenSavesMinutes";
			this.numericUpDown_timeBetweenSavesMinutes.Size = new System.Drawing.Size(47, 20);
			this.numericUpDown_timeBetweenSavesMinutes.TabIndex = 16;
			//
			// numericUpDown_timeBetweenSavesHours
			//
			this.numericUpDown_timeBetweenSavesHours.Location = new System.Drawing.Point(202, 66);
			this.numericUpDown_timeBetweenSavesHours.Maximum = new decimal(new int[] {
			99,
			0,
			0,
			0});
			this.numericUpDown_timeBetweenSavesHours.Name = "numericUpDown_timeBetweenSavesHours";
			this.numericUpDown_timeBetweenSavesHours.Size = new System.Drawing.Size(47, 20);
			this.numericUpDown_timeBetweenSavesHours.TabIndex = 15;
			//
			// label6
			//
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(320, 43);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(52, 13);
			this.label6.TabIndex = 3;
			this.label6.Text = "[minutes].";
			//
			// label5
			//
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(193, 43);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(60, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "[hours] and";
			//
			// numericUpDown_collectDataForMinutes
			//
			this.numericUpDown_collectDataForMinutes.Location = new System.Drawing.Point(267, 39);
			this.numericUpDown_collectDataForMinutes.Maximum = new decimal(new int[] {
			59,
			0,
			0,
			0});
			this.numericUpDown_collectDataForMinutes.Name = "numericUpDown_collectDataForMinutes";
			this.numericUpDown_collectDataForMinutes.Size = new System.Drawing.Size(47, 20);
			this.numericUpDown_collectDataForMinutes.TabIndex = 13;
			//
			// numericUpDown_collectDataForHours
			//
			this.numericUpDown_collectDataForHours.Location = new System.Drawing.Point(133, 39);
			this.numericUpDown_collectDataForHours.Maximum = new decimal(new int[] {
			10000,
			0,
			0,
			0});
			this.numericUpDown_collectDataForHours.Name = "numericUpDown_collectDataForHours";
			this.numericUpDown_collectDataForHours.Size = new System.Drawing.Size(47, 20);
			this.numericUpDown_collectDataForHours.TabIndex = 12;
			//
			// m_folderBrowserDialog
			//
			this.m_folderBrowserDialog.Description = "Select directory for autosave";
			//
			// tvDevicesAndTraces
			//
			this.tvDevicesAndTraces.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.tvDevicesAndTraces.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tvDevicesAndTraces.CheckBoxes = true;
			this.tvDevicesAndTraces.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvDevicesAndTraces.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
			this.tvDevicesAndTraces.FullRowSelect = true;
			this.tvDevicesAndTraces.HideSelection = false;
			this.tvDevicesAndTraces.Location = new System.Drawing.Point(8, 3);
			this.tvDevicesAndTraces.Name = "tvDevicesAndTraces";
			this.tvDevicesAndTraces.Size = new System.Drawing.Size(158, 415);
			this.tvDevicesAndTraces.TabIndex = 1;
			this.m_toolTip.SetToolTip(this.tvDevicesAndTraces, "Select Which Data To Save. Checked Items Will Be Saved");
			this.tvDevicesAndTraces.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvDevicesAndTraces_afterCheck);
			this.tvDevicesAndTraces.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.tvDevicesAndTraces_DrawNode);
			this.tvDevicesAndTraces.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDevicesAndTraces_beforeSelect);
			this.tvDevicesAndTraces.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvDevicesAndTraces_afterSelect);
			//
			// label_currentDevice
			//
			this.label_currentDevice.AutoSize = true;
			this.label_currentDevice.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label_currentDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_currentDevice.Location = new System.Drawing.Point(177, 0);
			this.label_currentDevice.Name = "label_currentDevice";
			this.label_currentDevice.Size = new System.Drawing.Size(580, 46);
			this.label_currentDevice.TabIndex = 7;
			this.label_currentDevice.Text = "Please Select a Device or Trace in The List to The Left";
			//
			// lbl_Sources
			//
			this.lbl_Sources.AutoSize = true;
			this.lbl_Sources.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lbl_Sources.Location = new System.Drawing.Point(3, 33);
			this.lbl_Sources.Name = "lbl_Sources";
			this.lbl_Sources.Size = new System.Drawing.Size(168, 13);
			this.lbl_Sources.TabIndex = 4;
			this.lbl_Sources.Text = "Save Data From";
			//
			// tabPage_File
			//
			this.tabPage_File.Controls.Add(this.groupBox_OutputDirectory);
			this.tabPage_File.Controls.Add(this.groupBox_fileName);
			this.tabPage_File.Location = new System.Drawing.Point(4, 34);
			this.tabPage_File.Name = "tabPage_File";
			this.tabPage_File.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_File.Size = new System.Drawing.Size(572, 377);
			this.tabPage_File.TabIndex = 0;
			this.tabPage_File.Text = "File Settings";
			this.m_toolTip.SetToolTip(this.tabPage_File, "Configure File Name and File Location");
			this.tabPage_File.UseVisualStyleBackColor = true;
			//
			// groupBox_OutputDirectory
			//
			this.groupBox_OutputDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_OutputDirectory.Controls.Add(this.comboBox_saveDirectory);
			this.groupBox_OutputDirectory.Controls.Add(this.radio_SplitFilesInSubDirectories);
			this.groupBox_OutputDirectory.Controls.Add(this.button_directoryBrowse);
			this.groupBox_OutputDirectory.Controls.Add(this.radio_AllFilesInSameDirectory);
			this.groupBox_OutputDirectory.Controls.Add(this.numericUpDown_filesPerDirecoryLimit);
			this.groupBox_OutputDirectory.Controls.Add(this.label10);
			this.groupBox_OutputDirectory.Location = new System.Drawing.Point(24, 11);
			this.groupBox_OutputDirectory.Name = "groupBox_OutputDirectory";
			this.groupBox_OutputDirectory.Size = new System.Drawing.Size(542, 119);
			this.groupBox_OutputDirectory.TabIndex = 3;
			this.groupBox_OutputDirectory.TabStop = false;
			this.groupBox_OutputDirectory.Text = "Output Directory";
			//
			// tabPage_Interval
			//
			this.tabPage_Interval.Controls.Add(this.groupBox_BetweenSaves);
			this.tabPage_Interval.Controls.Add(this.panel_GroupingTheIntervalControls);
			this.tabPage_Interval.Location = new System.Drawing.Point(4, 34);
			this.tabPage_Interval.Name = "tabPage_Interval";
			this.tabPage_Interval.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage_Interval.Size = new System.Drawing.Size(572, 377);
			this.tabPage_Interval.TabIndex = 1;
			this.tabPage_Interval.Text = "Interval (optional)";
			this.m_toolTip.SetToolTip(this.tabPage_Interval, "Configure Time Between Saves (optional)");
			this.tabPage_Interval.UseVisualStyleBackColor = true;
			//
			// panel_GroupingTheIntervalControls
			//
			this.panel_GroupingTheIntervalControls.Controls.Add(this.label_SaveEvery_Xth_spectrum);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.numericUpDown_SaveEvery_Xth_Spectrum);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.radio_SaveEvery_Xth_Spectrum);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.radio_LimitSaveInterval);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.numericUpDown_timeBetweenSavesMinutes);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.numericUpDown_timeBetweenSavesSeconds);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.label7);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.label9);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.numericUpDown_timeBetweenSavesHours);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.radio_SaveEverySpectrum);
			this.panel_GroupingTheIntervalControls.Controls.Add(this.label8);
			this.panel_GroupingTheIntervalControls.Location = new System.Drawing.Point(6, 33);
			this.panel_GroupingTheIntervalControls.Name = "panel_GroupingTheIntervalControls";
			this.panel_GroupingTheIntervalControls.Size = new System.Drawing.Size(560, 105);
			this.panel_GroupingTheIntervalControls.TabIndex = 20;
			//
			// label_SaveEvery_Xth_spectrum
			//
			this.label_SaveEvery_Xth_spectrum.AutoSize = true;
			this.label_SaveEvery_Xth_spectrum.Location = new System.Drawing.Point(157, 43);
			this.label_SaveEvery_Xth_spectrum.Name = "label_SaveEvery_Xth_spectrum";
			this.label_SaveEvery_Xth_spectrum.Size = new System.Drawing.Size(116, 13);
			this.label_SaveEvery_Xth_spectrum.TabIndex = 22;
			this.label_SaveEvery_Xth_spectrum.Text = "Spectra/Interferograms";
			//
			// numericUpDown_SaveEvery_Xth_Spectrum
			//
			this.numericUpDown_SaveEvery_Xth_Spectrum.Location = new System.Drawing.Point(104, 39);
			this.numericUpDown_SaveEvery_Xth_Spectrum.Maximum = new decimal(new int[] {
			10000,
			0,
			0,
			0});
			this.numericUpDown_SaveEvery_Xth_Spectrum.Minimum = new decimal(new int[] {
			2,
			0,
			0,
			0});
			this.numericUpDown_SaveEvery_Xth_Spectrum.Name = "numericUpDown_SaveEvery_Xth_Spectrum";
			this.numericUpDown_SaveEvery_Xth_Spectrum.Size = new System.Drawing.Size(47, 20);
			this.numericUpDown_SaveEvery_Xth_Spectrum.TabIndex = 21;
			this.numericUpDown_SaveEvery_Xth_Spectrum.Value = new decimal(new int[] {
			2,
			0,
			0,
			0});
			//
			// radio_SaveEvery_Xth_Spectrum
			//
			this.radio_SaveEvery_Xth_Spectrum.AutoSize = true;
			this.radio_SaveEvery_Xth_Spectrum.Location = new System.Drawing.Point(15, 41);
			this.radio_SaveEvery_Xth_Spectrum.Name = "radio_SaveEvery_Xth_Spectrum";
			this.radio_SaveEvery_Xth_Spectrum.Size = new System.Drawing.Size(83, 17);
			this.radio_SaveEvery_Xth_Spectrum.TabIndex = 20;
			this.radio_SaveEvery_Xth_Spectrum.TabStop = true;
			this.radio_SaveEvery_Xth_Spectrum.Text = "Save Every ";
			this.radio_SaveEvery_Xth_Spectrum.UseVisualStyleBackColor = true;
			this.radio_SaveEvery_Xth_Spectrum.CheckedChanged += new System.EventHandler(this.radio_SaveEverySpectrum_CheckedChanged);
			//
			// tabPage_Duration
			//
			this.tabPage_Duration.Controls.Add(this.panel_GroupingTheDurationControls);
			this.tabPage_Duration.Location = new System.Drawing.Point(4, 34);
			this.tabPage_Duration.Name = "tabPage_Duration";
			this.tabPage_Duration.Size = new System.Drawing.Size(572, 377);
			this.tabPage_Duration.TabIndex = 2;
			this.tabPage_Duration.Text = "Duration (optional)";
			this.m_toolTip.SetToolTip(this.tabPage_Duration, "Configure For How Long Data Should Be Saved (optional)");
			this.tabPage_Duration.UseVisualStyleBackColor = true;
			//
			// panel_GroupingTheDurationControls
			//
			this.panel_GroupingTheDurationControls.Controls.Add(this.radioButton_useCollectDataTimeLimitation);
			this.panel_GroupingTheDurationControls.Controls.Add(this.radioButton_SaveUntilDisabled);
			this.panel_GroupingTheDurationControls.Controls.Add(this.label6);
			this.panel_GroupingTheDurationControls.Controls.Add(this.numericUpDown_collectDataForHours);
			this.panel_GroupingTheDurationControls.Controls.Add(this.label5);
			this.panel_GroupingTheDurationControls.Controls.Add(this.numericUpDown_collectDataForMinutes);
			this.panel_GroupingTheDurationControls.Location = new System.Drawing.Point(6, 33);
			this.panel_GroupingTheDurationControls.Name = "panel_GroupingTheDurationControls";
			this.panel_GroupingTheDurationControls.Size = new System.Drawing.Size(601, 105);
			this.panel_GroupingTheDurationControls.TabIndex = 21;
			//
			// radioButton_useCollectDataTimeLimitation
			//
			this.radioButton_useCollectDataTimeLimitation.AutoSize = true;
			this.radioButton_useCollectDataTimeLimitation.Location = new System.Drawing.Point(15, 41);
			this.radioButton_useCollectDataTimeLimitation.Name = "radioButton_useCollectDataTimeLimitation";
			this.radioButton_useCollectDataTimeLimitation.Size = new System.Drawing.Size(108, 17);
			this.radioButton_useCollectDataTimeLimitation.TabIndex = 15;
			this.radioButton_useCollectDataTimeLimitation.TabStop = true;
			this.radioButton_useCollectDataTimeLimitation.Text = "Stop Saving After";
			this.radioButton_useCollectDataTimeLimitation.UseVisualStyleBackColor = true;
			this.radioButton_useCollectDataTimeLimitation.CheckedChanged += new System.EventHandler(this.checkBox_useCollectDataTimeLimitation_CheckedChanged);
			//
			// radioButton_SaveUntilDisabled
			//
			this.radioButton_SaveUntilDisabled.AutoSize = true;
			this.radioButton_SaveUntilDisabled.Location = new System.Drawing.Point(15, 14);
			this.radioButton_SaveUntilDisabled.Name = "radioButton_SaveUntilDisabled";
			this.radioButton_SaveUntilDisabled.Size = new System.Drawing.Size(262, 17);
			this.radioButton_SaveUntilDisabled.TabIndex = 14;
			this.radioButton_SaveUntilDisabled.TabStop = true;
			this.radioButton_SaveUntilDisabled.Text = "Continue Saving until Autosave is Disabled Again";
			this.radioButton_SaveUntilDisabled.UseVisualStyleBackColor = true;
			this.radioButton_SaveUntilDisabled.CheckedChanged += new System.EventHandler(this.checkBox_useCollectDataTimeLimitation_CheckedChanged);
			//
			// tableLayoutPanel_MainLayout
			//
			this.tableLayoutPanel_MainLayout.ColumnCount = 2;
			this.tableLayoutPanel_MainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 22.96451F));
			this.tableLayoutPanel_MainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 77.03549F));
			this.tableLayoutPanel_MainLayout.Controls.Add(this.lbl_Sources, 0, 0);
			this.tableLayoutPanel_MainLayout.Controls.Add(this.label_currentDevice, 1, 0);
			this.tableLayoutPanel_MainLayout.Controls.Add(this.tabControl_ConfigurationPages, 1, 1);
			this.tableLayoutPanel_MainLayout.Controls.Add(this.panel_DialogButtons, 1, 2);
			this.tableLayoutPanel_MainLayout.Controls.Add(this.panel1, 0, 1);
			this.tableLayoutPanel_MainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel_MainLayout.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel_MainLayout.Name = "tableLayoutPanel_MainLayout";
			this.tableLayoutPanel_MainLayout.RowCount = 3;
			this.tableLayoutPanel_MainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 9.95935F));
			this.tableLayoutPanel_MainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 90.04065F));
			this.tableLayoutPanel_MainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
			this.tableLayoutPanel_MainLayout.Size = new System.Drawing.Size(760, 500);
			this.tableLayoutPanel_MainLayout.TabIndex = 21;
			//
			// tabControl_ConfigurationPages
			//
			this.tabControl_ConfigurationPages.Controls.Add(this.tabPage_File);
			this.tabControl_ConfigurationPages.Controls.Add(this.tabPage_Interval);
			this.tabControl_ConfigurationPages.Controls.Add(this.tabPage_Duration);
			this.tabControl_ConfigurationPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl_ConfigurationPages.ItemSize = new System.Drawing.Size(69, 30);
			this.tabControl_ConfigurationPages.Location = new System.Drawing.Point(177, 49);
			this.tabControl_ConfigurationPages.Name = "tabControl_ConfigurationPages";
			this.tabControl_ConfigurationPages.SelectedIndex = 0;
			this.tabControl_ConfigurationPages.Size = new System.Drawing.Size(580, 415);
			this.tabControl_ConfigurationPages.TabIndex = 9;
			//
			// panel_DialogButtons
			//
			this.panel_DialogButtons.Controls.Add(this.btnCancel);
			this.panel_DialogButtons.Controls.Add(this.btnOk);
			this.panel_DialogButtons.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_DialogButtons.Location = new System.Drawing.Point(177, 470);
			this.panel_DialogButtons.Name = "panel_DialogButtons";
			this.panel_DialogButtons.Size = new System.Drawing.Size(580, 27);
			this.panel_DialogButtons.TabIndex = 10;
			//
			// panel1
			//
			this.panel1.Controls.Add(this.tvDevicesAndTraces);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 46);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(174, 421);
			this.panel1.TabIndex = 11;
			//
			// groupBox_BetweenSaves
			//
			this.groupBox_BetweenSaves.Controls.Add(this.radioButton_AverageSpectra);
			this.groupBox_BetweenSaves.Controls.Add(this.radioButton_DiscardSpectra);
			this.groupBox_BetweenSaves.Location = new System.Drawing.Point(7, 156);
			this.groupBox_BetweenSaves.Name = "groupBox_BetweenSaves";
			this.groupBox_BetweenSaves.Size = new System.Drawing.Size(559, 80);
			this.groupBox_BetweenSaves.TabIndex = 21;
			this.groupBox_BetweenSaves.TabStop = false;
			this.groupBox_BetweenSaves.Text = "Between Saves Do:";
			//
			// radioButton_DiscardSpectra
			//
			this.radioButton_DiscardSpectra.AutoSize = true;
			this.radioButton_DiscardSpectra.Location = new System.Drawing.Point(14, 19);
			this.radioButton_DiscardSpectra.Name = "radioButton_DiscardSpectra";
			this.radioButton_DiscardSpectra.Size = new System.Drawing.Size(87, 17);
			this.radioButton_DiscardSpectra.TabIndex = 0;
			this.radioButton_DiscardSpectra.TabStop = true;
			this.radioButton_DiscardSpectra.Text = "Discard Data";
			this.radioButton_DiscardSpectra.UseVisualStyleBackColor = true;
			//
			// radioButton_AverageSpectra
			//
			this.radioButton_AverageSpectra.AutoSize = true;
			this.radioButton_AverageSpectra.Location = new System.Drawing.Point(14, 46);
			this.radioButton_AverageSpectra.Name = "radioButton_AverageSpectra";
			this.radioButton_AverageSpectra.Size = new System.Drawing.Size(322, 17);
			this.radioButton_AverageSpectra.TabIndex = 1;
			this.radioButton_AverageSpectra.TabStop = true;
			this.radioButton_AverageSpectra.Text = "Average Data and Save the Averaged Spectrum/Interferogram";
			this.radioButton_AverageSpectra.UseVisualStyleBackColor = true;
			//
			// AutoSaveDialog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(760, 500);
			this.Controls.Add(this.tableLayoutPanel_MainLayout);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutoSaveDialog";
			this.Text = "Autosave configuration";
			this.groupBox_fileName.ResumeLayout(false);
			this.groupBox_fileName.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_filesPerDirecoryLimit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_timeBetweenSavesSeconds)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_timeBetweenSavesMinutes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_timeBetweenSavesHours)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_collectDataForMinutes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_collectDataForHours)).EndInit();
			this.tabPage_File.ResumeLayout(false);
			this.groupBox_OutputDirectory.ResumeLayout(false);
			this.groupBox_OutputDirectory.PerformLayout();
			this.tabPage_Interval.ResumeLayout(false);
			this.panel_GroupingTheIntervalControls.ResumeLayout(false);
			this.panel_GroupingTheIntervalControls.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown_SaveEvery_Xth_Spectrum)).EndInit();
			this.tabPage_Duration.ResumeLayout(false);
			this.panel_GroupingTheDurationControls.ResumeLayout(false);
			this.panel_GroupingTheDurationControls.PerformLayout();
			this.tableLayoutPanel_MainLayout.ResumeLayout(false);
			this.tableLayoutPanel_MainLayout.PerformLayout();
			this.tabControl_ConfigurationPages.ResumeLayout(false);
			this.panel_DialogButtons.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.groupBox_BetweenSaves.ResumeLayout(false);
			this.groupBox_BetweenSaves.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Wired to the every-spectrum and every-Nth radio buttons only. Checking
		/// radio_LimitSaveInterval unchecks whichever of those was checked, and that one's
		/// CheckedChanged runs this, so the interval fields follow all three choices.
		/// </summary>
		private void radio_SaveEverySpectrum_CheckedChanged(object sender, EventArgs e)
		{
			this.numericUpDown_timeBetweenSavesHours.Enabled = this.radio_LimitSaveInterval.Checked;
			this.numericUpDown_timeBetweenSavesMinutes.Enabled = this.radio_LimitSaveInterval.Checked;
			this.numericUpDown_timeBetweenSavesSeconds.Enabled = this.radio_LimitSaveInterval.Checked;
			this.numericUpDown_SaveEvery_Xth_Spectrum.Enabled = this.radio_SaveEvery_Xth_Spectrum.Checked;

			// Averaging or discarding only matters when not every spectrum is saved
			this.radioButton_DiscardSpectra.Enabled = this.radio_LimitSaveInterval.Checked || this.radio_SaveEvery_Xth_Spectrum.Checked;
			this.radioButton_AverageSpectra.Enabled = this.radio_LimitSaveInterval.Checked || this.radio_SaveEvery_Xth_Spectrum.Checked;
		}

		/// <summary>
		/// Wired to both duration radio buttons, so switching in either direction updates the hours
		/// and minutes fields.
		/// </summary>
		private void checkBox_useCollectDataTimeLimitation_CheckedChanged(object sender, EventArgs e)
		{
			this.numericUpDown_collectDataForMinutes.Enabled = this.radioButton_useCollectDataTimeLimitation.Checked;
			this.numericUpDown_collectDataForHours.Enabled = this.radioButton_useCollectDataTimeLimitation.Checked;
		}

		/// <summary>
		/// Builds a sample name as prefix, then the current time to milliseconds or nine zeros in
		/// place of the file index, then suffix, and passes it to FileSystem.FormatFileName with
		/// the chosen format. For example, prefix "run_" and suffix "_A" without a timestamp give
		/// "run_000000000_A" before formatting. The shown timestamp is the time of the last change.
		/// </summary>
		private void OnUpdateFinalFileName(object sender, EventArgs e)
		{
			String prefix = textBox_filePrefix.Text;
			String suffix = textBox_fileSuffix.Text;
			SpectrumFileFormat fileFormat = (SpectrumFileFormat)comboBox_fileFormat.SelectedItem;

			System.Text.StringBuilder fileName = new System.Text.StringBuilder(50);
			if (false == String.IsNullOrEmpty(prefix))
			{
				fileName.Append(prefix);
			}

			if (checkBox_useTimeStamp.Checked)
			{
				fileName.Append(DateTime.Now.ToString("yyyyMMdd_HH_mm_ss_fff"));
			}
			else
			{
				fileName.Append("000000000");
			}

			if (false == String.IsNullOrEmpty(suffix))
			{
				fileName.Append(suffix);
			}

			lbl_PreviewFileName.Text = "File Names will be on the format: " + FileSystem.FormatFileName(fileName.ToString(), fileFormat);
		}

		/// <summary>
		/// If the directory is already listed, it is only selected; otherwise it is appended,
		/// selected and the combo enabled. The comparison is ordinal and case-sensitive, so paths
		/// that differ only in case are listed twice.
		/// </summary>
		private void SetDisplayDirectory(String directory)
		{
			if (String.IsNullOrEmpty(directory))
			{
				return;
			}

			foreach (String existingDirectory in comboBox_saveDirectory.Items)
			{
				if (directory.Equals(existingDirectory))
				{
					comboBox_saveDirectory.SelectedItem = existingDirectory;
					return;
				}
			}

			comboBox_saveDirectory.Items.Add(directory);
			comboBox_saveDirectory.SelectedItem = directory;
			comboBox_saveDirectory.Enabled = true;
		}

		/// <summary>
		/// Like SetDisplayDirectory, but it leaves the current selection alone; it is used when
		/// filling the combo from history.
		/// </summary>
		private void AddDirectory(String directory)
		{
			if (String.IsNullOrEmpty(directory))
			{
				return;
			}

			foreach (String existingDirectory in comboBox_saveDirectory.Items)
			{
				if (directory.Equals(existingDirectory))
				{
					return;
				}
			}

			comboBox_saveDirectory.Items.Add(directory);
			comboBox_saveDirectory.Enabled = true;
		}

		private void comboBox_fileFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Falls back to the generic tooltip when the format has no comment, so the tooltip
			// from the previous format never stays behind.
			String formatComment = FileSystem.GetFileFormatComment((SpectrumFileFormat)comboBox_fileFormat.SelectedItem);
			if (String.IsNullOrEmpty(formatComment))
			{
				m_toolTip.SetToolTip(comboBox_fileFormat, "Sets the File Format to Save In");
			}
			else
			{
				m_toolTip.SetToolTip(comboBox_fileFormat, formatComment);
			}
			// The preview's extension depends on the format, so it is rebuilt after every format
			// change.
			OnUpdateFinalFileName(sender, e);
		}
	}
}
