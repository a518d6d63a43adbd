/*
 * Reads and writes user settings as an XML document whose root holds a save time, an optional name
 * and the serialized settings. Reading loads the values into the SoftwareSettings passed to the
 * constructor and keeps the name and time for the getters. Writing builds the root element and
 * writes it through the base class writer.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace RalleLin.FileIO
{
    public class UserSettingsFileHandler : SettingsFileHandler
    {
        /// <summary>
        /// Used both to write and to parse the time with the invariant culture, so the file reads
        /// the same under any locale.
        /// </summary>
        private static readonly string _sDateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        private SoftwareSettings _settings;
        private string _lastReadSettings_Description;
        private DateTime _lastReadSettings_DateTime;

        public UserSettingsFileHandler(SoftwareSettings uSettings)
        {
            _settings = uSettings;
            // A bare file name, so the base class resolves it inside the application data folder.
            _dataFileName = "UserSettings.xml";
        }

        public UserSettingsFileHandler(SoftwareSettings uSettings, string dataFileName)
        {
            _settings = uSettings;
            _dataFileName = dataFileName;
        }

        public override void ReadSettings()
        {
            using (var reader = CreateXMLReader())
            {
                try
                {
                    XElement xUserSettings = XElement.Load(reader);

                    XElement xUserSettings_Time = xUserSettings.Element("UserSettings_Time");
                    XElement xUserSettings_Name = xUserSettings.Element("UserSettings_Name");

                    if (xUserSettings_Name != null)
                    {
                        _lastReadSettings_Description = xUserSettings_Name.Value;
                    }
                    else
                    {
                        _lastReadSettings_Description = string.Empty;
                    }

                    if (xUserSettings_Time != null)
                    {
                        // If the text does not match the format, the stored time becomes
                        // DateTime.MinValue; a missing element keeps the value from an earlier
                        // read.
                        DateTime.TryParseExact(xUserSettings_Time.Value, _sDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out _lastReadSettings_DateTime);
                    }

                    // The settings object given to the constructor is updated in place, so other
                    // holders of it see the loaded values.
                    _settings.SetTo(new SoftwareSettings(xUserSettings));
                }
                catch (Exception ex)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, string.Format("Parse Exception happened while parsing file. Exception was: {0}", ex.ToString()));
                    // The error is logged and rethrown; the finally block still closes the stream.
                    throw;
                }
                finally
                {
                    // The stream is closed and set to null, so a later read or write on the same
                    // handler opens a fresh stream.
                    if (_ioStream != null)
                    {
                        _ioStream.Close();
                        _ioStream = null;
                    }
                }
            }
        }

        public override void WriteSettings()
        {
            // With a null name no name element is written, so a later read reports an empty
            // description.
            WriteSettings(null);
        }

        public virtual void WriteSettings(string name)
        {
            WriteSettings(_settings.Serialize(), name);
        }

        public virtual void WriteSettings(XElement serialization, string name)
        {
            XElement xmlRoot = new XElement("UserSettings");

            xmlRoot.Add(new XElement("UserSettings_Time", DateTime.Now.ToString(_sDateTimeFormat, CultureInfo.InvariantCulture)));

            if (name != null)
            {
                xmlRoot.Add(new XElement("UserSettings_Name", name));
            }
            // The serialized settings follow the time and name as a child of the root.
            xmlRoot.Add(serialization);

            // XmlWriter leaves its output stream open on disposal by default, so the stream stays
            // set and a later write rewinds and clears it.
            using (var writer = CreateXMLWriter())
            {
                xmlRoot = XElement.Parse(xmlRoot.ToString());
                xmlRoot.WriteTo(writer);
            }
        }

        public string GetDescriptionOfLastReadSettings()
        {
            // Holds null until ReadSettings has run.
            return _lastReadSettings_Description;
        }

        public DateTime GetDateTimeOfLastReadSettings()
        {
            // Holds the default DateTime until a read has parsed a time.
            return _lastReadSettings_DateTime;
        }
    }
}
