/*
 * Declares saving a screenshot to an image file of a chosen format.
 */
using RalleLin;

namespace FTSUserInterface.Printing
{
    public interface IPrintable
    {
        void SaveScreenshot(string fileNameAndPath, ImageFileFormat formatOfImageFile);
    }
}
