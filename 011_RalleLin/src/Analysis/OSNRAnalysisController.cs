/*
 * Computes OSNR from the peaks found by an internal peak-track controller. That controller's
 * options are exposed as this controller's Options, and its OnUpdate event calls Update here, so
 * each peak-track run is followed by an OSNR run. Update reuses the peak tracker's last result and
 * runs the peak tracker itself only when no such result exists, then passes the peaks to an
 * OSNRAnalyzer. A failed run leaves an OSNRData in nanometers air that carries the exception
 * message.
 */
using System;
using System.Linq;
using RalleLin.Data;
using System.Xml.Serialization;

namespace RalleLin.Analysis
{
    public class OSNRAnalysisController : AnalysisController
    {
        /// <summary>
        /// Supplies both the options and the peak results that the OSNR analysis uses. Its update
        /// events drive this controller.
        /// </summary>
        PeakTrackAnalysisController _internalPeakTrackController;        
        TraceAnalyzer _analyzer; // no readonly because it's needed for unit tests.
        
        OSNRData _lastResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="OSNRAnalysisController"/> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="peakTrackAnalyzer">The peak track analyzer.</param>
        public OSNRAnalysisController( IAnalysisMode mode, PeakTrackAnalysisController peakTrackAnalyzer ) :
            base( mode )
        {
            // Besides storing the controller, this subscribes to its OnUpdate event.
            SetPeakTrackController( peakTrackAnalyzer );
            _analyzer = new OSNRAnalyzer(new SelteTia.LibraryAnalysis());
        }

        internal OSNRAnalysisController( IAnalysisMode mode, PeakTrackAnalysisController peakTrackAnalyzer, TraceAnalyzer osnranalyzer ) :
            base( mode )
        {
            SetPeakTrackController( peakTrackAnalyzer );
            _analyzer = osnranalyzer;
        }

        
        public override IAnalysisController Clone()
        {
            // The clone gets its own copy of the peak tracker, so the copy's update events drive
            // the clone. The analyzer instance is shared with the clone.
            OSNRAnalysisController analyst = new OSNRAnalysisController( Mode(), (PeakTrackAnalysisController)_internalPeakTrackController.Clone(), _analyzer);
            if ( _lastResult != null )
            {
                analyst._lastResult = (OSNRData)_lastResult.Clone();
            }
            return analyst;
        }

        public override IAnalysisOptions Options
        {
            get
            {
                // This controller has no options object of its own, so reads and writes go to the
                // peak tracker.
                return _internalPeakTrackController.Options;
            }
            set
            {
                PeakTrackAnalysisOptions options = value as PeakTrackAnalysisOptions;
                if ( options != null )
                {
                    _internalPeakTrackController.Options = options;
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
            return _analyzer.IsValidInput( inputData, _internalPeakTrackController.Options );
        }

        public override void SetInputData( IAnalysisInputDataSet inputData )
        {
            // The base class stores the data first. The peak tracker then gets the same data and
            // has its settings initialized with no displayed range.
            base.SetInputData( inputData );
            _internalPeakTrackController.SetInputData( inputData );
            _internalPeakTrackController.InitializeSettings( null );
        }

        public override IAnalysisResult Update()
        {
            if ( _data == null )
            {
                return _lastResult;
            }
            try
            {
				// If the injected analyzer is not an OSNRAnalyzer, this yields null, and the
				// NullReferenceException raised on the next line is caught below.
				OSNRAnalyzer analyzer = _analyzer as OSNRAnalyzer;
                analyzer.SetInputData( _data );
                PeakTrackData peakTrackResults = _internalPeakTrackController.LastResult as PeakTrackData;
                // There are no peaks yet, so the peak tracker is run here. The displayed units are
                // read from the current result before the run.
                if ( peakTrackResults == null )
                {
                    _internalPeakTrackController.SetInputData( _data );
                    var units = _analyzer.GetDisplayedUnitsOfAnalyzedTrace(_lastResult, _data, _internalPeakTrackController.Options);
                    peakTrackResults = _internalPeakTrackController.Update() as PeakTrackData;
                    _lastResult.SetXAxisUnit(units.Item1, GetRamanExcitationWavelengthFromActiveTrace());
                    _lastResult.SetYAxisUnit(units.Item2);
                }
                analyzer.SetPeakTrackResult( peakTrackResults );
				// The OSNR analyzer runs with the peak tracker's options, so those options govern
				// both analyses.
				_lastResult = analyzer.Run( _internalPeakTrackController.Options ) as OSNRData;                                
                UpdateView();
                NotifyOfUpdate();
                return _lastResult;
            }
            catch (NullReferenceException e)
            {
                // Could not analyze the spectrum, peak track results were corrupt or illegal.
                _lastResult = new OSNRData(new NanometersAir());
                _lastResult.ErrorMessage = e.Message;
                return _lastResult;
            }
            catch (ArgumentException e)
            {
                // Could not analyze the spectrum, peak track results were corrupt or illegal.
                _lastResult = new OSNRData(new NanometersAir());
                _lastResult.ErrorMessage = e.Message;
                // Copies the analyzed trace's properties into the error result before it is
                // displayed.
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _internalPeakTrackController.Options);
                UpdateView();
                return _lastResult;
            }
            catch (Exception e)
            {
                _lastResult = new OSNRData(new NanometersAir());
                _lastResult.ErrorMessage = e.Message;
                _analyzer.SetPropertiesOfAnalyzedTrace(_lastResult, _data, _internalPeakTrackController.Options);
                UpdateView();
                return _lastResult;
            }
        }

        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            // verify that the parameters are proper (i.e. no null references)
            VerifyNoNullUnit(xAxisUnit, yAxisUnits, yAxisUnitOfActiveTrace);


            // no result was ever calculated (no trace?), do nothing
            if ( _lastResult == null )
            {
                // With no earlier result there is nothing to convert, so a full run is attempted.
                Update();
                return;
            }

            // When the y unit matches the analyzed trace and is not normalized, only the x axis
            // needs converting. That conversion is done in place with the excitation wavelength
            // and triggers no rerun. Any other y change reruns the analysis.
            if ( yAxisUnitOfActiveTrace.Equals( _lastResult.analyzedTrace.yAxisUnit ) && !yAxisUnitOfActiveTrace.IsNormalized() )
            {
                if ( !xAxisUnit.Equals( _lastResult.xAxisUnit ) )
                {
                    _lastResult.SetXAxisUnit( xAxisUnit, excitationWavelength );
                    UpdateView();
                }
                return;
            }
            else
            {
                Update();
            }           
        }

