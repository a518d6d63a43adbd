/*
 * Hosts the reference database dialog. The constructor hands the window to the view model, binds
 * the view model as DataContext and restores the saved size and position, which are saved again on
 * Closing. The tree's handlers let the Delete key run the view model's RemoveReference command and
 * implement drag and drop of references inside the tree. A left press records _dragDropStartPoint,
 * and moving past the system drag distance starts the drag. Drop then asks the view model to move
 * the spectrum into a category or after another spectrum, and clears the start point.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FTSUserInterface.ViewModel;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    /// <summary>
    /// Interaction logic for ReferenceDatabaseWindow.xaml
    /// </summary>
    public partial class ReferenceDatabaseWindow : Window
    {
        public ReferenceDatabaseWindow(ReferenceDatabaseViewModel view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view", "The view model must not be null when displaying the reference database dialog.");
            }

            _viewModel = view;
            _viewModel.SetWindow(this);

            InitializeComponent();

            DataContext = _viewModel;

            // Saving on every close pairs with the restore below, so the next dialog opens at the
            // last size and position.
            Closing += ReferenceDatabaseWindow_Closing;
            WindowSettings.RestoreWindowSizeAndLocation(this);

            this.Focus();
        }

        void ReferenceDatabaseWindow_Closing(object sender, CancelEventArgs e)
        {
            WindowSettings.SaveWindowSizeAndLocation(this);
        }

        private void TreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // CanExecute is checked first, so Delete does nothing whenever the view model
                // reports that removal is not possible.
                if (_viewModel.RemoveReference.CanExecute(null))
                {
                    _viewModel.RemoveReference.Execute(null);
                }
            }
        }

        private void TreeView_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            _dragDropStartPoint = e.GetPosition(null);
        }
        private void TreeView_RightMouseDown(object sender, MouseButtonEventArgs e)
        {
            _dragDropStartPoint = null;
        }

        private void TreeView_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragDropStartPoint.HasValue == false) return;

            Point currentPosition = e.GetPosition(null);
            Vector diff = _dragDropStartPoint.Value - currentPosition;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The drag starts only once the pointer has moved beyond the system minimum on
                // either axis. For example, with a 4-pixel minimum, moving 3 px right and 5 px
                // down starts it, because 5 exceeds 4.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    TreeView tv = sender as TreeView;
                    ReferenceViewItem draggedReference = tv.SelectedItem as ReferenceViewItem;
                    if (draggedReference != null)
                    {
                        // The selected tree item is what gets dragged, and the "myFormat" key must
                        // match the one that DragEnter and Drop test for.
                        DataObject dragData = new DataObject("myFormat", draggedReference);
                        DragDrop.DoDragDrop(tv, dragData, DragDropEffects.Move);
                    }
                }
            }
        }

        private void TreeView_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("myFormat") == false)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            if (sender == e.Source)
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void TreeView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("myFormat"))
            {
                // OriginalSource may be an element inside an item's template, so walking up the
                // visual tree finds the TreeViewItem whose Header is the drop target.
                TreeViewItem item = GetNearestContainer(e.OriginalSource as UIElement);
                if (item == null) return;

                ReferenceViewItem termDetails = item.Header as ReferenceViewItem;

                // A dragged category is not a ReferenceSpectrumViewItem, so only spectra are moved
                // and a category drop ends here.
                ReferenceSpectrumViewItem droppedReference = e.Data.GetData("myFormat") as ReferenceSpectrumViewItem;
                if (droppedReference == null) return;

                // Dropping on a category moves the spectrum into it by title. Dropping on another
                // spectrum places it after that one. Dropping a spectrum on itself does nothing.
                if (termDetails is ReferenceViewCategoryItem)
                {
                    _viewModel.MoveReferenceIntoCategory(((ReferenceViewCategoryItem)termDetails).Title, droppedReference.ReferenceSpectrum);
                }
                else if (termDetails is ReferenceSpectrumViewItem)
                {
                    if (droppedReference.ReferenceSpectrum != ((ReferenceSpectrumViewItem)termDetails).ReferenceSpectrum)
                    {
                        _viewModel.MoveReferenceToAfter(droppedReference.ReferenceSpectrum, ((ReferenceSpectrumViewItem)termDetails).ReferenceSpectrum);
                    }
                }

                // Reset the start point so a new drag needs a new mouse press
                _dragDropStartPoint = null;
            }
        }

        /// <summary>
        /// Returns the element itself if it is a TreeViewItem, otherwise its closest TreeViewItem
        /// ancestor, or null once the walk reaches a parent that is null or not a UIElement.
        /// </summary>
        private static TreeViewItem GetNearestContainer(UIElement element)
        {
            TreeViewItem container = element as TreeViewItem;

            while ((container == null) && (element != null))
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
                container = element as TreeViewItem;
            }

            return container;
        }

        private ReferenceDatabaseViewModel _viewModel;
        private Point? _dragDropStartPoint;
    }
}
