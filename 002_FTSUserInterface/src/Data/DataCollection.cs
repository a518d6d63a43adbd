/*
 * Keeps the most recent trace of five kinds (spectrum, interferogram, oscilloscope sampling, raw
 * interferogram, raw spectrum) for each pair of device serial and channel index, and feeds each
 * new trace into the trace collection for its display view. OnNewMeasurement dispatches by view to
 * a private handler. Each handler first pulls the device's latest data into a reused buffer. If
 * the buffer is not empty, the handler registers it with the matching trace collection and then
 * raises that kind's event. Buffers are created the first time a key is looked up. The spectrum
 * path alone also subtracts a stored background spectrum, fills in a default Raman excitation
 * wavelength and counts collected spectra.
 */
using System;
using System.Collections.Generic;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;

namespace FTSUserInterface.Data {
    /// <summary>
    /// Every per-device field below is keyed by Tuple(serial, channelIndex). Tuples compare by
    /// value, so a fresh Tuple.Create with the same serial and index finds the existing entry.
    /// </summary>
    public sealed class DataCollection : IDataCollection, ITraceDataOwner {
        /// <summary>
        /// One collection per DisplayView, handed out by GetTracesInView. Spectrum and raw spectrum
        /// use the base TraceCollection, while the other three use specialized collection types
        /// built in the constructor.
        /// </summary>
        private TraceCollection _interferogramTraces;
        private TraceCollection _spectrumTraces;
        private TraceCollection _oscilloscopeSamplingTraces;
        private TraceCollection _rawInterferogramTraces;
        private TraceCollection _rawSpectrumTraces;

        /// <summary>
        /// Latest-trace buffers, one per key and kind. Each buffer object is reused: later
        /// measurements overwrite it through SetData or the device's GetSpectrum, so a reference
        /// returned earlier shows the newest data.
        /// </summary>
        private Dictionary<Tuple<string, ushort>, TraceData_Interferogram> _lastCollectedInterferogram;
        private Dictionary<Tuple<string, ushort>, TraceData_Spectrum> _lastCollectedSpectrum;
        private Dictionary<Tuple<string, ushort>, TraceData_OscilloscopeSampling> _lastCollectedOscilloscopeSampling;
        private Dictionary<Tuple<string, ushort>, TraceData_RawInterferogram> _lastCollectedRawInterferogram;
        private Dictionary<Tuple<string, ushort>, TraceData_RawSpectrum> _lastCollectedRawSpectrum;
        /// <summary>
        /// An entry is added with value 0 only when the spectrum buffer for the same key is
        /// created. The increment in OnNewSpectrum relies on that.
        /// </summary>
        private Dictionary<Tuple<string, ushort>, UInt64> _collectedSpectrumNum; // keep track of number of spectra this application instance controls.
        /// <summary>
        /// Null while no key has a background. It is reset to null when the last entry is removed,
        /// so null checks act as a quick "no correction anywhere" test.
        /// </summary>
        private Dictionary<Tuple<string, ushort>, TraceData_Spectrum> _backgroundSpectra;
        /// <summary>
        /// Taken only by the four Update methods, around buffer lookup or creation and SetData.
        /// </summary>
        private Object _lockObject = new Object();

        /// <summary>
        /// traceNum is passed to every trace collection. A null settings object is rejected because
        /// unit conversion, displayed units and the Raman default all read from it.
        /// </summary>
        public DataCollection(uint traceNum, SoftwareSettings settings) {
            if (settings == null) {
                throw new ArgumentNullException("settings", "Cannot construct a data collection if the settings is null.");
            }
            Settings				   = settings;
            _spectrumTraces            = new TraceCollection(traceNum);
            _interferogramTraces       = new InterferogramTraceCollection(traceNum);
            _oscilloscopeSamplingTraces = new OscilloscopeSamplingTraceCollection(traceNum);
            _rawInterferogramTraces = new RawInterferogramTraceCollection(traceNum);
            _rawSpectrumTraces          = new TraceCollection(traceNum);
            _lastCollectedInterferogram         = new Dictionary<Tuple<string, ushort>, TraceData_Interferogram>();
            _lastCollectedSpectrum              = new Dictionary<Tuple<string, ushort>, TraceData_Spectrum>();
            _lastCollectedOscilloscopeSampling  = new Dictionary<Tuple<string, ushort>, TraceData_OscilloscopeSampling>();
            _lastCollectedRawInterferogram      = new Dictionary<Tuple<string, ushort>, TraceData_RawInterferogram>();
            _lastCollectedRawSpectrum           = new Dictionary<Tuple<string, ushort>, TraceData_RawSpectrum>();
            _collectedSpectrumNum               = new Dictionary<Tuple<string, ushort>, UInt64>();
            _backgroundSpectra                  = null;
        }

