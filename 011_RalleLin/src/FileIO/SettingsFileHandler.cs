/*
 * Base for settings files stored as XML. Subclasses implement ReadSettings and WriteSettings and
 * get readers and writers through CreateXMLReader and CreateXMLWriter. Both open a file stream
 * only when none is set, so a stream given to SetFileStream is used in place of the file. Dispose
 * releases that stream.
 */
using System;
using System.IO;
using System.Xml;

namespace RalleLin.FileIO
{

    public abstract class SettingsFileHandler : IDisposable
    {
        private bool _isDisposed = false;
        protected string _dataFileName;
        protected Stream _ioStream;

        public abstract void ReadSettings();

        public abstract void WriteSettings();

        protected SettingsFileHandler()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~SettingsFileHandler()
        {
            Dispose(false);
        }

        /// <summary>
        /// On the finalizer path the stream is not touched; it is disposed only through Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;
            if (disposing && _ioStream != null)
            {
                _ioStream.Dispose();
                _ioStream = null;
            }
            _isDisposed = true;
        }

        public void SetFileStream(Stream stream)
        {
            // Any earlier stream is replaced without being disposed; the new one is disposed by
            // Dispose.
            _ioStream = stream;
        }

        protected XmlReader CreateXMLReader()
        {
            if (_ioStream == null)
            {
                // FileShare.None keeps other openers out of the file while the stream is open.
                _ioStream = new FileStream(FullFileName, FileMode.Open, FileAccess.Read, FileShare.None);
            }
            return XmlReader.Create(_ioStream);
        }

        protected XmlWriter CreateXMLWriter()
        {
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Indent = true;
            xmlSettings.Encoding = System.Text.Encoding.UTF8;

            if (_ioStream == null)
            {
                // FileMode.Create replaces an existing file, so each write holds exactly one
                // document.
                _ioStream = new FileStream(FullFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            }
            else if (_ioStream.CanSeek && _ioStream.CanWrite)
            {
                // A stream kept open from an earlier write is rewound and cleared so that it
                // holds a single document.
                _ioStream.Position = 0;
                _ioStream.SetLength(0);
            }
            return XmlWriter.Create(_ioStream, xmlSettings);
        }

        private string FullFileName
        {
            get
            {
                // A name that already contains a path is used as is; otherwise it is appended to
                // the application data folder without inserting a separator.
                if (FileSystem.ContainsPath(_dataFileName)) return _dataFileName;

                return string.Format("{0}{1}", ApplicationData.GetApplicationDataFolder(), _dataFileName);
            }
        }
    }
}
