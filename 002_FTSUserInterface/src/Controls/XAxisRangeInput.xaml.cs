/*
 * Provides a WPF control for editing a low-to-high x-axis range together with its unit. The
 * dependency property SelectedRange holds the state. LowValue, HighValue and the unit methods read
 * it and replace it with a new XAxisRange rather than changing it in place. When SelectedRange
 * changes, its callback raises notifications for the low, high and unit names, so bindings refresh
 * even when the range is set from outside.
 */
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using RalleLin;

namespace FTSUserInterface.Controls
{
    /// <summary>
    /// Wraps a Unit for a combo box: Name is exposed for display and the Unit itself is kept for
    /// lookup.
    /// </summary>
    public class ComboBoxItemUnit
    {
        public ComboBoxItemUnit(Unit value)
        {
            SetUnit = value;
        }
        public Unit SetUnit { get; set; }
        public string Name { get { return SetUnit.Name; } }
    }

    public partial class XAxisRangeInput : UserControl, INotifyPropertyChanged
    {
        private ComboBoxItemUnit[] _availableUnits;

        public XAxisRangeInput()
        {
            InitializeComponent();
            // Bindings inside the layout root resolve against this control's own properties.
            LayoutRoot.DataContext = this;
            // The selectable units are those allowed in the spectrum view, wrapped in the same
            // order.
            Unit[] unit = XAxisUnits.AllowedXUnitInView(DisplayView.Spectrum);
            int count = 0;
            _availableUnits = new ComboBoxItemUnit[unit.Length];
            foreach (Unit u in unit)
            {
                _availableUnits[count++] = new ComboBoxItemUnit(u);
            }
        }

        /// <summary>
        /// A linear search that compares units with ==. It returns null when no wrapper holds the
        /// unit, so GetSelectedUnit yields null if the current range's unit is not among the
        /// allowed ones.
        /// </summary>
        private static ComboBoxItemUnit FindUnit(IEnumerable<ComboBoxItemUnit> haystack, Unit needle)
        {
            foreach (ComboBoxItemUnit unit in haystack)
            {
                if (unit.SetUnit == needle) return unit;
            }
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName]  string propertyName="")
        {
            if (null != PropertyChanged) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ComboBoxItemUnit GetSelectedUnit()
        {
            return FindUnit(_availableUnits, SelectedRange.Unit);
        }
        public void SetSelectedUnit(ComboBoxItemUnit value, double excitationWavelength)
        {
            // A null choice is ignored. Otherwise the current range is converted into the chosen
            // unit, with the excitation wavelength passed on to the conversion.
            if (value != null)
            {
                SelectedRange = value.SetUnit.ConvertValueTo(SelectedRange, excitationWavelength);
                NotifyPropertyChanged("LowValue");
                NotifyPropertyChanged("HighValue");
                NotifyPropertyChanged("SelectedUnit");
            }
        }

        public double LowValue
        {
            get
            {
                return SelectedRange.Low;
                }
            set
            {
                // Builds a new range that keeps High and Unit, so the dependency property receives
                // a new value.
                SelectedRange = new XAxisRange(value, SelectedRange.High, SelectedRange.Unit);
                NotifyPropertyChanged("LowValue");
                NotifyPropertyChanged("SelectedRange");
            }
        }
        public double HighValue
        {
            get
            {
                return SelectedRange.High;
            }
            set
            {
                SelectedRange = new XAxisRange(SelectedRange.Low, value, SelectedRange.Unit);
                NotifyPropertyChanged("HighValue");
                NotifyPropertyChanged("SelectedRange");
            }
        }
        public ComboBoxItemUnit[] AvailableUnits
        {
            get
            {
                return _availableUnits;
            }
        }

        // Define a property SelectedRange declared as a dependency property
        public static readonly DependencyProperty SelectedRangeProperty =
            DependencyProperty.Register("SelectedRange", typeof(XAxisRange),
            typeof(XAxisRangeInput), new PropertyMetadata(new XAxisRange(1000, 5600, Unit.nmVac), SelectedRangeChangedCallback));

        public XAxisRange SelectedRange
        {
            get { return (XAxisRange)GetValue(SelectedRangeProperty); }
            set { SetValue(SelectedRangeProperty, value); }
        }

        private static void SelectedRangeChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as XAxisRangeInput).NotifyPropertyChanged("LowValue");
            (source as XAxisRangeInput).NotifyPropertyChanged("HighValue");
            (source as XAxisRangeInput).NotifyPropertyChanged("SelectedUnit");
        }
    }
}
