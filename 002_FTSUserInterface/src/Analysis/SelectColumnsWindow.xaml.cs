/*
 * Modal dialog for choosing which columns of a result controller are shown. Each column is wrapped
 * in a ColumnItem that holds a pending visibility flag. Edits stay in those wrappers until OK
 * copies every flag back into its column, asks the controller to store visibility and closes with
 * DialogResult true. Cancel closes without writing anything back.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Interaction logic for SelectColumnsWindow.xaml
    /// </summary>
    public partial class SelectColumnsWindow : Window, INotifyPropertyChanged
    {
        private FTSUserInterface.Analysis.DataTable.DataTableResultController _controller = null;
        private ObservableCollection<ColumnItem> _columns = null;

        internal SelectColumnsWindow(FTSUserInterface.Analysis.DataTable.DataTableResultController controller)
        {
            InitializeComponent();
            _controller = controller;
            // The list is built before DataContext is set, so the first binding already sees the
            // filled collection.
            SetupColumnList();
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ObservableCollection<ColumnItem> AvailableColumns
        {
            get
            {
                return _columns;
            }
            private set
            {
                _columns = value;
                NotifyPropertyChanged("AvailableColumns");
            }
        }

        private void SetupColumnList()
        {
            var columns = _controller.ListColumns();
            var items = new ObservableCollection<ColumnItem>();
            foreach (var c in columns)
            {
                items.Add(new ColumnItem(c));
            }
            AvailableColumns = items;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Every pending flag is written into its column before StoreColumnVisibility runs, so
            // the controller sees the updated Showing values.
            foreach (var col in _columns)
            {
                col.SaveState();
            }
            _controller.StoreColumnVisibility();
            // On a window shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // skips its refresh.
            Close();
        }

    }

    public class ColumnItem
    {

        private FTSUserInterface.Analysis.DataTable.DataTableColumn _data = null;
        /// <summary>
        /// A pending copy of the column's Showing flag, taken at construction and written back only
        /// by SaveState.
        /// </summary>
        private Boolean _visibility;

        internal ColumnItem(FTSUserInterface.Analysis.DataTable.DataTableColumn data)
        {
            _data = data;
            _visibility = data.Showing;
        }

        public string Name
        {
            get
            {
                return _data.Title;
            }
        }

        public string Description
        {
            get
            {
                return _data.Description;
            }
        }

        public bool IsVisible
        {
            get
            {
                return _visibility;
            }
            set
            {
                // This changes only the pending flag and raises no notification; the column is
                // unchanged until SaveState.
                _visibility = value;
            }
        }

        public void SaveState()
        {
            _data.Showing = _visibility;
        }

    }
}
