/*
 * Provides static readers for the XML parts of a calibration folder: the excitation description in
 * Excitation/Source.xml and the Raman dataset in Excitation/Raman.xml, which CalibrationCSV uses
 * for its excitation source. Both readers check the folder path through ToolValidation first, and
 * each failure branch they take returns null with a text message. The constructor only forwards to
 * the base Calibration class.
 */
using System;
using System.IO;
using Thorlabs.CodedAperture.Runner;
using Thorlabs.SharedUtils.TraceLog;
using Thorlabs.SpectraData;

namespace Thorlabs.CodedAperture.Calibration
{
    /// <summary>
    /// XML engine class to implement <see cref="Calibration"/>
    /// </summary>
    public class CalibrationXML : Calibration
    {
        private static readonly string[] s_sourceFolders = { "Excitation" };

        /// <summary>
        /// Entries are picked by index: 0 is read by ReadExcitationSourceData and 2 by
        /// ReadCalibrationSourceData.
        /// </summary>
        private static readonly string[] s_sourceFiles =
        {
            Path.Combine(s_sourceFolders[0], "Source.xml"),

            Path.Combine(s_sourceFolders[0], "LaserFactory.xml"),

            Path.Combine(s_sourceFolders[0], "Raman.xml")
        };

        public CalibrationXML(string logPath, int lasers, bool withLogs) : base(logPath, lasers, withLogs) { }

        /// <summary>
        /// Loader with strict validation for blank ExcitationSource dataset
        /// </summary>
        /// <returns>
        /// The <see cref="Thorlabs.SpectraData.Calibration.Excitation"/> dataset instance
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Given path is non-existing 
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Given path contains an illegal symbol
        /// </exception>
        public static Thorlabs.SpectraData.Calibration.Excitation ReadExcitationSourceData(string pathToCalibrationFolder, out string message)
        {
            // Continues only when this path check returns true; otherwise the message reports an
            // invalid folder.
            if (ToolValidation.CheckInvalidCharsInStringForPath(pathToCalibrationFolder))
            {
                var excitationPath = Path.Combine(pathToCalibrationFolder, s_sourceFiles[0]);
                // A missing Source.xml returns null with a message carrying the full attempted
                // path.
                if (!File.Exists(excitationPath))
                {
                    message = "File with ExcitationSource data does not exist at target path: " + excitationPath;
                    return null;
                }
                var excitation = ToolValidation.LoadSerializedObjectWithValidation(
                        excitationPath,
                        typeof(Thorlabs.SpectraData.Calibration.Excitation),
                        out bool success,
                        out string messageUpload) as Thorlabs.SpectraData.Calibration.Excitation;
                // Once the file exists the message is empty on both outcomes; success chooses
                // between the result and null, and an object of another type is already null after
                // the as cast.
                message = string.Empty;
                return success ? excitation : null;
            }
            message = "Given path to calibration folder is not valid";
            return null;
        }

        /// <summary> 
        /// Читает и проверяет данные по заегистрированным файлам калибровоного набора, используемым видеоспекрометром CodedAperture.
        /// </summary>
        /// <exception cref="ArgumentException" />
        /// <exception cref="ArgumentNullException" />
        /// <returns>
        /// The <see cref="Thorlabs.SpectraData.Spectrometer.Raman"/> dataset
        /// </returns>
        public static Thorlabs.SpectraData.Spectrometer.Raman ReadCalibrationSourceData(string pathToCalibrationFolder, out string message)
        {
            if (ToolValidation.CheckInvalidCharsInStringForPath(pathToCalibrationFolder))
            {
                // On a successful upload the message is empty and the dataset is returned.
                var excitationPath = Path.Combine(pathToCalibrationFolder, s_sourceFiles[2]);
                if (ToolValidation.UploadCalibrationDataset(excitationPath, out Thorlabs.SpectraData.Spectrometer.Raman calibration, out string messageUpload))
                {
                    message = string.Empty;
                    return calibration;
                }
                // A null upload detail becomes no details, and the path is appended, e.g. Cannot
                // read Calibration Dataset: no details from root/Excitation/Raman.xml.
                message = $"Cannot read Calibration Dataset: {messageUpload ?? "no details"}" + (string.IsNullOrEmpty(excitationPath) ? string.Empty : " from " + excitationPath);
            }
            else
            {
                message = "Given path to calibration folder is not valid";
            }
            return null;
        }

        #region IDisposable Support

        protected override void Dispose(bool disposing) => base.Dispose(disposing);
        ~CalibrationXML() => Dispose(false);
        #endregion
    }
}