        /// <summary>
        /// Maps each supported view to its collection. Any other enum value throws
        /// ArgumentException.
        /// </summary>
        public ITraceCollection GetTracesInView(DisplayView view) {
            switch(view) {
                case DisplayView.Spectrum: 
                    return _spectrumTraces;
                case DisplayView.Interferogram:
                    return _interferogramTraces;
                case DisplayView.OscilloscopeSampling:
                    return _oscilloscopeSamplingTraces;
                case DisplayView.RawInterferogram:
                    return _rawInterferogramTraces;
                case DisplayView.RawSpectrum:
                    return _rawSpectrumTraces;
                default: 
                    throw new ArgumentException("Invalid display view: " + view.ToString(), "view");
            }
        } 


        public SoftwareSettings Settings { get; private set; }

                #region NewData

        /// <summary> 
        /// Update the datacollection with the newest values in the view for the given device. 
        /// </summary>
        public UInt32 OnNewMeasurement(ISpectrumDevice device, UInt16 channelIndex, DisplayView view) {
            // Only the device is checked here. channelIndex is used unchecked later as a
            // dictionary key part and as an index into device channel lists.
            if (device == null) {
                throw new ArgumentNullException("device", "Cannot read data from a null device.");
            }
            // Each branch returns the trace collection index from RegisterNewData. It returns 0
            // when the device delivered an empty trace, in which case nothing is registered and no
            // event is raised.
            switch (view) {
                case (DisplayView.Spectrum): {
                    return this.OnNewSpectrum(device, channelIndex);
                }
                case (DisplayView.Interferogram): {
                    return this.OnNewInterferogram(device, channelIndex);
                }
                case (DisplayView.RawInterferogram):
                {
                    return this.OnNewRawInterferogram(device, channelIndex);
                }
                case (DisplayView.OscilloscopeSampling):
                {
                    return this.OnNewOscilloscopeSampling(device, channelIndex);
                }
                case (DisplayView.RawSpectrum):
                {
                    return this.OnNewRawSpectrum(device, channelIndex);
                }
                default: 
                    throw new NotImplementedException("Data collection only supports spectrum and interferogram modes.");
            }
        }

        /// <summary>
        /// Each event starts with an empty handler, so Invoke never meets a null delegate when
        /// nobody has subscribed. Handlers run synchronously on the caller's thread after the data
        /// is registered.
        /// </summary>
        public event EventHandler<TraceMeasuredEventArgs>      NewSpectrumArrived               = (a, b) => { };
        public event EventHandler<TraceMeasuredEventArgs>      NewInterferogramArrived          = (a, b) => { };
        public event EventHandler<TraceMeasuredEventArgs>      NewRawInterferogramArrived       = (a, b) => { };
        public event EventHandler<TraceMeasuredEventArgs>      NewOscilloscopeSamplingArrived   = (a, b) => { };
        public event EventHandler<TraceMeasuredEventArgs>      NewRawSpectrumArrived            = (a, b) => { };
        public event EventHandler<SingleValueMeasuredEventArgs> NewValueMeasured                = (a, b) => { };

        /// <summary>
        /// Update fills the shared buffer, and GetLastMeasured then reads that same buffer back to
        /// check its length. The interferogram is registered without a unit argument, unlike
        /// spectrum and raw spectrum.
        /// </summary>
        private UInt32 OnNewInterferogram(ISpectrumDevice device, UInt16 channelIndex) {
            this.UpdateInterferogram(device, channelIndex);
            if (this.GetLastMeasured(device, channelIndex, DisplayView.Interferogram).GetLength() <= 0) {
                return 0;
            }
            Int32 newDataIndex = this._interferogramTraces.RegisterNewData(this.GetInterferogramBuffer(device, channelIndex).GetSpectrum());
            this.NewInterferogramArrived.Invoke(this, new TraceMeasuredEventArgs(device, channelIndex, DisplayView.Interferogram));
            return (UInt32)newDataIndex;
        }

