using System;
using Thorlabs.SharedUtils.TraceLog;

namespace Thorlabs.CodedAperture
{
    /// <summary>
    /// Recommends exposure and gain from the fraction of the dynamic range a probe acquisition
    /// used. Exposure is raised in factors of 10^SingleBoostStage, and a final gain stage of up to
    /// MaxGainBoost dB is added when three stages are allowed.
    /// </summary>
    public class AutoAcquisition
    {
        public AutoAcquisition(ILogger logger = null) : this(DefaultStartExposure, DefaultMinimumExposure, DefaultDynamicRangeTarget, logger) { }
        /// <summary>
        /// The safety reserve is set equal to the target here, with the default boost stage and
        /// stage count.
        /// </summary>
        public AutoAcquisition(double startExposure, double minimumExposure, double rangeTarget, ILogger logger = null) : this(logger, startExposure, minimumExposure, rangeTarget, rangeTarget, DefaultSingleBoostStage, DefaultStagesAmount) { }
        public AutoAcquisition(ILogger logger, double startExposure, double minimumExposure, double rangeTarget, double rangeReserve, ushort singleBoostStage, ushort amountMutiplySingleStage)
        {
            if (startExposure > 0)
            {
                this.StartExposure = startExposure;
            }
            else
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "Exposure parameter must be positive: startExposure");
            }

