/*
 * Answers read-only questions from the user interface about devices, acquired data and display
 * settings, by combining a device manager, a data collection and the software settings. The
 * Register methods must be called before the queries, because the queries read the stored
 * references without checking them. The one exception is that the ShouldEnable_ checks treat
 * missing settings as enabled. RegisterData also looks up the trace collection for each display
 * view once and caches it, so the trace getters hand back those cached collections. The
 * Exists…InTraceCollection checks instead query the data collection again on every call.
 */
using System;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Plugins;
using RalleLin.Settings;
using FTSUserInterface.Services;
using RalleLin.Data;
using RalleLin;
using FTSUserInterface.Services;


namespace FTSGUIController
{
    /// <summary>
    /// Implements ISoftwareStateManager with virtual members, so a subclass can replace any single
    /// query. Most methods call GC.KeepAlive(this) just before returning, which keeps this instance
    /// reachable up to that point and does not affect the returned value.
    /// </summary>
    public class SoftwareState : FTSUserInterface.Services.ISoftwareStateManager
    {
        /// <summary>
        /// Set by RegisterDeviceManager; every device query, such as GetActive or ListAll, reads it
        /// without a null check.
        /// </summary>
        private IDeviceManagerWithPlugins m_deviceManager;
        private IDataCollection m_data;
        private SoftwareSettings m_settings;
        private IDisplay m_display;
        /// <summary>
        /// The five collections below are filled only by RegisterData. Until then they are null,
        /// and GetActiveTraceCollection returns null for a valid view.
        /// </summary>
        private ITraceCollection m_spectrumTraces;
        private ITraceCollection m_interferogramTraces;
        private ITraceCollection m_rawInterferogramTraces;
        private ITraceCollection m_rawSpectrumTraces;
        private ITraceCollection m_oscilloscopeSamplingTraces;

        public SoftwareState() { }

        /// <summary>
        /// Calling this again replaces the data source and refreshes all five cached view
        /// collections, so the collections stay tied to the current data collection.
        /// </summary>
        public virtual void RegisterData(IDataCollection dataCollection)
        {
            m_data = dataCollection;
            m_spectrumTraces = m_data.GetTracesInView(DisplayView.Spectrum);
            m_interferogramTraces = m_data.GetTracesInView(DisplayView.Interferogram);
            m_rawInterferogramTraces = m_data.GetTracesInView(DisplayView.RawInterferogram);
            m_rawSpectrumTraces = m_data.GetTracesInView(DisplayView.RawSpectrum);
            m_oscilloscopeSamplingTraces = m_data.GetTracesInView(DisplayView.OscilloscopeSampling);
            GC.KeepAlive(this);
        }

        public virtual void RegisterDeviceManager(IDeviceManagerWithPlugins dev)
        {
            m_deviceManager = dev;
        }

        public virtual void RegisterSettings(SoftwareSettings s)
        {
            m_settings = s;
        }

        public virtual void RegisterDisplay(IDisplay d)
        {
            m_display = d;
        }

        /// <summary>
        /// Returns whatever the device manager reports as active, and may return null if it reports
        /// none.
        /// </summary>
        public virtual ISpectrumDevice GetActiveISpectrumDevice()
        {
            ISpectrumDevice result = m_deviceManager.GetActive<ISpectrumDevice>();
            GC.KeepAlive(this);
            return result;
        }

        public virtual IAcquisitionDevice GetActiveIAcquisitionDevice()
        {
            IAcquisitionDevice result = m_deviceManager.GetActive<IAcquisitionDevice>();
            GC.KeepAlive(this);
            return result;
        }