        /// <summary>
        /// Unlike the other kinds, the spectrum is read straight into the buffer by the device's
        /// GetSpectrum, without the lock. Fetching the buffer first also creates the counter entry
        /// used further down.
        /// </summary>
        private UInt32 OnNewSpectrum(ISpectrumDevice spectrumDevice, UInt16 channelIndex) {
            TraceData_Spectrum lastPower = this.GetSpectrumBuffer(spectrumDevice, channelIndex);
            ISingleChannelSpectrumDevice    singleChannelOSADevice   = spectrumDevice as ISingleChannelSpectrumDevice;
            IMultipleChannelSpectrumDevice  multipleChannelOSADevice = spectrumDevice as IMultipleChannelSpectrumDevice;
            if (singleChannelOSADevice != null) {
                singleChannelOSADevice.GetSpectrum(lastPower);
            }
            else if (multipleChannelOSADevice != null) {
                // A channel index equal to MaxNumberOfChannels picks the stitched spectrum. For
                // example, with a maximum of 4, index 4 calls GetStitchedSpectrum and indexes 0 to
                // 3 read OSAChannels[channelIndex].
                int maxChannelNumber = new SystemSettings().MaxNumberOfChannels();

                // if stitching enabled use the stitched device
                if (maxChannelNumber == channelIndex) {
                    multipleChannelOSADevice.GetStitchedSpectrum(lastPower);
                } else {
                    multipleChannelOSADevice.OSAChannels[channelIndex].GetSpectrum(lastPower);
                }
                
            }
            else {
                throw new ArgumentException("Spectrum device is not specified as SingleChannelSpectrumDevice nor MultipleChannelSpectrumDevice", "spectrumDevice");
            }
            // An empty reading stops here, before background correction, counting, registration
            // and the event.
            if (lastPower.GetLength() <= 0) {
                return 0;
            }
            // The background is subtracted in place into the buffer. The following lookup returns
            // the same dictionary entry, now corrected.
            this.BackgroundCorrectLastSpectrum(spectrumDevice, channelIndex);
            lastPower = this.GetSpectrumBuffer(spectrumDevice, channelIndex);
            // Only a missing wavelength (exactly 0.0) is filled in, and only with a positive
            // settings value. A wavelength already supplied by the device is kept. For example, a
            // spectrum with 0.0 and settings of 785 nm ends up with 785.
            if (lastPower.ExcitationWavelengthRaman == 0.0) {
                if (this.Settings.ExcitationWavelengthRaman_nm > 0.0) {
                    lastPower.ExcitationWavelengthRaman = this.Settings.ExcitationWavelengthRaman_nm;
                }
            }
            // The key is certain to exist because GetSpectrumBuffer added it with 0 at the top of
            // this method. Only non-empty spectra reach this count.
            this._collectedSpectrumNum[Tuple.Create(spectrumDevice.GetSerial(), channelIndex)]++;
            // Registration comes after background correction and the Raman fill, so the stored
            // trace includes both. It is stored in the units Settings reports for the Spectrum
            // view.
            UInt32 spectrumTracesNewIndex = this.UpdateSpectrumTraceCollectionWithNewData(spectrumDevice, channelIndex);
            // Raised after registration, so handlers can already find the new trace in the
            // spectrum collection.
            this.NewSpectrumArrived.Invoke(this, new TraceMeasuredEventArgs(spectrumDevice, channelIndex, DisplayView.Spectrum));
            return spectrumTracesNewIndex;
        }

        /// <summary>
        /// Follows the same path as the interferogram, but registers with the displayed units for
        /// the RawSpectrum view. There is no background correction or counting.
        /// </summary>
        private UInt32 OnNewRawSpectrum(ISpectrumDevice device, UInt16 channelIndex) { 
            this.UpdateRawSpectrum(device, channelIndex);
            if (this.GetLastMeasured(device, channelIndex, DisplayView.RawSpectrum).GetLength() <= 0) {
                return 0;
            }
            Int32 newDataIndex = this._rawSpectrumTraces.RegisterNewData(this.GetRawSpectrumBuffer(device, channelIndex).GetSpectrum(), this.Settings.DisplayedUnits(DisplayView.RawSpectrum));
            this.NewRawSpectrumArrived.Invoke(this, new TraceMeasuredEventArgs(device, channelIndex, DisplayView.RawSpectrum));
            return (UInt32)newDataIndex;
        }

        /// <summary>
        /// Oscilloscope sampling comes from the same raw-interferogram-acquiring device interfaces;
        /// see UpdateOscilloscopeSampling.
        /// </summary>
        private UInt32 OnNewOscilloscopeSampling(ISpectrumDevice device, UInt16 channelIndex) {
            this.UpdateOscilloscopeSampling(device, channelIndex);
            if (this.GetLastMeasured(device, channelIndex, DisplayView.OscilloscopeSampling).GetLength() <= 0) {
                return 0;
            }
            Int32 newDataIndex = this._oscilloscopeSamplingTraces.RegisterNewData(this.GetOscilloscopeSamplingBuffer(device, channelIndex).GetSpectrum());
            this.NewOscilloscopeSamplingArrived.Invoke(this, new TraceMeasuredEventArgs(device, channelIndex, DisplayView.OscilloscopeSampling));
            return (UInt32)newDataIndex;
        }

