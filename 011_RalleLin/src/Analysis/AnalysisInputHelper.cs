namespace RalleLin.Analysis
{
    using System;
    using RalleLin.Data;
    using Trace = RalleLin.Data.Trace;

    /// <summary>
    /// Helpers allow <see cref="IAnalyzer"/> and <see cref="IAnalysisController"/> to
    /// work with different <see cref="ITraceCollection"/>s without knowing the exact one
    /// this particular instance should work with.
    /// I.e., an Analyzer would work with <see cref="SpectrumTraceAnalysisHelper"/>. Even though,
    /// it may be asked to run in the interferogram view. The  <see cref="InterferogramTraceAnalysisHelper"/>
    /// therefore exposes a method to know such views and some information on handling instances of
    /// <see cref="IAnalysisInputDataSet"/>.
    /// </summary>
    internal abstract class AnalysisInputHelper
    {
        #region Methods

        #region Analyzed view

        /// <summary>
        /// Gets the view in which the Analysis takes place.
        /// </summary>
        /// <param name="options">The options containing (or not) information
        /// on in which view the analysis should happen.</param>
        /// <returns></returns>
        public abstract DisplayView AnalyzedView(IAnalysisOptions options);

        #endregion Analyzed view
        #region Helper method

        /// <summary>
        /// Determines in which domain the analysis should be performed.
        /// </summary>
        /// <param name="data">Analysis input.</param>
        /// <param name="options">Analysis options.</param>
        /// <returns>A reference to the collection that SHOULD be analyzed.</returns>
        public abstract ITraceCollection GetTraceCollection(IAnalysisInputDataSet data, IAnalysisOptions options);

        /// <summary>
        /// Returns true if the client asks for analysis of the active trace view.
        /// The analyzer will determine which trace is active and perform analysis there.
        /// </summary>
        /// <returns>True if the active trace will be used for analysis.</returns>
        public virtual bool IsAnalyzingActiveTrace(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }

            PhysicalValue tracesSetting;
            // A missing trace index or a negative one means follow the active trace.
            return (!options.Parameters.TryGetValue(FTSAnalysisOptions.TraceIndex, out tracesSetting)
                || tracesSetting.value < 0);
        }

        /// <summary>
        /// Determines from the current input data set which trace should be analyzed.
        /// The default method parses the options parameters and if the option says that the active trace
        /// should be analyzed, than the method will return the active trace index from the data input's
        /// trace collection.
        /// </summary>
        /// <param name="data">Analysis input.</param>
        /// <param name="options">Analysis options.</param>
        /// <returns></returns>
        public virtual uint GetIndexOfTraceToAnalyze(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "The Analysis Input Data must not be null.");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }

            // The active index is the fallback when the stored index is missing, negative or past
            // the end of the collection.
            uint tracesToAnalyze = GetTraceCollection(data, options).ActiveTraceIdx;
            PhysicalValue tracesSetting;
            // For example, with 3 traces, a stored 5 falls back to the active trace and 2 selects
            // trace 2.
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.TraceIndex, out tracesSetting)
                && tracesSetting.value >= 0
                && tracesSetting.value < GetTraceCollection(data, options).Number)
            {
                // A fractional stored index is truncated, so 1.7 selects trace 1.
                tracesToAnalyze = ((uint)tracesSetting.value);
            }

            return tracesToAnalyze;
        }

        /// <summary>
        /// Determines from the current input data set which trace should be analyzed.
        /// </summary>
        /// <param name="data">Analysis input.</param>
        /// <param name="options">Analysis options.</param>
        /// <returns></returns>
        public virtual ITraceData GetTraceToAnalyze(IAnalysisInputDataSet data, IAnalysisOptions options)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "The Analysis Input Data must not be null.");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }
            uint indexTraceToAnalyze = GetIndexOfTraceToAnalyze(data, options);
            // The index is already within the collection, but the active index fallback is not
            // range checked here.
            return GetTraceCollection(data, options).GetTrace(indexTraceToAnalyze).data;
        }

        #endregion Helper method
        #endregion Methods
    }

    /// <summary>
    /// Helper to work on the interferogram view.
    /// </summary>
    internal sealed class InterferogramTraceAnalysisHelper : AnalysisInputHelper
    {
        #region Methods

        /// <summary>
        /// Always return <see cref="DisplayView.Interferogram"/>.
        /// </summary>
        /// <returns><see cref="DisplayView.Interferogram"/>.</returns>
        public override DisplayView AnalyzedView(IAnalysisOptions options)
        {
            // options is unused apart from the null check, which keeps the same precondition as
            // the other helpers.
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }
            return DisplayView.Interferogram;
        }

        /// <summary>
        /// Determines in which domain the analysis should be performed.
        /// </summary>
        /// <param name="data">Analysis input.</param>
        /// <param name="options">Analysis options.</param>
        /// <returns>A reference to the collection that SHOULD be analyzed.</returns>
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
            // The interferogram helper returns the interferogram collection whatever the options
            // say.
            return data.InterferogramTraces;
        }

        #endregion Methods
    }

    /// <summary>
    /// Helper to work on the spectrum view.
    /// </summary>
    internal sealed class SpectrumTraceAnalysisHelper : AnalysisInputHelper
    {
        #region Methods

        /// <summary>
        /// Always return <see cref="DisplayView.Spectrum"/>.
        /// </summary>
        /// <returns><see cref="DisplayView.Spectrum"/>.</returns>
        public override DisplayView AnalyzedView(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }

            return DisplayView.Spectrum;
        }

        /// <summary>
        /// Determines in which domain the analysis should be performed.
        /// </summary>
        /// <param name="data">Analysis input.</param>
        /// <param name="options">Analysis options.</param>
        /// <returns>A reference to the spectrum traces collection.</returns>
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

            return data.SpectrumTraces;
        }

        #endregion Methods
    }

    /// <summary>
    /// Helper to work on the raw interferogram domain.
    /// </summary>
    internal sealed class RawInterferogramTraceAnalysisHelper : AnalysisInputHelper
    {
        #region Methods

        /// <summary>
        /// Always return <see cref="DisplayView.RawInterferogram"/>.
        /// </summary>
        /// <returns><see cref="DisplayView.RawInterferogram"/>.</returns>
        public override DisplayView AnalyzedView(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }
            return DisplayView.RawInterferogram;
        }

        /// <summary>
        /// Determines in which domain the analysis should be performed.
        /// </summary>
        /// <param name="data">Analysis input.</param>
        /// <param name="options">Analysis options.</param>
        /// <returns>A reference to the collection that SHOULD be analyzed.</returns>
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
            return data.RawInterferogramTraces;
        }

        #endregion Methods
    }

    /// <summary>
    /// Helper to work on the raw spectrum domain.
    /// </summary>
    internal sealed class RawSpectrumTraceAnalysisHelper : AnalysisInputHelper
    {
        #region Methods

        /// <summary>
        /// Always return <see cref="DisplayView.RawSpectrum"/>.
        /// </summary>
        /// <returns><see cref="DisplayView.RawSpectrum"/>.</returns>
        public override DisplayView AnalyzedView(IAnalysisOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options", "The Analysis options must not be null.");
            }

            return DisplayView.RawSpectrum;
        }

        /// <summary>
        /// Determines in which domain the analysis should be performed.
        /// </summary>
        /// <param name="data">Analysis input.</param>
        /// <param name="options">Analysis options.</param>
        /// <returns>A reference to the raw spectrum traces collection.</returns>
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

            return data.RawSpectrumTraces;
        }
        #endregion Methods
    }
}
