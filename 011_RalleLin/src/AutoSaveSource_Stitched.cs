/*
 * Forwards stitched spectra from an acquiring device to autosave subscribers. Each constructor
 * checks that the device can acquire spectra and subscribes to its OnRetrievedSpectrum. The
 * handler raises OnSpectrumUpdated with the device's latest spectrum and tells the power-down
 * helper that the device is in use. Once no one listens, the next relevant event unhooks the
 * handler.
 */
using System;
using RalleLin.Devices;
using RalleLin.Data;
using RalleLin.FileIO;
namespace RalleLin {

  public class AutoSaveSource_Stitched : IAutoSaveSource, IEquatable<AutoSaveSource_Stitched> {
    public ushort channel { get; set; } // the source channel
    public ISpectrumDevice device { get; set; }
    public event EventHandler<SpectrumUpdateEventArgs> OnSpectrumUpdated;
    private AutoPowerDownDeviceDataListener helper;

    #region Constructors
    public AutoSaveSource_Stitched(IMultipleChannelSpectrumDevice dev, ushort channelIndex) {
      device = dev;
      channel = channelIndex;
      helper = new AutoPowerDownDeviceDataListener();
      // The type check runs after the fields are set, but still before any event subscription is
      // made.
      if (!(dev is IMultipleChannelSpectrumAcquiringDevice))
        throw new ArgumentException("The provided device cannot acquire spectra, cannot autosave spectra from this device.");

      (device as IMultipleChannelSpectrumAcquiringDevice).OnRetrievedSpectrum += new EventHandler<NewMeasurementEventArgs>(OnSpectrumRetrieved);
    }

    /// <summary>
    /// Channel stays 0 here; the single-channel path of the handler never reads it.
    /// </summary>
    public AutoSaveSource_Stitched(ISingleChannelSpectrumDevice dev) {
      device = dev;
      helper = new AutoPowerDownDeviceDataListener();
      if (!(dev is ISingleChannelSpectrumAcquiringDevice))
        throw new ArgumentException("The provided device cannot acquire spectra, cannot autosave spectra from this device.");

      (device as ISingleChannelSpectrumAcquiringDevice).OnRetrievedSpectrum += new EventHandler<NewMeasurementEventArgs>(OnSpectrumRetrieved);
    }
    #endregion
    
    #region Overrides
    public override bool Equals(object obj) {
      AutoSaveSource_Stitched aSrc = obj as AutoSaveSource_Stitched;
      if (obj == null || aSrc == null) return false;
      return Equals(aSrc);
    }

    public bool Equals(AutoSaveSource_Stitched other) {
      return ((channel == other.channel) && (device == other.device));
    }

    /// <summary>
    /// Only the device serial is hashed, so sources on different channels of one device share a
    /// hash and Equals separates them by channel.
    /// </summary>
    public override int GetHashCode() {
      return (device.GetSerial().GetHashCode());
    }
    #endregion

    #region Spectrum event handler
    // takes the retrieved entire spectrum from the device
    private void OnSpectrumRetrieved(object source, NewMeasurementEventArgs args) {
      IMultipleChannelSpectrumAcquiringDevice sender = source as IMultipleChannelSpectrumAcquiringDevice;
      if (sender != null && isIncomingSpectrumRelatedToSource(args.ChannelIndex, sender)) {
        if (OnSpectrumUpdated != null) {
          OnSpectrumUpdated(this, new SpectrumUpdateEventArgs(sender.LastStitchedSpectrum));
          helper.NotifyAutoPowerDownDeviceOfDataUse(device, true);
        } else {
          // Removing a freshly created delegate works because delegates compare equal by target
          // and method.
          sender.OnRetrievedSpectrum -= new EventHandler<NewMeasurementEventArgs>(OnSpectrumRetrieved);
        }
      }

      // This path checks neither the sender's identity nor the channel index, so any
      // single-channel device raising this handler is forwarded.
      ISingleChannelSpectrumAcquiringDevice snIn = source as ISingleChannelSpectrumAcquiringDevice;
      if (snIn != null) {
        if (OnSpectrumUpdated != null) {
          OnSpectrumUpdated(this, new SpectrumUpdateEventArgs(snIn.LastSpectrum));
          helper.NotifyAutoPowerDownDeviceOfDataUse(device, true);
        } else {
          snIn.OnRetrievedSpectrum -= new EventHandler<NewMeasurementEventArgs>(OnSpectrumRetrieved);
        }
      }

    }
    // A general function that check if the incoming spectrum event is related to an instance of this class.
    private bool isIncomingSpectrumRelatedToSource(ushort incomingChannel, IMultipleChannelSpectrumAcquiringDevice incomingDevice) {
      // Only indices at or above the device's channel count pass: with 2 channels, index 2 is
      // accepted while 0 and 1 are rejected. The stored channel value is not compared.
      if ((incomingDevice != device) || (incomingChannel < this.device.NumberOfChannels))
        return false;
      return true;
    }
    #endregion
  }
}
