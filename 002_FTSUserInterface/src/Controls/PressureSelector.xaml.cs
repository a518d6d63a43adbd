/*
 * Lets the user pick a pressure as a number plus one of four fixed units, keeping the whole pick
 * in the single SelectedValue dependency property. PressureValue and SelectedUnit are computed
 * from SelectedValue. Writing either one builds a new SelectedValue. Every SelectedValue change
 * raises PropertyChanged for both, so the number and the unit refresh together.
 */
namespace FTSUserInterface.Controls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using RalleLin;

    /// <summary>
    /// Interaction logic for PressureSelector.xaml
    /// </summary>
    public partial class PressureSelector : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the PressureSelector class.
        /// </summary>
        public PressureSelector()
        {
            InitializeComponent();
            // Bindings inside LayoutRoot read this control's own properties instead of any
            // DataContext inherited from the parent.
            LayoutRoot.DataContext = this;
            _availableUnits = new ComboBoxItemUnit[] {
                new ComboBoxItemUnit(new AtmospherePressure()),
                new ComboBoxItemUnit(new HectoPascals()),
                new ComboBoxItemUnit(new TorrPressure()),
                new ComboBoxItemUnit(new PsiPressure()),
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Dependency Property

        /// <summary>
        /// Defaults to 1.0 in AtmospherePressure when no value has been set.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register
        (
            "SelectedValue",
            typeof(PhysicalValue),
            typeof(PressureSelector),
            new PropertyMetadata(new PhysicalValue(1.0, new AtmospherePressure()), SelectedValueChangedCallback)
        );

        /// <summary>
        /// Gets or sets the SelectedValue property.
        /// </summary>
        public PhysicalValue SelectedValue
        {
            get { return (PhysicalValue)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// Static method provided for change notification.
        /// </summary>
        private static void SelectedValueChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var selector = source as PressureSelector;
            selector.NotifyPropertyChanged("PressureValue");
            selector.NotifyPropertyChanged("SelectedUnit");
        }

        #endregion  // Dependency Property

        private ComboBoxItemUnit[] _availableUnits;

        public ComboBoxItemUnit[] AvailableUnits
        {
            get { return _availableUnits; }
        }

        public ComboBoxItemUnit SelectedUnit
        {
            // Returns null when the current unit matches none of the four entries under the ==
            // comparison.
            get { return FindUnit(_availableUnits, SelectedValue.unit); }
            set
            {
                // The current value goes through the chosen unit's ConvertValueTo, unlike
                // PressureValue, which keeps the unit and swaps only the number.
                SelectedValue = value.SetUnit.ConvertValueTo(SelectedValue, double.MaxValue);
                NotifyPropertyChanged("PressureValue");
                NotifyPropertyChanged("SelectedUnit");
            }
        }

        public double PressureValue
        {
            get { return SelectedValue.value; }
            set
            {
                // Keeps the current unit and replaces only the number.
                SelectedValue = new PhysicalValue(value, SelectedValue.unit);
                NotifyPropertyChanged("PressureValue");
            }
        }

        private static ComboBoxItemUnit FindUnit(IEnumerable<ComboBoxItemUnit> haystack, Unit needle)
        {
            foreach (var item in haystack)
            {
                if (item.SetUnit == needle)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
