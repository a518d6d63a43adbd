/*
 * Collects parameter time series over a long run. Monitors are registered singly or in groups;
 * each gets the shared timing manager and an update handler, and its series are appended to a flat
 * parameter list. Device arrivals and analysis-controller updates are forwarded to every group
 * while holding a lock on this object. A TimeOutException from any monitor marks the duration
 * limit as reached, stops the test and raises OnLongTermTestFinished. When streaming to disk is
 * enabled, each monitor update is appended to a per-monitor CSV file. Dispose detaches from the
 * analysis manager and then disposes it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using RalleLin.Analysis;
using RalleLin.LongTermTracking.IO;

namespace RalleLin.LongTermTracking
{
    /// <summary>
    /// This class keeps track of parameters over time.
    /// The idea is, that you queue up a bunch of monitors, which then set this class up
    /// with the appropriate parameters. You may have things like source power, as well as analysis parameters.
    /// </summary>
    public class LongTermTest : ILongTermTest, IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~LongTermTest()
        {
            // Put cleanup code in Dispose(bool disposing).
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            // Only this path touches managed objects. The manager is copied first because
            // RegisterAnalysisManager(null) clears _analysisManager. Detaching OnUpdatedAnalysis
            // from every controller before disposing the manager means no further analysis updates
            // reach this test.
            if (disposing)
            {
                // Free managed resources here.
                IAnalysisManager manager = _analysisManager;
                if (_analysisManager != null)
                {
                    RegisterAnalysisManager(null);
                }
                IDisposable disposableManager = manager as IDisposable;
                if (disposableManager != null)
                {
                    disposableManager.Dispose();
                }
            }

            // Free any unmanaged resources, but don't access any managed objects here.
            _isDisposed = true;
        }

        #region Events

        /// <summary>
        /// Make some delegates that get called, even when nothing is connected to them don't throw an exception.
        /// </summary>
        public event EventHandler OnLongTermTestFinished = new EventHandler(delegate { });

        #endregion

        /// <summary>
        /// Fixed at construction from local time: LongTermTest_ followed by the four-digit year and
        /// the zero-padded two-digit month, day, hour and minute, each ending in an underscore.
        /// Tests created within the same minute share a prefix, and therefore share streamed file
        /// names.
        /// </summary>
        private string _experimentFilePrefix;

        public string ExperimentPrefix
        {
            get { return _experimentFilePrefix; }
        }

        private class FileStreamData
        {
            private string ExperimentPrefix { get; set; }
            public RealTimeFileStream StreamInfo { get; private set; }
            public DataDiskStreamer Writer { get; private set; }

            public FileStreamData(RealTimeFileStream info, string experimentPrefix)
            {
                StreamInfo = info;
                ExperimentPrefix = experimentPrefix;
                Writer = new DataDiskStreamer(info);
            }

            /// <summary>
            /// Returns a file path built by plain string concatenation of directory, prefix,
            /// monitor name and CSV ending. The directory string therefore needs its trailing
            /// separator for the file to land inside it.
            /// </summary>
            public string GetOutputDirectory(string monitorName)
            {
                return StreamInfo.Options.Directory + ExperimentPrefix + monitorName + Resources.FileEnding_CSV;
            }

            /// <summary>
            /// The separator and newline are copied from the stream options on every call, so the
            /// writer follows changes made to those options after streaming was enabled.
            /// </summary>
            public void Write(TextWriter writer, IParameterMonitor monitor)
            {
                Writer.FileOptions.ColumnSeparator = StreamInfo.Options.ColumnSeparator;
                Writer.FileOptions.NewLine = StreamInfo.Options.NewLine;
                Writer.Write(writer, monitor);
            }
        }

        /// <summary>
        /// Starts true in the constructor, so updates are recorded as soon as monitors are added;
        /// only StopLongTermTest sets it to false.
        /// </summary>
        private bool _isRunning;

        private LinkedList<ParameterMonitorGroup> _monitorGroups;
        public LongTermTest()
        {
            _isDisposed = false;
            _isRunning = true;

            _stream = null;
            _monitorGroups = new LinkedList<ParameterMonitorGroup>();

            DateTime dt = DateTime.Now;
            _experimentFilePrefix = String.Format("LongTermTest_{0:D4}_{1:D2}_{2:D2}_{3:D2}_{4:D2}_"
                                                 , dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);

            HasReachedDurationLimit = false;
            _parameters = new List<ITimeSeries>();
            _timingManager = new LongTermTimingManager();
        }

        /// <summary>
        /// Returns 0 for an index past the last parameter instead of throwing, unlike GetParameter.
        /// </summary>
        public uint PointsCollected(uint parameterIndex)
        {
            if (parameterIndex >= ParameterNum)
            {
                return 0;
            }
            return _parameters[(int)parameterIndex].Length;
        }

        /// <summary>
        /// Handlers are removed from the old manager's controllers before being added to the new
        /// one's, so registering the same manager again does not subscribe twice. Passing null
        /// detaches from everything.
        /// </summary>
        public void RegisterAnalysisManager(IAnalysisManager manager)
        {
            if (_analysisManager != null)
            {
                foreach (IAnalysisController controller in _analysisManager)
                {
                    controller.OnUpdate -= OnUpdatedAnalysis;
                }
            }
            _analysisManager = manager;
            if (_analysisManager != null)
            {
                foreach (IAnalysisController controller in _analysisManager)
                {
                    controller.OnUpdate += OnUpdatedAnalysis;
                }
            }
        }

        /// <summary>
        /// Parameter indices follow registration order. Example: adding monitor A with two series,
        /// then a group of B with one series and C with three, gives A indices 0-1, B index 2 and C
        /// indices 3-5.
        /// </summary>
        public void AddMonitor(IParameterMonitor newMonitor)
        {
            newMonitor.SetLongTermTimingMaster(_timingManager);

            ParameterMonitorGroup newGroup = new ParameterMonitorGroup(new IParameterMonitor[] { newMonitor });
            newMonitor.OnUpdatedMonitor += OnUpdatedParameterMonitor;

            _monitorGroups.AddLast(newGroup);
            AddToParameters(newMonitor.GetTimeSeriesData());
        }

        /// <summary>
        /// Each monitor receives the shared timing manager and the update handler before the group
        /// is queued. Its series are then appended in array order.
        /// </summary>
        public void AddMonitorGroup(IParameterMonitor[] newMonitors)
        {
            ParameterMonitorGroup newGroup = new ParameterMonitorGroup(newMonitors);
            foreach (IParameterMonitor monitor in newMonitors)
            {
                monitor.SetLongTermTimingMaster(_timingManager);
                monitor.OnUpdatedMonitor += OnUpdatedParameterMonitor;
            }
            _monitorGroups.AddLast(newGroup);
            foreach (IParameterMonitor monitor in newMonitors)
            {
                AddToParameters(monitor.GetTimeSeriesData());
            }
        }

        public void SetTimeLimit(double timeLimit_minutes)
        {
            _timingManager.DurationLimit_minutes = timeLimit_minutes;
        }

        public void SetMinimumUpdateInterval(double updateInterval_ms)
        {
            _timingManager.UpdateInterval_ms = updateInterval_ms;
        }

        /// <summary>
        /// Setting true only resumes recording, while setting false stops the test and raises
        /// OnLongTermTestFinished. Assigning the current value does nothing, so the event is not
        /// raised twice.
        /// </summary>
        public bool Running
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    if (value)
                    {
                        _isRunning = true;
                    }
                    else
                    {
                        StopLongTermTest();
                    }
                }
            }
        }

        public bool HasReachedDurationLimit { get; private set; }

        public uint ParameterNum
        {
            get
            {
                return (uint)_parameters.Count;
            }
        }

        public void OnNewSpectrumArrived(ISpectrumDevice device)
        {
            if (!_isRunning)
            {
                return;
            }
            OnUpdatedDevice(device);
        }

        public void OnNewSingleValueMeasured(ISingleValueDevice device)
        {
            if (!_isRunning)
            {
                return;
            }
            OnUpdatedDevice(device);
        }

        /// <summary>
        /// Returns the timing of the first group, in insertion order, whose first monitor reports
        /// one; otherwise falls back to the shared timing manager.
        /// </summary>
        public ILongTermTestTiming GetMeasurementTiming()
        {
            foreach (ParameterMonitorGroup group in _monitorGroups)
            {
                if (group.MeasurementTiming != null)
                {
                    return group.MeasurementTiming;
                }
            }
            return _timingManager;
        }

        /// <summary>
        /// There is no range check, so an index past the end throws from the list indexer.
        /// </summary>
        public ITimeSeries GetParameter(uint parameterIndex)
        {
            return _parameters[(int)parameterIndex];
        }

        #region Drive to disk

        public virtual void EnableStreamToDisk(LongTermFileStreamOptions options)
        {
            _stream = new FileStreamData(new RealTimeFileStream(options), _experimentFilePrefix);
        }

        public virtual void DisableStreamToDisk()
        {
            _stream = null;
        }

        public string StreamDirectory
        {
            get
            {
                if (_stream != null)
                {
                    return _stream.StreamInfo.Options.Directory;
                }
                return null;
            }
        }

        /// <summary>
        /// Independent of streaming: writes a header and then the data of every monitor group to
        /// the given writer in one pass.
        /// </summary>
        public void WriteToDisk(TextWriter stream, TextFileOptions options)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream", "Cannot write data to disk if the text writer is null.");
            }

            CSVFileWriter writer = new CSVFileWriter(_monitorGroups);
            writer.FileOptions = options;
            writer.WriteHeader(stream);
            writer.WriteData(stream);
        }

        /// <summary>
        /// Requires EnableStreamToDisk to have been called first; otherwise it throws
        /// InvalidOperationException.
        /// </summary>
        public void UpdateOutputStream(TextWriter writer, IParameterMonitor monitor)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "Cannot write data to disk if the text writer is null.");
            }
            if (monitor == null)
            {
                throw new ArgumentNullException("monitor", "Cannot write data to disk if the Parameter Monitor is null.");
            }
            if (_stream == null)
            {
                throw new InvalidOperationException("Cannot stream data to disk if data streaming is not set up.");
            }

            _stream.Write(writer, monitor);
        }

        #endregion

        /// <summary>
        /// Empties the collected data and resets the duration flag. It keeps every monitor, group
        /// and parameter entry and leaves Running unchanged.
        /// </summary>
        public void ClearData()
        {
            foreach (ParameterMonitorGroup group in _monitorGroups)
            {
                if (group != null)
                {
                    group.ClearData();
                }
            }
            _timingManager.ClearData();
            HasReachedDurationLimit = false;
        }

        /// <summary>
        /// For each update, opens the monitor's file in append mode and closes it again, so each
        /// call adds to what earlier calls wrote. Only IOException is caught and logged as a
        /// warning; other exceptions from writing propagate to the monitor that raised the event.
        /// </summary>
        private void OnUpdatedParameterMonitor(object sender, EventArgs e)
        {
            if (_stream == null)
            {
                return;
            }

            IParameterMonitor monitor = sender as IParameterMonitor;
            try
            {
                string outputFile = _stream.GetOutputDirectory(monitor.ToString());
                using (TextWriter writer = CreateWriter(outputFile))
                {
                    UpdateOutputStream(writer, monitor);
                }
            }
            catch (IOException ex)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, "IO Exception when streaming long term data to disk: '" + ex.Message + "' ");
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply another writer; the default opens the file for
        /// appending and creates it if missing.
        /// </summary>
        protected virtual TextWriter CreateWriter(string outputFile)
        {
            return new StreamWriter(outputFile, true);
        }

        /// <summary>
        /// Taking the lock on this serializes analysis updates with device updates, and the finally
        /// block releases it on the early return too. A timeout from any monitor flags the duration
        /// limit and stops the test while the lock is still held.
        /// </summary>
        private void OnUpdatedAnalysis(object sender, AnalysisControllerEventArgs e)
        {
            if (!_isRunning)
            {
                return;
            }
            IAnalysisController controller = sender as IAnalysisController;
            try
            {
                // No analysis in progress required, because as soon as this controller is done, the measured data is already added.
                // The only thing we need to do is collect the new data, which may have been cleared if the most recent result pointer changed.
                Monitor.Enter(this);
                if (controller.LastResult == null)
                {
                    return;
                }

                foreach (ParameterMonitorGroup group in _monitorGroups)
                {
                    group.Update(controller);
                }
            }
            catch (TimeOutException)
            {
                HasReachedDurationLimit = true;
                StopLongTermTest();
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Reached only after the running check in the two device callbacks. It takes the same lock
        /// as OnUpdatedAnalysis and handles a timeout the same way.
        /// </summary>
        private void OnUpdatedDevice(IDevice updatedDevice)
        {
            try
            {
                Monitor.Enter(this);
                foreach (ParameterMonitorGroup group in _monitorGroups)
                {
                    group.Update(updatedDevice);
                }
            }
            catch (TimeOutException)
            {
                HasReachedDurationLimit = true;
                StopLongTermTest();
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A null array adds nothing, so a monitor without series takes no parameter index.
        /// </summary>
        private void AddToParameters(ITimeSeries[] dataSet)
        {
            if (dataSet != null)
            {
                for (int i = 0; i < dataSet.Length; ++i)
                {
                    _parameters.Add(dataSet[i]);
                }
            }
        }

        /// <summary>
        /// Raises the event synchronously on the calling thread. When called from the update
        /// handlers, that thread still holds the lock on this; handlers may re-enter because
        /// Monitor locks are reentrant.
        /// </summary>
        private void StopLongTermTest()
        {
            _isRunning = false;
            OnLongTermTestFinished(this, EventArgs.Empty);
        }


        private IAnalysisManager _analysisManager;
        private LongTermTimingManager _timingManager;

        /// <summary>
        /// Flat list of every registered monitor's series, indexed as described at AddMonitor and
        /// never shrunk by ClearData.
        /// </summary>
        private List<ITimeSeries> _parameters;
        private bool _isDisposed;

        /// <summary>
        /// Null while streaming to disk is off, in which case OnUpdatedParameterMonitor writes
        /// nothing.
        /// </summary>
        private FileStreamData _stream;
    }
}
