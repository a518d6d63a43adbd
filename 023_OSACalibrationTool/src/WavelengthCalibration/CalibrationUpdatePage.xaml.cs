/*
 * Lets the user finish a wavelength calibration by writing the new calibration to the analyzer, or
 * by exporting either the existing or the new calibration as an indented UTF-8 XML file. The
 * constructor keeps both calibrations and the device for the button handlers. Each export runs
 * Serialize, then a save dialog, then SaveXML. Failures from the device write or the file write
 * are shown in message boxes and are not passed back to the caller.
 */
using Microsoft.Win32;
using OSACalibrationTool.PowerCalibration;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using RalleLin.Devices;

namespace OSACalibrationTool.WavelengthCalibration
{
    /// <summary>
    /// Interaction logic for CalibrationUpdatePage.xaml
    /// </summary>
    public partial class CalibrationUpdatePage : System.Windows.Controls.Page
    {
        private DeviceWavelengthCalibration _existingCalibration;

        private DeviceWavelengthCalibration _newCalibration;

        private OSADeviceBase _osaDevice;

        private IMainWindow _mainWindow;

        public CalibrationUpdatePage(IMainWindow main, OSADeviceBase osaDevice, DeviceWavelengthCalibration oldCalibration, DeviceWavelengthCalibration newCalibration)
        {
            _mainWindow = main;
            _osaDevice = osaDevice;
            _existingCalibration = oldCalibration;
            _newCalibration = newCalibration;

            InitializeComponent();
            // A virtual device has no existing calibration to save.
            SaveOld.IsEnabled = (oldCalibration != null);
        }

        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.Back();
        }

        private void SaveToDevice_Click(object sender, RoutedEventArgs e)
        {
            SaveCalibrationToDevice(_osaDevice, _newCalibration);
        }

        /// <summary>
        /// Static so it can be called without a page. Every exception from the synchronization
        /// object is caught and shown, so the caller cannot tell success from failure. The success
        /// box appears only when WriteWavelengthCalibration returns normally.
        /// </summary>
        public static void SaveCalibrationToDevice(OSADeviceBase device, DeviceWavelengthCalibration newCalibration)
        {
            try
            {
                var calibration = new OSA20X_CalibrationSynchronization(device);
                calibration.WriteWavelengthCalibration(newCalibration);
                System.Windows.MessageBox.Show("New Wavelength Calibration successfully saved to device. You can now close the Calibration window.", "Success");
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show("Failed to save wavelength calibration to device: " + ex.Message, "Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reached only when the constructor enabled the button, that is, when an existing
        /// calibration was passed in.
        /// </summary>
        private void SaveOld_Click(object sender, RoutedEventArgs e)
        {
            QueryUserToSaveXML(_existingCalibration.Serialize());
        }

        private void SaveNew_Click(object sender, RoutedEventArgs e)
        {
            QueryUserToSaveXML(_newCalibration.Serialize());
        }

        private void QueryUserToSaveXML(XElement documentToSave)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = ".xml";
            dialog.Filter = "XML documents (.xml)|*.xml";

            // ShowDialog returns a nullable bool; false or null (the user cancelled) writes
            // nothing.
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    SaveXML(documentToSave, dialog.FileName);
                }
                catch(Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, "Failed to write file.", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void SaveXML(XElement serialization, string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;

            // Disposing the writer at the end of the using block flushes and closes the file.
            // Write errors propagate to QueryUserToSaveXML, which reports them.
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                serialization.WriteTo(writer);
            }
        }

    }
}