            // MinimumExposure must be positive and no larger than StartExposure. Saturation
            // recovery and the lower bound on recommended exposures depend on this.
            if (minimumExposure > startExposure)
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "minimumExposure cannot exceed startExposure");
            }
            else if (minimumExposure > 0)
            {
                this.MinimumExposure = minimumExposure;
            }
            else
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "Exposure parameter must be positive: minimumExposure");
            }

            // Target and reserve are fractions of the dynamic range, in the range (0, 1].
            if (rangeTarget <= 1 && rangeTarget > 0)
            {
                this.DynamicRangeTarget = rangeTarget;
            }
            else
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "Percentage threshold must be positive and cannot exceed 1: rangeTarget");
            }

            if (rangeReserve <= 1 && rangeReserve > 0)
            {
                this.DynamicRangeSafetyReserve = rangeReserve;
            }
            else
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "Percentage threshold must be positive and cannot exceed 1: rangeReserve");
            }

            if (minimumExposure > startExposure)
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "minimumExposure cannot exceed startExposure");
            }

            // Stages are limited to 1..DefaultStagesAmount, which is 1..3. Gain is applied only
            // when all three stages are used.
            if (amountMutiplySingleStage > DefaultStagesAmount || amountMutiplySingleStage < 1)
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "Invalid amount of stages: amountMutiplySingleStage");
            }

            if (Math.Pow(10, singleBoostStage * amountMutiplySingleStage) > ushort.MaxValue)
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "Boost exceeds supported range: singleBoostStage");
            }

            // Defaults give a stage boost of 10^1 = 10 and a maximum boost of 10^(1*3) = 1000.
            this._stageBoost = (ushort)Math.Pow(10, singleBoostStage);
            this._maxBoost = (ushort)Math.Pow(10, singleBoostStage * amountMutiplySingleStage);

            this.SingleBoostStage = singleBoostStage;
            this.StagesAmount = amountMutiplySingleStage;
        }

        /// <summary>
        /// Determine acquisition settings necessary to avoid saturation in 3-stage mode
        /// 
        /// </summary>
        /// <param name="utilizationDynamicRange">Dynamic range utilized, range [0,1]</param>
        /// <param name="exposure">Exposure of acquisition that resulted in utilizationDynamicRange.</param>
        /// <param name="gain">Gain of acquisition that resulted in utilizationDynamicRange. Probe gain must be -0- in the 3-stage mode</param>
        /// <param name="blkLvl">Black level of acquisition that resulted in utilizationDynamicRange.</param>
        /// <param name="isSaturated">If true and exposure is still long, then new exposure is StartExposure. If true and exposure is already StartExposure, then new exposure is MinimumExposure. utilizationDynamicRange is ignored if true.</param>
        /// <param name="logger">If not null, bad parameters will be logged</param>
        /// <returns>Recommended (exposure, gain, blkLvl), or the given values if no change is recommended</returns>
        public Tuple<double, double, uint> GetRecommendedAcquisition(double utilizationDynamicRange, double exposure, double gain, uint blkLvl, bool isSaturated = false, ILogger logger = null)
        {
            var exp = exposure;
            var setGain = gain;
            var lBlkLvl = blkLvl;
            // Works on copies so that the caller's values come back unchanged when no change is
            // recommended.
            return (GetRecommendedAcquisition(utilizationDynamicRange, ref exp, ref setGain, ref lBlkLvl, isSaturated, logger)) ? new Tuple<double, double, uint>(exp, setGain, lBlkLvl) : new Tuple<double, double, uint>(exposure, gain, blkLvl);
        }
        
        /// <summary>
        /// Determine acquisition settings necessary to avoid saturation in 3-stage mode
        /// 
        /// </summary>
        /// <param name="utilizationDynamicRange">Dynamic range utilized, range [0,1]</param>
        /// <param name="exposure">Exposure of acquisition that resulted in utilizationDynamicRange. Changed upon return if new settings are recommended.</param>
        /// <param name="gain">Gain of acquisition that resulted in utilizationDynamicRange. Changed upon return if new settings are recommended. Probe gain must be -0- in the 3-stage mode</param>
        /// <param name="blkLvl">Black level of acquisition that resulted in utilizationDynamicRange.</param>
        /// <param name="isSaturated">If true and exposure is still long, then new exposure is StartExposure. If true and exposure is already StartExposure, then new exposure is MinimumExposure. utilizationDynamicRange is ignored if true.</param>
        /// <param name="logger">If not null, bad parameters will be logged</param>
        /// <returns>True is setup values should be changed (exposure, gain, blkLvl) and false otherwise</returns>
        public bool GetRecommendedAcquisition(double utilizationDynamicRange, ref double exposure, ref double gain, ref uint blkLvl, bool isSaturated = false, ILogger logger = null)
        {
            if (isSaturated)
            {
                // When saturated, a long exposure falls back to StartExposure and anything else
                // drops straight to MinimumExposure. Gain and black level are left as given, and
                // utilizationDynamicRange is ignored.
                exposure = (exposure > StartExposure) ? StartExposure : MinimumExposure;
                return true;
            }

            if (exposure <= 0)
            {
                throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "Exposure parameter must be positive: exposure");
            }
            else if (exposure > StartExposure)
            {
                // The boost stages assume the probe was taken at or below StartExposure.
                throw new NotImplementedException("Multi-stage optimization of acquisition parameters is not yet supported. Probe exposure should not exceed StartExposure");
            }

            // Boost only when the probe is under the target and its share of the target is below
            // the reserve. With the defaults (0.8 and 0.8), 0.5 gives 0.625 and boosts, but 0.7
            // gives 0.875 and keeps the settings.
            if (utilizationDynamicRange < this.DynamicRangeTarget && (utilizationDynamicRange / this.DynamicRangeTarget) < this.DynamicRangeSafetyReserve)
            {
                // This is the factor needed to reach the target. For example, 0.8 / 0.02 = 40. A
                // utilization of 0 gives infinity, which fails every comparison below and ends in
                // the largest exposure and gain boost.
                var resDivide = this.DynamicRangeTarget / utilizationDynamicRange;
                int algnS2 = this._stageBoost;
                double? gainProbe = gain;
                var algnS3 = 1;
                if (resDivide < _stageBoost)
                {
                    // For factors below one stage, exposure alone scales by the truncated factor.
                    // For example, 4.7 becomes 4.
                    algnS2 = (int)(resDivide % _stageBoost);
                }
                else if (_stageBoost < _maxBoost)
                {
                    var maxS2 = _stageBoost * _stageBoost;
                    if (resDivide < maxS2)
                    {
                        // For factors of one to two stages, the first stage applies a full
                        // _stageBoost and this stage adds the rest. For example, 40 gives 10 * 4 =
                        // 40.
                        algnS3 = (int)((resDivide / _stageBoost) % _stageBoost);
                    }
                    else
                    {
                        algnS3 = _stageBoost;
                        if (maxS2 < _maxBoost)
                        {
                            if (resDivide < (maxS2 * 10))
                            {
                                // Beyond two exposure stages, the remaining factor goes into gain
                                // in dB. For example, 250 against maxS2 of 100 gives 20 *
                                // log10(2.5), about 7.96 dB, with exposure times 100.
                                gainProbe = MaxGainBoost * Math.Log10(resDivide / maxS2);
                            }
                            else
                            {
                                gainProbe = MaxGainBoost;
                            }
                        }
                    }
                }
                var newExposure = exposure * algnS2 * algnS3;
                // If the scaled exposure would fall below MinimumExposure, nothing is recommended
                // and the ref values stay unchanged.
                if (newExposure < MinimumExposure)
                {
                    return false;
                }

                exposure = newExposure;
                // Only the full three-stage mode turns the remaining factor into gain. Fewer
                // stages change exposure only.
                if (StagesAmount > DefaultStagesAmount - 1) 
                {
                    // The gain stage is computed as an absolute value from a 0 dB probe, so any
                    // other probe gain is rejected.
                    if (gain != 0)
                    {
                        throw new Runner.CodedApertureException(logger, Runner.CodeCodedApertureException.InvalidProperty, "Probe Gain must be 0 dB: gain");
                    }

                    gain = gainProbe.HasValue ? gainProbe.Value : gain;
                }
                return true;
            }
            return false;
        }

        public double StartExposure { get; private set; } = DefaultStartExposure;
        public double MinimumExposure { get; private set; } = DefaultMinimumExposure;
        public double DynamicRangeTarget { get; private set; } = DefaultDynamicRangeTarget;
        public double DynamicRangeSafetyReserve { get; private set; } = DefaultDynamicRangeTarget;
        public ushort SingleBoostStage { get; private set; } = DefaultSingleBoostStage;
        public ushort StagesAmount { get; private set; } = DefaultStagesAmount;
        public const double DefaultStartExposure = 200;
        public const double DefaultMinimumExposure = 2;
        public const double DefaultDynamicRangeTarget = 0.8;
        public const ushort DefaultSingleBoostStage = 1;
        public const ushort DefaultStagesAmount = 3;
        public const double MaxGainBoost = 20;

        private readonly ushort _stageBoost;
        private readonly ushort _maxBoost;

    }
}
