/*
 * Answers the tree builder's questions by wrapping an analysis manager, parameter finder, user
 * settings and fixed-marker controller, each supplied through a Register method before use.
 * Trace-based modes are recognised by the option names their controllers list. Whether a trace or
 * device is accepted is tested by writing it into a controller's options and asking the controller
 * to validate the manager's current input data. Parameter queries go through a parameter finder
 * that is created lazily from the input data's device manager when none was registered. The query
 * methods are virtual, so a subclass can replace any of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.LongTermTracking;

namespace FTSGUIController.LongTermTracking
{
    public class TimeSeriesSetup_TreeBuilderInput
    {

        public TimeSeriesSetup_TreeBuilderInput() { }

        #region Initialization


        public void RegisterAnalysisManager(IAnalysisManager analyzer)
        {
            this.m_analysisManager = analyzer;
        }

        public void RegisterParameterFinder(LongTermParameterFinder pManager)
        {
            this.m_parameterFinder = pManager;
        }

        public void RegisterUserSettings(SoftwareSettings settings)
        {
            this.m_settings = settings;
        }

        public void RegisterFixedMarkers(FixedMarkerAnalysisController fMarker)
        {
            this.m_fixedMarkers = fMarker;
        }


        #endregion

        #region utility functions



        public virtual bool AnalysisResult_HasParameters(AnalysisResultMonitor result)
        {
            // A null array and an empty array both count as having no parameters.
            RalleLin.LongTermTracking.Parameters.ParameterIdentifyer[] params_ = result.GetPossibleParameters();
            return params_ != null && params_.Length > 0;
        }



        public virtual bool AnalysisModeOperatesOnTraces(IAnalysisMode analysisMode)
        {
            // This controller is made only to read its option names; a mode counts as trace-based
            // if it lists a trace index option or a data view option.
            IAnalysisController traceAnalysis = analysisMode.NewController();

            HashSet<string> parameters = traceAnalysis.Options.ListAllParameters();

            return parameters.Contains(FTSAnalysisOptions.TraceIndex) || parameters.Contains(FTSAnalysisOptions.DataView);
        }






        /// <summary>
        /// A trace-based mode without a data view option analyses the spectrum view only.
        /// </summary>
        public virtual bool AnalysisModeOperatesOnTracesInDisplayView(IAnalysisMode analysisMode, DisplayView view)
        {
            if(!AnalysisModeOperatesOnTraces(analysisMode))
                return false;

            HashSet<string> parameters = analysisMode.NewController().Options.ListAllParameters();
            // Example: a mode listing TraceIndex but not DataView passes for Spectrum and fails
            // for Interferogram.
            return parameters.Contains(FTSAnalysisOptions.DataView) || DisplayView.Spectrum == view;
        }

        public virtual bool ControllerAcceptsInputTraceInDisplayView(IAnalysisController controller, DisplayView view, int traceIndex)
        {
            // Set the controller to use this input
            controller.Options.Parameters[FTSAnalysisOptions.TraceIndex] = new PhysicalValue((Double)traceIndex, new NoUnit());
            // These writes change the caller's controller, which stays set to this trace and view
            // afterwards; the DisplayView is stored as its numeric enum value.
            controller.Options.Parameters[FTSAnalysisOptions.DataView] = new PhysicalValue((Double)view, new NoUnit());

            // Validity is judged against whatever input data the analysis manager holds at the
            // time of the call.
            return controller.IsValidInput(m_analysisManager.GetInputData());
        }


        public virtual bool ControllerAcceptsInputDevice(IAnalysisController controller, IDevice device)
        {
            // The device is selected by adding an option keyed by its serial, with a zero
            // placeholder value.
            controller.Options.Parameters[device.GetSerial()] = new PhysicalValue(0.0, new NoUnit());

            return controller.IsValidInput(m_analysisManager.GetInputData());
        }

        public virtual ITraceCollection GetTraceCollection(DisplayView view)
        {
            // Each supported view maps to one trace collection of the input. A missing input or
            // collection throws instead of returning null, so callers can use the result directly.
            IAnalysisInputDataSet input = m_analysisManager.GetInputData();
            if(null == input)
                throw new Exception("No input data was set to the analysis manager. Cannot construct view with traceable parameters");

            if(DisplayView.Spectrum == view)
            {
                if(null == input.SpectrumTraces)
                    throw new Exception("No data of spectrum traces was set to the analysis manager. Cannot construct view with traceable parameters");
                return input.SpectrumTraces;
            }
            else if(DisplayView.Interferogram == view)
            {
                if(null == input.InterferogramTraces)
                    throw new Exception("No data of interferogram traces was set to the analysis manager. Cannot construct view with traceable parameters");
                return input.InterferogramTraces;
            }
            else if(DisplayView.RawInterferogram == view)
            {
                if(null == input.RawInterferogramTraces)
                    throw new Exception("No data of raw interferogram traces was set to the analysis manager. Cannot construct view with traceable parameters");
                return input.RawInterferogramTraces;
            }
            else if(DisplayView.OscilloscopeSampling == view)
            {
                if(null == input.OscilloscopeSamplingTraces)
                    throw new Exception("No data of oscilloscope sampling traces was set to the analysis manager. Cannot construct view with traceable parameters");
                return input.OscilloscopeSamplingTraces;
            }
            else if(DisplayView.RawSpectrum == view)
            {
                if(null == input.RawSpectrumTraces)
                    throw new Exception("No data of raw spectrum traces was set to the analysis manager. Cannot construct view with traceable parameters");
                return input.RawSpectrumTraces;
            }
            // Reached for any DisplayView value not handled by the branches above.
            throw new NotImplementedException("Only Spectrum and Interferogram modes implemented");

        }

        public virtual void SetupAnalysisControllerForTraceAnalysis(IAnalysisController traceAnalysis, DisplayView view, UInt32 traceIndex)
        {
            // The trace's own data is needed so that the x limits and threshold unit can be fitted
            // to it; a missing view collection throws from GetTraceCollection.
            ITraceData curTrace = this.GetTraceCollection(view).GetTrace(traceIndex).data;
            Setup_LongTerm_AnalysisMode(traceAnalysis, traceIndex, curTrace, view);
        }



        public virtual Dictionary<IAnalysisMode, AnalysisResultMonitor> GetAnalysisParameters(bool addDebugParameters)
        {
            // Makes sure a finder exists before every query; see SetupParameterFinder.
            SetupParameterFinder();
            return m_parameterFinder.GetAnalysisParameters(addDebugParameters);
        }

        /**
         * \brief Get the list of parameters of a particular analysis mode
         */
        public virtual AnalysisResultMonitor GetAnalysisParameters(IAnalysisMode mode, bool addDebugParameters)
        {
            SetupParameterFinder();
            return m_parameterFinder.GetAnalysisParameters(mode, addDebugParameters);
        }



        public virtual Dictionary<IDevice, DeviceStatusMonitor> GetDeviceParameters(bool addDebugParameters)
        {
            SetupParameterFinder();
            return m_parameterFinder.GetDeviceParameters(addDebugParameters);
        }




        public virtual ISpectrumDevice[] GetSpectrumDevices()
        {
            IAnalysisInputDataSet input = m_analysisManager.GetInputData();
            if(null == input)
                throw new Exception("No input data was set to the analysis manager. Cannot construct view with traceable parameters");

            IDeviceManager manager = input.DeviceManager;
            if(null == manager)
                throw new Exception("No device manager was set to the analysis manager. Cannot construct view with traceable parameters");

            return manager.ListAll<ISpectrumDevice>();
        }


        public virtual void SetupController(IAnalysisController controller)
        {
            SoftwareSettings settings = this.m_settings;
            if(settings != null && settings.AnalysisSettings != null)
            {
                // Stored settings are keyed by the full type name of the controller's mode. When
                // there are no settings, or no entry for that mode, the controller keeps its
                // current options.
                string mode = controller.Mode().GetType().ToString();
                if(settings.AnalysisSettings.ContainsKey(mode))
                {
                    var _settings = this.m_settings;
                    controller.Options.DeSerialize(_settings.AnalysisSettings[mode]);
                }
            }

        }
        #endregion



        private void SetupParameterFinder()
        {
            // The finder is created only once. A finder registered through RegisterParameterFinder
            // is used as it is, without the fixed-marker registration below. Creating one here
            // needs the analysis manager to hold input data already.
            if(null == m_parameterFinder)
            {
                m_parameterFinder = new LongTermParameterFinder(m_analysisManager.GetInputData().DeviceManager, m_analysisManager);
                // Must be alway after
                m_parameterFinder.RegisterAdditionalController(m_fixedMarkers);
            }
        }

        private void Setup_LongTerm_AnalysisMode(IAnalysisController traceAnalysis, UInt32 traceIndex, ITraceData curTrace, RalleLin.DisplayView view)
        {

            // Each option is set only if the controller lists it, so controllers without a given
            // option are left untouched.
            HashSet<string> parameters = traceAnalysis.Options.ListAllParameters();

            if(parameters.Contains(FTSAnalysisOptions.TraceIndex))
            {
                traceAnalysis.Options.Parameters[FTSAnalysisOptions.TraceIndex] = new PhysicalValue((Double)traceIndex, new NoUnit());
            }
            if(parameters.Contains(FTSAnalysisOptions.DataView))
            {
                traceAnalysis.Options.Parameters[FTSAnalysisOptions.DataView] = new PhysicalValue((Double)view, new NoUnit());
            }

            if(parameters.Contains(FTSAnalysisOptions.Average))
            {
                // Avoid average
                traceAnalysis.Options.Parameters[FTSAnalysisOptions.Average] = new PhysicalValue(1, new NoUnit());
            }

            // The presence of XMin alone starts the x-limit setup, which also reads and writes
            // XMax.
            if(parameters.Contains(FTSAnalysisOptions.XMin))
            {
                SetupXLimits(traceAnalysis, curTrace);
            }

            if(parameters.Contains(FTSAnalysisOptions.Threshold))
            {
                SetupThreshold(traceAnalysis, curTrace);
            }
        }

        private void SetupThreshold(IAnalysisController traceAnalysis, ITraceData curTrace)
        {
            PhysicalValue threshold = new PhysicalValue();

            // An existing threshold is kept; only a missing one is filled in, using the trace's
            // y-axis unit.
            if(!traceAnalysis.Options.Parameters.TryGetValue(FTSAnalysisOptions.Threshold, out threshold))
            {
                // 0 is invalid
                traceAnalysis.Options.Parameters[FTSAnalysisOptions.Threshold] = new PhysicalValue(0, curTrace.GetYAxisUnit());
            }
        }
        private void SetupXLimits(IAnalysisController traceAnalysis, ITraceData curTrace)
        {
            PhysicalValue theXMin = new PhysicalValue();
            PhysicalValue theXMax = new PhysicalValue();

            // Stored limits are kept only when both exist and the trace's x range covers them,
            // with the Raman excitation wavelength passed to the containment check. Example: a
            // trace spanning 400 to 4000 with stored limits 300 to 500 fails the check, so both
            // limits are reset to 400 and 4000 in the trace's x unit.
            if(traceAnalysis.Options.Parameters.TryGetValue(FTSAnalysisOptions.XMin, out theXMin) &&
                traceAnalysis.Options.Parameters.TryGetValue(FTSAnalysisOptions.XMax, out theXMax))
            {
                XAxisRange currentDataRange = new XAxisRange(curTrace.XMin, curTrace.XMax, curTrace.GetXAxisUnit());
                // Both stored limits are read in XMax's unit.
                XAxisRange theLimitsRange = new XAxisRange(theXMin.value, theXMax.value, theXMax.unit);

                // An ArgumentException thrown by Contains itself is handled the same way as a
                // failed check.
                try
                {
                    if(!currentDataRange.Contains(theLimitsRange, curTrace.ExcitationWavelengthRaman))
                        throw new ArgumentException();
                }
                catch(ArgumentException) // if current range not able to cover stored limits
                {
                    traceAnalysis.Options.Parameters[FTSAnalysisOptions.XMin] = new PhysicalValue(curTrace.XMin, curTrace.GetXAxisUnit());
                    traceAnalysis.Options.Parameters[FTSAnalysisOptions.XMax] = new PhysicalValue(curTrace.XMax, curTrace.GetXAxisUnit());
                }


            }
            else
            {
                // Without both stored limits, the full data range of the trace is used.
                traceAnalysis.Options.Parameters[FTSAnalysisOptions.XMin] = new PhysicalValue(curTrace.XMin, curTrace.GetXAxisUnit());
                traceAnalysis.Options.Parameters[FTSAnalysisOptions.XMax] = new PhysicalValue(curTrace.XMax, curTrace.GetXAxisUnit());
            }
        }

        private IAnalysisManager m_analysisManager;
        private LongTermParameterFinder m_parameterFinder;
        private FixedMarkerAnalysisController m_fixedMarkers;
        private SoftwareSettings m_settings;

    }
}
