/*
 * Estimates how long one acquisition takes for each pair of sensitivity and resolution mode, and
 * reports progress of the running acquisition against that estimate. A stopwatch is restarted at
 * StartAcquisition and at each OnAcquiredSpectrum, so each reading is the time since the previous
 * spectrum. That time, divided by the channel's averages, refines one of two estimate tables. The
 * first spectrum after StopAcquisition uses the plain table and then sets continuousTrigger, so
 * later spectra use the continuous table until the next stop. GetProgress and
 * GetExpectedAcquisitionTime read whichever table the flag selects.
 */
using System;
using SelteTia;

namespace RalleLin.Devices
{
    public class AcquisitionIntervalCounter
    {
        /// <summary>
        /// Estimated milliseconds per acquisition, indexed by sensitivity mode and then resolution
        /// mode; used while continuousTrigger is false.
        /// </summary>
        private double[,] _OSAintervals_ms;
        /// <summary>
        /// Sample counts per mode pair, starting at 1 after Reset; a count of 1 lets the next
        /// sample through the outlier check, and both branches of OnAcquiredSpectrum read and
        /// increment this table.
        /// </summary>
        private double[,] _OSAintervalUpdates;
        /// <summary>
        /// Most recent accepted per-average interval per mode pair, averaged with the next sample
        /// in the non-continuous branch.
        /// </summary>
        private double[,] _OSAlastInterval_ms;

        /// <summary>
        /// Counterparts of the three tables above for the continuous-trigger state; they are sized
        /// and filled by Reset from the same defaults.
        /// </summary>
        private double[,] _continuous_OSAintervals_ms;
        private double[,] _continuous_OSAintervalUpdates;
        private double[,] _continuous_OSAlastInterval_ms;

        /// <summary>
        /// Measures the time since StartAcquisition or since the previous spectrum, because
        /// OnAcquiredSpectrum restarts it.
        /// </summary>
        private IStopwatch _watch;
        private UInt32 _specIndex;

        /// <summary>
        /// Chooses which table OnAcquiredSpectrum updates and GetExpectedAcquisitionTime reads; set
        /// by the first spectrum after a stop and cleared by StopAcquisition.
        /// </summary>
        private bool continuousTrigger;

        public AcquisitionIntervalCounter(UInt32 specIndex)
            : this(new Stopwatch())
        {
            // The chained constructor has already run Reset while _specIndex still held 0; this
            // second Reset rebuilds the tables from the requested spectrometer.
            _specIndex = specIndex;
            Reset();
        }

        /// <summary>
        /// Holds -1 until the first non-continuous spectrum stores the current managed thread id;
        /// only the -1 check affects behaviour.
        /// </summary>
        private Int32 runningThreadId = -1;

        internal AcquisitionIntervalCounter(IStopwatch timer)
        {
            _watch = timer;
            // InterfaceFactory has to be assigned before Reset, which asks it for the device's
            // default acquisition times.
            InterfaceFactory = new OSADeviceInterfaceFactory();
            Reset();
        }

        internal AcquisitionIntervalCounter(IStopwatch timer, OSADeviceInterfaceFactory interfaceFactory)
        {
            _watch = timer;
            InterfaceFactory = interfaceFactory;
            Reset();
        }

        internal OSADeviceInterfaceFactory InterfaceFactory { get; set; }

        public void StartAcquisition()
        {
            _watch.Reset();
            _watch.Start();
        }

        public void StopAcquisition()
        {
            _watch.Stop();
            runningThreadId = -1;
            continuousTrigger = false;
        }

