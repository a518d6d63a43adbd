/*
 * Runs the detector-signal analysis once per acquisition channel and keeps it current by listening
 * to the active interferogram device. SetInputData and OnActiveInstrumentOrChannelChanged both
 * unhook the handlers from the previously stored device before storing and hooking the new one.
 * Raw-capable devices feed both the raw-interferogram and oscilloscope-sampling events, and other
 * devices feed the plain interferogram event; each handler calls UpdateWithChannel with the
 * channel carried by the event. One options object is shared by every run: its ChannelIndex is
 * rewritten before each analyzer call. Analysis failures are replaced by an empty
 * DetectorSignalData that is pushed to the view.
 */
using System;
using System.Linq;
using RalleLin.Data;
using System.Windows;
using System.Xml.Serialization;

namespace RalleLin.Analysis
{
    public class DetectorSignalAnalysisController : MultipleChannelAnalysisController
    {
        /// <summary>
        /// Options bound to this controller. ChannelIndex is overwritten before every analyzer run,
        /// so after Update it holds the last channel analysed.
        /// </summary>
        DetectorSignalAnalysisOptions _options;
        DetectorSignalAnalyzer _analyzer; // no "readonly" because of internal constructor used for unit tests.
        /// <summary>
        /// Result of the most recent single-channel run. LastResult returns it, and it is what the
        /// view receives.
        /// </summary>
        DetectorSignalData _lastResult;
        /// <summary>
        /// Indexed by channel number and created or grown only in UpdateWithChannel, so entries for
        /// channels not yet updated stay null.
        /// </summary>
        DetectorSignalData[] _lastResults; // results of detector signals for each channel
        /// <summary>
        /// Kept so the handlers can later be removed from the same device object they were added
        /// to.
        /// </summary>
        Devices.IInterferogramAcquisitionDevice _activeDevice;


        public DetectorSignalAnalysisController(IAnalysisMode mode) : 
            base(mode)
        {
            _options = new DetectorSignalAnalysisOptions(this);
            _analyzer = new DetectorSignalAnalyzer();
        }

        /// <summary>
        /// Lets an analyzer instance be injected instead of the default one.
        /// </summary>
        internal DetectorSignalAnalysisController(IAnalysisMode mode, DetectorSignalAnalyzer analyzer) : 
            base(mode)
        {
            _options = new DetectorSignalAnalysisOptions(this);
            _analyzer = analyzer;
        }


