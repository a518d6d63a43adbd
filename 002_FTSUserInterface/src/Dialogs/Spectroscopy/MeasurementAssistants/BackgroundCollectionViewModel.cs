using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;
using FTSUserInterface.Controllers;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.TraceMath;
using Visibility = System.Windows.Visibility;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    /// <summary>
    /// Implements the background collection options and behavior using background spectrum data from a file
    /// or a device measurement. This will become the full ViewModel of the BackgroundCollectionPage.
    /// <para />
    /// This ViewModel can be understood as a state machine with the following states and transitions
    /// (** refers to the back/next link in MeasurementAssistantViewModel; * refers to the SpectroscopyTab class):
    /// 
    /// * -- OnShowPage()     ->  refreshing graph, collecting spectrum, hiding all others     --- ** --> stop acquisition, setting for autosetup, etc...
    /// |
    /// ** -- OnShowPage()     ->  stay in same state
    ///    -- refresh()        ->  continue to refresh itself
    ///    - StartStopNewSample ->  start new sample kills refresh process, starts new sample process
    ///    - LoadPageState     ->  starts refresh procedure to show the cumulative spectrum
    ///    - ConfigureForElement ->  same action as LoadPageState
    ///
    /// <para />
    /// </summary>
    internal sealed class BackgroundCollectionViewModel : SpectrumCollectionViewModel, INotifyPropertyChanged, ITraceLoadInterface, IUserInteractionInterface, IStatusDisplay
    {
        #region Private variables for properties

        // Number of averages collected in the current background spectrum trace
        private int _numberOfAveragesCollectedInBackgroundSpectrum;

        // Number of averages the current background spectrum trace is being set to
        private int _numberOfAveragesToMakeInBackgroundSpectrum;

        // Flag to determine if autosetup is requested before acquisition
        private bool _runAutoSetup;

        // Flag indicating if settings have changed since last collected background
        private bool _settingsHaveChanged;

        // Track whether the background came from a file
        private bool _backgroundSpectrumReadInFromFile;

        // File name for the background file
        private string _nameOfBackgroundFile;

        // Load data from file error message
        private string _fileLoadMessage;

        #endregion Private variables for properties

        /// <summary>
        /// Sets the initial values of the collection settings
        /// </summary>
        private void SetupDefaultValues()
        {
            // Goes through the property setter, so listeners for the count, CancelVisible and
            // CollectionProgress are notified even on first setup.
            NumberOfAveragesCollectedInBackgroundSpectrum = 0;
            // Written to the field directly so that the default does not mark settings as changed
            // or reconfigure the background trace.
            _numberOfAveragesToMakeInBackgroundSpectrum = 5;
            RunAutoSetup = false;
            // NameOfBackgroundFile and FileLoadMessage compare with Equals on the old value, so
            // both fields must start non-null.
            _nameOfBackgroundFile = "Click to select...";
            _fileLoadMessage = string.Empty;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">MeasurementAssistantViewModel controlling page browsing</param>
        /// <param name="resources">Handle to spectroscopy resources</param>
        public BackgroundCollectionViewModel(IPageBrowser parent, MeasurementAssistantResources resources)
            : base(parent, resources)
        {
            SetupDefaultValues();
        }

        /// <summary>
        /// Handles requests to select background from file
        /// </summary>
        public ICommand SelectBackgroundFromFile
        {
            // A new command object is created on every read of the property.
            get { return new RelayCommand(LetUserBrowseForBackgroundSpectrum); }
        }

        #region Public properties

        /// <summary>
        /// Returns the name of the associated Page in the MeasurementAssistant
        /// (kind of a hack but useful) so we can keep track of this object in MeasAsstViewModel
        /// </summary>
        public override string ViewName { get { return "CollectBackgroundPage"; } }

        /// <summary>
        /// Name of the background file selected.
        /// </summary>
        public string NameOfBackgroundFile
        {
            get { return _nameOfBackgroundFile; }
            private set
            {
                if (!_nameOfBackgroundFile.Equals(value))
                {
                    _nameOfBackgroundFile = value;
                    NotifyPropertyChanged("NameOfBackgroundFile");
                }
            }
        }

        /// <summary>
        /// Returns the message received when loading a fie
        /// </summary>
        public string FileLoadMessage
        {
            get { return _fileLoadMessage; }
            private set
            {
                if (!_fileLoadMessage.Equals(value))
                {
                    _fileLoadMessage = value;
                    NotifyPropertyChanged("FileLoadMessage");
                }
            }
        }

        /// <summary>
        /// Determines whether or not to run the auto setup
        /// Shouldn't be operational if the device selected does not support AutoSetup
        /// </summary>
        public bool RunAutoSetup
        {
            // An earlier request is ignored while the selected device cannot auto-set-up, so
            // switching devices can re-enable it.
            get { return _runAutoSetup && CanRunAutoSetup; }
            set { _runAutoSetup = value; }
        }

        /// <summary>
        /// Returns whether or not the device can support autosetup and show the checkbox
        /// </summary>
        public Visibility AutoSetupSelectorVisibility
        {
            get
            {
                return CanRunAutoSetup ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Gets and sets the _settingsHaveChanged flag
        /// </summary>
        public bool SettingsHaveChanged
        {
            get
            {
                return _settingsHaveChanged;
            }
            set
            {
                if (value != _settingsHaveChanged)
                {
                    _settingsHaveChanged = value;
                    NotifyPropertyChanged("SettingsHaveChanged");
                    NotifyPropertyChanged("VisibilityForSettingsChanged");
                }
            }
        }

        /// <summary>
        /// Determines visibility of control indicating that spectrum settings have changed and
        /// the background spectrum needs to be recollected to be applicable
        /// </summary>
        public Visibility VisibilityForSettingsChanged
        {
            get
            {
                return SettingsHaveChanged ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns whether or not the device selected can run an autosetup
        /// </summary>
        public bool CanRunAutoSetup
        {
            // Throws if no device collection exists; a null selected device simply gives false.
            get { return _resources.Devices.SelectedDevice is IAutoSetupDevice; }
        }

        /// <summary>
        /// Returns the number of averages to make
        /// </summary>
        public string DisplayedNumberOfAveragesToMake
        {
            // The stored value is already an int; the property exposes it as double for numeric
            // input binding.
            get { return ((int)NumberOfAveragesToMakeInBackgroundSpectrum).ToString("D"); }
        }

        /// <summary>
        /// Gets the number of averages already collected in the background spectrum trace
        /// </summary>
        private int NumberOfAveragesCollectedInBackgroundSpectrum
        {
            get { return _numberOfAveragesCollectedInBackgroundSpectrum; }
            set
            {
                if (_numberOfAveragesCollectedInBackgroundSpectrum != value)
                {
                    _numberOfAveragesCollectedInBackgroundSpectrum = value;
                    NotifyPropertyChanged("NumberOfAveragesCollectedInBackgroundSpectrum");
                    NotifyPropertyChanged("CancelVisible");
                    NotifyPropertyChanged("CollectionProgress");
                }
            }
        }

        /// <summary>
        ///  Returns whether or not the collected background is loaded from a file or from a measurement.
        /// </summary>
        public bool IsBackgroundSpectrumReady
        {
            get
            {
                // if it was read in from file, it's done
                if (_backgroundSpectrumReadInFromFile)
                    return true;
                // With a target of 0 this is true before anything is collected.
                return NumberOfAveragesCollectedInBackgroundSpectrum >=
                       (int)NumberOfAveragesToMakeInBackgroundSpectrum;
            }
        }

        /// <summary>
        /// Gets and sets the number of averages to make in the background spectrum
        /// If this number is different from what it's already set to, it updates the
        /// trace so that it collects this new value.
        /// </summary>
        public double NumberOfAveragesToMakeInBackgroundSpectrum
        {
            get
            {
                return _numberOfAveragesToMakeInBackgroundSpectrum;
            }
            set
            {
                // avoid converting it over and over
                int valueAsInt = (int)value;
                // Fractional input is truncated, e.g. 7.9 becomes 7; changes of less than one
                // whole average are ignored.
                if (_numberOfAveragesToMakeInBackgroundSpectrum != valueAsInt)
                {
                    // Flags that the existing background no longer matches the requested average
                    // count.
                    SettingsHaveChanged = true;
                    _numberOfAveragesToMakeInBackgroundSpectrum = valueAsInt;
                    OnNumberOfAveragesToMakeChanged();
                }
            }
        }

        /// <summary>
        /// Return the collection progress as an integer percent-complete
        /// </summary>
        public int CollectionProgress
        {
            get
            {
                // A target of 0 gives NaN or infinity here, and the int cast then yields an
                // unspecified value. Example: 3 collected of 5 gives 60.
                var progressFraction = NumberOfAveragesCollectedInBackgroundSpectrum / (double)NumberOfAveragesToMakeInBackgroundSpectrum;
                return (int)(100.0 * progressFraction);
            }
        }

        #endregion Public properties

        #region Dynamic operation overrides

        /// <summary>
        /// Process settings when the user views this page
        /// </summary>
        public override void OnShowPage()
        {
            // refresh it every time the page is shown by the browser
            LoadPage();

            // Hide all other traces, so we are not confused or accidentally mess with them
            HideAndFixAllTraces();

            // get the background trace
            Trace backgroundTrace = _resources.GetBackgroundTrace();

            // if there is no background, then we start one by default
            // With no device selected there is nothing to collect from; the page then only offers
            // a background from a file.
            if (backgroundTrace.Empty && SelectedDevice != null)
            {
                // An empty background means nothing has been measured or loaded yet, so collection
                // starts as soon as the page appears.
                SetupBackgroundTrace();
                StartStopSpectrumCollection();
            }
            else
            {
                // Only the background stays visible; HideAndFixAllTraces has just hidden and
                // frozen every other trace.
                backgroundTrace.Show = true;

                // clear the graph as all the other traces are hidden
                _resources.ClearGraph();
            }
        }

        /// <summary>
        /// Equivalent to resource device selected to not be empty
        /// </summary>
        /// <returns></returns>
        public override bool CanShowPage()
        {
            // Always allowed, even without a device, so that a background can still be loaded from
            // a file.
            return true; // if there is no device, just allow the user to select background from a file
        }

        #endregion Dynamic operation overrides

        #region Import background from file

        /// <summary>
        /// Load a background spectrum from a file
        /// </summary>
        public void LetUserBrowseForBackgroundSpectrum()
        {
            string fullPath = MeasurementAssistantResources.LetUserBrowseForFile("Spectrum files|*.spf2;*.spf2x;*.spc;*.csv;*.jdx|All files|*.*");
            if (!string.IsNullOrEmpty(fullPath))
            {
                FileLoadMessage = string.Empty;
                // Set before loading so that this text remains if the file holds no acceptable
                // trace; a successful LoadTrace replaces it with the file name.
                NameOfBackgroundFile = "No suitable background spectrum found.";
                var controller = new Controllers.FileIO.LoadTraceFromFileController(fullPath, this, this, _resources.UIContext);
                controller.Run();
            }
        }

        #endregion Import background from file

        #region Measurement from selected device acquires from background collection

        /// <summary>
        /// Starts the collection of the background spectrum using the STS. If the device has not been
        /// synch'ed then it will not collect anything. Returns true if it started collection of the spectrum.
        /// 
        /// This method is used when the result of collection by the instrument is to be stored in the trace
        /// managed by the current page of the measurement assistant.
        /// </summary>
        public override bool CanCollectSpectrum()
        {
            return SelectedDevice != null;
        }

        /// <summary>
        /// Starts collecting the background spectrum using the STS. It will check the configuration
        /// and run the autosetup procedure if it's selected.
        /// </summary>
        public override void CollectSpectrum()
        {
            // Resets progress before registering so that late updates from a previous run are
            // counted from zero.
            NumberOfAveragesCollectedInBackgroundSpectrum = 0;

            // Listen for updates from device and decide what to do when they are received
            RegisterForUpdatesFromDevice(true);

            // If autosetup, then run it
            if (RunAutoSetup)
            {
                // Acquisition starts later, in SelectedDevice_OnSetupDone, once the device reports
                // that setup has finished.
                StartAutoSetup();
            }
            // otherwise jump right into measurement
            else
            {
                StartContinuousAcquisitionOnDevice();
            }
        }

        /// <summary>
        /// Starts or stops collection of the spectrum from the selected device
        /// </summary>
        protected override void StartStopSpectrumCollection()
        {
            // when background page is retriggered, set the background as well
            if (CurrentDeviceIsRunning)
            {
                // Acts as a toggle: a second trigger while running cancels instead of restarting.
                CancelCurrentCollection();
            }
            else
            {
                NumberOfAveragesCollectedInBackgroundSpectrum = 0;
                // Recollecting with the current settings makes the background valid again, so the
                // warning is cleared.
                SettingsHaveChanged = false;
                // force the trace to be the background trace
                SetupBackgroundTrace();

                // we need to wait and see what happens
                RegisterForUpdatesFromDevice(true);

                // now start collecting background trace
                StartContinuousAcquisitionOnDevice();
            }
        }

        /// <summary>
        /// Returns the background spectrum
        /// </summary>
        /// <returns></returns>
        protected override Trace GetCurrentTrace()
        {
            return _resources.GetBackgroundTrace();
        }

        /// <summary>
        /// Launches autosetup process
        /// </summary>
        private void StartAutoSetup()
        {
            // hide and fix al traces so we don't confuse the user with running spectra no longer needed.
            HideAndFixAllTraces();

            // now we can "make" the background by selecting it so that new acquisitions
            // are added to it.
            SetupBackgroundTrace();

            // run the auto setup of the device before enabling the output
            // these events will fire and trigger visualizations updates
            SelectedDevice.OnSetupStart += SelectedDevice_OnSetupStart;
            // Only OnSetupDone is removed in its own handler; the start and progress handlers stay
            // attached, so each further auto setup adds another copy of them.
            SelectedDevice.OnSetupProgress += SelectedDevice_OnSetupProgress;
            SelectedDevice.OnSetupDone += SelectedDevice_OnSetupDone;

            // wait until it's done before starting
            (SelectedDevice as IAutoSetupDevice).StartAutoSetupProcedure();
        }

        /// <summary>
        /// Sets output to ON at the end of the autosetup procedure
        /// </summary>
        private void SelectedDevice_OnSetupDone(object sender, DeviceSetupEventArgs e)
        {
            // Unsubscribed first so that a repeated setup-done event cannot start acquisition
            // twice.
            SelectedDevice.OnSetupDone -= SelectedDevice_OnSetupDone;
            // and start it up
            StartContinuousAcquisitionOnDevice();
        }

        /// <summary>
        /// Updates the display 
        /// </summary>
        private void SelectedDevice_OnSetupProgress(object sender, DeviceSetupEventArgs e)
        {
            // Redraws the graph at each setup step so the user can watch the auto setup progress.
            _resources.UpdateGraph();
        }

        /// <summary>
        /// Notifies the user that autosetup is running
        /// </summary>
        private void SelectedDevice_OnSetupStart(object sender, DeviceSetupEventArgs e)
        {
        }

        #endregion Measurement from selected device acquires from background collection

        #region Event handling

        /// <summary>
        /// After checking if the background collection is done, it will play a sound
        /// and cause the page browser to reflect the change in the UI
        /// </summary>
        protected override void OnSpectrumAcquisitionStopped(object sender, EventArgs e)
        {
            base.OnSpectrumAcquisitionStopped(sender, e);
            // Progress is raised again on stop, since the count setter only notifies when the
            // value actually changes.
            NotifyPropertyChanged("CollectionProgress");
        }

        /// <summary>
        /// When a new spectrum is retrieved, append it to the current one.
        /// </summary>
        protected override void OnNewSpectrumRetrieved(object sender, EventArgs e)
        {
            base.OnNewSpectrumRetrieved(sender, e);

            Trace backgroundTrace = _resources.GetBackgroundTrace();
            // each time a spectrum is averaged, then update the counter
            NumberOfAveragesCollectedInBackgroundSpectrum = (int)backgroundTrace.Spectrum.AverageNum;

            // if the average target has been made, then stop the spectrometer
            if (NumberOfAveragesCollectedInBackgroundSpectrum >= _numberOfAveragesToMakeInBackgroundSpectrum)
            {
                // Stops as soon as the target is reached; the trace keeps the averaged result.
                StopAcquisition(sender);
                UpdateCommandStatus();
            }
        }

        /// <summary>
        /// When the number of averages to make for the background changes, the device has to change as well
        /// </summary>
        private void OnNumberOfAveragesToMakeChanged()
        {
            // NOTE: in the current version, it needs to be the currently displayed trace because that one
            // is automatically updated! At least that is how it is coded in the older version
            Trace backgroundTrace = _resources.GetBackgroundTrace();
            // just change if it's averaging from the device
            if (backgroundTrace.GetUpdateOption() is AverageFromDevice)
            {
                // Traces loaded from a file are left untouched. Note that channel 0 is used here,
                // while SetupBackgroundTrace uses the device's default write channel.
                backgroundTrace.SetToAverage((uint)_numberOfAveragesToMakeInBackgroundSpectrum, false,
                    SelectedDevice.GetSerial(), 0, SelectedDevice.GetChannelIdentifier(0), string.Empty);
            }
        }

        #endregion Event handling

        #region Helper methods

        /// <summary>
        /// Hide all traces currently in the graph and fix their trace data values.
        /// </summary>
        private void HideAndFixAllTraces()
        {
            // Every trace in the graph is affected, including traces from earlier samples.
            foreach (Trace item in _resources.Graph.Traces.AllTraces())
            {
                item.Show = false;
                // Detaching the axis keeps hidden traces out of autoscaling.
                item.Axis = PlotAxis.Left;
                // Freezes the data so that further device acquisitions do not overwrite these
                // traces.
                item.SetToFix();   // will make sure it's not updated when device finishes
            }
        }

        /// <summary>
        /// Selects the background spectrum to show the background running anim
        /// </summary>
        private void SetupBackgroundTrace()
        {
            // remember this spectrum is read from measurement and not from a file
            _backgroundSpectrumReadInFromFile = false;
            // get the background
            Trace backgroundTrace = _resources.GetBackgroundTrace();

            // clear it, including the curve
            backgroundTrace.Clear(false);

            // if it's a multichannel device, then get the current read channel
            IMultipleChannelSpectrumDevice multiChannelDevice = SelectedDevice as IMultipleChannelSpectrumDevice;
            // Single-channel devices fall back to channel 0.
            ushort writeChannel = multiChannelDevice?.GetDefaultWriteChannel(DisplayView.Spectrum) ?? 0;

            // prepare the trace so that it will collect until ready, and it's set to show
            backgroundTrace.SetToAverage((uint)_numberOfAveragesToMakeInBackgroundSpectrum, false,
                SelectedDevice.GetSerial(), writeChannel, SelectedDevice.GetChannelIdentifier(writeChannel), string.Empty);
            backgroundTrace.Show = true;
            backgroundTrace.Name = "Background";
        }

        /// <summary>
        /// When the tool reads in a file, if there is an error, record it
        /// </summary>
        /// <param name="text"></param>
        private void AppendFileLoadMessage(string text)
        {
            // Later errors are appended rather than overwriting the first one; duplicate texts are
            // added only once, so one file can report several distinct reasons.
            if (string.IsNullOrWhiteSpace(_fileLoadMessage))
            {
                FileLoadMessage = text;
            }
            else
            {
                if (!FileLoadMessage.Contains(text))
                {
                    FileLoadMessage += text;
                }
            }
        }

        #endregion Helper methods

        #region File IO interfaces
        /// <summary>
        /// This method handles actually loading the trace data from the file loader
        /// </summary>
        public int LoadTrace(ITrace trace)
        {
            // if the trace is null, empty, or not set, notify user
            if (trace == null || trace.Empty || trace.data == null)
            {
                // A return of -1 rejects the trace; the loader may offer further traces from the
                // same file.
                AppendFileLoadMessage("Empty trace in file ignored. ");
                return -1;
            }

            // if the trace is a interferogram, notify user
            if (trace.DisplayedInView != DisplayView.Spectrum)
            {
                AppendFileLoadMessage("Ignored interferogram trace in file. ");
                return -1;
            }

            // if the data type is not an EmissionSpectrum, notify user
            if (trace.data.Type != SpectrumType.EmissionSpectrum)
            {
                AppendFileLoadMessage("Cannot use calculated trace in file. ");
                return -1;
            }

            // if the trace data holds no spectrum array, notify user
            TraceDataWithArray traceData = trace.data as TraceDataWithArray;
            if (traceData == null)
            {
                AppendFileLoadMessage("Cannot use non-spectrum trace in file. ");
                return -1;
            }

            // if the trace did not come from the device, it means we can not use it to measure the background
            // With no device selected there is nothing to compare with, so the file is accepted.
            if (SelectedDevice != null && traceData.GetSpectrum().InstrumentSerial != SelectedDevice.GetSerial())
            {
                AppendFileLoadMessage(string.Format("Cannot use spectrum not coming from the current device {0:S}. ", SelectedDevice.GetSerial()));
                return -1;
            }

            // Set flag and initialize background trace with current cached settings
            NameOfBackgroundFile = traceData.FileName;
            // Set before handing the trace over, so IsBackgroundSpectrumReady reports true
            // regardless of the average count.
            _backgroundSpectrumReadInFromFile = true;

            // Set data into background spectrum
            _resources.SetAsBackgroundTrace(trace);

            // Returns 0 to signal that the trace was accepted.
            return 0;
        }

        /// <summary>
        /// Indexed version of load trace
        /// Uses the same methodology as the unindexed version of the trace.
        /// </summary>
        public int LoadTrace(ITrace trace, uint index)
        {
            // The index is ignored, so every trace in a multi-trace file is checked, and the last
            // acceptable one becomes the background.
            return LoadTrace(trace);
        }

        /// <summary>
        /// After reading in all of the trace, no other processing is needed
        /// </summary>
        public void OnRawTraceLoaded(uint traceIndex)
        {
            // Nothing to do...
        }

        /// <summary>
        /// The graph is not refreshed from here
        /// </summary>
        public void RefreshGraph(bool rescaleX, bool rescaleY)
        {
        }

        /// <summary>
        /// Message boxes requested by the file loader are shown as modal WinForms dialogs.
        /// </summary>
        public DialogResult ShowMessageBox_WF(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(message, title, buttons, icon);
        }

        /// <summary>
        /// Status text from the loader is discarded; errors reach the user through FileLoadMessage
        /// instead.
        /// </summary>
        public void ShowStatusMessage(string message)
        {
            // nothing to do right now
        }

        /// <summary>
        /// Errors reported through this interface are dropped; only rejections recorded in
        /// LoadTrace are shown.
        /// </summary>
        public void ShowErrorMessage(string message)
        {
            // nothing to do right now
        }

        #endregion
    }

}
