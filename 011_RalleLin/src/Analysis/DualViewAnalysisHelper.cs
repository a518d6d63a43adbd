/*
 * Maps the DataView option to one of five display views and returns the matching trace collection
 * from the input data set. Each IsAnalyzing check reads the DataView parameter, rounds its stored
 * double to the nearest integer and compares it with one DisplayView value, so a missing parameter
 * matches none of them. Spectrum is the fallback in both AnalyzedView and GetTraceCollection. All
 * entry points reject null options with ArgumentNullException.
 */
using System;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    sealed class DualViewAnalysisHelper : AnalysisInputHelper
    {
        public override DisplayView AnalyzedView(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }

            // Views are tested in a fixed order and the first match wins; without a DataView
            // parameter the spectrum view is returned.
            if (IsAnalyzingInterferogramView(options))
            {
                return DisplayView.Interferogram;
            }
            if (IsAnalyzingRawInterferogramView(options))
            {
                return DisplayView.RawInterferogram;
            }
            if (IsAnalyzingOscilloscopeSamplingView(options))
            {
                return DisplayView.OscilloscopeSampling;
            }
            if (IsAnalyzingRawSpectrumView(options))
            {
                return DisplayView.RawSpectrum;
            }
            return DisplayView.Spectrum;
        }

        public static bool IsAnalyzingInterferogramView(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }
            PhysicalValue analyzedDataSetParameter;
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.DataView, out analyzedDataSetParameter))
            {
                // Rounding lets a value slightly off a whole number still match, e.g. 2.9999
                // becomes 3; Math.Round sends halves to the even neighbour, so 2.5 gives 2.
                int intValue = (int)Math.Round(analyzedDataSetParameter.value);
                if (intValue == (int)DisplayView.Interferogram)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsAnalyzingRawInterferogramView(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }
            PhysicalValue analyzedDataSetParameter;
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.DataView, out analyzedDataSetParameter))
            {
                int intValue = (int)Math.Round(analyzedDataSetParameter.value);
                return (intValue == (int)DisplayView.RawInterferogram);
            }
            return false;
        }
        public static bool IsAnalyzingOscilloscopeSamplingView(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }
            PhysicalValue analyzedDataSetParameter;
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.DataView, out analyzedDataSetParameter))
            {
                int intValue = (int)Math.Round(analyzedDataSetParameter.value);
                return (intValue == (int)DisplayView.OscilloscopeSampling);
            }
            return false;
        }

        public static bool IsAnalyzingRawSpectrumView(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }
            PhysicalValue analyzedDataSetParameter;
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.DataView, out analyzedDataSetParameter))
            {
                int intValue = (int)Math.Round(analyzedDataSetParameter.value);
                return (intValue == (int)DisplayView.RawSpectrum);
            }
            return false;
        }

        public static bool IsAnalyzingSpectrumView(IAnalysisOptions options)
        {
            // True when the DataView parameter is missing or matches none of the four other views,
            // which makes spectrum the default view.
            return !(IsAnalyzingInterferogramView(options) || IsAnalyzingRawInterferogramView(options) || IsAnalyzingRawSpectrumView(options) || IsAnalyzingOscilloscopeSamplingView(options));
        }

        /// <summary>
        /// Checks spectrum first, then the other views, and returns the data set's matching
        /// collection; null data throws ArgumentNullException before the options are read.
        /// </summary>
        public override ITraceCollection GetTraceCollection(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "The Analysis Input Data must not be null.");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }
            if (IsAnalyzingSpectrumView(options))
            {
                return data.SpectrumTraces;
            }
            else if (IsAnalyzingInterferogramView(options))
            {
                return data.InterferogramTraces;
            }
            else if (IsAnalyzingRawInterferogramView(options))
            {
                return data.RawInterferogramTraces;
            }
            else if (IsAnalyzingRawSpectrumView(options))
            {
                return data.RawSpectrumTraces;
            }
            else if (IsAnalyzingOscilloscopeSamplingView(options))
            {
                return data.OscilloscopeSamplingTraces;
            }
            throw new ArgumentException("Not possible to run analysis on this display view.");
        }
    }

}
