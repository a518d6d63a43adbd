using FTSUserInterface.Controllers.Spectroscopy;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using SelteTia;
using RalleLin;
using RalleLin.Data;
using RalleLin.Spectroscopy;
using RalleLin.Spectroscopy.Fit;
using RalleLin.TraceMath;
using RalleLin.XML;

namespace FTSUserInterface.Dialogs.Spectroscopy.ReferenceFit
{
    /// <summary>
    /// The model view responible for setting up a reference fit of a set of traces with a selectable
    /// set of references in a specified wavelength range and showing the result hereof.
    /// </summary>
    class ReferenceFitViewModel : NotifyPropertyChangeBase, IConfigurableComponent
    {
        /// <summary>
        /// Create a Reference Fit view with an input and output trace collection and
        /// a collection of references to fit with.
        /// </summary>
        /// <param name="inputTraces">A trace collection used to get the measured spectrum</param>
        /// <param name="outputTraces">A trace collection used to output the result of the fit</param>
        /// <param name="references">The references database use to get the references for the fit</param>
        public ReferenceFitViewModel(
            ITraceCollection inputTraces,
            ITraceCollection outputTraces,
            ReferenceDatabase references)
        {
            // All three dependencies are required, because the constructor subscribes to them and
            // builds its components from them straight away.
            if (inputTraces == null)
            {
                throw new ArgumentNullException("inputTraces", "The input trace collection must not be null when creating a Reference Fit View.");
            }

            if (outputTraces == null)
            {
                throw new ArgumentNullException("outputTraces", "The output trace collection must not be null when creating a Reference Fit View.");
            }

            if (references == null)
            {
                throw new ArgumentNullException("references", "The reference database must not be null when creating a Reference Fit View.");
            }

            _inputTraces = inputTraces;
            _referenceDatabase = references;
            // Any change to the database rebuilds the whole reference list. This includes
            // selection state, because new list items are created.
            _referenceDatabase.PropertyChanged += OnReferenceDatabaseChanged;

            WavelengthRange = new Components.WavelengthRangeSelector();
            WavelengthRange.PropertyChanged += WavelengthRange_PropertyChanged;

            InputTraces = new Components.InputTraceSelector(DisplayView.Spectrum);
            InputTraces.PropertyChanged += InputTraces_PropertyChanged;

            ResultDisplay = new FitResultDisplay(outputTraces);

            //initialize default values
            IncludePolynomial = true;
            ConvolveReference = false;
            AbsorberPathLength = 10; //unit: cm

            DialogConfiguration.Load(this);

            SetupPossibleInputSpectra();
            // Runs after the configuration load, so reference availability is judged against the
            // restored wavelength range.
            SetupReferenceList();
        }

        /// <summary>
        /// Command to activate the reference database dialog. Requires handling of the OnUserClickShowReferenceDialog event.
        /// </summary>
        public ICommand ShowReferenceDialog
        {
            // Each get returns a new RelayCommand. Its CanExecute is therefore re-evaluated
            // against the current state whenever the binding queries it.
            get { return new RelayCommand(ShowReferenceDatabaseDialog); }
        }

        /// <summary>
        /// Command to save all fit settings to file.
        /// </summary>
        public ICommand SaveSettingsToFile
        {
            get { return new RelayCommand(SaveFitSettings); }
        }

        /// <summary>
        /// Command to load fit settings from a file.
        /// </summary>
        public ICommand LoadSettingsFromFile
        {
            get { return new RelayCommand(LoadFitSettings); }
        }

        /// <summary>
        /// Command to save the graph displaying the result of the fit. Requires handling of the OnUserClickSaveScreenshot event.
        /// </summary>
        public ICommand SaveScreenshotToFile
        {
            get { return new RelayCommand(SaveScreenshot, CanSaveScreenshot); }
        }

        /// <summary>
        /// Command to save the traces to file. The true traces are saved not the screen shot of the graph.
        /// </summary>
        public ICommand SaveSpectraToFile
        {
            // Uses the same condition as screenshots: spectra can be saved only once a fit with at
            // least one reference exists.
            get { return new RelayCommand(SaveSpectraInGraph, CanSaveScreenshot); }
        }

        /// <summary>
        /// Command to start the fit
        /// </summary>
        public ICommand DoFit
        {
            get { return new RelayCommand(DoFitNow, CanDoFit); }
        }

        public ICommand ViewPropertiesOfTraces
        {
            get { return new RelayCommand(ShowAllTraceProperties); }
        }

