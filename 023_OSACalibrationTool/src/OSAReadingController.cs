/*
 * Reads a target number of spectra from one channel of an OSA device and feeds each measurement to
 * an input analyzer. After RegisterForAcquisitionCallbacks subscribes to the device, every
 * retrieved spectrum goes to the analyzer and is counted only if it contains a peak. When the
 * count reaches the target on a peak spectrum, the controller unsubscribes, cancels acquisition
 * and calls OnMeasurementDone. Progress and error texts build up in a shared status field, which
 * OSAReadoutStatus formats, and OnOSAReadingStatusChanged prompts listeners to read it again.
 * AnalyzerFactory maps an analysis type to a new analysis controller.
 */
using RalleLin;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using SelteTia;
using RalleLin.Devices;
using System.Windows;
using RalleLin.Analysis;

namespace OSACalibrationTool
{
    public abstract class OSAReadingController
    {
        public EventHandler OnReadingComplete;
        public EventHandler OnOSAReadingComplete;
        public EventHandler OnOSAReadingStatusChanged;
        /// <summary>
        /// Shared by the spectrum and error handlers: Status holds the progress text and
        /// ErrorMessages the errors shown after it.
        /// </summary>
        protected OSAReadoutStatus _OSAReadoutStatus;
        protected IMainWindow _mainWindow;
        /// <summary>
        /// The target count is 10 unless a subclass changes it; _numberOfSpectraCollected counts
        /// only spectra in which the analyzer found a peak.
        /// </summary>
        protected UInt32 _numberOfSpectraToCollect;
        protected UInt32 _numberOfSpectraCollected;
        protected UInt16 _channelIndex;
        protected OSA _osaDevice;
        protected OSAInputAnalyzer _analyzer;

        public OSAReadingController(OSA osa, UInt16 channelIndex)
        {
            _osaDevice = osa;
            _channelIndex = channelIndex;
            _numberOfSpectraToCollect = 10;
            // Default analyzer; RegisterInputAnalyzer replaces it, and from then on the handlers
            // feed measurements to the new one.
            _analyzer = new OSAInputAnalyzer(new AnalyzerFactory());
            _OSAReadoutStatus.Status = "Please wait: Adjusting the Settings of the OSA";
            _OSAReadoutStatus.ErrorMessages = new List<ErrorMessage>();
        }

        public void RegisterInputAnalyzer(OSAInputAnalyzer inputAnalyzer)
        {
            this._analyzer = inputAnalyzer;
        }
        public abstract void Start();
        public abstract void Cancel();
        public abstract bool IsReadoutValid();
        public abstract void OnReadComplete();

        /// <summary>
        /// Stores the main window before ShowThisPage runs, so the subclass's page logic can use
        /// _mainWindow.
        /// </summary>
        public void ShowDialog(IMainWindow main, Page previousPage)
        {
            _mainWindow = main;
            this.ShowThisPage(previousPage);
        }

        public string OSAReadoutStatus
        {
            get
            {
                // With no errors the status is returned unchanged; otherwise each error string is
                // appended in parentheses, so status S with errors A and B gives "S (A) (B)".
                if(_OSAReadoutStatus.ErrorMessages.Count == 0)
                    return _OSAReadoutStatus.Status;
                string statusMessages = _OSAReadoutStatus.Status;
                foreach(var errorMessage in _OSAReadoutStatus.ErrorMessages)
                {
                    statusMessages += " (" + errorMessage.errorString + ")";
                }
                return statusMessages;
            }
        }

        #region OSA Acquisition Handling

