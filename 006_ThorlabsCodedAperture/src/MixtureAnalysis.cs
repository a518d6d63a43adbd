/*
 * Estimates which library substances make up a measured Raman spectrum, and in what share, for one
 * spectral range at a time. ConnectLibrary must run first. It loads the library, reads a solver
 * category from its identification settings, and builds a regression solver and a similarity
 * detector for each range the library covers, recording which ranges are ready in IsInitialized.
 * RunMixtureAnalysis then works on a copy of the input mixture. GetMixtureAnalysis trims and
 * normalizes that copy to the library's wavenumber grid and runs the solver.
 * CompileMixtureComposition rebuilds the fitted compound, similarity and scaled amounts, and
 * PostProcessMixtureComposition applies the library's threshold filters before results go back to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Analysis;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.CodedAperture.Helpers.Solver;
using Thorlabs.CodedAperture.Helpers;
using Thorlabs.CodedAperture.Runner;

using CaguidAmount = System.Collections.Generic.KeyValuePair<System.Guid, double>;
using Mixture = Thorlabs.SpectraData.Analysis.Mixture;

namespace Thorlabs.CodedAperture
{
    /// <summary>
    /// Keeps one connected library with its per-range solvers, detectors and wavenumber grids,
    /// which every analysis call reads.
    /// </summary>
    public class MixtureAnalysis
    {
        #region Fields   

        /// <summary>
        /// Null until ConnectLibrary accepts a library with identification settings;
        /// GetMixtureAnalysis returns null while it is null.
        /// </summary>
        private RamanLibrary _library = null;
        /// <summary>
        /// Category code parsed from the library's single-range identification type; only the
        /// baseline and weighting categories lead to built solvers.
        /// </summary>
        private int _kindOfSolver;

        /// <summary>
        /// L2 regression related-to Index of Similarity expected
        /// </summary>
        private SWLSRegression _regressionFingerprint = null;
        /// <summary>
        /// L2 regression related-to Index of Similarity expected
        /// </summary>
        private SWLSRegression _regressionHighFrequency = null;

        /// <summary>
        /// Index of Similarity, Parent wavenumber array == Fingerprint array
        /// </summary>
        private SimilarityDetector _similarityFingerprint;
        /// <summary>
        /// Index of Similarity, Parent wavenumber array == High Frequency array
        /// </summary>
        private SimilarityDetector _similarityHighFrequency;

        /// <summary>
        /// Item1 tells whether the fingerprint-range solver loaded and Item2 whether the
        /// high-frequency one did; it stays null until a library with a known solver category is
        /// connected, and GetMixtureAnalysis refuses to run when it is null or the flag for the
        /// requested range is false.
        /// </summary>
        public Tuple<Boolean, Boolean> IsInitialized = null;

        #endregion    // fields

        #region Properties
        public RamanLibrary Library { get { return _library; } }
        public ILogger Log { get; private set; } = null;

        /// <summary>
        /// Set from the library only when the fingerprint solver loaded; GetMixtureAnalysis clones
        /// it into each mixture's CompoundWavenumbers.
        /// </summary>
        public Int32[] WavenumbersFngrPrntR { get; private set; } = null;
        /// <summary>
        /// Set from the library only when the high-frequency solver loaded; used the same way for
        /// that range.
        /// </summary>
        public Int32[] WavenumbersHighFreqR { get; private set; } = null;

        #endregion    // properties

        #region Constructors
        /// <summary>
        /// With no logger, every logging branch is skipped because Log stays null.
        /// </summary>
        public MixtureAnalysis()
            : this(null)
        {
        }

        /// <param name="logger">Log assessor</param>   
        public MixtureAnalysis(ILogger logger)
        {
            Log = logger;
        }
        #endregion    // constructor   

        #region Methods    
        /// <summary>
        /// Deserializes and validates the library file; on failure throws with the validation
        /// message, otherwise hands the object to the overload below.
        /// </summary>
        public void ConnectLibrary(String pathToLibraryXML)
        {
            RamanLibrary library = ToolValidation.LoadSerializedObjectWithValidation(pathToLibraryXML, typeof(RamanLibrary), out Boolean isLoaded, out string errMsg) as RamanLibrary;
            if (isLoaded)
                ConnectLibrary(library);
            else
                throw new CodedApertureException(Log, CodeCodedApertureException.Err200_MixtureAnalysisFailed, "Cannot upload Raman Library: " + Environment.NewLine + errMsg);
        }

        /// <summary>
        /// Assign Raman library used in spectral mixture analysis
        /// </summary>
        /// <param name="library"></param>
        public void ConnectLibrary(RamanLibrary library)
        {
            if (library != null && library.Identification != null)
            {
                _library = library;
                // The category is extracted from TypeSingleRange by ToolValidation, so one stored
                // type value selects both the solver kind here and the filter kind in
                // PostProcessMixtureComposition.
                _kindOfSolver = ToolValidation.ParseCategoryFromEnumValue((int)_library.Identification.TypeSingleRange, (int)IdentificationMetrics.TypeCategory);
                switch (_kindOfSolver)
                {
                    // Baseline category: solvers are loaded with byBaseline set to false.
                    case (int)IdentificationMetrics.TypeBaseline:
                        IsInitialized = initSwLeastSquaresRegression(_library, false);
                        break;
                    // Weighting category: solvers are loaded with byBaseline set to true, so they
                    // use the library's with-baseline spectra.
                    case (int)IdentificationMetrics.TypeWeighting:
                        IsInitialized = initSwLeastSquaresRegression(_library, true);
                        break;
                    // The library has already been stored in _library at this point, but no
                    // solvers are rebuilt before the exception.
                    default:
                        throw new NotImplementedException(String.Format("Unknown type of Solver defined in Raman Library, Identification type {0}, code: {1}",
                            nameof(library.Identification.TypeSingleRange), _kindOfSolver));
                }
                return;
            }

            // Reached when the library is null or carries no identification settings.
            throw new CodedApertureException(Log, CodeCodedApertureException.Err200_MixtureAnalysisFailed, "Empty Mixture Analysis parameters in the given Raman Library");
        }

        /// <summary>
        /// Returns the caller's CompositionByGuid after the results are transferred, or a new empty
        /// dictionary. If the copy yields no composition at all, the source is left untouched. If
        /// the filters remove everything, the source's previous results are dropped.
        /// </summary>
        public Dictionary<Guid, Double> RunMixtureAnalysis(ref Mixture source)
        {
            // drop ISource data and copy a Mixtrue
            Mixture mixture = GetMixtureAnalysis(source) as Mixture;
            // spectral deconvolution
            if (mixture != null && mixture.CompositionByGuid != null && mixture.CompositionByGuid.Count > 0)
            {
                // mixture quantitative analysis: filtering 
                if (PostProcessMixtureComposition(ref mixture))
                {
                    // Moves the analysed copy's results into the caller's object, which is why
                    // source is passed by ref.
                    source.TransferMixtureAnalysisResults(mixture);
                    return source.CompositionByGuid;
                }
                source.DropMixtureAnalysisResults();
            }

            return new Dictionary<Guid, Double>();
        }

        #endregion    // Methods

        #region Internal Methods
        /// <summary>
        /// Returns null when nothing is connected, source is null, or the solver for the source's
        /// range did not load. Throws for an unsupported category or range. Otherwise it returns a
        /// new mixture built from source, carrying the library identity and the solver's
        /// composition.
        /// </summary>
        public Mixture GetMixtureAnalysis(Mixture source)
        {
            if (IsInitialized == null || source == null || _library == null || _library.Identification == null)
                return null;

            Int32 categoryByLibrary = ToolValidation.ParseCategoryFromEnumValue((int)_library.Identification.TypeSingleRange, (int)IdentificationMetrics.TypeCategory);
            // The flag is true only for the weighting category; it makes the trimmed input come
            // from WithBaseline instead of Fingerprint.
            Boolean byBaseline = categoryByLibrary == (Int32)IdentificationMetrics.TypeWeighting;

            if (categoryByLibrary != (Int32)IdentificationMetrics.TypeBaseline && 
                categoryByLibrary != (Int32)IdentificationMetrics.TypeWeighting)
                throw new CodedApertureException(Log, CodeCodedApertureException.Err200_MixtureAnalysisFailed, "Wrong Setting for Mixture Analysis type in the Raman Library dataset: " + _library.ToString());

            // get wavelengths from library
            Int32[] libraryWavenumber = null;
            // The source's range decides which library grid and which initialization flag apply.
            switch (source.TypeSpectralRange)
            {
                case (int)TypeSpectralRange.TypeSingleRangeFngrPrntR:
                    // Cloning keeps the mixture's wavenumber array separate from this instance's;
                    // the null-conditional yields null when the grid was never set.
                    libraryWavenumber = WavenumbersFngrPrntR?.Clone() as Int32[];
                    if (! IsInitialized.Item1)
                        return null; 
                    break;
                case (int)TypeSpectralRange.TypeSingleRangeHighFreqR:
                    libraryWavenumber = WavenumbersHighFreqR?.Clone() as Int32[];
                    if (!IsInitialized.Item2)
                        return null;
                    break;
                default:
                    throw new NotImplementedException("Mixture Analysis in the given spectral Range is not supported");
            }

            // Starts from a copy of source and attaches the library GUID, a cloned identification
            // and the library wavenumber grid.
            Mixture mixture = new Mixture(source)
            {
                LibraryGUID = _library.GUID,                                        // Guid of Raman Library used in Mixture Analysis
                Identification = _library.Identification.CloneIdentification(),     // parameters for the adopted mixture analysis method
                CompoundWavenumbers = libraryWavenumber,                            // wavenumbers of Spectral Library Components
            };

            // get a normilized input spectrum, matching with the wavenumber array length, average and standard deviation of input spectrum
            Double[] trimmedFingerprint;
            Double averageInput, sigmaInput;
            // Returns null when the source axis does not span the library grid exactly.
            // RunIdentification then returns null, and the composition is treated as empty.
            Double[] compound = GetNormalizedTrimmedSpectrum(mixture, libraryWavenumber, out trimmedFingerprint, out averageInput, out sigmaInput, byBaseline);

            // analyse the mixture composition
            Dictionary<Guid, double> compositionByGuid = RunIdentification(compound, mixture.TypeSpectralRange);
            // An empty result is only logged here; CompileMixtureComposition then clears the
            // analysis results on the copy.
            if (compositionByGuid == null || compositionByGuid.Count == 0)
            {
                if (Log != null && Log.IsInitialized)
                    Log.WriteInfoLog(
                        String.Format("Mixture Analysis iteration using Raman Library {0} in Single Range code number {1} from {2} cm-1 to {3} cm-1",
                        _library.ToString(), mixture.TypeSpectralRange, libraryWavenumber[0], libraryWavenumber[libraryWavenumber.Length - 1]),
                        "  No Matching Substances detected");
            }

            CompileMixtureComposition(ref mixture, compositionByGuid);
            return mixture;
        }

        /// <summary>
        /// Picks the filter by the exact TypeSingleRange value, not its category. Threshold mode
        /// and the amount step of the combined mode use ParamSingleRange[0]; similarity-only mode
        /// uses ParamSingleRange[0]; the combined mode's similarity step uses ParamSingleRange[1].
        /// Any other value filters nothing. Returns whether any composition remains, and needs a
        /// connected library.
        /// </summary>
        public Boolean PostProcessMixtureComposition(ref Mixture mixture)
        {
            if (mixture == null)
                throw new ArgumentException("Post-processing of empty Mixture is not possible");

            switch (_library.Identification.TypeSingleRange)
            {
                case (Int32)TypeMixtureAnalysis.SingleRangeThreshold:
                    FilterComponentsByThreshold(ref mixture);
                    break;
                case (Int32)TypeMixtureAnalysis.SingleRangeSimilarity:
                    FilterSimilarityByThreshold(ref mixture, _library.Identification.ParamSingleRange[0], Log);
                    break;
                // The amount filter runs first and may recompile the mixture, so the similarity
                // test sees the similarity of the surviving components only.
                case (Int32)TypeMixtureAnalysis.SingleRangeSimilarityThreshold:
                    FilterComponentsByThreshold(ref mixture);
                    FilterSimilarityByThreshold(ref mixture, _library.Identification.ParamSingleRange[1], Log);
                    break;
            }

            return mixture.CompositionByGuid != null && mixture.CompositionByGuid.Count > 0;
        }

        /// <summary>
        /// Turns a GUID-to-raw-amount map from the solver into the mixture's components,
        /// per-component fitted spectra, summed compound, similarity and percentage amounts. An
        /// empty map, or an input that cannot be trimmed to the mixture's grid, clears the results
        /// instead.
        /// </summary>
        public void CompileMixtureComposition(ref Mixture mixture, Dictionary<Guid, double> compositionByGuid)
        {
            if (mixture == null)
                throw new ArgumentNullException("Cannot opdate composition of null Mixture");

            if (compositionByGuid == null || compositionByGuid.Count == 0)
            {
                mixture.DropMixtureAnalysisResults();
                return;
            }

            List<Substance> components = new List<Substance>();
            List<Double> amounts = new List<Double>();

            List<Double[]> compoundComponents = new List<Double[]>();
            IEnumerable<Double> Compound = null;
            Double similarity = 1.0;
            Double normCoef = 1;

            // Read from the mixture's own cloned identification, so a mixture is recompiled with
            // the setting it was analysed under.
            Boolean byBaseline = ToolValidation.ParseCategoryFromEnumValue((int)mixture.Identification.TypeSingleRange, (int)IdentificationMetrics.TypeCategory) == (Int32)IdentificationMetrics.TypeWeighting;

            // Working copies of the current arrays; they are replaced only on the baseline path
            // below.
            Double[] baseline = mixture.WithBaseline.Clone() as Double[];
            Double[] fingerprint = mixture.Fingerprint.Clone() as Double[];

            try
            {
                Double[] trimmedFingerprint;
                Double averageInput, sigmaInput;
                // Recomputes the trimmed input together with its mean and standard deviation,
                // which are needed to rescale each library spectrum.
                Double[] inputSpectrumNormalized = GetNormalizedTrimmedSpectrum(mixture, mixture.CompoundWavenumbers, out trimmedFingerprint, out averageInput, out sigmaInput, byBaseline);
                if (inputSpectrumNormalized == null)
                {
                    mixture.DropMixtureAnalysisResults();
                    return;
                }

                foreach (CaguidAmount guidAmount in compositionByGuid)
                {
                    Substance substance;
                    // GUIDs missing from the library add no component, amount or spectrum, but
                    // they stay in compositionByGuid and in the sum used for normalization.
                    if (_library.TryGetSubstanceByGuid(guidAmount.Key, out substance))
                    {
                        components.Add(substance);
                        amounts.Add(guidAmount.Value);
                        IEnumerable<Double> compoundSpectrum;

                        // mixture compound is a data to be compared with Input Fingerprint spectrum
                        switch (mixture.TypeSpectralRange)
                        {
                            // Each library spectrum is taken for the mixture's range, in its
                            // with-baseline form when byBaseline is set, and normalized before
                            // scaling.
                            case (Int32)TypeSpectralRange.TypeSingleRangeFngrPrntR:
                                if (byBaseline)
                                    compoundSpectrum = substance.IntsWBaseFngrPrntR.NormalizeWeighted();
                                else
                                    compoundSpectrum = substance.IntensityFngrPrntR.NormalizeWeighted();
                                break;
                            case (Int32)TypeSpectralRange.TypeSingleRangeHighFreqR:
                                if (byBaseline)
                                    compoundSpectrum = substance.IntsWBaseHighFreqR.NormalizeWeighted();
                                else
                                    compoundSpectrum = substance.IntensityHighFreqR.NormalizeWeighted();
                                break;
                            default:
                                throw new NotImplementedException("Libraries in the given spectral Range are not supported");
                        }

                        // Scales the normalized spectrum by the solver amount, then restores it
                        // using the input mean times that amount and the input sigma. For example,
                        // amount 0.5 and input mean 200 pass 100 as the mean.
                        compoundSpectrum = compoundSpectrum.Select(x => x * guidAmount.Value);
                        compoundSpectrum = compoundSpectrum.RestoreNormalization(averageInput * guidAmount.Value, sigmaInput);

                        // Each component is stored as a materialized array. The summed Compound
                        // stays a deferred Zip chain that is re-evaluated on each enumeration, and
                        // Zip stops at the shorter of its two sequences.
                        compoundComponents.Add(compoundSpectrum.ToArray());

                        // add component to Compund
                        if (Compound == null)
                            Compound = compoundSpectrum;
                        else
                            Compound = Compound.Zip(compoundSpectrum, (x, y) => x + y);
                    }
                }     // foreach

                // The residual is the trimmed input minus the summed compound. A fourth-order
                // polynomial, fitted to it over the wavenumbers with the PLS solver, models the
                // baseline. If no library substance matched, the method returns early and leaves
                // the mixture unchanged.
                if (byBaseline)
                {
                    if (Compound == null)
                        return;

                    IEnumerable<Double> residual = trimmedFingerprint.Zip(Compound, (x, y) => x - y);

                    // Wavenumbers are converted to doubles because the polynomial fit and its
                    // evaluation work on double abscissae.
                    Double[] cmpnd = mixture.CompoundWavenumbers.Select(x => (Double)x).ToArray().Clone() as Double[];

                    IEnumerable<double> baselinePolynom = CodedAperture.Helpers.Interpolation.ApplyPolynom(
                        CodedAperture.Helpers.Interpolation.FitPolynomial(cmpnd, residual, 4, LeastSquaresSolvers.PLS), cmpnd);

                    // Afterwards the stored baseline holds the raw trimmed input, and the
                    // fingerprint holds that input minus the fitted polynomial.
                    baseline = trimmedFingerprint.Clone() as Double[];
                    fingerprint = trimmedFingerprint.Zip(baselinePolynom, (x, y) => x - y).ToArray().Clone() as Double[];
                }

                // calculate Similarity and recalculate Guid-Amount intropolation
                if (compositionByGuid.Count > 0)
                {
                    // Compares the trimmed input with the summed compound using the detector built
                    // for this range at connect time.
                    similarity = GetSimilarity(trimmedFingerprint, Compound.ToArray(), mixture.TypeSpectralRange, false);      // input spectrum is normalized in advance
                    Double sum = compositionByGuid.Values.Sum();
                    // Scales raw amounts so they sum to 100, then by the similarity when it lies
                    // in (0, 1]. For example, raw amounts 0.2 and 0.6 (sum 0.8) with similarity
                    // 0.9 give normCoef 112.5, so the amounts become 22.5 and 67.5, totalling 90.
                    // With similarity 0 the coefficient is 125, giving 25 and 75.
                    normCoef = (similarity > 0 && similarity <= 1) ? 100.0 / sum * similarity : 100.0 / sum;

                    amounts = amounts.Select(x => x * normCoef).ToList();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building arrays is wrapped in a CodedApertureException that
                // keeps the original as the inner exception.
                throw new CodedApertureException(Log, CodeCodedApertureException.Err200_MixtureAnalysisFailed,
                    "Unsupported Spectral range or failed Internal Arrays assessment", ex);
            }

            try
            {
                if (byBaseline)
                {
                    // On the baseline path the fingerprint and baseline now have the library
                    // grid's length, so the mixture's axis is switched to that grid to match.
                    mixture.Wavenumbers = mixture.CompoundWavenumbers.Clone() as Int32[];
                    mixture.Fingerprint = fingerprint;
                    mixture.WithBaseline = baseline;
                }
                mixture.Components = components;
                mixture.ComponentsAmount = amounts;
                mixture.CompoundComponents = compoundComponents;
                mixture.Compound = Compound.ToArray();
                mixture.Similarity = similarity;
                mixture.SolutionNormCoefficient = normCoef;
                // The map keeps raw solver amounts; the logging code multiplies them by
                // SolutionNormCoefficient to print percentages.
                mixture.CompositionByGuid = compositionByGuid;

                // A logging failure only returns false and does not abort the store.
                WriteMixtureAnalysisEvent_SingleRange(mixture);
            }
            catch (Exception ex)
            {
                throw new CodedApertureException(Log, CodeCodedApertureException.Err200_MixtureAnalysisFailed, "Cannot store Mixture Analysis result", ex);
            }
        }

        /// <summary>
        /// Sends the comparison to the detector for the range; detectors exist only for ranges
        /// whose solver loaded at connect time.
        /// </summary>
        public Double GetSimilarity(Double[] source, Double[] compound, Int32 range, Boolean inputIsNormalized)
        {
            switch (range)
            {
                case (int)TypeSpectralRange.TypeSingleRangeFngrPrntR:
                    return _similarityFingerprint.GetSimilarity(source, compound, inputIsNormalized);
                case (int)TypeSpectralRange.TypeSingleRangeHighFreqR:
                    return _similarityHighFrequency.GetSimilarity(source, compound, inputIsNormalized);
                default:
                    throw new NotImplementedException("Similarity Detector in the given spectral Range is not supported");
            }
        }


        /// <summary>
        /// Keeps components whose scaled amount (ComponentsAmount, a percentage) is at least the
        /// threshold, but copies their raw amount from CompositionByGuid. With threshold 5, amounts
        /// 22.5 and 3.0 keep only the first. A component missing from the composition also counts
        /// as dropped. If the component and amount lists are missing, empty or of unequal length,
        /// the existing composition is returned unchanged with itemsFiltered false.
        /// </summary>
        public static Dictionary<Guid, double> FilterComponentsByThreshold(Mixture mixture, double threshold, out Boolean itemsFiltered, ILogger logger)
        {
            itemsFiltered = false;
            if (mixture == null)
                return new Dictionary<Guid, double>();

            Dictionary<Guid, double> composition = mixture.CompositionByGuid;
            if (composition != null && mixture.ComponentsAmount != null && mixture.ComponentsAmount.Count > 0 &&
                mixture.Components != null && mixture.Components.Count == mixture.ComponentsAmount.Count)
            {
                Dictionary<Guid, double> filteredComposition = new Dictionary<Guid, double>();
                for (int i = 0; i < mixture.ComponentsAmount.Count; i++)
                {
                    Guid guidComponent = mixture.Components[i].GUID;
                    double amount;
                    if (mixture.ComponentsAmount[i] >= threshold && composition != null && composition.TryGetValue(guidComponent, out amount))
                        filteredComposition.Add(guidComponent, amount);
                    else
                    {
                        itemsFiltered = true;
                        if (logger != null && logger.IsInitialized)
                        {
                            logger.WriteInfoLog(String.Format("Threshold filter decision on minor component by procedure code number {0}", mixture.Identification.TypeSingleRange),
                                String.Format("  Drop Minor Component: {0} of {1:0.##}% not exceeding threshold {2:0.##}%", mixture.Components[i].ToString(), mixture.ComponentsAmount[i].ToString(), threshold));
                        }
                    }
                }

                // all componenets are kept
                if (!itemsFiltered && logger != null && logger.IsInitialized)
                {
                    logger.WriteInfoLog(String.Format("Threshold filter decision on minor components by procedure code number {0}", mixture.Identification.TypeSingleRange),
                        String.Format("  All components are kept after applying threshold of {0:0.##}%", threshold));
                }
                    return filteredComposition;
            }
            return mixture.CompositionByGuid;
        }

        /// <summary>
        /// Drops all analysis results when Similarity is strictly below the threshold; equal
        /// passes. Both values are fractions, printed as percentages by the 0.##% format. Returns
        /// true when the results are kept.
        /// </summary>
        public static Boolean FilterSimilarityByThreshold(ref Mixture mixture, double threshold, ILogger logger)
        {
            if (mixture == null)
                return false;

            Boolean itemsFiltered = mixture.Similarity < threshold;
            if (logger != null && logger.IsInitialized)
            {
                logger.WriteInfoLog(String.Format("Threshold filter decision on Mixture Similarity by procedure code number {0}", mixture.Identification.TypeSingleRange),
                    String.Format("  {0} Mixture Analysis result: Similarity of {1:0.##%} {2} threshold {3:0.##%}",
                    itemsFiltered ? "Drop" : "Keep", mixture.Similarity, itemsFiltered ? "less than" : "exceeds", threshold));
            }

            if (itemsFiltered)
            {
                // Similarity is not sufficient for masking the Mixture Analysis Results
                mixture.DropMixtureAnalysisResults();
            }

            return ! itemsFiltered ;
        }

        /// <summary>
        /// Finds the first and last library wavenumbers on the mixture's axis and requires the span
        /// between them to have exactly the library grid's length. For example, axis 300..2000 in
        /// steps of 1 against a 1401-point grid 400..1800 gives iStart 100 and iEnd 1500, and 1500
        /// - 100 + 1 = 1401. On any mismatch it returns null with zero mean and sigma and a null
        /// trimmed output.
        /// </summary>
        public static Double[] GetNormalizedTrimmedSpectrum(Mixture mixture, Int32[] wavenumbers, out Double[] trimmedFingerprint, out Double averageInput, out Double sigmaInput, Boolean byBaseline)
        {
            averageInput = 0;
            sigmaInput = 0;
            trimmedFingerprint = null;

            if (mixture == null || wavenumbers == null || wavenumbers.Length == 0)
                return null;

            // fit idices boundaries
            Int32 iStart = mixture.Wavenumbers.ToList().FindIndex(x => (x == wavenumbers[0]));
            Int32 iEnd = mixture.Wavenumbers.ToList().FindIndex(x => x == wavenumbers.Last());

            if (iEnd - iStart + 1 != wavenumbers.Length)
                return null;

            // fit input spectrum dimension by the library dimension 
            trimmedFingerprint = new Double[wavenumbers.Length];
            if (byBaseline)
                Array.Copy(mixture.WithBaseline, iStart, trimmedFingerprint, 0, wavenumbers.Length);
            else
                Array.Copy(mixture.Fingerprint, iStart, trimmedFingerprint, 0, wavenumbers.Length);

            // prepare a normalized composition, do matching by weights
            averageInput = trimmedFingerprint.Average();
            // The mean and sigma are returned so callers can restore library spectra to the
            // input's scale.
            sigmaInput = trimmedFingerprint.StandardDeviation(averageInput);

            // normilize spectral array of source Input 
            return trimmedFingerprint.NormalizeWeighted(averageInput, sigmaInput).ToArray();
        }
        #endregion    // Internal Methods

        #region Logging 
        /// <summary>
        /// Writes one trace entry for a single-range result, only when a logger is initialized.
        /// Amounts are printed as raw value times SolutionNormCoefficient, and each substance is
        /// the last component with the matching GUID. Returns false when nothing was written or
        /// writing failed.
        /// </summary>
        internal bool WriteMixtureAnalysisEvent_SingleRange(Mixture mixture)
        {
            if (Log == null || !Log.IsInitialized || mixture == null || mixture.CompoundWavenumbers == null)
                return false;

            try
            {
                Int32[] libraryWavenumber = mixture.CompoundWavenumbers;
                String message = String.Format("Mixture Analysis iteration using Raman Library: {0} in Single Range code number {1} from {2} cm-1 to {3} cm-1",
                    _library.ToString(), mixture.TypeSpectralRange, libraryWavenumber[0], libraryWavenumber[libraryWavenumber.Length - 1]);

                StringBuilder traceStrings = new StringBuilder();
                Dictionary<Guid, double> compositionByGuid = mixture.CompositionByGuid;
                if (compositionByGuid != null && compositionByGuid.Count > 0)
                {
                    traceStrings.AppendLine(String.Format("  Similarity correlation coefficient achieved: {0:0.##%}, overall normalization coefficient {1}",
                        mixture.Similarity, mixture.SolutionNormCoefficient.ToString("G17")));

                    foreach (KeyValuePair<Guid, double> pair in compositionByGuid)
                    {
                        Substance substance = mixture.Components.LastOrDefault(x => x.GUID.Equals(pair.Key));
                        AppendTraceString_SingleSubstance(ref traceStrings, substance, pair.Value * mixture.SolutionNormCoefficient);
                    }
                }
                else
                    traceStrings.AppendLine("  No Substances detected");

                Log.WriteInfoLog(message, traceStrings.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteInfoLog("Error occurred when logging mixture analysis event", ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Logs how the fingerprint and high-frequency results combine. When dropNonIntersecting is
        /// set and either composition is empty, only the range bounds and the empty notice are
        /// written. Otherwise it writes the stitched overall similarity, each range's similarity,
        /// the stitched amounts of shared components, and then the components found in only one
        /// range.
        /// </summary>
        internal bool WriteMixtureAnalysisEvent_Stitching(Mixture mixtureFP, Dictionary<Guid, double> compositionFP, Mixture mixtureHF,
            Dictionary<Guid, double> compositionHF, Boolean dropNonIntersecting)
        {
            if (Log == null || !Log.IsInitialized || mixtureFP == null || mixtureFP.CompoundWavenumbers == null || mixtureHF == null || mixtureHF.CompoundWavenumbers == null)
                return false;

            try
            {
                String message = String.Format("Stitching event on Mixture Analysis using Raman Library: {0} by procedure code number {1}", _library.ToString(), mixtureFP.Identification.TypeStitching);
                StringBuilder traceStrings = new StringBuilder();

                Int32[] compoundFP = mixtureFP.CompoundWavenumbers;
                Int32[] compoundHF = mixtureHF.CompoundWavenumbers;
                traceStrings.AppendLine(String.Format("    First Range  code number {0} is from {1,4} cm-1 to {2,4} cm-1", 
                        mixtureFP.TypeSpectralRange, compoundFP[0], compoundFP[compoundFP.Length - 1]));
                traceStrings.AppendLine(String.Format("    Second Range code number {0} is from {1,4} cm-1 to {2,4} cm-1",
                        mixtureHF.TypeSpectralRange, compoundHF[0], compoundHF[compoundHF.Length - 1]));

                // The || short-circuits: when the first composition is empty, the second is not
                // checked and gets no notice line.
                Boolean droppable = AppendTraceString_EmptyComposition(ref traceStrings, mixtureFP.TypeSpectralRange, compositionFP, dropNonIntersecting) ||
                    AppendTraceString_EmptyComposition(ref traceStrings, mixtureHF.TypeSpectralRange, compositionHF, dropNonIntersecting);
                if (!dropNonIntersecting || ! droppable)
                {
                    traceStrings.AppendLine(String.Format("  Overall Similarity correlation coefficient achieved: {0:0.##%}",
                        DeviceWrapper.StitchCompoundsAmount(mixtureFP.Similarity, mixtureHF.Similarity)));
                    traceStrings.AppendLine(String.Format("  Similarity correlation coefficient achieved in range code number {0}: {1:0.##%}, overall normalization coefficient {2}",
                            mixtureFP.TypeSpectralRange, mixtureFP.Similarity, mixtureFP.SolutionNormCoefficient.ToString("G17")));
                    traceStrings.AppendLine(String.Format("  Similarity correlation coefficient achieved in range code number {0}: {1:0.##%}, overall normalization coefficient {2}",
                            mixtureHF.TypeSpectralRange, mixtureHF.Similarity, mixtureHF.SolutionNormCoefficient.ToString("G17")));

                    // common components
                    IEnumerable<Guid> commonComponents = compositionFP.Keys.Intersect(compositionHF.Keys);
                    // commonComponents is a deferred Intersect, so each Count and Contains below
                    // enumerates it again.
                    traceStrings.AppendLine("    Common Components between two ranges:");
                    foreach (Guid component in commonComponents)
                    {
                        Int32 idxFP = mixtureFP.Components.FindIndex(x => x.GUID.Equals(component));
                        Int32 idxHF = mixtureHF.Components.FindIndex(x => x.GUID.Equals(component));
                        if (idxFP >= 0 && idxHF >= 0)
                        {
                            Substance substance = mixtureFP.Components[idxFP];
                            // Shared components combine the two ranges' percentage amounts through
                            // the same stitching helper used for similarity.
                            Double amount = DeviceWrapper.StitchCompoundsAmount(mixtureFP.ComponentsAmount[idxFP], mixtureHF.ComponentsAmount[idxHF]);
                            AppendTraceString_SingleSubstance(ref traceStrings, substance, amount);
                        }
                    }

                    // detected components distinct between two ranges
                    if (commonComponents.Count() < compositionFP.Count)
                    {
                        // not common components in fingerpring range
                        traceStrings.AppendLine(String.Format("    {0} Components detected in the only range code number {1}:",
                            dropNonIntersecting ? "Will be dropped " : "Will be kept ", mixtureFP.TypeSpectralRange));

                        // Lists components found only in the first range, printed from raw amount
                        // times that range's coefficient.
                        foreach (KeyValuePair<Guid, double> pair in compositionFP)
                        {
                            if (!commonComponents.Contains(pair.Key))
                            {
                                Substance substance = mixtureFP.Components.LastOrDefault(x => x.GUID.Equals(pair.Key));
                                AppendTraceString_SingleSubstance(ref traceStrings, substance, pair.Value * mixtureFP.SolutionNormCoefficient);
                            }
                        }
                    }
                    if (commonComponents.Count() < compositionHF.Count)
                    {
                        // not common components in high frequency range
                        traceStrings.AppendLine(String.Format("    {0} Components detected in the only range code number {1}:",
                            dropNonIntersecting ? "Will be dropped " : "Will be kept ", mixtureHF.TypeSpectralRange));
                        // Lists components found only in the second range, in the same way.
                        foreach (KeyValuePair<Guid, double> pair in compositionHF)
                        {
                            if (!commonComponents.Contains(pair.Key))
                            {
                                Substance substance = mixtureHF.Components.LastOrDefault(x => x.GUID.Equals(pair.Key));
                                AppendTraceString_SingleSubstance(ref traceStrings, substance, pair.Value * mixtureHF.SolutionNormCoefficient);
                            }
                        }
                    }
                }
                
                Log.WriteInfoLog(message, traceStrings.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteInfoLog("Error occurred when logging mixture analysis event", ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// Prints the amount as a percentage with at most two decimals, or "Out of Library" when no
        /// substance was found.
        /// </summary>
        private void AppendTraceString_SingleSubstance(ref StringBuilder message, Substance substance, double amount)
        {
            message.AppendLine(String.Format("    - {0:0.##}%: {1}", amount, substance != null ? substance.ToString() : "Out of Library"));
        }


        /// <summary>
        /// Returns true and appends a notice when the composition is null or empty; that result
        /// decides whether the stitching summary is skipped.
        /// </summary>
        private Boolean AppendTraceString_EmptyComposition(ref StringBuilder message, Int32 range, Dictionary<Guid, double> composition, Boolean dropNonIntersecting)
        {
            if (composition == null || composition.Count == 0)
            {
                message.AppendLine(String.Format("  No substances detected in Spectral Range code number {0}", range));
                if (dropNonIntersecting)
                    message.AppendLine("  Mixture Analysis result will de dropped for both ranges");
                return true;
            }
            return false;
        }
        #endregion // Logging

        #region Helper Methods        
        private void FilterComponentsByThreshold(ref Mixture mixture)
        {
            // Recompiles only when something was dropped, so similarity and the normalization
            // coefficient are recomputed from the survivors alone.
            Dictionary<Guid, double> compositionByGuid = FilterComponentsByThreshold(mixture, _library.Identification.ParamSingleRange[0], out bool itemsFiltered, Log);
            if (itemsFiltered)
                CompileMixtureComposition(ref mixture, compositionByGuid);
        }

        /// <summary>
        /// Needs exactly six solver parameters, assigned in order; a sixth value above zero turns
        /// on MinBicAsConstant. Any other count, or missing identification settings, throws. The
        /// library spectra are uploaded in their with-baseline form when byBaseline is set.
        /// </summary>
        private SWLSRegression initSwLeastSquaresRegression(RamanLibrary library, TypeSpectralRange range, Int32 length, Boolean byBaseline)
        {
            Double[] samplingParameters = null;
            if (library != null && library.Identification != null && library.Identification.ParamSolver != null)
                samplingParameters = library.Identification.ParamSolver.Clone() as Double[];
            if (samplingParameters == null || samplingParameters.Length != 6)
                throw new CodedApertureException(Log, CodeCodedApertureException.Err200_MixtureAnalysisFailed, "Wrong parameters provided for Solver");

            // provide solver wth Inclusion parameters:             T-treshold      s_b_        ig0r           a_bicCoef    a_bicConst     k  
            SWLSRegression regression = new SWLSRegression(range, length, Log)
                {
                    ThresholdT = samplingParameters[0],
                    SNRThreshold = samplingParameters[1],
                    ImprovementThreshold = samplingParameters[2],
                    CalculatedBicCoefficient = samplingParameters[3],
                    CalculatedBicConstant = samplingParameters[4],
                        MinBicAsConstant = samplingParameters[5] > 0,
                };

            // upload raman library
            regression.UploadLibrary(library.Library, byBaseline);

            return regression;
        }

        // known wavenumbers from Raman Library
        private Tuple<Boolean, Boolean> initSwLeastSquaresRegression(RamanLibrary library, Boolean byBaseline)
        {
            // Each range gets a solver only if the library supplies its wavenumbers. The grid and
            // a similarity detector over indices 0 to length-1 are kept only when that solver
            // reports loaded.
            if (library.WavenumbersFngrPrntR != null)
            {
                _regressionFingerprint = initSwLeastSquaresRegression(library,
                    TypeSpectralRange.TypeSingleRangeFngrPrntR, library.WavenumbersFngrPrntR.Length, byBaseline);
                if (_regressionFingerprint.IsLoaded)
                {
                    WavenumbersFngrPrntR = library.WavenumbersFngrPrntR;
                    _similarityFingerprint = new SimilarityDetector(0, WavenumbersFngrPrntR.Length - 1);
                }
            }
            if (library.WavenumbersHighFreqR != null)
            {
                _regressionHighFrequency = initSwLeastSquaresRegression(library,
                    TypeSpectralRange.TypeSingleRangeHighFreqR, library.WavenumbersHighFreqR.Length, byBaseline);
                if (_regressionHighFrequency.IsLoaded)
                {
                    WavenumbersHighFreqR = library.WavenumbersHighFreqR;
                    _similarityHighFrequency = new SimilarityDetector(0, WavenumbersHighFreqR.Length - 1);
                }
            }

            // A flag is false when the range had no wavenumbers or its solver failed to load.
            return new Tuple<Boolean, Boolean>((_regressionFingerprint != null) ? _regressionFingerprint.IsLoaded : false,
                (_regressionHighFrequency != null) ? _regressionHighFrequency.IsLoaded : false);
        }

        /// <summary>
        /// Chooses the solver for the range and returns its GUID-to-amount map. It returns null for
        /// a null spectrum or an unloaded solver, and an empty map when the solver finds nothing or
        /// no library is connected.
        /// </summary>
        private Dictionary<Guid, Double> RunIdentification(Double[] measurementSpectrum, Int32 range)
        {
            if (measurementSpectrum == null)
                return null;

            SWLSRegression regression;
            switch (range)
            {
                case (int)TypeSpectralRange.TypeSingleRangeFngrPrntR:
                    regression = _regressionFingerprint;
                    break;
                case (int)TypeSpectralRange.TypeSingleRangeHighFreqR:
                    regression = _regressionHighFrequency;
                    break;
                default:
                    throw new NotImplementedException("Identification in the given spectral Range is not supported");
            }
            if (! regression.IsLoaded)
                return null;

            if (Log != null && Log.IsInitialized && _library != null && _library.Identification != null && _library.Identification.ParamSolver != null)
                Log.WriteInfoLog(
                    String.Format("Mixture Analysis started using Raman Library {0} in Single Range code number {1}", _library.ToString(), range),
                    "  Parameters:" + Environment.NewLine + "  - " + string.Join(";" + Environment.NewLine + "  - ", _library.Identification.ParamSolver));

            if (_library == null || _library.Identification == null)
                return new Dictionary<Guid, double>();

            // The library's CompoundAmount setting is passed through to the solver unchanged.
            Helpers.Solver.Mixture mcs = regression.FindComponents(measurementSpectrum, _library.Identification.CompoundAmount, null);
            if (mcs != null && mcs.Components != null)
                return mcs.Components;
            return new Dictionary<Guid, double>();
        }
        #endregion    // Helper Methods
    }
}
