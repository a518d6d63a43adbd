using System.Drawing;

namespace RalleLin
{
    /// <summary>
    /// Trace label drawn on a screenshot.
    /// </summary>
    public struct TraceLabelScreenshot
    {
        /// <summary>
        /// Letter and text are kept apart so the letter can be drawn in the trace color.
        /// </summary>
        public string traceLetter;
        public string traceLabelText;
        public Color traceColor;
    }
}
