/*
 * Builds the tree nodes that list what a long-term tracking experiment can monitor. Each node is
 * one of three kinds: a device status node, an analysis-result node for a device or one of its
 * channels, or a node for one trace of a display view. Every NewNode overload follows the same
 * steps. It creates a setup item and stores it in the node's Tag, sets the item's Source text,
 * then calls RestoreConfigurationOfNode to copy the check state and parameters from the previous
 * setup, and finally counts the node. The device overload also builds child nodes for each channel
 * through the per-channel overload.
 */
using System;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.LongTermTracking;
using RalleLin.LongTermTracking.Parameters;
using RalleLin.Settings;

namespace FTSGUIController.LongTermTracking
{
    class TimeSeriesSetup_TreeNodeFactory
    {
        public TimeSeriesSetup_TreeNodeFactory(TimeSeriesSetup_TreeBuilderInput input, bool includeDebugParameters, UserExperienceLevel userExpLevel, LongTermExperimentSetup previousConfiguration)
        {
            m_input = input;
            m_includeDebugParameters = includeDebugParameters;
            m_userExpLevel = userExpLevel;
            m_configuration = previousConfiguration;
            m_numberOfNodesCreated = 0;
        }

        /// <summary>
        /// Replacing the setup only affects nodes created afterwards; nodes already built keep the
        /// state they restored at creation.
        /// </summary>
        public LongTermExperimentSetup Configuration
        {
            get { return this.m_configuration; }
            set { this.m_configuration = value; }
        }

        /// <summary>
        /// Counts every node returned by any overload, including channel children built inside the
        /// device overload, and is only reset by the constructor.
        /// </summary>
        public uint NumberOfNodesCreated
        {
            get { return this.m_numberOfNodesCreated; }
        }
        public TreeNode NewNode(IDevice device, RalleLin.LongTermTracking.DeviceStatusMonitor statusMonitor)
        {
            TreeNode result;
            result = new TreeNode(device.GetSerial());
            LongTermSetup_DeviceStatus longTermSetup_DeviceStatus;
            longTermSetup_DeviceStatus = new LongTermSetup_DeviceStatus(device, statusMonitor);
            longTermSetup_DeviceStatus.Source = device.GetSerial();
            result.Tag = longTermSetup_DeviceStatus;
            // The Tag must be assigned first, because the restore step reads the setup item back
            // from the Tag.
            RestoreConfigurationOfNode(result);
            m_numberOfNodesCreated = m_numberOfNodesCreated + 1;
            return result;
        }

        public TreeNode NewNode(IAnalysisMode analysisMode, ISpectrumDevice spectrumDevice, int channel)
        {
            IAnalysisController analysisController;
            analysisController = analysisMode.NewController();
            TreeNode result;
            ushort channelindex;
            // The int channel is narrowed to ushort for the controller options and the channel
            // identifier, while the monitor below still receives the int value.
            channelindex = (ushort) (channel);
            analysisController.Options.ChannelIndex = channelindex;
            LongTermSetup_AnalysisResult longTermSetup_AnalysisResult;
            IParameterMonitor resultMonitor;
            // Controllers that handle several channels get a monitor bound to this channel; all
            // others get a plain result monitor over the whole controller.
            if (analysisController as IMultipleChannelAnalysisController is not null )
            {
                bool includeDebugParameters;
                includeDebugParameters = m_includeDebugParameters;
                resultMonitor = new AnalysisResultMonitorWithChannel(analysisMode.NewResult(), (analysisController as IMultipleChannelAnalysisController), channel, includeDebugParameters);
            }
            else
            {
                bool includeDebugParameters;
                includeDebugParameters = m_includeDebugParameters;
                resultMonitor = new AnalysisResultMonitor(analysisMode.NewResult(), analysisController, includeDebugParameters);
            }

            result = new TreeNode(string.Format("{0}:{1}", spectrumDevice.GetSerial(), spectrumDevice.GetChannelIdentifier(channelindex)));
            // Monitors that carry their own channel index are told the channel too, so channel 2
            // is set both on the controller options and on the monitor.
            if (resultMonitor as IParameterMonitorWithChannelIndex is not null )
            {
                IParameterMonitorWithChannelIndex parameterWithChannelIndex;
                parameterWithChannelIndex = resultMonitor as IParameterMonitorWithChannelIndex;
                parameterWithChannelIndex.ChannelIndex = channel;
                resultMonitor = parameterWithChannelIndex;
            }

            longTermSetup_AnalysisResult = new LongTermSetup_AnalysisResult(analysisController, resultMonitor);
            longTermSetup_AnalysisResult.Source = string.Format("{0}:{1}", spectrumDevice.GetSerial(), spectrumDevice.GetChannelIdentifier(channelindex));
            result.Tag = longTermSetup_AnalysisResult;
            RestoreConfigurationOfNode(result);
            m_numberOfNodesCreated = m_numberOfNodesCreated + 1;
            return result;
        }

