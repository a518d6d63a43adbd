using System;
using SelteTia;
using RalleLin.Data;

namespace RalleLin {
	namespace Devices {
		namespace OSA30X {

			/// <summary>
			/// Extends the base OSA device channel class to accommodate the features of an OSA30X device, including retrieving unprocessed data like oscilloscope samplings (unfiltered raw
			/// interferograms) and raw interferograms (filtered but not random-access corrected), raw spectra (unfiltered), contrast of raw interferograms, etc.
			/// </summary>
			public class OSA300Channel : OSAChannelBase, IRawInterferogramAcquiringChannel, IChannelWithContrastOfMeasurements, ISignalOffsetChannel {
				/// <summary>
				/// The most recently read out oscilloscope sampling from this channel.
				/// </summary> 
				private FTSpectrum _lastOscilloscopeSampling;

				/// <summary>
				/// The most recently read out raw interferogram from this channel.
				/// </summary>
				private FTSpectrum _lastRawInterferogram;

				/// <summary>
				/// The most recently read out raw spectrum from this channel.
				/// </summary>
				private FTSpectrum _lastRawSpectrum;

				/// <summary>
				/// Object which can read the latest saved position of the signal peak
				/// from the device for this channel.
				/// </summary>
				private ChannelSignalOffset _signalOffset;

				private bool _isDisposed = false;				// dispose boiler plate

				/// <summary>
				/// General constructor for an OSA30X channel class.
				/// </summary>
				public OSA300Channel(IChannelInterface channelInterface) : base(channelInterface) {
					// The status object and signal offset must exist before the notification
					// below, which reads channel state.
					_status = new ChannelStatusRedstone((ushort)channelInterface.IndexOfChannel);
					_isDisposed = false;
					_signalOffset = new OSA30XSignalOffset(channelInterface);

					// Notifies once at construction so subscribers start with the current peak
					// position.
					NotifyOfSignalOffsetChange();
				}

				/// <summary>
				/// Gets a new copy of the last oscilloscope sampling acquired from this channel; null if on data present.
				/// </summary>
				public ISpectrum LastOscilloscopeSampling {
					get {
						if (_lastOscilloscopeSampling == null) {
							return null;
						} else {
							return _lastOscilloscopeSampling.Clone();
						}
					}
				}

				/// <summary>
				/// Queries the datalength of the most recent oscilloscope sampling from the OSA30X device,
				/// possibly allocates a sufficiently large object in memory to store the time domain data, and
				/// then populates the time domain data by querying the device.
				/// </summary>
				/// <returns>OperationResult containing success state details of the operation.</returns>
				public OperationResult ReadOutOscilloscopeSamplingFromDevice() {
					// The length is queried before allocation so that the buffer handed to the
					// device is large enough.
					uint length = _channelInterface.GetLastOscilloscopeSamplingLength();

					// Allocates a FT-enabled Spectrum to store the oscilloscope sampling
					// if not already done.
					if (_lastOscilloscopeSampling == null) {
						_lastOscilloscopeSampling = new FTSpectrum(length, false, false);
					}
					// The buffer only grows and never shrinks, so Capacity may exceed the length
					// of the current data.
					if (_lastOscilloscopeSampling.Capacity < length) {
						_lastOscilloscopeSampling.Allocate(length, false, false);
					}

					// Gets the device to initialize the time domain data object with the oscilloscope
					// sampling.
					OperationResult result = _channelInterface.GetLastOscilloscopeSampling(_lastOscilloscopeSampling.ViewData());

					// If successful, we set the "external environment data" to make the 
					// channel the acting data parent rather than the device it resides in.
					if (result.Success) {
						// Environment data is attached only after a successful read, so failed
						// reads leave the previous metadata in place.
						SetExternalEnvironmentData(_lastOscilloscopeSampling);
					}

					// We notify subscribed objects of the retrieval.
					// Notify subscribed objects of changes to gain level.
					if (result.Success) {
						// Compares against the gain of the first sample only; changes smaller than
						// float.Epsilon raise no notification.
						if (Math.Abs(_status.LastGainLevelUsed - _lastOscilloscopeSampling.GetGain(0)) > float.Epsilon) {
							_status.LastGainLevelUsed = (double)_lastOscilloscopeSampling.GetGain(0);
							NotifyOfGainLevelChange();
						}
					}

					// We indicate position of last signal peak has changed.
					NotifyOfSignalOffsetChange();

					return result;
				}

