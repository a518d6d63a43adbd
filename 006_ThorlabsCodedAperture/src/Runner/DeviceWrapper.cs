/*
 * Static helpers that link measured spectra to the spectroscopy libraries. They run mixture
 * analysis on the fingerprint and high-frequency ranges and merge both results into one stitched
 * mixture, convert thermistor resistance and firmware reply text, and drive laser-wavelength and
 * neon-lamp calibration from measured spectra. They also copy measurement data into reference
 * datasets and write datasets, projects, libraries and calibrations as XML, with optional zipped
 * raw images. Mixture data flows from MakeMixtureAnalysis into SyncMixtureOrderBetweenRanges,
 * which works on copies and writes its outcome back into the passed mixtures before the dataset is
 * serialized again. Project linking loads the project file, builds annotations from its template
 * or summary, registers the measurement summary, rewrites the project file and reserializes the
 * dataset with the project ID. The only shared mutable state is the public static fields, such as
 * StitchCompoundsAmount.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using Thorlabs.CodedAperture;
using Thorlabs.SpectraData;
using Thorlabs.SpectraData.Calibration;
using Thorlabs.SpectraData.Exchange;
using Thorlabs.SpectraData.Spectrometer;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData.Analysis;
using Thorlabs.SpectraData.Management;
using RamanLibrary = Thorlabs.SpectraData.RamanLibrary;

namespace Thorlabs.CodedAperture.Runner
{
    /// <summary>
    /// Methods take their inputs as arguments and return results through return values, ref/out
    /// parameters or written files; several report failure as returned text in the same slot that
    /// otherwise carries an ID or a path, while others throw CodedApertureException or
    /// SpectrometerException.
    /// </summary>
    public static class DeviceWrapper
    {
        #region statics

        /// <summary>
        /// Title of the annotation that holds the Project summary of a measurement.
        /// </summary>
        public const string ProjectNameAnnotationTitle = "Project";

        /// <summary>
        /// Three digit runs separated by one arbitrary character each, since an unescaped '.' in a
        /// regex matches any character; ParseFirmwareVersionText writes the same pattern inline as
        /// its named group, so editing this constant does not change that parsing.
        /// </summary>
        public const string FWverMask = @"\d*.\d*.\d*";

        /// <summary>
        /// Averages two values, e.g. (40, 60) gives 50; stitching uses it both for component
        /// amounts and for similarity values, and because it is a public mutable field, assigning
        /// another delegate changes every later stitch in the process.
        /// </summary>
        public static System.Func<double, double, double> StitchCompoundsAmount = 
        (x, y) => {return (x + y) / 2;};
        
        #region Themistor Equation

        /// <summary>
        /// Coefficients mapping thermistor resistance to temperature
        /// </summary>
        public static double[,] ThermistorCoef = new double[,]
        {
            {
                0.0033536166,
                0.000253772,
                8.5433271e-07,
                -8.7912262e-08
            },
            {
                0.0033530481,
                0.0002542023,
                1.1431163e-06,
                -6.9383563e-08
            },
            {
                0.003354017,
                0.00025617244,
                2.1400943e-06,
                -7.2405219e-08
            },
            {
                0.003357042,
                0.00025214848,
                3.3743283e-06,
                -6.4957311e-08
            }
        };

        /// <summary>
        /// Thermistor resistance upper bounds for each set of coefficients
        /// </summary>
        public static Dictionary<int, double> ThermistorCoefRanges = new Dictionary<int, double>()
        {
            {0, 681.6},
            {1, 3599},
            {2, 32770},
            {3, 692600}
        };

        /// <summary>
        /// Kelvin offset subtracted after inverting the polynomial, turning the result into degrees
        /// Celsius.
        /// </summary>
        public const double AbsoluteTemperature = 273.15; // 0 degC
        /// <summary>
        /// Reference resistance R0 that divides the measured value before the logarithm, so R equal
        /// to R0 gives ln(R/R0) = 0 and only the first coefficient of the selected row contributes.
        /// </summary>
        public const double ResistenceAtRoomTemperature = 10000.0; // Ohms

        #endregion

        #endregion statics

        #region Mixture Analysis

        ///////////////////////////////////
        /// Mixture analysis
        ///////////////////////////////////
        public static Dictionary<Guid, double> MakeMixtureAnalysis(ref SimpleCollection<ISpectrumSeries> fingerprints, CancellationToken cancellationToken, string xmlFolder, Guid measurementGUID, Guid projectGUID, string sourceLibrary, out RamanLibrary library, ILogger logger, out string errorMessage)
        {
            // The full measurement loaded from xmlFolder by its GUIDs; its mixtures are analysed
            // and the dataset is written back to xmlFolder on every path that returns normally
            // after the library check.
            RamanSpectra resultDataset;
            // A failed upload throws instead of returning with errorMessage, so callers only see
            // the message inside the exception text.
            if (!ToolValidation.UploadMeasurementDataset(xmlFolder, measurementGUID, projectGUID,
                out resultDataset, out errorMessage))
            {
                throw new CodedApertureException(logger, CodeCodedApertureException.DataOperationsFail,
                    $"Cannot start Mixture Analysis: {Environment.NewLine}MakeMixtureAnalysis from UploadMeasurementDataset - {errorMessage}");
            }

            // The analysis object holds the connected library and is reused for both ranges and
            // for stitching, so its library is the one all identifications refer to.
            MixtureAnalysis mixtureAnalysis = new MixtureAnalysis(logger);
            mixtureAnalysis.ConnectLibrary(sourceLibrary);

            // Handed out before the emptiness check, so the caller receives the library object
            // even when the method then returns null.
            library = mixtureAnalysis.Library;

            #region Check library

            // An empty library returns null with a non-empty message and writes nothing; the
            // nothing-identified case below also returns null but leaves errorMessage empty, which
            // is how the two cases can be told apart.
            if (library.Library == null || library.Library.Count == 0)
            {
                errorMessage = "Given Raman Library is empty";
                return null;
            }

            #endregion Check library

            #region Run Mixture Analysis for every spectral Range

            // Fingerprint
            var mFP = resultDataset.MixtureFngrPrntR;
            // Passed by ref, so the analysis may replace the local mFP reference; all later steps
            // read mFP rather than the dataset property.
            var result_mFP = mixtureAnalysis.RunMixtureAnalysis(ref mFP);

            // High Freq
            var mHF = resultDataset.MixtureHighFreqR;
            var result_mHF = mixtureAnalysis.RunMixtureAnalysis(ref mHF);

            #endregion Run Mixture Analysis for every spectral Range

            #region Compare dictionaries and find common ones, cause GUIDs

            // When neither range identified anything, the dataset is still serialized so the
            // outcome is stored; null is returned on success and a failed write throws.
            if ((result_mFP == null || result_mFP.Count == 0) &&
               (result_mHF == null || result_mHF.Count == 0))
            {
                if (SerializeRamanSpectra(xmlFolder, resultDataset, out errorMessage))
                    return null;

                throw new CodedApertureException(logger, CodeCodedApertureException.DataOperationsFail,
                    $"Cannot serialize result of Mixture Analysis: {Environment.NewLine}{errorMessage}");
            }
            // Cross-range syncing is only attempted when both mixtures and both identification
            // settings exist, matching the null guards that SyncMixtureOrderBetweenRanges would
            // otherwise throw on.
            if (mFP != null && mHF != null && mFP.Identification != null && mHF.Identification != null)
            {
                // sync mixtures tables due to type of mixture stitching
                if (SyncMixtureOrderBetweenRanges(mixtureAnalysis, ref mFP, ref mHF))
                {
                    // Compositions are read after syncing because the sync may rewrite both
                    // mixtures or drop their results entirely.
                    var cFP = mFP.CompositionByGuid;
                    var cHF = mHF.CompositionByGuid;


                    // Only compounds found in both ranges become stitched components; a compound
                    // seen in one range only is left out of MixtureStitched.
                    var stitchedGUIDs = cFP.Keys.Intersect(cHF.Keys);
                    List<Substance> stitchedComponents = new List<Substance>();
                    List<double> compoundsShare = new List<double>();
                    foreach (var component in stitchedGUIDs)
                    {
                        // Amounts are looked up by the component's position, so Components and
                        // ComponentsAmount must be parallel lists in the same order within each
                        // mixture.
                        int iFP = mFP.Components.FindIndex(x => x.GUID.Equals(component));
                        int iHF = mHF.Components.FindIndex(x => x.GUID.Equals(component));

                        if (iFP < 0 || iHF < 0) continue;

                        stitchedComponents.Add(mFP.Components[iFP].GetSubstanceHeader());
                        // Each stitched amount is the averaged pair, e.g. 30 in the fingerprint
                        // range and 50 in the high-frequency range gives 40.
                        compoundsShare.Add(StitchCompoundsAmount(mFP.ComponentsAmount[iFP], mHF.ComponentsAmount[iHF]));
                    }

                    // With no common compound MixtureStitched is left as it was, and its
                    // composition is what gets returned below.
                    if (stitchedComponents.Count > 0 && stitchedComponents.Count == compoundsShare.Count)
                    {
                        resultDataset.MixtureStitched.Components = stitchedComponents;
                        resultDataset.MixtureStitched.ComponentsAmount = compoundsShare;
                        // One single-element array per component keeps CompoundComponents the same
                        // length as the other two lists; its element keeps the default 0.
                        resultDataset.MixtureStitched.CompoundComponents =
                            new List<double[]>(compoundsShare.Select(x => new double[1]));
                    }
                }
            }
            else
            {
                // Single-range path: one mixture or its identification is missing, so a range's
                // own result becomes the stitched result without averaging.
                if (mFP != null && mFP.Components != null && mFP.ComponentsAmount != null && mFP.ComponentsAmount.Count > 0)
                {
                    resultDataset.MixtureStitched.Components = mFP.Components.Select(x => x.GetSubstanceHeader()).ToList();
                    resultDataset.MixtureStitched.ComponentsAmount = mFP.ComponentsAmount;
                    resultDataset.MixtureStitched.CompoundComponents =
                        new List<double[]>(resultDataset.MixtureStitched.ComponentsAmount.Select(x => new double[1]));
                }

                // Runs after the fingerprint block, so when both ranges qualify the high-frequency
                // result replaces the fingerprint one; all three lists are replaced together to
                // stay aligned.
                if (mHF != null && mHF.Components != null && mHF.ComponentsAmount != null && mHF.ComponentsAmount.Count > 0)
                {
                    resultDataset.MixtureStitched.Components = mHF.Components.Select(x => x.GetSubstanceHeader()).ToList();
                    resultDataset.MixtureStitched.ComponentsAmount = mHF.ComponentsAmount;
                    resultDataset.MixtureStitched.CompoundComponents =
                        new List<double[]>(resultDataset.MixtureStitched.ComponentsAmount.Select(x => new double[1]));
                }
            }
            #endregion

            // The dataset is written only once all mixture fields are set, and the returned map is
            // the stitched composition keyed by substance GUID.
            if (resultDataset != null && resultDataset.MixtureStitched != null &&
                SerializeRamanSpectra(xmlFolder, resultDataset, out errorMessage))
            {
                return resultDataset.MixtureStitched.CompositionByGuid;
            }
            else
            {
                // Reached when MixtureStitched is null or the write failed; errorMessage then
                // holds the serialization text if the write was attempted.
                throw new CodedApertureException(logger, CodeCodedApertureException.DataOperationsFail,
                    $"Cannot serialize result of Mixture Analysis: {Environment.NewLine}{errorMessage}");
            }
        }

        /// <summary>
        /// Mixture analysis of Fingerprint and HighFreq will result in different species given in different amounts
        /// due to substance size and specific signature. Therefore both Mixtures must share same Substances and Amounts to be stitchable.
        /// To perform Project definition type of Mixture ranges stitching must be examined.
        /// </summary>
        /// <param name="mixtureAnalysis"></param>
        /// <param name="mixtureFP">Fingerprint Mixture</param>
        /// <param name="mixtureHF">High Freq Mixture</param>
        /// <returns></returns>
        public static bool SyncMixtureOrderBetweenRanges(MixtureAnalysis mixtureAnalysis, ref Mixture mixtureFP, ref Mixture mixtureHF)
        {
            // Missing input throws rather than returning false, because false is reserved for
            // results that were dropped or left nothing to stitch.
            if (mixtureFP == null || mixtureHF == null
                || mixtureFP.Identification == null || mixtureHF.Identification == null)
            {
                throw new CodedApertureException(mixtureAnalysis?.Log, CodeCodedApertureException.DataOperationsFail,
                    $"Cannot stitch mixtures between ranges, when one of them is Null");
            }
            // Get type stitching
            var mixID = mixtureFP.Identification.TypeStitching;
            // Both ranges must carry the same TypeStitching code, since every later procedure
            // category is parsed from the fingerprint code only.
            if (mixID != mixtureHF.Identification.TypeStitching)
            {
                throw new CodedApertureException(mixtureAnalysis?.Log, CodeCodedApertureException.DataOperationsFail,
                    $"Two Spectral Regions have not-matching Mixture Analysis parameters");
            }

            // ParseCategoryFromEnumValue extracts one category from the combined stitching code;
            // any between-ranges setting other than Compare_and_Stitch throws.
            int code_between = mixID.ParseCategoryFromEnumValue((int)MixtureIdentification.CodeProcedure.Between_Ranges); 
            if (code_between != (int)MixtureIdentification.CodeBetweenRangesStitching.Compare_and_Stitch)
            {
                throw new CodedApertureException(mixtureAnalysis?.Log, CodeCodedApertureException.DataOperationsFail,
                    $"Wrong Setting for Ranges stitching type in the Raman Library dataset");
            }

            // Compositions map substance GUID to amount and are the basis of every comparison
            // below; the mixtures themselves are only read again through copies.
            var cFP = mixtureFP.CompositionByGuid;
            var cHF = mixtureHF.CompositionByGuid;

            if (cFP == null || cHF == null)
            {
                throw new CodedApertureException(mixtureAnalysis.Log, CodeCodedApertureException.DataOperationsFail,
                    $"Cannot stitch mixtures between ranges, when one of them has Null composition");
            }

            // A None criterion accepts both mixtures as they are and returns true without touching
            // them.
            int code_criteria = mixID.ParseCategoryFromEnumValue((int)MixtureIdentification.CodeProcedure.Stitching_criteria);
            if (code_criteria == (int)MixtureIdentification.CodeStitchingCriteria.None)
            {
                return true;
            }

            // True for every stitching case except MatchMixtures; when true both mixtures are
            // reduced to compounds found in both ranges, otherwise each keeps its shared compounds
            // first and then its own remaining ones.
            bool leveledComponents = mixID.ParseCategoryFromEnumValue((int)MixtureIdentification.CodeProcedure.Stitching_case) !=
                                     (int)MixtureIdentification.CodeStitchingCase.MatchMixtures;

            // Leveling needs components on both sides, so an empty side clears both results and
            // returns false.
            if (leveledComponents && 
                (mixtureFP.Components == null || mixtureFP.Components.Count == 0 ||
                mixtureHF.Components == null || mixtureHF.Components.Count == 0))
            {
                return DropBothMixturesFromResult(ref mixtureFP, cFP, ref mixtureHF, cHF, mixtureAnalysis);
            }

            // Working copies; the caller's mixtures only change through the final transfer or
            // through the drop helper.
            var mFP = new Mixture(mixtureFP);
            mFP.TransferMixtureAnalysisResults(mixtureFP);
            var mHF = new Mixture(mixtureHF);
            mHF.TransferMixtureAnalysisResults(mixtureHF);
            
            // Shared GUIDs; both dictionaries below receive them in the same order, which the
            // position-based pairing further down relies on.
            var compounds = cFP.Keys.Intersect(cHF.Keys);
            Dictionary<Guid, double> cfnorm = new Dictionary<Guid, double>();
            Dictionary<Guid, double> chnorm = new Dictionary<Guid, double>();
            if (compounds != null && compounds.Count() > 0)
            {
                foreach (var guid in compounds)
                {
                    // Each dictionary keeps its own range's amount for a shared compound, so the
                    // two ranges can still differ in proportions.
                    cfnorm.Add(guid, cFP[guid]);
                    chnorm.Add(guid, cHF[guid]);
                }
                // Without leveling, each range's own compounds are appended after the shared ones,
                // so its full composition is kept.
                if (!leveledComponents)
                {
                    // Complete result
                    if (cfnorm.Count < cFP.Count)
                    {
                        foreach (var guid in cFP.Keys)
                        {
                            if (!cfnorm.Keys.Contains(guid))
                                cfnorm.Add(guid, cFP[guid]);
                        }
                    }
                    if (chnorm.Count < cHF.Count)
                    {
                        foreach (var guid in cHF.Keys)
                        {
                            if (!chnorm.Keys.Contains(guid))
                                chnorm.Add(guid, cHF[guid]);
                        }
                    }
                }

                // Rebuilds the working copies from the chosen dictionaries, so their component and
                // amount lists follow the keys in those dictionaries.
                mixtureAnalysis.CompileMixtureComposition(ref mFP, cfnorm);
                mixtureAnalysis.CompileMixtureComposition(ref mHF, chnorm);

                // Logs the composition each range will carry before the minor-component criterion
                // is applied.
                mixtureAnalysis.WriteMixtureAnalysisEvent_Stitching(mFP, cfnorm, mHF, chnorm, leveledComponents);

                // Returns false when neither range has a composition left to stitch.
                if ((cfnorm == null || cfnorm.Count == 0) && (chnorm == null || chnorm.Count == 0))
                    return false;

                // Stitching criteria
                if (code_criteria == (int)MixtureIdentification.CodeStitchingCriteria.MinorComponents && leveledComponents)
                {
                    // Pairs amounts by position, e.g. fingerprint [70, 28, 2] and high-frequency
                    // [60, 38, 2] give [65, 33, 2]; Zip stops at the shorter list.
                    var minors = mFP.ComponentsAmount.Zip(mHF.ComponentsAmount, (fp, hf) => StitchCompoundsAmount(fp, hf)).ToList();

                    // Min then IndexOf selects the first position holding the smallest averaged
                    // share, index 2 with share 2 in the example.
                    double minorShare = minors.Min();
                    int iMin = minors.IndexOf(minorShare);

                    // Decision about minor component odd
                    bool minorOdd = iMin >= 0 && iMin < mFP.Components.Count && iMin < mHF.Components.Count &&
                                    minorShare < mFP.Identification.ParamStitching[0];
                    // The minor is examined only when its share is below ParamStitching[0], which
                    // the log formats as a percentage, e.g. 2 below 5.
                    if (mixtureAnalysis?.Log != null && mixtureAnalysis.Log.IsInitialized)
                        mixtureAnalysis.Log.WriteInfoLog(
                            $"Stitching decision on examination need for minor component between two ranges by procedure code number {mixtureFP.Identification.TypeStitching}",
                            $"  Examination is {(minorOdd ? "needed" : "not needed")}: Minor component {mFP.Components[iMin].ToString()} of {minorShare:0.##}% {(minorOdd ? "less than" : "exceeds")} threshold {mFP.Identification.ParamStitching[0]:0.##}%");

                    // The minor is removed from both dictionaries; if either removal fails, both
                    // results are dropped and false is returned.
                    if (minorOdd)
                    {
                        // Try dropping minor from both mixtures and refine rest mixing again
                        if (!cfnorm.Remove(mFP.Components[iMin].GUID) || !chnorm.Remove(mHF.Components[iMin].GUID))
                            return DropBothMixturesFromResult(ref mixtureFP, cfnorm, ref mixtureHF, chnorm, mixtureAnalysis);

                        // Second-level copies keep mFP and mHF holding the with-minor result, so
                        // both versions can be compared.
                        Mixture mFPOut = new Mixture(mFP);
                        mFPOut.TransferMixtureAnalysisResults(mFP);
                        Mixture mHFOut = new Mixture(mHF);
                        mHFOut.TransferMixtureAnalysisResults(mHF);
                        
                        // Recompiles both ranges without the minor component so the similarity
                        // without it can be measured.
                        mixtureAnalysis.CompileMixtureComposition(ref mFPOut, cfnorm);
                        mixtureAnalysis.CompileMixtureComposition(ref mHFOut, chnorm);

                        mixtureAnalysis.WriteMixtureAnalysisEvent_Stitching(mFPOut, cfnorm, mHFOut, chnorm, leveledComponents);

                        // Does it worth including minor in result
                        double sim = StitchCompoundsAmount(mFP.Similarity, mHF.Similarity);
                        // Similarity of the reduced mixtures, averaged across the two ranges by
                        // the same delegate.
                        double simOut = StitchCompoundsAmount(mFPOut.Similarity, mHFOut.Similarity);
                        // Similarity lost per unit of minor share: sim 0.95, simOut 0.94 and
                        // minorShare 2 give (0.01 × 100) / 2 = 0.5. A zero share gives +infinity
                        // or NaN, which keep the minor, or −infinity, which drops it.
                        double minorEffect = (sim - simOut) * 100 / minorShare;
                        bool dropMinor = minorEffect < mFPOut.Identification.ParamStitching[1];
                        if (mixtureAnalysis?.Log != null && mixtureAnalysis.Log.IsInitialized)
                            mixtureAnalysis.Log.WriteInfoLog(
                                $"Stitching decision from examination of minor components between two ranges by procedure code number {mixtureFP.Identification.TypeStitching}",
                                $"  {(dropMinor ? "Drop" : "Keep")} Minor Components: Similarity changed from {sim:0.##%} to {simOut:0.##%} after dropping metric of {minorShare:0.##}% - effect of {minorEffect:0.##%} {(dropMinor ? "less than" : "exceeds")} threshold {mFPOut.Identification.ParamStitching[1]:0.##%}");
                        // An effect below ParamStitching[1] means the minor adds too little
                        // similarity, so the reduced results replace the working copies.
                        if (dropMinor)
                        {
                            // Return Mixtures without minor components
                            mFP.TransferMixtureAnalysisResults(mFPOut);
                            mHF.TransferMixtureAnalysisResults(mHFOut);
                        }
                        else
                        {
                            // Return Mixtures as was
                            mixtureAnalysis.WriteMixtureAnalysisEvent_Stitching(mFP, mFP.CompositionByGuid, mHF, mHF.CompositionByGuid, leveledComponents);
                        }
                    }
                }
                // Copies the working result, with or without the minor, back into the caller's
                // mixtures.
                mixtureFP.TransferMixtureAnalysisResults(mFP);
                mixtureHF.TransferMixtureAnalysisResults(mHF);
            }
            else
            {
                // No shared compound: without leveling both mixtures stay as they are; with
                // leveling nothing can be stitched, so both results are dropped.
                if (!leveledComponents)
                    return true;

                return DropBothMixturesFromResult(ref mixtureFP, cFP, ref mixtureHF, cHF, mixtureAnalysis);
            }
            return true;
        }

        /// <summary>
        /// Logs the state being discarded with the leveled flag set to true, clears both mixtures'
        /// analysis results and always returns false, so callers can return its result directly.
        /// </summary>
        private static bool DropBothMixturesFromResult(ref Mixture mFP, Dictionary<Guid,double> cFP, ref Mixture mHF, Dictionary<Guid, double> cHF, MixtureAnalysis mixtureAnalysis)
        {
            mixtureAnalysis.WriteMixtureAnalysisEvent_Stitching(mFP, cFP, mHF, cHF, true);
            mFP.DropMixtureAnalysisResults();
            mHF.DropMixtureAnalysisResults();
            return false;
        }

        #endregion
        
        #region Calculations and Conversions between types

        /// <summary>
        /// Calculation of temperature in degC given by Resistance value [Ohms]
        /// </summary>
        /// <param name="resistance">Ohms</param>
        /// <returns>Celsius degree</returns>
        public static double ParseThermistorValue(double resistance)
        {
            // Find valid ranges of given resistance:
            if (resistance < 188)
                return 150; // special case
            // Resistances outside the table return fixed values: below 188 gives 150 and at or
            // above the last upper bound gives −50, matching the falling temperature as resistance
            // rises.
            if (resistance >= ThermistorCoefRanges[3])
                return -50; // special case

            // Selects the first table entry whose upper bound exceeds the resistance, e.g. 500
            // gives row 0 and 10000 gives row 2; the guard above makes sure some entry always
            // matches.
            int range = ThermistorCoefRanges.FirstOrDefault(x => resistance < x.Value).Key;

            // Natural log of the resistance ratio; all four terms are powers of this value.
            double log_data = Math.Log(resistance / ResistenceAtRoomTemperature);
            // log_val runs as the power L^0, L^1, L^2, L^3, so the sum below is a + b·L + c·L² +
            // d·L³ with the selected row's coefficients.
            double temp_val = 0, log_val = 1;
            temp_val += ThermistorCoef[range, 0] * log_val;
            log_val *= log_data;
            temp_val += ThermistorCoef[range, 1] * log_val;
            log_val *= log_data;
            temp_val += ThermistorCoef[range, 2] * log_val;
            log_val *= log_data;
            temp_val += ThermistorCoef[range, 3] * log_val;
            // The polynomial yields 1/T in kelvin; for 10000 ohms, L = 0 and row 2 give
            // 1/0.003354017 ≈ 298.15 K, i.e. 25.0 °C.
            temp_val = 1.0 / temp_val;
            temp_val -= AbsoluteTemperature;
            return temp_val;
        }

        /// <summary>
        /// Parse firmware version from response returned by back_ok command of CA controller
        /// </summary>
        /// <param name="ver">"Thorlabs, TCF V0.2, BIN v1.4.8 (12/28/2018)\r\n"</param>
        /// <returns>1.4.8</returns>
        public static string ParseFirmwareVersionText(string ver)
        {
            // "unknown" is kept only for null or empty input; a reply without a match yields an
            // empty string, because a failed Match reports empty group values.
            string parsed = "unknown";
            if (!string.IsNullOrEmpty(ver))
            {
                try
                {
                    // Needs "BIN v" in any letter case, the version, then a space, e.g. "... BIN
                    // v1.4.8 (...)" gives "1.4.8"; without the trailing space nothing matches.
                    Regex r = new Regex(@".*BIN v(?<FWverMask>\d*.\d*.\d*) .*", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    parsed = r.Match(ver).Groups["FWverMask"].Value;
                }
                catch (Exception)
                {
                    // do nothing
                }
            }
            return parsed;
        }

        #endregion

        #region Laser Wavelength Calibration
        
        /// <summary>
        /// Wrapper for calibration of Laser excitation sources based on Standard Raman calibration and subsequent decisions making.
        /// </summary>
        /// <param name="measurement"></param>
        /// <param name="excitationSource">valid arguments are 0 for primary excitations source and any <c>Non-Zero</c> for secondary</param>
        /// <param name="calibrationEngine">Engine for calibration</param>
        /// <param name="report">List of Laser alignment calibration reports based on yields of all curve fitting algorithms</param>
        /// <param name="useInterpolation">Polystyrene data measured with 0.3 or 1 cm-1 resolutions of device needs to find center of mass using interpolation</param>
        /// <returns>True if Laser alignment calibration was passed</returns>
        public static bool ExcitationWavelengthCalibration_Single(Measurement measurement, int excitationSource, LaserWavelengthCalibration calibrationEngine, 
            ref List<StandardRaman> report, bool useInterpolation)
        {
            // A missing engine throws because the initial wavelengths used for spectrum selection
            // come from it.
            if (calibrationEngine == null)
                throw new CodedApertureException(measurement?.Log, CodeCodedApertureException.LaserWavelengthCalibrationProcessingError,
                    "Parameters for Excitation sources wavelengths assessment are undefined");

            // source receives the selected spectrum; both null checks cover a missing measurement
            // and the absence of a spectrum near the expected wavelength.
            var spectralPolystyrene = PreparePolystyreneSpectrum(measurement, excitationSource, calibrationEngine, out var source);
            if (spectralPolystyrene == null || source == null)
                throw new CodedApertureException(measurement?.Log, CodeCodedApertureException.LaserWavelengthCalibrationProcessingError,
                    "Sample spectrum for Excitation sources wavelengths assessment is undefined");
            
            // call laser calibration engine
            calibrationEngine.GetLaserWavelengthCalibration_Polystyrene(
                spectralPolystyrene.Item1, spectralPolystyrene.Item2, spectralPolystyrene.Item3, excitationSource, ref report,
                useInterpolation);

            
            // decision about calibration fail
            if (report != null && report.Count > 0)
            {
                // Calibration passes only when the engine produced at least one report and every
                // report passed; a null or empty report list counts as failure.
                return report.All(x => x.Passed);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same spectrum selection as the calibration method, but it passes only wavelengths and
        /// intensity to the engine and returns its pair with the second value scaled by acquisition
        /// time.
        /// </summary>
        public static Tuple<double, double> ExcitationWavelengthAdjustment_Single(Measurement measurement, int excitationSource, LaserWavelengthCalibration calibrationEngine, 
            ref List<StandardRaman> report, bool useInterpolation)
        {
            if (calibrationEngine == null)
                throw new CodedApertureException(measurement?.Log, CodeCodedApertureException.LaserWavelengthCalibrationProcessingError,
                    "Parameters for Excitation sources wavelengths assessment are undefined");

            var spectralPolystyrene = PreparePolystyreneSpectrum(measurement, excitationSource, calibrationEngine, out var source);
            if (spectralPolystyrene == null || source == null)
                throw new CodedApertureException(measurement?.Log, CodeCodedApertureException.LaserWavelengthCalibrationProcessingError,
                    "Sample spectrum for Excitation sources wavelengths assessment is undefined");

            // call laser calibration engine
            var returnValue = calibrationEngine.GetLaserWavelengthAdjustment_Polystyrene(
                spectralPolystyrene.Item1, spectralPolystyrene.Item3, excitationSource,  
                useInterpolation);


            // normalize by acquisition time
            var td = ToolValidation.GetAcquisitionTime(source.Exposure, source.Gain);
            // Second value divided by acquisition time when that time is positive, e.g. 500 with a
            // time of 2 gives 250; otherwise it is returned unscaled.
            return new Tuple<double, double>(returnValue.Item1, td > 0 ? returnValue.Item2/td : returnValue.Item2);
        }

        /// <summary>
        /// Extraction of PS measurements with global wavelength and normalized intensity data
        /// </summary>
        /// <param name="measurement"></param>
        /// <param name="excitationSource"></param>
        /// <param name="calibrationEngine"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private static Tuple<double[], double[], double[]> PreparePolystyreneSpectrum(
            Measurement measurement,
            int excitationSource,
            LaserWavelengthCalibration calibrationEngine,
            out Spectrum source)
        {
            // source stays null on every early return, so callers can check either return value.
            source = null;
            if (measurement == null || measurement.Spectra == null)
                return null;

            // choose Polystyrene
            var index = measurement.Spectra.FindLastIndex(x => System.Math.Abs(x.ExcitationWavelength -
                (excitationSource == 0 ? calibrationEngine.InitialPrimary_nm : calibrationEngine.InitialSecondary_nm)) < 5);
            // FindLastIndex picks the most recent spectrum whose excitation lies within 5 of the
            // engine's initial primary (source 0) or secondary (any other value) wavelength, in
            // the units of ExcitationWavelength.
            if (index < 0 || measurement.Spectra[index] == null)
                return null;

            // normalize it subject of amplitude correction and extract area inside valid range
            var spectrum = measurement.Spectra[index];

            // Bounds are the first original wavelength strictly above the calibrated range start
            // and the last strictly below its end, e.g. originals 800…810 and range 802.5–807.5
            // give indices 3 and 7, length 5.
            var lower = Array.FindIndex(spectrum.WavelengthsOrig, x => x > spectrum.Wavelengths[0]);
            var upper = Array.FindLastIndex(spectrum.WavelengthsOrig, x => x < spectrum.Wavelengths[spectrum.Wavelengths.Length - 1]);
            // When no original wavelength qualifies, the bound falls back to the array's first or
            // last index.
            int[] bounds = new[] { lower >= 0 ? lower : 0, upper >= 0 ? upper : spectrum.WavelengthsOrig.Length - 1 };
            int length = bounds[1] - bounds[0] + 1;
            double[] wavelengths = new double[length];
            double[] shifts = new double[length];
            double[] intensity = new double[length];

            // WavenumbersOrig is sliced with the same bounds, so it must be index-aligned with
            // WavelengthsOrig and at least as long.
            Array.Copy(spectrum.WavelengthsOrig, bounds[0], wavelengths, 0, length);
            Array.Copy(spectrum.WavenumbersOrig, bounds[0], shifts, 0, length);

            // The corrected intensities are cloned, and the correction factor is requested for the
            // full pixel count, so the crop happens after correction.
            var pixels = (spectrum.IntensityCorrected.Clone() as double[]).AsEnumerable();
            var amplitudeCorrection = measurement.GetAmplitudeCorrectionFactor(pixels.Count());
            // Without a correction factor the uncorrected intensities are used; Zip stops at the
            // shorter sequence, so the factor must cover at least up to the upper bound.
            if (amplitudeCorrection != null)
                pixels = pixels.Zip(amplitudeCorrection, (x, y) => x * y);
            Array.Copy(pixels.ToArray(), bounds[0], intensity, 0, length);
            source = spectrum;
            return new Tuple<double[], double[], double[]>(wavelengths, shifts, intensity);
        }


        #endregion

        #region Spectral Lamp Calibration

        /// <summary>
        /// Run Spectral Lamp calibration using Neon emission lines
        /// </summary>
        /// <param name="measurement"></param>
        /// <returns></returns>
        public static List<StandardLamp> SpectralLampCalibration_Neon(Measurement measurement)
        {
            // Returns null rather than throwing when there is no measurement or no spectrum list.
            if (measurement == null || measurement.Spectra == null)
                return null;

            // Only the last spectrum of the measurement is calibrated.
            var spectrum = measurement.Spectra.LastOrDefault();
            if (spectrum == null)
                return null;

            // Uses original wavelengths with smoothed intensity; the measurement's log, possibly
            // null, is passed on for the calibration's own reporting.
            return Calibration.SpectralLampNeon.GetStandardLampCalibration_Neon(spectrum.WavelengthsOrig, spectrum.IntensitySmoothed, true,
                measurement?.Log);

        }
        #endregion

        #region Measurement Serialization & Registration

        /// <summary>
        /// Serialize Measurement into files into repository. 
        /// Project, Charts and Reference files will not be serialized.
        /// Measurement serialization requires only finish after last action, therefore this method is supposed to be used in the end of Live mode.
        /// </summary>
        /// <param name="outputFolder"></param>
        /// <param name="measurement"></param>
        /// <param name="exportDataset"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool MeasurementToRamanSpectra_Serialize(string outputFolder, Measurement measurement, RamanSpectra exportDataset,
            out string errorMessage)
        {
            // Each guard returns false with a message and writes nothing.
            if (string.IsNullOrEmpty(outputFolder))
            {
                errorMessage = "Output folder for measurement serialization is not provided.";
                return false;
            }

            if (measurement == null || measurement.Spectra == null)
            {
                errorMessage = "Measurement dataset for serialization is empty.";
                return false;
            }

            if (exportDataset == null )
            {
                errorMessage = "export Dataset is not prepared.";
                return false;
            }

            // Export Dataset preparation
            // For the issue of separated measurement acquisitions prepare dataset
            if (measurement.SpectraFP != null) // special case when measurement data was split
            {
                // Split acquisitions export the fingerprint spectra followed by the high-frequency
                // ones; otherwise the measurement's spectra are exported unchanged.
                exportDataset.Spectra = measurement.SpectraFP;
                if (measurement.SpectraHF != null)
                    exportDataset.Spectra.AddRange(measurement.SpectraHF);
            }
            else
                exportDataset.Spectra = measurement.Spectra;

            // Export source image files to export archive
            IEnumerable<string> compressedFiles = null;
            // Source image paths are taken from measurement.Spectra, not from the split lists; the
            // query is lazy and runs when the archive is built.
            if (measurement.Spectra.Any(x => !string.IsNullOrEmpty(x.SourceImage)))
            {
                compressedFiles = measurement.Spectra.Where(x => !string.IsNullOrEmpty(x.SourceImage)).Select(x => x.SourceImage);
            }

            // Update with Mixtures
            Mixture mixture;
            // Each range's mixture is copied only if the measurement holds one, so absent ranges
            // keep whatever exportDataset already had.
            if (measurement.Mixture.TryGetValue(TypeSpectralRange.Stitched, out mixture))
                exportDataset.MixtureStitched = mixture;
            if (measurement.Mixture.TryGetValue(TypeSpectralRange.FngrPrntR, out mixture))
                exportDataset.MixtureFngrPrntR = mixture;
            if (measurement.Mixture.TryGetValue(TypeSpectralRange.HighFreqR, out mixture))
                exportDataset.MixtureHighFreqR = mixture;

            // Serializes the dataset and zips the source images beside it, passing deleteSources
            // true for them.
            if (!SerializeRamanSpectra(outputFolder, exportDataset, out errorMessage, compressedFiles))
                return false;
            
            return true;
        }

        /// <summary>
        /// Update reference dataset with data from Measurement
        /// </summary>
        /// <param name="measurement"></param>
        /// <param name="reference"></param>
        /// <returns></returns>
        public static bool MeasurementToReference(Measurement measurement, ref Reference reference, int source)
        {
            // A missing, empty or null-first spectrum list leaves the reference untouched and
            // returns false.
            if (measurement == null || measurement.Spectra == null || measurement.Spectra.Count == 0 || measurement.Spectra.FirstOrDefault() == null)
                return false;

            // A positive source selects the last high-frequency spectrum; zero or negative selects
            // the last fingerprint spectrum, while the switch below uses the same number to choose
            // the reference slot.
            TypeSpectralRange refType = source > 0 ? TypeSpectralRange.HighFreqR : TypeSpectralRange.FngrPrntR;
            var spectrum = measurement.Spectra.LastOrDefault(x => x.TypeSpectralRange == (int)refType);
            // Wavelengths and corrected intensity must be non-empty and equal in length, since
            // they are combined elementwise.
            if (spectrum == null || spectrum.WavelengthsOrig == null ||
                spectrum.IntensityCorrected == null ||
                spectrum.WavelengthsOrig.Length < 1 ||
                spectrum.WavelengthsOrig.Length != spectrum.IntensityCorrected.Length)
                return false;

            double[] normRef;
            Acquisition acquisition;

            // A new reference copies the spectrum's wavelengths and takes the amplitude correction
            // for that length; without a correction it returns false and the out reference is
            // already created.
            if (reference == null)
            {
                reference = new Reference()
                {
                    Wavelengths = spectrum.WavelengthsOrig.Clone() as double[],
                };
                var acm = measurement.GetAmplitudeCorrectionFactor(reference.Wavelengths.Length);
                if (acm != null)
                    reference.AmplitudeCorrection = acm;
                else return false;
            }
            else if (reference.AmplitudeCorrection.Length != spectrum.WavelengthsOrig.Length || 
                     reference.AmplitudeCorrection.Length != reference.Wavelengths.Length)
                return false;

            // Reference data is the corrected intensity multiplied elementwise by the amplitude
            // correction.
            normRef = spectrum.IntensityCorrected.Zip(reference.AmplitudeCorrection, (x, y) => x * y).ToArray().Clone() as double[];
            acquisition = new Acquisition(spectrum.Exposure, spectrum.Gain, spectrum.BlackLevel, spectrum.DarkLevelOffset);

            switch (source)
            {
                // Lamp slot: stores the scaled lamp spectrum and its acquisition settings.
                case (int)TypeReferenceSources.Lamp:
                    reference.LampGUID = spectrum.GUID;
                    reference.ReferenceLamp = normRef;
                    reference.AcquisitionLamp = acquisition;

                    // Scales the lamp so its peak past LaserCut matches the fingerprint peak:
                    // fingerprint max 1234.7 floors to 1234, lamp max 99.2 ceils to 100, giving
                    // coef 12.34; LaserCut must be below both lengths, since Max on an empty
                    // sequence throws.
                    if (reference.RefRamanFngrPrntR != null && reference.ReferenceLamp.Max() > 0 && reference.RefRamanFngrPrntR.Max() > 0)
                    {
                        // synchronize ReferenceLamp to improve contrast for bad aligned ccd
                        var lstFingerprint = reference.RefRamanFngrPrntR.Skip((int)measurement.Calibration.LaserCut).Max();
                        var lstReferenceLamp = reference.ReferenceLamp.Skip((int)measurement.Calibration.LaserCut).Max();
                        double coef = (System.Math.Floor(lstFingerprint)/System.Math.Ceiling(lstReferenceLamp));
                        reference.ReferenceLamp = (reference.ReferenceLamp.Select(x => x * coef)).ToArray().Clone() as double[];
                        measurement.WriteNeonDisplayScalingEvent(lstFingerprint, lstReferenceLamp, coef);
                    }
                    return true;

                // Fingerprint slot; its GUID is written before the wavenumber check, so a false
                // return still leaves FngrPrntGUID updated.
                case (int)TypeReferenceSources.Daylight:
                    reference.FngrPrntGUID = spectrum.GUID;
                    if (spectrum.WavenumbersOrig == null || spectrum.WavenumbersOrig.Length != spectrum.WavelengthsOrig.Length)
                        return false;
                    reference.WavenumbersFngrPrntR = spectrum.WavenumbersOrig.Clone() as double[];
                    reference.RefRamanFngrPrntR = normRef;
                    reference.AcquisitionFngrPrntR = acquisition;

                    // Same lamp rescaling as the lamp case, but using the maxima of the whole
                    // arrays, not just the part past LaserCut.
                    if (reference.ReferenceLamp != null && reference.ReferenceLamp.Max() > 0 && reference.RefRamanFngrPrntR.Max() > 0)
                    {
                        double max = reference.RefRamanFngrPrntR.Max();
                        double lamp = reference.ReferenceLamp.Max();

                        // synchronize ReferenceLamp to improve contrast for bad aligned ccd
                        double coef = (System.Math.Floor(max) / System.Math.Ceiling(lamp));
                        reference.ReferenceLamp = (reference.ReferenceLamp.Select(x => x * coef)).ToArray().Clone() as double[];
                        measurement.WriteNeonDisplayScalingEvent(max, lamp, coef);
                    }
                    return true;

                // High-frequency slot; no lamp rescaling is applied here.
                case (int)TypeReferenceSources.Dark:
                    reference.HighFreqGUID = spectrum.GUID;
                    if (spectrum.WavenumbersOrig == null || spectrum.WavenumbersOrig.Length != spectrum.WavelengthsOrig.Length)
                        return false;
                    reference.WavenumbersHighFreqR = spectrum.WavenumbersOrig.Clone() as double[];
                    reference.RefRamanHighFreqR = normRef;
                    reference.AcquisitionHighFreqR = acquisition;
                    return true;

                // Any other source value returns false after reference creation, so a new
                // reference may still have been created.
                default: return false;
            }
        }
        /// <summary>
        /// Writes the dataset and then, if images are given, zips them next to it; errorMessage is
        /// empty on success, so callers test the bool rather than the text.
        /// </summary>
        public static bool SerializeRamanSpectra(string outputFolder, RamanSpectra exportDataset,
        out string errorMessage, IEnumerable<string> rawImages = null)
        {
            errorMessage = string.Empty;

            // dataset
            string dataSetPath;
            // On failure the out value is the failure text; on success it is the dataset path that
            // the archive is attached to.
            if (!ToolValidation.SerializeRamanSpectra(outputFolder, exportDataset, out dataSetPath))
            {
                errorMessage = $"Data serialization error: {dataSetPath}";
                return false;
            }

            // raw images
            if (rawImages == null || !rawImages.Any())
                return true;

            string err;
            // Images are archived with deleteSources true, and an archiving failure makes the
            // whole call return false although the dataset file was written.
            if (!ToolValidation.ArchiveFiles_ZIP(rawImages, dataSetPath, out err, deleteSources: true))
            {
                errorMessage = $"Raw images archivation error: {err}";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Serialize calibration dataset and archive captured image files.
        /// </summary>
        /// <param name="outputFolder"></param>
        /// <param name="details"></param>
        /// <param name="rawImages"></param>
        /// <returns></returns>
        public static string SerializeSpectrometerDetails(string outputFolder, Raman details,
            IEnumerable<string> rawImages = null)
        {
            string raw;
            // On success raw holds the written path used for the archive; on failure it is
            // embedded in the returned message.
            if (!ToolValidation.SerializeCalibrationDataset(outputFolder, details, out raw))
                return $"Data serialization error: {raw}";

            // Raw images
            string err;
            // Returns either an error message or the dataset ID, so callers tell success apart by
            // comparing with the expected ID.
            if (rawImages != null && rawImages.Any() && !ToolValidation.ArchiveFiles_ZIP(rawImages, raw, out err, deleteSources: true))
                return $"Raw images archivation error: {err}";

            return ToolValidation.ID(details.GUID);
        }

        /// <summary>
        /// Save Project in Repository
        /// </summary>
        /// <param name="outputFolder"></param>
        /// <param name="project"></param>
        /// <returns></returns>
        public static Guid SerializeProjectGuid(string outputFolder, Project project)
        {
            if (project == null)
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException,
                    $"Empty Project dataset cannot be serialized");

            // Throws when the path has invalid characters or the folder does not exist; the
            // message adds the folder only when one was given.
            if (!ToolValidation.CheckInvalidCharsInStringForPath(outputFolder) ||
                !Directory.Exists(outputFolder))
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException,
                    $"Repository is not available{(string.IsNullOrEmpty(outputFolder) ? "." : $" in {outputFolder}")}");

            Type myClassType = typeof(Project);

            string errorLog;
            // The file name is derived from the type name and GUID, so writing the same project
            // again overwrites its file.
            if (!ToolValidation.WriteSerializableObject(project, myClassType, ToolValidation.GetPath_XML_FromGuid(outputFolder, myClassType.Name, project.GUID),
                out errorLog)) // overwrite Project
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException,
                    $"Project dataset serialization error: {errorLog} in folder {outputFolder}");

            // Returns the project's own GUID, not a value read back from the file.
            return project.GUID;
        }

        /// <summary>
        /// Save RamanLibrary in Repository
        /// </summary>
        /// <param name="outputFolder"></param>
        /// <param name="library"></param>
        /// <returns></returns>
        public static Guid SerializeLibraryGuid(string outputFolder, Thorlabs.SpectraData.RamanLibrary library)
        {
            if (library == null)
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException,
                    $"Empty Library dataset cannot be serialized");

            // Same folder checks as for projects; a library file is likewise overwritten per GUID.
            if (!ToolValidation.CheckInvalidCharsInStringForPath(outputFolder) ||
                !Directory.Exists(outputFolder))
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException,
                    $"Repository is not available{(string.IsNullOrEmpty(outputFolder) ? "." : $" in {outputFolder}")}");

            Type myClassType = typeof(Thorlabs.SpectraData.RamanLibrary);

            string errorLog;
            if (!ToolValidation.WriteSerializableObject(library, myClassType, ToolValidation.GetPath_XML_FromGuid(outputFolder, myClassType.Name, library.GUID),
                out errorLog)) // overwrite Library
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException,
                    $"Library dataset serialization error: {errorLog} in folder {outputFolder}");

            return library.GUID;
        }

        /// <summary>
        /// Serialize laser excitation calibration for history
        /// </summary>
        /// <param name="outputFolder"></param>
        /// <param name="guid"></param>
        /// <param name="excitation"></param>
        /// <returns></returns>
        public static string SerializeExcitationSource(string outputFolder, Guid guid, Excitation excitation)
        {
            string source = "ExcitationSource";
            // File name built from a fixed prefix and the GUID's ID form; the folder is not
            // checked before writing.
            string file = $"{source}_{ToolValidation.ID(guid)}.xml";
            string path = Path.Combine(outputFolder, file);

            // Returns the written path on success and an error text otherwise, both as plain
            // strings.
            if (ToolValidation.WriteSerializableObject(excitation, typeof(Excitation),
                path, out var errorMessage))
                return path;

            return $"Data serialization error: {errorMessage}";
        }
        #endregion Measurement Serialization & Registration

        #region Project Definition

        /// <summary>
        /// Register Measurement Summary into a Project.
        /// Returned value is project GUID.
        /// </summary>
        /// <param name="sourceProject"></param>
        /// <param name="project"></param>
        /// <param name="spectrumSummary"></param>
        /// <returns></returns>
        public static string RegisterMeasurementInProject(string sourceProject, Project project, Summary spectrumSummary)
        {
            // Every invalid input throws instead of returning text, unlike the other
            // Connect/Serialize helpers.
            if (project == null)
            {
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException, "Cannot save empty Project");
            }

            if (spectrumSummary == null)
            {
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException, "Cannot register empty Measurement Summary in a Project");
            }

            if (string.IsNullOrEmpty(sourceProject))
            {
                throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException, "Output Uri is not provided");
            }

            // Capture dataset in project
            if (project.Measurements == null || project.Measurements.Count == 0)
            {
                // A missing or empty list is replaced by a new list holding only this summary.
                project.Measurements = new List<Summary>() { spectrumSummary };
            }
            else
            {
                // Summaries are matched by LinkedGUID, so registering the same measurement twice
                // replaces the entry instead of duplicating it.
                int index = project.Measurements.FindIndex(
                    x => x.LinkedGUID.Equals(spectrumSummary.LinkedGUID));

                // replacement of measurement
                if (index < 0)
                {
                    project.Measurements.Add(spectrumSummary);
                }
                else
                {
                    project.Measurements[index] = spectrumSummary;
                }
            }

            // Save updated version of project
            string errorLog;
            // The project is written to the given file path, and the return value is always the
            // project's ID because failure throws.
            if (ToolValidation.WriteSerializableObject(project, typeof(Project), sourceProject, out errorLog))
            {
                return ToolValidation.ID(project.GUID);
            }
            throw new SpectrometerException(CodeSpectrometerException.SpectrometerApiException, $"Project serialization error: {errorLog} in file {sourceProject}");
        }

        /// <summary>
        /// Call after upload xml data into temp. Project file will be syncronized and project from loaded dataset
        /// </summary>
        /// <param name="xmlFolder"></param>
        /// <param name="measurementGUID"></param>
        /// <param name="projectGUID"></param>
        /// <param name="sourceProject"></param>
        /// <param name="library"> Loaded Raman Library for updating Annotations</param>
        /// <param name="isDuplicate">In case true the captured measurement will be marked as duplicated in Measurement Summary</param>
        public static string ConnectProjectWithAnnotations(string xmlFolder, Guid measurementGUID, Guid projectGUID, string sourceProject,
            RamanLibrary library, bool isDuplicate)
        {
            RamanSpectra dataset;
            string uploadError;
            // Upload failure returns the upload message in place of an ID.
            if (!ToolValidation.UploadMeasurementDataset(xmlFolder, measurementGUID, projectGUID, out dataset, out uploadError))
                return uploadError;

            // Project defines annotations of produced capture
            // handler of annotation template to produce Annotations into dataset
            // Project must have Template applied to enable template Annotations for every new captured measurement
            var localAnnotations = GenerateAnnotationsFromProject(dataset, sourceProject, out var project, out var messageProject, library);

            // Annotations are replaced only when the project produced some; otherwise the dataset
            // keeps its own.
            if (localAnnotations != null && localAnnotations.Count() > 0)
                dataset.Annotations = localAnnotations.ToList();

            if (project != null)
            {
                // The summary gets a "[Duplicate]" label when isDuplicate is set, otherwise an
                // empty one.
                var saveAs = RegisterMeasurementInProject(sourceProject, project, new Summary(dataset, isDuplicate ? "[Duplicate]" : String.Empty));

                // Registration succeeded only if the returned text equals the project's ID; any
                // other text is passed back as the result.
                if (!string.IsNullOrEmpty(saveAs) && saveAs.Equals(ToolValidation.ID(project.GUID)))
                {
                    // Serialize measurement Id in Project
                    dataset.ProjectGUID = saveAs;
                    string errorMessage;
                    // The dataset is written again so its stored ProjectGUID matches the project;
                    // the return is the dataset ID or the write error.
                    if (SerializeRamanSpectra(xmlFolder, dataset, out errorMessage))
                    {
                        return ToolValidation.ID(dataset.GUID);
                    }
                    else
                    {
                        return errorMessage;
                    }
                }
                else
                {
                    return saveAs;
                }
            }
            else
            {
                // No project could be loaded, so the load message is returned.
                return messageProject;
            }
        }

        /// <summary>
        /// Call after upload xml calibration data into temp. Project file will be syncronized and project will be connected to new calibration.
        /// </summary>
        public static string ConnectProjectWithCalibration(string xmlFolder, string calibrationGUID, string projectGUID, string sourceProject, string projectOriginalGUID = null)
        {
            // determine project
            var validateProject = projectGUID;
            // An original project GUID, when given, overrides projectGUID for validating the
            // calibration.
            if (!string.IsNullOrEmpty(projectOriginalGUID))
            {
                validateProject = projectOriginalGUID;
            }

            // apply calibration
            Raman calibrationDataset;
            string uploadError;
            // Upload failure returns the upload message in place of an ID.
            if (!ToolValidation.UploadCalibrationDataset(xmlFolder, calibrationGUID, out calibrationDataset, out uploadError, validateProject))
                return uploadError;

            // integrate to project
            string errorMsg;
            // The project file is reloaded so that changes made while measuring are included.
            var project = ToolValidation.LoadSerializedObjectWithValidation(sourceProject, typeof(Project), out var isError, out errorMsg) as Project;

            // Proceeds only when the out flag named isError is true and a project was returned;
            // this is the same condition GenerateAnnotationsFromProject treats as a successful
            // load.
            if (isError && project != null)
            {
                var saveAs = RegisterMeasurementInProject(sourceProject, project, new Summary(calibrationDataset));

                if (!string.IsNullOrEmpty(saveAs) && saveAs.Equals(ToolValidation.ID(project.GUID)))
                {
                    // Serialize measurement Id in Project
                    calibrationDataset.ProjectGUID = saveAs;

                    // Writes the calibration again with its project link and returns its ID or an
                    // error text.
                    return DeviceWrapper.SerializeSpectrometerDetails(xmlFolder, calibrationDataset);
                }
            }

            // Any other path returns the input calibration GUID unchanged, including a project
            // that could not be loaded.
            return calibrationGUID;
        }

        /// <summary>
        /// Update Project's annotation with Dataset's summary
        /// Actualize Dataset and it's annotations on basis of Project template 
        /// </summary>
        public static bool UpdateAnnotationOfProject(RamanSpectra dataset, List<Annotation> annotations, Project project)
        {
            // Builds the measurement-specific summary annotation; a null result or a null list
            // leaves annotations untouched and returns false.
            var summary = ToolValidation.GenerateAutoAnnotation(dataset, project, null, TypeAutoField.SpecificOfMeasurement, null);

            if (summary == null || annotations == null)
                return false;

            // replace or insert Summary generated autoAnnotation
            int index = annotations.FindIndex(x => x.GUID.Equals(summary.GUID));
            // An entry with the same GUID is replaced and keeps its original creation time, with
            // the edit time set to now.
            if (index >= 0)
            {
                summary.DateTimeCreated = annotations[index].DateTimeCreated;
                summary.DateTimeEdited = DateTime.Now;
                annotations[index] = summary; // preserve DateTimeCreated 
            }
            else // title addition
            {
                // Otherwise an entry titled "Project" is replaced, without keeping its creation
                // time.
                index = annotations.FindIndex(x => x.Title.Equals(ProjectNameAnnotationTitle));
                if (index >= 0)
                {
                    annotations[index] = summary;
                }
                else
                {
                    // With neither match, the summary is inserted first in the list.
                    annotations.Insert(0, summary);
                }
            }

            return true;
        }

        /// <summary>
        /// Extract Annotations dataset from loaded future measurement dataset and given Project path.
        /// Project must have template for automating annotation to produce. 
        /// </summary>
        /// <param name="spectrum"></param>
        /// <param name="sourceProject"></param>
        /// <param name="project"></param>
        /// <param name="messageProject"></param>
        /// <param name="library"></param>
        /// <returns></returns>
        public static IEnumerable<Annotation> GenerateAnnotationsFromProject(RamanSpectra spectrum, string sourceProject,
            out Project project, out string messageProject, RamanLibrary library)
        {
            // Project revalidation if some changes were made during measurement.
            bool isError;
            // Success requires the out flag named isError to be true and a project to be returned;
            // otherwise project is set to null and null is returned.
            project = ToolValidation.LoadSerializedObjectWithValidation(sourceProject, typeof(Project), out isError, out messageProject) as Project;
            if (isError && project != null)
            {
                var cer = new List<Annotation>();

                // A template with records wins: its annotations are returned when population
                // succeeds.
                if (project.Template != null && project.Template.Records.Count > 0 &&
                    PopulateAnnotationsTemplateItems(project.Template, cer, spectrum, project, library))
                {
                    return cer; // project defines captured measurement annotations if possible
                }

                // Without a usable template, the list holds just the project summary annotation.
                if (UpdateAnnotationOfProject(spectrum, cer, project))
                {
                    return cer; // project Summary defines captured measurement annotations if is available
                }
            }
            else
            {
                project = null;
            }
            return null;
        }

        /// <summary>
        /// Handler of template annotation creation from project template with some autocompletion using all data available
        /// </summary>
        /// <param name="template"></param>
        /// <param name="annotations">list for addition of annotations</param>
        /// <param name="dataset">Dataset of measurement available for autofields Annotations</param>
        /// <param name="project">Project to scane for Summary, etc.</param>
        /// <returns>true if something exported</returns>
        public static bool PopulateAnnotationsTemplateItems(Template template, List<Annotation> annotations, RamanSpectra dataset = null, Project project = null, RamanLibrary library = null)
        {
            // A null list, a null template or no records returns false with nothing added.
            if (annotations == null || template == null || template.Records.Count <= 0)
                return false;

            foreach (TemplateAnnotation tmp in template.Records)
            {
                Annotation result = null;

                // Auto-content records of a defined type other than Custom are generated from
                // dataset, project and library; unknown codes fall through to a plain annotation.
                if (tmp != null &&
                    tmp.AutoContentType != (int)TypeAutoField.Custom &&
                    Enum.IsDefined(typeof(TypeAutoField), tmp.AutoContentType))
                {
                    result = ToolValidation.GenerateAutoAnnotation(dataset, project, library, (TypeAutoField)tmp.AutoContentType, tmp.Title);
                }

                // Fallback annotation copies the template fields, including its GUID, so such an
                // annotation shares the template's GUID.
                if (result == null && tmp != null)
                {
                    result = new Annotation()
                    {
                        GUID = tmp.GUID,
                        Title = tmp.Title,
                        DataType = tmp.DataType,
                        RecordType = tmp.RecordType,
                        AutoContentType = tmp.AutoContentType,
                        DateTimeCreated = DateTime.Now
                    };
                }

                if (result != null && tmp != null)
                {
                    // TemplateGUID links every produced annotation to its template record.
                    result.TemplateGUID = tmp.GUID;

                    // add default value
                    if (tmp.DefaultValueProvided && tmp.AutoContentType == (int)TypeAutoField.Custom)
                    {
                        // Default values apply only to Custom records; the text default is kept
                        // only when non-empty, while the boolean and number defaults are always
                        // copied.
                        if (!string.IsNullOrEmpty(tmp.DefaultTextual))
                            result.ContentTextual = tmp.DefaultTextual;
                        result.ContentBoolean = tmp.DefaultBoolean;
                        result.ContentNumber = tmp.DefaultNumber;
                    }

                    // Skip some content for template usage with RamanKit
                    if (SkipAutoAnnotation(result, dataset, project, library))
                        continue;

                    // Each record adds at most one annotation, in template order.
                    annotations.Add(result);
                }
            }
            // Returns true once records exist, even if every one was skipped or null and nothing
            // was added.
            return true;
        }

        /// <summary>
        /// Check if annotation should be skipped due to some limitation of data exchange with dataset and project.
        /// For example annotation (ambient light) has to be skipped in case RamanKit.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dataset"></param>
        /// <param name="project"></param>
        /// <returns></returns>
        private static bool SkipAutoAnnotation(Annotation item, RamanSpectra dataset, Project project, RamanLibrary library)
        {
            // A null item is never skipped.
            if (item == null)
                return false;

            // DayLightLevel and LibraryStatus annotations are skipped when the dataset's
            // spectrometer is in RamanKit mode; every other type is kept.
            switch (item.AutoContentType)
            {
                case (int)TypeAutoField.DayLightLevel:
                        if (dataset != null && dataset.Spectrometer != null &&
                           dataset.Spectrometer.RamanKitMode)
                            return true;
                    break;

                case (int)TypeAutoField.LibraryStatus:
                        if (dataset != null && dataset.Spectrometer != null &&
                           dataset.Spectrometer.RamanKitMode)
                            return true;
                    break;
            }
            return false;
        }

        #endregion Project Definition
    }
}
