/*
 * Bundles a fixed array of parameter monitors and forwards each clear, device update and analysis
 * update to all of them in array order. The group's measurement timing is that of its first
 * monitor.
 */
using System;
using System.Linq;
using RalleLin.Analysis;

namespace RalleLin.LongTermTracking
{
    public class ParameterMonitorGroup
    {
        private IParameterMonitor[] _monitors;

        public ParameterMonitorGroup(IParameterMonitor[] contents)
        {
            if (contents == null)
            {
                throw new ArgumentNullException("contents", "Cannot create a Parameter Monitor Group from null contents.");
            }

            // The caller's array is kept by reference, and GetAllMonitors hands back that same
            // array.
            _monitors = contents;
        }

        public void ClearData()
        {
            foreach (IParameterMonitor monitor in _monitors)
            {
                monitor.ClearData();
            }
        }

        /// <summary>
        /// Requires at least one monitor; an empty group throws here.
        /// </summary>
        public ILongTermTestTiming MeasurementTiming
        {
            get
            {
                return _monitors[0].MeasurementTiming;
            }
        }

        public IParameterMonitor[] GetAllMonitors()
        {
            return _monitors;
        }

        public virtual void Update(IAnalysisController updatedController)
        {
            foreach (IParameterMonitor monitor in _monitors)
            {
                monitor.Update(updatedController);
            }
        }

        public virtual void Update(IDevice device)
        {
            foreach (IParameterMonitor monitor in _monitors)
            {
                monitor.Update(device);
            }
        }
    }
}
