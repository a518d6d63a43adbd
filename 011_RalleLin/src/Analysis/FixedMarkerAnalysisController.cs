/*
 * Maintains a user-edited set of fixed markers on traces and has an analyzer recompute their data.
 * The same FixedMarkerData object is assigned to the analyzer's Data and held as _lastResult;
 * markers are added, removed or cleared on it, and Update reruns the analyzer on it. The
 * controller subscribes to change events of five trace collections. Spectrum changes start an
 * asynchronous update only when the options analyse the spectrum view and the trace is watched,
 * while the other four collections do so only when the spectrum view is not analysed. MarkAllPeaks
 * and MarkAllValleys replace all markers with results taken from registered peak and valley track
 * controllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin.Data;
using System.Xml.Serialization;

namespace RalleLin.Analysis
{
    public class FixedMarkerAnalysisController : AnalysisController
    {
        FixedMarkerAnalysisOptions _options;
        FixedMarkerAnalyzer _analyzer;
        FixedMarkerData _lastResult;

        /// <summary>
        /// Must be assigned through PeakTrackController before MarkAllPeaks is called, otherwise
        /// that method throws InvalidOperationException.
        /// </summary>
        PeakTrackAnalysisController _peakTrackController;
        /// <summary>
        /// Must be assigned through ValleyTrackController before MarkAllValleys is called,
        /// otherwise that method throws InvalidOperationException.
        /// </summary>
        ValleyTrackAnalysisController _valleyTrackController;

        /// <summary>
        /// Shared by both constructors. A null analyzer is replaced by a default
        /// FixedMarkerAnalyzer, and the analyzer is linked to the new empty marker set so both work
        /// on the same object.
        /// </summary>
        void InitializeObject(FixedMarkerAnalyzer analyzer)
        {
            _options = new FixedMarkerAnalysisOptions(this);
            _lastResult = new FixedMarkerData();
            if (analyzer == null)
            {
                _analyzer = new FixedMarkerAnalyzer(new SelteTia.LibraryAnalysis());
            }
            else
            {
                _analyzer = analyzer;
            }
            _analyzer.Data = _lastResult;
        }

        public FixedMarkerAnalysisController(IAnalysisMode mode) : base(mode)
        {
           InitializeObject(null);
        }

        internal FixedMarkerAnalysisController( IAnalysisMode mode, FixedMarkerAnalyzer analyzer ) :
            base( mode )
        {
            InitializeObject(analyzer);
        }



        #region IAnalysisController Members

        public override IAnalysisController Clone()
        {
            // The clone receives this controller's analyzer instance.
            FixedMarkerAnalysisController analyst = new FixedMarkerAnalysisController( Mode(), _analyzer );
            // We have to create the cloned options here, because the right controller is not registered yet on the cloned options.
            analyst._options = (FixedMarkerAnalysisOptions)_options.Clone();
            analyst._options.Controller = analyst;
            if ( _lastResult != null )
            {
                analyst._lastResult = (FixedMarkerData)_lastResult.Clone();
                // Because the analyzer instance is shared with the clone, this points it at the
                // clone's copied marker set.
                _analyzer.Data = analyst._lastResult;
            }
            return analyst;
        }


        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        public override IAnalysisOptions Options
        {
            get
            {
                return _options;
            }
            set
            {
                // Values of any other options type, and null, are ignored.
                if ( value as FixedMarkerAnalysisOptions != null )
                {
                    _options = value as FixedMarkerAnalysisOptions;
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

        /// <summary>
        /// Removes all five trace-change handlers from the old data set before storing the new one,
        /// then adds them to the new set.
        /// </summary>
        public override void SetInputData( IAnalysisInputDataSet inputData )
        {
            if ( _data != null )
            {
                _data.SpectrumTraces.OnChangeTrace -= new EventHandler<TraceUpdateEventArgs>( OnTraceUpdated );
                _data.InterferogramTraces.OnChangeTrace -= new EventHandler<TraceUpdateEventArgs>(OnInterferogramTraceUpdated);
                _data.RawInterferogramTraces.OnChangeTrace -= new EventHandler<TraceUpdateEventArgs>(OnRawInterferogramTraceUpdated);
                _data.RawSpectrumTraces.OnChangeTrace -= new EventHandler<TraceUpdateEventArgs>(OnRawSpectrumTraceUpdated);
                _data.OscilloscopeSamplingTraces.OnChangeTrace -= new EventHandler<TraceUpdateEventArgs>(OnOscilloscopeSamplingTraceUpdated);
            }
            _data = inputData;
            if ( _data != null )
            {
                _data.SpectrumTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>( OnTraceUpdated );
                _data.InterferogramTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnInterferogramTraceUpdated);
                _data.RawInterferogramTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnRawInterferogramTraceUpdated);
                _data.RawSpectrumTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnRawSpectrumTraceUpdated);
                _data.OscilloscopeSamplingTraces.OnChangeTrace += new EventHandler<TraceUpdateEventArgs>(OnOscilloscopeSamplingTraceUpdated);
            }
            else
            {
                // Clearing the input also clears the markers. RemoveAll then calls Update, which
                // returns at once because _data is now null, so the analyzer does not run.
                RemoveAll();
            }
        }

        public override IAnalysisResult Update()
        {
            if ( _data == null )
            {
                return _lastResult;
            }
            try
            {
                _analyzer.SetInputData( _data );
                // Reassigned before every run so the analyzer sees markers added or removed since
                // the last run, or a result object replaced by a failed run.
                _analyzer.Data = _lastResult;
                // The as-cast yields null if the analyzer returns some other result type.
                _lastResult = _analyzer.Run(_options) as FixedMarkerData;
                UpdateView();

                NotifyOfUpdate();
                return _lastResult;
            }
            catch (ArgumentException)
            {
                // On failure the existing markers are kept. A new empty set is created only when
                // there is no result object at all.
                if (_lastResult == null)
                {
                    _lastResult = new FixedMarkerData();
                }
                UpdateView();
                return _lastResult;
            }
            catch (System.Exception)
            {
                if (_lastResult == null)
                {
                    _lastResult = new FixedMarkerData();
                }
                UpdateView();
                return _lastResult;
            }
        }

        public override void UpdateDisplayUnits(Unit xAxisUnit, Unit[] yAxisUnits, Unit yAxisUnitOfActiveTrace, double excitationWavelength)
        {
            // verify that the parameters are proper (i.e. no null references)
            VerifyNoNullUnit(xAxisUnit, yAxisUnits, yAxisUnitOfActiveTrace);

            // we need to make sure the positions and levels of the markers have the right units.

            Update();
        }

        #endregion

        #region IAnalysisController Members
                
        public virtual FixedMarkerData Markers
        {
            get
            {
                return _lastResult;
            }
        }

        public virtual PeakTrackAnalysisController PeakTrackController
        {
            get
            {
                return _peakTrackController;
            }
            set
            {
                _peakTrackController = value;
            }
        }

        public virtual ValleyTrackAnalysisController ValleyTrackController
        {
            get
            {
                return _valleyTrackController;
            }
            set
            {
                _valleyTrackController = value;
            }
        }


        /// <summary>
        /// Adds a marker on the spectrum.
        /// </summary>
        /// <param name="indexOfTrace">Index of the trace.</param>
        /// <param name="position">The position of the marker.</param>
        public virtual void AddMarker( uint indexOfTrace, PhysicalValue position )
        {
            // The marker gets only a position and a trace index. The following Update reruns the
            // analysis on the whole marker set.
            FixedMarker marker = new FixedMarker();
            marker.Position = position;
            marker.TraceIndex = indexOfTrace;
            
            _lastResult.AddMarker( marker );
            Update();
        }

        /// <summary>
        /// Removes a marker on the spectrum, that is the closest to a given position.
        /// </summary>
        /// <param name="markerToRemove">The value of the marker to remove</param>
        public virtual void RemoveMarker( FixedMarker markerToRemove )
        {
            if ( markerToRemove == null )
            {
                throw new ArgumentNullException( "markerToRemove", "Cannot remove a null fixed marker." );
            }

            //find the fixed marker to remove
            int counter = -1;
            // The counter tracks the enumeration position of the current marker so that Remove
            // gets its index. The method returns right after removing, so enumeration never
            // continues over the changed collection.
            foreach ( FixedMarker marker in _lastResult )
            {
                ++counter;
                // Markers are matched by position value alone, ignoring trace index and unit, and
                // they count as equal only when they differ by less than double.Epsilon. Only the
                // first match is removed.
                if ( Math.Abs( marker.Position.value - markerToRemove.Position.value ) < double.Epsilon )
                {
                    _lastResult.Remove( counter );
                    UpdateView();
                    NotifyOfUpdate();
                    return;
                }
            }

            // Reached only when no marker matched, and in that case the collection is left
            // unchanged.
            throw new ArgumentException( string.Format( "Illegal call to FixedMarkerAnalysisController.RemoveMarker, the marker at {0:N} doesn't exist in the collection.", markerToRemove.Position.value ) );
            
        }

        /// <summary>
        /// Removes the all.
        /// </summary>
        public virtual void RemoveAll()
        {
            // Clears the markers and reruns the analysis. This is also the path SetInputData takes
            // for null input.
            _lastResult.Clear();
            Update();
        }

        /// <summary>
        /// Marks all peaks.
        /// </summary>
        public virtual void MarkAllPeaks()
        {
            if ( _peakTrackController == null )
            {
                throw new InvalidOperationException( "Cannot put fixed markers on the peaks of the trace, no peak track controller was registered!." );
            }

            // The peak tracker is given this controller's current data before it runs, so the
            // peaks come from the same input.
            _peakTrackController.SetInputData( _data );
            PeakTrackData peaks = _peakTrackController.Update() as PeakTrackData;
            // Existing markers are discarded. The new markers are shown and announced directly,
            // without rerunning this controller's analyzer.
            _lastResult.Clear();
            // Each peak becomes one spectrum-view marker at its centroid position and level, in
            // the peak result's own units, on the trace that was analysed.
            for ( int i = 0; i < peaks.Number; ++i )
            {
                FixedMarker marker = new FixedMarker();
                marker.Position = new PhysicalValue( peaks.centroidPosition[i], peaks.xAxisUnit );
                marker.Level = new PhysicalValue( peaks.centroidLevel[i], peaks.yAxisUnit );
                marker.TraceIndex = peaks.analyzedTrace.index;
                marker.View = DisplayView.Spectrum;
                _lastResult.AddMarker( marker );
            }

            UpdateView();
            NotifyOfUpdate();
        }

        /// <summary>
        /// Marks all valleys.
        /// </summary>
        public virtual void MarkAllValleys()
        {
            if (_valleyTrackController == null)
            {
                throw new InvalidOperationException("Cannot put fixed markers on the peaks of the trace, no peak track controller was registered!.");
            }

            // Mirrors MarkAllPeaks, but uses the valley tracker and places markers at the minimum
            // locations and levels.
            _valleyTrackController.SetInputData(_data);
            ValleyTrackData valleys = _valleyTrackController.Update() as ValleyTrackData;
            _lastResult.Clear();
            for (int i = 0; i < valleys.Number; ++i)
            {
                FixedMarker marker = new FixedMarker();
                marker.Position = new PhysicalValue(valleys.minimumLocation[i], valleys.xAxisUnit);
                marker.Level = new PhysicalValue(valleys.minimumLevel[i], valleys.yAxisUnit );
                marker.TraceIndex = valleys.analyzedTrace.index;
                marker.View = DisplayView.Spectrum;
                _lastResult.AddMarker(marker);
            }

            UpdateView();
            NotifyOfUpdate();
        }


        /// <summary>
        /// Gets the nearest marker.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public virtual FixedMarker GetNearestMarker( PhysicalValue position )
        {
            // Linear scan on position value only. Because the comparison is strict, ties keep the
            // earlier marker: with markers at 1550 and 1552 and a query of 1551, the marker at
            // 1550 is returned. An empty set returns null.
            FixedMarker nearest = null;
            double closest = double.MaxValue;
            foreach ( FixedMarker marker in _lastResult )
            {
                double distance = Math.Abs( marker.Position.value - position.value );
                if ( distance < closest )
                {
                    closest = distance;
                    nearest = marker;
                }
            }
            return nearest;
        }

        #endregion

        #region Update functions
        protected override void OnTraceUpdated(object sender, TraceUpdateEventArgs args)
       {
            // Null arguments are rejected. The trace index is cast to ushort before the watch
            // check.
            if ( args == null )
            {
                throw new ArgumentNullException( "args", "The arguments should not be null" );
            }
            if ( _analyzer.IsAnalyzingSpectrumView( _options ) && _analyzer.IsWatchingTrace( (ushort)args.Index ) )
            {
                UpdateAsynchronously();
            }
        }

        protected void OnInterferogramTraceUpdated(object sender, TraceUpdateEventArgs e)
        {
            // Only update if interferogram should be analyzed, since an interferogram update would otherwise trigger
            // the FTS calculation.
            if (_analyzer.IsAnalyzingSpectrumView(_options))
            {
                return;
            }

            // Reached only when the interferogram view is analysed.
            if (_analyzer.IsWatchingTrace((ushort)e.Index))
            {
                UpdateAsynchronously();
            }
        }

        protected void OnRawInterferogramTraceUpdated(object sender, TraceUpdateEventArgs e)
        {
            // Only update if interferogram should be analyzed, since an interferogram update would otherwise trigger
            // the FTS calculation, which would also calculate a new raw interferogram and thus causing an infinite
            // loop.
            if (_analyzer.IsAnalyzingSpectrumView(_options))
            {
                return;
            }

            if (_analyzer.IsWatchingTrace((ushort)e.Index))
            {
                UpdateAsynchronously();
            }
        }

        protected void OnOscilloscopeSamplingTraceUpdated(object sender, TraceUpdateEventArgs e)
        {
            // Only update if interferogram should be analyzed, since an interferogram update would otherwise trigger
            // the FTS calculation, which would also calculate the oscilloscope sampling analysis, which would also 
            // calculate a new raw interferogram that would cause an infinite loop.
            if (_analyzer.IsAnalyzingSpectrumView(_options))
            {
                return;
            }

            if (_analyzer.IsWatchingTrace((ushort)e.Index))
            {
                UpdateAsynchronously();
            }
        }

        protected void OnRawSpectrumTraceUpdated(object sender, TraceUpdateEventArgs e)
        {
            // Only update if interferogram should be analyzed, since an interferogram update would otherwise trigger
            // the FTS calculation, which would also calculate a new raw interferogram and thus causing an infinite
            // loop.
            if (_analyzer.IsAnalyzingSpectrumView(_options))
            {
                return;
            }

            if (_analyzer.IsWatchingTrace((ushort)e.Index))
            {
                UpdateAsynchronously();
            }
        }

        protected override void OnActiveTraceChanged(object sender, TraceUpdateEventArgs args)
        {
        }

        /// <summary>
        /// Updates the view.
        /// </summary>
        protected override void UpdateView()
        {
            // Hands the result and options to the view through the base-class helper, then asks
            // the view to redraw.
            if ( View != null )
            {
                UpdateDataOfView( _lastResult, _options );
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
            // Requesting auto setup for this analysis always throws.
            throw new NotImplementedException("No automatic setup implemented for fixed marker analysis.");
        }
        #endregion
    }
}