				/// <summary>
				/// Gets a copy of the last retrieved raw interferogram; null if none read out.
				/// </summary>
				public ISpectrum LastRawInterferogram {
					get {
						if (_lastRawInterferogram == null) {
							return null;
						} else {
							return _lastRawInterferogram.Clone();
						}
					}
				}

				/// <summary>
				/// Queries the length of the most recent raw interferogram sampling from the OSA30X device,
				/// possibly allocates a sufficiently large object in memory to store the time domain data, and
				/// then populates the time domain data by querying the device.
				/// </summary>
				/// <returns>OperationResult containing success state details of the operation.</returns>
				public OperationResult ReadOutRawInterferogramFromDevice() {
					uint length = _channelInterface.GetLastRawInterferogramLength();

					// Allocates a FT-enabled Spectrum to store the raw interferogram
					// if not already done.
					if (_lastRawInterferogram == null) {
						// The two false flags match the oscilloscope buffer, so this buffer also
						// holds time-domain data.
						_lastRawInterferogram = new FTSpectrum(length, false, false);
					}
					if (_lastRawInterferogram.Capacity < length) {
						_lastRawInterferogram.Allocate(length, false, false);
					}

					// Gets the device to initialize the time domain data object with the raw interferogram.
					OperationResult result = _channelInterface.GetLastRawInterferogram(_lastRawInterferogram.ViewData());

					// If successful, we set the "external environment data" to make the 
					// channel the acting data parent rather than the device it resides in.
					if (result.Success) {
						SetExternalEnvironmentData(_lastRawInterferogram);
					}

					// We notify subscribed objects of the retrieval.
					// Notify subscribed objects of changes to gain level.
					if (result.Success) {
						// Same gain-change rule as the oscilloscope read.
						if (Math.Abs(_status.LastGainLevelUsed - _lastRawInterferogram.GetGain(0)) > float.Epsilon) {
							_status.LastGainLevelUsed = (double)_lastRawInterferogram.GetGain(0);
							NotifyOfGainLevelChange();
						}
					}

					// We indicate position of last signal peak has changed.
					NotifyOfSignalOffsetChange();

					return result;
				}

				/// <summary>
				/// Gets a copy of the last retrieved raw spectrum; null if none read out.
				/// </summary>
				public ISpectrum LastRawSpectrum {
					get {
						if (_lastRawSpectrum == null) {
							return null;
						} else {
							return _lastRawSpectrum.Clone();
						}
					}
				}

				/// <summary>
				/// Queries the length of the most recent raw spectrum from the OSA30X device,
				/// possibly allocates a sufficiently large object in memory to store the frequency domain data, and
				/// then populates the frequency domain data by querying the device.
				/// </summary>
				/// <returns>OperationResult containing success state details of the operation.</returns>
				public OperationResult ReadOutRawSpectrumFromDevice() {
					uint length = _channelInterface.GetLastRawSpectrumLength();

					// Allocates a FT-enabled Spectrum to store the raw spectrum
					// if not already done.
					if (_lastRawSpectrum == null) {
						// Unlike the two time-domain buffers, the first flag is true here for the
						// frequency-domain buffer.
						_lastRawSpectrum = new FTSpectrum(length, true, false);
					}
					if (_lastRawSpectrum.Capacity < length) {
						_lastRawSpectrum.Allocate(length, true, false);
					}

					// Gets the device to initialize the frequency domain data object with the raw spectrum.
					OperationResult result = _channelInterface.GetLastRawSpectrum(_lastRawSpectrum.ViewData());

					// If successful, we set the "external environment data" to make the 
					// channel the acting data parent rather than the device it resides in.
					if (result.Success) {
						SetExternalEnvironmentData(_lastRawSpectrum);
					}

					// We notify subscribed objects of the retrieval.
					// Notify subscribed objects of changes to gain level.
					if (result.Success) {
						if (Math.Abs(_status.LastGainLevelUsed - _lastRawSpectrum.GetGain(0)) > float.Epsilon) {
							_status.LastGainLevelUsed = (double)_lastRawSpectrum.GetGain(0);
							NotifyOfGainLevelChange();
						}
					}

					// We indicate position of last signal peak has changed.
					NotifyOfSignalOffsetChange();

					return result;
				}

