/*
 * Lets the user pick a spectrum's type, x-axis unit, y-axis unit and Raman excitation wavelength,
 * and writes each choice straight into the given SpectrumBase as it is made. The constructor
 * snapshots the spectrum's original values, builds the fixed unit lists and the per-type defaults,
 * and then loads stored dialog settings. Changing the type swaps which unit lists are offered and
 * resets both units to that type's defaults. A change of x unit also recomputes whether the
 * excitation wavelength field is shown. Every change raises PropertyChanged for bindings and
 * OnSpectrumPropertiesChanged for listeners, and RestoreSpectrum writes the snapshot back to undo
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Linq;

using RalleLin;
using RalleLin.Data;
using RalleLin.XML;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// granuals access to the settings.
    /// Also contains event handle to set the options enabled/disabled
    /// </summary>
    public class SetSpectrumUnitsDialogViewModel : INotifyPropertyChanged, IConfigurableComponent
    {
        // actual members
        private SpectrumBase _spectrum;

        // initialize lists of available spectrum types and units
        private ComboBoxSpectrumTypeItem[] _availableTypes;
        /// <summary>
        /// One list per axis and data family, filled once by SetupSelections; AvailableXAxisUnits
        /// and AvailableYAxisUnits hand out one of them according to the current type.
        /// </summary>
        private ComboBoxUnitItem[] _interferogramXAxisUnits;
        private ComboBoxUnitItem[] _spectrumXAxisUnits;
        private ComboBoxUnitItem[] _interferogramYAxisUnits;
        private ComboBoxUnitItem[] _spectrumYAxisUnits;
        private ComboBoxUnitItem[] _transmittanceUnits;
        private ComboBoxUnitItem[] _absorbanceUnits;
        private ComboBoxUnitItem[] _crossSectionUnits;

        /// <summary>
        /// Default unit for each of the seven selectable types, applied by the SelectedType setter;
        /// a type with no entry here, such as Unknown, makes that lookup throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<SpectrumType, Unit> _defaultSelectedXAxisUnitPerSpectrumType;
        private Dictionary<SpectrumType, Unit> _defaultSelectedYAxisUnitPerSpectrumType;

		/// <summary>
		/// Only decides whether Explanation returns its prompt text.
		/// </summary>
		private bool _isNewSpectrum;

        /// <summary>
        /// Value the SelectedXAxisUnit getter returns; it is kept beside the spectrum's own unit
        /// and synced from it in the constructor.
        /// </summary>
        private Unit _setXAxisUnit;


        /// <summary>
        /// Value snapshot of the spectrum fields this dialog can change, so that RestoreSpectrum
        /// can write them back.
        /// </summary>
        private struct SpectrumProperties
        {
            /// <summary>
            /// The chained this() initializes the auto-properties, which a struct constructor needs
            /// before it can assign through their setters.
            /// </summary>
            public SpectrumProperties(SpectrumBase spectrum)
                : this()
            {
                Type = spectrum.Type;
                XAxisUnit = spectrum.xAxisUnit;
                YAxisUnit = spectrum.yAxisUnit;
                ExcitationWavelengthRaman = spectrum.ExcitationWavelengthRaman;

                Name = spectrum.Name;
            }

            /// <summary>
            /// Writes all five stored values onto the target and overwrites whatever the setters
            /// changed since the snapshot.
            /// </summary>
            public void SetSpectrumTo(SpectrumBase spectrum)
            {
                spectrum.Type = Type;
                spectrum.xAxisUnit = XAxisUnit;
                spectrum.yAxisUnit = YAxisUnit;
                spectrum.ExcitationWavelengthRaman = ExcitationWavelengthRaman;

                spectrum.Name = Name;
            }


            public SpectrumType Type { get; private set; }
            public Unit XAxisUnit { get; private set; }
            public Unit YAxisUnit { get; private set; }
            public double ExcitationWavelengthRaman { get; private set; }

            public string Name { get; private set; }
        }

        /// <summary>
        /// Taken in the constructor before any default is applied, so restoring also undoes the
        /// Unknown-to-EmissionSpectrum switch made there.
        /// </summary>
        private SpectrumProperties _originalProperties;

		public SetSpectrumUnitsDialogViewModel(SpectrumBase spectrum, bool isNewSpectrum)
        {
            _spectrum = spectrum;
			_isNewSpectrum = isNewSpectrum;

            // The snapshot comes first because every later step may modify the spectrum.
            _originalProperties = new SpectrumProperties(_spectrum);

            SetupSelections();
            // Must run before the first SelectedType assignment, because that setter indexes the
            // default-unit dictionaries.
            SetupDefaults();

            // A spectrum of Unknown type becomes an emission spectrum; through the setter its
            // units also become nmVac and noUnit.
            if (_spectrum.Type == SpectrumType.Unknown)
                SelectedType = SpectrumType.EmissionSpectrum;

            // Aligns the cached x unit with the spectrum; when the type was already known the
            // setter above did not run and the cache would otherwise stay unset.
            _setXAxisUnit = _spectrum.xAxisUnit;

            // Zero and double.MaxValue are skipped, which leaves the 785 default in the field and
            // the spectrum's value untouched.
            if (spectrum.ExcitationWavelengthRaman != 0 && spectrum.ExcitationWavelengthRaman != double.MaxValue)
                ExcitationWavelengthValue = _spectrum.ExcitationWavelengthRaman;

            // Computed here because the setters only recompute visibility on an actual x-unit
            // change, which may not have happened.
            SetExcitationWavelengthVisibility();

            // Runs after the spectrum and defaults are set up, so any values applied through the
            // Configuration setter override them.
            DialogConfiguration.Load(this);
        }
        

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event EventHandler OnSpectrumPropertiesChanged = (a, b) => { };
        #region XML_Configuration

        private const string XML_Type = "Type";
        private const string XML_XAxisUnit = "XAxisUnit";
        private const string XML_YAxisUnit = "YAxisUnit";
        private const string XML_Name = "Name";

        /// <summary>
        /// Serializes the type, both units and the name; the excitation wavelength is not stored.
        /// </summary>
        public XElement Configuration
        {
            get
            {
                var dialogConfiguration = new RalleLin.XML.DialogConfiguration(GetType().Name);

                // The type and units are stored as integers; the setter turns them back with the
                // (SpectrumType) and (Unit) casts.
                dialogConfiguration.Add(XML_Type, (int)SelectedType);
                dialogConfiguration.Add(XML_XAxisUnit, SelectedXAxisUnit.ToInt());
                dialogConfiguration.Add(XML_YAxisUnit, SelectedYAxisUnit.ToInt());

                dialogConfiguration.Add(XML_Name, SelectedName);

                return dialogConfiguration;
            }
            set
            {
                // A null element leaves the current selections unchanged.
                if (value == null)
                    return;
                // An ArgumentException thrown while reading ends the import and keeps whatever
                // entries were applied before it.
                try
                {
                    var dialogConfiguration = new RalleLin.XML.DialogConfiguration(value);

                    // Type is applied first because its setter resets both units to defaults, and
                    // the stored units below then replace those defaults; for example, a stored
                    // Raman type plus THz gives an x unit of THz, not ramanShiftWavenumber.
                    if (dialogConfiguration.ContainsValue(XML_Type))
                        SelectedType = (SpectrumType)dialogConfiguration.GetValue<int>(XML_Type);

                    if (dialogConfiguration.ContainsValue(XML_XAxisUnit))
                        SelectedXAxisUnit = (Unit)dialogConfiguration.GetValue<int>(XML_XAxisUnit);

                    if (dialogConfiguration.ContainsValue(XML_YAxisUnit))
                        SelectedYAxisUnit = (Unit)dialogConfiguration.GetValue<int>(XML_YAxisUnit);

                    // Only SelectedName changes; the spectrum's Name is not touched.
                    if (dialogConfiguration.ContainsValue(XML_Name))
                        SelectedName = dialogConfiguration.GetValue(XML_Name);
                }
                catch (ArgumentException) { }
            }
        }

        public void SaveSettings()
        {
            DialogConfiguration.Save(this);
        }

        /// <summary>
        /// Writes the constructor-time snapshot back into the spectrum and undoes every change the
        /// setters made; it raises no change notifications.
        /// </summary>
        public void RestoreSpectrum()
        {
            _originalProperties.SetSpectrumTo(_spectrum);
        }

        #endregion


        #region interface
        /// <summary>
        /// Prompt for a freshly opened file that lacks type information; empty for an existing
        /// spectrum.
        /// </summary>
        public string Explanation 
        { 
            get 
            {
                if (_isNewSpectrum)
                    return "The opened file is missing information on how to handle the data. " +
                           "Please provide some additional information on the data so that the spectrum/interferogram can be properly handled.";
                
                return string.Empty;
            } 
        }

        /// <summary>
        /// provides access to the spectrum
        /// </summary>
        public SpectrumBase Spectrum { get { return _spectrum; } }

        /// <summary>
        /// provides a list of all available types
        /// </summary>
        public ComboBoxSpectrumTypeItem[] AvailableTypes { get { return _availableTypes; } }
        
        /// <summary>
        /// access the type of _spectrum. if set events will take care of the selections
        /// </summary>
        public SpectrumType SelectedType
        {
            get
            {
                return _spectrum.Type;
            }
            set
            {
                // An equal type returns early, so neither the unit defaults nor any events fire.
                if (_spectrum.Type == value)
                    return;

                _spectrum.Type = value;
                NotifyPropertyChanged();

                // The new list is announced before the selection moves to the default, so the
                // bound list already holds the item being selected; for example, Emission to
                // Interferogram gives the single path-difference entry, x becomes Unit.cm and y
                // becomes counts.
                NotifyPropertyChanged("AvailableXAxisUnits");
                SelectedXAxisUnit = _defaultSelectedXAxisUnitPerSpectrumType[_spectrum.Type];

                NotifyPropertyChanged("AvailableYAxisUnits");
                SelectedYAxisUnit = _defaultSelectedYAxisUnitPerSpectrumType[_spectrum.Type];

                // Raised once more after both unit setters, each of which already raised it if its
                // unit changed.
                OnSpectrumPropertiesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// available x axis options
        /// </summary>
        public ComboBoxUnitItem[] AvailableXAxisUnits
        {
            get
            {
                // Both interferogram kinds share the path-difference list; every other type gets
                // the spectral x list.
                if (SelectedType == SpectrumType.InterferogramEnvelope ||
                    SelectedType == SpectrumType.Interferogram)
                    return _interferogramXAxisUnits;

                return _spectrumXAxisUnits;
            }
        }

        /// <summary>
        /// gets/sets the selected x axis type of _spectrum
        /// </summary>
        public Unit SelectedXAxisUnit
        {
            get
            {
                return _setXAxisUnit;
            }
            set
            {
                // Compared against the spectrum rather than the cache, so a value equal to the
                // spectrum's unit is ignored; null is ignored as well.
                if (_spectrum.xAxisUnit == value )
                    return;

                if (value == null)
                    return;

                _setXAxisUnit = value;
                _spectrum.xAxisUnit = value;

                NotifyPropertyChanged();

                OnSpectrumPropertiesChanged(this, EventArgs.Empty);

                // Raman shift as the x unit shows the excitation wavelength field even for types
                // other than Raman.
                SetExcitationWavelengthVisibility();
            }
        }

        /// <summary>
        /// available y axis units
        /// </summary>
        public ComboBoxUnitItem[] AvailableYAxisUnits
        {
            get
            {
                // Emission and Raman share one list, while transmission, absorbance and
                // cross-section each have their own.
                if (SelectedType == SpectrumType.InterferogramEnvelope ||
                    SelectedType == SpectrumType.Interferogram)
                    return _interferogramYAxisUnits;

                if (SelectedType == SpectrumType.EmissionSpectrum ||
					SelectedType == SpectrumType.Raman) 
                    return _spectrumYAxisUnits;

                if (SelectedType == SpectrumType.TransmissionSpectrum)
                    return _transmittanceUnits;

                if (SelectedType == SpectrumType.AbsorbanceSpectrum)
                    return _absorbanceUnits;

                if (SelectedType == SpectrumType.CrossSection)
                    return _crossSectionUnits;

                // just for the case.
                return _spectrumXAxisUnits;
            }
        }

        /// <summary>
        /// gets / sets the selected y axis unit
        /// </summary>
        public Unit SelectedYAxisUnit
        {
            get
            {
                return _spectrum.yAxisUnit;
            }
            set
            {
                // Same guards as for the x unit: an unchanged value or null returns without
                // notifying.
                if (_spectrum.yAxisUnit == value )
                    return;

                if (value == null)
                    return;

                _spectrum.yAxisUnit = value;

                NotifyPropertyChanged();

                OnSpectrumPropertiesChanged(this, EventArgs.Empty);
            }
        }

        public string SelectedName { get; set; }

        /// <summary>
        /// 785 is the starting value until a valid wavelength is set.
        /// </summary>
        private double _excitationWavelengthValue = 785;
        public double ExcitationWavelengthValue
        {
            get { return _excitationWavelengthValue; }
            set 
            {
                // Returns early only when both the spectrum and the field already hold the value,
                // so a spectrum that differs from the field is still updated.
                if (_spectrum.ExcitationWavelengthRaman == value && _excitationWavelengthValue == value) return;
                // Zero, negative values and double.MaxValue are rejected; for example, setting 0
                // keeps 785.
                if (value <= 0 || value == double.MaxValue) return;

                _excitationWavelengthValue = value;

                _spectrum.ExcitationWavelengthRaman = value;
                NotifyPropertyChanged();
                OnSpectrumPropertiesChanged(this, EventArgs.Empty);
            }
        }

        private Visibility _excitationWavelengthVisibility = Visibility.Collapsed;
        public Visibility ExcitationWavelengthVisibility
        {
            get { return _excitationWavelengthVisibility; }
            set 
            {
                // An unchanged visibility raises no notification.
                if (_excitationWavelengthVisibility == value) return;

                _excitationWavelengthVisibility = value;
                NotifyPropertyChanged();
            }
        }

        #endregion

        #region private functions
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name; the list properties are announced
        /// by passing their names explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        

        private void SetupSelections()
        {
            // Pairs each type with its combo-box label; this order is the order of AvailableTypes.
            _availableTypes = new ComboBoxSpectrumTypeItem[]{
                new ComboBoxSpectrumTypeItem(SpectrumType.Interferogram, "Interferogram"),
                new ComboBoxSpectrumTypeItem(SpectrumType.EmissionSpectrum, "Spectrum"),
                new ComboBoxSpectrumTypeItem(SpectrumType.TransmissionSpectrum, "Transmittance Spectrum"),
                new ComboBoxSpectrumTypeItem(SpectrumType.AbsorbanceSpectrum, "Absorbance Spectrum"),
				new ComboBoxSpectrumTypeItem(SpectrumType.InterferogramEnvelope, "Interferogram Envelope"),
                new ComboBoxSpectrumTypeItem(SpectrumType.CrossSection, "Absorption Cross Section"),
				new ComboBoxSpectrumTypeItem(SpectrumType.Raman, "Raman Spectrum")
            };

            _interferogramXAxisUnits = new ComboBoxUnitItem[]{
                new ComboBoxUnitItem(Unit.cm, "Optical Path Difference (cm)")
            };
            // The Raman-shift unit is part of the general spectral list, so it can be picked for
            // any type other than the interferogram kinds.
            _spectrumXAxisUnits = new ComboBoxUnitItem[]{
                new ComboBoxUnitItem(Unit.wavenumbers, String.Format("Wavenumbers ({0:S})", new Wavenumbers().ToString())),
                new ComboBoxUnitItem(Unit.THz, "Frequency (THz)"),
                new ComboBoxUnitItem(Unit.nmAir, "Wavelength (nm (air))"),
                new ComboBoxUnitItem(Unit.nmVac, "Wavelength (nm (vac))"),
                new ComboBoxUnitItem(Unit.eV, "Photon Energy (eV)"),
				new ComboBoxUnitItem(Unit.index, "Index (-)"),
				new ComboBoxUnitItem(Unit.ramanShiftWavenumber, String.Format("Raman shift ({0:S})", new Wavenumbers().ToString()))
            };

            _interferogramYAxisUnits = new ComboBoxUnitItem[]{
                new ComboBoxUnitItem(Unit.counts, "ADC Counts"),
                new ComboBoxUnitItem(Unit.noUnit, "No Unit"),
            };

            // Unlike the other lists, these entries wrap new unit instances instead of shared Unit
            // members.
            _spectrumYAxisUnits = new ComboBoxUnitItem[]{
                new ComboBoxUnitItem(new MilliWatt(), "Power (mW)"),
                new ComboBoxUnitItem(new PowerdBm(), "Power (dBm)"),
                new ComboBoxUnitItem(new dBUnit(), "Log difference (dB)"),
                new ComboBoxUnitItem(new Counts(), "Counts"),
                new ComboBoxUnitItem(new Percent(), "Percent"),
                new ComboBoxUnitItem(new Kelvin(), "Temperature (Kelvin)"),
                new ComboBoxUnitItem(new RadiansAngle(), "Angle (radians)" ),
                new ComboBoxUnitItem(new DegreesAngle(), "Angle (degrees)"),
                new ComboBoxUnitItem(new IntensityUnit(), "Intensity"),
                new ComboBoxUnitItem(new CalibratedIntensityUnit(), "Calibrated Intensity"),
                new ComboBoxUnitItem(new NoUnit(), "No Unit")
            };

            _transmittanceUnits = new ComboBoxUnitItem[]{
                new ComboBoxUnitItem(Unit.transmittance, "Transmittance"),
                new ComboBoxUnitItem(Unit.percent, "Percent (%)"),
                new ComboBoxUnitItem(Unit.noUnit, "No Unit")
            };

            _absorbanceUnits = new ComboBoxUnitItem[]{
                new ComboBoxUnitItem(Unit.AU, "Absorbance"),
                new ComboBoxUnitItem(Unit.noUnit, "No Unit"),
            };

            _crossSectionUnits = new ComboBoxUnitItem[]{
                new ComboBoxUnitItem(Unit.cm2PerMolecule, String.Format("Cross Section ({0:S})", new SquareCentimeterPerMolecule().ToString())),
                new ComboBoxUnitItem(Unit.noUnit, "No Unit"),
            };
        }

        /// <summary>
        /// Each dictionary gets seven entries, one for each type in AvailableTypes.
        /// </summary>
        private void SetupDefaults()
        {
            _defaultSelectedXAxisUnitPerSpectrumType = new Dictionary<SpectrumType, Unit>();
            _defaultSelectedXAxisUnitPerSpectrumType.Add(SpectrumType.AbsorbanceSpectrum, Unit.nmVac);
            _defaultSelectedXAxisUnitPerSpectrumType.Add(SpectrumType.CrossSection, Unit.nmVac);
            _defaultSelectedXAxisUnitPerSpectrumType.Add(SpectrumType.EmissionSpectrum, Unit.nmVac);
            _defaultSelectedXAxisUnitPerSpectrumType.Add(SpectrumType.Interferogram, Unit.cm);
            _defaultSelectedXAxisUnitPerSpectrumType.Add(SpectrumType.InterferogramEnvelope, Unit.cm);
            _defaultSelectedXAxisUnitPerSpectrumType.Add(SpectrumType.TransmissionSpectrum, Unit.nmVac);
			// Raman defaults to Raman shift on the x axis, which also makes the excitation
			// wavelength field visible.
			_defaultSelectedXAxisUnitPerSpectrumType.Add(SpectrumType.Raman, Unit.ramanShiftWavenumber);

            _defaultSelectedYAxisUnitPerSpectrumType = new Dictionary<SpectrumType, Unit>();
            _defaultSelectedYAxisUnitPerSpectrumType.Add(SpectrumType.AbsorbanceSpectrum, Unit.AU);
            _defaultSelectedYAxisUnitPerSpectrumType.Add(SpectrumType.CrossSection, Unit.cm2PerMolecule);
            _defaultSelectedYAxisUnitPerSpectrumType.Add(SpectrumType.EmissionSpectrum, Unit.noUnit);
            _defaultSelectedYAxisUnitPerSpectrumType.Add(SpectrumType.Interferogram, Unit.counts);
            _defaultSelectedYAxisUnitPerSpectrumType.Add(SpectrumType.InterferogramEnvelope, Unit.counts);
            _defaultSelectedYAxisUnitPerSpectrumType.Add(SpectrumType.TransmissionSpectrum, Unit.transmittance);
			_defaultSelectedYAxisUnitPerSpectrumType.Add(SpectrumType.Raman, Unit.logIntensity);
        }

        /// <summary>
        /// Visible when the type is Raman or the x unit is Raman shift; for example, Raman with
        /// nmVac is visible and Emission with THz is collapsed.
        /// </summary>
        private void SetExcitationWavelengthVisibility()
        {
            bool visibility = false;
            visibility |= (SelectedType == SpectrumType.Raman);
            visibility |= (SelectedXAxisUnit == Unit.ramanShiftWavenumber);

            ExcitationWavelengthVisibility = visibility ? Visibility.Visible : Visibility.Collapsed;
        }
        
        #endregion

    }
}
