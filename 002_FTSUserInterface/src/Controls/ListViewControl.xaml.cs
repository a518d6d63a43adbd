/*
 * Shows a list of ItemProperty entries and lets the user copy the selected entry or every entry to
 * the clipboard as text. The control creates its own ListViewControlModel and sets it as
 * DataContext. That model holds the list and three column-width strings and raises a
 * property-change notification on each assignment. Callers reach it through ViewModel, fill it
 * with SetList and adjust the widths with SetColumnWidth.
 */
namespace FTSUserInterface.Controls
{
    using FTSUserInterface.Dialogs.Components;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ListViewControl.xaml
    /// </summary>
    public partial class ListViewControl
    {
        private ListViewControlModel _viewModel;

        public ListViewControl()
        {
            InitializeComponent();
            // The model is created once here and set as DataContext, so XAML bindings resolve
            // against the same instance that ViewModel hands out.
            _viewModel = new ListViewControlModel();
            this.DataContext = _viewModel;         
        }

        public IListViewControlModel ViewModel => _viewModel;

        private void Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is always offered, even with nothing selected; Copy_Executed decides whether
            // there is anything to copy.
            e.CanExecute = true;
        }

        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Anything other than an ItemProperty, including no selection (null), leaves the
            // clipboard unchanged.
            if (!(ListViewParameters.SelectedItem is ItemProperty itemProperty))
            {
                return;
            }
            Clipboard.SetText(itemProperty.ToString());
        }

        private void CopyAllValues_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Entries go one per line in list order, each taken from its ToString; the capacity of
            // 100 only sizes the first buffer, which grows as needed.
            var propertiesList = new System.Text.StringBuilder(100);
            // If SetList has never been called, UpdateListViewParameters is still null and the
            // clipboard is left untouched.
            if (_viewModel.UpdateListViewParameters == null)
            {
                return;
            }
            foreach (var item in _viewModel.UpdateListViewParameters)
            {
                propertiesList.AppendLine(item.ToString());
            }
            Clipboard.SetText(propertiesList.ToString());
        }

        private void ListViewParameters_Loaded(object sender, RoutedEventArgs e)
        {         
        }
    }



    internal sealed class ListViewControlModel : Dialogs.NotifyPropertyChangeBase, IListViewControlModel
    {
        private string _column1Width;
        private string _column2Width;
        private string _column3Width;
        private System.Collections.ObjectModel.ObservableCollection<ItemProperty> _lvParameters;


        public ListViewControlModel()
        {
            // Each column starts as "auto" until SetColumnWidth gives it a number.
            Column1Width = "auto";
            Column2Width = "auto";
            Column3Width = "auto";
        }

        public void SetList(IEnumerable<ItemProperty> list)
        {
            // Replaces the whole collection with a new one that copies the sequence's items, so
            // later changes to the passed sequence are not seen and a null sequence throws; the
            // setter's notification makes bindings pick up the new collection.
            UpdateListViewParameters = new System.Collections.ObjectModel.ObservableCollection<ItemProperty>(list);
        }

        public System.Collections.ObjectModel.ObservableCollection<ItemProperty> UpdateListViewParameters
        {
            get { return _lvParameters; }
            set
            {
                _lvParameters = value;
                NotifyPropertyChanged("UpdateListViewParameters");
            }
        }

        public void SetColumnWidth(double column1, double column2, double column3)
        {
            // A negative width (or NaN, which also fails >= 0) leaves that column as it was:
            // SetColumnWidth(120, -1, 80) sets column 1 to "120" and column 3 to "80" while column
            // 2 keeps "auto".
            if (column1 >= 0)
            {
                Column1Width = column1.ToString();
            }
            if (column2 >= 0)
            {
                Column2Width = column2.ToString();
            }
            if (column3 >= 0)
            {
                Column3Width = column3.ToString();
            }
        }

        #region Properties

        public string Column1Width
        {
            get { return _column1Width; }
            set
            {
                _column1Width = value;
                NotifyPropertyChanged("Column1Width");
            }
        }

        public string Column2Width
        {
            get { return _column2Width; }
            set
            {
                _column2Width = value;
                NotifyPropertyChanged("Column2Width");
            }
        }

        public string Column3Width
        {
            get { return _column3Width; }
            set
            {
                _column3Width = value;
                NotifyPropertyChanged("Column3Width");
            }
        }

        #endregion
    }

}
