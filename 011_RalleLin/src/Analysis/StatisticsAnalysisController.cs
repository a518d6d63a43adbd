/*
 * Runs statistics analysis on the analyzed trace and converts the result to the displayed units.
 * The Raman excitation wavelength is read from the active trace, written into the options before
 * every run, and used again for the x-axis unit of the result. The analysis range is initialized
 * by the analyzer: through InitializeSettings with automatic setup off, or through RunAutoSetup
 * with it on. The base class reaches the analyzer through Analyzer().
 */
using System;
using System.Linq;
using RalleLin.Data;
using RalleLin.Analysis.AutoSetup;
using System.Xml.Serialization;

namespace RalleLin.Analysis
{
    public class StatisticsAnalysisController : AnalysisControllerForAllModes
    {
        StatisticsAnalysisOptions _options;
        StatisticsAnalyzer _analyzer; // no "readonly" because of internal constructor used for unit tests.
        StatisticsData _lastResult;

        
        public StatisticsAnalysisController( IAnalysisMode mode ) :
            base( mode )
        {
            // Options start with the excitation wavelength of the trace that is active when the
            // controller is created.
            _options = new StatisticsAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            _analyzer = new StatisticsAnalyzer(new SelteTia.LibraryAnalysis());
            _analyzer.AutoSetup = new StatisticsAnalysisAutoSetup();
        }

        internal StatisticsAnalysisController(IAnalysisMode mode, StatisticsAnalyzer analyzer) :
            base(mode)
        {
            _options = new StatisticsAnalysisOptions(this, GetRamanExcitationWavelengthFromActiveTrace());
            _analyzer = analyzer;
            // An injected analyzer also gets the statistics auto-setup object.
            _analyzer.AutoSetup = new StatisticsAnalysisAutoSetup();
        }


        public override IAnalysisController Clone()
        {
            // The clone receives this controller's analyzer instance.
            StatisticsAnalysisController analyst = new StatisticsAnalysisController( Mode(), _analyzer );
            // We have to create the cloned options here, because the right controller is not registered yet on the cloned options.
            analyst._options = (StatisticsAnalysisOptions)_options.Clone();
            analyst._options.Controller = analyst;
            if ( _lastResult != null )
            {
                analyst._lastResult = (StatisticsData)_lastResult.Clone();
            }
            return analyst;
        }

        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                // Values of any other options type, and null, are ignored.
                if ( value as StatisticsAnalysisOptions != null )
                {
                    _options = value as StatisticsAnalysisOptions;
                }
            }
        }

        public override IAnalysisResult LastResult
        {
            get
            {
                return _lastResult;
            }
        }

        public override bool IsValidInput( IAnalysisInputDataSet inputData )
        {
            return _analyzer.IsValidInput( inputData, _options );
        }

        public override void InitializeSettings( DisplayRange? displayedRange )
        {
			// Only acts when both options and data exist. It passes false, whereas RunAutoSetup
			// passes true.
			if (Options != null && _data != null) {
				_analyzer.InitializeAnalysisRange (_data, Options, displayedRange, false);
			}
        }

        public override IAnalysisResult Update()
        {           
            if ( _data == null || _options == null )
            {
                return _lastResult;
            }
            try
            {
                _analyzer.SetInputData( _data );
                _options.UpdateExcitationWavelength(GetRamanExcitationWavelengthFromActiveTrace());
                // The displayed units are taken before the run, from the previous result, and
                // applied to the new one afterwards.
                var units = _analyzer.GetDisplayedUnitsOfAnalyzedTrace( _lastResult, _data, _options );
                _lastResult = _analyzer.Run( _options ) as StatisticsData;
                _lastResult.SetXAxisUnit( units.Item1, this.GetRamanExcitationWavelengthFromActiveTrace() );
                _lastResult.SetYAxisUnit( units.Item2 );

                UpdateView();
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (NullReferenceException e)
            {
                // This path records the message but neither updates the view nor notifies
                // listeners.
                _lastResult = new StatisticsData();
                _lastResult.ErrorMessage = e.Message;
                return _lastResult;
            }
            catch (Exception e)
            {
                _lastResult = new StatisticsData();
                _lastResult.ErrorMessage = e.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _options);
                // The error result also records which view was analysed, so the view can show it.
                _lastResult.analyzedView = _analyzer.InputData.AnalyzedView(_options);
                UpdateView();
                return _lastResult;
            }
        }

        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            // The unit arguments are not used. A full rerun picks up the displayed units.
            this.Update();
        }

        protected override void UpdateView()
        {
            if (View != null)
            {
                View.Result = _lastResult;
                View.Options = _options;
                View.UpdateResult();
            }
        }

        internal override TraceAnalyzerForAllModes Analyzer()
        {
            return _analyzer;
        }

        void SetUnitOfResult()
        {
            _analyzer.SetToDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _options);
        }

        //----------------------------------------------------------------------
        # region Autosetup functions
        //----------------------------------------------------------------------

        // Implement RunAutoSetup from the AnalysisController base class
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            _analyzer.InitializeAnalysisRange(_data, _options, setupOptions.DisplayedRange, true);
        }
        #endregion
    }
}
