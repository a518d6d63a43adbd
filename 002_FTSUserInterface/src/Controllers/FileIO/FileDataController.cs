using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace FTSUserInterface.Controllers.FileIO
{
    /// <summary>
    /// Writes and reads data in files that the user picks in a file dialog. Cancelling a dialog
    /// writes or reads nothing.
    /// </summary>
    public class FileDataController : IFileDataController
    {
        private const string XmlFilter = "XML files|*.xml|All files|*.*";
        private const string TextFilter = "Text files|*.txt|All files|*.*";

        /// <summary>
        /// Saves the text to a file the user picks; returns false when the user cancels.
        /// </summary>
        public static bool Save(string text)
        {
            string fileName = AskForFileToWrite(TextFilter);
            if (fileName == null)
            {
                return false;
            }
            File.WriteAllText(fileName, text);
            return true;
        }

        public bool SaveXml(XElement element)
        {
            string fileName = AskForFileToWrite(XmlFilter);
            if (fileName == null)
            {
                return false;
            }
            element.Save(fileName);
            return true;
        }

        /// <summary>
        /// Returns null when the user cancels.
        /// </summary>
        public XElement LoadXml()
        {
            using (var dialog = new OpenFileDialog { Filter = XmlFilter })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                return XElement.Load(dialog.FileName);
            }
        }

        private static string AskForFileToWrite(string filter)
        {
            using (var dialog = new SaveFileDialog { Filter = filter })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }
    }
}
