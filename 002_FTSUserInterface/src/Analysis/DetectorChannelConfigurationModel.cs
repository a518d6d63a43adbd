using FTSUserInterface.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// An instance of this class models the configuration of one detector channel in the UI, i.e its identifier, the current offset value and the current value of its gain
    /// </summary>
    public class DetectorChannelConfigurationModel : NotifyPropertyChangeBase
    {
        /// <summary>
        /// The index in the collection of detectors channels that this object models.
        /// </summary>
        public int ChannelIndex { get; set; }

        /// <summary>
        /// The detector identifier of current detector channel
        /// </summary>
        public string DetectorIdentifier { get; set; }

        /// <summary>
        /// Value to indicate the signal state of the current detector:
        /// "High" means with strong signal that might cause distortions
        /// "Clipped" means above maximum value that will cause overflows and distortions, "Low" means the signal is too low in order to obtain a stable value
        /// </summary>
        public string DetectorSignalValue { get; set; }

        /// <summary>
        /// Value (absolute of relative) of current detector signal position. For detectors without relative signal position, this value is not used.
        /// </summary>
        public string DetectorSignalPosition { get; set; }

        /// <summary>
        /// This property controls if the UI should show signal position. It's a display choice, not a detector model characteristics.
        /// The reason this is here is that the model knows both the identifier and the detector signal value. 
        /// </summary>
        public bool ShowDetectorSignalPosition { get; set;  }

        /// <summary>
        /// The contrast of the (possibly filtered) interferogram. Expressed as a ratio in percent.
        /// </summary>
        public string InterferogramContrast { get; set; }

        /// <summary>
        /// The input gain levels this detector supports.
        /// </summary>
        public List<int> AvailableGainLevels { get; set; }

        /// <summary>
        /// Should the UI control for this detector channels' input gain be in "Auto" mode
        /// </summary>
        public bool AutoGain { get; set; }

        /// <summary>
        /// True if there has been a Gain parameter operation in this detector channel that has changed the value of AutoGain.
        /// This property is true during one call of NotifyPropertyChanged() in the AnalysisControl after which it is resetted to false.
        /// The current value of AutoGain then configures the Analysis UI
        /// </summary>
        public bool AutoGainHasChanged { get; set; }

        /// <summary>
        /// The last index in the gain array that represents the setting on the detector channel inside the OSA. This could be what the OSA calculated itself,
        /// but users might manually read the value from the registry or a log and enter the value to the text box.
        /// Therefore, this value can be set and retrieved in both auto and manual mode.
        /// </summary>
        public int LastGainIndex { get; set; }

        /// <summary>
        /// Index in the gain array that represents the setting on the UI combo box that will be used for the next
        /// measurement (if the combo box is relevant, i.e. when AutoGain == false).
        /// Always equal to LastGainIndex in auto mode. In manual mode, the user uses this control to select the
        /// next gain level.
        /// </summary>
        public int SelectedGainIndex { get; set; }

        /// <summary>
        /// Last offset value measured by the system for this detector channel. This value represents the value the system
        /// have read from the detector channel (i.e. independent of what the user chose in the combo box before the last measurement
        /// was made)
        /// </summary>
        public int? LastSignalOffset { get; set; }

        /// <summary>
        /// Gets or sets the current value of the offset in this detector channel. The UI client
        /// uses this property when binding to the corresponding control.
        /// </summary>
        public int? SelectedSignalOffset { get; set; }

        /// <summary>
        /// true if this detector signal channel has an active signal filter.
        /// </summary>
        public bool FilterOn { get; set; }

        /// <summary>
        /// true if the signal filter option should be available
        /// </summary>
        public bool IsFilterAvailable { get; set; }

        /// <summary>
        /// True if the signal filter option should NOT be available. For easier data binding in WPF.
        /// </summary>
        public bool IsFilterNotAvailable { get { return !IsFilterAvailable; } }

        /// <summary>
        /// Text to be displayed in the UI as the channel description.
        /// </summary>
        public string ChannelDescription
        {
            get
            {
                // Null becomes an empty string so bound text never shows null.
                if (ChannelIdentifier == null)
                {
                    return "";
                }
                return ChannelIdentifier;
            }
        }

        /// <summary>
        /// The string that represents the last gain the analysis used on this channel. For easier data binding with WPF.
        /// </summary>
        public string LastGainString
        {
            get
            {
                // A negative index means no gain is known yet, so a localized placeholder is
                // shown.
                if (LastGainIndex < 0)
                {
                    return Properties.Resources.NotAvailable;
                }
                else
                {
                    return LastGainIndex.ToString();
                }
            }
        }

        /// <summary>
        /// Convenience property. True if this detector channel is in manual gain mode, false otherwise
        /// </summary>
        public bool ManualGain { get { return !AutoGain; } }

        /// <summary>
        /// Set to true if this channel has been reconfigured and that information should be used the next
        /// time we need to request a measurement from the OSA
        /// </summary>
        public bool ConfigurationHasChanged { get; set; }

        /// <summary>
        /// Since we (might) only process and send one new request each time we have received a measurement from the OSA, 
        /// this might take some time. We want to remember the newest change to settings so we know what time of measurement
        /// corresponds to the new configuration.
        /// </summary>
        public DateTime ConfigurationChangedAt { get; set; }

        /// <summary>
        /// Used to keep track of when the configuration was last changed.
        /// </summary>
        public DateTime? ResultTimeStamp { get; set; }

        /// <summary>
        /// The current detector channel identifier
        /// </summary>
        public string ChannelIdentifier { get; internal set; }

        /// <summary>
        /// A text string that the UI can bind to that will show when something is possibly wrong with the input to this
        /// detector channel. For example, the signal could be clipping.
        /// </summary>
        public string WarningText
        {
            get
            {
                // Only the exact string "Clipped" gives a warning; "High" and "Low" give none.
                if (DetectorSignalValue == "Clipped")
                {
                    return "Detector signal is clipped.";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// For easier data binding in WPF.
        /// </summary>
        /// <param name="changedSettings"></param>
        public void Bind(bool changedSettings = false)
        {
            // The timestamp is set only for real setting changes, so a plain refresh keeps the old
            // change time.
            if (changedSettings)
            {
                ConfigurationHasChanged = true;
                ConfigurationChangedAt = DateTime.Now;
            }
            // An empty property name tells WPF that every property changed, which refreshes all
            // bindings of the channel.
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Setting this to false keeps the filter on if we are on manual mode
        /// </summary>
        public bool AutoFilter { get; set; } = true;
}
}