        /// <summary>
        /// Subscribes the handlers for interferograms, spectra, fatal errors and temporary errors.
        /// Removal with a new delegate works because delegates to the same instance method compare
        /// equal.
        /// </summary>
        protected void RegisterForAcquisitionCallbacks()
        {
            _osaDevice.OnRetrievedInterferogram += new EventHandler<NewMeasurementEventArgs>(_osaDevice_OnRetrievedInterferogram);
            ((ISpectrumAcquiringDevice)_osaDevice).OnRetrievedSpectrum += new EventHandler<NewMeasurementEventArgs>(_osaDevice_OnRetrievedSpectrum);
            ((IAcquisitionDevice)_osaDevice).OnFatalAcquisitionError += new EventHandler<DeviceExceptionEventArgs>(_osaDevice_OnFatalAcquisitionError);
            ((IAcquisitionDevice)_osaDevice).OnTemporaryAcquisitionError += new EventHandler<DeviceExceptionEventArgs>(_osaDevice_OnTemporaryAcquisitionError);

        }
        protected void DeRegisterFromAcquisitionCallbacks()
        {
            _osaDevice.OnRetrievedInterferogram -= new EventHandler<NewMeasurementEventArgs>(_osaDevice_OnRetrievedInterferogram);
            ((ISpectrumAcquiringDevice)_osaDevice).OnRetrievedSpectrum -= new EventHandler<NewMeasurementEventArgs>(_osaDevice_OnRetrievedSpectrum);

            // Only an OSA300Device has the raw interferogram, raw spectrum and oscilloscope
            // events, so those removals happen only after the type check succeeds.
            RalleLin.Devices.OSA30X.OSA300Device device = _osaDevice as RalleLin.Devices.OSA30X.OSA300Device;
            if (device != null)
            {
                device.OnRetrievedRawInterferogram -= new EventHandler<RalleLin.NewMeasurementEventArgs>(_osaDevice_OnRetrievedRawInterferogram);
                device.OnRetrievedRawSpectrum -= new EventHandler<RalleLin.NewMeasurementEventArgs>(_osaDevice_OnRetrievedRawSpectrum);
                device.OnRetrievedOscilloscopeSampling -= new EventHandler<RalleLin.NewMeasurementEventArgs>(_osaDevice_OnRetrievedOscilloscopeSampling);
            }
            ((IAcquisitionDevice)_osaDevice).OnFatalAcquisitionError -= new EventHandler<DeviceExceptionEventArgs>(_osaDevice_OnFatalAcquisitionError);
            ((IAcquisitionDevice)_osaDevice).OnTemporaryAcquisitionError -= new EventHandler<DeviceExceptionEventArgs>(_osaDevice_OnTemporaryAcquisitionError);

        }
        protected virtual void _osaDevice_OnRetrievedSpectrum(object sender, NewMeasurementEventArgs args)
        {
            // The analyzer receives the channel's latest spectrum before the peak test, so
            // FoundPeakInSpectrum judges this spectrum.
            _analyzer.SetSpectrumData(_osaDevice.OSAChannels[_channelIndex].LastSpectrum);
            _numberOfSpectraCollected++;
            // Collection stops when the counted spectrum that reaches the target arrives. The
            // spectrum that triggers the stop must contain a peak.
            if (_numberOfSpectraCollected == _numberOfSpectraToCollect && _analyzer.FoundPeakInSpectrum())
            {
                // Unsubscribing first means no later spectrum event can push the count past the
                // target or reach the analyzer.
                DeRegisterFromAcquisitionCallbacks();
                _osaDevice.CancelAcquisition();
                this.OnMeasurementDone();
            }
            else
            {
                // Reached when the count is below the target or the spectrum lacks a peak. Example
                // with a target of 10: at 9, a peakless spectrum raises the count to 10 and fails
                // the peak test. It is then decremented back to 9 and adds an error, so the next
                // peak spectrum completes the reading.
                if (!_analyzer.FoundPeakInSpectrum())
                {
                    _numberOfSpectraCollected--;  // do not count the last spectrum because we cannot find a peak
                    ErrorMessage notEnoughPoiunts = new ErrorMessage { channelIndex = args.ChannelIndex };
                    notEnoughPoiunts.errorSeverity = SelteTia.AcquisitionErrorSeverityFlag.ErrorStillRunning;
                    notEnoughPoiunts.errorString = "No Peak found in the last spectrum.";
                    _OSAReadoutStatus.ErrorMessages.Add(notEnoughPoiunts);
                }
                else
                {
                    // A spectrum with a peak clears the errors left by earlier peakless spectra;
                    // consecutive peakless spectra each add one more message.
                    _OSAReadoutStatus.ErrorMessages = new List<ErrorMessage>();
                }
                _OSAReadoutStatus.Status = GetUpdateString();
                if (OnOSAReadingStatusChanged != null)
                    OnOSAReadingStatusChanged.Invoke(this, EventArgs.Empty);
            }
        }


