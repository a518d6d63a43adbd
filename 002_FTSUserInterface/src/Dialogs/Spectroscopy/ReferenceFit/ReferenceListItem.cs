using System.Text;
using System.Windows;
using System.Windows.Controls;
using FTSUserInterface.Dialogs.Components;
using System.Windows.Forms.Integration;
using DataPlot;
using RalleLin.Spectroscopy;
using System.Collections.ObjectModel;
using RalleLin;

namespace FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit
{
    /// <summary>
    /// Class for wrapping the ReferenceSpectrum objects. Each one is used in a different list the user
    /// may select their suitable moleculs from, depending on the application type currently discussed.
    /// Some of them are tied to other spectrum objects, or they can be included in the spectrum selection 
    /// first by checking a checkbox:
    /// 
    /// - spectra with IsIncluded = false are hidden (Custom ones can be selected)
    /// - spectra with IsIncluded = true and CanBeIncluded = true appear checked (Custom ones, the filters, OPM trace and the 
    /// spectra from the current application are always included)
    /// </summary>
    public class ReferenceListItem
    {
        #region Constructor

        /// <summary>
        /// This constructor wraps around the analyzed spectrum instance
        /// </summary>
        public ReferenceListItem(ReferenceSpectrum item)
        {
            // The wrapped spectrum is never replaced afterwards; Name, FullDescription and
            // WavelengthRange all read from it, so a null item only fails when one of those is
            // read.
            Spectrum = item;
        }
        #endregion

        /// <summary>
        /// Set the associated reference spectrum
        /// </summary>
        public ReferenceSpectrum Spectrum { get; private set; }

        /// <summary>
        /// Returns the name of the reference spectrum 
        /// </summary>
        public string Name { get { return Spectrum.Name; } }

        /// <summary>
        /// Returns whether or not this reference spectrum is included when fitting
        /// </summary>
        public bool IsIncluded { get; set; }

        /// <summary>
        /// Returns whether or not the user is allowed to change whether or not this reference spectrum is included when fitting
        /// </summary>
        public bool CanBeIncluded { get; set; }

        /// <summary>
        /// This is used in the tooltip so a string is produced by this that shows all properties
        /// </summary>
        public string FullDescription
        {
            get
            {
                // The description is rebuilt from a fresh view item on every read, so the tooltip
                // always reflects the spectrum's current properties rather than a cached copy.
                ReferenceSpectrumViewItem myData = new ReferenceSpectrumViewItem(Spectrum);
                ObservableCollection<ItemProperty> theData = myData.Properties;
                StringBuilder desc = new StringBuilder(50);
                foreach (var item in theData)
                {
                    desc.Append(item.Name);
                    desc.Append(": ");
                    // Each property ends its own line, e.g. "Name: Water" followed by a newline;
                    // the final line also carries a trailing newline.
                    desc.AppendLine(item.Value);
                }
                return desc.ToString();
            }
        }

        /// <summary>
        /// Return the wavelength range of the spectrum
        /// </summary>
        public XAxisRange WavelengthRange
        {
            // Computed on each access from the spectrum, not stored with the item.
            get { return Spectrum.GetXAxisRange(); }
        }
    }
}
