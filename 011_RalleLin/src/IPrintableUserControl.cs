using System.Drawing; // for Rectangle

namespace RalleLin
{
    // Read-Only Interface for printable analysis usercontrol
    public interface IPrintableUserControl
    {
        // For screenshots, printing, saving to pdf, etc.
        void PrintDisplay(Graphics g, uint plotWidth, uint plotHeight, ScreenShotOptions screenshotOptions);

        /// <summary>
        /// Returns the upper-left corner for a control of the given size.
        /// </summary>
        Point GetPosition(Point point, Size size); // Returns the location of the upper-left corner of a control of given size on the PDF screen
    }
}
