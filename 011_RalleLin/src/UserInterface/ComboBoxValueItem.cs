/*
 * Pairs a typed value with the text shown for it, so a combo box entry carries both.
 */
using RalleLin.Data;
using System.Windows.Forms;

namespace RalleLin.UserInterface
{
    class ComboBoxValueItem<T>
    {
        public ComboBoxValueItem(T entry, string displayValue)
        {
            SelectedValue = entry;
            DisplayedValue = displayValue;
        }


        public T SelectedValue { get; set; }
        public string DisplayedValue { get; set; }
    }
}
