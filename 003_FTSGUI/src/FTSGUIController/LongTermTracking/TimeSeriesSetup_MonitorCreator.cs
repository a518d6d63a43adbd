/*
 * Turns the checked leaves of the setup tree into configured parameter monitors and records which
 * monitors are enabled in a LongTermExperimentSetup; that setup is rebuilt from a previous XML
 * configuration when one is given. SetupTimeSeries_AllDataSets walks the tree recursively. Each
 * checked leaf's enabled parameters are passed to its monitor, which is then queued in a list,
 * while each unchecked leaf is disabled in the setup. m_parameterNum only grows, by the number of
 * parameters configured, so repeated walks with one instance add to the same total.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.LongTermTracking;
using RalleLin.LongTermTracking.Parameters;

namespace FTSGUIController.LongTermTracking
{
    internal class TimeSeriesSetup_MonitorCreator
    {

        public uint m_parameterNum;

        public LinkedList<IParameterMonitor> analysisOnActiveTrace;

        public LinkedList<AnalysisResultMonitor> analysisOnActiveDevice;

        public LinkedList<DeviceStatusMonitor> monitorOfActiveDevice;

        public LongTermExperimentSetup monitorSetup;

        private IAnalysisManager m_analysisManager;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TimeSeriesSetup_MonitorCreator(IAnalysisManager analyzer, System.Xml.Linq.XElement previousConfiguration)
        {
            m_analysisManager = analyzer;
            m_parameterNum = 0;
            analysisOnActiveTrace = new LinkedList<IParameterMonitor>();
            analysisOnActiveDevice = new LinkedList<AnalysisResultMonitor>();
            monitorOfActiveDevice = new LinkedList<DeviceStatusMonitor>();

            if (null != previousConfiguration)
            {
                monitorSetup = new LongTermExperimentSetup(previousConfiguration);
            }
            else
            {
                monitorSetup = new LongTermExperimentSetup();
            }
        }

        /// <summary>
        /// Only leaf nodes are examined: a node with children is recursed into and its own tag is
        /// ignored, and a leaf tag of any other type is skipped.
        /// </summary>
        public void SetupTimeSeries_AllDataSets(TreeNodeCollection treeNodeCollection)
        {
            foreach (TreeNode node in treeNodeCollection)
            {
                if (node.Nodes.Count > 0)
                {
                    this.SetupTimeSeries_AllDataSets(node.Nodes);
                }
                else
                {
                    var analysisSetup = node.Tag as LongTermSetup_AnalysisResult;
                    if (null != analysisSetup)
                    {
                        if (node.Checked)
                        {
                            this.SetupTimeSeries_AnalysisOnTrace(analysisSetup);
                        }
                        else
                        {
                            // Unchecking an analysis leaf also removes its controller from the
                            // analysis manager, whereas device leaves only have their monitor
                            // disabled.
                            var analyzer = analysisSetup.controller;
                            if (m_analysisManager.Contains(analyzer))
                            {
                                m_analysisManager.Remove(analyzer);
                            }

                            monitorSetup.DisableMonitor(analysisSetup.SerializedName);
                        }
                    }
                    else
                    {
                        var deviceSetup = node.Tag as LongTermSetup_DeviceStatus;
                        if (null != deviceSetup)
                        {
                            if (node.Checked)
                            {
                                this.SetupTimeSeries_DeviceStatus(deviceSetup);
                            }
                            else
                            {
                                monitorSetup.DisableMonitor(deviceSetup.SerializedName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enabled parameters are changed in place on the tag: a unit of 65534 becomes the tag's X
        /// axis unit and 65535 becomes its Y axis unit. With no enabled parameter the method
        /// returns early, so the monitor is neither set up nor disabled and the controller is not
        /// added.
        /// </summary>
        public void SetupTimeSeries_AnalysisOnTrace(LongTermSetup_AnalysisResult analysisSetup)
        {
            // Setup TimeSeries<PhysicalValue> for specific traces
            var selectedParameters = new LinkedList<ParameterIdentifyer>();
            foreach (var curParameter in analysisSetup.parameters)
            {
                if (curParameter.Enabled)
                {
                    if (curParameter.unit == 65534u)
                    {
                        curParameter.unit = (uint)(int)analysisSetup.xAxisUnit;
                    }
                    else if (curParameter.unit == 65535u)
                    {
                        curParameter.unit = (uint)(int)analysisSetup.yAxisUnit;
                    }

                    selectedParameters.AddLast(curParameter);
                }
            }

            // no parameter is selected
            if (0 == selectedParameters.Count)
            {
                return;
            }

            var parameterArray = CopyListToArray(selectedParameters);
            analysisSetup.parameterMonitor.Setup(parameterArray, analysisSetup.Source);
            m_parameterNum += (uint)selectedParameters.Count;
            analysisOnActiveTrace.AddLast(analysisSetup.parameterMonitor);

            // Make sure the analysis is enabled
            MakeSureAnalysisIsEnabled(analysisSetup.controller);
            monitorSetup.EnableMonitorWithParameters(analysisSetup.SerializedName, parameterArray);
        }

        /// <summary>
        /// Works like the analysis version, but without unit substitution and without touching the
        /// analysis manager. If no parameter is enabled, the setup keeps this monitor's previous
        /// state.
        /// </summary>
        public void SetupTimeSeries_DeviceStatus(LongTermSetup_DeviceStatus deviceSetup)
        {
            // Setup TimeSeries<PhysicalValue> for device
            var selectedParameters = new LinkedList<ParameterIdentifyer>();
            foreach (var curParameter in deviceSetup.parameters)
            {
                if (curParameter.Enabled)
                {
                    selectedParameters.AddLast(curParameter);
                }
            }

            // no parameter is selected
            if (0 == selectedParameters.Count)
            {
                return;
            }

            var parameterArray = CopyListToArray(selectedParameters);
            m_parameterNum += (uint)selectedParameters.Count;
            deviceSetup.parameterMonitor.Setup(parameterArray, deviceSetup.Source);
            monitorOfActiveDevice.AddLast(deviceSetup.parameterMonitor);
            monitorSetup.EnableMonitorWithParameters(deviceSetup.SerializedName, parameterArray);
        }

        /// <summary>
        /// Keeps the list order, so the monitor and the saved setup see the parameters in the same
        /// order.
        /// </summary>
        private ParameterIdentifyer[] CopyListToArray(LinkedList<ParameterIdentifyer> list)
        {
            var parameterArray = new ParameterIdentifyer[list.Count];
            list.CopyTo(parameterArray, 0);
            return parameterArray;
        }

        private void MakeSureAnalysisIsEnabled(IAnalysisController analyzer)
        {
            if (!m_analysisManager.Contains(analyzer))
            {
                m_analysisManager.Add(analyzer);
            }
        }
    }

}