        public TreeNode NewNode(IAnalysisMode analysisMode, IAnalysisController controller, ISpectrumDevice spectrumDevice)
        {
            TreeNode result;
            result = new TreeNode(spectrumDevice.GetSerial());
            IMultipleChannelSpectrumDevice multipleChannelSpectrumDevice = spectrumDevice as IMultipleChannelSpectrumDevice;
            if (null != multipleChannelSpectrumDevice)
            {
                // Channel children are added only when the device reports more than one channel,
                // so a single-channel device gets a node with no children.
                if (multipleChannelSpectrumDevice.OSAChannels.Length > 1)
                {
                    OSAChannel[] osaChannels = multipleChannelSpectrumDevice.OSAChannels;
                    for (int channelIndex = 0; channelIndex < osaChannels.Length; ++channelIndex)
                    {
                        OSAChannel osaChannel = osaChannels[channelIndex];
                        // Reference channels are listed only for advanced users. Example: three
                        // channels where channel 0 is a reference give children for channels 1 and
                        // 2, plus the parent, so the count rises by 3.
                        if ((!osaChannel.IsReferenceChannel()) || m_userExpLevel == UserExperienceLevel.Advanced)
                        {
                            result.Nodes.Add(this.NewNode(analysisMode, spectrumDevice, channelIndex));
                        }

                    }

                }

            }
            // The parent node's own result item uses the caller's controller, not one made per
            // channel.
            LongTermSetup_AnalysisResult longTermSetup_AnalysisResult;
            bool includeDebugParameters;
            includeDebugParameters = m_includeDebugParameters;
            longTermSetup_AnalysisResult = new LongTermSetup_AnalysisResult(controller, new RalleLin.LongTermTracking.AnalysisResultMonitor(analysisMode.NewResult(), controller, includeDebugParameters));
            longTermSetup_AnalysisResult.Source = spectrumDevice.GetSerial();
            result.Tag = longTermSetup_AnalysisResult;
            RestoreConfigurationOfNode(result);
            m_numberOfNodesCreated = m_numberOfNodesCreated + 1;
            return result;
        }

        /// <summary>
        /// Node for one trace of a display view, e.g. "Interferogram Trace 2"; the controller is
        /// set up to analyse that trace.
        /// </summary>
        public TreeNode NewNode(IAnalysisMode analysisMode, IAnalysisController controller, RalleLin.Data.Trace trace, DisplayView displayView)
        {
            string viewName;
            switch (displayView)
            {
                case DisplayView.Interferogram: viewName = "Interferogram"; break;
                case DisplayView.RawInterferogram: viewName = "Raw Interferogram"; break;
                case DisplayView.RawSpectrum: viewName = "Raw Spectrum"; break;
                case DisplayView.OscilloscopeSampling: viewName = "Oscilloscope Sampling"; break;
                default: viewName = "Spectrum"; break;
            }
            // View names not matched above, Spectrum included, fall back to "Spectrum".
            string traceName = viewName + " Trace " + RalleLin.Data.Trace.GetLetterStringFromIndex((uint)trace.Index, displayView);
            TreeNode result = new TreeNode(traceName);
            // The shared input configures the caller's controller to analyse this view and trace
            // before the result item wraps it.
            m_input.SetupAnalysisControllerForTraceAnalysis(controller, displayView, (uint)trace.Index);

            LongTermSetup_AnalysisResult longTermSetup_AnalysisResult = new LongTermSetup_AnalysisResult(controller, new AnalysisResultMonitor(analysisMode.NewResult(), controller, m_includeDebugParameters));
            longTermSetup_AnalysisResult.Source = traceName;
            longTermSetup_AnalysisResult.AnalyzedView = displayView;
            longTermSetup_AnalysisResult.Index = trace.Index;
            longTermSetup_AnalysisResult.xAxisUnit = trace.data.GetXAxisUnit();
            longTermSetup_AnalysisResult.yAxisUnit = trace.data.GetYAxisUnit();
            result.Tag = longTermSetup_AnalysisResult;
            RestoreConfigurationOfNode(result);
            m_numberOfNodesCreated = m_numberOfNodesCreated + 1;
            return result;
        }

        /// <summary>
        /// With no previous setup the node keeps its defaults, unchecked with unrestored
        /// parameters. Otherwise the item's SerializedName is the key, both for the check state and
        /// for the saved parameters.
        /// </summary>
        private void RestoreConfigurationOfNode(TreeNode newNode)
        {
            if (null != m_configuration)
            {
                // Tags that are not setup items are skipped and only counted.
                LongTermSetupItem treeItem = newNode.Tag as LongTermSetupItem;
                if (null != treeItem)
                {
                    newNode.Checked = m_configuration.IsMonitorEnabled(treeItem.SerializedName);
                    {
                        m_configuration.RestoreParameters(treeItem.SerializedName, treeItem.parameters);
                    }
                }

                GC.KeepAlive(this);
            }

        }

        LongTermExperimentSetup m_configuration;
        TimeSeriesSetup_TreeBuilderInput m_input;
        bool m_includeDebugParameters;
        UserExperienceLevel m_userExpLevel;
        uint m_numberOfNodesCreated;
    }

}