        private UInt32 OnNewRawInterferogram(ISpectrumDevice device, UInt16 channelIndex) {
            this.UpdateRawInterferogram(device, channelIndex);
            if (this.GetLastMeasured(device, channelIndex, DisplayView.RawInterferogram).GetLength() <= 0) {
                return 0;
            }
            Int32 newDataIndex = this._rawInterferogramTraces.RegisterNewData(this.GetRawInterferogramBuffer(device, channelIndex).GetSpectrum());
            this.NewRawInterferogramArrived.Invoke(this, new TraceMeasuredEventArgs(device, channelIndex, DisplayView.RawInterferogram));
            return (UInt32)newDataIndex;
        }

        /// <summary>
        /// Single-value readings are not buffered or registered. They are only forwarded to
        /// NewValueMeasured subscribers.
        /// </summary>
        public void OnNewValue(ISingleValueDevice device, UInt16 channelIndex, ISingleValueDeviceReading reading) {
            this.NewValueMeasured.Invoke(this, new SingleValueMeasuredEventArgs(device, channelIndex, reading));
        }

        #endregion 

        #region GetLastMeasured_NoRegistration
        
        /// <summary>
        /// Returns the live buffer without asking the device for new data and without registering
        /// anything. On the first call for a key it creates and stores an empty buffer. For
        /// Spectrum, that also starts the collected-spectra counter at 0.
        /// </summary>
        public TraceDataWithArray GetLastMeasured(ISpectrumDevice device, UInt16 channelIndex, DisplayView view) {
            if (device == null) {
                throw new ArgumentNullException("device", "Cannot get the last measured data from a null device.");
            }
            switch(view) {
                case DisplayView.Spectrum:
                    return this.GetSpectrumBuffer(device, channelIndex);
                case DisplayView.Interferogram:
                    return this.GetInterferogramBuffer(device, channelIndex);
                case DisplayView.OscilloscopeSampling:
                    return this.GetOscilloscopeSamplingBuffer(device, channelIndex);
                case DisplayView.RawInterferogram:
                    return this.GetRawInterferogramBuffer(device, channelIndex);
                case DisplayView.RawSpectrum:
                    return this.GetRawSpectrumBuffer(device, channelIndex);
                default:
                    throw new NotImplementedException("Data collection only supports spectrum and interferogram modes.");
            }
        }

        /// <summary>
        /// Lazily creates the buffer for this key, and later calls return that same object. The
        /// serial is fetched again for the Add.
        /// </summary>
        private TraceData_Interferogram GetInterferogramBuffer(ISpectrumDevice device, UInt16 channelIndex) {
            TraceData_Interferogram interferogram;
            if (this._lastCollectedInterferogram.TryGetValue(Tuple.Create(device.GetSerial(), channelIndex), out interferogram)) {
                return interferogram;
            }
            interferogram = new TraceData_Interferogram(100, false);
            this._lastCollectedInterferogram.Add(Tuple.Create(device.GetSerial(), channelIndex), interferogram);
            return interferogram;
        }

        private TraceData_OscilloscopeSampling GetOscilloscopeSamplingBuffer(ISpectrumDevice device, UInt16 channelIndex) {
            TraceData_OscilloscopeSampling oscilloscopeSampling;
            if (this._lastCollectedOscilloscopeSampling.TryGetValue(Tuple.Create(device.GetSerial(), channelIndex), out oscilloscopeSampling)) {
                return oscilloscopeSampling;
            }
            oscilloscopeSampling = new TraceData_OscilloscopeSampling(100, false);
            this._lastCollectedOscilloscopeSampling.Add(Tuple.Create(device.GetSerial(), channelIndex), oscilloscopeSampling);
            return oscilloscopeSampling;
        }

        private TraceData_RawInterferogram GetRawInterferogramBuffer(ISpectrumDevice device, UInt16 channelIndex) {
            TraceData_RawInterferogram rawInterferogram;
            if (this._lastCollectedRawInterferogram.TryGetValue(Tuple.Create(device.GetSerial(), channelIndex), out rawInterferogram)) {
                return rawInterferogram;
            }
            rawInterferogram = new TraceData_RawInterferogram(100, false);
            this._lastCollectedRawInterferogram.Add(Tuple.Create(device.GetSerial(), channelIndex), rawInterferogram);
            return rawInterferogram;
        }

