using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FTSGUI
{
	/// <summary>
	/// Form that confirms optical intensity reductions via attenuator ON and auto mode OFF.
	/// </summary>
	public class DialogAttenuatorSettings : System.Windows.Forms.Form
	{
		public Button okButton;
		private Button cancelButton;
		private Label lblDescription;
		private SplitContainer optionsPanel;
		private Label lblWarning;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DialogAttenuatorSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		/// <summary>
		/// Build the settings window on the fly using a collection of controls and strings
		/// </summary>
		/// <param name="dialogName"> String that represents the dialog name. </param>
		/// <param name="description"> String that goes in the label for the description in the dialog </param>
		/// <param name="warningText"> String that represents the warning description. </param>
		/// <param name="groupBoxText"> Collection of controls to add to the BoxPanel </param>
		public void CustomizeDialogText(string dialogName, string description, string warningText,
			List<Control> groupBoxText)
		{
			this.Text = dialogName;
			lblDescription.Text = description;
			lblWarning.Text = warningText;

			// Only labels and buttons are accepted, and anything else throws. Labels go to the
			// left split and buttons to the right.
			foreach (Control col in groupBoxText)
				if (col is Label)
				{
					// Y is taken from the button count in both branches, so each label and the
					// button after it share a row 30 pixels below the previous pair. This holds
					// only if the list alternates label then button. For example, the third pair
					// sits at Y = 60.
					Point location = new Point(0, optionsPanel.Panel2.Controls.Count * 30);
					col.Location = location;
					optionsPanel.Panel1.Controls.Add((Label)col);
				}
				else if (col is Button)
				{
					Point location = new Point(0, optionsPanel.Panel2.Controls.Count * 30);
					col.Location = location;
					optionsPanel.Panel2.Controls.Add((Button)col);
				}
				else
					throw new Exception("The form tried to add an unknown control.");
			
			this.RearrangeWindowsProportions();
		}
		/// <summary>
		/// This method is needed to make sure the window looks clean.
		/// Sometimes the warning text is longer than the rest of the window populates the window.
		/// </summary>
		protected void RearrangeWindowsProportions()
		{
			Point lblDescriptionLoc = lblDescription.Location;
			Point optionsPanelLoc = optionsPanel.Location;
			int dLen = lblDescription.Height - optionsPanelLoc.Y;
			// mLen is the distance between the bottom of the description label and the top of the
			// options panel. With the designer layout, 27 + 13 - 84 = -44, so mLen = 44 and
			// addToLen = 31.
			int mLen = Math.Abs(lblDescriptionLoc.Y + dLen);

			if (mLen < 75) // If the gap is too big.
			{
				Control[] ctrList = { optionsPanel, okButton, cancelButton };
				int addToLen = 75 - mLen;

				for (int i = 0; i < ctrList.Length; ++i)
				{
					Point ctrLoc = ctrList[i].Location;
					ctrLoc.Y += addToLen;
				}
			}
		}

		protected int CalculateMissingLength()
		{
			int offset = 0;
			
			return offset;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogAttenuatorSettings));
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.lblDescription = new System.Windows.Forms.Label();
			this.optionsPanel = new System.Windows.Forms.SplitContainer();
			this.lblWarning = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.optionsPanel)).BeginInit();
			this.optionsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(91, 388);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(199, 388);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSize = true;
			this.lblDescription.Location = new System.Drawing.Point(50, 27);
			this.lblDescription.MaximumSize = new System.Drawing.Size(265, 65);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(70, 13);
			this.lblDescription.TabIndex = 3;
			this.lblDescription.Text = "lblDescription";
			// 
			// optionsPanel
			// 
			this.optionsPanel.Location = new System.Drawing.Point(91, 84);
			this.optionsPanel.Name = "optionsPanel";
			this.optionsPanel.Size = new System.Drawing.Size(183, 100);
			this.optionsPanel.SplitterDistance = 109;
			this.optionsPanel.TabIndex = 6;
			// 
			// lblWarning
			// 
			this.lblWarning.AutoSize = true;
			this.lblWarning.Location = new System.Drawing.Point(50, 208);
			this.lblWarning.MaximumSize = new System.Drawing.Size(265, 150);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(57, 13);
			this.lblWarning.TabIndex = 7;
			this.lblWarning.Text = "lblWarning";
			// 
			// DialogAttenuatorSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(366, 446);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.optionsPanel);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DialogAttenuatorSettings";
			this.Text = "Attenuator Settings";
			((System.ComponentModel.ISupportInitialize)(this.optionsPanel)).EndInit();
			this.optionsPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// Setting DialogResult on a modal form closes it, and the value becomes the result of
			// ShowDialog.
			this.DialogResult = DialogResult.Cancel;
		}
		private void okButton_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}
	}
}
