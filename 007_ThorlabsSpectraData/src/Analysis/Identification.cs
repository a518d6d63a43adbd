/*
 * Describes how a mixture identification run is configured: how many compounds may be reported,
 * the spectral range borders, solver parameters, and a single-range analysis type and a stitching
 * type, each paired with a parameter array. Setters screen individual values through
 * ToolValidation, and Validate then checks the settings together, choosing which parameter counts
 * and ranges are required from the selected analysis types. PreProcessing and PostProcessing are
 * two aliases for the same TypeMixtureAnalysis enum, so the switch cases read as single-range and
 * stitching choices. CloneIdentification builds a fresh copy through the validating setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Thorlabs.SpectraData.Spectrometer;
using PreProcessing = Thorlabs.SpectraData.Analysis.TypeMixtureAnalysis;
using PostProcessing = Thorlabs.SpectraData.Analysis.TypeMixtureAnalysis;

namespace Thorlabs.SpectraData.Analysis
{
    public class Identification : IValidatableObject
    {
        #region Format Version 1
        
        private string _formatVersion = "TRS1";

        public string FormatVersion { get { return _formatVersion; } set { _formatVersion = value; } }

        public DateTime Timestamp { get; set; }

        private int _compoundAmount;

        public int CompoundAmount
        {
            get
            {
                return _compoundAmount;
            }
            set
            {
                _compoundAmount = ToolValidation.ValidateIntNonZero(value, "CompoundAmount");
            }
        }

        /// <summary>
        /// The default range holds one border pair, 500 to 1800; Validate also accepts a second
        /// pair, giving four elements.
        /// </summary>
        private int[] _spectralRange = new[] { 500, 1800 };

        public int[] SpectralRange { get { return _spectralRange; } set { _spectralRange = ToolValidation.ValidateArrayInt(value, "SpectralRange"); } }

        /// <summary>
        /// Parameter arrays default to a single zero, so a fresh instance can be cloned without
        /// null errors; this ParamSolver default is too short for categories 1 and 2, which need
        /// six values.
        /// </summary>
        private double[] _paramSolver = new double[1];

        public double[] ParamSolver { get { return _paramSolver; } set { _paramSolver = ToolValidation.ValidateArray(value, "ParamSolver"); } }

        private int _typeSingleRange;

        public int TypeSingleRange
        {
            get
            {
                return _typeSingleRange;
            }
            set
            {
                _typeSingleRange = ToolValidation.ValidateTypeMixtureAnalysis(value, "TypeSingleRange");
            }
        }

        private double[] _paramSingleRange = new double[1];

        public double[] ParamSingleRange { get { return _paramSingleRange; } set { _paramSingleRange = ToolValidation.ValidateArray(value, "ParamSingleRange"); } }

        private int _typeStitching;

        public int TypeStitching
        {
            get
            {
                return _typeStitching;
            }
            set
            {
                _typeStitching = ToolValidation.ValidateTypeMixtureAnalysis(value, "TypeStitching");
            }
        }

        private double[] _paramStitching = new double[1];

        public double[] ParamStitching { get { return _paramStitching; } set { _paramStitching = ToolValidation.ValidateArray(value, "ParamStitching"); } }
        #endregion Format Version 1

        public Identification()
        {
        }

        /// <summary>
        /// Copies the settings through the public setters, so each value is screened again, and
        /// each array is copied with Array.Clone. Timestamp is set to the current local time
        /// instead of being copied, and FormatVersion is left at its default. All four arrays must
        /// be non-null, since Clone is called on each without a null check.
        /// </summary>
        public Identification CloneIdentification()
        {
            return new Identification
            {
                Timestamp = DateTime.Now,
                CompoundAmount = CompoundAmount,
                SpectralRange = SpectralRange.Clone() as int[],
                ParamSolver = ParamSolver.Clone() as double[],
                TypeSingleRange = TypeSingleRange,
                ParamSingleRange = ParamSingleRange.Clone() as double[],
                TypeStitching = TypeStitching,
                ParamStitching = ParamStitching.Clone() as double[]
            };
        }

        #region IValidatableObject

        /// <summary>
        /// Collects every problem found instead of stopping at the first, so one call can report
        /// several results.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();

            // workCategory decides whether the solver needs six parameters and whether an analysis
            // type outside the switch cases is allowed.
            var workCategory = ToolValidation.ParseCategoryFromEnumValue(TypeSingleRange, 2);

            // Only an upper bound is checked here; the setter already screens the value through
            // ValidateIntNonZero.
            if (CompoundAmount > 4)
            {
                results.Add(new ValidationResult("Given Maximum amount of components in Mixture exceeds supported limit", new List<string> { "CompoundAmount" }));
            }

            // Two elements give one border pair and four give two; any other count, or null, is
            // rejected.
            if (SpectralRange == null || (SpectralRange.Length != 2 && SpectralRange.Length != 4))
            {
                results.Add(new ValidationResult("Wrong Spectral Range Definition, borders amount", new List<string> { "SpectralRange" }));
            }
            
            // Each pair must rise strictly: {500, 1800} passes, while {1800, 500} or {500, 500}
            // fails. The length guards let a malformed array still reach the remaining checks
            // without an index error.
            if (SpectralRange != null && SpectralRange.Length > 1 && SpectralRange[0] >= SpectralRange[1])
            {
                results.Add(new ValidationResult("Wrong Spectral Range Definition, Fingerprint borders non valid", new List<string> { "SpectralRange" }));
            }

            if (SpectralRange != null && SpectralRange.Length > 3 && SpectralRange[2] >= SpectralRange[3])
            {
                results.Add(new ValidationResult("Wrong Spectral Range Definition, High-Frequency borders non valid", new List<string> { "SpectralRange" }));
            }
            
            // A null solver array is rejected in every category; the length requirement applies
            // only in categories 1 and 2.
            if (ParamSolver == null || ((workCategory == 1 || workCategory == 2) && ParamSolver.Length < 6))
            {
                results.Add(new ValidationResult("Wrong parameters for Solver", new List<string> { "ParamSolver" }));
            }

            // The message carries the numeric value of the selected type, so results for different
            // types stay distinguishable.
            var errorText = $@"Wrong Parameters provided for named setting set to {TypeSingleRange} - ";

            switch (TypeSingleRange)
            {
                // Single-parameter threshold and similarity types need at least one value inside 0
                // to 100, both ends included.
                case (int)PreProcessing.SingleRangeThreshold:
                {
                    if (ParamSingleRange == null || ParamSingleRange.Length < 1 || ParamSingleRange[0] < 0 || ParamSingleRange[0] > 100)
                    {
                        results.Add(new ValidationResult(errorText, new List<string> { "SingleRangeThreshold", "ParamSingleRange" }));
                    }
                }
                    break;
                
                case (int)PreProcessing.SingleRangeSimilarity:
                {
                    if (ParamSingleRange == null || ParamSingleRange.Length < 1 || ParamSingleRange[0] < 0 || ParamSingleRange[0] > 100)
                    {
                        results.Add(new ValidationResult(errorText, new List<string> { "SingleRangeThreshold", "ParamSingleRange" }));
                    }
                }
                    break;
                
                // The combined type needs two values: the first must be above 0 and at most 100,
                // the second anywhere from 0 to 100. For example {0, 50} fails while {1, 50}
                // passes.
                case (int)PreProcessing.SingleRangeSimilarityThreshold:
                {
                    if (ParamSingleRange == null || ParamSingleRange.Length < 2 
                        || ParamSingleRange[0] <= 0 || ParamSingleRange[0] > 100 
                        || ParamSingleRange[1] < 0 || ParamSingleRange[1] > 100)
                    {
                        results.Add(new ValidationResult(errorText, new List<string> { "SingleRangeThreshold", "ParamSingleRange" }));
                    }
                }
                    break;

                case (int)PreProcessing.SingleRangeThreshold_WithBaseline:
                {
                    if (ParamSingleRange == null || ParamSingleRange.Length < 1 || ParamSingleRange[0] < 0 || ParamSingleRange[0] > 100)
                    {
                        results.Add(new ValidationResult(errorText, new List<string> { "SingleRangeThreshold_WithBaseline", "ParamSingleRange" }));
                    }
                }
                    break;

                case (int)PreProcessing.SingleRangeSimilarity_WithBaseline:
                {
                    if (ParamSingleRange == null || ParamSingleRange.Length < 1 || ParamSingleRange[0] < 0 || ParamSingleRange[0] > 100)
                    {
                        results.Add(new ValidationResult(errorText, new List<string> { "SingleRangeSimilarity_WithBaseline", "ParamSingleRange" }));
                    }
                }
                    break;

                case (int)PreProcessing.SingleRangeSimilarityThreshold_WithBaseline:
                {
                    if (ParamSingleRange == null || ParamSingleRange.Length < 2 
                        || ParamSingleRange[0] <= 0 || ParamSingleRange[0] > 100 
                        || ParamSingleRange[1] < 0 || ParamSingleRange[1] > 100)
                    {
                        results.Add(new ValidationResult(errorText, new List<string> { "SingleRangeSimilarityThreshold_WithBaseline", "ParamSingleRange" }));
                    }
                }
                    break;
                
                // Types outside the listed cases are allowed, with no parameter checks, only when
                // workCategory is 1 or 2.
                default:
                {
                    if (workCategory != 1 && workCategory != 2)
                    {
                        results.Add(new ValidationResult(errorText, new List<string> { "TypeSingleRange" }));
                    }
                }
                    break;
            }

            errorText = "Wrong Parameters provided for named setting set to " + TypeStitching + " - ";

            // Only one stitching type has parameter checks, requiring two values each within 0 to
            // 100; any other type is accepted only when ParseCategoryFromEnumValue with 1 yields
            // category 2.
            if (TypeStitching == (int)PostProcessing.DoubleRangeCollectionSimilarityThreshold)
            {
                if (ParamStitching == null || ParamStitching.Length < 2 || ParamStitching[0] < 0 || ParamStitching[0] > 100 || ParamStitching[1] < 0 || ParamStitching[1] > 100)
                {
                    results.Add(new ValidationResult(errorText, new List<string> { "DoubleRangeCollectionSimilarityThreshold", "ParamStitching" }));
                }
            }
            else if (ToolValidation.ParseCategoryFromEnumValue(TypeStitching, 1) != 2)
            {
                results.Add(new ValidationResult(errorText, new List<string> { "TypeStitching" }));
            }

            return results;
        }
        #endregion IValidatableObject
    }
}
