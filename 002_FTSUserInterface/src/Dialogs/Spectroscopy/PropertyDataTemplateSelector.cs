/*
 * Chooses a WPF data template for each property item: editable items get the editable-string
 * template, unit items get the unit template, and anything else gets the default.
 */
using FTSUserInterface.Dialogs.Components;
using System.Windows;
using System.Windows.Controls;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    public class PropertyDataTemplateSelector :DataTemplateSelector {
        public DataTemplate DefaultDataTemplate { get; set; }
        public DataTemplate BooleanDataTemplate { get; set; }
        public DataTemplate EditableStringDataTemplate { get; set; }
        public DataTemplate UnitPropertyDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // The checks run in this order, so an item that passes the first test gets the
            // editable template even if it would also pass the second.
            if (item is EditableItemProperty) {
                return EditableStringDataTemplate;
            }
            if (item is UnitItemProperty)
            {
                return UnitPropertyDataTemplate;
            }
            return DefaultDataTemplate;
        }
    }
}
