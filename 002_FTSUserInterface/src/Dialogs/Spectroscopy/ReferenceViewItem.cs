namespace FTSUserInterface.Dialogs.Spectroscopy
{
    /// <summary>
    /// This is a base class for a list item for a collection of references, the item has
    /// a title that describes the reference for identifying and a selection state.
    /// </summary>
    public abstract class ReferenceViewItem : NotifyPropertyChangeBase
    {
        /// <summary>
        /// Starts deselected, so a new item never counts as chosen until the user or the UI sets
        /// it.
        /// </summary>
        private bool _isSelected = false;
        private string _title;

		/// <summary>
		/// Metadata for the item to display in the list box.
		/// </summary>
		public string Title
        {
            get { return _title; }
            // Only subclasses set the title. An unchanged value raises no notification, so bound
            // list boxes are not refreshed for nothing.
            protected set
            {
                if (value != _title)
                {
                    _title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Determines whether the user has (de)-selected the item. May be bound by the UI.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            // The equality check keeps two-way bindings from looping through repeated change
            // notifications.
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
    }
}
