/*
 * Builds lookup tables of status monitors: one AnalysisResultMonitor per analysis mode and one
 * DeviceStatusMonitor per spectrum or single-value device. Each table builder returns null when
 * its manager is missing. Analysis entries are filled first from every mode the manager knows,
 * each with a freshly created result. Registered extra controllers then overwrite the entry for
 * their mode with a monitor on their last result.
 */
using System.Collections.Generic;
using RalleLin.Analysis;

namespace RalleLin.LongTermTracking
{
    public class LongTermParameterFinder
    {
        private IDeviceManager m_deviceManager;
        private IAnalysisManager m_analysisManager;
        /// <summary>
        /// Never cleared, and the same controller may be registered more than once; later copies
        /// just rewrite the same dictionary entry.
        /// </summary>
        private List<IAnalysisController> m_additionalAnalysisControllers;

        public LongTermParameterFinder(IDeviceManager deviceManager, IAnalysisManager analysisManager)
        {
            m_deviceManager = deviceManager;
            m_analysisManager = analysisManager;
            m_additionalAnalysisControllers = new List<IAnalysisController>();
        }

        public virtual void RegisterAdditionalController(IAnalysisController controller)
        {
            m_additionalAnalysisControllers.Add(controller);
        }

        /// <summary>
        /// Uses a newly created result from the mode rather than a measured one, and passes null as
        /// the second monitor argument.
        /// </summary>
        public AnalysisResultMonitor GetAnalysisParameters(IAnalysisMode analysisMode, bool addDebugParameters)
        {
            return new AnalysisResultMonitor(analysisMode.NewResult(), null, addDebugParameters);
        }

        public virtual Dictionary<IAnalysisMode, AnalysisResultMonitor> GetAnalysisParameters(bool addDebugParameters)
        {
            if (m_analysisManager == null)
            {
                return null;
            }
            IAnalysisMode[] modes = m_analysisManager.GetAllKnownAnalysisModes();
            Dictionary<IAnalysisMode, AnalysisResultMonitor> monitor = new Dictionary<IAnalysisMode, AnalysisResultMonitor>();

            foreach (IAnalysisMode mode in modes)
            {
                monitor[mode] = GetAnalysisParameters(mode, addDebugParameters);
            }

            // Assigning through the indexer replaces any entry with the same mode. Example: the
            // manager knows modes A and B, and a registered controller runs mode B. The B entry
            // then wraps that controller's LastResult, while A keeps its fresh result. If two
            // controllers share a mode, the last one registered wins.
            foreach (IAnalysisController controller in m_additionalAnalysisControllers)
            {
                IAnalysisMode mode = controller.Mode();
                monitor[mode] = new AnalysisResultMonitor(controller.LastResult, null, addDebugParameters);
            }

            return monitor;
        }

        public virtual Dictionary<IDevice, DeviceStatusMonitor> GetDeviceParameters(bool addDebugParameters)
        {
            if (m_deviceManager == null)
            {
                return null;
            }
            // Returns null when neither device kind is present. If only one list is null, it is
            // skipped below.
            ISpectrumDevice[] spectrumDevices = m_deviceManager.ListAll<ISpectrumDevice>();
            ISingleValueDevice[] singleValueDevices = m_deviceManager.ListAll<ISingleValueDevice>();
            if ((spectrumDevices == null || spectrumDevices.Length == 0) && (singleValueDevices == null || singleValueDevices.Length == 0))
            {
                return null;
            }

            Dictionary<IDevice, DeviceStatusMonitor> monitor = new Dictionary<IDevice, DeviceStatusMonitor>();
            foreach (ISpectrumDevice device in spectrumDevices ?? new ISpectrumDevice[0])
            {
                monitor[device] = new DeviceStatusMonitor(device, addDebugParameters);
            }
            // A device that implements both interfaces gets one key, and its entry is rebuilt here
            // from the single-value side.
            foreach (ISingleValueDevice device in singleValueDevices ?? new ISingleValueDevice[0])
            {
                monitor[device] = new DeviceStatusMonitor(device, addDebugParameters);
            }

            return monitor;
        }
    }
}
