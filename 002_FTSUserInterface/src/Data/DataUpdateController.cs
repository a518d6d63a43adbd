/*
 * Connects spectrometer devices to the GUI. Whenever the device manager reports a changed device
 * list, it detaches from the previously tracked devices and subscribes to the data and error
 * events of each current one, picking handlers by the acquisition interfaces each device
 * implements. Each incoming measurement is stored through the data collection under a view kind. A
 * positive returned ID may mark the device as in use for auto power-down, and a matching update
 * event then hands device and ID to listeners. A UI timer paces spectrum handling by setting a
 * flag that the spectrum handler waits on and then clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using System.Windows.Forms;



namespace FTSUserInterface.Data
{
	/// <summary>
	///     controlls the updates necessary to update the frontend's GUI.
	///		It receives new data from the spectrometer and loads
	///		them into the SpectrumData struct,
	///		which is handed over to the graph classes.
	/// </summary>
	public class DataUpdateController : IDataUpdateController
	{
		#region Private member variables

		IDeviceManager _deviceManager;
		IDataCollection _dataCollection;
		SoftwareSettings _settings;
		AutoPowerDownDeviceDataListener _deviceUpdate;
		/// <summary>
		/// Devices currently subscribed to; null until the first device list change, and exactly
		/// the set the deregistration loop walks.
		/// </summary>
		System.Collections.Generic.HashSet<ISpectrumDevice> _registeredDevices;
		System.Windows.Forms.Timer _updateTimer;
		/// <summary>
		/// Set by every timer tick and cleared after a spectrum is handled; OnAcquiredSpectrum
		/// reads it to decide whether to wait.
		/// </summary>
		bool _updateAllowed = false;

		#endregion

		#region Public events

		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check even
		/// when no listener is attached.
		/// </summary>
		public event EventHandler<DataUpdateEventArgs> InterferogramsUpdated = (a, b) => { };

		public event EventHandler<DataUpdateEventArgs> OscilloscopeSamplingsUpdated = (a, b) => { };

		public event EventHandler<DataUpdateEventArgs> RawInterferogramsUpdated = (a, b) => { };

		public event EventHandler<DataUpdateEventArgs> RawSpectraUpdated = (a, b) => { };

		public event EventHandler<DataUpdateEventArgs> SpectraUpdated = (a, b) => { };

		public event EventHandler<DeviceExceptionEventArgs> FatalAcquisitionError = (a, b) => { };

		public event EventHandler<DeviceExceptionEventArgs> TemporaryAcquisitionError = (a, b) => { };

		#endregion

		#region Constructors

		public DataUpdateController( IDeviceManager deviceManager, IDataCollection data, SoftwareSettings softwareSettings )
		{
			if( data == null )
			{
				throw new ArgumentNullException( "data", "The data collection must not be null." );
			}
			if( deviceManager == null )
			{
				throw new ArgumentNullException( "deviceManager", "The device manager must not be null." );
			}
			if( softwareSettings == null )
			{
				throw new ArgumentNullException( "softwareSettings", "The settings must not be null." );
			}

			_dataCollection = data;
			_deviceManager = deviceManager;
			_settings = softwareSettings;

			_deviceUpdate = new AutoPowerDownDeviceDataListener();

			// A Windows Forms timer raises Tick on the creating thread through its message loop,
			// so the 1 ms interval is only a request; each tick just reopens the spectrum gate.
			_updateTimer = new Timer();
			_updateTimer.Interval = 1;
			_updateTimer.Tick += (UpdateTimer_Tick);

			_updateTimer.Enabled = true;
			// Nothing is subscribed at construction; device events are attached only once the
			// manager reports a list change.
			_deviceManager.OnDeviceListChanged += OnDeviceListChanged;
		}

		#endregion Constructors

		#region Event handling

		void UpdateTimer_Tick( object sender, EventArgs e )
		{
			_updateAllowed = true;
		}

		void OnDeviceListChanged( object sender, EventArgs e )
		{
			// Old subscriptions must be removed before the set is replaced, otherwise devices
			// still in the list would get a second handler and report each measurement twice.
			DeregisterForAllPreviousDeviceEvents();

			_registeredDevices = new HashSet<ISpectrumDevice>();
			foreach( var device in _deviceManager.ListAll<ISpectrumDevice>() )
			{
				RegisterForDataUpdateEvents( device );
				RegisterForAcquisitionErrorEvents( device );
				_registeredDevices.Add( device );
			}
		}

		void DeregisterForAllPreviousDeviceEvents()
		{
			// Returns early on the first call, when no set exists yet.
			if( _registeredDevices == null || _registeredDevices.Count == 0 )
			{
				return;
			}

			foreach( var device in _registeredDevices )
			{
				DeregisterForDataUpdateEvents( device );
				DeregisterForAcquisitionErrorEvents( device );
			}
			_registeredDevices.Clear();
		}

		/// <summary>
		/// Choose the right update function for the device
		/// </summary>
		/// <param name="spectrumDevice"></param>
		void RegisterForDataUpdateEvents( ISpectrumDevice spectrumDevice )
		{
			//If the device is a multi channel device we register for raw measurements
			var multiChannelDevice = spectrumDevice as IMultipleChannelRawInterferogramAcquiringDevice;

			// Multi-channel devices also get the raw interferogram, raw spectrum and oscilloscope
			// handlers; this branch does not return, so such a device can still match the
			// interfaces below.
			if( multiChannelDevice != null )
			{
				multiChannelDevice.OnRetrievedOscilloscopeSampling += OnAcquiredOscilloscopeSampling;
				multiChannelDevice.OnRetrievedRawInterferogram += OnAcquiredRawInterferogram;
				multiChannelDevice.OnRetrievedRawSpectrum += OnAcquiredRawSpectrum;
			}

			//If the device is acquiring interferograms we register for interferogram and spectrum updates
			var interferogramDevice = spectrumDevice as IInterferogramAcquisitionDevice;
			if( interferogramDevice != null )
			{
				interferogramDevice.OnRetrievedSpectrum += OnAcquiredSpectrum;
				interferogramDevice.OnRetrievedInterferogram += OnAcquiredInterferogram;
				// The return means a device matching the interferogram interface is never also
				// subscribed through the spectrum-only branch.
				return;
			}

			var spectrumDev = spectrumDevice as ISpectrumAcquisitionDevice;
			if( spectrumDev != null )
			{
				spectrumDev.OnRetrievedSpectrum += OnAcquiredSpectrum;
				return;
			}
		}

		/// <summary>
		/// Choose the right update function for the device
		/// </summary>
		/// <param name="spectrumDevice"></param>
		void DeregisterForDataUpdateEvents( ISpectrumDevice spectrumDevice )
		{
			// Mirrors RegisterForDataUpdateEvents branch for branch so each removal undoes exactly
			// the handler that was added; a change to one method needs the same change here.
			var multiChannelDevice = spectrumDevice as IMultipleChannelRawInterferogramAcquiringDevice;
			if( multiChannelDevice != null )
			{
				multiChannelDevice.OnRetrievedOscilloscopeSampling -= OnAcquiredOscilloscopeSampling;
				multiChannelDevice.OnRetrievedRawInterferogram -= OnAcquiredRawInterferogram;
				multiChannelDevice.OnRetrievedRawSpectrum -= OnAcquiredRawSpectrum;
			}

			var interferogramDevice = spectrumDevice as IInterferogramAcquisitionDevice;
			if( interferogramDevice != null )
			{
				interferogramDevice.OnRetrievedSpectrum -= OnAcquiredSpectrum;
				interferogramDevice.OnRetrievedInterferogram -= OnAcquiredInterferogram;
				return;
			}

			var spectrumDev = spectrumDevice as ISpectrumAcquisitionDevice;
			if( spectrumDev != null )
			{
				spectrumDev.OnRetrievedSpectrum -= OnAcquiredSpectrum;
				return;
			}
		}

		void RegisterForAcquisitionErrorEvents( ISpectrumDevice spectrumDevice )
		{
			// Devices that do not implement IAcquisitionDevice get no error forwarding.
			var aqDevice = spectrumDevice as IAcquisitionDevice;
			if( aqDevice != null )
			{
				aqDevice.OnTemporaryAcquisitionError += OnTemporaryAcquisitionError;
				aqDevice.OnFatalAcquisitionError += OnFatalAcquisitionError;
			}
		}

		void DeregisterForAcquisitionErrorEvents( ISpectrumDevice spectrumDevice )
		{
			var aqDevice = spectrumDevice as IAcquisitionDevice;
			if( aqDevice != null )
			{
				aqDevice.OnTemporaryAcquisitionError -= OnTemporaryAcquisitionError;
				aqDevice.OnFatalAcquisitionError -= OnFatalAcquisitionError;
			}
		}

		void OnAcquiredSpectrum( object sender, NewMeasurementEventArgs args )
		{
			var device = sender as ISpectrumDevice;

			// Waits up to ten 1 ms sleeps for a timer tick to set the flag, then proceeds either
			// way; e.g. a spectrum arriving right after the flag was cleared, with no tick within
			// about 10 ms, is still stored after that delay.
			for (int i = 0; i < 10; ++i)
            {
				if (_updateAllowed)
                {
					break;
                }
				System.Threading.Thread.Sleep(1);
            }
			// The wait comes before this check, so a sender that is not an ISpectrumDevice is
			// still delayed and then dropped without the log entry the other handlers write.
			if (device == null)
			{
				return;
			}

			try
			{
				uint internalMeasurementID = _dataCollection.OnNewMeasurement( device, args.ChannelIndex, DisplayView.Spectrum );
				// Only a positive ID counts as data use for auto power-down; spectra notify
				// regardless of IgnoreInterferogramTraceUpdateForPowerDown, and the event fires
				// even when the ID is zero.
				if( internalMeasurementID > 0 )
				{
					_deviceUpdate.NotifyAutoPowerDownDeviceOfDataUse( device, true );
				}
				// Unlike the other update events, this one also passes the channel index along.
				SpectraUpdated( this, new DataUpdateEventArgs( device, internalMeasurementID, args.ChannelIndex ) );
			}
			catch( ArgumentException e )
			{
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "An argument exception happened while updating the spectrum from spectrometer: " + device.GetSerial()
					+ ". Exception was: " + e
					+ ". Stack Trace: " + e.StackTrace );
				// Returning here skips clearing the flag, so the spectrum after a failed one is
				// not delayed.
				return;
			}
			// Clearing the flag makes the next spectrum wait for another timer tick.
			_updateAllowed = false;
		}

		void OnAcquiredInterferogram( object sender, NewMeasurementEventArgs args )
		{
			//We need _some_ device that uses our dataUpdateController
			//therefore it doesn't work with single channel devices, which are not interferogram devices
			var device = sender as ISpectrumDevice;
			if( device == null )
			{
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "Data Update Controller updated with a device which is not an ISpectrumDevice." );
				return;
			}

			try
			{
				uint internalMeasurementID = _dataCollection.OnNewMeasurement( device, args.ChannelIndex, DisplayView.Interferogram );
				// For the interferogram, raw and oscilloscope views, the settings flag can stop
				// these traces from counting as use for auto power-down.
				if( internalMeasurementID > 0 && !_settings.IgnoreInterferogramTraceUpdateForPowerDown )
				{
					_deviceUpdate.NotifyAutoPowerDownDeviceOfDataUse( device, true );
				}
				
				InterferogramsUpdated( this, new DataUpdateEventArgs( device, internalMeasurementID ) );
			}
			catch( ArgumentException e )
			{
				// Only ArgumentException is caught and logged with the device serial; other
				// exceptions propagate to whatever raised the device event.
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "An argument exception happened while updating the interferogram from spectrometer: " + device.GetSerial()
					+ ". Exception was: " + e
					+ ". Stack Trace: " + e.StackTrace );
			}
		}

		void OnAcquiredRawInterferogram( object sender, NewMeasurementEventArgs args )
		{
			var device = sender as ISpectrumDevice;
			if( device == null )
			{
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "Data Update Controller updated with a device which is not an ISpectrumDevice." );
				return;
			}

			try
			{
				// Same store, notify and raise sequence as the interferogram handler, only under a
				// different view kind and event.
				uint internalMeasurementID = _dataCollection.OnNewMeasurement( device, args.ChannelIndex, DisplayView.RawInterferogram );
				if( internalMeasurementID> 0 && !_settings.IgnoreInterferogramTraceUpdateForPowerDown )
				{
					_deviceUpdate.NotifyAutoPowerDownDeviceOfDataUse( device, true );
				}
				RawInterferogramsUpdated( this, new DataUpdateEventArgs( device, internalMeasurementID ) );
			}
			catch( ArgumentException e )
			{
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "An argument exception happened while updating the raw interferogram from spectrometer: " + device.GetSerial()
					+ ". Exception was: " + e
					+ ". Stack Trace: " + e.StackTrace );
			}
		}

		void OnAcquiredOscilloscopeSampling( object sender, NewMeasurementEventArgs args )
		{
			var device = sender as ISpectrumDevice;
			if( device == null )
			{
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "Data Update Controller updated with a device which is not an ISpectrumDevice." );
				return;
			}

			try
			{
				uint internalMeasurementID = _dataCollection.OnNewMeasurement( device, args.ChannelIndex, DisplayView.OscilloscopeSampling );
				if( internalMeasurementID > 0 &&! _settings.IgnoreInterferogramTraceUpdateForPowerDown )
				{
					_deviceUpdate.NotifyAutoPowerDownDeviceOfDataUse( device, true );
				}

				OscilloscopeSamplingsUpdated( this, new DataUpdateEventArgs( device, internalMeasurementID ) );
			}
			catch( ArgumentException e )
			{
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "An argument exception happened while updating the oscilloscope trace from spectrometer: " + device.GetSerial()
					+ ". Exception was: " + e
					+ ". Stack Trace: " + e.StackTrace );
			}
		}

		void OnAcquiredRawSpectrum( object sender, NewMeasurementEventArgs args )
		{
			var device = sender as ISpectrumDevice;
			if( device == null )
			{
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "Data Update Controller updated with a device which is not an ISpectrumDevice." );
				return;
			}

			try
			{
				uint internalMeasurementID = _dataCollection.OnNewMeasurement( device, args.ChannelIndex, DisplayView.RawSpectrum );
				if( internalMeasurementID> 0 && !_settings.IgnoreInterferogramTraceUpdateForPowerDown )
				{
					_deviceUpdate.NotifyAutoPowerDownDeviceOfDataUse( device, true );
				}

				RawSpectraUpdated( this, new DataUpdateEventArgs( device, internalMeasurementID ) );
			}
			catch( ArgumentException e )
			{
				TraceLogGUI.AddTrace( TraceLogLevel.Warning, "An argument exception happened while updating the raw spectrum from spectrometer: " + device.GetSerial()
					+ ". Exception was: " + e
					+ ". Stack Trace: " + e.StackTrace );
			}
		}

		void OnTemporaryAcquisitionError( object sender, DeviceExceptionEventArgs args )
		{
			// Forwards with the original sender rather than this controller, so listeners can tell
			// which device failed.
			TemporaryAcquisitionError( sender, args );
		}

		void OnFatalAcquisitionError( object sender, DeviceExceptionEventArgs args )
		{
			FatalAcquisitionError( sender, args );
		}

		#endregion
	}
}
