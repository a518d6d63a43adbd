/*
 * Hosts a device-specific settings panel inside a group box, with Apply, OK and Cancel buttons
 * below it. Setting DeviceSetupPanel swaps the hosted control and enables Apply and OK only when a
 * panel is present. Apply and OK both call the panel's ApplySettings. OK and Cancel then close the
 * enclosing FTSGUIDialog.
 */
using System;
using System.Windows.Forms;
using RalleLin.Plugins;

namespace FTSGUI
{
	/// <summary>
	/// Generic device setup panel
	/// </summary>
	public class DeviceSettingsPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Panel panelForButtons;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBoxForDeviceSetupPanel;
		private System.Windows.Forms.Panel panelForSettings;
		/// <summary>
		/// Hosted panel; a null value leaves only Cancel usable.
		/// </summary>
		private IDeviceSetupPanel m_panel;
		private System.ComponentModel.Container components = null;

		public DeviceSettingsPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Until a panel is assigned there is nothing to apply, so only Cancel starts enabled.
			buttonApply.Enabled = false;
			buttonOK.Enabled = false;
			buttonCancel.Enabled = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.panelForButtons = new System.Windows.Forms.Panel();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxForDeviceSetupPanel = new System.Windows.Forms.GroupBox();
            this.panelForSettings = new System.Windows.Forms.Panel();
            this.tableLayoutPanel.SuspendLayout();
            this.panelForButtons.SuspendLayout();
            this.groupBoxForDeviceSetupPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Controls.Add(this.panelForButtons, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.panelForSettings, 0, 0);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 2;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 89.22018F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 10.77982F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(686, 512);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // panelForButtons
            // 
            this.panelForButtons.Controls.Add(this.buttonApply);
            this.panelForButtons.Controls.Add(this.buttonOK);
            this.panelForButtons.Controls.Add(this.buttonCancel);
            this.panelForButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelForButtons.Location = new System.Drawing.Point(3, 459);
            this.panelForButtons.Name = "panelForButtons";
            this.panelForButtons.Size = new System.Drawing.Size(680, 50);
            this.panelForButtons.TabIndex = 1;
            // 
            // buttonApply
            // 
            this.buttonApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonApply.Location = new System.Drawing.Point(574, 11);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(103, 33);
            this.buttonApply.TabIndex = 0;
            this.buttonApply.Text = "Apply Settings";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(466, 11);
            this.buttonCancel.Name = "buttonOK";
            this.buttonCancel.Size = new System.Drawing.Size(103, 33);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(358, 11);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(103, 33);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // groupBoxForDeviceSetupPanel
            // 
            this.groupBoxForDeviceSetupPanel.Controls.Add(this.tableLayoutPanel);
            this.groupBoxForDeviceSetupPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxForDeviceSetupPanel.Location = new System.Drawing.Point(0, 0);
            this.groupBoxForDeviceSetupPanel.Name = "groupBoxForDeviceSetupPanel";
            this.groupBoxForDeviceSetupPanel.Size = new System.Drawing.Size(692, 531);
            this.groupBoxForDeviceSetupPanel.TabIndex = 2;
            this.groupBoxForDeviceSetupPanel.TabStop = false;
            this.groupBoxForDeviceSetupPanel.Text = "Device Settings";
            // 
            // panelForSettings
            // 
            this.panelForSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelForSettings.Location = new System.Drawing.Point(3, 3);
            this.panelForSettings.Name = "panelForSettings";
            this.panelForSettings.Size = new System.Drawing.Size(680, 450);
            this.panelForSettings.TabIndex = 2;
            // 
            // DeviceSettingsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxForDeviceSetupPanel);
            this.Name = "DeviceSettingsPanel";
            this.Size = new System.Drawing.Size(692, 531);
            this.tableLayoutPanel.ResumeLayout(false);
            this.panelForButtons.ResumeLayout(false);
            this.groupBoxForDeviceSetupPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Gets/Sets the device setup panel
		/// </summary>
		public IDeviceSetupPanel DeviceSetupPanel
		{
			set
			{
				m_panel = value;

				// clear existing
				panelForSettings.Controls.Clear();

				if (null != value)
				{
					panelForSettings.Controls.Add(value as Control);

					buttonApply.Enabled = true;
					buttonOK.Enabled = true;
					buttonCancel.Enabled = true;
				}
				else
				{
					buttonApply.Enabled = false;
					buttonOK.Enabled = false;
					buttonCancel.Enabled = true;
				}

				// The cast result is used directly, so this control must already sit inside an
				// FTSGUIDialog when the property is set.
				FTSGUIDialog dialog = TopLevelControl as FTSGUIDialog;
				dialog.AcceptButton = buttonOK;
				dialog.CancelButton = buttonCancel;
			}

			get
			{
				return m_panel;
			}
		}

		/// <summary>
		/// Handle click event
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			// Applies the settings and leaves the dialog open.
			m_panel?.ApplySettings();
		}

		/// <summary>
		/// Handle click event
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Applies first, then closes; Cancel closes without applying.
			m_panel?.ApplySettings();
			(TopLevelControl as FTSGUIDialog).Close();
		}

		/// <summary>
		/// Handle click event
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			(TopLevelControl as FTSGUIDialog).Close();
		}
	}
}
