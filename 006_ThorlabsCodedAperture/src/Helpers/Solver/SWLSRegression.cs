/*
 * Fills the base stepwise regression's library for one spectral range and then runs the base
 * search unchanged. UploadLibrary keeps only substances whose fingerprint array for that range,
 * raw or baseline variant, is non-null and longer than one point. It normalizes each kept array
 * and stores it under the substance GUID, overwriting any earlier entry with the same GUID.
 * IsLoaded reports whether the library holds anything, so an upload should come before
 * FindComponents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData.Analysis;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.CodedAperture.Helpers.Solver
{
    public class SWLSRegression : StepWiseLeastSquaresRegression
    {
        #region fields
        /// <summary>
        /// Fixed at construction. It decides which fingerprint arrays UploadLibrary reads, and a
        /// range that is neither Vis nor NIR adds nothing.
        /// </summary>
        private readonly TypeSpectralRange _range;
        #endregion

        #region properties
        public TypeSpectralRange Range => _range;
        public bool IsLoaded { get; private set; }
        #endregion

        public SWLSRegression(TypeSpectralRange range, int length) : this(range, length, null) { }

        public SWLSRegression(TypeSpectralRange range, int length, ILogger logger) : base(logger)
        {
            _range = range;
            // Every stored fingerprint must have exactly this many points, or the base
            // FindComponents throws when it reaches that entry.
            SpectrumLength = length;
            IsLoaded = false;
        }

        #region methods
        /// <summary>
        /// Returns IsLoaded after the upload. byBaseline switches to the baseline-variant arrays
        /// for both ranges.
        /// </summary>
        public bool UploadLibrary(IEnumerable<Substance> substances, bool byBaseline = false)
        {                                          // available for one-type upload only
            switch (_range)
            {
                case TypeSpectralRange.Vis:

                    // Where is deferred, so this filter runs only inside the foreach that follows.
                    if (byBaseline) substances = substances.Where(x => x.IntsWBaseFngrPrntR != null && x.IntsWBaseFngrPrntR.Length > 1);
                    else substances = substances.Where(x => x.IntensityFngrPrntR != null && x.IntensityFngrPrntR.Length > 1);

                    foreach (var s in substances)
                        AddOrUpdateComponent(s.GUID, StatsUtilities.NormalizeWeighted(byBaseline ? s.IntsWBaseFngrPrntR : s.IntensityFngrPrntR).ToArray());
                    break;

                case TypeSpectralRange.NIR:
                    // NIR additionally skips substances flagged NoFeaturesHF, even when their
                    // arrays are usable.
                    if (byBaseline) substances = substances.Where(x => x.IntsWBaseHighFreqR != null && x.IntsWBaseHighFreqR.Length > 1 && !x.NoFeaturesHF);
                    else substances = substances.Where(x => x.IntensityHighFreqR != null && x.IntensityHighFreqR.Length > 1 && !x.NoFeaturesHF);

                    foreach (var s in substances)
                        AddOrUpdateComponent(s.GUID, StatsUtilities.NormalizeWeighted(byBaseline ? s.IntsWBaseHighFreqR : s.IntensityHighFreqR).ToArray());
                    break;
            }

            // The check covers the whole library, not just this call's additions, and nothing here
            // sets IsLoaded back to false.
            if (PreppedLibrary.Count > 0) IsLoaded = true;

            return IsLoaded;
        }

        /// <summary>
        /// Provides estimation of a very small Linear Algebra problem
        /// </summary>
        /// <param name="TargetSpectrum">a signal to find. Raw otput of spectrometer</param>
        /// <param name="maxResults">defines the upper bound of iterations</param>
        public override Mixture FindComponents(double[] TargetSpectrum, int maxResults, double[] substrate = null)
        {
            return base.FindComponents(TargetSpectrum, maxResults, substrate);
        }
        #endregion



    }
}