				/// <summary>
				/// Inspects the current gain setting properties and returns an object pointer to the OSA30X gain settings object corresponding
				/// to the current channel.
				/// 
				/// These settings can then be manually changed either using methods of the object or its properties, or from within any of the
				/// methods of this channel that are supposed to accept device gain settings object.
				/// </summary>
				public override ChannelGain Gain {
					get {
						// Builds a new gain object on each access; it reads and writes the device
						// live, so holding one is cheap but holds no snapshot.
						return new ChannelGainOSA30X(_channelInterface, new FTSDetectorSettings((int)(_channelInterface.IndexOfSpectrometer), (int)(_channelInterface.IndexOfChannel)));
					}
				}

				/// <summary>
				/// Gets the most recent signal offset length for this channel.
				/// </summary>
				public override ChannelSignalOffset SignalOffset {
					get {
						// A new offset object is built on each access rather than returning the
						// cached _signalOffset.
						return new OSA30XSignalOffset(_channelInterface);
					}

				}

				/// <summary>
				/// Gets whether or not the last spectrum acquired from this channel was automatically deemed broadband.
				/// </summary>
				public override bool IsLastSpectrumBroadband {
					get {
						return _channelInterface.IsLastSpectrumBroadband();
					}
				}

				/// <summary>
				/// Gets whether or not the last spectrum acquired from this channel was automatically deemed
				/// monochromatic.
				/// </summary>
				public override bool IsLastSpectrumMonochromatic {
					get {
						return _channelInterface.IsLastSpectrumMonochromatic();
					}
				}

				/// <summary>
				/// Destroys the object, deleting all allocated memory, etc.
				/// </summary>
				public override void Dispose() {
					Dispose(true);
					GC.SuppressFinalize(this);
				}

				/// <summary>
				/// Finalizer which calls the Dispose operation with appropriate arguments to give resource freeing support.
				/// </summary>
				~OSA300Channel() {
					Dispose(false);
				}

				/// <summary>
				/// Virtual method which different derived classes can override to provide controlled, custom disposal semantics.
				/// 
				/// The method is to be called by either a "real" Dispose implementation or the destructor.
				/// </summary>
				protected override void Dispose(bool disposing) {
					if (_isDisposed) {
						return;
					}

					// Managed buffers are released only on an explicit Dispose; the finalizer path
					// skips them.
					if (disposing) {
						// we can interact with managed members
						if (_lastInterferogram != null) {
							// This also disposes the base-class interferogram and spectrum
							// buffers.
							_lastInterferogram.Dispose();
							_lastInterferogram = null;
						}
						if (_lastSpectrum != null) {
							_lastSpectrum.Dispose();
							_lastSpectrum = null;
						}
						if (_lastRawInterferogram != null) {
							_lastRawInterferogram.Dispose();
							_lastRawInterferogram = null;
						}
						if (_lastOscilloscopeSampling != null) {
							_lastOscilloscopeSampling.Dispose();
							_lastOscilloscopeSampling = null;
						}
						if (_lastRawSpectrum != null) {
							_lastRawSpectrum.Dispose();
							_lastRawSpectrum = null;
						}
					}
					// we can only interact with unmanaged members

					_isDisposed = true;
				}

				/// <summary>
				/// Returns true if the attenuator is available on the OSA30X device.
				/// </summary>
				public bool IsAttenuatorAvailable() {
					// Bit 0 of the status reports availability, bit 1 reports on and bit 2 reports
					// automatic; each getter reads the device afresh.
					return ((_channelInterface.ReadAttenuatorStatus() & 0b1) == 1);
				}

