/*
 * Runs the wavelength meter analysis on interferograms and packs the outcome into
 * WavelengthMeterData. Run requires WavelengthMeterAnalysisOptions, collects the interferograms to
 * analyze, checks each one and calls DoAnalysis. It then sets the trace properties, the displayed
 * units and the result's view, options, analyzer and analyzed interferograms. DoAnalysis calls the
 * analysis library over all given interferograms for Basic users and over a single trace view
 * otherwise. It then turns the library's error cases into NaN plus a message.
 */
using System;
using System.Collections.Generic;
using SelteTia;

namespace RalleLin.Analysis
{
    class WavelengthMeterAnalyzer : InterferogramAnalyzer
    {
        public WavelengthMeterAnalyzer(IAnalysisInterface libInterface): base(libInterface)
        {
        }

        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            // Any other options type, or null, leads to an ArgumentException.
            WavelengthMeterAnalysisOptions wmOptions = options as WavelengthMeterAnalysisOptions;
            if (wmOptions == null)
            {
                throw new ArgumentException("Illegal argument passed to WavelengthMeterAnalyzer.Run");
            }
            var igms = GetSpectrumToAnalyze(_inputData, wmOptions);
              
            // check Input Data
            foreach (var igm in igms)
            {
                // Every interferogram goes through CheckInputData before DoAnalysis runs.
                CheckInputData(igm);
            }

            WavelengthMeterData analysisResults = DoAnalysis(igms, wmOptions);

            SetPropertiesOfAnalyzedTrace(analysisResults, _inputData, wmOptions);
            SetUnitOfResultToDisplayedUnits(analysisResults);

            analysisResults.analyzedView = DisplayView.Interferogram;
            analysisResults.Options = options;
            analysisResults.Analyzer = this;
            analysisResults.AnalyzedIgramSpectrums = igms;
            
            return analysisResults;
        }

        /// <summary>
        /// Analyzes the interferogram of the given trace again, e.g. after a change of units.
        /// </summary>
        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
        {
            // Only the given trace's spectrum is passed, and the options are cast directly, so
            // options of another type throw an InvalidCastException.
            return DoAnalysis(new List<ISpectrum> { analyzedTrace.GetSpectrum() }, (WavelengthMeterAnalysisOptions)options);
        }

        /// <summary>
        /// The list must hold at least one interferogram, because entries are read by index before
        /// and after the library call.
        /// </summary>
        private WavelengthMeterData DoAnalysis(List<ISpectrum> interferograms, WavelengthMeterAnalysisOptions options)
        {
            ISpectrum firstSpec = interferograms[0];
   
            PhysicalValue average;
            // With no Average parameter the count defaults to 1, but average is not read again, so
            // averageNum below is always 1.
            if (!options.Parameters.TryGetValue(FTSAnalysisOptions.Average, out average))
            {
                average.value = 1;
            }
            WavelengthMeterAnalysisResult result;

            if (_inputData.settings.UserExperienceLevel == Settings.UserExperienceLevel.Basic)
            {
                // Convert List<SpectrumBase> to List<SpectrumStruct>
                List<RalleLin.Data.SpectrumBase> iGrams = new List<RalleLin.Data.SpectrumBase>();
                foreach (ISpectrum spec in interferograms)
                {
                    iGrams.Add(spec as RalleLin.Data.SpectrumBase);
                }
                List<SpectrumStruct> spectraToPass = new List<SpectrumStruct>();
                foreach (var igram in iGrams)
                {
                    spectraToPass.Add(igram.ViewData());
                }
                // Samples from index 0 up to the length of the first interferogram are requested
                // for every interferogram.
                result = _libInterface.WavelengthMeterOnMultipleSpectrums(spectraToPass, 0, iGrams[0].Length);
            }
            else
            {
                // Other experience levels analyze the trace that InputData.GetTraceToAnalyze picks
                // for these options, not the passed list.
                var igmView = InputData.GetTraceToAnalyze(_inputData, options).GetSpectrum() as RalleLin.Data.SpectrumBase;
                result = _libInterface.WavelengthMeter(igmView.ViewData(), 0, igmView.Length);
            }


            WavelengthMeterData resultData = new WavelengthMeterData();
            // indexOfTrace from the library selects the interferogram whose serial, time stamp and
            // x unit describe the result.
            firstSpec = interferograms[(int)result.indexOfTrace];
            resultData.AnalyzedDevice = firstSpec.InstrumentSerial;
            resultData.TimeStamp = firstSpec.TimeStamp;
            resultData.wavelengthMeterValue.unit = Unit.wavenumbers;

            // The checks run in order and the first match sets the message. An uncertainty above
            // 10% of a positive wavenumber wins over any return code: a wavenumber of 10000 with
            // an error of 1500 exceeds the limit of 1000 and becomes NaN.
            if (result.wavenumber > 0 && result.waveNumberError > .1 * result.wavenumber)
            {
                result.wavenumber = Double.NaN;
                resultData.ErrorMessage = "Uncertainty too large";
            }
            else if (result.ReturnCode == (int)FTSFlag.ParameterError)
            {
                result.wavenumber = Double.NaN;
                resultData.ErrorMessage = "Error in Analysis Setup.";
            }
            else if (result.ReturnCode == (int)FTSFlag.InterferogramIntensityTooLow)
            {
                result.wavenumber = Double.NaN;
                resultData.ErrorMessage = "Interferogram Intensity too low.";
            }
            else if (result.ReturnCode == (int)FTSFlag.InterferogramHasIrregularStructure)
            {
                result.wavenumber = Double.NaN;
                resultData.ErrorMessage = "Interferogram Has Irregular Structure.";
            }
            else if (result.ReturnCode == (int)FTSFlag.WavelengthMeterErrorOutOfRange)
            {
                result.wavenumber = Double.NaN;
                resultData.ErrorMessage = "Interferogram Analysis Failed.";
            }

           else if (result.ReturnCode == (int)FTSFlag.Failure)
            {
                result.wavenumber = Double.NaN;
                resultData.ErrorMessage = "Interferogram Analysis Failed.";
            }

           else if (result.ReturnCode == (int)FTSFlag.MultipleWavelengthsFound)
            {
                result.wavenumber = Double.NaN;
                resultData.ErrorMessage = "Multiple Wavelengths Found.";
            }
            else if (result.wavenumber < 0)
            {
                // A negative wavenumber with no flagged return code is also reported as a failed
                // analysis.
                result.wavenumber = Double.NaN;
                resultData.ErrorMessage = "Interferogram Analysis Failed.";
            }
            else
            {
                // An empty message marks a usable result.
                resultData.ErrorMessage = string.Empty;
            }

            resultData.wavelengthMeterValue.value = result.wavenumber;
            // The library's error is stored even when the value was replaced by NaN.
            resultData.wavelengthMeterValue.error = result.waveNumberError;
            resultData.averageNum = 1;

            // WavelengthMeterData skips the conversion when the value is NaN, so failed results
            // keep the wavenumber unit set here.
            resultData.SetXAxisUnit(firstSpec.xAxisUnit, firstSpec.ExcitationWavelengthRaman);
            return resultData;
        }

      
    }
}