        private TraceData_RawSpectrum GetRawSpectrumBuffer(ISpectrumDevice device, UInt16 channelIndex) {
            TraceData_RawSpectrum rawSpectrum;
            if (this._lastCollectedRawSpectrum.TryGetValue(Tuple.Create(device.GetSerial(), channelIndex), out rawSpectrum)) {
                return rawSpectrum;
            }
            rawSpectrum = new TraceData_RawSpectrum(100, false);
            this._lastCollectedRawSpectrum.Add(Tuple.Create(device.GetSerial(), channelIndex), rawSpectrum);
            return rawSpectrum;
        }

        /// <summary>
        /// The serial is read once and used for both dictionaries. The counter entry is added only
        /// here, together with the buffer, so every spectrum buffer key also has a counter key and
        /// Add never meets a duplicate.
        /// </summary>
        private TraceData_Spectrum GetSpectrumBuffer(ISpectrumDevice device, UInt16 channelIndex) {
            TraceData_Spectrum spectrum;
            String serial = device.GetSerial();
            if (this._lastCollectedSpectrum.TryGetValue(Tuple.Create(serial, channelIndex), out spectrum)) {
                return spectrum;
            }
            spectrum = new TraceData_Spectrum(100, false);
            this._lastCollectedSpectrum.Add(Tuple.Create(serial, channelIndex), spectrum);
            this._collectedSpectrumNum.Add(Tuple.Create(serial, channelIndex), 0);
            return spectrum;
        }

        #endregion

        #region GetLastMeasured
        /// <summary>
        /// Update the last measured interferogram directly from the device. Overwrites the buffered last measured interferogram if returned interferogram length is greater than zero.
        /// </summary>
        public void UpdateInterferogram(ISpectrumDevice device, UInt16 channelIndex) {
            // A device that cannot deliver interferograms is rejected before the lock is taken.
            IInterferogramAcquiringDevice interferogramAcquiringDevice = device as IInterferogramAcquiringDevice;
            if (interferogramAcquiringDevice == null) {
                throw new ArgumentException("Cannot update the interferogram from a non interferogram retrieving device!", "device");
            }
            // The lock serializes buffer creation and SetData among the Update methods, so two
            // updating threads cannot both Add the same key.
            lock (this._lockObject) {
                TraceData_Interferogram lastMeasured                                         = this.GetInterferogramBuffer(device, channelIndex);
                ISingleChannelInterferogramAcquiringDevice   singleChannelOSADevice   = interferogramAcquiringDevice as ISingleChannelInterferogramAcquiringDevice;
                IMultipleChannelInterferogramAcquiringDevice multipleChannelOSADevice = interferogramAcquiringDevice as IMultipleChannelInterferogramAcquiringDevice;
                // The single-channel interface is tested first, and there channelIndex only picks
                // the buffer key. For a multi-channel device, channelIndex indexes
                // InterferogramAcquisitionChannels directly.
                if (singleChannelOSADevice != null) {
                    lastMeasured.SetData(singleChannelOSADevice.LastInterferogram);
                }
                else if (multipleChannelOSADevice != null) {
                    lastMeasured.SetData(multipleChannelOSADevice.InterferogramAcquisitionChannels[channelIndex].LastInterferogram);
                }
                else {
                    throw new ArgumentException("Interferogram device has to be either single channel or multiple channel", "device");
                }
            }
        }

        /// <summary> 
        /// Update the last measured raw interferogram directly from the device. Overwrites the buffered last measured raw interferogram if returned interferogram length is greater than zero.
        /// </summary>
        public void UpdateRawInterferogram(ISpectrumDevice device, UInt16 channelIndex) {
            // Same pattern as UpdateInterferogram, but uses the raw interferogram interfaces and
            // their Channels list.
            IRawInterferogramAcquiringDevice rawInterferogramAcquiringDevice = device as IRawInterferogramAcquiringDevice;
            if (rawInterferogramAcquiringDevice == null) {
                throw new ArgumentException("Cannot update the interferogram from a non RawInterferogram retrieving device!", "device");
            }
            lock (this._lockObject) {
                TraceData_RawInterferogram lastMeasured                                         = this.GetRawInterferogramBuffer(device, channelIndex);
                ISingleChannelRawInterferogramAcquiringDevice   singleChannelOSADevice   = rawInterferogramAcquiringDevice as ISingleChannelRawInterferogramAcquiringDevice;
                IMultipleChannelRawInterferogramAcquiringDevice multipleChannelOSADevice = rawInterferogramAcquiringDevice as IMultipleChannelRawInterferogramAcquiringDevice;
                if (singleChannelOSADevice != null) {
                    lastMeasured.SetData(singleChannelOSADevice.LastRawInterferogram);
                }
                else if (multipleChannelOSADevice != null) {
                    lastMeasured.SetData(multipleChannelOSADevice.Channels[channelIndex].LastRawInterferogram);
                }
                else {
                    throw new ArgumentException("RawInterferogram device has to be either single channel or multiple channel", "device");
                }
            }
        }