				/// <summary>
				/// Sets the attenuator on or off for the OSA30X device.
				/// 
				/// Not valid to set both on and off simultaneously; the value passed is the value set.
				/// </summary>
				public bool IsAttenuatorOn {
					get {
						return ((_channelInterface.ReadAttenuatorStatus() & 0b10) == 0b10);
					}
					set {
						// Each setter rereads the other bit first so that only one flag changes;
						// the two writes are not atomic.
						SetAttenuatorStatus(IsAttenuatorAutomatic, value);
					}
				}

				/// <summary>
				/// Sets the attenuator into automatic mode.
				/// 
				/// If inverted, this would be manual mode, and the value that is written to while
				/// in manual mode is provided by isAttenuatorOn.
				/// </summary>
				public bool IsAttenuatorAutomatic {
					get {
						return ((_channelInterface.ReadAttenuatorStatus() & 0b100) == 0b100);
					}
					set {
						SetAttenuatorStatus(value, IsAttenuatorOn);
					}
				}

				/// <summary>
				/// Provides the zero delay peak's position using the raw interferogram.
				/// 
				/// Can be used to determine whether a raw interferogram is saturated or not.
				/// (Saturation requires that the zero delay peak signal exceeds 7,500 counts.)
				/// </summary>
				public override uint LastMeasurementSignalOffset => _channelInterface.GetLastRawInterferogramSignalOffset();

				/// <summary>
				/// Provides the acquisition time at which the most recently acquired raw interferogram
				/// has the largest peak-to-peak signal measurement.
				/// </summary>
				public override double LastMeasurementMaxPeakToPeakPosition => _channelInterface.GetLastRawInterferogramMaxPeakToPeakPosition();

				/// <summary>
				/// Provides the maximum peak-to-peak signal measurement of the most recently acquired raw interferogram.
				/// </summary>
				public override double LastMeasurementMaxPeakToPeakSignal_counts => _channelInterface.GetLastRawInterferogramMaxPeakToPeakSignal();

				/// <summary>
				/// Determines whether the raw interferogram was saturated at its zero delay peak.
				/// 
				/// Saturation requires that the zero delay peak signal exceeds 7,500 counts.
				/// </summary>
				public override bool IsLastMeasurementSaturated => _channelInterface.IsLastRawInterferogramSaturated();

				/// <summary>
				/// Returns whether or not the interferogram measurement triggered a non-linearity alert or not.
				/// </summary>
				public override bool IsLastMeasurementNonLinear => _channelInterface.IsLastRawInterferogramNonLinear();

				/// <summary>
				/// Returns the gain level used to sample the most recent raw interferogram.
				/// </summary>
				public override double LastMeasurementGainLevel => _channelInterface.GetLastRawInterferogramGainLevel();

				/// <summary>
				/// Returns the gain index used to sample the most recent raw interferogram.
				/// </summary>
				public override double LastMeasurementGainIndex => _channelInterface.GetLastRawInterferogramGainIndex();

				/// <summary>
				/// Retrieves the contrast of the last raw interferogram sampled.
				/// 
				/// Contrast is the peak-to-peak signal reading from the interferogram.
				/// </summary>
				public double LastMeasurementContrast => _channelInterface.GetLastRawInterferogramContrast();

				/// <summary>
				/// Sets the status of the attenuator.  By design, when auto is set to true, off must be set to false.
				/// This property should never return false in normal operation; if it does, then auto is false for a
				/// good reason.
				/// </summary>
				/// <param name="isAuto">Whether or not the attenuator auto mode is turned on.</param>
				/// <param name="isOn">Whether or not the attenuator is turned on or off.</param>
				public bool SetAttenuatorStatus(bool isAuto, bool isOn) {
					if (IsAttenuatorAvailable()) {
						// Packs the status as auto<<2 | on<<1 | 1, with bit 0 always set. For
						// example, auto on and switch off gives 0b101 = 5.
						uint attenValue = (Convert.ToUInt32(isAuto) << 2) | (Convert.ToUInt32(isOn) << 1) | 0b1;
						// The device call signals failure with -1; any other return value counts
						// as success.
						return (_channelInterface.SetAttenuatorOnAndOff((byte)attenValue) != -1);
					} else {
						// When no attenuator is available, nothing is written and false is
						// returned.
						return false;
					}
				}
			}
		}
	}
}
