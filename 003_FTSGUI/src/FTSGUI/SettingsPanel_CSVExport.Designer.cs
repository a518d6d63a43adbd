using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace FTSGUI
{
	partial class SettingsPanel_CSVExport
	{
		#region Constructors

		/// <summary>
		/// Defines a decimal point user control
		/// </summary>
		public SettingsPanel_CSVExport()
			: base()
		{
			bool fCorrectInitialization = false;
			try
			{
				InitializeComponent();
				this.DecimalMark = '.';
				this.ColumnSeparator = ";";
				fCorrectInitialization = true;
			}
			finally
			{
				if (!fCorrectInitialization)
				{
					base.Dispose(true);
				}
			}
		}
		#endregion // Constructors

		#region Public members

		/// <summary>
		/// Reads information from the Dialog
		/// </summary>
		public void ReadValuesFromDialog() 
		{
			int nIndex = this.cb_Separator.SelectedIndex;
			switch (nIndex) 
			{
				case 0:
				{
					this.ColumnSeparator = ";";
				}
				break;
				case 1:
				{
					this.ColumnSeparator = ",";
				}
				break ;
				case 2:
				{
					this.ColumnSeparator = "\t";
				}
				break ;
				default:
				{
					this.ColumnSeparator = ";";
					Debug.Assert(false);
				}
				break ;
			}

			nIndex = this.cb_NewLine.SelectedIndex;
			switch (nIndex) 
			{
				case 0:
				{
					this.NewLine = RalleLin.FileIO.FileSystem.NewLineWindows;
				}
				break;
				case 1:
				{
					this.NewLine = RalleLin.FileIO.FileSystem.NewLineUnixAndOSX;
				}
				break ;
				default:
				{
					this.NewLine = RalleLin.FileIO.FileSystem.NewLineWindows;
					Debug.Assert(false);
				}
				break ;
			}

			nIndex = this.cb_decimalMark.SelectedIndex;
			switch (nIndex) 
			{
				case 0:
				{
					this.DecimalMark = '.';
				}
				break;
				case 1:
				{
					this.DecimalMark = ',';
				}
				break ;
				default:
				{
					this.DecimalMark = '.';
					Debug.Assert(false);
				}
				break ;
			}
		}

		/// <summary>
		/// Initializes the UI
		/// </summary>
		public void StoreValuesInDialog() 
		{
			switch (this.ColumnSeparator) 
			{
				case "\t":
				{
					this.cb_Separator.SelectedIndex = 2;
				}
				break ;
				case ",":
				{
					this.cb_Separator.SelectedIndex = 1;
				}
				break ;
				default:
				{
					this.cb_Separator.SelectedIndex = 0;
				}
				break ;
			}
			
			switch (this.NewLine) 
			{
				case "\r\n":
				{
					this.cb_NewLine.SelectedIndex = 0;
				}
				break ;
				case "\n":
				{
					this.cb_NewLine.SelectedIndex = 1;
				}
				break ;
				default:
				{
					this.cb_NewLine.SelectedIndex = 0;
				}
				break ;
			}
			switch (this.DecimalMark) 
			{
				case '.':
				{
					this.cb_decimalMark.SelectedIndex = 0;
				}
				break ;
				case ',':
				{
					this.cb_decimalMark.SelectedIndex = 1;
				}
				break ;
				default:
				{
					this.cb_decimalMark.SelectedIndex = 0;
				}
				break ;
			}
		}
		#endregion Public members

		#region Dispose

		/// <summary>
		/// Releases the resources used by the control
		/// </summary>
		/// <param name="disposing">Whether we are in the processes of disposing</param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try 
				{
					this.MyDispose ();
				}
				finally 
				{
					base.Dispose(true);
				}
			}
			else 
			{
				base.Dispose(disposing);
			}
		}

		private void MyDispose() 
		{
			if (null !=components)
			{
				components.Dispose();
			}
		}
		#endregion // Dispose

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			this.cb_NewLine = new System.Windows.Forms.ComboBox();
			this.lbl_newline = new System.Windows.Forms.Label();
			this.cb_decimalMark = new System.Windows.Forms.ComboBox();
			this.cb_Separator = new System.Windows.Forms.ComboBox();
			this.lbl_decimalMark = new System.Windows.Forms.Label();
			this.lbl_separator = new System.Windows.Forms.Label();
			this.toolTipCtrl = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// cb_NewLine
			// 
			this.cb_NewLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_NewLine.FormattingEnabled = true;
			this.cb_NewLine.Items.AddRange(new object[] {"Windows (CR+LF)","Unix (LF)"});
			this.cb_NewLine.Location = new System.Drawing.Point(117,33);
			this.cb_NewLine.Name = "cb_NewLine";
			this.cb_NewLine.Size = new System.Drawing.Size(121,21);
			this.cb_NewLine.TabIndex = 5;
			this.toolTipCtrl.SetToolTip(this.cb_NewLine,"Select the Character to Use to Indicate a New Line");
			// 
			// lbl_newline
			// 
			this.lbl_newline.AutoSize = true;
			this.lbl_newline.Location = new System.Drawing.Point(59,36);
			this.lbl_newline.Name = "lbl_newline";
			this.lbl_newline.Size = new System.Drawing.Size(52,13);
			this.lbl_newline.TabIndex = 4;
			this.lbl_newline.Text = "New Line";
			// 
			// cb_decimalMark
			// 
			this.cb_decimalMark.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_decimalMark.FormattingEnabled = true;
			this.cb_decimalMark.Items.AddRange(new object[] {"Full Stop \'.\'","Comma \',\'"});
			this.cb_decimalMark.Location = new System.Drawing.Point(117,63);
			this.cb_decimalMark.Name = "cb_decimalMark";
			this.cb_decimalMark.Size = new System.Drawing.Size(121,21);
			this.cb_decimalMark.TabIndex = 3;
			this.toolTipCtrl.SetToolTip(this.cb_decimalMark,"Select the Decimal Mark to Use");
			this.cb_decimalMark.Visible = false;
			// 
			// cb_Separator
			// 
			this.cb_Separator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Separator.FormattingEnabled = true;
			this.cb_Separator.Items.AddRange(new object[] {"Semicolon","Comma","Tab"});
			this.cb_Separator.Location = new System.Drawing.Point(117,3);
			this.cb_Separator.Name = "cb_Separator";
			this.cb_Separator.Size = new System.Drawing.Size(121,21);
			this.cb_Separator.TabIndex = 2;
			this.toolTipCtrl.SetToolTip(this.cb_Separator,"Select the character to use to separate each column");
			// 
			// lbl_decimalMark
			// 
			this.lbl_decimalMark.AutoSize = true;
			this.lbl_decimalMark.Location = new System.Drawing.Point(39,66);
			this.lbl_decimalMark.Name = "lbl_decimalMark";
			this.lbl_decimalMark.Size = new System.Drawing.Size(72,13);
			this.lbl_decimalMark.TabIndex = 1;
			this.lbl_decimalMark.Text = "Decimal Mark";
			this.lbl_decimalMark.Visible = false;
			// 
			// lbl_separator
			// 
			this.lbl_separator.AutoSize = true;
			this.lbl_separator.Location = new System.Drawing.Point(3,6);
			this.lbl_separator.Name = "lbl_separator";
			this.lbl_separator.Size = new System.Drawing.Size(107,13);
			this.lbl_separator.TabIndex = 0;
			this.lbl_separator.Text = "Separate Columns by";
			// 
			// SettingsPanel_CSVExport
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F,13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cb_NewLine);
			this.Controls.Add(this.lbl_newline);
			this.Controls.Add(this.cb_decimalMark);
			this.Controls.Add(this.lbl_separator);
			this.Controls.Add(this.cb_Separator);
			this.Controls.Add(this.lbl_decimalMark);
			this.Name = "SettingsPanel_CSVExport";
			this.Size = new System.Drawing.Size(260,75);
			this.Load += new EventHandler(this.SettingsPanel_CSVExport_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private ToolTip toolTipCtrl;
		private System.Windows.Forms.ComboBox cb_decimalMark;
		private System.Windows.Forms.ComboBox cb_Separator;
		private System.Windows.Forms.ComboBox cb_NewLine;

		private Label lbl_decimalMark;
		private Label lbl_separator;
		private Label lbl_newline;
		
		private IContainer components;
		#endregion // Component Designer generated code
	}
}
