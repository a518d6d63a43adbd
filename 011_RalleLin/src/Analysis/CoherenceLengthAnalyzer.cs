/*
 * Computes the coherence length of interferograms through the analysis library wrapper and turns
 * the wrapper's result into a CoherenceLengthData. Run checks the option type, collects the
 * interferograms from the input data and checks each one. It then calls DoAnalysis and tags the
 * result with the view and the analyzer. DoAnalysis picks between a multi-spectrum library call
 * and a single-trace call depending on the user experience level. CreateCoherenceLengthData maps
 * the wrapper's return code and its uncertainty to an error message, and to NaN where the value is
 * rejected. AnalyzeTrace reuses DoAnalysis to re-analyse a trace.
 */
using System;
using System.Collections.Generic;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Analyzes coherence length.
    /// </summary>
    class CoherenceLengthAnalyzer : InterferogramAnalyzer
    {
        /// <summary>
        /// Return codes from the wrapper that CreateCoherenceLengthData tests for. Any other code
        /// is treated as success.
        /// </summary>
        private const int AnalysisWrongRange = 256;
        private const int AnalysisProcessingError = 264;
        private const int AnalysisNoOpticalSignal = 276;
        private const int AnalysisResultNotReliable = 283;

        /// <summary>
        /// Constructor that takes analysis library wrapper interface as a parameter
        /// </summary>
        /// <param name="libInterface">The wrapper interface</param>
        public CoherenceLengthAnalyzer(IAnalysisInterface libInterface)
            : base(libInterface)
        {
        }

        /// <summary>
        /// Runs the coherence length analysis on the input data.
        /// </summary>
        /// <param name="options">The coherence length analysis options</param>
        /// <returns></returns>
        public override IAnalysisResult Run(IAnalysisOptions options)
        {
            // The `as` cast yields null for any other options type, which turns into an
            // ArgumentException here.
            CoherenceLengthAnalysisOptions clOptions = options as CoherenceLengthAnalysisOptions;
            if (clOptions == null)
            {
                throw new ArgumentException("Illegal argument passed to CoherenceLengthAnalysisOptions.Run");
            }
            List<ISpectrum> interferograms = GetSpectrumToAnalyze(_inputData, clOptions);
            foreach (ISpectrum interferogram in interferograms)
            {
                CheckInputData(interferogram);
            }
            CoherenceLengthData coherenceLengthData = DoAnalysis(interferograms, clOptions);
            SetPropertiesOfAnalyzedTrace(coherenceLengthData, _inputData, clOptions);
            coherenceLengthData.analyzedView = DisplayView.Interferogram;
            coherenceLengthData.Analyzer = this;
            return coherenceLengthData;
        }

        /// <summary>
        /// Analyzes the interferogram of the given trace again, e.g. after a change of units.
        /// </summary>
        public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
        {
            // The direct cast throws for any other options type. Unlike Run, this does not set
            // analyzedView or Analyzer. Outside the Basic level, DoAnalysis selects the trace from
            // _inputData, so the given trace only supplies the device and the time stamp.
            return DoAnalysis(new List<ISpectrum> { analyzedTrace.GetSpectrum() }, (CoherenceLengthAnalysisOptions)options);
        }

        /// <summary>
        /// averageNum is always set to 1 here, whichever branch produced the data.
        /// </summary>
        private static void SetData(CoherenceLengthData data, double wavenr, double wavenrError)
        {
            data.coherenceLength.value = wavenr;
            data.coherenceLength.error = wavenrError;
            data.averageNum = 1;
        }

        private CoherenceLengthData CreateCoherenceLengthData(CoherenceLengthAnalysisResult wrapperResult)
        {
            CoherenceLengthData analysisData = new CoherenceLengthData();

            // The uncertainty test runs before the return codes and takes precedence over them.
            // For example, a length of 100 with an error of 15 exceeds 10, so the value becomes
            // NaN. A length of zero or less skips this test.
            double coherenceLength = wrapperResult.coherenceLength;

            // Coherence length has too large uncertainty - do not accept the value.
            if ((wrapperResult.coherenceLength > 0) && 
                wrapperResult.coherenceLengthError > 0.1*wrapperResult.coherenceLength)
            {
                coherenceLength = double.NaN;
                analysisData.ErrorMessage = "Uncertainty too large";
            }

            // Update errormessage and disable result:
            else if (wrapperResult.ReturnCode == AnalysisResultNotReliable)              
            {
                // Here the value is kept but flagged as limited by the interferometer, unlike the
                // cases below, which discard it.
                analysisData.limitedByInterferometer = true;
                analysisData.ErrorMessage = "Coherence Length too Large";
            }

            // Update errormessage and disable result:
            else if (wrapperResult.ReturnCode == AnalysisWrongRange)
            {
                coherenceLength = double.NaN;
                analysisData.ErrorMessage = "Error in Analysis Setup";
            }

            // Update errormessage and disable result:
            else if (wrapperResult.ReturnCode == AnalysisNoOpticalSignal)
            {
                coherenceLength = double.NaN;
                analysisData.ErrorMessage = "Interferogram Intensity too low";
            }

            // Update errormessage and disable result:
            else if ( wrapperResult.ReturnCode == AnalysisProcessingError )
            {
                coherenceLength = double.NaN;
                analysisData.ErrorMessage = "Interferogram Analysis Failed";
            }
            else
            {
                // Any return code other than the four constants ends up here: the value is kept
                // and the message is empty.
                analysisData.ErrorMessage = string.Empty;
            }

            // The wrapper's error is stored even when the value was set to NaN.
            SetData(analysisData, coherenceLength, wrapperResult.coherenceLengthError);
            return analysisData;
        }

        private CoherenceLengthData DoAnalysis(List<ISpectrum> interferograms, CoherenceLengthAnalysisOptions options)
        {
            CoherenceLengthAnalysisResult result;

            
            // At Basic level all interferograms are analysed together over samples 0 to the first
            // spectrum's Length. Each interferogram must be a SpectrumBase for ViewData to be
            // called.
            if (_inputData.settings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Basic)
            {
                List<SpectrumBase> spectrums = new List<SpectrumBase>();
                foreach(ISpectrum s in interferograms)
                {
                    spectrums.Add(s as SpectrumBase);
                }

                List<SpectrumStruct> data = new List<SpectrumStruct>();
                foreach(SpectrumBase s in spectrums)
                {
                    data.Add(s.ViewData());
                }

                result = _libInterface.CoherenceLengthOnMultipleSpectrums(data, 0, spectrums[0].Length);
            }
            else
            {
                // At other levels only the trace the options select from _inputData is analysed.
                // The interferograms list is not used for this call.
                SpectrumBase selectedSpectrum = InputData.GetTraceToAnalyze(_inputData, options).GetSpectrum() as SpectrumBase;

                result = _libInterface.CoherenceLength(selectedSpectrum.ViewData(), 0, selectedSpectrum.Length);
            }
            
            CoherenceLengthData analysisResult = CreateCoherenceLengthData(result);

            // The device and time stamp come from the first interferogram, so the list must not be
            // empty.
            ISpectrum first = interferograms[0];
            analysisResult.AnalyzedDevice = first.InstrumentSerial;
            analysisResult.TimeStamp = first.TimeStamp;
            return analysisResult;
        }
    }
}
