/*
 * Keeps an x-axis range chosen for a selected trace and lets the user edit it in a dialog. Setting
 * SelectedTrace checks the stored range against the trace's full range. With no stored range it
 * takes the full range; it keeps a stored range only if that range equals or lies within the full
 * range, and otherwise resets to the full range. The EditRange command is enabled only while a
 * trace is selected. The dialog starts from the stored range or the trace's full range, and it
 * replaces Value only when the user accepts.
 */
using System;
using System.Windows;
using System.Windows.Input;
using RalleLin;
using RalleLin.Data;

namespace FTSUserInterface.Dialogs.Components
{
	public class WavelengthRangeSelector : NotifyPropertyChangeBase
	{
		/// <summary>
		/// Null means no range has been chosen yet; in that case Value reports an empty range and
		/// DisplayedValue an empty string.
		/// </summary>
		private XAxisRange? _xAxisRange;
		private ITrace _selectedTrace;

		public WavelengthRangeSelector()
		{
			_xAxisRange = null;
		}

		public Window OwningWindow { get; set; }

		public ICommand EditRange
		{
			get
			{
				return new RelayCommand(LetUserEditWavelengthRange, CanUserEditWavelengthRange);
			}
		}

		public ITrace SelectedTrace
		{
			get
			{
				return _selectedTrace;
			}
			set
			{
				_selectedTrace = value;
				UpdateXAxisRange();
			}
		}

		public string DisplayedValue
		{
			get
			{
				if (_xAxisRange == null)
				{
					return string.Empty;
				}
				return _xAxisRange.ToString();
			}
		}

		public XAxisRange Value
		{
			get
			{
				if (_xAxisRange == null)
				{
					return XAxisRange.EmptyRange();
				}
				return _xAxisRange.Value;
			}
			set
			{
				_xAxisRange = value;
				NotifyPropertyChanged("Value");
				NotifyPropertyChanged("DisplayedValue");
			}
		}

		public bool CanUserEditWavelengthRange()
		{
			return SelectedTrace != null;
		}

		public void LetUserEditWavelengthRange()
		{
			if (SelectedTrace == null)
			{
				return;
			}

			EditWavelengthRangeDialog dialog = new EditWavelengthRangeDialog();
			if (OwningWindow != null)
			{
				dialog.Owner = OwningWindow;
			}

			if (_xAxisRange != null)
			{
				dialog.Range = _xAxisRange.Value;
			}
			else
			{
				dialog.Range = SelectedTrace.Spectrum.GetXAxisRange();
			}
			dialog.Explanation = string.Empty;

			if (dialog.ShowDialog().GetValueOrDefault())
			{
				Value = dialog.Range;
			}
		}

		private void UpdateXAxisRange()
		{
			if (_selectedTrace == null)
			{
				return;
			}

			XAxisRange maximumRange = _selectedTrace.Spectrum.GetXAxisRange();
			if (_xAxisRange == null)
			{
				Value = maximumRange;
				return;
			}
			if (_xAxisRange.Value.Equals(maximumRange, _selectedTrace.Spectrum.ExcitationWavelengthRaman) ||
				maximumRange.Contains(_xAxisRange.Value, _selectedTrace.Spectrum.ExcitationWavelengthRaman))
			{
				return;
			}
			Value = maximumRange;
		}


	}
}