        public virtual ISpectrumDevicePlugin GetSpectrumDevicePlugin(string seriesIdentifier)
        {
            ISpectrumDevicePlugin result = m_deviceManager.GetSpectrumPluginForIdentifier(seriesIdentifier);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns Series.UnknownSeries for a null device or one that is not an OSA.
        /// </summary>
        public virtual Series GetOSADeviceSerie(ISpectrumDevice device)
        {
            if (null == (device as RalleLin.OSA))
            {
                return Series.UnknownSeries;
            }
            Series result = (device as RalleLin.OSA).DeviceSerie;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Returns a device's IsVirtual flag only for RalleLin.OSA instances. A null device or a
        /// device of any other type gives false.
        /// </summary>
        public virtual bool IsVirtualOSADevice(ISpectrumDevice device)
        {
            if (null != (device as RalleLin.OSA))
            {
                bool result = (device as RalleLin.OSA).IsVirtual;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// The active device may be null, which IsBusyDevice answers with false.
        /// </summary>
        public virtual bool IsActiveDeviceBusy()
        {
            bool result = IsBusyDevice(m_deviceManager.GetActive<ISpectrumDevice>());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Stops at the first busy device. With no attached spectrum devices the loop does nothing
        /// and the result is false.
        /// </summary>
        public virtual bool IsAnyDeviceBusy()
        {
            foreach (var device in m_deviceManager.ListAll<ISpectrumDevice>())
            {
                if (IsBusyDevice(device))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts collected spectra for a device. A null device gives 0.
        /// </summary>
        public virtual int NumberOfCollectedSpectraFromDevice(ISpectrumDevice device)
        {
            if (null == device)
            {
                return 0;
            }
            var osaDevice = device as IMultipleChannelSpectrumDevice;
            // A device that is not multi-channel is counted on channel 0 only.
            if (osaDevice == null)
            {
                var result = (int)m_data.NumberOfCollectedSpectra(device, 0);
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                // A multi-channel device sums the counts for each of its OSAChannels by
                // ChannelIndex. For example, channels holding 3 and 5 spectra give 8.
                int numberOfCollectedScans = 0;
                foreach (var chn in osaDevice.OSAChannels)
                {
                    numberOfCollectedScans += (int)m_data.NumberOfCollectedSpectra(device, chn.ChannelIndex);
                }
                GC.KeepAlive(this);
                return numberOfCollectedScans;
            }
        }

        /// <summary>
        /// A null device gives false before the data collection is consulted.
        /// </summary>
        public virtual bool IsEnabledBackgroundCorrection(ISpectrumDevice device)
        {
            if (null == device)
            {
                return false;
            }
            bool result = m_data.IsEnabledBackgroundCorrection(device);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Alignment mode exists only on oscilloscope-sampling acquisition devices. A null device
        /// or any other device gives false.
        /// </summary>
        public virtual bool IsEnabledAlign(ISpectrumDevice device)
        {
            var oscope = device as RalleLin.Devices.IOscilloscopeSamplingAcquisitionDevice;
            if (oscope != null)
            {
                bool result = oscope.IsAlignmentModeOn();
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Unlike the other Exists checks this method is not virtual. It ignores virtual
        /// interferogram devices and returns true only when at least one real one is attached.
        /// </summary>
        public bool ExistsNonVirtualInterferogramDevice()
        {
            foreach (var device in m_deviceManager.ListAll<ISpectrumDevice>())
            {
                var interferogramDevice = device as RalleLin.Devices.IInterferogramAcquisitionDevice;
                if (null != interferogramDevice && !interferogramDevice.IsVirtual)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        public virtual bool ExistsInterferogramDevice()
        {
            foreach (var device in m_deviceManager.ListAll<ISpectrumDevice>())
            {
                if (null != (device as RalleLin.Devices.IInterferogramAcquisitionDevice))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests for the multi-channel resampling interface. ShouldEnable_RawSpectrumView relies on
        /// this same test as well as ShouldEnable_RawInterferogramView.
        /// </summary>
        public virtual bool ExistsRawInterferogramDevice()
        {
            foreach (var device in m_deviceManager.ListAll<ISpectrumDevice>())
            {
                if (null != (device as RalleLin.Devices.IMultipleChannelResamplingAcquisitionDevice))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        public virtual bool ExistsOscilloscopeSamplingDevice()
        {
            foreach (var device in m_deviceManager.ListAll<ISpectrumDevice>())
            {
                if (null != (device as RalleLin.Devices.IOscilloscopeSamplingAcquisitionDevice))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the manager's device counters rather than listing the devices.
        /// </summary>
        public virtual bool ExistsAttachedSpectrumDevices()
        {
            bool result = m_deviceManager.SpectrumDeviceNum != 0;
            GC.KeepAlive(this);
            return result;
        }

        public virtual bool ExistsAttachedSingleValueDevices()
        {
            bool result = m_deviceManager.SingleValueDeviceNum != 0;
            GC.KeepAlive(this);
            return result;
        }

        public virtual ISpectrumDevice[] GetAllAttachedSpectrumDevices()
        {
            ISpectrumDevice[] result = m_deviceManager.ListAll<ISpectrumDevice>();
            GC.KeepAlive(this);
            return result;
        }

        public virtual IAcquisitionDevice[] GetAllAttachedAcquisitionDevices()
        {
            IAcquisitionDevice[] result = m_deviceManager.ListAll<IAcquisitionDevice>();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Reads the view from the settings, so RegisterSettings must have been called first.
        /// </summary>
        public virtual DisplayView CurrentDisplayView()
        {
            DisplayView result = m_settings.DisplayView;
            GC.KeepAlive(this);
            return result;
        }

        public virtual ITraceCollection GetSpectrumTraces()
        {
            return m_spectrumTraces;
        }

        public virtual ITraceCollection GetInterferogramTraces()
        {
            return m_interferogramTraces;
        }

        public virtual ITraceCollection GetRawInterferogramTraces()
        {
            return m_rawInterferogramTraces;
        }

        public virtual ITraceCollection GetOscilloscopeSamplingTraces()
        {
            return m_oscilloscopeSamplingTraces;
        }

        public virtual ITraceCollection GetRawSpectrumTraces()
        {
            return m_rawSpectrumTraces;
        }

        /// <summary>
        /// Maps the view currently chosen in the settings to the collection cached by RegisterData.
        /// Any DisplayView value without a case here throws System.Exception.
        /// </summary>
        public virtual ITraceCollection GetActiveTraceCollection()
        {
            switch (CurrentDisplayView())
            {
                case DisplayView.Interferogram:
                    return m_interferogramTraces;

                case DisplayView.Spectrum:
                    return m_spectrumTraces;

                case DisplayView.RawInterferogram:
                    return m_rawInterferogramTraces;

                case DisplayView.RawSpectrum:
                    return m_rawSpectrumTraces;

                case DisplayView.OscilloscopeSampling:
                    return m_oscilloscopeSamplingTraces;

                default:
                    throw new System.Exception("");
            }
        }

        /// <summary>
        /// Returns true only when every step holds: the trace is non-null and non-empty, it is a
        /// RalleLin.Data.Trace, its data is TraceDataWithArray, and GetSpectrum yields an
        /// IFourierTransformSpectrum with at least one point.
        /// </summary>
        public virtual bool IsTraceFromOSA(ITrace trace)
        {
            if (null != trace && !trace.Empty)
            {
                var tobj = trace as RalleLin.Data.Trace;

                if (null == tobj)
                {
                    return false;
                }
                var tData = tobj.data as TraceDataWithArray;
                if (null == tData)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                var oSASpectrum = tData.GetSpectrum() as IFourierTransformSpectrum;
                if (null != oSASpectrum && oSASpectrum.Length > 0)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Walks the traces by index from 0 to Number - 1 and stops at the first non-empty one. A
        /// null collection, or a collection with Number 0, gives false.
        /// </summary>
        public virtual bool ExistsDataInTraceCollection(ITraceCollection traceCollection)
        {
            if (null == traceCollection)
            {
                return false;
            }
            for (uint index = 0u; index < traceCollection.Number; index++)
            {
                if (!traceCollection.GetTrace(index).Empty)
                {
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Differs from ExistsDataInTraceCollection in two ways. It walks NonEmptyTraces, and it
        /// also rejects function traces, so only non-empty array traces count.
        /// </summary>
        public virtual bool ExistsArrayDataInTraceCollection(ITraceCollection traceCollection)
        {
            if (null == traceCollection)
            {
                return false;
            }
            foreach (var iter in traceCollection.NonEmptyTraces())
            {
                var tr = (ITrace)iter;
                if ((!tr.Empty && !tr.IsFunction))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Enables the view when any of these holds, checked in order with an early return:
        /// settings are missing, the settings already show the view, a matching device is attached,
        /// or matching data exists. The other three ShouldEnable_ methods follow the same order.
        /// </summary>
        public virtual bool ShouldEnable_InterferogramView()
        {
            SoftwareSettings settings = m_settings;
            if (null == settings)
            {
                return true;
            }
            if (settings.IsShowingInterferogram)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (ExistsInterferogramDevice())
            {
                return true;
            }
            return ExistsInterferogramInTraceCollection() ? true : false;
        }

        public virtual bool ShouldEnable_RawInterferogramView()
        {
            SoftwareSettings settings = m_settings;
            if (null == settings)
            {
                return true;
            }
            if (settings.IsShowingRawInterferogram)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (ExistsRawInterferogramDevice())
            {
                return true;
            }
            return ExistsRawInterferogramInTraceCollection() ? true : false;
        }

        public virtual bool ShouldEnable_OscilloscopeSamplingView()
        {
            SoftwareSettings settings = m_settings;
            if (null == settings)
            {
                return true;
            }
            if (settings.IsShowingOscilloscopeSampling)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (ExistsOscilloscopeSamplingDevice())
            {
                return true;
            }
            return ExistsOscilloscopeSamplingInTraceCollection() ? true : false;
        }

        /// <summary>
        /// The device test reuses ExistsRawInterferogramDevice, so a resampling device enables both
        /// raw views. The data test looks for raw-spectrum traces.
        /// </summary>
        public virtual bool ShouldEnable_RawSpectrumView()
        {
            SoftwareSettings settings = m_settings;
            if (null == settings)
            {
                return true;
            }
            if (settings.IsShowingRawSpectrum)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (ExistsRawInterferogramDevice())
            {
                return true;
            }
            return ExistsRawSpectrumInTraceCollection() ? true : false;
        }

        /// <summary>
        /// Queries the data collection again instead of using the cached collection, so it reflects
        /// the data collection registered most recently. A null m_data, or a null collection for
        /// the view, gives false.
        /// </summary>
        public virtual bool ExistsInterferogramInTraceCollection()
        {
            if (null != m_data && null != m_data.GetTracesInView(DisplayView.Interferogram))
            {
                // The explicit loop type casts each element, so every element of the collection
                // must be a RalleLin.Data.Trace. A trace counts only when its data both has the
                // interferogram kind and is non-empty.
                foreach (RalleLin.Data.Trace tr in m_data.GetTracesInView(DisplayView.Interferogram))
                {
                    if (tr.data.IsInterferogram() && !tr.data.IsEmpty())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Follows the same steps as ExistsInterferogramInTraceCollection, using the
        /// RawInterferogram view and the IsRawInterferogram test.
        /// </summary>
        public virtual bool ExistsRawInterferogramInTraceCollection()
        {
            if (null != m_data && null != m_data.GetTracesInView(DisplayView.RawInterferogram))
            {
                foreach (RalleLin.Data.Trace tr in m_data.GetTracesInView(DisplayView.RawInterferogram))
                {
                    if (tr.data.IsRawInterferogram() && !tr.data.IsEmpty())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Follows the same steps for the RawSpectrum view, using the IsRawSpectrum test.
        /// </summary>
        public virtual bool ExistsRawSpectrumInTraceCollection()
        {
            if (null != m_data && null != m_data.GetTracesInView(DisplayView.RawSpectrum))
            {
                foreach (RalleLin.Data.Trace tr in m_data.GetTracesInView(DisplayView.RawSpectrum))
                {
                    if (tr.data.IsRawSpectrum() && !tr.data.IsEmpty())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Follows the same steps for the OscilloscopeSampling view, using the
        /// IsOscilloscopeSampling test.
        /// </summary>
        public virtual bool ExistsOscilloscopeSamplingInTraceCollection()
        {
            if (null != m_data && null != m_data.GetTracesInView(DisplayView.OscilloscopeSampling))
            {
                foreach (RalleLin.Data.Trace tr in m_data.GetTracesInView(DisplayView.OscilloscopeSampling))
                {
                    if (tr.data.IsOscilloscopeSampling() && !tr.data.IsEmpty())
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Checks whether a spectrum trace covers the visible range. A null trace gives false.
        /// </summary>
        public virtual bool TraceCoversVisibleRange(ITrace trace)
        {
            if (null == trace)
            {
                return false;
            }
            // Assumes any non-null trace is a RalleLin.Data.Trace, because its data member is read
            // directly. Data that is not TraceData_Spectrum gives false.
            var tobj = trace as RalleLin.Data.Trace;
            var tData = tobj.data as TraceData_Spectrum;
            if (null == tData)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool result = tData.IsVisibleSpectrum();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Reads the displayed Y-axis unit. The trace counts as power-calibrated only when that
        /// unit is non-null and UnitProperties classifies it as a power unit.
        /// </summary>
        public virtual bool TraceIsPowerCalibrated(ITrace trace)
        {
            if (null == trace)
            {
                return false;
            }
            bool value;
            if ((Unit)null != trace.DisplayedYAxisUnit() && UnitProperties.IsPowerUnit(trace.DisplayedYAxisUnit()))
            {
                value = true;
            }
            else
            {
                value = false;
            }
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// Unlike TraceIsPowerCalibrated, this passes the unit to IsCalibratedUnit without a null
        /// check.
        /// </summary>
        public virtual bool TraceIsCalibrated(ITrace trace)
        {
            if (null == trace)
            {
                return false;
            }
            bool result = UnitProperties.IsCalibratedUnit(trace.DisplayedYAxisUnit());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Reads the flag straight from the settings, which must be registered first.
        /// </summary>
        public virtual bool GetOscilloscopeMasterSwitchEnabled()
        {
            bool result = m_settings.OscilloscopeMasterSwitchEnabled;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Always false in this class. A subclass can override it to report running scripts.
        /// </summary>
        public virtual bool IsScriptRunning()
        {
            return false;
        }

        /// <summary>
        /// A device counts as busy when it runs an acquisition or an auto-setup, checked in that
        /// order. A null device, or a device with neither capability, gives false.
        /// </summary>
        private bool IsBusyDevice(ISpectrumDevice spectrumDevice)
        {
            var device = spectrumDevice as IAcquisitionDevice;
            if (device != null && device.IsRunningAcquisition())
            {
                GC.KeepAlive(this);
                return true;
            }
            var autoSetup = spectrumDevice as IAutoSetupDevice;
            if (autoSetup != null && autoSetup.IsRunningAutoSetup())
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }
    }
}
