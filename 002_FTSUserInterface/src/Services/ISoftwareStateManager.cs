/*
 * Answers queries about the current software state. These cover which spectrum and acquisition
 * devices are attached or active, which trace collections exist and whether they hold data,
 * calibration and coverage checks on single traces, and whether devices or scripts are busy. The
 * four Register methods supply the data collection, device manager, software settings and display
 * the service works with.
 */
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Plugins;
using RalleLin.Settings;

namespace FTSUserInterface.Services
{
    public interface ISoftwareStateManager
    {
        ISpectrumDevice GetActiveISpectrumDevice();
        IAcquisitionDevice GetActiveIAcquisitionDevice();
        ISpectrumDevice[] GetAllAttachedSpectrumDevices();
        IAcquisitionDevice[] GetAllAttachedAcquisitionDevices();
        bool ExistsInterferogramDevice();
        bool ExistsInterferogramInTraceCollection();
        bool ExistsAttachedSpectrumDevices();
        bool ExistsAttachedSingleValueDevices();
        bool ExistsDataInTraceCollection(ITraceCollection traceCollection);
        bool ExistsArrayDataInTraceCollection(ITraceCollection traceCollection);
        DisplayView CurrentDisplayView();
        /// <summary>
        /// Per-trace checks: power calibration, calibration in general, and coverage of the visible
        /// range.
        /// </summary>
        bool TraceIsPowerCalibrated(ITrace trace);
        bool TraceIsCalibrated(ITrace trace);
        bool TraceCoversVisibleRange(ITrace trace);
        /// <summary>
        /// Looks up a spectrum device plugin by its series identifier string.
        /// </summary>
        ISpectrumDevicePlugin GetSpectrumDevicePlugin(string seriesIdentifier);
        /// <summary>
        /// Each getter returns a single kind of trace collection, from processed, raw or
        /// oscilloscope-sampled data, or the active collection.
        /// </summary>
        ITraceCollection GetSpectrumTraces();
        ITraceCollection GetInterferogramTraces();
        ITraceCollection GetRawInterferogramTraces();
        ITraceCollection GetOscilloscopeSamplingTraces();
        ITraceCollection GetRawSpectrumTraces();
        ITraceCollection GetActiveTraceCollection();
        Series GetOSADeviceSerie(ISpectrumDevice device);
        bool IsVirtualOSADevice(ISpectrumDevice device);
        bool IsEnabledAlign(ISpectrumDevice device);
        bool IsActiveDeviceBusy();
        bool IsAnyDeviceBusy();
        bool GetOscilloscopeMasterSwitchEnabled();
        bool IsEnabledBackgroundCorrection(ISpectrumDevice device);
        bool IsScriptRunning();
        bool IsTraceFromOSA(ITrace trace);
        bool ShouldEnable_InterferogramView();
        int NumberOfCollectedSpectraFromDevice(ISpectrumDevice device);
        void RegisterData(IDataCollection dataCollection);
        void RegisterDeviceManager(IDeviceManagerWithPlugins deviceManager);
        void RegisterSettings(SoftwareSettings settings);
        void RegisterDisplay(IDisplay display);
    }
}