        /// <summary>
        /// Update the last measured oscilloscope sampling directly from the device. Overwrites the buffered last measured oscilloscope sampling if returned interferogram length is greater than zero.
        /// </summary>
        public void UpdateOscilloscopeSampling(ISpectrumDevice device, UInt16 channelIndex) {
            // Oscilloscope sampling has no interface of its own. It is read as
            // LastOscilloscopeSampling from the raw-interferogram-acquiring device or its channel.
            IRawInterferogramAcquiringDevice rawInterferogramAcquiringDevice = device as IRawInterferogramAcquiringDevice;
            if (rawInterferogramAcquiringDevice == null) {
                throw new ArgumentException("Cannot update the oscilloscope sampling from a non Oscilloscope sampling retrieving device!", "device");
            }
            lock (this._lockObject) {
                TraceData_OscilloscopeSampling lastMeasured                                         = this.GetOscilloscopeSamplingBuffer(device, channelIndex);
                ISingleChannelRawInterferogramAcquiringDevice   singleChannelOSADevice   = rawInterferogramAcquiringDevice as ISingleChannelRawInterferogramAcquiringDevice;
                IMultipleChannelRawInterferogramAcquiringDevice multipleChannelOSADevice = rawInterferogramAcquiringDevice as IMultipleChannelRawInterferogramAcquiringDevice;
                if (singleChannelOSADevice != null) {
                    lastMeasured.SetData(singleChannelOSADevice.LastOscilloscopeSampling);
                }
                else if (multipleChannelOSADevice != null) {
                    lastMeasured.SetData(multipleChannelOSADevice.Channels[channelIndex].LastOscilloscopeSampling);
                }
                else {
                    throw new ArgumentException("Oscilloscope Sampling device has to be either single channel or multiple channel", "device");
                }
            }
        }

        /// <summary> 
        /// Update the last measured raw spectrum directly from the device. Overwrites the buffered last measured raw spectrum if returned spectrum length is greater than zero.
        /// </summary>
        public void UpdateRawSpectrum(ISpectrumDevice device, UInt16 channelIndex) {
            // The raw spectrum is also read from the raw-interferogram-acquiring interfaces, as
            // LastRawSpectrum.
            IRawInterferogramAcquiringDevice rawInterferogramAcquiringDevice = device as IRawInterferogramAcquiringDevice;
            if (rawInterferogramAcquiringDevice == null) {
                throw new ArgumentException("Cannot update the raw spectrum from a not resampling device!", "device");
            }
            lock (this._lockObject) {
                TraceData_RawSpectrum lastMeasured                                         = this.GetRawSpectrumBuffer(device, channelIndex);
                ISingleChannelRawInterferogramAcquiringDevice   singleChannelOSADevice   = rawInterferogramAcquiringDevice as ISingleChannelRawInterferogramAcquiringDevice;
                IMultipleChannelRawInterferogramAcquiringDevice multipleChannelOSADevice = rawInterferogramAcquiringDevice as IMultipleChannelRawInterferogramAcquiringDevice;
                if (singleChannelOSADevice != null) {
                    lastMeasured.SetData(singleChannelOSADevice.LastRawSpectrum);
                }
                else if (multipleChannelOSADevice != null) {
                    lastMeasured.SetData(multipleChannelOSADevice.Channels[channelIndex].LastRawSpectrum);
                }
                else {
                    throw new ArgumentException("RawSpectrum device has to be either single channel or multiple channel", "device");
                }
            }
        }
        #endregion

