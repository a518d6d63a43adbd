namespace RalleLin.Plugins.CCT
{
  using System;
  using System.Collections.Generic;
  using SelteTia;
  using RalleLin.Devices;
  using RalleLin.Plugins.CCT.Properties;
  using RalleLin.ServiceLocation;
  using Attributes = RalleLin.Plugins.CCT.Properties.Attributes;

  internal class VirtualDevice : ICompactSpectrometerPlugin
  {
    #region IPlugin
    public string DeviceLabel { get; set; }

    public bool ImplementsDeviceLabel { get { return false; } }

    #endregion

    #region IDevice

    /// <summary>
    /// The setter ignores any value, so this property always reads null.
    /// </summary>
    public IEnvironmentMeasuringDevice ExternalEnvironmentSource { get => null; set { } }

    public bool AcceptsExternalEnvironmentMeasuringDevice => false;

    public ushort NumberOfChannels => 1;

    public bool IsOpen { get; private set; }
    public bool IsOffline => true;
    public bool IsVirtual => true;
    /// <summary>
    ///   This event is triggered when a lengthy device installation ist about to start.
    ///   Subscribe to this event to be informed about the installation process.
    /// </summary>
    public event EventHandler<DeviceSetupEventArgs> OnSetupStart;

    /// <summary>
    ///   Invokes the <see cref="OnSetupStart" /> event with the installation start messsage.
    /// </summary>
    internal void InvokeInstallationStart()
    {
      OnSetupStart?.Invoke(this, new DeviceSetupEventArgs(this, DeviceSetupEventType.StartupConnecting, "Installing Virtual Compact Spectrometer"));
    }

    /// <summary>
    ///   This event is triggered while an lengthy device installation is active.
    ///   Subscribe to this event to be informed about the ongoing process.
    /// </summary>
    public event EventHandler<DeviceSetupEventArgs> OnSetupProgress;

    /// <summary>
    ///   This event is triggered when a lengthy device installation is done.
    ///   Subscribe to this event to be informed about the installation process is ended.
    /// </summary>
    public event EventHandler<DeviceSetupEventArgs> OnSetupDone;

    /// <summary>
    ///   Invokes the <see cref="OnSetupDone" /> event with the installation done messsage.
    /// </summary>
    /// <param name="deviceId">Device identifier appended to the message (omitted if empty).</param>
    internal void InvokeInstallationDone(string deviceId)
    {
      // A null or empty id adds nothing to the message. Otherwise ": id" is appended.
      if (string.IsNullOrEmpty(deviceId))
      {
        deviceId = string.Empty;
      }
      else
      {
        deviceId = ": " + deviceId;
      }

      // Uses the StartupConnecting event type, the same type used by the start notification.
      OnSetupDone?.Invoke(this, new DeviceSetupEventArgs(this, DeviceSetupEventType.StartupConnecting, "Installed Virtual Compact Spectrometer" + deviceId));

    }


    #endregion

    private readonly string _deviceId;
    private readonly List<ErrorMessage> _errorMessages = new List<ErrorMessage>();

    public VirtualDevice(string deviceId, string label)
    {
      _deviceId = deviceId ?? throw new ArgumentNullException(nameof(deviceId));
      DeviceLabel = label ?? throw new ArgumentNullException(nameof(label));
    }


    public void Activate()
    {
      IsOpen = true;
    }

    public DateTime GetCalibrationDate()
    {
      // No stored calibration exists, so each call returns the current local time.
      return DateTime.Now;
    }

    public string GetChannelIdentifier(ushort channelIndex)
    {
      return Attributes.Default.ChannelIdentifier;
    }

    public Dictionary<string, string> GetDeviceInformation()
    {
      return new Dictionary<string, string>
      {
        { "Model", GetDeviceModel() },
        {"Serial", GetSerial()}
      };
    }

    public string GetDeviceModel()
    {
      return "Virtual Compact Spectrometer";
    }

    public DeviceStatus GetDeviceStatus()
    {
      // The status is fixed and does not depend on IsOpen.
      return DeviceStatus.Opened | DeviceStatus.Locked;
    }

    public List<ErrorMessage> GetErrorMessage()
    {
      // Returns the internal list itself, so callers that modify it change the device's list.
      return _errorMessages;
    }

    public string GetFirmwareRevision()
    {
      return Attributes.Default.PluginVersion;
    }

    public DeviceHealthLevel GetInstrumentHealth()
    {
      return DeviceHealthLevel.Good;
    }

    public string GetSerial()
    {
      return _deviceId;
    }

    public string GetSeriesIdentifier()
    {
      return Attributes.Default.SeriesIdentifier;
    }

    public IDeviceSetupPanel GetDeviceSetupPanel()
    {
      return null;
    }

    public IDeviceSetupPanel GetSmallDeviceSetupPanel()
    {
      return null;
    }

    public double MaximumWavelength()
    {
      // The spectral range comes from the chart defaults, not from a device.
      return ChartEnv.Default.SpectralRangeWavelengthEnd;
    }

    public double MinimumWavelength()
    {
      return ChartEnv.Default.SpectralRangeWavelengthStart;
    }

    public void ResetDevice()
    {
    }

    public void ResetToDefaultSettings()
    {
      
    }

    public void SetDeviceLogger(DeviceLog log)
    {
    }

    #region Schnittstelle IDisposable

    private bool disposedValue = false;

    /// <summary>
    /// Only sets the flag, because this device holds no resources.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        disposedValue = true;
      }
    }

    // Dieser Code wird hinzugefügt, um das Dispose-Muster richtig zu implementieren.
    public void Dispose()
    {
      // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose (Boolesch) oben ein.
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
