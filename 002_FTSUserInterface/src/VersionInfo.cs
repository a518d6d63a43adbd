/*
 * Reports the build date, GUI and library versions, process architecture, operating system and
 * runtime version, computing each value whenever its property is read.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using RalleLin;

namespace FTSUserInterface
{
  public class VersionInfo : IVersionInfoReader
  {
    public string BuildDateStr { get { return BuildDate.ToString("d"); } }

    public DateTime BuildDate
    {
      get
      {
        // A resource build date in yyyy-MM-dd form, with CRLF breaks removed, takes priority; an
        // empty or unparsable value falls back to the assembly build number counted as days from a
        // fixed base date.
        if (!String.IsNullOrEmpty(Properties.Resources.BuildDate))
        {
          var date = System.DateTime.MinValue;
          if (System.DateTime.TryParseExact(Properties.Resources.BuildDate.Replace("\r\n", String.Empty),
              "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture,
              System.Globalization.DateTimeStyles.None, out date))
            return date;
        }
        return new System.DateTime(2000, 1, 1).AddDays(Assembly.GetExecutingAssembly().GetName().Version.Build);
      }
    }

    public string GUIVersion
    {
      get { return Application.ProductVersion; }
    }

    public string LibVersionStr
    {
      get
      {
        var settings = new SystemSettings();
        return settings.GetLibVersion();
      }
    }

    public string Architechture
    {
      // Reflects the running process, so a 32-bit process on a 64-bit system reports x86.
      get { return System.Environment.Is64BitProcess ? "x64" : "x86"; }
    }

    public string OperatingSystem
    {
      get { return System.Environment.OSVersion.VersionString; }
    }

    public string CLRVersion
    {
      get { return System.Environment.Version.ToString(); }
    }
  }
}