        #region BackgroundCorrection
        /// <summary>
        /// Enabling takes the current spectrum buffer as the background for this key, or a new
        /// empty buffer if nothing was measured yet. Enabling again replaces the stored background.
        /// Disabling removes the entry, and disabling a key with no entry does nothing.
        /// </summary>
        public void EnableBackgroundCorrectionForDevice(ISpectrumDevice device, UInt16 channelIndex, Boolean enable) {
            if (enable) {
                TraceData_Spectrum lastspectrum = this.GetSpectrumBuffer(device, channelIndex);
                if (this._backgroundSpectra == null) {
                    this._backgroundSpectra = new Dictionary<Tuple<string, ushort>, TraceData_Spectrum>();
                }
                // A copy of the data is stored, so later measurements that overwrite the buffer do
                // not change the background.
                TraceData_Spectrum newBackgroundSpectrum = TraceDataWithArray.CreateWithCopyOfSpectrum(lastspectrum.GetSpectrum()) as TraceData_Spectrum;
                String serial = device.GetSerial();
                if (this._backgroundSpectra.ContainsKey(Tuple.Create(serial, channelIndex))) {
                    this._backgroundSpectra[Tuple.Create(serial, channelIndex)] = newBackgroundSpectrum;
                } else {
                    this._backgroundSpectra.Add(Tuple.Create(serial, channelIndex), newBackgroundSpectrum);
                }
            } else {
                if (this._backgroundSpectra != null) {
                    this._backgroundSpectra.Remove(Tuple.Create(device.GetSerial(), channelIndex));
                    // Setting the field back to null keeps the quick null checks in
                    // BackgroundCorrectLastSpectrum and IsEnabledBackgroundCorrection working.
                    if (this._backgroundSpectra.Count == 0) {
                        this._backgroundSpectra = null;
                    }
                }
            }
        }

