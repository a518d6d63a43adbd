/*
 * Appends timestamped messages to a text log file for one device. The file name is built once from
 * the device model, serial and the text file ending, and each append opens the file, writes a
 * single line and closes it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SelteTia;
using RalleLin.FileIO;

namespace RalleLin.Devices
{
    public class DeviceLog
    {
        private IDevice _device;
        private string _outputDirectory;

        private string _logFileName;

        public DeviceLog(IDevice deviceToLogMessagesFrom, string directory)
        {
            if (deviceToLogMessagesFrom == null)
            {
                throw new ArgumentNullException("deviceToLogMessagesFrom", "Cannot construct a DeviceLog with a null IDevice.");
            }
            if (directory == null)
            {
                throw new ArgumentNullException("directory", "Cannot construct a DeviceLog with a null directory name.");
            }
            _device = deviceToLogMessagesFrom;
            _outputDirectory = directory;
            // The directory is joined by plain concatenation, so it has to end with a path
            // separator for the file to land inside it.
            _logFileName = "DeviceLog_" + _device.GetDeviceModel() + "_" + _device.GetSerial()
                + FileSystem.GetFileEnding(SpectrumFileFormat.Text);
        }

        public void AppendMessage(string newMessage)
        {
            if (newMessage == null)
            {
                throw new ArgumentNullException("newMessage", "Invalid call to DeviceLog.AppendMessage, the message must not be null.");
            }

            // Append mode creates the file if it does not exist; the writer is disposed after each
            // message.
            using (var outputWriter = new StreamWriter(_outputDirectory + _logFileName, true))
            {
                AppendMessage(newMessage, outputWriter);
            }
        }

        public void AppendMessage(string newMessage, TextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer", "The TextWriter cannot be null.");
            }
            // Unlike the overload above, a null or empty message returns here without writing.
            if (string.IsNullOrEmpty(newMessage))
            {
                return;
            }
            // The round-trip format gives the local time with its UTC offset.
            string time = DateTime.Now.ToString("O");
            writer.WriteLine(time + "\t" + newMessage);
        }
    }
}
