/*
 * Holds the acquisition settings behind a measured spectrum: parallel per-spectrum arrays of
 * exposure, gain, black level and dark level offset, plus an averaged amount and an overall
 * acquisition value. Most setters pass values through ToolValidation, while Validate checks the
 * arrays against each other as a whole: all present or all absent, equal lengths, Amount matching
 * the entry count, and OverallAcquisition matching the summed per-entry time. Clone copies only
 * instances that pass that dataset check, and Equals compares every field including array
 * contents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Thorlabs.SpectraData.Analysis
{
    public class Acquisition : IValidatableObject, ICloneable, IEquatable<Acquisition>
    {
        private string _formatVersion = "TRS1";

        public string FormatVersion { get { return _formatVersion; } set { _formatVersion = value; } }

        private double _overall;

        public double OverallAcquisition { get { return _overall; }  set { _overall = ToolValidation.ValidateDouble(value, "OverallAcquisition"); } }

        private int _amount;

        public int Amount { get { return _amount; } set { _amount = ToolValidation.ValidateInt(value, "Amount"); } }

        private double[] _exposure;

        public double[] Exposure { get { return _exposure; } set { _exposure = ToolValidation.ValidateArray(value, "Exposure"); } }

        private double[] _gain;

        public double[] Gain { get { return _gain; } set { _gain = ToolValidation.ValidateArray(value, "Gain"); } }

        private uint[] _blackLevel;

        /// <summary>
        /// BlackLevel is the one array assigned without ToolValidation, so only Validate checks it,
        /// for presence and length.
        /// </summary>
        public uint[] BlackLevel { get { return _blackLevel; } set { _blackLevel = value; } }

        private double[] _darkLevelOffset;

        public double[] DarkLevelOffset { get { return _darkLevelOffset; } set { _darkLevelOffset = ToolValidation.ValidateArray(value, "DarkLevelOffset"); } }

        public Acquisition()
        {
        }

        /// <summary>
        /// Reuses blackLevel as the dark level offset, widened from uint to double, so both arrays
        /// start with the same value; the default black level is 0.
        /// </summary>
        public Acquisition(double exposure, double gain, uint blackLevel = 0)
            : this(exposure, gain, blackLevel, blackLevel)
        {

        }

        /// <summary>
        /// Builds a single-entry record: each array gets one element, Amount is 1, and
        /// OverallAcquisition is derived from this exposure and gain, which keeps Validate's
        /// per-entry sum consistent with the stored total.
        /// </summary>
        public Acquisition(double exposure, double gain, uint blackLevel, double offset)
        {
            Exposure = new[] { exposure };
            Gain = new[] { gain };
            BlackLevel = new[] { blackLevel };
            DarkLevelOffset = new[] { offset };
            Amount = 1;
            OverallAcquisition = ToolValidation.GetAcquisitionTime(exposure, gain);
        }

        /// <summary>
        /// Leaves all four arrays null, which Validate accepts as a record with no per-spectrum
        /// parameters; only the amount and total are set.
        /// </summary>
        public Acquisition(double overall, int amount = 1)
        {
            Amount = amount;
            OverallAcquisition = overall;
        }

        /// <summary>
        /// Picks the entry with the largest exposure and returns it with the gain at the same
        /// index. IndexOf returns the first match, so with Exposure {10, 50, 50} and Gain {1, 2, 3}
        /// the result is exposure 50 and gain 2. Null, empty or unequal-length arrays, and any
        /// exception, give false with both outputs 0.
        /// </summary>
        public bool TryGetOptimal(out double exposure, out double gain)
        {
            try
            {
                if (Exposure != null && Exposure.Length > 0 && Gain != null && Gain.Length > 0 && Exposure.Length == Gain.Length)
                {
                    var listEx = Exposure.ToList();
                    var index = listEx.IndexOf((from m in Exposure select m).Max());

                    if (index >= 0)
                    {
                        exposure = Exposure[index];
                        gain = Gain[index];

                        return true;
                    }
                }
            }
            catch
            {
                // ignored
            }

            exposure = 0;
            gain = 0;

            return false;
        }

        #region IClonable
        
        public object Clone()
        {
            return CloneAcquisition(this);
        }

        /// <summary>
        /// Returns null when input is null or ToolValidation.CheckValidatableDataset does not
        /// accept it. Fields are assigned directly, skipping setter validation, and each array is
        /// copied with Array.Clone, so the copy's elements can be changed without touching the
        /// source.
        /// </summary>
        private static Acquisition CloneAcquisition(Acquisition input)
        {
            if (input != null && ToolValidation.CheckValidatableDataset(input, typeof(Acquisition), out var _))
            {
                return new Acquisition
                {
                    _formatVersion = input._formatVersion,
                    _overall = input._overall,
                    _amount = input._amount,
                    _exposure = input._exposure?.Clone() as double[],
                    _gain = input._gain?.Clone() as double[],
                    _blackLevel = input._blackLevel?.Clone() as uint[],
                    _darkLevelOffset = input._darkLevelOffset?.Clone() as double[]
                };
            }

            return null;
        }
        
        #endregion IClonable
        
        #region IEquatable
        
        /// <summary>
        /// Field-by-field value equality: a null field matches only null, arrays must have equal
        /// length and the same elements in the same order, and double.Equals counts two NaN values
        /// as equal.
        /// </summary>
        public bool Equals(Acquisition other)
        {
            if (other == null)
                return false;

            bool e = true;

            if (_formatVersion == null)
            {
                e &= other._formatVersion == null;
            }
            else
            {
                e &= _formatVersion.Equals(other._formatVersion);
            }

            e &= _overall.Equals(other._overall);
            e &= _amount.Equals(other._amount);

            if (_exposure == null)
            {
                e &= other._exposure == null;
            }
            else
            {
                e &= other._exposure != null && _exposure.SequenceEqual(other._exposure);
            }

            if (_gain == null)
            {
                e &= other._gain == null;
            }
            else
            {
                e &= other._gain != null && _gain.SequenceEqual(other._gain);
            }

            if (_blackLevel == null)
            {
                e &= other._blackLevel == null;
            }
            else
            {
                e &= other._blackLevel != null && _blackLevel.SequenceEqual(other._blackLevel);
            }

            if (_darkLevelOffset == null)
            {
                e &= other._darkLevelOffset == null;
            }
            else
            {
                e &= other._darkLevelOffset != null && _darkLevelOffset.SequenceEqual(other._darkLevelOffset);
            }

            return e;
        }

        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();

            // All four arrays absent is treated as valid, with no per-spectrum data to
            // cross-check.
            if (Exposure == null && Gain == null && BlackLevel == null && DarkLevelOffset == null)
            {
                return results;
            }

            // A partial set is reported once and validation stops here, because the length checks
            // below would dereference the missing arrays.
            if (Exposure == null || Gain == null || BlackLevel == null || DarkLevelOffset == null)
            {
                results.Add(new ValidationResult(
                    "Inconsistency of acquisition parameters collection for every measured spectrum, some not provided",
                    new[] { "Exposure", "Gain", "BlackLevel", "DarkLevelOffset" }));

                return results;
            }

            // Length mismatches are reported but checking continues, so one call can return
            // several results.
            if (Gain.Length != Exposure.Length ||
                BlackLevel.Length != Exposure.Length ||
                DarkLevelOffset.Length != Exposure.Length)
            {
                results.Add(new ValidationResult(
                    "Inconsistency of acquisition parameters collection for every measured spectrum, some have different amount",
                    new[] { "Exposure", "Gain", "BlackLevel", "DarkLevelOffset" }));
            }

            // Amount must equal the number of exposure entries; any difference, larger or smaller,
            // is reported.
            if (Amount != Exposure.Length)
            {
                results.Add(new ValidationResult(
                    "Inconsistency of acquisition parameters collection for every measured spectrum, amount of Exposures less than averaged amount",
                        new[] { "Amount", "Exposure" }));
            }

            // The summation indexes Gain by the exposure index, so it only runs when those two
            // lengths agree.
            if (Gain.Length == Exposure.Length)
            {
                var overall = 0.0;
                
                for (var i = 0; i < Exposure.Length; ++i)
                {
                    overall += ToolValidation.GetAcquisitionTime(Exposure[i], Gain[i]);
                }

                // Both values are rounded to the nearest whole number, halves away from zero,
                // before comparing: a sum of 2.5 rounds to 3 and matches a stored 3.4, while 2.4
                // rounds to 2 and does not.
                if (Math.Round(overall, MidpointRounding.AwayFromZero) != Math.Round(OverallAcquisition, MidpointRounding.AwayFromZero))
                {
                    results.Add(new ValidationResult(
                        "Overall Acquisition value does not match registered Exposures and Gains", new[] { "OverallAcquisition" }));
                }
            }

            return results;
        }
        
        #endregion IEquatable
    }
}
