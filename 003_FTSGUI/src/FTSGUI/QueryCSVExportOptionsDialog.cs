/*
 * Lets the user pick the CSV export format through an embedded settings panel that starts from the
 * global system settings. The constructor seeds the panel, Load pushes those values into its
 * controls, and OK reads them back, saves separator and newline as the new global defaults and
 * copies decimal mark, separator and newline into the public fields for the caller.
 */
using System;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.ComponentModel; 
using RalleLin;

namespace FTSGUI
{
	
	/// <summary>
	/// Dialog that queries the format options for CSV export.
	/// </summary>
	public partial class QueryCSVExportOptionsDialog : System.Windows.Forms.Form
	{
		SettingsPanel_CSVExport settingsPanel;
		public TextFileOptions Options{ 
			get{ 	
				// Only separator and newline are carried; DecimalMark is not part of the returned
				// options.
				TextFileOptions options = default(TextFileOptions); 
				options.ColumnSeparator	= ColumnSeparator;
				options.NewLine  		= NewLine;
				return options; 	
			}
			set { 
				ColumnSeparator = value.ColumnSeparator;
				NewLine  = value.NewLine;}
		}
		
    	public char  DecimalMark;
		public string  ColumnSeparator;
		public string  NewLine;
		public bool QueryForDecimalMark;
		
		
		
		
		public QueryCSVExportOptionsDialog()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			this.InitializeComponent();
			
			settingsPanel = new SettingsPanel_CSVExport();
			settingsPanel.Dock = DockStyle.Fill;
    		panel1.Controls.Add( settingsPanel );
    		settingsPanel.ColumnSeparator = GlobalData.SystemSettings().TextFileColumnSeparator;
    		settingsPanel.NewLine = GlobalData.SystemSettings().TextFileNewLine;
    		
    		QueryForDecimalMark= false;
		}
		
		private void QueryCSVExportOptionsDialog_Load(object sender, System.EventArgs e)
		{
			// Runs after the constructor has set the panel's properties, so the controls show the
			// global defaults.
			settingsPanel.StoreValuesInDialog();
		}
		
		void btn_Ok_Click(object sender, System.EventArgs e)
		{
			// Pulls the edited control values into the panel's properties; without it the reads
			// below would return the starting values.
			settingsPanel.ReadValuesFromDialog();

			string Val1 = settingsPanel.ColumnSeparator;
			// Saving here makes the user's choice the starting value the next time this dialog
			// opens.
			GlobalData.SystemSettings().TextFileColumnSeparator			= Val1;
			string Val2 = settingsPanel.NewLine;
			GlobalData.SystemSettings().TextFileNewLine					= Val2;
			
			SettingsPanel_CSVExport l_settingsPanel;
			l_settingsPanel = settingsPanel;
			DecimalMark 	= l_settingsPanel.DecimalMark;
			ColumnSeparator	= l_settingsPanel.ColumnSeparator;
			NewLine  		= l_settingsPanel.NewLine;
			DialogResult 	= DialogResult.OK;
			Close();
		}
		
		void btn_Cancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The container is disposed first, and the finally block still runs the base
				// dispose if that throws.
				try {
					Preprocess_Dispose();
				}
				finally { base.Dispose(true);}
			}
			else base.Dispose(false);
		}
		private void Preprocess_Dispose()
		{
			System.ComponentModel.Container l_ComponentModelContainer = components;
			if (null != l_ComponentModelContainer)
			{
				l_ComponentModelContainer.Dispose();
			}
		}
	}
}
