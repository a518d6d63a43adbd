using System.Windows;
using System.Windows.Controls;

namespace FTSUserInterface.Controls
{
    /// <summary>
    /// Grid row that its views bind to a flag telling whether the row's content applies: the row
    /// keeps its height while Collapsed is true and takes no space while it is false.
    /// </summary>
    public class CollapsibleRow : RowDefinition
    {
        public static readonly DependencyProperty CollapsedProperty =
            DependencyProperty.Register("Collapsed", typeof(bool), typeof(CollapsibleRow),
                new PropertyMetadata(true, OnCollapsedChanged));

        public bool Collapsed
        {
            get { return (bool)GetValue(CollapsedProperty); }
            set { SetValue(CollapsedProperty, value); }
        }

        private static void OnCollapsedChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleRow)source).MaxHeight = (bool)e.NewValue ? double.PositiveInfinity : 0;
        }
    }
}
