/*
 * Describes one peak by its position, level, centroid, baseline, widths, area and edge points.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct peak_t
    {
        public double peakPosition;

        /// <summary>
        /// The only field that is not a double; under natural alignment, four padding bytes follow
        /// it so that peakLevel starts on an 8-byte boundary.
        /// </summary>
        public uint peakPositionIndex;

        public double peakLevel;

        public double centroidPosition;

        public double centroidLevel;

        public double baseLine;

        public double width;

        public double fwhm;

        public double area;

        public double leftPt;

        public double rightPt;

        public double leftPt_3dB;

        public double rightPt_3dB;

        public double baseLine_leftPt;

        public double baseLine_rightPt;
    }
}
