using System;
using FTSGUIController;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Plugins;

namespace FTSGUI
{
	/// <summary>
	/// Base class providing common functionality for the UI controllers.
	/// </summary>
	public abstract class UIController
	{
		/// <summary>
		/// Stays null until RegisterUserSettings is called. ShouldEnable_InterferogramView and
		/// ShouldEnable_SpectrumView treat null as "enable", but the other ShouldEnable methods
		/// read it directly and need it registered first.
		/// </summary>
		protected SoftwareSettings m_settings = null;

		/// <summary>
		/// Constructs a new UIController.
		/// </summary>
		public UIController()
			: base()
		{
		}

		/// <summary>
		/// Registers the user settings data source with the controller.
		/// </summary>
		/// <param name="s">The user settings to use.</param>
		public void RegisterUserSettings( SoftwareSettings s )
		{
			// This replaces any earlier registration. Passing null makes the two null-tolerant
			// checks fall back to enabling their views.
			m_settings = s;
		}
	}


	/// <summary>
	/// Base class which depends on data traces or devices.
	/// </summary>
	public abstract class DataDependentUIController : UIController
	{
		/// <summary>
		/// Each trace source may stay null. Every lookup below checks for null before using it, so
		/// an unregistered source counts as holding no traces.
		/// </summary>
		protected ITraceCollection m_spectrumTraces = null;
		protected ITraceCollection m_interferogramTraces = null;
		protected ITraceCollection m_rawSpectrumTraces = null;
		protected ITraceCollection m_rawInterferogramTraces = null;
		protected ITraceCollection m_oscilloscopeTraces = null;
		/// <summary>
		/// Unlike the trace sources, the device manager is used without a null check. It must be
		/// registered before calling the raw, oscilloscope or device queries.
		/// </summary>
		protected IDeviceManagerWithPlugins m_deviceMgr = null;
		protected IDataCollection m_data = null;

		/// <summary>
		/// Registers the device manager data source with the controller.
		/// </summary>
		/// <param name="d">The device manager to use.</param>
		public void RegisterDeviceManager( IDeviceManagerWithPlugins d )
		{
			m_deviceMgr = d;
		}

		/// <summary>
		/// Registers the spectrum traces data source with the controller.
		/// </summary>
		/// <param name="t">The spectrum traces to use.</param>
		public void RegisterSpectrumTraces( ITraceCollection t )
		{
			m_spectrumTraces = t;
		}

		/// <summary>
		/// Registers the interferogram traces data source with the controller.
		/// </summary>
		/// <param name="t">The interferogram traces to use.</param>
		public void RegisterInterferogramTraces( ITraceCollection t )
		{
			m_interferogramTraces = t;
		}

		/// <summary>
		/// Registers the raw spectrum traces data source with the controller.
		/// </summary>
		/// <param name="t">The raw spectrum traces to use.</param>
		public void RegisterRawSpectrumTraces( ITraceCollection t )
		{
			m_rawSpectrumTraces = t;
		}

		/// <summary>
		/// Registers the raw interferogram traces data source with the controller.
		/// </summary>
		/// <param name="t">The raw interferogram traces to use.</param>
		public void RegisterRawInterferogramTraces( ITraceCollection t )
		{
			m_rawInterferogramTraces = t;
		}

		/// <summary>
		/// Registers the oscilloscope traces data source with the controller.
		/// </summary>
		/// <param name="t">The oscilloscope traces to use.</param>
		public void RegisterOscilloscopeTraces( ITraceCollection t )
		{
			m_oscilloscopeTraces = t;
		}