        /// <summary>
        /// Sets the window owning the wavelength range selector and the file dialogs.
        /// </summary>
        public Window OwningWindow
        {
            // Write-only. The file dialogs read the owner back through
            // WavelengthRange.OwningWindow, so this must be set before any save or load command
            // runs.
            set { WavelengthRange.OwningWindow = value; }
        }

        /// <summary>
        /// Opens a dialog going into save the fit parameters to an XML file.
        /// If the user chooses to save the file, it opens it and calls Configuration.WriteTo
        /// </summary>
        public void SaveFitSettings()
        {
            var parameterDialog = new Microsoft.Win32.SaveFileDialog();
            parameterDialog.Title = "Save Fit Settings";
            parameterDialog.Filter = "Fit Settings File|*.xml";
            // ShowDialog returns a nullable bool. Anything other than true, meaning cancelled or
            // closed, aborts without writing.
            if (parameterDialog.ShowDialog(WavelengthRange.OwningWindow) != true)
            {
                return;
            }

            var writer = new System.Xml.XmlWriterSettings();
            writer.CloseOutput = true;
            writer.Encoding = System.Text.Encoding.UTF8;
            writer.Indent = true;
            // Closes the document and the file when the writer is disposed, so the XML is complete
            // even though only one element is written.
            writer.WriteEndDocumentOnClose = true;

            using (var xml = System.Xml.XmlWriter.Create(parameterDialog.FileName, writer))
            {
                Configuration.WriteTo(xml);
            }
        }

        /// <summary>
        /// Opens a dialog going into load the fit parameters from an XML file.
        /// If the user chooses to select a file, it opens it and sets Configuration from its contents
        /// </summary>
        public void LoadFitSettings()
        {
            var parameterDialog = new Microsoft.Win32.OpenFileDialog();
            parameterDialog.Title = "Load Fit Settings";
            parameterDialog.Filter = "Fit Settings File|*.xml";
            if (parameterDialog.ShowDialog(WavelengthRange.OwningWindow) != true)
            {
                return;
            }

            var reader = new System.Xml.XmlReaderSettings();
            reader.CloseInput = true;

            using (var xml = System.Xml.XmlReader.Create(parameterDialog.FileName, reader))
            {
                // The whole file is loaded as one element and handed to the Configuration setter.
                // Keys missing from the file leave the current values unchanged.
                var element = System.Xml.Linq.XElement.Load(xml);
                Configuration = element;
            }
        }

        /// <summary>
        /// Writes the fit parameters to a file, so they may be used later.
        /// 
        /// Called on window closing in the view.
        /// </summary>
        public void OnWindowClosing()
        {
            // Persists the current settings, so the next dialog instance starts with them through
            // DialogConfiguration.Load.
            DialogConfiguration.Save(this);
        }

        /// <summary>
        /// Configuration containing the value of the wavelength range (only if valid),
        /// absorber path lenght, including polynomial, convolve reference.
        /// 
        /// When set it loads these parameters from the element if they can be found.
        /// The setter does accept null values. In that case nothing is done.
        /// </summary>
        public XElement Configuration
        {
            get
            {
                var element = new RalleLin.XML.DialogConfiguration(GetType().Name);

                // An empty range is not written. Loading such a configuration keeps whatever range
                // is current instead of restoring an empty one.
                if (!WavelengthRange.Value.IsEmpty) //ditch the current wavelength range if it is invalid
                {
                    element.Add(XML_XAxisRange, WavelengthRange.Value.Serialize());
                }

                element.Add(XML_AbsorberPathLength, AbsorberPathLength);
                element.Add(XML_IncludePolynomial, IncludePolynomial);
                element.Add(XML_ConvolveReference, ConvolveReference);
                return element;
            }

            set
            {
                // A null element changes nothing, so callers can pass the result of a failed
                // lookup directly.
                if (value == null) { return; }

                var element = new RalleLin.XML.DialogConfiguration(value);

                if (element.ContainsValue(XML_XAxisRange))
                {
                    // Setting the range raises WavelengthRange's "Value" change, which
                    // re-evaluates which references can be included.
                    WavelengthRange.Value = element.GetValue<XAxisRange>(XML_XAxisRange);
                }

                if (element.ContainsValue(XML_AbsorberPathLength))
                {
                    AbsorberPathLength = element.GetValue<Double>(XML_AbsorberPathLength);
                }

                if (element.ContainsValue(XML_IncludePolynomial))
                {
                    IncludePolynomial = element.GetValue<Boolean>(XML_IncludePolynomial);
                }

                if (element.ContainsValue(XML_ConvolveReference))
                {
                    ConvolveReference = element.GetValue<Boolean>(XML_ConvolveReference);
                }
            }
        }