        /// <summary>
        /// Get the background correction status of the queried device.
        /// </summary>
        public Boolean IsEnabledBackgroundCorrection(ISpectrumDevice device) {
            // The answer is per device, not per channel. A multi-channel device counts as enabled
            // if any OSA channel's index has a background, or else if its default write channel
            // for the Spectrum view has one. Any other device is checked under channel index 0
            // only.
            if (device == null) {
                throw new ArgumentNullException("device", "Cannot see the status of the background correction if the queried device is null.");
            }
            if (this._backgroundSpectra != null) {
                Func<UInt16, Boolean> doesContainKeyFromChannelIndex          = (channelIndex) => { return this._backgroundSpectra.ContainsKey(Tuple.Create(device.GetSerial(), channelIndex)); };
                Func<Boolean>         queriedDeviceIsSingleChannelCaseReturn  = () => { return doesContainKeyFromChannelIndex(0); };
                Func<ISpectrumChannel, Boolean> doesContainKeyFromChannel     = (channel) => { return doesContainKeyFromChannelIndex(channel.ChannelIndex); };
                IMultipleChannelSpectrumDevice queriedDeviceAsMultipleChannel = device as IMultipleChannelSpectrumDevice;
                if (queriedDeviceAsMultipleChannel != null) {
                    foreach (ISpectrumChannel channel in queriedDeviceAsMultipleChannel.OSAChannels) {
                        if (doesContainKeyFromChannel(channel)) return true;
                    }
                    return doesContainKeyFromChannelIndex(queriedDeviceAsMultipleChannel.GetDefaultWriteChannel(DisplayView.Spectrum));
                }
                else {
                    return queriedDeviceIsSingleChannelCaseReturn();
                }
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Get the number of spectra collected from this device.
        /// </summary>
        public UInt64 NumberOfCollectedSpectra(ISpectrumDevice device, UInt16 channelIndex) {
            // A key never seen returns 0. The count starts once the spectrum buffer for the key
            // exists, including when it was created through GetLastMeasured or background
            // enabling.
            UInt64 count = 0;
            if (!this._collectedSpectrumNum.TryGetValue(Tuple.Create(device.GetSerial(), channelIndex), out count)) {
                return 0;
            }
            return count;
        }

        /// <summary>
        /// Called only on a stored background whose units differ from the measured spectrum's. A
        /// null or empty spectrum only logs a warning and is left as it is.
        /// </summary>
        private void ConvertSpectrumToDisplayedUnits(TraceData_Spectrum spectrumToConvert) {
            if (spectrumToConvert == null || spectrumToConvert.GetLength() == 0) {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, "Attempted to convert an empty spectrum to display units in DataCollection.");
                return;
            }
            // By default the target units come from the general axis settings. While the
            // interferogram is shown, they come from the spectrum display instead: a log primary Y
            // unit gives Log scaling, and a normalized one gives PowerDensity.
            Unit xUnit = this.Settings.xAxisUnit;
            AxisScaling yScaling = this.Settings.yAxisScaling;
            AxisPowerMode yMode = this.Settings.SpectrumDisplay.YAxisPowerMode;
            if (this.Settings.IsShowingInterferogram) {
                xUnit = this.Settings.SpectrumDisplay.XAxisUnit;
                yScaling = UnitProperties.IsLogUnit(this.Settings.SpectrumDisplay.PrimaryYAxisUnit) ? AxisScaling.Log : AxisScaling.Linear;
                yMode = UnitProperties.IsNormalizedUnit(this.Settings.SpectrumDisplay.PrimaryYAxisUnit) ? AxisPowerMode.PowerDensity : AxisPowerMode.AbsolutePower;
            }
            // X is converted before Y. The Y target is the unit equivalent to the spectrum's
            // current Y unit under the chosen scaling and power mode.
            try {
                spectrumToConvert.ConvertXAxisDataTo(xUnit);
                Unit spectrumYUnit = UnitConversions.GetEquivalentUnit(spectrumToConvert.GetYAxisUnit(), yScaling, yMode); 
                spectrumToConvert.ConvertYAxisDataTo(spectrumYUnit);
            }
            catch (ConversionException e) {
                // A conversion failure is logged and the method returns. Whatever was converted
                // before the failure stays converted.
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to convert measured spectrum to displayed units: " + e.Message);
                return;
            }
        }

        /// <summary>
        /// Subtracts this key's background from the spectrum buffer in place. It does nothing when
        /// no background is stored for the key.
        /// </summary>
        private void BackgroundCorrectLastSpectrum(ISpectrumDevice device, UInt16 channelIndex) {
            if (this._backgroundSpectra == null) {
                return;
            }
            TraceData_Spectrum background;
            if (!this._backgroundSpectra.TryGetValue(Tuple.Create(device.GetSerial(), channelIndex), out background)) {
                return;
            }
            TraceData_Spectrum spectrumToCorrect = this.GetSpectrumBuffer(device, channelIndex);
            // Units are compared by their ToInt values. The background is converted in place, so
            // the converted object stays in the dictionary for later spectra.
            if (background.GetXAxisUnit().ToInt() != spectrumToCorrect.GetXAxisUnit().ToInt() || background.GetYAxisUnit().ToInt() != spectrumToCorrect.GetYAxisUnit().ToInt()) {
                this.ConvertSpectrumToDisplayedUnits(background);
            }
            // Measured spectrum minus background, written back into the measured spectrum's
            // buffer. Notify is switched off for this internal operation.
            Subtraction subtraction = new Subtraction();
            subtraction.SetInput(new TraceArgument(spectrumToCorrect));
            subtraction.SetSecondInput(new TraceArgument(background));
            subtraction.SetOutput(new TraceArgument(spectrumToCorrect));
            subtraction.Notify = false;
            try {
                subtraction.DoOperation(new TraceMathSettings(null, DisplayView.Spectrum));
            }
            catch (CalculationFailureException e) {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to background correct spectrum from device: " + device.GetSerial() + " message was: " + e.Message);
                // On any of the three failures the background for this key is removed. Later
                // spectra then skip correction until it is enabled again, and this spectrum
                // continues through OnNewSpectrum.
                this.EnableBackgroundCorrectionForDevice(device, channelIndex, false);
                return;
            }
            catch (CalculationArgumentEmptyException e) {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to background correct spectrum from device: " + device.GetSerial() + " message was: " + e.Message);
                this.EnableBackgroundCorrectionForDevice(device, channelIndex, false);
                return;
            }
            catch (ArgumentException e) {
                TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to background correct spectrum from device: " + device.GetSerial() + " message was: " + e.Message);
                this.EnableBackgroundCorrectionForDevice(device, channelIndex, false);
                return;
            }
        }
		#endregion

		#region TraceCollection
        /// <summary>
        /// Registers the buffer's spectrum data in the spectrum collection using the displayed
        /// Spectrum units, and returns the new index cast to UInt32.
        /// </summary>
        private UInt32 UpdateSpectrumTraceCollectionWithNewData(ISpectrumDevice device, UInt16 channelIndex) {
            TraceData_Spectrum lastSpectrum = this.GetSpectrumBuffer(device, channelIndex);
            return (UInt32)this._spectrumTraces.RegisterNewData(lastSpectrum.GetSpectrum(), this.Settings.DisplayedUnits(DisplayView.Spectrum));
        }
		#endregion

        /// <summary>
        /// Returns the same object that GetTracesInView gives for DisplayView.Interferogram.
        /// </summary>
        public ITraceCollection GetInterferogramTraces() 
        { 
            return this._interferogramTraces;
        }
    }
}
