/*
 * Persists the size, position and state of WPF windows in one XML file in the application data
 * folder, with one child element per window type name. The singleton loads the file on first
 * access and retries the load whenever no configuration is held. Saving replaces or adds the
 * window's element and rewrites the whole file. Restoring needs all five values, clamps the size
 * to the virtual screen and moves the window back into view before applying them.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using RalleLin;
using RalleLin.XML;

namespace FTSUserInterface
{
  internal sealed class WindowSettings
  {
    private WindowSettings()
    {
    }

    private static WindowSettings Get()
    {
      if (_instance == null)
      {
        _instance = new WindowSettings();
      }
      // Checked on every call, not only on creation, so a missing or unreadable file is tried
      // again on each later access until one loads or a save creates the configuration.
      if (_instance._configuration == null)
      {
        _instance.LoadFromFile();
      }
      return _instance;
    }

    public static void RestoreWindowSizeAndLocation(Window window)
    {
      if (window == null) throw new System.ArgumentNullException("window", "There is an error in the code, cannot restore the size and location of a null window.");
      // Windows are keyed by type name, so all instances of one window class share one saved
      // placement.
      WindowSettings.WindowState? state = ReadWindowState(Get().GetWindowSettings(window.GetType().Name));
      if (state != null)
      {
        RestoreWindowSizeAndLocation(window, (WindowSettings.WindowState)state);
      }
    }

    public static void SaveWindowSizeAndLocation(Window window)
    {
      if (window == null) throw new System.ArgumentNullException("window", "There is an error in the code, cannot save the size and location of a null window.");
      // Because minimized windows are skipped, the last normal or maximized placement stays saved.
      if (window.WindowState == System.Windows.WindowState.Minimized) return; // Don't save positioning for minimized windows.
      WindowSettings instance = Get();
      XElement configuration = GetConfiguration(window);
      instance.AddConfiguration(configuration);
      instance.SaveToFile();
    }

    private static void RestoreWindowSizeAndLocation(Window window, WindowSettings.WindowState state)
    {
      // Size is clamped first because MoveIntoView uses the clamped height and width to pull the
      // edges back on screen.
      SizeToFit(ref state);
      MoveIntoView(ref state);
      window.Height = state.Height;
      window.Width = state.Width;
      window.Top = state.Top;
      window.Left = state.Left;
      window.WindowState = state.State;
    }

    private static XElement GetConfiguration(Window window)
    {
      var configuration = new RalleLin.XML.DialogConfiguration(window.GetType().Name);
      configuration.Add("WindowTop", window.Top);
      configuration.Add("WindowLeft", window.Left);
      configuration.Add("WindowHeight", window.Height);
      configuration.Add("WindowWidth", window.Width);
      configuration.Add("WindowState", (int)window.WindowState);
      return configuration.ToXML();
    }

    private static WindowSettings.WindowState? ReadWindowState(XElement windowConfiguration)
    {
      if (windowConfiguration == null) return null;

      WindowSettings.WindowState state = new WindowSettings.WindowState();
      RalleLin.XML.DialogConfiguration configuration = new RalleLin.XML.DialogConfiguration(windowConfiguration);
      // If any of the five values is missing, the whole record is rejected and the window keeps
      // its current placement.
      if (configuration.ContainsValue("WindowTop")) state.Top = configuration.GetValue<double>("WindowTop");
      else return null;
      if (configuration.ContainsValue("WindowLeft")) state.Left = configuration.GetValue<double>("WindowLeft");
      else return null;
      if (configuration.ContainsValue("WindowHeight")) state.Height = configuration.GetValue<double>("WindowHeight");
      else return null;
      if (configuration.ContainsValue("WindowWidth")) state.Width = configuration.GetValue<double>("WindowWidth");
      else return null;

      if (configuration.ContainsValue("WindowState"))
      {
        int windowStateInt = configuration.GetValue<int>("WindowState");
        // Stored values other than maximized or minimized, including unknown numbers, restore as
        // Normal.
        if (windowStateInt == (int)System.Windows.WindowState.Maximized) state.State = System.Windows.WindowState.Maximized;
        else if (windowStateInt == (int)System.Windows.WindowState.Minimized) state.State = System.Windows.WindowState.Minimized;
        else state.State = System.Windows.WindowState.Normal;
      }
      else return null;
      return state;
    }

    private static void SizeToFit(ref WindowState state)
    {
      // Compares only with the virtual screen's total size, so a window can still span more than
      // one monitor.
      if (state.Height > SystemParameters.VirtualScreenHeight) state.Height = SystemParameters.VirtualScreenHeight;
      if (state.Width > SystemParameters.VirtualScreenWidth) state.Width = SystemParameters.VirtualScreenWidth;
    }

    private static void MoveIntoView(ref WindowState state)
    {
      // A window whose centre passes the bottom or right edge is shifted so that edge meets the
      // screen edge. Example: virtual top 0, height 1080, window top 1000 and height 400 gives
      // 1000+200 > 1080, so top becomes 680. Top and left are then raised to the screen origin,
      // which wins when the window is larger than the screen.
      if (state.Top + state.Height / 2.0 > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight) state.Top = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - state.Height;
      if (state.Left + state.Width / 2.0 > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth) state.Left = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - state.Width;
      if (state.Top < SystemParameters.VirtualScreenTop) state.Top = SystemParameters.VirtualScreenTop;
      if (state.Left < SystemParameters.VirtualScreenLeft) state.Left = SystemParameters.VirtualScreenLeft;
    }

    private void LoadFromFile()
    {
      var fileName = FileName;
      if (!File.Exists(fileName)) return;
      try
      {
        // The instance's lock is held while the file is read; SaveToFile takes the same lock.
        Monitor.Enter(this);
        using (FileStream reader = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
        {
          XElement configuration = XElement.Load(XmlReader.Create(reader));
          if (configuration != null)
          {
            _configuration = configuration;
          }
        }
      }
      catch (IOException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to open window configuration file for reading: " + e.Message);
      }
      catch (UnauthorizedAccessException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to open window configuration file for reading: " + e.Message);
      }
      catch (XmlException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to read window configuration file: " + e.Message);
      }
      finally
      {
        Monitor.Exit(this);
      }
    }

    private static string FileName
    {
      get { return RalleLin.ApplicationData.GetApplicationDataFolder() + @"WindowSettings.xml"; }
    }

    private void SaveToFile()
    {
      // With no configuration held, the file is left untouched.
      if (_configuration == null) return;
      var fileName = FileName;
      try
      {
        Monitor.Enter(this);
        var settings = new XmlWriterSettings
        {
          Indent = true,
          Encoding = Encoding.UTF8,
          CloseOutput = true
        };
        // Creating the writer from a path overwrites the whole file with the current
        // configuration.
        using (var writer = XmlWriter.Create(fileName, settings))
        {
          _configuration.WriteTo(writer);
        }
      }
      catch (IOException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to open window configuration file for writing: " + e.Message);
      }
      catch (UnauthorizedAccessException e)
      {
        TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to open window configuration file for writing: " + e.Message);
      }
      finally
      {
        Monitor.Exit(this);
      }
    }

    private XElement GetWindowSettings(string windowName)
    {
      if (_configuration == null) return null;
      return _configuration.Element(windowName);
    }

    private void AddConfiguration(XElement configuration)
    {
      if (_configuration == null) _configuration = new XElement("WindowSettings");

      // Elements are matched by name, so each window type keeps one element; a new name is
      // appended.
      var existingConfiguration = _configuration.Element(configuration.Name);
      if (existingConfiguration != null)
      {
        existingConfiguration.ReplaceWith(configuration);
        return;
      }

      _configuration.Add(configuration);
    }

    /// <summary>
    /// A copy of one window's saved placement; it is passed by ref so SizeToFit and MoveIntoView
    /// adjust the caller's copy.
    /// </summary>
    struct WindowState
    {
      public double Top;
      public double Left;
      public double Height;
      public double Width;
      public System.Windows.WindowState State;
    }

    private static WindowSettings _instance;
    private XElement _configuration;

  }
}
