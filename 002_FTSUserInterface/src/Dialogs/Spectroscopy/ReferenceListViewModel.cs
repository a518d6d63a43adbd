/*
 * Builds the tree shown for a reference database, with one root holding the HITRAN line-by-line
 * references and another holding the other spectra with their categories as nested nodes. Each
 * read of Items rebuilds both trees from the database and re-selects the matching node, and a
 * PropertyChanged from the database raises Items and SelectedItem so that bindings read them
 * again. View items report back through item_PropertyChanged: a renamed category is renamed in the
 * database, and an item whose IsSelected is true becomes SelectedItem. SelectedCategory and
 * SelectReference search the trees from the last read of Items.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using RalleLin.Spectroscopy;
using RalleLin.Spectroscopy.Database;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    public class ReferenceListViewModel : NotifyPropertyChangeBase
    {
        /// <summary>
        /// Creates a new reference representation that works with the specified reference database.
        /// </summary>
        /// <param name="referenceDatabase">The database of references that should be represented</param>
        public ReferenceListViewModel(IReferenceDatabase referenceDatabase)
        {
            if (referenceDatabase == null)
            {
                throw new ArgumentNullException("referenceDatabase", "The database must not be null.");
            }
            database = referenceDatabase;

            database.PropertyChanged += referenceDatabase_PropertyChanged;
        }

        /// <summary>
        /// Gets a list of the references, placed in categories. One references will always 
        /// be selected.
        /// </summary>
        public ObservableCollection<ReferenceViewItem> Items
        {
            get
            {
                _hitranReferences = GenerateHITRANReferenceTree();
                _spectrumReferences = GenerateReferenceSpectrumTree();

                _generatedItems = new ObservableCollection<ReferenceViewItem>
                {
                    _hitranReferences,
                    _spectrumReferences
                };

                // Every read creates new view items, so the previous selection no longer belongs
                // to the tree. FindMatchingItem maps it to its counterpart, a category by title
                // and a spectrum by the same IReference. The first HITRAN spectrum is used when
                // nothing was selected or nothing matches.
                if (_selectedItem == null)
                {
                    SelectedItem = GetFirstItem(_hitranReferences);
                }
                else
                {
                    ReferenceViewItem match = FindMatchingItem(_hitranReferences, _selectedItem) ?? FindMatchingItem(_spectrumReferences, _selectedItem);
                    SelectedItem = match ?? GetFirstItem(_hitranReferences);
                }
                return _generatedItems;
            }
        }

        /// <summary>
        /// Gets and sets the selected reference.
        /// </summary>
        public ReferenceViewItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Assigning an equal item returns without notifying. Because _selectedItem is set
                // before IsSelected, a PropertyChanged from IsSelected that comes back through
                // item_PropertyChanged reaches this guard with the same item and stops.
                if (value != null && _selectedItem != null && value.Equals(_selectedItem))
                {
                    return;
                }

                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }

                _selectedItem = value;

                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = true;
                }

                NotifyPropertyChanged("SelectedItem");
            }
        }


        /// <summary>
        /// Returns the title of a selected category or, for a selected spectrum, the path of
        /// categories below the root that hold it. No selection, or a spectrum sitting directly in
        /// a root, gives an empty string. Example: a spectrum in Gases, which is inside Lab, gives
        /// BuildPath("Lab", "Gases"); the root title is never part of the path.
        /// </summary>
        public virtual string SelectedCategory
        {
            get
            {
                if (_selectedItem == null)
                {
                    return string.Empty;
                }

                ReferenceViewCategoryItem possibleCategory = _selectedItem as ReferenceViewCategoryItem;
                if (possibleCategory != null)
                {
                    return possibleCategory.Title;
                }

                ReferenceSpectrumViewItem selectedReference = _selectedItem as ReferenceSpectrumViewItem;

                foreach (ReferenceViewItem item in _spectrumReferences.SubItems)
                {
                    ReferenceViewCategoryItem subCategory = item as ReferenceViewCategoryItem;
                    if (subCategory != null)
                    {
                        string refPath = FindCategoryOfReference(subCategory, selectedReference);
                        if (string.IsNullOrEmpty(refPath))
                        {
                            continue;
                        }
                        return refPath;
                    }
                    else if (item as ReferenceSpectrumViewItem == _selectedItem)
                    {
                        return string.Empty;
                    }
                }

                // The HITRAN root is searched after the spectrum root; as built by
                // GenerateHITRANReferenceTree it holds only spectra, never subcategories.
                foreach (ReferenceViewItem item in _hitranReferences.SubItems)
                {
                    ReferenceViewCategoryItem subCategory = item as ReferenceViewCategoryItem;
                    if (subCategory != null)
                    {
                        string refPath = FindCategoryOfReference(subCategory, selectedReference);
                        if (string.IsNullOrEmpty(refPath))
                        {
                            continue;
                        }
                        return refPath;
                    }
                    else if (item as ReferenceSpectrumViewItem == _selectedItem)
                    {
                        return string.Empty;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Recursive. On a match it returns the title of the category that directly holds the
        /// entry, prefixed by the titles of the categories from the starting one down. It
        /// returns an empty string when the entry is not inside this category.
        /// </summary>
        private static string FindCategoryOfReference(ReferenceViewCategoryItem category, ReferenceSpectrumViewItem selectedReference)
        {
            foreach (ReferenceViewItem item in category.SubItems)
            {
                ReferenceViewCategoryItem subCategory = item as ReferenceViewCategoryItem;
                if (subCategory != null)
                {
                    string catPath = FindCategoryOfReference(subCategory, selectedReference);
                    if (string.IsNullOrEmpty(catPath))
                    {
                        continue;
                    }
                    // Example: a spectrum stored in B, which is inside A, gives BuildPath("A",
                    // "B") when called on A.
                    return DatabasePath.BuildPath(category.Title, catPath);
                }
                else
                {
                    ReferenceSpectrumViewItem spectrumItem = item as ReferenceSpectrumViewItem;
                    if (spectrumItem != null && spectrumItem == selectedReference)
                    {
                        return category.Title;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Selects by setting IsSelected on the matching item rather than SelectedItem;
        /// SelectedItem follows through item_PropertyChanged when that change is raised. Nothing
        /// happens before Items has been read or when the reference is not in the tree.
        /// </summary>
        public void SelectReference(IReference newReference)
        {
            if (_generatedItems == null || newReference == null) return;

            foreach (ReferenceViewItem item in _generatedItems)
            {
                if (item is ReferenceViewCategoryItem)
                {
                    if (FindAndSelectReference(newReference, (ReferenceViewCategoryItem)item))
                        return;
                }
                else
                {
                    if (((ReferenceSpectrumViewItem)item).ReferenceSpectrum == newReference)
                    {
                        ((ReferenceSpectrumViewItem)item).IsSelected = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of a freshly built tree for the counterpart of oldItem. A subcategory
        /// matches an old category with the same Title, and a spectrum matches when it wraps the
        /// same IReference object. The first match wins, so two categories sharing a title resolve
        /// to the earlier one.
        /// </summary>
        private static ReferenceViewItem FindMatchingItem(ReferenceViewCategoryItem category, ReferenceViewItem oldItem)
        {
            ReferenceSpectrumViewItem oldSpectrum = oldItem as ReferenceSpectrumViewItem;
            ReferenceViewCategoryItem oldCategory = oldItem as ReferenceViewCategoryItem;
            foreach (ReferenceViewItem item in category.SubItems)
            {
                ReferenceViewCategoryItem subCategory = item as ReferenceViewCategoryItem;
                if (subCategory != null)
                {
                    if (oldCategory != null && subCategory.Title == oldCategory.Title) return subCategory;
                    ReferenceViewItem found = FindMatchingItem(subCategory, oldItem);
                    if (found != null) return found;
                }
                else
                {
                    ReferenceSpectrumViewItem spectrumItem = item as ReferenceSpectrumViewItem;
                    if (spectrumItem != null && oldSpectrum != null && spectrumItem.ReferenceSpectrum == oldSpectrum.ReferenceSpectrum)
                        return spectrumItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that stops at the first spectrum wrapping newReference and returns
        /// true so every caller up the recursion stops too.
        /// </summary>
        private static bool FindAndSelectReference(IReference newReference, ReferenceViewCategoryItem category)
        {
            foreach(ReferenceViewItem item in category.SubItems)
            {
                if (item is ReferenceViewCategoryItem)
                {
                    if (FindAndSelectReference(newReference, (ReferenceViewCategoryItem)item))
                        return true;
                }
                else if (item is ReferenceSpectrumViewItem)
                {
                    if (((ReferenceSpectrumViewItem)item).ReferenceSpectrum == newReference)
                    {
                        ((ReferenceSpectrumViewItem)item).IsSelected = true;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Every HITRAN reference from the database's enumeration is placed directly under a
        /// non-editable root, with no subcategories.
        /// </summary>
        private ReferenceViewCategoryItem GenerateHITRANReferenceTree()
        {
            ReferenceViewCategoryItem hitranRootCategory = new ReferenceViewCategoryItem(TitleOfHITRANCategory, false);
            foreach (IReference reference in database)
            {
                if (reference is HITRANReferenceSpectrum)
                {
                    ReferenceSpectrumViewItem viewItem = new ReferenceSpectrumViewItem(reference);
                    viewItem.PropertyChanged += item_PropertyChanged;

                    hitranRootCategory.AddItem(viewItem);
                }
            }

            return hitranRootCategory;
        }

        /// <summary>
        /// Top-level categories become editable nodes whose renames reach the database through
        /// item_PropertyChanged. Top-level references are added only if they are not HITRAN, since
        /// the other tree shows those.
        /// </summary>
        private ReferenceViewCategoryItem GenerateReferenceSpectrumTree()
        {
            ReferenceViewCategoryItem spectrumRootCategory = new ReferenceViewCategoryItem(TitleOfSpectrumCategory, false);
            foreach (ReferenceEntry entry in database.ListEntries())
            {
                if (entry.IsCategory)
                {
                    ReferenceViewCategoryItem viewSubcategory = new ReferenceViewCategoryItem(entry.Name, true);
                    viewSubcategory.PropertyChanged += item_PropertyChanged;

                    // Passing false keeps HITRAN references out of category contents, matching the
                    // exclusion at the top level.
                    ListReferencesInCategory(entry, ref viewSubcategory, false);

                    spectrumRootCategory.AddItem(viewSubcategory);
                }
                else if (entry.TypeOfReference != typeof(HITRANReferenceSpectrum))
                {
                    ReferenceSpectrumViewItem viewItem = new ReferenceSpectrumViewItem(entry.Contents);
                    viewItem.PropertyChanged += item_PropertyChanged;

                    spectrumRootCategory.AddItem(viewItem);
                }
            }

            return spectrumRootCategory;
        }

        /// <summary>
        /// Fills displayedCategory from the entries of category, recursing into subcategories. A
        /// reference is added only when its being HITRAN equals includeHITRAN, so false keeps only
        /// non-HITRAN references and true keeps only HITRAN ones.
        /// </summary>
        private void ListReferencesInCategory(ReferenceEntry category, ref ReferenceViewCategoryItem displayedCategory, bool includeHITRAN)
        {
            foreach (ReferenceEntry entry in category.GetContents())
            {
                if (entry.IsCategory)
                {
                    // Nested categories are created non-editable, unlike top-level ones, so only
                    // top-level categories offer a rename row in their properties.
                    ReferenceViewCategoryItem viewSubcategory = new ReferenceViewCategoryItem(entry.Name, false);
                    viewSubcategory.PropertyChanged += item_PropertyChanged;
                    // The recursion passes viewSubcategory, so entries from nested categories
                    // are added to their own nested view category.
                    ListReferencesInCategory(entry, ref viewSubcategory, includeHITRAN);
                    displayedCategory.AddItem(viewSubcategory);
                }
                else if ((entry.TypeOfReference == typeof(HITRANReferenceSpectrum)) == includeHITRAN)
                {
                    ReferenceSpectrumViewItem viewItem = new ReferenceSpectrumViewItem(entry.Contents);
                    viewItem.PropertyChanged += item_PropertyChanged;
                    displayedCategory.AddItem(viewItem);
                }
            }
        }

        /// <summary>
        /// Returns the first spectrum in order, or null for a null or empty category. When a
        /// subcategory comes first, its result is returned even if null, and later siblings are not
        /// examined.
        /// </summary>
        private ReferenceSpectrumViewItem GetFirstItem(ReferenceViewCategoryItem category)
        {
            if (category == null || category.SubItems == null) return null;

            foreach (ReferenceViewItem item in category.SubItems)
            {
                if (item is ReferenceSpectrumViewItem)
                {
                    return item as ReferenceSpectrumViewItem;
                }
                else if (item is ReferenceViewCategoryItem)
                {
                    return GetFirstItem(item as ReferenceViewCategoryItem);
                }
            }
            return null;
        }

        /// <summary>
        /// The database rename uses OldTitle as the stored name, so OldTitle is updated only after
        /// the rename; the next rename then starts from the new name.
        /// </summary>
        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReferenceViewCategoryItem category = sender as ReferenceViewCategoryItem;
            if (category != null && e.PropertyName.Equals("Title"))
            {
                database.RenameCategory(category.OldTitle, category.Title);
                category.OldTitle = category.Title;
            }

            ReferenceViewItem item = sender as ReferenceViewItem;
            if (item != null && item.IsSelected)
            {
                // Raising SelectedItem here as well as in the setter informs listeners even when
                // item already equals the selection and the setter returns early.
                NotifyPropertyChanged("SelectedItem");
                SelectedItem = item;
            }

        }

        /// <summary>
        /// Any database property change is treated as a content change: raising Items makes
        /// bindings re-read it, which rebuilds both trees and restores the selection.
        /// </summary>
        void referenceDatabase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Items");
            NotifyPropertyChanged("SelectedItem");
        }

        public static readonly string TitleOfHITRANCategory = "HITRAN line-by-line";
        public static readonly string TitleOfSpectrumCategory = "Reference Spectra";

        private IReferenceDatabase database;
        private ReferenceViewItem _selectedItem;

        /// <summary>
        /// Stays null until Items is first read; SelectReference does nothing while it is null.
        /// </summary>
        private ObservableCollection<ReferenceViewItem> _generatedItems;
        private ReferenceViewCategoryItem _hitranReferences;
        private ReferenceViewCategoryItem _spectrumReferences;
    }
}
