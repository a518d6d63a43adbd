using FTSUserInterface.Controllers.Helpers;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Plugins;
using RalleLin.TraceMath;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    /// <summary>
    /// This is the view model that is used in all of the pages of the Measurement Assistant,
    /// apart from the welcome page. It takes care of collecting data from an acquisition device
    /// and displaying the collected data in a graph.
    /// </summary>
    internal abstract class SpectrumCollectionViewModel : INotifyPropertyChanged
    {
        /* =========
         * FIELDS
         * ========= */

        // The resources that are shared among the many pages:
        protected MeasurementAssistantResources _resources;
        
        // The icon of the button that may start or stop the data collection:
        private BitmapImage _iconForSaveCancelButton;
        private string _textForSaveCancelButton;


        /* ======================
         * ABSTRACT METHODS
         * ====================== */

        // The method that is called when a page is being shown.
        public abstract void OnShowPage();

        // The method that determines whether to show the page or not.
        public abstract bool CanShowPage();

        // The method that gets the current trace, which may be the background or the sample trace.
        protected abstract Trace GetCurrentTrace();

        // The method that determines whether or not data collection my be started:
        public abstract bool CanCollectSpectrum();

        // The method that starts the data collection:
        public abstract void CollectSpectrum();

        // The method that either stops or restarts the data collection:
        protected abstract void StartStopSpectrumCollection();

        // The name of the (corresponding!) dialog on which the view model works:
        public abstract string ViewName { get; }


        /////////////////////
        // CONSTRUCTOR
        /////////////////////
        protected SpectrumCollectionViewModel(IPageBrowser parent, MeasurementAssistantResources resources)
        {
            // Both checks run before any field is set, so a failed construction leaves no
            // half-built view model registered anywhere.
            if (parent == null)
            {
                throw new ArgumentNullException("parent", "The page browser must not be null.");
            }

            if (resources == null)
            {
                throw new ArgumentNullException("resources", "The resources must not be null.");
            }

            Parent = parent;
            _resources = resources;

            // The button starts in its "Collect New" state; this goes through the UI context, so
            // the resources must already be assigned above.
            SetCollectionButtonIcon(start: true);
        }


        ///////////////////
        // PROPERTIES
        ///////////////////

        // The IPageBrowser instance that is handling the pages:
        public IPageBrowser Parent { get; private set; }

        // The selected device is the device that is being used to collect the spectra:
        public ISpectrumDevice SelectedDevice
        {
            get
            {
                // The resources keep track of the selected device> This way, the different pages
                // of the wizard may all "see" the selected device:
                return _resources.Devices.SelectedDevice;
            }
        }

        public bool CurrentDeviceIsRunning
        {
            get
            {
                // Unlike IsCurrentDeviceIdle, a null selected device is not special-cased here and
                // ends in the exception below.
                IAcquisitionDevice acquisitionDevice = SelectedDevice as IAcquisitionDevice;

                if (acquisitionDevice != null)
                {
                    return acquisitionDevice.IsRunningAcquisition();
                }
                else
                {
                    throw new ArgumentException("SelectedDevice in SpectrumCollectionViewModel must be acquisition device", "SelectedDevice");
                }
            }
        }

        // This flag is needed in the MeasurementAssistant to determine whether or not the page to collect a sample spectrum may be displayed.
        // It may not be displayed anymore if the background acquisition is currently running, as the background data is not yet available.
        // This is also needed to determine whether to allow a device to be saved:
        public bool IsCurrentDeviceIdle
        {
            get
            {
                // With no device selected the page counts as busy, so saving and moving on stay
                // disabled rather than throwing.
                if (SelectedDevice == null)
                {
                    return false;
                }

                IAcquisitionDevice acquisitionDevice = SelectedDevice as IAcquisitionDevice;

                if (acquisitionDevice != null)
                {
                    // If the device is running then it is not in a idle state:
                    return !acquisitionDevice.IsRunningAcquisition();
                }
                else
                {
                    throw new ArgumentException("SelectedDevice in SpectrumCollectionViewModel must be an acquisition device", "SelectedDevice");
                }
            }
        }


        // UI interface:
        public ICommand ShowPage
        {
            // Each read builds a new command, so a binding gets a fresh instance whenever it
            // re-reads the property.
            get { return new RelayCommand(OnShowPage, CanShowPage); }
        }

        public ICommand GoBack
        {
            get { return new RelayCommand(GoBackToPreviousPage); }
        }

        public ICommand SaveSpectrum
        {
            get { return new RelayCommand(SaveTraceToFile, CanSaveTraceToFile); }
        }

        public ICommand RestartSpectrumCollection
        {
            get { return new RelayCommand(StartStopSpectrumCollection); }
        }
        
        public ICommand CancelCollection
        {
            get { return new RelayCommand(CancelCurrentCollection, CanCancelCurrentCollection); }
        }

        public void GoBackToPreviousPage()
        {
            // Cancelling is called even when nothing is running, so going back always leaves the
            // device stopped.
            IAcquisitionDevice acquisitionDevice = SelectedDevice as IAcquisitionDevice;

            if (acquisitionDevice != null)
            {
                // If the device is acquiring, we cancel the acquisition before going back:
                acquisitionDevice.CancelAcquisition();
            }
            else
            {
                throw new ArgumentException("SelectedDevice in SpectrumCollectionViewModel must be either single or multiple channel device", "SelectedDevice");
            }

            // Back is reached only after the cancel succeeded; a non-acquisition device throws
            // first and the page stays.
            Parent.Back();
        }

        /// <summary>
        /// If it is still acquiring, we stop acquiring and stop receiving updates from the device.
        /// The MainWindow calls this method when the window is about to closed.
        /// </summary>
        public void OnWindowClosing()
        {
            // Unregistering happens only for a running device, so handlers stay attached to an
            // idle device when the window closes.
            if (CurrentDeviceIsRunning)
            {
                CancelCurrentCollection();
                // Cancelling first lets the stop event still reach this view model before the
                // handlers are removed.
                RegisterForUpdatesFromDevice(register: false);
            }
        }

        public bool CanSaveTraceToFile()
        {
            // GetCurrentTrace must not return null here; saving is offered only for a non-empty
            // trace on an idle device.
            return !GetCurrentTrace().Empty && IsCurrentDeviceIdle;
        }

        public void SaveTraceToFile()
        {
            Trace trace = GetCurrentTrace();

            // Traces are always saved in the frequency-domain view, matching how incoming spectra
            // are processed.
            Controllers.FileIO.SaveTraceController controller = new Controllers.FileIO.SaveTraceController(DisplayView.Spectrum);

            controller.Save(trace);
        }

        protected virtual void StartContinuousAcquisitionOnDevice()
        {
            // Here we start the acquisition:
            IAcquisitionDevice acquisitionDevice = SelectedDevice as IAcquisitionDevice;

            if (acquisitionDevice != null)
            {
                acquisitionDevice.StartContinuousAcquisition();
            }
            else
            {
                // This should not happen:
                throw new ArgumentException("SelectedDevice in SpectrumCollectionViewModel must be either single or multiple channel device", "SelectedDevice");
            }

            // The icon and these notifications are updated only after the start call returned, so
            // a throwing start leaves the UI unchanged.
            SetCollectionButtonIcon(start: false);
            NotifyPropertyChanged("IsCurrentDeviceIdle");
            NotifyPropertyChanged("CurrentDeviceIsRunning");
            NotifyPropertyChanged("ProgressbarVisible");
        }

        public Visibility ProgressbarVisible
        {
            get
            {
                // Throws like CurrentDeviceIsRunning when the selected device is not an
                // acquisition device, so a binding may see the exception.
                if (CurrentDeviceIsRunning)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /* ==========================
         * UI PROPERTIES
         * ========================== */

        public BitmapImage CollectionButtonIcon
        {
            get { return _iconForSaveCancelButton; }

            set
            {
                // Reference comparison: a new BitmapImage always differs, so every icon change
                // raises PropertyChanged.
                if (value != _iconForSaveCancelButton)
                {
                    _iconForSaveCancelButton = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string CollectionButtonText
        {
            get { return _textForSaveCancelButton; }

            set
            {
                if (value != _textForSaveCancelButton)
                {
                    _textForSaveCancelButton = value;
                    NotifyPropertyChanged();
                }
            }
        }

        protected void UpdateCommandStatus()
        {
            // Send blocks until the UI thread has run the requery, so device threads can call this
            // safely in order.
            _resources.UIContext.Send(UpdateCommandStatus, null);
        }

        private void UpdateCommandStatus(object state)
        {
            // This call is necessary so that XAML triggers could actually be executed:
            CommandManager.InvalidateRequerySuggested();
        }


        ////////////////
        // METHODS: 
        ////////////////

        protected void SetCollectionButtonIcon(bool start)
        {
            // Marshalled with Send because this is called from device events on non-UI threads and
            // BitmapImage must be built on the UI thread.
            _resources.UIContext.Send(SetCollectionButtonIcon, start);
        }

        private void SetCollectionButtonIcon(object state)
        {
            if ((bool)state)
            {
                CollectionButtonText = "Collect New";
                CollectionButtonIcon = new BitmapImage(new Uri("/FTSUserInterface;component/Resources/StartMeasurement_48.png", UriKind.Relative));
            }
            else
            {
                CollectionButtonText = "Stop";
                CollectionButtonIcon = new BitmapImage(new Uri("/FTSUserInterface;component/Resources/StopMeasurement_24.png", UriKind.Relative));
            }
        }

        protected void RegisterForUpdatesFromDevice(bool register)
        {
            ISpectrumAcquiringDevice spectrumAcquiringDevice = SelectedDevice as ISpectrumAcquiringDevice;
            ISpectrumAcquisitionDevice spectrumAcquisitionDevice = SelectedDevice as ISpectrumAcquisitionDevice;

            // Both event sources are required; a device offering only one of them is rejected
            // rather than half-registered.
            if (spectrumAcquiringDevice == null || spectrumAcquisitionDevice == null)
            {
                throw new ArgumentException("SelectedDevice in SpectrumCollectionViewModel must be either SingleChannel- or MultipleChannel-Device", "SelectedDevice");
            }

            if (register)
            {
                // Registering twice adds the handlers twice and every spectrum is then drawn
                // twice; callers must pair register and unregister.
                spectrumAcquiringDevice.OnRetrievedSpectrum += OnNewSpectrumRetrieved;
                spectrumAcquisitionDevice.OnAcquisitionStopped += OnSpectrumAcquisitionStopped;
            }
            else
            {
                spectrumAcquiringDevice.OnRetrievedSpectrum -= OnNewSpectrumRetrieved;
                spectrumAcquisitionDevice.OnAcquisitionStopped -= OnSpectrumAcquisitionStopped;
            }
        }

        protected virtual void OnNewSpectrumRetrieved(object sender, EventArgs e)
        {
            NewMeasurementEventArgs eventArgs = e as NewMeasurementEventArgs;
            IMultipleChannelSpectrumDevice sender_TmpMultipleChanSpectrumAcquiringDevice;
            IMultipleChannelSpectrumAcquiringDevice multiChannelDevice;

            if (eventArgs != null)
            {
                // Only multiple-channel acquiring devices are handled; every other event shape
                // returns without touching the graph.
                sender_TmpMultipleChanSpectrumAcquiringDevice = eventArgs.Device as IMultipleChannelSpectrumDevice;
                if (sender_TmpMultipleChanSpectrumAcquiringDevice != null)
                {
                    multiChannelDevice = sender_TmpMultipleChanSpectrumAcquiringDevice as IMultipleChannelSpectrumAcquiringDevice;
                    if (multiChannelDevice != null)
                    {
                         // Do nothing (and don't tell me off about performance...)
                    }
                    else
                    {
                        // This is no multiple channel acquiring device
                        // We have received an event, but do not know how to handle it
                        // No further action needed...
                        return;
                    }
                }
                else
                {
                    // This is no multiple channel device
                    // We have received an event, but do not know how to handle it
                    // No further action needed...
                    return;
                }
            }
            else
            {
                // This event argument is no event argument we would expect
                // We have received an event, but do not know how to handle it
                // No further action needed...
                return;
            }
            // For a stitched default channel only the event of that channel is used, since the
            // stitched spectrum would otherwise be redrawn once per channel.
            bool useStitchedChannel = sender_TmpMultipleChanSpectrumAcquiringDevice.IsStitchedChannel(sender_TmpMultipleChanSpectrumAcquiringDevice.GetDefaultWriteChannel(DisplayView.Spectrum));

            // Restrict processing to default write channel
            if (useStitchedChannel && (eventArgs.ChannelIndex != sender_TmpMultipleChanSpectrumAcquiringDevice.GetDefaultWriteChannel(DisplayView.Spectrum)))
            {
                return;
            }
            ISpectrum lastSpectrum;
            if (useStitchedChannel)
            {
                lastSpectrum = multiChannelDevice.LastStitchedSpectrum; 
            }
            else
            {
                // Without stitching each channel's event draws that channel's last spectrum, so
                // the graph follows whichever channel reported last.
                lastSpectrum = multiChannelDevice.SpectrumAcquiringChannels[eventArgs.ChannelIndex].LastSpectrum;
            }

            // The cut is applied before unit conversion, so the range is interpreted in the units
            // the spectrum arrives in.
            if (_resources.XAxisRange != null)
            {
                // We create a trace that holds the available data and the x-axis range that we want to use:
                var cutTrace = new CutTrace(_resources.XAxisRange.Value);
                cutTrace.SetInput(TraceDataWithArray.Wrap(lastSpectrum));

                // The last spectrum is now replaced by the cut version of the spectrum:
                lastSpectrum = (cutTrace.DoOperation(new TraceMathSettings(null, DisplayView.Spectrum)) as Trace).Spectrum;
            }

            // Converting to display units:
            ConvertSpectrumToDisplayedUnits(ref lastSpectrum);

            // The trace is registered first so the Y-axis unit below is derived from the data just
            // added.
            _resources.Graph.Traces.RegisterNewData(lastSpectrum);

            UpdateDisplayedYAxisUnit();
            _resources.UpdateGraph();
        }

        protected void UpdateDisplayedYAxisUnit()
        {
            _resources.YAxisUnit = TraceDisplayController.GetYAxisUnit(_resources.Graph.Traces, PlotAxis.Left);
        }

        protected virtual void OnSpectrumAcquisitionStopped(object sender, EventArgs e)
        {
            // Unregistering here means the handlers are attached only for one acquisition; a
            // restart must register again.
            RegisterForUpdatesFromDevice(register: false);

            SetCollectionButtonIcon(start: true);
            NotifyPropertyChanged("ProgressbarVisible");
            NotifyPropertyChanged("IsCurrentDeviceIdle");
        }

        public void CancelCurrentCollection()
        {
            StopAcquisition(SelectedDevice);
        }

        public bool CanCancelCurrentCollection()
        {
            return CurrentDeviceIsRunning;
        }

        protected void StopAcquisition(object sender)
        {
            IAutoSetupDevice device = SelectedDevice as IAutoSetupDevice;
            // A running auto-setup is cancelled instead of the acquisition, and the background
            // trace is then left untouched.
            if (device != null && device.IsRunningAutoSetup())
            {
                device.CancelAutoSetupProcedure();
            }
            else
            {
                // sender is the device or one of its two channels:
                IAcquisitionDevice acquisitionDevice = sender as IAcquisitionDevice;

                if (acquisitionDevice != null)
                {
                    // The background trace is fixed only after a successful cancel; a wrong sender
                    // throws before it.
                    acquisitionDevice.CancelAcquisition();
                }
                else
                {
                    throw new ArgumentException("Sender must be either singlechannel-device or a channel.", "sender");
                }

                // If we stop aquiring on the device, it would still assume that there is a
                // background trace. So now we make this assumption be fulfilled:
                _resources.GetBackgroundTrace().SetToFix();
            }
        }

        protected bool LoadPage()
        {
            // ViewName must be one of the names the page factory knows, otherwise it throws.
            System.Windows.Controls.Page page = _resources.PageFactory.Get(ViewName);

            return Parent.GotoNextPage(page);
        }

        /// <summary>
        /// Converts the spectrum to the units that are currently displayed in the user interface
        /// </summary>
        protected void ConvertSpectrumToDisplayedUnits(ref ISpectrum lastSpectrum)
        {
            // Converted only on mismatch; the spectrum is changed in place.
            if (lastSpectrum.xAxisUnit != _resources.XAxisUnit)
            {
                _resources.XAxisUnit.ConvertSpectrumTo(lastSpectrum);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Copying the handler into a local would avoid a race if the last subscriber leaves
            // between check and call.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
