/*
 * Dialog that picks a virtual device model and a simulated source, then asks the controller to add
 * the device on a background worker. The Add handler packs model, source name and source
 * wavelength into a three-string array, and OnDoWork sends it to one of three controller methods.
 * Completion re-enables the buttons and closes the form, or shows the error and stays open. Both
 * lists are filled, and selections read, only when the user settings report FirstInstance.
 */
using System;
using System.Windows.Forms;

namespace FTSGUI
{
	internal class VirtualDeviceDialog : Form
	{
		#region Members
		/// <summary>
		/// A new worker is created for each Add click.
		/// </summary>
		private System.ComponentModel.BackgroundWorker m_backgroundWorker = null;
		private System.ComponentModel.Container components = null;
		private Label messagePleaseWait;
		#endregion

		#region Constructor
		public VirtualDeviceDialog()
		{
			try
			{
				// If building the controls throws, the form is disposed before the exception is
				// rethrown.
				InitializeComponent();

				// Shown only while a blackbody source is being prepared.
				messagePleaseWait.Visible = false;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
		#endregion

		#region Destructor
		/// <summary>
		/// disposing is the standard flag: true disposes the designer components before the
		/// base form, false only lets the base release unmanaged state.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally block disposes the base form even if disposing the components
				// throws.
				try
				{
					if (null != components)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VirtualDeviceDialog));
			this.lvDevices = new System.Windows.Forms.ListView();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colWavelRange = new System.Windows.Forms.ColumnHeader();
			this.lvSources = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.messagePleaseWait = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lvDevices
			// 
			this.lvDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colType,
            this.colWavelRange});
			this.lvDevices.FullRowSelect = true;
			this.lvDevices.HideSelection = false;
			this.lvDevices.Location = new System.Drawing.Point(12, 12);
			this.lvDevices.MultiSelect = false;
			this.lvDevices.Name = "lvDevices";
			this.lvDevices.Size = new System.Drawing.Size(278, 205);
			this.lvDevices.TabIndex = 0;
			this.lvDevices.UseCompatibleStateImageBehavior = false;
			this.lvDevices.View = System.Windows.Forms.View.Details;
			this.lvDevices.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvDevices_SelectedItemChanged);
			// 
			// colType
			// 
			this.colType.Text = "Type of Device";
			this.colType.Width = 121;
			// 
			// colWavelRange
			// 
			this.colWavelRange.Text = "Wavelength Range";
			this.colWavelRange.Width = 121;
			// 
			// lvSources
			// 
			this.lvSources.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.lvSources.HideSelection = false;
			this.lvSources.Location = new System.Drawing.Point(296, 12);
			this.lvSources.Name = "lvSources";
			this.lvSources.Scrollable = false;
			this.lvSources.Size = new System.Drawing.Size(296, 205);
			this.lvSources.TabIndex = 1;
			this.lvSources.UseCompatibleStateImageBehavior = false;
			this.lvSources.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Simulated Source";
			this.columnHeader1.Width = 180;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Wavelength";
			this.columnHeader2.Width = 110;
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(436, 223);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonAdd.TabIndex = 2;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(517, 223);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// messagePleaseWait
			// 
			this.messagePleaseWait.AutoSize = true;
			this.messagePleaseWait.Location = new System.Drawing.Point(107, 228);
			this.messagePleaseWait.Name = "messagePleaseWait";
			this.messagePleaseWait.Size = new System.Drawing.Size(243, 13);
			this.messagePleaseWait.TabIndex = 4;
			this.messagePleaseWait.Text = "Please wait while the virtual instrument is prepared";
			// 
			// VirtualDeviceDialog
			// 
			this.AcceptButton = this.buttonAdd;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(604, 256);
			this.Controls.Add(this.messagePleaseWait);
			this.Controls.Add(this.lvSources);
			this.Controls.Add(this.lvDevices);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonAdd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(300, 223);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VirtualDeviceDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configure Virtual Device";
			this.Load += new System.EventHandler(this.VirtualDeviceDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		#region Internals

		//------------------------------------------------------------

		#endregion

		#region ListView_Device
		private ListView lvDevices;
		private ColumnHeader colType;
		private ColumnHeader colWavelRange;
		//------------------------------------------------------------
		private void lvDevices_SelectedItemChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// Reacts only to a selection, not a deselection, by refilling the source list through
			// the controller.
			if (e.IsSelected)
			{
				m_controller.PopulateSourceList(this.lvSources);
			}
		}
		#endregion
		#region ListView_Source
		private ListView lvSources;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		//------------------------------------------------------------
		#endregion
		#region Button_Add
		private Button buttonAdd;
		//------------------------------------------------------------
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			// Both buttons stay disabled until the worker completes or the file dialog below is
			// cancelled.
			this.buttonAdd.Enabled = false;
			this.buttonCancel.Enabled = false;
			string[] inputInfo = new string[3];
			inputInfo[0] = GetSelectedModel();
			// Null when no source is listed; sub-item 1 is the wavelength column.
			inputInfo[1] = GetSelectedSource()?.Text;
			inputInfo[2] = GetSelectedSource()?.SubItems[1].Text;
			// The wait message is shown only for sources whose name contains "Blackbody".
			if (inputInfo[1] != null && inputInfo[1].Contains("Blackbody"))
			{
				this.UseWaitCursor = true;
				messagePleaseWait.Visible = true;
			}

			//this torturous workaround is necessary because new SPF2 files are now distributed as Redstone Virtual Specs from existing Redstone models
			//but there are already a bunch of files out there in the field that have been saved as "Redstone from SPF2"
			if (inputInfo[0] != null && inputInfo[0].Equals("Redstone from SPF2"))
			{
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.Filter = "SPF2 (*.spf2)|*.spf2";
				// Empty model plus this source text is the marker OnDoWork uses to load raw
				// interferograms, with the file path in slot 2.
				inputInfo[0] = "";
				inputInfo[1] = "Read Raw Interferograms from File";
				// If the file dialog is cancelled, nothing is added and the dialog stays open.
				if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					inputInfo[2] = ofd.FileName;
				}
				else
				{
					this.buttonAdd.Enabled = true;
					this.buttonCancel.Enabled = true;
					this.UseWaitCursor = false;
					messagePleaseWait.Visible = false;
					return;
				}
			}

			m_backgroundWorker = new System.ComponentModel.BackgroundWorker();
			m_backgroundWorker.WorkerSupportsCancellation = false;
			m_backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(OnDoWork);
			m_backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(OnRunWorkerCompleted);
			// The array goes to OnDoWork as its argument.
			m_backgroundWorker.RunWorkerAsync(inputInfo);
		}
		private void OnRunWorkerCompleted(System.Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			this.buttonAdd.Enabled = true;
			this.buttonCancel.Enabled = true;
			this.UseWaitCursor = false;
			messagePleaseWait.Visible = false;
			// Runs on the UI thread; if the work threw, the error is shown and the dialog stays
			// open, otherwise it closes.
			if (e.Error != null)
			{
				MessageBox.Show(this, e.Error.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			base.Close();
		}
		private void OnDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Runs on the worker thread. With all three strings set, the SPF2 marker selects
			// AddVirtualRedstoneFromSPF2 and anything else selects AddVirtualOSA. If any string is
			// null, for example when no source is listed, only the model goes to
			// AddVirtualInstrument. Exceptions thrown here arrive in OnRunWorkerCompleted as
			// e.Error.
			string[] info = e.Argument as string[];
			if (info[0] != null && info[1] != null && info[2] != null)
			{
				//This will happen when we're loading a virtual Redstone with an External Source
				//We consider this path to be the one that contains the file that stores the raw interferograms we expect to see
				if (info[0].Equals("") && info[1].Equals("Read Raw Interferograms from File"))
				{
					m_controller.AddVirtualRedstoneFromSPF2(info[2]);
				}
				else
				{
					m_controller.AddVirtualOSA(info[0], info[1], info[2]);
				}
			}
			else
			{
				m_controller.AddVirtualInstrument(info[0]);
			}
		}

		#endregion
		#region Button_Cancel
		private Button buttonCancel;
		//------------------------------------------------------------
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.buttonAdd.Enabled = true;
			this.buttonCancel.Enabled = true;
			this.UseWaitCursor = false;
			// Closes without any result; nothing is added.
			base.Close();
		}
		#endregion
		#region Form-Settings
		//------------------------------------------------------------
		private void VirtualDeviceDialog_Load(System.Object sender, System.EventArgs e)
		{
			// Outside the first instance both lists stay empty.
			if (GlobalData.UserSettings().FirstInstance)
			{
				m_controller.PopulateDeviceList(this.lvDevices);
				m_controller.PopulateSourceList(this.lvSources);
			}
		}
		//------------------------------------------------------------
		private string GetSelectedModel()
		{
			if (GlobalData.UserSettings().FirstInstance)
			{
				ListView.SelectedListViewItemCollection selDevices = this.lvDevices.SelectedItems;

				// With no selection the first device is used, which expects the list to hold at
				// least one item.
				if (selDevices.Count == 0)
				{
					return this.lvDevices.Items[0].Text;
				}
				else
				{
					return selDevices[0].Text;
				}
			}

			// Outside the first instance the model is empty, and since no source is returned
			// either, OnDoWork calls AddVirtualInstrument with "".
			return "";
		}

		private ListViewItem GetSelectedSource()
		{
			// Falls back to the first source, or null when the list is empty or this is not the
			// first instance.
			if (GlobalData.UserSettings().FirstInstance)
			{
				ListView.SelectedListViewItemCollection selSources = this.lvSources.SelectedItems;

				if (selSources.Count == 0)
				{
					if (this.lvSources.Items.Count == 0)
					{
						return null;
					}
					else
					{
						return this.lvSources.Items[0];
					}
				}
				else
				{
					return selSources[0];
				}
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Must be set before the form loads, because loading, selection and the worker all call
		/// it.
		/// </summary>
		public VirtualDeviceDialog_Logic m_controller;
	}
}
