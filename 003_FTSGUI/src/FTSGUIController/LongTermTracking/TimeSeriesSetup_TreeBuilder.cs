/*
 * Fills a WinForms TreeView with the analysis modes and device statuses that can be tracked over
 * time, passing every question about traces, devices, controllers and parameters to a
 * TimeSeriesSetup_TreeBuilderInput. PopulateTree drives a build: it clears the tree, refreshes the
 * parameter dictionaries, stores the debug and experience-level flags, then adds nodes and selects
 * a starting node. For a trace-based analysis mode, each display view is tried in turn, and each
 * non-empty trace whose index the configured controller accepts gets one node from a
 * TimeSeriesSetup_TreeNodeFactory. Other modes get one node per accepted spectrum device. A
 * previous configuration, when set beforehand, is handed to every factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using RalleLin.Analysis;
using System.Windows.Forms;
using RalleLin.LongTermTracking;
using System.Xml.Linq;
using RalleLin.Settings;
using RalleLin.Data;

namespace FTSGUIController.LongTermTracking
{
    /// <summary>
    /// Interfaces between the FTS code and the TreeView component used to build a LongTermExperimentSetup.
    /// </summary>
    partial class TimeSeriesSetup_TreeBuilder
    {

        public TimeSeriesSetup_TreeBuilder(TimeSeriesSetup_TreeBuilderInput input)
        {
            this.m_input = input;
        }

        public void SetPreviousConfiguration(XElement conf)
        {
            // The XML is parsed once here and kept for the node factories made later, so it must
            // be set before PopulateTree to affect the nodes built.
            this.m_previousConf = new LongTermExperimentSetup(conf);
        }

        public void PopulateTree(TreeView tree, bool addDebugParameters, UserExperienceLevel userExpLevel)
        {
            tree.Nodes.Clear();
            // The parameter dictionaries are rebuilt on every call, so they always match the debug
            // flag of the current build.
            BuildParameterDictionary(addDebugParameters);
            m_initiallySelectedNode = null;
            // These flags are stored before the add passes because the node factories take them
            // from the fields.
            m_includeDebugParameters = addDebugParameters;
            m_userExpLevel = userExpLevel;

            AddAnalysisModesToTree(tree);
            AddDeviceStatusToTree(tree);

            tree.ExpandAll();

            // Nodes collection may be changed during the above procedures
            TreeNodeCollection nodes = tree.Nodes;
            if(nodes.Count > 0)
            {
                // Fallback when no node was chosen during the add passes: the first child of the
                // first root node, if that root has any descendants; otherwise SelectedNode is set
                // to null.
                if (null == m_initiallySelectedNode && nodes[0].GetNodeCount(true) > 0)
                    m_initiallySelectedNode = nodes[0].Nodes[0];

                tree.SelectedNode = m_initiallySelectedNode;
            }

        }

        public int[] GetTracesCheck(DisplayView displayView, IAnalysisMode analysisMode)
        {
            // We only need to handle the case in which analysis mode acts on traces in DisplayView

            if(!m_input.AnalysisModeOperatesOnTracesInDisplayView(analysisMode, displayView))
                return null;

            // One slot per accepted trace, filled from the front in the order NonEmptyTraces
            // yields them, with unused slots left at -1. Example: accepted traces with indices 0
            // and 3 give {0, 3, -1, -1, ...}.
            int[] traceIndices = new int[26];
            for(int i = 0; i < 26; ++i)
                traceIndices[i] = -1;


            if(m_input.AnalysisModeOperatesOnTraces(analysisMode)) {
                ITraceCollection traces = m_input.GetTraceCollection(displayView);

                int cntr = 0;
                foreach(Trace curTrace in traces.NonEmptyTraces())
                {
                    // A fresh controller is made for each trace and loaded with the saved user
                    // settings, because the acceptance test writes the trace index and view into
                    // its options.
                    IAnalysisController controller = analysisMode.NewController();
                    m_input.SetupController(controller);
                    if(m_input.ControllerAcceptsInputTraceInDisplayView(controller, displayView, curTrace.Index))
                    {
                        traceIndices[cntr] = curTrace.Index;
                        cntr++;
                    }

                }
            }

            return traceIndices;
        }



        /** 
         * \brief Gets the physical parameters measured by the analysis mode.
         */
        public AnalysisResultMonitor ListParameters(IAnalysisMode mode, bool addDebugParameters)
        {
            return m_input.GetAnalysisParameters(mode, addDebugParameters);
        }


        /*
         * \brief Builds the dictionaries with possible parameters
         */
        private void BuildParameterDictionary(bool addDebugParameters)
        {
            m_trackableAnalysisParameters = m_input.GetAnalysisParameters(addDebugParameters);

            m_trackableInstrumentParameters = m_input.GetDeviceParameters(addDebugParameters);
        }






        /// <summary>
        /// Adds one child node per non-empty trace in the view whose controller accepts it and
        /// returns whether any node was made. Returns false without touching the tree when the mode
        /// does not handle this view.
        /// </summary>
        private bool AddAnalysisOnTraces(TreeNode tree, IAnalysisMode analysisMode, DisplayView displayView)
        {
            // We only need to handle the case in which analysis mode acts on traces in DisplayView
            if(!m_input.AnalysisModeOperatesOnTracesInDisplayView(analysisMode, displayView))
                return false;

            ITraceCollection traces = m_input.GetTraceCollection(displayView);


            TimeSeriesSetup_TreeNodeFactory nodeFactory = new TimeSeriesSetup_TreeNodeFactory(m_input, m_includeDebugParameters, m_userExpLevel,  m_previousConf);

            IAnalysisController controller;
            foreach(Trace curTrace in traces.NonEmptyTraces())
            {
                controller = analysisMode.NewController();
                m_input.SetupController(controller);

                if(m_input.ControllerAcceptsInputTraceInDisplayView(controller, displayView, curTrace.Index)) {
                    tree.Nodes.Add(nodeFactory.NewNode(analysisMode, controller, curTrace, displayView));

                }

            }

            // Each call creates its own factory, so this count covers only the nodes added by this
            // call.
            return nodeFactory.NumberOfNodesCreated != 0;
        }


        /// <summary>
        /// Spectrum-device counterpart of AddAnalysisOnTraces: each device that its controller
        /// accepts gets one child node.
        /// </summary>
        private bool AddAnalysisOnDevice(TreeNode tree, IAnalysisMode analysisMode)
        {
            ISpectrumDevice[] devices = m_input.GetSpectrumDevices();

            var nodeFactory = new TimeSeriesSetup_TreeNodeFactory(m_input, m_includeDebugParameters, m_userExpLevel, m_previousConf);

            IAnalysisController controller;

            for(int i = 0; i < devices.Length; ++i)
            {
                ISpectrumDevice device = devices[i];

                // A new controller is made for each device, because ControllerAcceptsInputDevice
                // adds that device's serial as an option key.
                controller = analysisMode.NewController();

                if(m_input.ControllerAcceptsInputDevice(controller, device))
                {
                    tree.Nodes.Add(nodeFactory.NewNode(analysisMode, controller, device));
                }
            }

            return nodeFactory.NumberOfNodesCreated != 0;
        }

        private bool AddThisAnalysisModeToTree(TreeNode tree, IAnalysisMode analysisMode)
        {
            if(m_input.AnalysisModeOperatesOnTraces(analysisMode))
            {
                bool atLeastOneNodeCreated = false;
                // Every value of the DisplayView enum is tried; views the mode does not handle add
                // nothing.
                foreach(DisplayView displayView in Enum.GetValues(DisplayView.Spectrum.GetType()))
                {
                    bool nodesCreated = AddAnalysisOnTraces(tree, analysisMode, displayView);

                    // Once any view has created a node the flag stays true, so the result is an OR
                    // over all views.
                    if(!atLeastOneNodeCreated && !nodesCreated)
                        atLeastOneNodeCreated = false;
                    else
                        atLeastOneNodeCreated = true;
                }
                return atLeastOneNodeCreated;
            }

            return AddAnalysisOnDevice(tree, analysisMode);
        }

        private bool m_includeDebugParameters;
        private RalleLin.Settings.UserExperienceLevel m_userExpLevel;


        private TimeSeriesSetup_TreeBuilderInput m_input;

        private Dictionary<IAnalysisMode, RalleLin.LongTermTracking.AnalysisResultMonitor> m_trackableAnalysisParameters;
        private Dictionary<RalleLin.IDevice, RalleLin.LongTermTracking.DeviceStatusMonitor> m_trackableInstrumentParameters;

        private TreeNode m_initiallySelectedNode;
        private LongTermTracking.LongTermExperimentSetup m_previousConf;
    }
}
