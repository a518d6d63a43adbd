/*
 * Dialog that asks for a derivative type and order through two combo boxes, each starting at index
 * 0. The properties map combo indices to values and back. OK and Cancel set DialogResult and close
 * the window.
 */
using System.Windows;

using SelteTia;

namespace FTSUserInterface.Dialogs.MathOperations
{
	public partial class QueryDerivativeOptionsWindow : Window
	{
        public QueryDerivativeOptionsWindow()
		{
			InitializeComponent();
			TypeSelectionCombo.SelectedIndex = 0;
			OrderSelectionCombo.SelectedIndex = 0;
		}

		public DerivativeType SelectedType
		{
			get
			{
				// Index 1 means Smoof; any other index, including none selected, means
				// Differential.
				if (TypeSelectionCombo.SelectedIndex == 1)
					return DerivativeType.Smoof;
				return DerivativeType.Differential;
			}
			set
			{
				if (value == DerivativeType.Smoof)
					TypeSelectionCombo.SelectedIndex = 1;
				else
					TypeSelectionCombo.SelectedIndex = 0;
			}
		}

		public static int MaxOrder
		{
			get { return 5; }
		}

		public uint SelectedOrder
		{
			get
			{
				// The order is the index plus one, e.g. index 2 gives order 3. A negative index
				// gives 1.
				if (OrderSelectionCombo.SelectedIndex >= 0 && OrderSelectionCombo.SelectedIndex <= MaxOrder)
					return (uint)(OrderSelectionCombo.SelectedIndex + 1);
				return 1;
			}
			set
			{
				// Values above MaxOrder fall back to index 0, which is order 1.
				if (value > MaxOrder)
					OrderSelectionCombo.SelectedIndex = 0;
				else
					OrderSelectionCombo.SelectedIndex = (int)value - 1;
			}
		}

		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
