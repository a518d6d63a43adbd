/*
 * A tree node that groups other nodes. AddItem appends to SubItems in order, and Properties offers
 * either an editable category-name row bound to Title or a read-only name row, depending on
 * IsEditable, which is fixed at construction.
 */
using System.Collections.ObjectModel;
using FTSUserInterface.Dialogs.Components;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    public class ReferenceViewCategoryItem : ReferenceViewItem
    {
        public ReferenceViewCategoryItem(string categoryName, bool isEditable)
        {
            Title = categoryName;
            OldTitle = categoryName;
            items = new ObservableCollection<ReferenceViewItem>();
            IsEditable = isEditable;
        }

        public void AddItem(ReferenceViewItem child)
        {
            items.Add(child);
        }

        public bool IsEditable { get; private set; }

        /// <summary>
        /// Holds the title from before the latest rename; the list view model passes it to the
        /// database as the name to rename, then sets it to the new Title.
        /// </summary>
        public string OldTitle { get; set; }

        public ObservableCollection<ReferenceViewItem> SubItems
        {
            get
            {
                return items;
            }
        }

        public ObservableCollection<ItemProperty> Properties
        {
            get
            {
                ObservableCollection<ItemProperty> properties = new ObservableCollection<ItemProperty>();
                if (IsEditable)
                {
                    properties.Add(new EditableItemProperty(this, GetType().GetProperty("Title"), "Category Name"));
                }
                else
                {
                    properties.Add(new ItemProperty() { Name = "Name", Value = Title });
                }
                return properties;
            }
        }

        private ObservableCollection<ReferenceViewItem> items;
    }
}