        /// <summary>
        /// Sets the peak track controller.
        /// </summary>
        /// <param name="peakTrackAnalysis">The peak track analysis.</param>
        public void SetPeakTrackController( PeakTrackAnalysisController peakTrackAnalysis )
        {
            // Unsubscribes from the old controller first, so it no longer triggers updates here.
            // Passing null leaves no controller subscribed.
            if ( _internalPeakTrackController != null )
            {
                _internalPeakTrackController.OnUpdate -= new EventHandler<AnalysisControllerEventArgs>( OnPeakTrackUpdated );
            }

            _internalPeakTrackController = peakTrackAnalysis;
            if ( _internalPeakTrackController != null )
            {
                _internalPeakTrackController.OnUpdate += new EventHandler<AnalysisControllerEventArgs>( OnPeakTrackUpdated );
            }
        }

        /// <summary>
        /// Gets the name of a parameter that belongs to this analysis.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns></returns>
        public override string GetParameterName( string parameterName )
        {
            // Maps the two supported parameter keys to display names. Any other key gives an empty
            // string.
            if ( FTSAnalysisOptions.MinStrength.Equals( parameterName ) )
            {
                return "Min Peak Height";
            }

            if ( FTSAnalysisOptions.MaxNumber.Equals( parameterName ) )
            {
                return "Max Number of Peaks";
            }

            return string.Empty;
        }

        #region Update functions
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
        {
        }

        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
        }

        protected void OnPeakTrackUpdated( object sender, AnalysisControllerEventArgs e )
        {
            // Update is skipped while there are no options or no data.
            if ( Options == null || _data == null )
            {
                return;
            }
            Update();
        }


        /// <summary>
        /// Updates the view.
        /// </summary>
        protected override void UpdateView()
        {
            if ( View != null )
            {
                UpdateDataOfView( _lastResult, _internalPeakTrackController.Options );
                View.UpdateResult();
            }
        }
        #endregion

        //----------------------------------------------------------------------
        # region Autosetup functions
        //----------------------------------------------------------------------

        // Implement RunAutoSetup from the AnalysisController base class
        protected override void RunAutoSetup(AutoSetupParameters setupOptions)
        {
            // Auto setup is delegated to the peak tracker, using the displayed range.
            _internalPeakTrackController.InitializeSettings(setupOptions.DisplayedRange);
        }
        #endregion
    }
}
