/*
 * Configures and starts a long-term measurement on a registered LongTermTest. It keeps a duration
 * limit, an acquisition interval, file-stream options and an XML description of the parameters to
 * monitor. A start call clears the test's data, builds monitor groups from either an analysis
 * result or a tree, stores the resulting setup XML, then applies streaming, limits and the
 * analysis manager, and finally sets Running. The Configuration property converts these settings
 * to and from XML, and the file methods persist that XML in the application data folder. Tree
 * builders are created fresh on each call and preselected from the stored description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Diagnostics;

using System.Runtime.InteropServices;

using RalleLin;
using RalleLin.XML;
using RalleLin.LongTermTracking;
using RalleLin.LongTermTracking.IO;
using RalleLin.LongTermTracking.Parameters;
using RalleLin.Analysis;

namespace FTSGUIController.LongTermTracking
{
    /// <summary>
    /// Holds setup state between UI calls; RegisterLongTermTest must be called before either
    /// StartLongTermMeasurement overload, because both dereference the test without a null check.
    /// </summary>
    class TimeSeriesSetupController : IDisplayAwareController
    {
        private TimeSeriesSetupController_ParameterSelection m_parameterSelectionController;

        private IDeviceManager m_deviceManager;
        private IAnalysisManager m_analysisManager;

        private SoftwareSettings m_settings;
        private FixedMarkerAnalysisController m_fixedMarker;

        private LongTermTest m_longTermTest;

        /// <summary>
        /// Filled by EnableFileStream, the FileStreamOptions setter or the Configuration setter,
        /// and read only when a measurement starts.
        /// </summary>
        private LongTermFileStreamOptions m_streamOptions;
        private bool m_streamEnabled;
        /// <summary>
        /// In minutes; zero or below means no limit, because IsDurationLimited checks for a value
        /// above zero.
        /// </summary>
        private double m_durationLimit;
        private double m_acquisitionInterval_ms;

        private bool m_showDebug = false;

        /// <summary>
        /// Holds the last builder made by CreateTreeBuilder; GetTracesFromTreeBuilder reads it
        /// straight after creating a new one.
        /// </summary>
        private TimeSeriesSetup_TreeBuilder treeBuilder;

        /// <summary>
        /// XML of the monitored parameters. The Configuration setter seeds it from a
        /// LongTermMonitors section, and each start replaces it with the creator's setup. New tree
        /// builders use it to preselect parameters.
        /// </summary>
        private XElement m_parameterSetupDescription;

        public TimeSeriesSetupController(IAnalysisManager analyzer, IDeviceManager deviceManager, SoftwareSettings settings, FixedMarkerAnalysisController fixedMarker, TimeSeriesSetupController_ParameterSelection parameterSelectionController)
        {
            m_settings = settings;

            m_analysisManager = analyzer;
            m_deviceManager = deviceManager;

            m_fixedMarker = fixedMarker;

            m_parameterSelectionController = parameterSelectionController;
        }

        public void RegisterLongTermTest(LongTermTest longTermTest)
        {
            m_longTermTest = longTermTest;
        }

        public void PopulateParameterTree(TreeView targetTree)
        {
            // A new builder is made on each call, so the tree reflects the current description,
            // the debug flag and the user's experience level.
            TimeSeriesSetup_TreeBuilder treeBuilder = CreateTreeBuilder();
            treeBuilder.PopulateTree(targetTree, m_showDebug, m_settings.UserExperienceLevel);
        }


        /// <summary> Gets traces from the tree builder that are valid and should be used for new analysis (classic) </summary>
        public int[] GetTracesFromTreeBuilder(DisplayView displayView, IAnalysisMode quickAnalyisMode)
        {
            // The returned builder is ignored here; the call also stores it in the treeBuilder
            // field, which the next line uses. The GC.KeepAlive(this) calls in this class only
            // keep the instance reachable up to that point and do not affect results.
            CreateTreeBuilder();
            int[] result = treeBuilder.GetTracesCheck(displayView, quickAnalyisMode);
            GC.KeepAlive(this);

            return result;
        }

        public AnalysisResultMonitor ListParameters(IAnalysisMode analysisMode)
        {
            AnalysisResultMonitor result = CreateTreeBuilder().ListParameters(analysisMode, m_showDebug);
            GC.KeepAlive(this);

            return result;
        }

        public virtual void RegisterDisplay(IDisplay display)
        {
            m_parameterSelectionController.RegisterDisplay(display);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Validation happens only when enabling: a null path or one shorter than five characters
        /// throws before any state changes. When disabling, the path and separators are still
        /// stored as given.
        /// </summary>
        public virtual void EnableFileStream([MarshalAs(UnmanagedType.U1)] bool FileStreamEnabled, string FileStreamPathAndFileName, String columnSeparator, String newLine)
        {
            if (FileStreamEnabled)
            {
                if (FileStreamPathAndFileName == null
                    || FileStreamPathAndFileName.Length < 5)
                {
                    throw new Exception("Error in settings: Stream to disk is checked but no directory is specified");
                }
            }

            m_streamEnabled = FileStreamEnabled;

            m_streamOptions.Directory = FileStreamPathAndFileName;
            m_streamOptions.ColumnSeparator = columnSeparator;
            m_streamOptions.NewLine = newLine;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Minutes; for example, 150 gives DurationLimit_Hours 2 and DurationLimit_Minutes 30.
        /// </summary>
        public void LimitDuration(double durationLimit_Minutes)
        {
            m_durationLimit = durationLimit_Minutes;
        }

        public double AcquisitionInterval
        {
            set { m_acquisitionInterval_ms = value; }
            get { return m_acquisitionInterval_ms; }
        }

        public LongTermFileStreamOptions FileStreamOptions
        {
            set { m_streamOptions = value; }
            get { return m_streamOptions; }
        }

        public bool ShowDebugParameters
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_showDebug; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_showDebug = value; }
        }

        public virtual bool IsDurationLimited
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return 0d < m_durationLimit;
            }
        }

        public virtual int DurationLimit_Hours
        {
            get
            {
                // Whole hours, floored: 150 minutes gives Floor(2.5) = 2.
                int result = (int)Math.Floor(m_durationLimit / 60d);
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual int DurationLimit_Minutes
        {
            get
            {
                // The minutes left after the whole hours, floored: 90.7 gives 1 hour, then
                // Floor(90.7 - 60) = 30.
                double hours = DurationLimit_Hours * 60;
                int result = (int)Math.Floor(m_durationLimit - hours);
                GC.KeepAlive(this);

                return result;
            }
        }

        public virtual bool IsStreamingEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_streamEnabled;
            }
        }

        public virtual String FileStreamDirectory
        {
            get
            {
                // When streaming is off, this returns the "..." placeholder instead of the stored
                // path.
                if (m_streamEnabled)
                {
                    string result = m_streamOptions.Directory;
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return "...";
            }
        }

        public virtual String FileStream_columnSeparator
        {
            get
            {
                if (m_streamEnabled)
                {
                    string result = m_streamOptions.ColumnSeparator;
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return ";";
            }
        }

        public virtual String FileStream_newLineSeparator
        {
            get
            {
                if (m_streamEnabled)
                {
                    string result = m_streamOptions.NewLine;
                    GC.KeepAlive(this);
                    return result;
                }

                GC.KeepAlive(this);
                return ";";
            }
        }
        


        /// <summary>
        /// Clears the test's data first; if no parameters are marked, ProcessMonitorCreator throws
        /// after that, so the old data is already gone and Running stays unset. Running is set
        /// last, so the test starts only after monitors, streaming, limits and the analysis manager
        /// are in place.
        /// </summary>
        public void StartLongTermMeasurement(LongTermSetup_AnalysisResult analysisSetup)
        {
            m_longTermTest.ClearData();
            SetupParametersToMonitor(analysisSetup);
            SetupDataStreaming();
            
            m_longTermTest.SetTimeLimit(m_durationLimit);
            m_longTermTest.SetMinimumUpdateInterval(m_acquisitionInterval_ms);
            m_longTermTest.RegisterAnalysisManager(m_analysisManager);

            m_longTermTest.Running = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same sequence as the other overload, but the monitors come from all data sets in the
        /// given tree nodes.
        /// </summary>
        public void StartLongTermMeasurement(System.Windows.Forms.TreeNodeCollection tree)
        {
            m_longTermTest.ClearData();
            SetupParametersToMonitor(tree);
            SetupDataStreaming();

            m_longTermTest.SetTimeLimit(m_durationLimit);
            m_longTermTest.SetMinimumUpdateInterval(m_acquisitionInterval_ms);
            m_longTermTest.RegisterAnalysisManager(m_analysisManager);

            m_longTermTest.Running = true;

            GC.KeepAlive(this);
        }

        public virtual XElement Configuration
        {
            get
            {
                // Builds a LongTermSetupConfiguration element with the interval and duration, a
                // StreamOptions section only when streaming is enabled, and the stored parameter
                // description.
                DialogConfiguration config = new DialogConfiguration("LongTermSetupConfiguration");
                config.Add("AcquisitionInterval",   m_acquisitionInterval_ms);
                config.Add("DurationLimit",         m_durationLimit);

                if (m_streamEnabled)
                {
                    DialogConfiguration streamConfig = new DialogConfiguration("StreamOptions");
                    streamConfig.Add("StreamDirectory", m_streamOptions.Directory);
                    streamConfig.Add("ColumnSeparator", m_streamOptions.ColumnSeparator);
                    streamConfig.Add("NewLineSeparator", m_streamOptions.NewLine);
                    config.Add(streamConfig);
                }

                config.Add(m_parameterSetupDescription);

                XElement result = config;

                GC.KeepAlive(this);
                return result;
            }
            set
            {
                DialogConfiguration config = new DialogConfiguration(value);
                // An invalid element is ignored entirely, leaving every setting unchanged.
                if (!config.IsValid)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Each value is applied only if present, so missing keys keep their current
                // values. The stream options are restored, but m_streamEnabled is never set here,
                // so streaming keeps its current on or off state.
                if (config.ContainsValue("AcquisitionInterval"))
                {
                    AcquisitionInterval = config.GetValue< double >("AcquisitionInterval");
                }

                if (config.ContainsValue("DurationLimit"))
                {
                    LimitDuration( config.GetValue< double >("DurationLimit") );
                }

                if (config.ContainsSection("StreamOptions"))
                {
                    DialogConfiguration streamConfig = config.GetSection("StreamOptions");
                    if (streamConfig.ContainsValue("StreamDirectory"))
                    {
                        m_streamOptions.Directory = streamConfig.GetValue("StreamDirectory");
                    }
                    if (streamConfig.ContainsValue("ColumnSeparator"))
                    {
                        m_streamOptions.ColumnSeparator = streamConfig.GetValue("ColumnSeparator");
                    }
                    if (streamConfig.ContainsValue("NewLineSeparator"))
                    {
                        m_streamOptions.NewLine = streamConfig.GetValue("NewLineSeparator");
                    }
                }

                if (config.ContainsSection("LongTermMonitors"))
                {
                    // Only stored here; it takes effect at the next tree build or measurement
                    // start.
                    m_parameterSetupDescription = config.GetSection("LongTermMonitors").ToXML();
                }

                GC.KeepAlive(this);
            }
        }


        public virtual TimeSeriesSetupController_ParameterSelection ParameterSelection
        {
            get { return m_parameterSelectionController; }
        }


        public void RestoreConfigurationFromLastRun(LongTermSetupItem item)
        {
            // Does nothing while no description is stored. Otherwise the item's parameters go to
            // RestoreParameters on a setup built from the description, and this class does not
            // keep that setup.
            XElement con = m_parameterSetupDescription;
            if (null != con)
            {
                LongTermExperimentSetup tmp = new LongTermExperimentSetup(con);
                if (null != item)
                {
                    LinkedList<ParameterIdentifyer> pPar = item.parameters;
                    tmp.RestoreParameters(item.SerializedName, pPar);
                }

                GC.KeepAlive(this);
            }
        }

        public void WriteConfigurationToFile(string fileName)
        {
            // The path is the application data folder string joined directly to fileName with no
            // separator added. FileMode.Create overwrites an existing file.
            XElement config = Configuration;
            if (null != config)
            {
                FileStream fileHandle = null;
                try
                {
                    XmlWriterSettings xmlConfig = new XmlWriterSettings();
                    xmlConfig.Indent = true;
                    xmlConfig.Encoding = System.Text.Encoding.UTF8;

                    using (fileHandle = new System.IO.FileStream(ApplicationData.GetApplicationDataFolder() + fileName, System.IO.FileMode.Create,
                                                                                               System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        XmlWriter xmlWriter = XmlWriter.Create(fileHandle, xmlConfig);
                        config.WriteTo(xmlWriter);
                        // Closing the writer flushes its buffered XML; this has to happen before
                        // the using block disposes the file stream.
                        xmlWriter.Close();
                    }
                }
                catch (FileNotFoundException f)
                {
                    Debug.WriteLine(f);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Goes through the Configuration setter, so a file that is valid but partial changes only
        /// the keys it contains. Open or parse errors are swallowed into debug output and leave the
        /// settings as they were.
        /// </summary>
        public void LoadConfigurationFromFile(string fileName)
        {
            FileStream fileHandle = null;
            try
            {
                using (fileHandle = new System.IO.FileStream(ApplicationData.GetApplicationDataFolder() + fileName, System.IO.FileMode.Open,
                                                                                           System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    XmlReader xmlReader = XmlReader.Create(fileHandle);
                    Configuration = XElement.Load(xmlReader);
                    xmlReader.Close();
                }
            }
            catch (FileNotFoundException f)
            {
                Debug.WriteLine(f);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each call builds from the analysis manager, the fixed markers and the settings, seeds
        /// the builder with the stored description when one exists, and overwrites the treeBuilder
        /// field.
        /// </summary>
        private TimeSeriesSetup_TreeBuilder CreateTreeBuilder()
        {
            TimeSeriesSetup_TreeBuilderInput inputParameter = new TimeSeriesSetup_TreeBuilderInput();
            inputParameter.RegisterAnalysisManager(m_analysisManager);
            inputParameter.RegisterFixedMarkers(m_fixedMarker);
            inputParameter.RegisterUserSettings(m_settings);

            TimeSeriesSetup_TreeBuilder result = new TimeSeriesSetup_TreeBuilder(inputParameter);
            XElement currentConfiguration = m_parameterSetupDescription;
            if (null != currentConfiguration)
            {
                result.SetPreviousConfiguration(currentConfiguration);
            }

            treeBuilder = result;  // store reference to this tree

            return result;
        }

        private void SetupDataStreaming()
        {
            // Streaming needs both the flag and a directory of at least three characters;
            // otherwise it is explicitly disabled, so streaming from a previous run does not carry
            // over. Options set through FileStreamOptions or Configuration are checked only here,
            // not by the five-character rule in EnableFileStream.
            if ( m_streamEnabled && m_streamOptions.Directory.Length >= 3 )
            {
                m_longTermTest.EnableStreamToDisk(m_streamOptions);
            }
            else
            {
                m_longTermTest.DisableStreamToDisk();
            }

            GC.KeepAlive(this);
        }

        private void SetupParametersToMonitor(LongTermSetup_AnalysisResult tagToMonitor)
        {
            // Monitors the analysis named by the tag; the creator receives the stored description,
            // which ProcessMonitorCreator then replaces.
            TimeSeriesSetup_MonitorCreator monitor = new TimeSeriesSetup_MonitorCreator(m_analysisManager, m_parameterSetupDescription);
            monitor.SetupTimeSeries_AnalysisOnTrace(tagToMonitor);
            ProcessMonitorCreator(monitor);
        }

        private void SetupParametersToMonitor(TreeNodeCollection tree)
        {
            TimeSeriesSetup_MonitorCreator monitor = new TimeSeriesSetup_MonitorCreator(m_analysisManager, m_parameterSetupDescription);
            monitor.SetupTimeSeries_AllDataSets(tree);
            ProcessMonitorCreator(monitor);
        }

        private void ProcessMonitorCreator(TimeSeriesSetup_MonitorCreator monitor)
        {
            // A zero parameter count aborts the start before any monitor group is added to the
            // test.
            if(0 == monitor.m_parameterNum)
            {
                throw new Exception("No parameters marked. Cannot start Long Term Measurement");
            }

            // Groups are added in a fixed order: analysis on the active trace, analysis on the
            // active device, then device status. A null or empty group is skipped, so no empty
            // group is registered.
            var m_analysisMonitorOfActiveTrace = monitor.analysisOnActiveTrace;
            if(null != m_analysisMonitorOfActiveTrace)
            {
                if(0 != m_analysisMonitorOfActiveTrace.Count)
                {
                    AnalysisResultMonitor[] m_monitors = new AnalysisResultMonitor[monitor.analysisOnActiveTrace.Count];
                    monitor.analysisOnActiveTrace.CopyTo(m_monitors, 0);
                    m_longTermTest.AddMonitorGroup(m_monitors);
                }
            }
                
            var m_analysisMonitorOfActiveDevice = monitor.analysisOnActiveDevice;
            if (null != m_analysisMonitorOfActiveDevice)
            {
                if(0 != m_analysisMonitorOfActiveDevice.Count)
                {
                    AnalysisResultMonitor[] m_monitors = new AnalysisResultMonitor[monitor.analysisOnActiveDevice.Count];
                    monitor.analysisOnActiveDevice.CopyTo(m_monitors, 0);
                    m_longTermTest.AddMonitorGroup(m_monitors);
                }
            }

            var m_statusMonitorOfActiveDevice = monitor.monitorOfActiveDevice;
            if (null != m_statusMonitorOfActiveDevice)
            {
                if(0 != m_statusMonitorOfActiveDevice.Count)
                {
                    DeviceStatusMonitor[] m_monitors = new DeviceStatusMonitor[monitor.monitorOfActiveDevice.Count];
                    monitor.monitorOfActiveDevice.CopyTo(m_monitors, 0);
                    m_longTermTest.AddMonitorGroup(m_monitors);
                }
            }

            // The creator's setup becomes the stored description, so later Configuration reads,
            // tree builds and starts reflect what was actually monitored.
            m_parameterSetupDescription = monitor.monitorSetup.ToXML();

            GC.KeepAlive(this);
        }
    }
}
