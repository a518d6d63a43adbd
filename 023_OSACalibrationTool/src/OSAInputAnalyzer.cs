/*
 * Feeds OSA spectra and interferograms into one shared analysis input set and keeps running
 * statistics of the peak centroid wavelength, peak level and band power read from the analysis
 * results. The spectrum setters clone the spectrum, convert it to vacuum nanometers, register it
 * and run peak tracking, and run the power analysis over a window around the peak only when
 * exactly one peak is found. The interferogram setters refresh the wavelength-meter and
 * coherence-length results. The query methods read the latest results and the accumulated means,
 * and Wavelength and IsBroadBandSource throw until a peak-track result is held. Each setter locks
 * the instance, so one update finishes before the next setter starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;

namespace OSACalibrationTool
{
    public class OSAInputAnalyzer
    {
        /// <summary>
        /// Shared input set: each analyzer below receives it through SetInputData, so traces
        /// registered here are the input of all four.
        /// </summary>
        private AnalysisInputDataSet _analysisData;

        private WavelengthMeterAnalysisController _wavemeter;
        private WavelengthMeterData _wavemeterData;

        private CoherenceLengthAnalysisController _coherenceMeter;
        private CoherenceLengthData _coherenceData;

        private PeakTrackAnalysisController _peakTrack;
        private PeakTrackData _peakTrackData;

        private PowerAnalysisController _powerMeter;
        private PowerData _powerMeterData;

        /// <summary>
        /// Running statistics over every reading since construction; nothing in this class resets
        /// them, so the reported means cover all spectra received so far.
        /// </summary>
        private DortaTo.IncrementalMeanAndVariance _centroidWavelengthStat;
        private DortaTo.IncrementalMeanAndVariance _peakLevelStat;
        private DortaTo.IncrementalMeanAndVariance _powerValueStat;

        /// <summary>
        /// Unit every incoming spectrum is converted to, and the unit of the power window bounds
        /// and of the Wavelength result.
        /// </summary>
        private Unit _xAxisUnit;

        private void SetupInputdata()
        {
            // Must run before SetupAnalyzers, which hands this set to each analyzer.
            _analysisData = new AnalysisInputDataSet();

            _analysisData.settings = new RalleLin.SoftwareSettings() { UserExperienceLevel = RalleLin.Settings.UserExperienceLevel.Advanced };
            _analysisData.InterferogramTraces = new RalleLin.Data.TraceCollection(1);
            _analysisData.SpectrumTraces = new RalleLin.Data.TraceCollection(1);
            _analysisData.RawInterferogramTraces = new RalleLin.Data.TraceCollection(1);
            _analysisData.RawSpectrumTraces = new RalleLin.Data.TraceCollection(1);
            _analysisData.OscilloscopeSamplingTraces = new RalleLin.Data.TraceCollection(1);
        }

        private void SetupAnalyzers(AnalyzerFactory analysisFactory)
        {
            // Each controller is fetched by analysis type and cast; a factory returning another
            // controller type throws InvalidCastException here.
            _wavemeter = (WavelengthMeterAnalysisController)analysisFactory.GetAnalyzerOfType(typeof(WavelengthMeterAnalysis));
            _wavemeter.SetInputData(_analysisData);
            _wavemeter.Options.UpdateParameter(FTSAnalysisOptions.Average, new PhysicalValue(100.0, new NoUnit()));

            _coherenceMeter = (CoherenceLengthAnalysisController)analysisFactory.GetAnalyzerOfType(typeof(CoherenceLengthAnalysis));
            _coherenceMeter.SetInputData(_analysisData);
            _coherenceMeter.Options.UpdateParameter(FTSAnalysisOptions.Average, new PhysicalValue(100.0, new NoUnit()));

            _peakTrack = (PeakTrackAnalysisController)analysisFactory.GetAnalyzerOfType(typeof(PeakTrackAnalysis));
            _peakTrack.SetInputData(_analysisData);
            _peakTrack.Options.UpdateParameter(FTSAnalysisOptions.MaxNumber, new PhysicalValue(1.0, new NoUnit()));
            _peakTrack.Options.UpdateParameter(FTSAnalysisOptions.Threshold, new PhysicalValue(0.0, new RalleLin.MilliWatt()));

            _powerMeter = (PowerAnalysisController)analysisFactory.GetAnalyzerOfType(typeof(PowerAnalysis));
            _powerMeter.SetInputData(_analysisData);
        }

        private void SetupCounters()
        {
            _centroidWavelengthStat = new DortaTo.IncrementalMeanAndVariance();
            _peakLevelStat = new DortaTo.IncrementalMeanAndVariance();
            _powerValueStat = new DortaTo.IncrementalMeanAndVariance();
        }

        /// <summary>
        /// Both constructors run the same three setup steps in the same order; this one builds its
        /// own AnalyzerFactory while the other takes the caller's.
        /// </summary>
        public OSAInputAnalyzer()
        {
            _xAxisUnit = new NanometersVacuum();

            SetupInputdata();

            AnalyzerFactory analysisFactory = new AnalyzerFactory();
            SetupAnalyzers(analysisFactory);

            SetupCounters();
        }

        public OSAInputAnalyzer(AnalyzerFactory analysisFactory)
        {
            _xAxisUnit = new NanometersVacuum();

            SetupInputdata();

            SetupAnalyzers(analysisFactory);
            
            SetupCounters();
        }

        /// <summary>
        /// Reports the mean, standard deviation as the square root of the variance, the extremes
        /// and the count of all centroid readings so far. The guard checks only that a peak result
        /// exists, so if no result so far had a peak, the statistics hold no readings.
        /// </summary>
        public virtual MeasuredValue Wavelength()
        {
            if (_peakTrackData == null)
            {
                throw new InvalidOperationException("Cannot determine the wavelength before any interferogram has been collected.");
            }

            return new MeasuredValue()
            {
                Value = _centroidWavelengthStat.GetMean(),
                UnitOfValue = _xAxisUnit,
                stdev = Math.Sqrt(_centroidWavelengthStat.GetVariance()),
                minValue = _centroidWavelengthStat.GetMin(),
                maxValue = _centroidWavelengthStat.GetMax(),
                numberOfReadings = _centroidWavelengthStat.Length()
            };

        }

        /// <summary>
        /// Returns the first peak's width from the latest result only, not an average, in that
        /// result's x unit; with no result it returns 0 in vacuum nanometers.
        /// </summary>
        public virtual PhysicalValue PeakFWHM()
        {
            if (_peakTrackData == null)
            {
                return new PhysicalValue(0.0, _xAxisUnit);
            }
            return new PhysicalValue(_peakTrackData.FWHM[0] , _peakTrackData.xAxisUnit);
        }

        /// <summary>
        /// Returns the latest coherence-length result as it is, or 0 cm when no interferogram has
        /// produced one.
        /// </summary>
        public virtual PhysicalValue CoherenceLength()
        {
            if (_coherenceData == null)
            {
                return new PhysicalValue(0.0, new Centimeter());
            }

            return _coherenceData.Value;
        }

        /// <summary>
        /// A broadband source reports the averaged integrated power in milliwatts. A narrow source
        /// reports the averaged peak level in milliwatts, the unit the values were converted to
        /// before averaging. This throws through
        /// IsBroadBandSource while no peak result exists.
        /// </summary>
        public virtual PhysicalValue PowerValue()
        {
            // When the input is a broadband source we cannot use the peak level.
            if (IsBroadBandSource())
            {
                // _powerMeterData is only set once a spectrum with exactly one peak arrives, so it
                // can still be null here even though a peak result exists.
                if (_powerMeterData == null)
                {
                    return new PhysicalValue(0.0, new RalleLin.MilliWatt());
                }
                return new PhysicalValue(_powerValueStat.GetMean(), new RalleLin.MilliWatt());
            }
            else
            {
                if (_peakTrackData == null)
                {
                    return new PhysicalValue(0.0, new RalleLin.MilliWatt());
                }
                return new PhysicalValue(_peakLevelStat.GetMean(), new RalleLin.MilliWatt());
            }
            
        }

        /// <summary>
        /// Returns whether the incoming spectrum contains a peak that is reasonable to analyze.
        /// i.e. only one peak.
        /// </summary>
        /// <returns>True when there is reasonable input to analyze, false otherwise.</returns>
        public virtual bool FoundPeakInSpectrum()
        {
            // Looks only at the latest result and checks PeakNum, while IsValidInput and
            // IsBroadBandSource check Number.
            if (_peakTrackData == null || _peakTrackData.PeakNum == 0)
            {
                return false;
            }

            return true;
        }

        public virtual string DescribePowerReading()
        {
            // If the spectrum is a broad band source, the unit is Milliwatt
            // and is an integration of the incoming power spectrum.
            // If the spectrum is a monochromatic or near monochromatic sources
            // the peak level is used.

            string str = "Power Value: " + RalleLin.Formatting.NumberFormat.FormatValue(PowerValue());

            // PowerValue has already thrown if there is no peak result, but the power result may
            // still be missing, so the range is only added when it exists.
            if (IsBroadBandSource())
            {
                if (_powerMeterData != null)
                    str += $" ({_powerMeterData.xAxisRange.Low:N2} to {_powerMeterData.xAxisRange.High:N2} nm)";
            }
            else
            {
                str += " (peak level)";
            }
            return str;
        }

        /// <summary>
        /// Validiates that the input from the previous measured spectrum is valid.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsValidInput()
        {
            // Needs both a spectrum result and an interferogram result, so at least one spectrum
            // setter and one interferogram setter must have run.
            if (_peakTrackData == null || _wavemeterData == null)
            {
                return false;
            }

            if (_peakTrackData.Number != 1)
            {
                return false;
            }

            // A wavemeter reading more than 2.0 above or below the centroid fails.
            if (Math.Abs(_wavemeterData.wavelengthMeterValue.value - _peakTrackData.centroidPosition[0]) > 2.0)
            {
                return false;
            }

            // Example: a wavemeter value of 1550.0 against a centroid of 1551.5 differs by 1.5 and
            // passes; against 1552.5 it differs by 2.5 and returned false above.
            return true;
        }

        /// <summary>
        /// Keeps track of whether the light source is a broadband source or not.
        /// </summary>
        /// <returns>True when source is determined to be a broadband source.</returns>
        public virtual bool IsBroadBandSource()
        {
            // Zero or several peaks count as not broadband, so PowerValue then falls back to the
            // peak-level mean.
            if (_peakTrackData == null)
            {
                throw new InvalidOperationException("Cannot determine if the input is broadband before any interferogram has been collected.");
            }

            if (_peakTrackData.Number != 1)
            {
                return false;
            }

            // If the peak width exceeds 1nm we can assume input is a broad band source.
            if (_peakTrackData.FWHM[0] > 1.0)
            {
                return true;
            }

            // Example: a first-peak FWHM of 0.05, or exactly 1.0, ends here with false; 3.2
            // returned true above.
            return false;
        }

        /// <summary>
        /// The three interferogram setters differ only in the trace collection that gets the new
        /// data; each then replaces both the wavelength-meter and coherence-length results.
        /// </summary>
        public virtual void SetInterferogramData(ISpectrum interferogram)
        {
            lock (this)
            {
                _analysisData.InterferogramTraces.RegisterNewData(interferogram);

                // If Update returns null, the cast keeps null and IsValidInput becomes false until
                // a later update yields a result.
                _wavemeterData = (WavelengthMeterData)_wavemeter.Update();

                _coherenceData = (CoherenceLengthData)_coherenceMeter.Update();
            }
        }
        public virtual void SetRawInterferogramData(ISpectrum rawInterferogram)
        {
            lock (this)
            {
                _analysisData.RawInterferogramTraces.RegisterNewData(rawInterferogram);

                _wavemeterData = (WavelengthMeterData)_wavemeter.Update();

                _coherenceData = (CoherenceLengthData)_coherenceMeter.Update();
            }
        }

        public virtual void SetOscilloscopeSamplingData(ISpectrum oscilloscopeSampling)
        {
            lock (this)
            {
                _analysisData.OscilloscopeSamplingTraces.RegisterNewData(oscilloscopeSampling);

                _wavemeterData = (WavelengthMeterData)_wavemeter.Update();

                _coherenceData = (CoherenceLengthData)_coherenceMeter.Update();
            }
        }

        /// <summary>
        /// Works on a clone so the caller's spectrum keeps its unit; the clone is disposed when the
        /// using block ends, after both analyses have run.
        /// </summary>
        public virtual void SetRawSpectrumData(ISpectrum spectrum)
        {
            lock (this)
            {
                using (var clonedSpectrum = (SpectrumBase)spectrum.Clone())
                {
                    // Conversion must come before peak tracking, since UpdatePeakTrackAnalysis
                    // passes the clone's XMin and XMax labeled with _xAxisUnit.
                    clonedSpectrum.ConvertTo(_xAxisUnit);
                    _analysisData.RawSpectrumTraces.RegisterNewData(clonedSpectrum);
                    UpdatePeakTrackAnalysis(clonedSpectrum);

                    // The power window is derived from the single peak, so with zero or several
                    // peaks the previous power result and mean stay unchanged.
                    if (_peakTrackData != null && _peakTrackData.Number == 1)
                    {
                        UpdatePowerAnalysis();
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as SetRawSpectrumData, except the clone goes into the processed spectrum
        /// traces.
        /// </summary>
        public virtual void SetSpectrumData(ISpectrum spectrum)
        {
            lock (this)
            {
                using (var clonedSpectrum = (SpectrumBase)spectrum.Clone())
                {
                    clonedSpectrum.ConvertTo(_xAxisUnit);
                    _analysisData.SpectrumTraces.RegisterNewData(clonedSpectrum);
                    UpdatePeakTrackAnalysis(clonedSpectrum);

                    if (_peakTrackData != null && _peakTrackData.Number == 1)
                    {
                        UpdatePowerAnalysis();
                    }
                }
            }
        }

        /// <summary>
        /// Requests power over centroid ± 3 FWHM of the first peak, labeled with _xAxisUnit.
        /// Example: centroid 1550.0 with FWHM 0.1 gives a window of 1549.7 to 1550.3. Callers only
        /// call this with a result holding exactly one peak.
        /// </summary>
        private void UpdatePowerAnalysis()
        {
            // Setup input data for the power analysis
            var analysisOption = new Dictionary<string, PhysicalValue>();
            double xmin = _peakTrackData.centroidPosition[0] - 3.0 * _peakTrackData.FWHM[0];
            double xmax = _peakTrackData.centroidPosition[0] + 3.0 * _peakTrackData.FWHM[0];

            analysisOption.Add(FTSAnalysisOptions.XMin, new PhysicalValue(xmin,_xAxisUnit));
            analysisOption.Add(FTSAnalysisOptions.XMax, new PhysicalValue(xmax,_xAxisUnit));

            // The new result is read from LastResult right after the options change; no Update
            // call is made here.
            _powerMeter.Options.UpdateParameters(analysisOption);
            _powerMeterData = (PowerData)_powerMeter.LastResult;

            // Only results with a blank error message feed the mean, so a failed reading leaves
            // the average unchanged while _powerMeterData still holds the failed result that
            // DescribePowerReading reads.
            if (_powerMeterData != null && string.IsNullOrWhiteSpace(_powerMeterData.ErrorMessage))
            {
                PhysicalValue newValue = new MilliWatt().ConvertValueTo(_powerMeterData.Power, double.MaxValue);
                _powerValueStat.UpdateMeanAndVariance(newValue.value);
            }
        }

        /// <summary>
        /// Sets the peak search range to the clone's full x range with its Raman excitation
        /// wavelength, then keeps LastResult as the new peak result even when it is null.
        /// </summary>
        private void UpdatePeakTrackAnalysis(ISpectrum clonedSpectrum)
        {
            var analysisOption = new Dictionary<string, PhysicalValue>();

            analysisOption.Add(FTSAnalysisOptions.XMin, new PhysicalValue(clonedSpectrum.XMin, _xAxisUnit));
            analysisOption.Add(FTSAnalysisOptions.XMax, new PhysicalValue(clonedSpectrum.XMax, _xAxisUnit));
            analysisOption.Add(FTSAnalysisOptions.ExcitationWavelength, new PhysicalValue(clonedSpectrum.ExcitationWavelengthRaman, new NoUnit()));

            _peakTrack.Options.UpdateParameters(analysisOption);
            _peakTrackData = (PeakTrackData)_peakTrack.LastResult;

            // A null result or zero peaks skip the statistics; with several peaks the first one's
            // values are still added, although the power update and the validity checks require
            // exactly one.
            if (_peakTrackData?.Number > 0)
            {
                // change to local unit nanometers vacuum
                double centralPosition = new NanometersVacuum().ConvertValueTo(_peakTrackData.centroidPosition[0], _peakTrackData.xAxisUnit);
                // Converts from the result's own x unit, so every centroid reading enters the mean
                // in vacuum nanometers.
                _centroidWavelengthStat.UpdateMeanAndVariance(centralPosition);

                // change to milliwatt to not confuse values.
                double value = new RalleLin.MilliWatt().ConvertValueTo(_peakTrackData.peakLevel[0], _peakTrackData.yAxisUnit);
                // Peak levels are converted to milliwatts before averaging so that readings in
                // different y units are not mixed in one mean.
                _peakLevelStat.UpdateMeanAndVariance(value);
            }
        }
    }
}