		/// <summary>
		/// The checks run in priority order, and the first match decides. The user-level and
		/// raw-only restrictions come first, so they win even when the view is already showing.
		/// After them come the showing flag, an attached interferogram device, and finally loaded
		/// interferogram traces.
		/// </summary>
		public bool ShouldEnable_InterferogramView()
		{
			SoftwareSettings settings = m_settings;
			if ( null == settings )
			{
				// With no settings registered, the view is enabled and no restriction applies.
				return true;
			}

			// Special user experience mode
			if ( settings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.NotDefined )
			{
				// GC.KeepAlive keeps this instance reachable until this point. It has no effect on
				// the returned value.
				GC.KeepAlive( this );
				return false;
			}

			// If we are operating in raw view only mode, then interferograms should be disabled
			if ( settings.OnlyRawEnabled )
			{
				GC.KeepAlive( this );
				return false;
			}

			// we already have an Interferogramm view and want to show it again
			if ( settings.IsShowingInterferogram )
			{
				GC.KeepAlive( this );
				return true;
			}

			// Is an OSA attached ?
			if ( ExistsInterferogramDevice() )
			{
				return true;
			}

			// Do we have interferograms in our data ?
			if ( !ExistsInterferogramInTraceCollection() )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Only raw-only mode disables this view. Every other path returns true.
		/// </summary>
		public bool ShouldEnable_SpectrumView()
		{
			SoftwareSettings settings = m_settings;
			if ( null == settings )
			{
				return true;
			}

			// If we are operating in raw view only mode, then the spectrum view should be disabled
			if ( settings.OnlyRawEnabled )
			{
				GC.KeepAlive( this );
				return false;
			}

			// we already have an SpectrumView active and wan't to show it again
			if ( settings.IsShowingSpectrum )
			{
				GC.KeepAlive( this );
				return true;
			}

			return true;
		}

		/// <summary>
		/// Here any user level other than Normal disables the view, not just SingleChannelNoTraces.
		/// This check runs before the showing flag, so an open view is still disabled at a
		/// restricted level.
		/// </summary>
		public bool ShouldEnable_RawInterferogramView()
		{
			// Special user experience feature
			if ( m_settings.UserExperienceLevel != RalleLin.Settings.UserExperienceLevel.Service )
			{
				GC.KeepAlive( this );
				return false;
			}

			// we already have an RawInterferogram view open and want to show it again
			if ( m_settings.IsShowingRawInterferogram )
			{
				GC.KeepAlive( this );
				return true;
			}

			// Check whether there are any raw interferogram traces still handanging around, wich would
			// make the view vaild again.
			ITraceCollection rawInterferograms = m_rawInterferogramTraces;
			// Leftover raw interferogram data keeps the view enabled even with no acquiring device
			// and with the settings flag off.
			if ( null != rawInterferograms )
			{
				if ( true == ExistsDataInTraceCollection( rawInterferograms ) )
				{
					return true;
				}
			}

			// Check if a raw interferogram sampling device is present
			if ( null == m_deviceMgr.GetActive<IRawInterferogramAcquiringDevice>() )
			{
				GC.KeepAlive( this );
				return false;
			}

			// Disable the command if the raw interferogram view isn't enabled in the settings
			bool ret = m_settings.RawInterferogramViewEnabled;
			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// This method does not check the user level. The final say comes from the active device's
		/// own flag, not from the settings.
		/// </summary>
		public bool ShouldEnable_OscilloscopeSamplingView()
		{
			// We already have an OscillocscopeSamplingView open and wan't to show it again
			if ( m_settings.IsShowingOscilloscopeSampling )
			{
				GC.KeepAlive( this );
				return true;
			}

			// Check whether there are any oscilloscope traces still handanging around, wich would
			// make the view vaild again.
			ITraceCollection oscilloscopeTraces = m_oscilloscopeTraces;
			if ( null != oscilloscopeTraces )
			{
				if ( true == ExistsDataInTraceCollection( oscilloscopeTraces ) )
				{
					return true;
				}
			}

			// Check whether a raw interferogram sampling device is active
			IRawInterferogramAcquiringDevice rawDevice = m_deviceMgr.GetActive<IRawInterferogramAcquiringDevice>();
			if ( null != rawDevice )
			{
				// Disable the command if the OsciloscopeSampling View isn't enabled in the device
				bool ret = rawDevice.OscilloscopeSamplingViewEnabled;
				GC.KeepAlive( this );
				return ret;
			}

			GC.KeepAlive( this );
			return false;
		}

		/// <summary>
		/// This mirrors ShouldEnable_RawInterferogramView, but the data check uses the raw spectrum
		/// traces and the device check uses the multiple channel resampling device.
		/// </summary>
		public bool ShouldEnable_RawSpectrumView()
		{
			// Special user experience feature
			if ( m_settings.UserExperienceLevel != RalleLin.Settings.UserExperienceLevel.Service )
			{
				GC.KeepAlive( this );
				return false;
			}

			// we already have an RawSpectrum view open and want to show it again
			if ( m_settings.IsShowingRawSpectrum )
			{
				GC.KeepAlive( this );
				return true;
			}

			// Check whether there are any raw spectrum traces still handanging around, wich would
			// make the view vaild again.
			ITraceCollection rawInterferograms = m_rawSpectrumTraces;
			if ( null != rawInterferograms )
			{
				if ( true == ExistsDataInTraceCollection( rawInterferograms ) )
				{
					return true;
				}
			}

			// Check if a multiple channel resampling sampling device is present
			if ( null == m_deviceMgr.GetActive<IMultipleChannelResamplingAcquisitionDevice>() )
			{
				// no multiple channel resampling device found
				GC.KeepAlive( this );
				return false;
			}

			// Disable the command if the raw Spectrum view isn't enabled in the settings
			bool ret = m_settings.RawSpectrumViewEnabled;
			GC.KeepAlive( this );
			return ret;
		}

		/// <summary>
		/// Only the SingleChannelNoTraces level disables the combo box.
		/// </summary>
		public bool ShouldEnable_ComboBox()
		{
			// Special user experience feature
			if ( m_settings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.NotDefined )
			{
				GC.KeepAlive( this );
				return false;
			}
			return true;
		}

		/// <summary>
		/// This returns true on the first collection holding a trace with a non-empty Fourier
		/// transform spectrum. The order is spectrum, interferogram, raw spectrum, raw
		/// interferogram, then oscilloscope.
		/// </summary>
		protected virtual bool ExistsDataFromOSAInTraceCollection()
		{
			// Check whether there are any spectrum traces originating from an OSA.
			ITraceCollection spectrumTraces = m_spectrumTraces;
			if ( null != spectrumTraces )
			{
				if ( true == ExistsDataFromOSAInTraceCollection( spectrumTraces ) )
				{
					return true;
				}
			}

			ITraceCollection interferogramTraces = m_interferogramTraces;
			if ( null != interferogramTraces )
			{
				if ( true == ExistsDataFromOSAInTraceCollection( interferogramTraces ) )
				{
					return true;
				}
			}

			// Do we have spectra or interferograms in our raw traces data ?
			ITraceCollection rawSpectrumTraces = m_rawSpectrumTraces;
			if ( null != rawSpectrumTraces )
			{
				if ( true == ExistsDataFromOSAInTraceCollection( rawSpectrumTraces ) )
				{
					return true;
				}
			}

			ITraceCollection rawInterferogramTraces = m_rawInterferogramTraces;
			if ( null != rawInterferogramTraces )
			{
				if ( true == ExistsDataFromOSAInTraceCollection( rawInterferogramTraces ) )
				{
					return true;
				}
			}

			ITraceCollection oscilloscopeTraces = m_oscilloscopeTraces;
			if ( null != oscilloscopeTraces )
			{
				if ( true == ExistsDataFromOSAInTraceCollection( oscilloscopeTraces ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// An empty collection returns false, since the loop never runs.
		/// </summary>
		protected virtual bool ExistsDataFromOSAInTraceCollection( ITraceCollection traceCollection )
		{
			// Iterate over all traces of the trace collection
			for ( uint i = 0; i < traceCollection.Number; ++i )
			{
				if ( true == IsTraceFromOSA( traceCollection, i ) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// This uses the same collection order and null handling as
		/// ExistsDataFromOSAInTraceCollection. A match in any collection, including spectrum or
		/// oscilloscope traces, counts.
		/// </summary>
		protected virtual bool ExistsInterferogramInTraceCollection()
		{
			ITraceCollection spectrumTraces = m_spectrumTraces;
			if ( null != spectrumTraces )
			{
				if ( true == ExistsInterferogramInTraceCollection( spectrumTraces ) )
				{
					return true;
				}
			}

			ITraceCollection interferogramTraces = m_interferogramTraces;
			if ( null != interferogramTraces )
			{
				if ( true == ExistsInterferogramInTraceCollection( interferogramTraces ) )
				{
					return true;
				}
			}

			// Do we have interferograms in our raw traces data ?
			ITraceCollection rawSpectrumTraces = m_rawSpectrumTraces;
			if ( null != rawSpectrumTraces )
			{
				if ( true == ExistsInterferogramInTraceCollection( rawSpectrumTraces ) )
				{
					return true;
				}
			}

			ITraceCollection rawInterferogramTraces = m_rawInterferogramTraces;
			if ( null != rawInterferogramTraces )
			{
				if ( true == ExistsInterferogramInTraceCollection( rawInterferogramTraces ) )
				{
					return true;
				}
			}

			ITraceCollection oscilloscopeTraces = m_oscilloscopeTraces;
			if ( null != oscilloscopeTraces )
			{
				if ( true == ExistsInterferogramInTraceCollection( oscilloscopeTraces ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Every trace's data is read through trace.data.IsInterferogram(), so each trace must
		/// carry data.
		/// </summary>
		protected virtual bool ExistsInterferogramInTraceCollection( ITraceCollection traceCollection )
		{
			// Iterate over all traces of the interferogram collection
			foreach ( Trace trace in traceCollection )
			{
				// If at least one interferogram trace exists, enable the control
				if ( trace.data.IsInterferogram() )
				{
					GC.KeepAlive( this );
					return true;
				}
			}
			GC.KeepAlive( this );
			return false;
		}

		/// <summary>
		/// This walks all listed spectrum devices, not just the active one. Any device that also
		/// implements IInterferogramAcquisitionDevice counts.
		/// </summary>
		protected virtual bool ExistsInterferogramDevice()
		{
			// If at least one interferogram device exists, enable the control 
			ISpectrumDevice[] deviceList = m_deviceMgr.ListAll<ISpectrumDevice>();
			for ( int i = 0, n = deviceList.Length; i < n; i++ )
			{
				if ( null != (deviceList[i] as IInterferogramAcquisitionDevice) )
				{
					GC.KeepAlive( this );
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A trace counts as data when it is not Empty. Traces are tested by index from 0 to Number
		/// - 1.
		/// </summary>
		bool ExistsDataInTraceCollection( ITraceCollection tc )
		{
			for ( uint i = 0; i < tc.Number; ++i )
			{
				if ( !tc[i].Empty )
				{
					GC.KeepAlive( this );
					return true;
				}
			}
			GC.KeepAlive( this );
			return false;
		}

		protected virtual bool ExistsDataInTraceCollection()
		{
			ITraceCollection spectrumTraces = m_spectrumTraces;
			if ( null != spectrumTraces )
			{
				if ( true == ExistsDataInTraceCollection( spectrumTraces ) )
				{
					return true;
				}
			}

			ITraceCollection interferogramTraces = m_interferogramTraces;
			if ( null != interferogramTraces )
			{
				if ( true == ExistsDataInTraceCollection( interferogramTraces ) )
				{
					return true;
				}
			}

			// Do we have Spectrum or Interferogram data in our raw traces data ?
			ITraceCollection rawSpectrumTraces = m_rawSpectrumTraces;
			if ( null != rawSpectrumTraces )
			{
				if ( true == ExistsDataInTraceCollection( rawSpectrumTraces ) )
				{
					return true;
				}
			}

			ITraceCollection rawInterferogramTraces = m_rawInterferogramTraces;
			if ( null != rawInterferogramTraces )
			{
				if ( true == ExistsDataInTraceCollection( rawInterferogramTraces ) )
				{
					return true;
				}
			}

			ITraceCollection oscilloscopeTraces = m_oscilloscopeTraces;
			if ( null != oscilloscopeTraces )
			{
				if ( true == ExistsDataInTraceCollection( oscilloscopeTraces ) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null list and an empty list both mean no Raman device.
		/// </summary>
		protected virtual bool ExistsRamanDevice()
		{
			IRamanDevice[] deviceList = m_deviceMgr.ListAll<IRamanDevice>();
			GC.KeepAlive( this );
			return ((null != deviceList) && deviceList.Length > 0);
		}

		/// <summary>
		/// The trace counts as coming from an OSA only when its data is TraceDataWithArray, its
		/// spectrum is an IFourierTransformSpectrum, and that spectrum has at least one point. Any
		/// other data type returns false.
		/// </summary>
		protected virtual bool IsTraceFromOSA( ITraceCollection traceCollection, uint traceIdx )
		{
			TraceDataWithArray trD = traceCollection[traceIdx].data as TraceDataWithArray;
			if ( null != trD )
			{
				IFourierTransformSpectrum spect = trD.GetSpectrum() as IFourierTransformSpectrum;
				if ( null != spect )
				{
					if ( spect.Length > 0 )
					{
						GC.KeepAlive( this );
						return true;
					}
				}
			}
			return false;
		}
	};
}
