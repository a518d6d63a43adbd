/*
 * Holds a per-channel snapshot of acquisition state: gain settings, saturation and settling of the
 * last raw interferogram, running counters, and figures from the last interferogram and spectrum.
 * The constructor seeds both gain levels at 1.0 with auto gain on and zeroes the counters.
 * UpdateChannelStatus later pulls the auto gain flag, next gain level, saturation flag and
 * acquisition statistics from a channel interface, while the remaining values change only through
 * their setters. AutoGainStatus reads these fields at call time, so its answer reflects whatever
 * the last update or setter wrote.
 */
using System;
using SelteTia;

namespace RalleLin.Devices {
    public class ChannelStatusOSA : IChannelStatusOSA {

        public static readonly string MessageOk = "Ok.  ";
        public static readonly string MessageReferenceError = "Ref. error.  ";
        public static readonly string MessageFailedAcquisition = "Failed acquisition.  ";
        public static readonly string AimingBeamInformation = "Aiming beam is on. Input is blocked.  ";


        private ushort _channelIndex;
        private bool _lastRawInterferogramIsSaturated;
        private bool _lastRawInterferogramIsSettled;
        private double _lastGainLevelUsed;
        private bool _isAutoGain;
        private double _nextGainLevel;
        private UInt32 _totalInterferogramsAcquired;
        private UInt32 _totalTimeoutNum;
        private double _totalDataAcquired_MBytes;
        private double _lastInterferogram_Offset;
        private double _lastInterferogram_ApodizationPowerCompensation;
        private float _lastSpectrum_ZeroFillFactorUsed;



        /// <summary>
        /// Fields not set here keep their language defaults: both interferogram flags start false
        /// and the zero fill factor starts at 0.
        /// </summary>
        public ChannelStatusOSA( ushort channelIndex) {
            this.LastGainLevelUsed = 1.0;
            this.NextGainLevel = 1.0;
            this.IsAutoGain = true;
            this.TotalInterferogramsAcquired = 0;
            this.TotalTimeoutNum = 0;
            this.TotalDataAcquired_MBytes = 0;
            this.LastInterferogram_ApodizationPowerCompensation = 0.0;
            this.LastInterferogram_Offset = 0.0;
            this.ChannelIndex = channelIndex;
        }


        #region Public properties

        public ushort ChannelIndex { get { return this._channelIndex; } set { this._channelIndex = value; } }

        public bool LastRawInterferogramIsSaturated { get { return this._lastRawInterferogramIsSaturated; } set { this._lastRawInterferogramIsSaturated = value; } }

        public bool LastRawInterferogramIsSettled { get { return this._lastRawInterferogramIsSettled; } set { this._lastRawInterferogramIsSettled = value; } }

        public double LastGainLevelUsed { get { return this._lastGainLevelUsed; } set { this._lastGainLevelUsed = value; } }

        public bool IsAutoGain { get { return this._isAutoGain; } set { this._isAutoGain = value; } }

        public double NextGainLevel { get { return this._nextGainLevel; } set { this._nextGainLevel = value; } }

        public UInt32 TotalInterferogramsAcquired { get { return this._totalInterferogramsAcquired; } set { this._totalInterferogramsAcquired = value; } }

        public UInt32 TotalTimeoutNum { get { return this._totalTimeoutNum; } set { this._totalTimeoutNum = value; } }

        public double TotalDataAcquired_MBytes { get { return this._totalDataAcquired_MBytes; } set { this._totalDataAcquired_MBytes = value; } }

        public double LastInterferogram_Offset { get { return this._lastInterferogram_Offset; } set { this._lastInterferogram_Offset = value; } }

        public double LastInterferogram_ApodizationPowerCompensation { get { return this._lastInterferogram_ApodizationPowerCompensation; } set { this._lastInterferogram_ApodizationPowerCompensation = value; } }

        public float LastSpectrum_ZeroFillFactorUsed { get { return this._lastSpectrum_ZeroFillFactorUsed; } set { this._lastSpectrum_ZeroFillFactorUsed = value; } }

        /// <summary>
        /// Classifies the auto-gain trend from the gap between next and last gain, with a dead band
        /// of ±1.0. Example: next 3.5 and last 2.0 give +1.5, so Increasing; next 2.5 and last 2.0
        /// give +0.5, which falls through to the saturation check and returns Decreasing if the
        /// last raw interferogram saturated, else Settled.
        /// </summary>
        public virtual AutomaticGainStatus AutoGainStatus {
            get {
                // With auto gain off there is no trend to report, so the gain values are not
                // consulted.
                if( !this.IsAutoGain ) {
                    return AutomaticGainStatus.Unknown;
                }
                if ((( this.NextGainLevel - this.LastGainLevelUsed) > 1.0 ))  {
                    return AutomaticGainStatus.Increasing;
                }
                if ((( this.NextGainLevel - this.LastGainLevelUsed) < -1.0 )) {
                    return AutomaticGainStatus.Decreasing;
                }
                // Inside the dead band, a saturated last interferogram still reports Decreasing
                // rather than Settled.
                if( this.LastRawInterferogramIsSaturated ) {
                    return AutomaticGainStatus.Decreasing;
                }
                return AutomaticGainStatus.Settled;
            }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Refreshes from the channel interface in a fixed order: settings first, then saturation,
        /// then statistics copied from a fresh OSADeviceStatistics that GetAcquisitionStatistics
        /// fills in. The counters are replaced, not added to, so they mirror the totals the channel
        /// reports. LastGainLevelUsed, the settling flag and the interferogram and spectrum figures
        /// are left untouched.
        /// </summary>
        public virtual void UpdateChannelStatus( IChannelInterface channelInterface ) {

            this.IsAutoGain = channelInterface.AcquisitionSettings.AutomaticGain;

            this.NextGainLevel = channelInterface.AcquisitionSettings.GetNextGainLevel();

            this.LastRawInterferogramIsSaturated = channelInterface.IsLastRawInterferogramSaturated();

            var stats = new OSADeviceStatistics();
            channelInterface.GetAcquisitionStatistics( stats );

            this.TotalTimeoutNum = stats.totalTimeoutNum;
            this.TotalInterferogramsAcquired = stats.totalInterferogramsAcquired;
            this.TotalDataAcquired_MBytes = stats.totalDataAcquired_MBytes;

        }

        #endregion Public methods

    }
}
