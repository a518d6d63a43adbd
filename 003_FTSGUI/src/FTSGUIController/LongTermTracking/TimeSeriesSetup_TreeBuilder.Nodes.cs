using System.Collections.Generic;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.LongTermTracking;

namespace FTSGUIController.LongTermTracking
{
    partial class TimeSeriesSetup_TreeBuilder
    {
        /// <summary>
        /// Adds one root node per analysis mode that has trackable parameters and accepts at least
        /// one trace or device; its children are the traces or devices it can analyse.
        /// </summary>
        private void AddAnalysisModesToTree(TreeView tree)
        {
            // The parameter finder gives null when there is nothing to analyse.
            if (null == m_trackableAnalysisParameters)
                return;

            foreach (KeyValuePair<IAnalysisMode, AnalysisResultMonitor> analysis in m_trackableAnalysisParameters)
            {
                if (!m_input.AnalysisResult_HasParameters(analysis.Value))
                    continue;

                TreeNode modeNode = new TreeNode(analysis.Key.Name);
                if (AddThisAnalysisModeToTree(modeNode, analysis.Key))
                    tree.Nodes.Add(modeNode);
            }
        }

        /// <summary>
        /// Adds a root node with one child per device whose status has trackable parameters.
        /// </summary>
        private void AddDeviceStatusToTree(TreeView tree)
        {
            // The parameter finder gives null when no device is connected.
            if (null == m_trackableInstrumentParameters)
                return;

            TimeSeriesSetup_TreeNodeFactory nodeFactory = new TimeSeriesSetup_TreeNodeFactory(m_input, m_includeDebugParameters, m_userExpLevel, m_previousConf);
            TreeNode statusNode = new TreeNode("Device Status");
            foreach (KeyValuePair<IDevice, DeviceStatusMonitor> device in m_trackableInstrumentParameters)
            {
                RalleLin.LongTermTracking.Parameters.ParameterIdentifyer[] possibleParameters = device.Value.GetPossibleParameters();
                if (possibleParameters == null || possibleParameters.Length == 0)
                    continue;

                statusNode.Nodes.Add(nodeFactory.NewNode(device.Key, device.Value));
            }

            if (nodeFactory.NumberOfNodesCreated != 0)
                tree.Nodes.Add(statusNode);
        }
    }
}
