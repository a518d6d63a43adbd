/*
 * Builds a short text describing a power analysis input for binding: Update notes a
 * resolution-limited result and the apodization of the analyzed trace's FTSpectrum when it is not
 * None, then raises PropertyChanged for Values. Visibility starts collapsed and Update never
 * changes it.
 */
using System;
using System.Text;
using System.Windows;
using RalleLin;
using RalleLin.Data;
using RalleLin.Analysis;
using FTSUserInterface.Dialogs;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Properties for the statistics-like information on a power analysis.
    /// </summary>
    sealed class PowerAnalysisProperties : NotifyPropertyChangeBase
    {
        private string _properties;
        private Visibility _visibility;

        #region Initialization

        public PowerAnalysisProperties()
        {
            _visibility = Visibility.Collapsed;
        }

        #endregion

        #region Properties

        /// <summary>
        /// String value of the properties, which are currently apodization and resolution limited.
        /// </summary>
        public string Values
        {
            get { return _properties; }
            // The private setter raises no notification, so Update announces Values itself.
            private set { _properties = value; }
        }

        /// <summary>
        /// Visibility of the value based on whether properties were set or not.
        /// </summary>
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                // Assigning the current value raises no change notification.
                if (value != _visibility)
                {
                    _visibility = value;
                    NotifyPropertyChanged("Visibility");
                }
            }
        }

        #endregion

        public void Update(PowerData result, ITrace analyzedTrace)
        {
            // With no analyzed trace, Values keeps its previous text and nothing is raised.
            if (analyzedTrace == null)
            {
                return;
            }

            StringBuilder propertyString = new StringBuilder(50);
            // Spectra of other types give null here and add no apodization note.
            var ftsSpectrum = analyzedTrace.Spectrum as FTSpectrum;
            
            // Example: a resolution-limited result on an unapodized spectrum yields exactly
            // "Resolution-limited input. "; with neither condition the text is empty.
            if (result.ResolutionLimitedSpectrum)
            {
                propertyString.Append("Resolution-limited input. ");
            }
            if (ftsSpectrum != null && ftsSpectrum.Apodization != ApodizationType.None)
            {
                propertyString.Append("Apodization: " + ftsSpectrum.Apodization.ToString());
            }

            Values = propertyString.ToString();
            NotifyPropertyChanged("Values");
        }
    }
}
