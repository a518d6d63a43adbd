/*
 * Keeps one XML configuration element per dialog type in a lazily created singleton cache. The
 * cache is backed by one file per type, named after the type, in a Dialogs subfolder of the
 * application data folder. Load fills the cache from disk on the first request for a type and
 * hands the cached element to the component. Save replaces the cached element and rewrites that
 * type's file. Common read errors are logged instead of thrown; on write only IOException is
 * swallowed, and other errors are logged and rethrown.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using RalleLin;

namespace FTSUserInterface
{
  internal sealed class DialogConfiguration
  {
    private static DialogConfiguration _instance;
    /// <summary>
    /// Keyed by runtime type, so all instances of one dialog class share one configuration element.
    /// </summary>
    private Dictionary<Type, XElement> _entries;

    private DialogConfiguration()
    {
      _entries = new Dictionary<Type, XElement>();
    }

    private static DialogConfiguration Get()
    {
      if (_instance == null)
      {
        _instance = new DialogConfiguration();
      }
      return _instance;
    }

    public static bool Load(IConfigurableComponent component)
    {
      if (component == null) throw new ArgumentNullException("component", "There is an error in the code, cannot load the configuration for a null dialog type.");
      var singleton = Get();
      var dialogType = component.GetType();
      // A type with no file stays uncached, so each later Load for it checks the disk again and
      // returns false until Save is called.
      if (!singleton._entries.ContainsKey(dialogType)) singleton.TryLoadFromDisk(dialogType);
      if (singleton._entries.ContainsKey(dialogType))
      {
        component.Configuration = singleton._entries[dialogType];
        return true;
      }
      return false;
    }

    public static void Save(IConfigurableComponent component)
    {
      if (component == null) throw new ArgumentNullException("component", "There is an error in the code, cannot save the configuration for a null dialog type.");
      var dialogType = component.GetType();
      var singleton = Get();
      // The component's element is stored as is, replacing any earlier one, before it is written
      // out.
      singleton._entries[dialogType] = component.Configuration;
      singleton.WriteToDisk(dialogType);
    }

    private void TryLoadFromDisk(Type dialogType)
    {
      var fileName = DialogConfigurationDirectory + dialogType.Name + ".xml";
      if (!File.Exists(fileName)) return;
      try
      {
        var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
        // CloseInput makes disposing the reader also close the file stream it wraps.
        var readerSettings = new XmlReaderSettings { CloseInput = true };
        using (var xmlReader = XmlReader.Create(fileStream, readerSettings))
        {
          var configuration = XElement.Load(xmlReader);
          _entries[dialogType] = configuration;
        }
      }
      catch (IOException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to open dialog configuration file for writing: " + e.Message);
      }
      catch (UnauthorizedAccessException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to open dialog configuration file for writing: " + e.Message);
      }
      catch (XmlException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to read dialog configuration file: " + e.Message);
      }
    }

    private void WriteToDisk(Type dialogType)
    {
      if (!_entries.ContainsKey(dialogType)) return;
      // The folder is created before the file is opened, because FileMode.Create does not create
      // missing directories.
      CreateDirectory();
      var fileName = DialogConfigurationDirectory + dialogType.Name + ".xml";
      try
      {
        using (var writer = CreateXMLWriter(fileName))
        {
          _entries[dialogType].WriteTo(writer);
        }
      }
      catch (IOException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to open dialog configuration file for writing: " + e.Message);
      }
      catch (Exception e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to open dialog configuration file for writing: " + e.Message);
        // Only IOException is swallowed above; any other failure reaches the caller of Save after
        // being logged.
        throw;
      }
    }

    private static XmlWriter CreateXMLWriter(string fileName)
    {
      var settings = new XmlWriterSettings
      {
        Indent = true,
        Encoding = Encoding.UTF8,
        CloseOutput = true,
        WriteEndDocumentOnClose = true
      };
      // FileMode.Create truncates an existing file, so the file holds only the latest
      // configuration.
      var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
      return XmlWriter.Create(fileStream, settings);
    }

    private static string DialogConfigurationDirectory
    {
      get { return ApplicationData.GetApplicationDataFolder() + @"Dialogs\"; }
    }

    private static void CreateDirectory()
    {
      if (!Directory.Exists(DialogConfigurationDirectory)) Directory.CreateDirectory(DialogConfigurationDirectory);
    }
  }
}
