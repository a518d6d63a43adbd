/*
 * Carries the outcome of a device search to event handlers: whether the search was automatic, how
 * many spectrum and single-value devices were found, and which plugins failed to load.
 */
using System;
using System.Collections.Generic;

namespace FTSUserInterface
{
  public class DeviceInitializationEventArgs : EventArgs
  {
    public DeviceInitializationEventArgs(bool automatic, int numberOfSpectrumDevicesFound, int numberOfSingleValueDevicesFound)
    {
      AutomaticCheck = automatic;
      NumberOfSpectrumDevices = numberOfSpectrumDevicesFound;
      NumberOfSingleValueDevices = numberOfSingleValueDevicesFound;
      // Defaults to an empty list so handlers can enumerate failures without a null check; the
      // other constructor stores whatever sequence it is given.
      PluginLoadFailures = new List<string>();
    }

    public DeviceInitializationEventArgs(bool automatic, int numberOfSpectrumDevicesFound, int numberOfSingleValueDevicesFound, IEnumerable<string> pluginLoadFailures)
    {
      AutomaticCheck = automatic;
      NumberOfSpectrumDevices = numberOfSpectrumDevicesFound;
      NumberOfSingleValueDevices = numberOfSingleValueDevicesFound;
      PluginLoadFailures = pluginLoadFailures;
    }

    public bool AutomaticCheck { get; private set; }
    public int NumberOfSpectrumDevices { get; private set; }
    public int NumberOfSingleValueDevices { get; private set; }
    public IEnumerable<string> PluginLoadFailures { get; private set; }
  }
}
