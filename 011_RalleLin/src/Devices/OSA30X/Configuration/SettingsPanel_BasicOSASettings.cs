/*
 * Gives a settings controller two selectors: a source-type drop-down and a resolution versus
 * update-frequency track bar. Each is filled by its Setup call and then read or written as a plain
 * zero-based index.
 */
using System;
using System.Windows.Forms;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA30X.Configuration
{
	public partial class SettingsPanel_BasicOSASettings : UserControl, IBasicOSASettingsSetupPanel
	{
		public ISettingsPanelController Controller;

		#region Construction

		public SettingsPanel_BasicOSASettings()
		{
			InitializeComponent();
		}

		#endregion

		#region Interface

		// Source Type selector
		public void SetupSourceTypeSelector(string[] availableTypes, int selectedType)
		{
			combo_SourceType.Items.Clear();
			// Replaces the designer's three placeholder entries, so indexes refer to the caller's
			// array.
			combo_SourceType.Items.AddRange(availableTypes);
			combo_SourceType.SelectedIndex = selectedType;
		}

		public int SelectedSourceTypeValue
		{
			get => combo_SourceType.SelectedIndex;
			set => combo_SourceType.SelectedIndex = value;
		}

		// Resolution / update frequency selector
		public void SetupResolutionSelector(string[] availableTypes, int selectedType)
		{
			tb_Resolution.Minimum = 0;
			// Only the array's length is used, not its strings. For example, three entries give
			// track positions 0 to 2.
			tb_Resolution.Maximum = availableTypes.Length - 1;
			tb_Resolution.Value = selectedType;
		}

		public int SelectedResolutionValue
		{
			get => tb_Resolution.Value;
			set => tb_Resolution.Value = value;
		}

		#endregion
	}
}
