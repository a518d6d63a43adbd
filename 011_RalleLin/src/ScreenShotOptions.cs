using System.Drawing;

namespace RalleLin
{
    /// <summary>
    /// Options for taking a screenshot of the display.
    /// </summary>
    public struct ScreenShotOptions
    {
        /// <summary>
        /// Plain struct copied by value; each screenshot gets its own set of options.
        /// </summary>
        public Color backgroundColor;
        public float titleFontSize;
        public float textFontSize;
        public float mainDisplayFontSize;
        /// <summary>
        /// Double, so DPI values with a fraction are allowed.
        /// </summary>
        public double dpi;
        public string fontFamily;
        public string statusBarMessage;
    }
}
