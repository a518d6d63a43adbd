using System;

using RalleLin;
using System.Windows.Forms;

namespace FTSGUI
{
	/// <summary>
	/// Settings panel for the CSV export options.
	/// </summary>
   public partial class SettingsPanel_CSVExport : UserControl
	{
		#region Public Members
		/// <summary>
		/// Specify the default CSV decimal mark
		/// </summary>
		public char DecimalMark;

		/// <summary>
		/// Specify the default CSV Column Separator
		/// </summary>
		public string ColumnSeparator;

		/// <summary>
		/// specify the default CSV New Line
		/// </summary>
		public string NewLine;

		/// <summary>
		/// Indicates whether to ask for the decimal mark to use
		/// </summary>
		public bool QueryForDecimalMark;
		#endregion // Public Members

		#region Event handlers
		private void SettingsPanel_CSVExport_Load(object sender, EventArgs e)
		{
			toolTipCtrl.SetToolTip(cb_decimalMark, "Select which character is used to separate the decimals from the integral part");
			toolTipCtrl.SetToolTip(cb_Separator, "Select which character is used to separate the values");
			toolTipCtrl.SetToolTip(cb_NewLine, "Select the standard for new line");
			// Decimal mark controls are hidden by default and shown only if QueryForDecimalMark
			// was set before the panel loads.
			lbl_decimalMark.Visible = QueryForDecimalMark;
			cb_decimalMark.Visible = QueryForDecimalMark;
			// Copies the current field values into the combo boxes; values without a matching
			// entry select the first item.
			StoreValuesInDialog();
		}
		#endregion // Event handlers
	}
}
