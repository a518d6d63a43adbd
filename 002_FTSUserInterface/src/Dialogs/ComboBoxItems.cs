/*
 * Pairs a value with the text shown for it, so these classes can serve as combo box entries:
 * SelectedValue holds the value and DisplayedValue the label. Only the unit item defines equality,
 * and it compares the wrapped Unit alone, so two unit items with different labels count as equal.
 */
namespace FTSUserInterface.Dialogs
{
    using RalleLin;
    using RalleLin.MathFunctions;

    public class ComboBoxUnitItem
    {
        public ComboBoxUnitItem(Unit entry, string displayValue)
        {
            SelectedValue = entry;
            DisplayedValue = displayValue;
        }

        public Unit SelectedValue { get; set; }
        public string DisplayedValue { get; set; }
        /// <summary>
        /// Returns false for null or for any object that is not a ComboBoxUnitItem, then defers to
        /// the typed overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            ComboBoxUnitItem objAsPart = obj as ComboBoxUnitItem;
            if (objAsPart == null)
                return false;
            else
                return Equals(objAsPart);
        }
        /// <summary>
        /// DisplayedValue is ignored. Calls Equals on the other item's unit, so the other item and
        /// its SelectedValue must not be null.
        /// </summary>
        public bool Equals(ComboBoxUnitItem other)
        {
            return other.SelectedValue.Equals(SelectedValue);
        }
        /// <summary>
        /// Hashes only SelectedValue, which keeps the hash consistent with Equals: items equal by
        /// unit always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return SelectedValue.GetHashCode();
        }
    }

    public class ComboBoxTraceItem
    {
        public ComboBoxTraceItem(ITrace entry, string displayValue)
        {
            SelectedValue = entry;
            DisplayedValue = displayValue;
        }

        public ITrace SelectedValue { get; set; }
        public string DisplayedValue { get; set; }
    }

    public class ComboBoxSpectrumTypeItem
    {
        public ComboBoxSpectrumTypeItem(SpectrumType entry, string displayValue)
        {
            SelectedValue = entry;
            DisplayedValue = displayValue;
        }

        public SpectrumType SelectedValue { get; set; }
        public string DisplayedValue { get; set; }
    }

    public class ComboBoxSpectrumDeviceItem
    {
        public ComboBoxSpectrumDeviceItem(ISpectrumDevice entry)
        {
            SelectedValue = entry;
            // The label is built from the device by StandardFormat.DeviceName instead of being
            // passed in.
            DisplayedValue = StandardFormat.DeviceName(entry);
        }

        public ISpectrumDevice SelectedValue { get; set; }
        public string DisplayedValue { get; set; }
    }

    /// <summary>
    /// Generic form for values of any type T, with no equality override.
    /// </summary>
    public class ComboBoxValueItem<T>
    {
        public ComboBoxValueItem(T entry, string displayValue)
        {
            SelectedValue = entry;
            DisplayedValue = displayValue;
        }

        public T SelectedValue { get; set; }
        public string DisplayedValue { get; set; }
    }

    public class ComboBoxStringItem
    {
        public ComboBoxStringItem(string entry, string displayedValue)
        {
            SelectedValue = entry;
            DisplayedValue = displayedValue;
        }

        public string SelectedValue { get; set; }
        public string DisplayedValue { get; set; }
    }
}
