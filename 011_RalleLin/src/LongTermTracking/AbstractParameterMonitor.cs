/*
 * Base for monitors that record chosen parameters of some source as time series. A subclass
 * publishes the parameters it can read through SetPossibleParameters, and a caller then picks a
 * subset with Setup. Setup builds one TimeSeriesGroup that holds a series per chosen parameter, in
 * the same order. Each subclass Update override gates a sample through ShouldUpdateNow, gathers
 * one value per monitored parameter in that order, and passes them to AppendData, which stores
 * them and raises OnUpdatedMonitor. Setup must run before data is appended or cleared, because the
 * group exists only after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using RalleLin.LongTermTracking.Parameters;
using RalleLin.Analysis;

namespace RalleLin.LongTermTracking
{
    public abstract class AbstractParameterMonitor : IParameterMonitor
    {
        /// <summary>
        /// Owned by each monitor; SetLongTermTimingMaster links it to another manager rather than
        /// replacing it.
        /// </summary>
        private LongTermTimingManager _timingManager;

        /// <summary>
        /// Possible parameters are what the subclass can read; monitored ones are the subset given
        /// to Setup, kept in the order used both for the series and for each appended value array.
        /// </summary>
        private ParameterIdentifyer[] _possibleParameters;
        private ParameterIdentifyer[] _monitoredParameters;


        /// <summary>
        /// Null until SetupTimeSeriesData runs, normally through Setup.
        /// </summary>
        private TimeSeriesGroup _data;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event EventHandler OnUpdatedMonitor = delegate { };
        public event EventHandler UnitChanged = delegate { };

        protected AbstractParameterMonitor()
        {
            _data = null;
            _timingManager = new LongTermTimingManager();
        }

        public LongTermTimingManager MeasurementTiming
        {
            get { return _timingManager; }
        }
        public void SetLongTermTimingMaster(LongTermTimingManager master)
        {
            _timingManager.SetMaster(master);
        }

        /// <summary>
        /// Clears stored samples and the timing manager's state; Setup must have run first, because
        /// CollectedData is null before that.
        /// </summary>
        public void ClearData()
        {
            CollectedData.Clear();
            _timingManager.ClearData();
        }

        public bool ShouldUpdateNow(DateTime timeStamp)
        {
            return _timingManager.ShouldUpdateNow(timeStamp);
        }

        public abstract void Update(RalleLin.Analysis.IAnalysisController analysisResult);
        public abstract void Update(IDevice device);

        public virtual ParameterIdentifyer[] GetPossibleParameters() { return _possibleParameters; }
        /// <summary>
        /// Returns a new list on each call, so callers may add or remove entries without touching
        /// the stored array; returns null when nothing has been published.
        /// </summary>
        public LinkedList<ParameterIdentifyer> GetPossibleParameterList()
        {
            if (_possibleParameters == null)
                return null;

            LinkedList<ParameterIdentifyer> returnList = new LinkedList<ParameterIdentifyer>();
            foreach (ParameterIdentifyer pid in _possibleParameters)
                returnList.AddLast(pid);


            return returnList;
        }


        /// <summary>
        /// Null or empty input is rejected first, then any entry not equal to a possible parameter.
        /// Only after both checks pass is the set stored and the time series group rebuilt, which
        /// discards previously collected data.
        /// </summary>
        public void Setup(ParameterIdentifyer[] newParameter, string sourceDescription)
        {
            if (newParameter == null || newParameter.Length == 0)
                throw new ArgumentException("No parameters passed to ParameterMonitor_AnalysisResult.Setup.");
            if (!IsSubSet(newParameter, _possibleParameters))
                throw new ArgumentException("The provided set of parameters are not a subset of available parameters");

            _monitoredParameters = newParameter;
            SetupTimeSeriesData(sourceDescription);
        }
        public ParameterIdentifyer[] GetMonitoredParameters()
        {
            return _monitoredParameters;
        }

        public TimeSeriesGroup CollectedData { get { return _data; } }
        public ITimeSeries[] GetTimeSeriesData()
        {
            if (_data == null)
                return null;

            return _data.GetTimeSeriesData();
        }

        /// <summary>
        /// Copies the list into a fresh array; null clears the possible parameters.
        /// </summary>
        protected void SetPossibleParameters(LinkedList<ParameterIdentifyer> parameters)
        {
            if (parameters == null)
            {
                _possibleParameters = null;
                return;
            }

            _possibleParameters = new ParameterIdentifyer[parameters.Count];
            parameters.CopyTo(_possibleParameters, 0);
        }
        protected void SetMonitoredParameters(LinkedList<ParameterIdentifyer> parameters)
        {
            if (parameters == null)
            {
                _monitoredParameters = null;
                return;
            }

            _monitoredParameters = new ParameterIdentifyer[parameters.Count];
            parameters.CopyTo(_monitoredParameters, 0);
        }

        protected bool IncludeDebugParameters { get; set; }

        /// <summary>
        /// Debug-tagged parameters are offered only when IncludeDebugParameters is set; e.g. Debug
        /// true with the flag false gives false.
        /// </summary>
        protected bool ShouldIncludeThisParameter(MonitorableParameterAttribute parameter)
        {
            return (parameter.Debug == false) || (IncludeDebugParameters == true);
        }

        /// <summary>
        /// Array identifiers get a TimeSeriesArray sized by MaxParamNum and others a plain
        /// TimeSeries. Both take the current _data as parent, so this must run after _data is
        /// assigned.
        /// </summary>
        protected ITimeSeries CreateTimeSeries(ParameterIdentifyer parameter)
        {
            ITimeSeries series = null;

            if (parameter is ParameterArrayIdentifyer)
            {
                series = new TimeSeriesArray(parameter.type, _data, (parameter as ParameterArrayIdentifyer).MaxParamNum);
            }
            else
            {
                series = new TimeSeries(parameter.type, _data);
            }


            // The identifier's unit value is cast to int and turned into a Unit object.
            series.Unit = Unit.Create((int)parameter.unit);


            return series;
        }

        protected abstract void SetNameOfTimeSeries(ref ITimeSeries series, ParameterIdentifyer parameter, string sourceDescription);



        /// <summary>
        /// The group is created before the loop because CreateTimeSeries passes _data as each
        /// series' parent. Series are added in monitored-parameter order, so series i matches
        /// values[i] in AppendData.
        /// </summary>
        protected void SetupTimeSeriesData(string sourceDescription)
        {
            ParameterIdentifyer[] parameters = GetMonitoredParameters();

            _data = new TimeSeriesGroup(parameters.Length);

            foreach (ParameterIdentifyer parameter in parameters)
            {
                ITimeSeries series = CreateTimeSeries(parameter);
                SetNameOfTimeSeries(ref series, parameter, sourceDescription);
                _data.AddTimeSeries(series);
            }
        }
        
        /// <summary>
        /// values must hold one entry per monitored parameter, in the same order; listeners are
        /// notified after the group stores the sample.
        /// </summary>
        protected void AppendData(object[] values, DateTime timeStamp, double excitationWavelength)
        {
            _data.Append(values, timeStamp, excitationWavelength);
            OnUpdatedMonitor(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises OnUpdatedMonitor without adding any data.
        /// </summary>
        internal void TriggerUpdate()
        {
            OnUpdatedMonitor(this, EventArgs.Empty);
        }

        #region Utils


        /// <summary>
        /// Equality uses ParameterIdentifyer.Equals. Example: subSet {A, B} against {A, C} finds A
        /// but not B, so it returns false.
        /// </summary>
        private static bool IsSubSet(ParameterIdentifyer[] subSet, ParameterIdentifyer[] majorSet)
        {
            // look for each element of subSet in majorSet. If at least once the comparison 
            // returns false, return false.
            foreach (ParameterIdentifyer pfrom in subSet)
            {
                bool elementFound = false;
                foreach (ParameterIdentifyer pto in majorSet)
                {
                    if (pfrom.Equals(pto))
                    {
                        elementFound = true;
                        break;
                    }
                }

                if (elementFound == false)
                    return false;


            }
            return true;
        }

        #endregion
    }
}