        protected virtual string GetUpdateString()
        {
            // Shows the number of the spectrum being awaited; after 3 counted spectra out of 10 it
            // reads "reading spectrum 4 / 10".
            return "Please Wait, reading spectrum " + (1 + _numberOfSpectraCollected) + " / " + _numberOfSpectraToCollect;
        }

        protected virtual void _osaDevice_OnRetrievedInterferogram(object sender, NewMeasurementEventArgs args)
        {
            _analyzer.SetInterferogramData(_osaDevice.OSAChannels[_channelIndex].LastInterferogram);
        }

        protected virtual void _osaDevice_OnRetrievedRawInterferogram(object sender, RalleLin.NewMeasurementEventArgs args)
        {
            // The raw handlers need an OSA300Channel; any other channel type at this index leads
            // to an ArgumentException.
            var channel = _osaDevice.OSAChannels[_channelIndex] as RalleLin.Devices.OSA30X.OSA300Channel;
            if (channel != null)
            {
                _analyzer.SetRawInterferogramData(channel.LastRawInterferogram);
            }
            else
                throw new ArgumentException("Channel index out of range.");
        }

        protected virtual void _osaDevice_OnRetrievedOscilloscopeSampling(object sender, RalleLin.NewMeasurementEventArgs args)
        {
            var channel = _osaDevice.OSAChannels[_channelIndex] as RalleLin.Devices.OSA30X.OSA300Channel;
            if (channel != null)
            {
                _analyzer.SetOscilloscopeSamplingData(channel.LastOscilloscopeSampling);
            }
            else
                throw new ArgumentException("Channel index out of range.");
        }

        protected virtual void _osaDevice_OnRetrievedRawSpectrum(object sender, RalleLin.NewMeasurementEventArgs args)
        {
            var channel = _osaDevice.OSAChannels[_channelIndex] as RalleLin.Devices.OSA30X.OSA300Channel;
            if (channel != null)
            {
                _analyzer.SetRawSpectrumData(channel.LastRawSpectrum);
            }
            else
                throw new ArgumentException("Channel index out of range.");
        }

        protected void _osaDevice_OnTemporaryAcquisitionError(object arg1, RalleLin.Devices.DeviceExceptionEventArgs args)
        {
            // The device's error list replaces the current one instead of being added to it.
            _OSAReadoutStatus.ErrorMessages = args.ErrorMessages;
            OnOSAReadingStatusChanged.Invoke(this, EventArgs.Empty);
        }

        protected void _osaDevice_OnFatalAcquisitionError(object arg1, DeviceExceptionEventArgs args)
        {
            _OSAReadoutStatus.ErrorMessages = args.ErrorMessages;
            OnOSAReadingStatusChanged.Invoke(this, EventArgs.Empty);
        }
        #endregion

        protected abstract void ShowThisPage(Page previousPage);
        protected abstract void OnMeasurementDone();
    }

    /// <summary>
    /// Builds a new analysis controller on each call from a new instance of the requested analysis
    /// class.
    /// </summary>
    public class AnalyzerFactory
    {
        /// <summary>
        /// Creates an analysis controller for the given type of analysis.
        /// </summary>
        public virtual IAnalysisController GetAnalyzerOfType(Type typeOfAnalysis)
        {
            // Types are compared for exact equality, so a derived analysis type falls through to
            // the ArgumentException.
            if (typeOfAnalysis == typeof(PowerAnalysis))
                return new PowerAnalysis().NewController();
            else if (typeOfAnalysis == typeof(WavelengthMeterAnalysis))
                return new WavelengthMeterAnalysis().NewController();
            else if (typeOfAnalysis == typeof(CoherenceLengthAnalysis))
                return new CoherenceLengthAnalysis().NewController();
            else if (typeOfAnalysis == typeof(PeakTrackAnalysis))
                return new PeakTrackAnalysis().NewController();
            else
                throw new ArgumentException("Cannot find analyzer of type: " + typeOfAnalysis);
        }
    }
}