        public override IAnalysisController Clone()
        {
            // The clone receives this controller's analyzer instance rather than a new one.
            DetectorSignalAnalysisController analyst = new DetectorSignalAnalysisController(Mode(), _analyzer);
            // We have to create the cloned options here, because the right controller is not registered yet on the cloned options.
            analyst._options = (DetectorSignalAnalysisOptions)_options.Clone();
            // Points the copied options back at the clone, so changes made through them reach the
            // clone and not this controller.
            analyst._options.Controller = analyst;
            if (_lastResult != null)
            {
                analyst._lastResult = (DetectorSignalData)_lastResult.Clone();
            }
            return analyst;
        }

        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                // Values of any other options type, and null, are ignored, and the current options
                // are kept.
                if (value as DetectorSignalAnalysisOptions != null)
                {
                    _options = value as DetectorSignalAnalysisOptions;
                }
            }
        }

        public override IAnalysisResult LastResult
        {
            get
            {
                return _lastResult;
            }
        }

        public override IAnalysisResult[] LastResults
        {
            get
            {
                return _lastResults;
            }
        }

        public override bool IsValidInput(IAnalysisInputDataSet inputData)
        {
            return _analyzer.IsValidInput(inputData, _options);
        }

        /// <summary>
        /// The order matters: unsubscribe from the old data set and old device first, then store
        /// the new data, then subscribe to the new data set's device manager and active device.
        /// </summary>
        public override void SetInputData( IAnalysisInputDataSet inputData )
        {
            if ( _data != null )
            {
                _data.DeviceManager.OnActiveInstrumentOrChannelChanged -= new EventHandler<SelectedDeviceEventArgs>(OnActiveInstrumentOrChannelChanged);
            }

            // hook/unhook interferogram updated event

            if ( _activeDevice != null )
            {
                // A raw-capable device was hooked on two events, so both must be removed. Removal
                // has to follow the same branch as the hookup to detach the handlers that were
                // actually added.
                if (_activeDevice as IRawInterferogramAcquiringDevice != null)
                {
                    ((IRawInterferogramAcquiringDevice)_activeDevice).OnRetrievedRawInterferogram -= new EventHandler<NewMeasurementEventArgs>(OnUpdatedInterferogram);
                    ((IRawInterferogramAcquiringDevice)_activeDevice).OnRetrievedOscilloscopeSampling -= new EventHandler<NewMeasurementEventArgs>(OnUpdatedOscilloscopeSampling);
                }
                else if (_activeDevice != null)
                {
                    _activeDevice.OnRetrievedInterferogram -= new EventHandler<NewMeasurementEventArgs>(OnUpdatedInterferogram);
                }
                else
                {
                    throw new Exception("No device exists");
                }
            }
            
            _data = inputData;

            if ( _data != null )
            {
                inputData.DeviceManager.OnActiveInstrumentOrChannelChanged += new EventHandler<SelectedDeviceEventArgs>(OnActiveInstrumentOrChannelChanged);
                // Takes whichever interferogram device is currently active. If there is none,
                // nothing is hooked until the device manager reports a new selection.
                _activeDevice = inputData.DeviceManager.GetActive<Devices.IInterferogramAcquisitionDevice>();

                // hook/unhook interferogram updated event
                if ( _activeDevice != null )
                {
                    if (_activeDevice as IRawInterferogramAcquiringDevice != null)
                    {
                        ((IRawInterferogramAcquiringDevice)_activeDevice).OnRetrievedRawInterferogram += new EventHandler<NewMeasurementEventArgs>(OnUpdatedInterferogram);
                        ((IRawInterferogramAcquiringDevice)_activeDevice).OnRetrievedOscilloscopeSampling += new EventHandler<NewMeasurementEventArgs>(OnUpdatedOscilloscopeSampling);
                    }
                    else if (_activeDevice != null)
                    {
                        _activeDevice.OnRetrievedInterferogram += new EventHandler<NewMeasurementEventArgs>(OnUpdatedInterferogram);
                    }
                    else
                    {
                        throw new Exception("No device exists");
                    }
                }
            }
        }

        public override IAnalysisResult Update()
        {
            // With no data or no options, the previous result is returned unchanged, which is null
            // if no run has happened yet.
            if (_data == null || _options == null)
            {
                return _lastResult;
            }
            try
            {
                // Example: with three available channels, the options are set to channel 0, 1 and
                // 2 in turn, and _lastResult ends as channel 2's result. Each channel's result is
                // shown as soon as it is computed.
                for (int channelIndex = 0; channelIndex < View.NumberOfAvailableChannels; channelIndex++)
                {
                    _analyzer.SetInputData(_data);
                    _options.ChannelIndex = (ushort)channelIndex;
                    // The as-cast yields null if the analyzer returns some other result type.
                    _lastResult = _analyzer.Run(_options) as DetectorSignalData;
                    UpdateViewWithChannel(channelIndex);
                }
                // Listeners are notified once, after all channels have run, and not once per
                // channel.
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (ArgumentException)
            {
                // The detector signal could not be calculated on the (partial) interferogram.
                _lastResult = new DetectorSignalData();
                UpdateView();
                return _lastResult;
            }
            catch (System.Exception)
            {
                // Every other failure is handled the same way: the view shows an empty result and
                // no update is announced.
                _lastResult = new DetectorSignalData();
                UpdateView();
                return _lastResult;
            }
        }

        /// <summary>
        /// Analyzes one channel and records its result in the per-channel array in addition to
        /// _lastResult.
        /// </summary>
        public override IAnalysisResult UpdateWithChannel(int channelIndex)
        {
            if (_data == null || _options == null)
            {
                return _lastResult;
            }
            try
            {
                _analyzer.SetInputData(_data);
                _options.ChannelIndex = (ushort)channelIndex;
                _lastResult = _analyzer.Run(_options) as DetectorSignalData;
                if (_lastResults == null)
                {
                    // Example: a first call with channel 2 creates an array of length 3, leaving
                    // slots 0 and 1 null.
                    _lastResults = new DetectorSignalData[channelIndex + 1];
                }
                else if (channelIndex >= _lastResults.Length)
                {
                    // Example: an array of length 2 and channel 4 produce a new array of length 5.
                    // Slots 0 and 1 are copied, and slots 2 and 3 stay null.
                    DetectorSignalData[] tmp = new DetectorSignalData[channelIndex + 1];
                    for (int i = 0; i < _lastResults.Length; i++)
                    {
                        tmp[i] = _lastResults[i];
                    }
                    _lastResults = tmp;
                }
                _lastResults[channelIndex] = _lastResult;
                UpdateViewWithChannel(channelIndex);
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (ArgumentException e)
            {
                // Unlike Update, this path shows the failure in a message box before displaying an
                // empty result.
                MessageBox.Show("Error while updating the Detector Signal: " + e.Message);

                // The detector signal could not be calculated on the (partial) interferogram.
                _lastResult = new DetectorSignalData();
                UpdateView();
                return _lastResult;
            }
            catch (System.Exception e)
            {
                MessageBox.Show("Error while updating the Detector Signal: " + e.Message);

                _lastResult = new DetectorSignalData();
                UpdateView();
                return _lastResult;
            }
        }

        public override IAnalysisResult UpdateWithChannel()
        {
            // A ChannelIndex of -1 means no channel is selected, so the previous result is
            // returned without running.
            if (ChannelIndex != -1)
            {
                return UpdateWithChannel(ChannelIndex);
            }
            else
            {
                return _lastResult;
            }
        }

        /// <summary>
        /// Only validates the units. The detector signal is not recomputed for a unit change.
        /// </summary>
        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            // verify that the parameters are proper (i.e. no null references)
            VerifyNoNullUnit(xAxisUnit, yAxisUnits, yAxisUnitOfActiveTrace);
        }
       
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
        }

        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
        }


        protected override void UpdateView()
        {
            if ( View != null )
            {
                View.Result = _lastResult;
                View.Options = _options;
                View.UpdateResult();
            }
        }

        protected void UpdateViewWithChannel(int channelIndex)
        {
            if (View != null)
            {
                View.Result = _lastResult;
                View.Options = _options;
                View.UpdateResultWithChannel(channelIndex);
            }
        }
        
        void OnActiveInstrumentOrChannelChanged(object sender, SelectedDeviceEventArgs e)
        {
            // The selection is first seen as a spectrum device and then narrowed to an
            // interferogram device. A selection that is neither ends up as null.
            ISpectrumDevice spectrumDevice = e.SelectedDevice as ISpectrumDevice;

            // unhook the update function of the old interferogram updated event
            if ( _activeDevice != null )
            {
                if (_activeDevice as IRawInterferogramAcquiringDevice != null)
                {
                    ((IRawInterferogramAcquiringDevice)_activeDevice).OnRetrievedRawInterferogram -= new EventHandler<NewMeasurementEventArgs>(OnUpdatedInterferogram);
                    ((IRawInterferogramAcquiringDevice)_activeDevice).OnRetrievedOscilloscopeSampling -= new EventHandler<NewMeasurementEventArgs>(OnUpdatedOscilloscopeSampling);
                }
                else if (_activeDevice != null)
                {
                    // The old device is unhooked through the same event it was hooked through.
                    _activeDevice.OnRetrievedInterferogram -= new EventHandler<NewMeasurementEventArgs>(OnUpdatedInterferogram);
                }
                else
                {
                    throw new Exception("No device exists");
                }
            }

            // hook up the update function
            // A selection that is no interferogram device (or none) leaves nothing hooked.
            _activeDevice = spectrumDevice as Devices.IInterferogramAcquisitionDevice;
            if ( _activeDevice != null )
            {
                if (_activeDevice as IRawInterferogramAcquiringDevice != null)
                {
                    ((IRawInterferogramAcquiringDevice)_activeDevice).OnRetrievedRawInterferogram += new EventHandler<NewMeasurementEventArgs>(OnUpdatedInterferogram);
                    ((IRawInterferogramAcquiringDevice)_activeDevice).OnRetrievedOscilloscopeSampling += new EventHandler<NewMeasurementEventArgs>(OnUpdatedOscilloscopeSampling);
                }
                else if (_activeDevice != null)
                {
                    _activeDevice.OnRetrievedInterferogram += new EventHandler<NewMeasurementEventArgs>(OnUpdatedInterferogram);
                }
                else
                {
                    throw new Exception("No device exists");
                }
            }
        }


        /// <summary>
        /// Interferogram events re-analyse only the channel named in the event.
        /// </summary>
        void OnUpdatedInterferogram(object sender, NewMeasurementEventArgs args)
        {
            UpdateWithChannel((int)args.ChannelIndex);
        }

        /// <summary>
        /// Oscilloscope-sampling events take the same single-channel path as interferogram events.
        /// </summary>
        void OnUpdatedOscilloscopeSampling(object sender, NewMeasurementEventArgs args)
        {
            UpdateWithChannel((int)args.ChannelIndex);
            
        }

        //----------------------------------------------------------------------
        # region Autosetup functions
        //----------------------------------------------------------------------

        // Implement RunAutoSetup from the AnalysisController base class
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // Requesting auto setup for this analysis always throws.
            throw new NotImplementedException("No automatic setup implemented for detector signal analysis.");
        }
        #endregion
    }
}
