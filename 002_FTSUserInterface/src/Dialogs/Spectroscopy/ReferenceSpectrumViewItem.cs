/*
 * Wraps one IReference as a tree node whose Title is the reference name, with " (Built-in)"
 * appended when the reference was not added by the user. Properties gets its rows from the lister
 * chosen by ReferencePropertyLister.Create.
 */
using System.Collections.ObjectModel;
using RalleLin.Spectroscopy;
using FTSUserInterface.Dialogs.Components;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    public class ReferenceSpectrumViewItem : ReferenceViewItem
    {
        public ReferenceSpectrumViewItem(IReference reference)
        {
            ReferenceSpectrum = reference;
            Title = ReferenceSpectrum.Name;
            if (!ReferenceSpectrum.IsUserAdded)
            {
                Title += " (Built-in)";
            }
        }

        public IReference ReferenceSpectrum { get; private set; }

        public bool IsBuiltIn
        {
            get
            {
                return !ReferenceSpectrum.IsUserAdded;
            }
        }

        public bool IsHITRANModel
        {
            get
            {
                return ReferenceSpectrum is HITRANReferenceSpectrum;
            }
        }

        public ObservableCollection<ItemProperty> Properties
        {
            get
            {
                // Each read builds a new collection from the reference's current values, so no row
                // list is kept between reads.
                return ReferencePropertyLister.Create(ReferenceSpectrum).ListProperties();
            }
        }
    }
}
