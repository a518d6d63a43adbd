/*
 * Measurement-assistant page that collects a sample spectrum once a background is ready. It keeps
 * the raw sample trace and a calculated trace fed by a Transmission or Absorbance expression.
 * OutputSpectrumType decides which of the two is shown and which GetCurrentTrace returns. Each
 * incoming spectrum is filtered by channel and converted to displayed units. If its x-range
 * differs from the background's, it is cut and resampled to match the background before it is
 * registered on the graph.
 */
using System;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;
using FTSUserInterface.Controllers.FileIO;
using RalleLin.Plugins;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    sealed class SampleCollectionViewModel : SpectrumCollectionViewModel
    {
        /// <summary>
        /// Values used by OutputSpectrumType. Emission shows the raw sample, Transmittance and
        /// Absorbance show the calculated trace.
        /// </summary>
        public static int EmissionValue = 1;
        public static int TransmittanceValue = 2;
        public static int AbsorbanceValue = 3;

        private BackgroundCollectionViewModel _background;
        private int _setOutputspectrumType;
        private IDeviceManagerWithPlugins _deviceManager;
        public SampleCollectionViewModel(IPageBrowser parent, MeasurementAssistantResources resources, BackgroundCollectionViewModel background, IDeviceManagerWithPlugins deviceManager)
            : base(parent, resources)
        {
            if (background == null)
            {
                // The background is required because CanCollectSpectrum depends on its readiness
                // and incoming spectra are aligned to its trace.
                throw new ArgumentNullException("background", "Cannot collect a sample spectrum if the background is not set");
            }
            _background = background;
            _setOutputspectrumType = EmissionValue;
            NumberOfAverages = 5;
            _deviceManager = deviceManager;
        }

        public override string ViewName
        {
            get
            {
                return "CollectSamplePage";
            }
        }

        public System.Windows.Input.ICommand SaveAllSpectra
        {
            get
            {
                return new RelayCommand(SaveAllTracesToFile, CanSaveTraceToFile);
            }
        }

        /// <summary>
        /// Order matters here. The sample trace is cleared and set to average first, so
        /// SetupCalculatedTrace sees it empty and skips a recalculation. The graph is then cleared
        /// before live collection starts.
        /// </summary>
        public override void OnShowPage()
        {
            if (!LoadPage())
            {
                return;
            }
            SetupSampleTrace();
            SetupCalculatedTrace();
            _resources.ClearGraph();
            CollectSpectrum();
        }

        public override bool CanShowPage()
        {
            return CanCollectSpectrum();
        }

        protected override Trace GetCurrentTrace()
        {
            if (OutputSpectrumType == EmissionValue)
                return _resources.GetSampleTrace();
            return _resources.GetCalculatedTrace();
        }
        public void SaveAllTracesToFile()
        {
            SaveTraceController saveTraceController = new SaveTraceController(DisplayView.Spectrum);
            saveTraceController.Save(_resources.Traces);
        }

        public UInt32 NumberOfAverages { get; set; }

        /// <summary>
        /// A double for binding. Setting it truncates the value to an unsigned count, so 7.9
        /// becomes 7. Only a real change re-applies averaging.
        /// </summary>
        public double NumberOfAveragesInSampleSpectrum
        {
            get
            {
                return NumberOfAverages;
            }
            set
            {
                UInt32 newValue = (UInt32)value;
                if (NumberOfAverages != newValue)
                {
                    NumberOfAverages = newValue;
                    OnNumberOfAveragesToMakeChanged();
                }
            }
        }
        
        /// <summary>
        /// Only a sample trace that is already averaging from a device is updated. Its serial,
        /// channel, identifier and wavelength range are kept, and only the count changes.
        /// </summary>
        private void OnNumberOfAveragesToMakeChanged()
        {
            Trace trace = _resources.GetSampleTrace();
            if (trace.GetUpdateOption() is AverageFromDevice)
            {
                trace.SetToAverage(NumberOfAverages, false, trace.UpdateSource.Serial, trace.UpdateSource.ChannelIndex, trace.UpdateSource.ChannelIdentifier, trace.UpdateSource.WavelengthRange);
            }
        }

        public int OutputSpectrumType
        {
            get
            {
                return _setOutputspectrumType;
            }
            // A new mode re-selects the calculated expression and switches which trace is visible.
            // It then notifies bindings, refreshes the y-axis unit and clears the graph.
            set
            {
                if (value != _setOutputspectrumType)
                {
                    _setOutputspectrumType = value;
                    SetupCalculatedTrace();
                    SetupSampleTraceVisibility();
                    NotifyPropertyChanged("OutputSpectrumType");
                    UpdateDisplayedYAxisUnit();
                    _resources.ClearGraph();
                }
            }
        }

        public override bool CanCollectSpectrum()
        {
            return _background.IsBackgroundSpectrumReady;
        }

        public override void CollectSpectrum()
        {
            RegisterForUpdatesFromDevice(true);
            HideBackgroundTrace();
            StartContinuousAcquisitionOnDevice();
            NotifyPropertyChanged("CancelVisible");
        }

        /// <summary>
        /// Acts as a toggle: it cancels a running acquisition or starts a new one.
        /// </summary>
        protected override void StartStopSpectrumCollection()
        {
            if (CurrentDeviceIsRunning)
            {
                CancelCurrentCollection();
            }
            else
            {
                CollectSpectrum();
            }
        }

        private void HideBackgroundTrace()
        {
            _resources.GetBackgroundTrace().Show = false;
        }

        private void SetupCalculatedTrace()
        {
            Trace calculatedTrace = _resources.GetCalculatedTrace();

            // Any mode other than Absorbance, Emission included, uses the Transmission expression.
            // In Emission mode the calculated trace is hidden.
            if (OutputSpectrumType == AbsorbanceValue)
                calculatedTrace.SetUpdateOptionString("Absorbance(B, A)", _deviceManager);
            else
                calculatedTrace.SetUpdateOptionString("Transmission(B, A)", _deviceManager);

            calculatedTrace.Show = !(OutputSpectrumType == EmissionValue);

            calculatedTrace.Name = "Transmission";

            // The calculated trace is recomputed only when the sample already holds data.
            if (!_resources.GetSampleTrace().Empty)
                _resources.UpdateCaclulatedTrace();
        }

        private void SetupSampleTrace()
        {
            Trace sampleTrace = _resources.GetSampleTrace();
            sampleTrace.Clear(false);
            // Multi-channel devices use their default write channel for the spectrum view, and
            // other devices use channel 0.
            ushort channel = SelectedDevice is IMultipleChannelSpectrumDevice ? ((IMultipleChannelSpectrumDevice)SelectedDevice).GetDefaultWriteChannel(DisplayView.Spectrum) : (ushort)0;
            sampleTrace.SetToAverage(NumberOfAverages, false, sampleTrace.UpdateSource.Serial, channel, SelectedDevice.GetChannelIdentifier(channel), sampleTrace.UpdateSource.WavelengthRange);
            SetupSampleTraceVisibility();
            sampleTrace.Name = "Sample";
        }

        private void SetupSampleTraceVisibility()
        {
            _resources.GetSampleTrace().Show = OutputSpectrumType == EmissionValue;
        }

        protected override void OnSpectrumAcquisitionStopped(object sender, EventArgs e)
        {
            base.OnSpectrumAcquisitionStopped(sender, e);
        }

        /// <summary>
        /// Silently ignores events that are not measurement events or that come from devices
        /// without multi-channel acquisition.
        /// </summary>
        protected override void OnNewSpectrumRetrieved(object sender, EventArgs e)
        {
            NewMeasurementEventArgs eventArgs = e as NewMeasurementEventArgs;
            if (eventArgs == null)
                return;
            IMultipleChannelSpectrumDevice device = eventArgs.Device as IMultipleChannelSpectrumDevice;
            if (device == null)
                return;
            IMultipleChannelSpectrumAcquiringDevice dev = device as IMultipleChannelSpectrumAcquiringDevice;
            if (dev == null)
                return;
            bool isStitchedChannel = device.IsStitchedChannel(device.GetDefaultWriteChannel(DisplayView.Spectrum));
            // On a stitched channel, only events for the default write channel are used, and the
            // stitched spectrum is read instead of a single channel's.
            if (isStitchedChannel && eventArgs.ChannelIndex != device.GetDefaultWriteChannel(DisplayView.Spectrum))
                return;
            Trace liveTrace = _resources.GetSampleTrace();
            ISpectrum spectrum = isStitchedChannel ? dev.LastStitchedSpectrum : dev.SpectrumAcquiringChannels[eventArgs.ChannelIndex].LastSpectrum;
            ConvertSpectrumToDisplayedUnits(ref spectrum);

            ITrace background = _resources.GetBackgroundTrace( );
            // When the x-ranges differ, the spectrum is cut to the background's range. It is then
            // resampled onto the background's points if the counts still differ, so both traces
            // line up point by point.
            if ( !spectrum.GetXAxisRange().Equals( background.Spectrum.GetXAxisRange( ), spectrum.ExcitationWavelengthRaman ) )
            {
                var setting = new TraceMathSettings( null, DisplayView.Spectrum );
                var cutTrace = new CutTrace( background.Spectrum.GetXAxisRange( ) );

                cutTrace.SetInput( TraceDataWithArray.Wrap( spectrum ) );
                var output = cutTrace.DoOperation( setting ) as Trace;

                if ( output.Spectrum.Length != background.Spectrum.Length )
                {
                    var resampleTrace = new SpectrumResamplingUsingTemplateSpectrum( background.Spectrum );
                    resampleTrace.SetInput( output );
                    resampleTrace.SetOutput( output );
                    output = resampleTrace.DoOperation( setting ) as Trace;
                }
                spectrum = output.Spectrum;
            }

            _resources.Graph.Traces.RegisterNewData(spectrum);

            UpdateDisplayedYAxisUnit();
            _resources.UpdateGraph();
        }
    }
}
