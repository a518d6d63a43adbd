namespace FTSUserInterface.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    using FTSUserInterface.Dialogs.Components;

    /// <summary>
    /// Defines a class for a property data template selector to deliver a 
    /// correct template for the property control.
    /// </summary>
    public class PropertyDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultDataTemplate { get; set; }
        public DataTemplate BooleanDataTemplate { get; set; }
        public DataTemplate EditableStringDataTemplate { get; set; }
        public DataTemplate UnitPropertyDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Editable items are checked first, so a type that matches both checks gets the
            // editable template.
            if (item is EditableItemProperty)
            {
                return EditableStringDataTemplate;
            }

            if (item is UnitItemProperty)
            {
                return UnitPropertyDataTemplate;
            }

            // BooleanDataTemplate is never returned here; every other item, including null, gets
            // the default template.
            return DefaultDataTemplate;
        }
    }
}