        public void OnAcquiredSpectrum(uint spectrometerIndex, UInt32 channelIndex)
        {
            // Time is taken between spectra, not just during acquisition, so the stopwatch is
            // restarted before any early return below.
            IDeviceInterface selectedDevice = InterfaceFactory.GetDeviceInterface(spectrometerIndex);

            _watch.Stop();
            long deltaTimeMs = _watch.ElapsedMilliseconds;
            _watch.Reset();
            _watch.Start();

            // A zero reading is dropped here, but the stopwatch has already been restarted.
            if (deltaTimeMs <= 0) return;

            int sensitivityMode = selectedDevice.GetCurrentSensitivityMode();
            int resolutionMode = selectedDevice.GetCurrentResolutionMode();

            // Exclude the pause between acquisitions from the acquisition time
            if (deltaTimeMs > selectedDevice.AcquisitionSettings.AcquisitionInterval)
            {
                // Example: an interval setting of 500 and a reading of 800 leave 300 ms; readings
                // at or below 500 are kept unchanged.
                deltaTimeMs -= (long)selectedDevice.AcquisitionSettings.AcquisitionInterval;
            }

            if (continuousTrigger)
            {
                try
                {
                    // Channel indices above NumberOfChannels leave every estimate unchanged.
                    if (channelIndex > selectedDevice.NumberOfChannels) return;
                    double averages = NumberOfAveragesInFTSLib(selectedDevice.ChannelInterfaces[(int)channelIndex]);
                    // Readings more than 1.2 times the current estimate are discarded, except
                    // while the update count is still 1, so the first sample always counts.
                    if (deltaTimeMs / averages > _continuous_OSAintervals_ms[sensitivityMode, resolutionMode] * 1.2 &&
                        _OSAintervalUpdates[sensitivityMode, resolutionMode] != 1)
                    {
                        return;
                    }
                    //Conitious Trigger time estimate is always higher than the true time a acq takes - we want something that is a little more conservative.
                    double newIntervalEstimate = (_continuous_OSAintervals_ms[sensitivityMode, resolutionMode] *
                        _OSAintervalUpdates[sensitivityMode, resolutionMode] + deltaTimeMs / averages);
                    _OSAintervalUpdates[sensitivityMode, resolutionMode]++;
                    _continuous_OSAintervals_ms[sensitivityMode, resolutionMode] = (newIntervalEstimate) / _OSAintervalUpdates[sensitivityMode, resolutionMode];
                    _continuous_OSAlastInterval_ms[sensitivityMode, resolutionMode] = deltaTimeMs / averages;
                }
                catch (System.IndexOutOfRangeException)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Warning, string.Format("Invalid Device Mode in AcquisitionIntervalCounter, the sensitivity mode was {0} and the resolution mode was {1}.", sensitivityMode, resolutionMode));
                }

            }
            else
            {
                try
                {
                    Int32 currThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    if (runningThreadId == -1)
                    {
                        runningThreadId = currThread;
                        // From here on the continuous table is used until StopAcquisition clears
                        // the flag.
                        continuousTrigger = true;
                    }

                    if (channelIndex > selectedDevice.NumberOfChannels) return;
                    double averages = NumberOfAveragesInFTSLib(selectedDevice.ChannelInterfaces[(int)channelIndex]);
                    // Looser outlier limit of 1.75 times the estimate in this branch, again
                    // bypassed while the count is 1.
                    if (deltaTimeMs / averages > _OSAintervals_ms[sensitivityMode, resolutionMode] * 1.75 &&
                        _OSAintervalUpdates[sensitivityMode, resolutionMode] != 1)
                    {
                        return;
                    }
                    _OSAintervalUpdates[sensitivityMode, resolutionMode]++;
                    // Mean of the previous and the new per-average interval. Example: last 100,
                    // reading 140 (within 175): estimate becomes 120 and last becomes 140.
                    double timeEstimate = _OSAlastInterval_ms[sensitivityMode, resolutionMode] + deltaTimeMs / averages;
                    _OSAlastInterval_ms[sensitivityMode, resolutionMode] = deltaTimeMs / averages;
                    _OSAintervals_ms[sensitivityMode, resolutionMode] = (timeEstimate) / 2.0; ;
                }
                catch (System.IndexOutOfRangeException)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Warning, string.Format("Invalid Device Mode in AcquisitionIntervalCounter, the sensitivity mode was {0} and the resolution mode was {1}.", sensitivityMode, resolutionMode));
                }
            }
        }

        public double GetProgress(uint spectrometerIndex)
        {
            // Ten milliseconds are added to the elapsed time so a running acquisition does not
            // start at 0%.
            long timeBuffer = 10; // kind of a safety factor, we don't need to show 0% on the progress bar

            long dt = Math.Abs(_watch.ElapsedMilliseconds) + timeBuffer;

            // Only an elapsed time of 0 returns 0 here.
            if (dt <= timeBuffer) return 0.0;

            double expectedTime = GetExpectedAcquisitionTime(spectrometerIndex);

            // An expected time near zero, including the 0.0 returned for an invalid mode, is
            // returned as is instead of being used as a divisor.
            if (expectedTime < 0.001)
            {
                return expectedTime;
            }

            // a conservative estimation of the progress
            double progress = 100 * dt / (expectedTime);
            return Math.Max(0, Math.Min(progress, 100));
        }

        public double GetExpectedAcquisitionTime(uint spectrometerIndex)
        {
            IDeviceInterface selectedDevice = InterfaceFactory.GetDeviceInterface(spectrometerIndex);

            int sensitivityMode = selectedDevice.GetCurrentSensitivityMode();
            int resolutionMode = selectedDevice.GetCurrentResolutionMode();
            try
            {
                double expectedTime = (continuousTrigger) ? _continuous_OSAintervals_ms[sensitivityMode, resolutionMode] : _OSAintervals_ms[sensitivityMode, resolutionMode];
                // The acquisition interval setting is a lower bound on the reported time, so
                // pauses between acquisitions are never underestimated.
                return Math.Max(selectedDevice.AcquisitionSettings.AcquisitionInterval, expectedTime);
            }
            catch (System.IndexOutOfRangeException)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, string.Format("Invalid Device Mode in AcquisitionIntervalCounter, the sensitivity mode was {0} and the resolution mode was {1}.", sensitivityMode, resolutionMode));
                return 0.0;
            }
            
        }

        /// <summary>
        /// Reset the counter for acquisition interval
        /// </summary>
        private void Reset()
        {
            // Each table gets its own clone of the device's defaults, so updating one table leaves
            // the others and the source array unchanged.
            double[,] defaultIntervals = InterfaceFactory.GetDeviceInterface(_specIndex).GetExpectedAcquisitionTimes();
            _OSAintervals_ms = defaultIntervals.Clone() as double[,];
            _OSAlastInterval_ms = defaultIntervals.Clone() as double[,];

            int sensitivityLevels = _OSAintervals_ms.GetLength(0);
            int resolutionLevels = _OSAintervals_ms.GetLength(1);

            // Table sizes follow the default array, so a mode the device reports outside these
            // bounds ends in the IndexOutOfRangeException handlers above.
            _OSAintervalUpdates = new double[sensitivityLevels, resolutionLevels];

            for (int sensitivityIndex = 0; sensitivityIndex < sensitivityLevels; sensitivityIndex++)
            {
                for (int resolutionIndex = 0; resolutionIndex < resolutionLevels; resolutionIndex++)
                {
                    _OSAintervalUpdates[sensitivityIndex, resolutionIndex] = 1;
                }
            }

            _continuous_OSAintervals_ms = defaultIntervals.Clone() as double[,];
            _continuous_OSAlastInterval_ms = defaultIntervals.Clone() as double[,];

            _continuous_OSAintervalUpdates = new double[sensitivityLevels, resolutionLevels];
            for (int sensitivityIndex = 0; sensitivityIndex < sensitivityLevels; sensitivityIndex++)
            {
                for (int resolutionIndex = 0; resolutionIndex < resolutionLevels; resolutionIndex++)
                {
                    _continuous_OSAintervalUpdates[sensitivityIndex, resolutionIndex] = 1;
                }
            }
        }

        private static double NumberOfAveragesInFTSLib(IChannelInterface channelInterface)
        {
            // With rolling average each spectrum counts as one acquisition; otherwise
            // AverageSpecNum is used with a floor of 1, so the division above never uses zero.
            return channelInterface.AcquisitionSettings.RollingAverage ?
                1 : Math.Max(1, channelInterface.AcquisitionSettings.AverageSpecNum);
        }
    }
}