        public Components.InputTraceSelector InputTraces
        {
            get;
            private set;
        }

        private void InputTraces_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The range selector follows the chosen input trace, so its limits come from the
            // spectrum being fitted.
            WavelengthRange.SelectedTrace = InputTraces.SelectedTrace;
            NotifyPropertyChanged("WavelengthRange");
        }

        public void ShowAllTraceProperties()
        {
            var traceWindow = new Traces.TraceCollectionInspectionWindow(_inputTraces, DisplayView.Spectrum);
            traceWindow.ShowDialog();

            // The inspection window may have changed traces, so the candidate list is rebuilt and
            // the selection resets to the first entry.
            SetupPossibleInputSpectra();
        }

        public Components.WavelengthRangeSelector WavelengthRange
        {
            get;
            private set;
        }

        private void WavelengthRange_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the range value itself affects reference coverage. Other selector
            // properties are ignored.
            if (e.PropertyName.Equals("Value"))
            {
                UpdateReferenceList();
            }
        }
        
        /// <summary>
        /// Length of the absorber in the fit, @unit: cm
        /// </summary>
        public double AbsorberPathLength
        {
            get { return _absorberPathLength; }
            set
            {
                // Changes smaller than this threshold count as no change and raise no
                // notification. The property name sent is the XML key, which equals the property
                // name.
                if (Math.Abs(_absorberPathLength - value) > 1.401298464324817E-45)
                {
                    _absorberPathLength = value;
                    NotifyPropertyChanged(XML_AbsorberPathLength);
                }
            }
        }

        /// <summary>
        /// Determines whether the fit should include a polynomial in the derivation of a fit.
        /// </summary>
        public bool IncludePolynomial
        {
            get { return _includePolynomial; }
            set
            {
                if (_includePolynomial != value)
                {
                    _includePolynomial = value;
                    NotifyPropertyChanged(XML_IncludePolynomial);
                }
            }
        }

        /// <summary>
        /// Determines whether the fit should convolve the references with the instrument function
        /// prior to derivation of the fit.
        /// </summary>
        public bool ConvolveReference
        {
            get { return _convolveReference; }
            set
            {
                if (_convolveReference != value)
                {
                    _convolveReference = value;
                    NotifyPropertyChanged(XML_ConvolveReference);
                }
            }
        }

        void OnReferenceDatabaseChanged(object sender, PropertyChangedEventArgs e)
        {
            SetupReferenceList();
        }

        public ObservableCollection<ReferenceListItem> AvailableReferences
        {
            get { return _availableReferences; }
            private set
            {
                _availableReferences = value;
                NotifyPropertyChanged("AvailableReferences");
            }
        }

        public void ShowReferenceDatabaseDialog()
        {
            // Opening the database dialog is left to the subscriber. The default handler does
            // nothing.
            OnUserClickShowReferenceDialog(this, EventArgs.Empty);
        }

        /// <summary>
        /// Creates the reference fit and initiates it based on what was selected in the view.
        /// Audits various inputs and converts them to fit the reference
        /// - measured spectrum is converted to absorption
        /// - the references are only considered if they contain the range selected in the wavelength selector.
        /// </summary>
        public void DoFitNow()
        {
            var fitSetup = new RalleLin.Spectroscopy.Fit.ReferenceFit();
            // Must run before the references are prepared, because their preparation uses the grid
            // of the cut measured spectrum.
            PrepareMeasuredSpectrumForFit();
            AddReferencesToFit(ref fitSetup);

            fitSetup.SetModelTrace(_lastMeasuredSpectrum);
            // The fit region is the same range the measured spectrum was cut to.
            fitSetup.SetFitRegion(WavelengthRange.Value);

            if (_includePolynomial)
            {
                // Adds a polynomial term of order 1 to the model; its fitted curve is returned as
                // FitResult.Polynomial.
                fitSetup.AddPolynomial(1);
            }

            _lastFitResult = fitSetup.DoFit(new ReferenceFitting());
            // Display fills the graph traces. The FitResults notification below must follow it, as
            // the inline comment notes.
            ResultDisplay.Display(_lastFitResult, _lastMeasuredSpectrum);
            
            //must be done after the display has generated the result traces - notifies the view that the result is displayed
            NotifyPropertyChanged("FitResults");
            // The window responds by switching to the result page and redrawing the graph.
            OnFitDone(this, EventArgs.Empty);
        }

        /// <summary>
        /// Performs specific operations on the spectrum to prepare it for fitting:
        /// - converts it into an absorbance spectrum
        /// - cuts all data outside the wavelength range selected in the wavelength selector.
        /// </summary>
        private void PrepareMeasuredSpectrumForFit()
        {
            // Called only when CanDoFit passed, so a trace is selected. The input list holds only
            // absorbance and transmission spectra.
            var measuredSpectrum = InputTraces.SelectedTrace.data as TraceDataWithArray;
            if (measuredSpectrum.GetSpectrum().Type == SpectrumType.AbsorbanceSpectrum)
            {
                _lastMeasuredSpectrum = measuredSpectrum;
            }
            else if (measuredSpectrum.GetSpectrum().Type == SpectrumType.TransmissionSpectrum)
            {
                // Transmission is converted to absorbance, because the fit works on absorbance.
                ConvertToAbsorbance absorptionMath = new ConvertToAbsorbance();
                absorptionMath.SetInput(measuredSpectrum);
                absorptionMath.DoOperation(new TraceMathSettings(null, DisplayView.Spectrum));
                _lastMeasuredSpectrum = absorptionMath.GetData() as TraceDataWithArray;
            }

            // Cutting happens after conversion, so both input types are trimmed to the same range.
            CutTrace cut = new CutTrace(WavelengthRange.Value);
            cut.SetInput(_lastMeasuredSpectrum);
            cut.DoOperation(new TraceMathSettings(null, DisplayView.Spectrum));
            _lastMeasuredSpectrum = cut.GetData() as TraceDataWithArray;
        }

        /// <summary>
        /// Take all references in the available references and add to the fit setup
        /// </summary>
        /// <param name="setup">The setup to add to</param>
        private void AddReferencesToFit(ref RalleLin.Spectroscopy.Fit.ReferenceFit setup)
        {
            // Every reference is prepared against the measured spectrum, so all of them share its
            // axis, path length and convolution setting.
            var referencePreparation = new ReferenceSpectrumPreparationForFit(_lastMeasuredSpectrum.GetSpectrum());
            referencePreparation.ConvolveWithInstrumentFunction = ConvolveReference;
            referencePreparation.AbsorberPathLength = AbsorberPathLength;

            foreach (var reference in _availableReferences)
            {
                // Both conditions are needed. A reference checked earlier may no longer cover the
                // current range, and then it is skipped without being unchecked.
                if (reference.CanBeIncluded && reference.IsIncluded)
                {
                    //load the reference if it is not already loaded
                    if (!reference.Spectrum.IsLoaded)
                    {
                        // References are loaded lazily, so only the ones actually used in the fit
                        // are read.
                        reference.Spectrum.Load();
                    }

                    var fitReference = new ReferenceInFit(referencePreparation.GetAbsorbanceSpectrum(reference.Spectrum));
                    // Each included reference gets its own fitted coefficient instead of a fixed
                    // scale.
                    fitReference.FitCoefficient = true;

                    setup.AddReference(fitReference);
                }
            }
        }

        /// <summary>
        /// Determines whether the "Do Fit"-button should be active and an attempt will be made to derive a fit
        /// with the current data.
        /// </summary>
        public bool CanDoFit()
        {
            // Without a selected input there is nothing to fit, whatever the references are.
            if (InputTraces.SelectedTrace == null)
            {
                return false;
            }

            // At least one reference must be both checked and covering the range, which matches
            // the filter used in AddReferencesToFit.
            foreach (var reference in _availableReferences)
            {
                if (reference.IsIncluded && reference.CanBeIncluded)
                {
                    return true;
                }
            }

            return false;
        }

        public ObservableCollection<SingleFitResult> FitResults
        {
            get
            {
                // Builds a new collection on every read. It is only notified after a fit, when
                // _lastFitResult is set.
                return new ObservableCollection<SingleFitResult>(_lastFitResult.GetResults());
            }
        }

        public FitResultDisplay ResultDisplay
        {
            get;
            private set;
        }

        public void SaveScreenshot()
        {
            if (CanSaveScreenshot())
            {
                OnUserClickSaveScreenshot(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A screenshot can only be saved after a fit is initiated.
        /// </summary>
        public bool CanSaveScreenshot()
        {
            // False before the first fit and after a fit with zero references, so there is never
            // an empty graph to save.
            return _lastFitResult != null && _lastFitResult.NumberOfReferences() > 0;
        }

        public void SaveSpectraInGraph()
        {
            ResultDisplay.SaveSpectra();
        }

        /// <summary>
        /// Updates the input trace collection w. possible input spectra
        /// </summary>
        private void SetupPossibleInputSpectra()
        {
            // Only non-empty absorbance or transmission traces are offered as input. Index 0
            // selects the first of them.
            InputTraces.ClearTraceList();
            var nonEmptyTraces = _inputTraces.NonEmptyTraces();
            foreach (ITrace trace in nonEmptyTraces)
            {
                if (IsPossibleInputspectrumType(trace.Spectrum.Type))
                {
                    InputTraces.AddTrace(trace);
                }
            }

            InputTraces.SelectedIndex = 0;
        }

        private static bool IsPossibleInputspectrumType(SpectrumType type)
        {
            return type == SpectrumType.AbsorbanceSpectrum ||
                   type == SpectrumType.TransmissionSpectrum;
        }

        private static bool IsPossibleReferenceSpectrum(ReferenceSpectrum reference)
        {
            // Only these reference kinds can be converted to an absorbance reference for the fit;
            // any other database entry is left out of the list.
            return reference is CrossSection ||
                   reference is TransmittanceReference ||
                   reference is AbsorbanceReference;
        }

        /// <summary>
        /// Updates the reference list based on references in the database and the current
        /// fit range.
        /// 
        /// The entire contents of the reference database is loaded into the available references collection
        /// and the check boxes are respectively enabled if the reference covers the range atleast partially.
        /// </summary>
        private void SetupReferenceList()
        {
            // Builds a new collection, so check states from the previous list are not carried
            // over.
            var items = new ObservableCollection<ReferenceListItem>();

            var fitRange = WavelengthRange.Value;

            foreach(var reference in _referenceDatabase)
            {
                var referenceSpectrum = reference as ReferenceSpectrum;
                if (referenceSpectrum != null && IsPossibleReferenceSpectrum(referenceSpectrum))
                {
                    // An empty axis range means the spectrum is not loaded yet. Loading it here
                    // gives the coverage test below real data.
                    if (referenceSpectrum.GetXAxisRange().IsEmpty)
                    {
                        referenceSpectrum.Load();
                    }

                    var itemInList = new ReferenceListItem(referenceSpectrum);

                    // Without a range, or with an axis unit that cannot be converted, the
                    // reference is listed but cannot be checked.
                    if (!fitRange.IsEmpty && fitRange.Unit.CanConvertTo(referenceSpectrum.xAxisUnit))
                    {
                        itemInList.CanBeIncluded = referenceSpectrum.GetXAxisRange()
                                                         .Contains(WavelengthRange.Value, referenceSpectrum.ExcitationWavelengthRaman);
                    }
                    else
                    {
                        itemInList.CanBeIncluded = false;
                    }

                    items.Add(itemInList);
                }
            }

            AvailableReferences = items;
        }

        /// <summary>
        /// Takes the current list of references and updates their CanBeIncluded value based on the current
        /// wavelength range selected in the ViewModel.
        /// </summary>
        private void UpdateReferenceList()
        {
            if (AvailableReferences == null)
            {
                return;
            }

            // Updates the existing items in place, so their check states survive a range change.
            foreach (var reference in _availableReferences)
            {
                reference.CanBeIncluded = !WavelengthRange.Value.IsEmpty
                                          && WavelengthRange.Value.Unit.CanConvertTo(reference.Spectrum.xAxisUnit)
                                          && reference.WavelengthRange.Contains(
                                                        WavelengthRange.Value,
                                                        reference.Spectrum.ExcitationWavelengthRaman);
            }

            NotifyPropertyChanged("AvailableReferences");
        }

        /// <summary>
        /// Handlers start as empty delegates, so invoking them never meets a null delegate when
        /// nothing has subscribed.
        /// </summary>
        public EventHandler OnFitDone = (a, b) => { };
        public EventHandler OnUserClickShowReferenceDialog = (a, b) => { };
        public EventHandler OnUserClickSaveScreenshot = (a, b) => { };

        private ITraceCollection _inputTraces;
        private ReferenceDatabase _referenceDatabase;
        private FitResult _lastFitResult;
        private TraceDataWithArray _lastMeasuredSpectrum;
        
        const string XML_XAxisRange = "HorizontalRange";
        const string XML_AbsorberPathLength = "AbsorberPathLength";
        const string XML_IncludePolynomial = "IncludePolynomial";
        const string XML_ConvolveReference = "ConvolveReference";

        private Double _absorberPathLength;
        private Boolean _includePolynomial;
        private Boolean _convolveReference;

        private ObservableCollection<ReferenceListItem> _availableReferences;
    }
}
