/*
 * Picks peaks out of the most recent peak-track result so a marker can be stepped through them: by
 * falling level on repeated calls, or to the nearest neighbour left or right of a given position.
 * UpdatePeakTrackResult must supply data first, and each search method throws
 * InvalidOperationException without it. FindNextPeak keeps a cursor in _powerInLastPeakReturned
 * between calls. That cursor is rewound to 1e9 when a result with a different TimeStamp arrives,
 * so stepping restarts at the strongest peak. All three searches share GetIndexOfNearestPoint, a
 * linear scan filtered by a strict comparison.
 */
using System;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    public class MovableMarkerSearch
    {
        /// <summary>
        /// Level of the peak FindNextPeak returned last. The start value 1e9 means the nearest
        /// level below it, the highest one present, is found first.
        /// </summary>
        private double _powerInLastPeakReturned;

        private int _indexOfLastPeakReturned;

        private PeakTrackData _lastPeakTrackResult;

        public MovableMarkerSearch()
        {
            _powerInLastPeakReturned = 1e9;
            _indexOfLastPeakReturned = 0;
        }

        public void UpdatePeakTrackResult(PeakTrackData p)
        {
            // The cursor is rewound only when both the old and the new result exist and their
            // timestamps differ. Passing the same result again keeps stepping where it was, and
            // the very first result keeps the constructor's start values. A null p is still
            // stored.
            if (_lastPeakTrackResult != null && p != null && _lastPeakTrackResult.TimeStamp != p.TimeStamp)
            {
                _powerInLastPeakReturned = 1e9;
                _indexOfLastPeakReturned = 0;
            }
            _lastPeakTrackResult = p;
        }

        public double FindNextPeak()
        {
            if (_lastPeakTrackResult == null)
            {
                throw new InvalidOperationException(
                    "No Peak Track Data was given to the MovableMarkerSearch. Cannot find any peaks.");
            }
            // No peaks gives NaN. With one peak its position is returned without touching the
            // cursor, so every call returns that peak.
            if (_lastPeakTrackResult.PeakNum == 0)
            {
                return Double.NaN;
            }
            else if (_lastPeakTrackResult.PeakNum == 1)
            {
                _indexOfLastPeakReturned = 0;
                return _lastPeakTrackResult.peakPosition[_indexOfLastPeakReturned];
            }
            else
            {
                // The next peak is the one whose centroidLevel is strictly below the last returned
                // level and closest to it. Example with levels [-10, -3, -20]: from 1e9 it picks
                // -3 (index 1), then -10, then -20. After -20 nothing is lower, the index is -1,
                // and the branch below restarts at -3. Two peaks with the same level are not both
                // visited, since the comparison is strict.
                int nextPeakIndex = GetIndexOfNearestPoint(_lastPeakTrackResult.centroidLevel, _powerInLastPeakReturned, IsLess);
                if (nextPeakIndex < 0 || nextPeakIndex >= _lastPeakTrackResult.Number)
                {
                    _powerInLastPeakReturned = 1e9;
                    _indexOfLastPeakReturned = GetIndexOfNearestPoint(_lastPeakTrackResult.centroidLevel, _powerInLastPeakReturned, IsLess);
                    _powerInLastPeakReturned = _lastPeakTrackResult.centroidLevel[_indexOfLastPeakReturned];
                    return _lastPeakTrackResult.peakPosition[_indexOfLastPeakReturned];
                }
                else
                {
                    _indexOfLastPeakReturned = nextPeakIndex;
                    _powerInLastPeakReturned = _lastPeakTrackResult.centroidLevel[_indexOfLastPeakReturned];
                    return _lastPeakTrackResult.peakPosition[_indexOfLastPeakReturned];
                }
            }
        }

        public double FindNextPeakLeft(double currentPosition)
        {
            if (_lastPeakTrackResult == null || _lastPeakTrackResult.peakPosition == null)
            {
                throw new InvalidOperationException(
                    "No Peak Track Data was given to the MovableMarkerSearch. Cannot find any peaks.");
            }

            // Takes the nearest position strictly left of currentPosition. A peak exactly at
            // currentPosition is skipped, so repeated calls fed with the returned value walk
            // outward. Example: positions [1530, 1545, 1550] and 1547 give 1545 here and 1550 from
            // FindNextPeakRight. Beyond the outermost peak the result is NaN.
            int nextPeakIndex = GetIndexOfNearestPoint(_lastPeakTrackResult.peakPosition, currentPosition, IsLess);
            if (nextPeakIndex < 0 || nextPeakIndex >= _lastPeakTrackResult.Number)
            {
                return Double.NaN;
            }

            return _lastPeakTrackResult.peakPosition[nextPeakIndex];
        }

        public double FindNextPeakRight(double currentPosition)
        {
            if (_lastPeakTrackResult == null || _lastPeakTrackResult.peakPosition == null)
            {
                throw new InvalidOperationException(
                    "No Peak Track Data was given to the MovableMarkerSearch. Cannot find any peaks.");
            }

            int nextPeakIndex = GetIndexOfNearestPoint(_lastPeakTrackResult.peakPosition, currentPosition, IsGreater);
            if (nextPeakIndex < 0 || nextPeakIndex >= _lastPeakTrackResult.Number)
            {
                return Double.NaN;
            }

            return _lastPeakTrackResult.peakPosition[nextPeakIndex];
        }

        private static bool IsLess(double hayStack, double needle)
        {
            return hayStack < needle;
        }

        private static bool IsGreater(double hayStack, double needle)
        {
            return hayStack > needle;
        }

        private delegate bool SearchCriterion(double hayStack, double needle);

        /// <summary>
        /// Returns the index of the element that satisfies criterion(element, currentPosition) with
        /// the smallest absolute distance, or -1 for an empty array or no match. Ties go to the
        /// lowest index because the distance must be strictly smaller. NaN elements fail both
        /// criteria and are skipped.
        /// </summary>
        private static int GetIndexOfNearestPoint(double[] positions, double currentPosition,
            SearchCriterion criterion)
        {
            int nextPeakIndex = -1;
            double bestDistance = double.MaxValue;
            for (var index = 0; index < positions.Length; index++)
            {
                double distanceToCurrentPosition = Math.Abs(positions[index] - currentPosition);
                if (criterion(positions[index], currentPosition) && distanceToCurrentPosition < bestDistance)
                {
                    bestDistance = distanceToCurrentPosition;
                    nextPeakIndex = index;
                }
            }
            return nextPeakIndex;
        }
    }
}
