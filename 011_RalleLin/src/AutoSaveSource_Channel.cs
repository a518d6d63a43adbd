using System;
using RalleLin.Devices;
using RalleLin.Data;
using RalleLin.FileIO;
namespace RalleLin {
  // source of spectrum updates - (spectrum driver channel, display view of spectrum)
  public class AutoSaveSource_Channel : IAutoSaveSource, IEquatable<AutoSaveSource_Channel> {
    public ISpectrumChannel channel { get; set; }  // the source channel
    public ISpectrumDevice device { get; set; }   // device the channel originates from
    public DisplayView view { get; set; }     // the display view of interest
    public bool isSavingSource { get; set; }  // flag whether _this_ source is saving or not
    public event EventHandler<SpectrumUpdateEventArgs> OnSpectrumUpdated;
    private AutoPowerDownDeviceDataListener helper;

    #region Constructor(s)
    public AutoSaveSource_Channel(IMultipleChannelSpectrumDevice dev, ushort channelIndex, DisplayView sentView) {
      // Throws if the channel index is out of range for the device's channel list.
      channel = dev.OSAChannels[channelIndex];
      view = sentView;
      device = dev;
      helper = new AutoPowerDownDeviceDataListener();
      isSavingSource = true;
      // Spectrum and interferogram views need different device capabilities; any other view is
      // rejected.
      if (sentView == DisplayView.Spectrum) {
        if (!(dev is IMultipleChannelSpectrumAcquiringDevice))
          throw new ArgumentException("The provided device cannot acquire spectra, cannot autosave spectra from this device.");
        (device as IMultipleChannelSpectrumAcquiringDevice).OnRetrievedSpectrum += new EventHandler<NewMeasurementEventArgs>(OnSpectrumRetrieved);
      } else if (sentView == DisplayView.Interferogram) {
        if (!(dev is IMultipleChannelInterferogramAcquiringDevice))
          throw new ArgumentException("The provided channel cannot acquire interferograms, cannot autosave interferograms from this channel.");
        (dev as IMultipleChannelInterferogramAcquiringDevice).OnRetrievedInterferogram += new EventHandler<NewMeasurementEventArgs>(OnInterferogramRetrieved);
      } else throw new ArgumentException("Illegal view passed to AutoSaveSource_Channel. Cannot setup Autosave. ");
    }

    /// <summary>
    /// Single-channel devices leave channel null and support only the spectrum view.
    /// </summary>
    public AutoSaveSource_Channel(ISingleChannelSpectrumDevice dev, DisplayView sentView) {
      view = sentView;
      device = dev;
      helper = new AutoPowerDownDeviceDataListener();
      isSavingSource = true;
      if (sentView == DisplayView.Spectrum) {
        if (!(dev is ISingleChannelSpectrumAcquiringDevice))
          throw new ArgumentException("The provided device cannot acquire spectra, cannot autosave spectra from this device.");
        (device as ISingleChannelSpectrumAcquiringDevice).OnRetrievedSpectrum += new EventHandler<NewMeasurementEventArgs>(OnSpectrumRetrieved);
      }
      else
        throw new ArgumentException("Illegal view passed to AutoSaveSource_Channel. Cannot setup Autosave. ");
    }
    #endregion
    
    #region Overrides
    public override bool Equals(object obj) {
      AutoSaveSource_Channel aSrc = obj as AutoSaveSource_Channel;
      if (obj == null || aSrc == null) return false;
      return Equals(aSrc);
    }

    public bool Equals(AutoSaveSource_Channel other) {
      // Reference equality on the channel and the device plus the view; single-channel sources
      // have no channel and differ by their device only.
      return ((channel == other.channel) && (device == other.device) && (view == other.view)); 
    }

    public override int GetHashCode() {
      // Hashing takes the serial of the channel, or of the device when there is no channel.
      return ((channel != null ? channel.GetSerial() : device.GetSerial()).GetHashCode() + view.GetHashCode());
    }
    #endregion

    #region Updated spectrum event handler
    // takes the retrieved entire spectrum from the device
    private void OnSpectrumRetrieved(object source, NewMeasurementEventArgs args) {
      ISpectrumAcquiringDevice sender = source as ISpectrumAcquiringDevice;
      // The handler sees every channel of the device, so events for other channels or other
      // devices are ignored. A single-channel device has no channel and gives its own spectrum.
      if ((channel != null && args.ChannelIndex != channel.ChannelIndex) || sender != device) return;
      ISpectrumAcquiringChannel aCh = channel as ISpectrumAcquiringChannel;
      // With no subscribers left the handler unsubscribes itself from the device, and later events
      // no longer reach it.
      if (OnSpectrumUpdated != null) {
        // isSavingSource lets a source stay subscribed while saving is paused.
        if (isSavingSource) {
          OnSpectrumUpdated(this, new SpectrumUpdateEventArgs(aCh != null ? aCh.LastSpectrum : (device as ISingleChannelSpectrumAcquiringDevice).LastSpectrum));
          // Each saved spectrum reports data use to the auto power-down logic, which treats the
          // device as in use.
          helper.NotifyAutoPowerDownDeviceOfDataUse(device, true);
        }
      }
      else
        sender.OnRetrievedSpectrum -= new EventHandler<NewMeasurementEventArgs>(OnSpectrumRetrieved);
    }

    // takes the retrieved interferogram and updates data and view
    private void OnInterferogramRetrieved(object source, NewMeasurementEventArgs args) {
      IMultipleChannelInterferogramAcquiringDevice sender = source as IMultipleChannelInterferogramAcquiringDevice;
      // The interferogram channel is matched by reference through the device's channel list, not
      // by index.
      if ((sender.InterferogramAcquisitionChannels[args.ChannelIndex] != channel) || sender != device) return;
      IInterferogramAcquiringChannel aCh = channel as IInterferogramAcquiringChannel;
      if (OnSpectrumUpdated != null) { 
        if (isSavingSource) {
          OnSpectrumUpdated(this, new SpectrumUpdateEventArgs(aCh.LastInterferogram));
          helper.NotifyAutoPowerDownDeviceOfDataUse(device, true);
        }
      }
      else
        sender.OnRetrievedInterferogram -= new EventHandler<NewMeasurementEventArgs>(OnInterferogramRetrieved);
    }
    #endregion

  }
}
