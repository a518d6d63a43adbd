using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using RalleLin.Devices.Configuration;
using RalleLin.Formatting;
using RalleLin.UserInterface;
using RalleLin.Threading;

namespace RalleLin.Devices.OSA30X.Configuration
{
    /// <summary>
    /// Implements the View Model aspect of the Model-View-ViewModel architecture for the
    /// AcquisitionSettingsPanel.
    /// </summary>
    internal class AcquisitionSettingsPanelViewModel : IOSASettingsPanel
    {
        /// <summary>
        /// A reference to the instrument.
        /// </summary>
        OSA _device;

        /// <summary>
        /// The channel index of the channel this panel works with.
        /// </summary>
        ushort _channelIndex;

        /// <summary>
        /// The currently selected item for the manual gain. This is bound to a combobox.
        /// </summary>
        private int _currentGainIndex;
        private string _CurrentGainLevelDescription;
        private List<double> _populatedGainLevels;

        /// <summary>
        /// Builds a reference to an OSA30X, so the panel's behavior depends on all parameters.
        /// </summary>
        /// <param name="device">A reference to the device which this panel controls.</param>
        public AcquisitionSettingsPanelViewModel(OSA device, ushort channelIndex)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device", "Cannot setup the properties of a null device.");
            }
            
            _device = device;
            _channelIndex = channelIndex;

            // The handlers are subscribed here and never removed, so the device keeps this view
            // model alive for as long as the device lives.
            _device.OSAChannels[_channelIndex].OnChangeGainLevel += OnChangeGainLevel;
            _device.ModeChanged += OnModeChange;

            ResolutionMode = new DeviceModeSelector(nameof(ResolutionMode));
            SensitivityMode = new DeviceModeSelector(nameof(SensitivityMode));
            DetectorTemperatureMode = new DeviceModeSelector(nameof(DetectorTemperatureMode));
        }

        /// <summary>
        /// Indicates if the dialog should be read only (no edit possible).
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Stores all data from the controls in the settings tabs to the settings object.
        /// </summary>
        public void ReadValuesFromDialog()
        {
            // Currently this dialog doesn't have any editable data
        }

        /// <summary>
        /// Loads information about current instrument state from the settings object to the controls
        /// in this object.
        /// </summary>
        public void StoreValuesToDialog()
        {
            // The gain step runs last and reads the device's current gain state.
            StoreValueToDialog_AcquisitionInterval();
            StoreValueToDialog_ResolutionMode();
            StoreValueToDialog_SensitivityMode();
            StoreValueToDialog_DetectorTemperatureMode();
            StoreValueToDialog_Gain();
        }

        /// <summary>
        /// The dispatcher which is used to issue commands in the UI thread.
        /// </summary>
        public Dispatcher ThreadDispatcher { get; set; }

        /// <summary>
        /// The acquisition interval of the instrument.
        /// </summary>
        public int AcquisitionInterval { get; set; }

        /// <summary>
        /// Shows the warning symbol if the slow update warning should be visible.
        /// </summary>
        public bool SlowUpdateWarningVisible { get; set; }

        /// <summary>
        /// The available gain levels of the instrument.
        /// </summary>
        public IEnumerable<ComboBoxValueItem<int>> AvailableGainLevels { get; private set; }

        /// <summary>
        /// The gain level that's currently selected in the dialog.
        /// </summary>
        public int SelectedGainIndex
        {
            get
            {
                return _currentGainIndex;
            }
            set
            {
                if (_currentGainIndex != value)
                {
                    _currentGainIndex = value;
                }
            }
        }

        /// <summary>
        /// Indicates whether the current gain level should be displayed as a textual description.
        /// </summary>
        public bool ShowCurrentGainLevelDescription { get; set; }

        /// <summary>
        /// A textual description of the current gain level.
        /// </summary>
        public string CurrentGainLevelDescription
        {
            get { return _CurrentGainLevelDescription; }
            set
            {
                if (value != _CurrentGainLevelDescription)
                {
                    _CurrentGainLevelDescription = value;
                }
            }
        }

        /// <summary>
        /// The resolution modes that are available on this OSA.
        /// </summary>
        public DeviceModeSelector ResolutionMode { get; private set; }

        /// <summary>
        /// The sensitivity modes that are available on this OSA.
        /// </summary>
        public DeviceModeSelector SensitivityMode { get; private set; }

        /// <summary>
        /// The temperature modes that are available on this OSA.
        /// </summary>
        public DeviceModeSelector DetectorTemperatureMode { get; private set; }

        /// <summary>
        /// Reacts to a possible change of the gain level detected via an event of the Gain object.
        /// </summary>
        /// <remarks>Only the gain level was made observable from the outside, not the enabled state
        /// for example.</remarks>
        /// <param name="sender">The object which may have send this event.</param>
        /// <param name="e">A structure carrying event parameters.</param>
        private void OnChangeGainLevel(object sender, EventArgs e)
        {
            UpdateGUI(StoreValueToDialog_Gain);
        }

        /// <summary>
        /// Reacts to a possible change of the mode as indicated by an "BaseDevice" of an OSA.
        /// </summary>
        /// <remarks>This function no longer accepts the Sensitivity or the Resolution mode property
        /// in the event handler, because this breaks the whole concept.</remarks>
        /// <param name="sender">The object which may have send this event.</param>
        /// <param name="args">The event arguments describing the changed mode.</param>
        private void OnModeChange(object sender, DeviceModeChangeEventArgs args)
        {
            // The mode event is shared by all devices, so events from other serial numbers are
            // ignored. A null argument or a null device is dropped quietly.
            if (args == null || args.Device == null || !_device.GetSerial().Equals(args.Device.GetSerial()))
            {
                return;
            }
            // Only resolution and sensitivity changes are handled here; any other mode name is
            // ignored.
            if (args.NameOfDeviceModeChanged == nameof(_device.ResolutionMode))
            {
                OnChangeResolutionMode(sender);
                return;
            }
            else if (args.NameOfDeviceModeChanged == nameof(_device.SensitivityMode))
            {
                OnChangeSensitivityMode(sender);
                return;
            }
        }

        /// <summary>
        /// Indirectly reacts to a change of the resolution mode as indicated by an "BaseDevice" of an
        /// OSA30X.
        /// </summary>
        /// <param name="sender">The device which is interested in multiple different settings.</param>
        private void OnChangeResolutionMode(object sender)
        {
            IDevice device = sender as IDevice;
            if (device == null || !_device.GetSerial().Equals(device.GetSerial()))
            {
                return;
            }
            UpdateGUI(StoreValueToDialog_ResolutionMode);
        }

        /// <summary>
        /// Indirectly reacts to a change of the sensitivity mode as indicated by an "BaseDevice" of an
        /// OSA30X.
        /// </summary>
        /// <param name="sender">The device which is interested in multiple different settings.</param>
        private void OnChangeSensitivityMode(object sender)
        {
            IDevice device = sender as IDevice;
            if (device == null || !_device.GetSerial().Equals(device.GetSerial()))
            {
                return;
            }

            UpdateGUI(StoreValueToDialog_SensitivityMode);
            // Gain is refreshed as well, because a sensitivity change can change the allowed gain
            // levels.
            UpdateGUI(StoreValueToDialog_Gain);
        }

        /// <summary>
        /// Updates values in the GUI in the correct thread.
        /// </summary>
        /// <param name="methodToCall">The function to call in the GUI thread.</param>
        private void UpdateGUI(Action methodToCall)
        {
            // From a worker thread the update is queued asynchronously, so it runs after this
            // method returns. On the UI thread it runs at once.
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    // If ThreadDispatcher has not been set, the exception is caught and logged,
                    // and that update is lost.
                    this.ThreadDispatcher.BeginInvoke(methodToCall);
                }
                catch (Exception ex)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Warning, "Exception happened while updating the acquisition settings panel: " + ex.ToString());
                }
            }
            else
            {
                methodToCall.Invoke();
            }
        }

        /// <summary>
        /// This maps an index into the full list of gain levels to the position of the same level
        /// in the allowed subset, or -1 if it is absent. For example, available [1, 10, 100] with
        /// allowed [10, 100] maps index 2 to 1.
        /// </summary>
        private static int ConvertGainLevelIndexToAllowedGainLevelIndex(int gainIndex, IReadOnlyList<double> allowedGainLevels, IReadOnlyList<double> availableGainLevels)
        {
            // Get the gain level that's currently selected by looking up the index.
            double gainLevel = availableGainLevels[gainIndex];

            // Then iterate forward to find the element that corresponds to it in the smaller subset of
            // allowed levels.
            int numberOfLevels = allowedGainLevels.Count;
            for (int i = 0; i < numberOfLevels; i++)
            {
                // Levels are compared within 0.1 rather than exactly, to tolerate floating-point
                // differences.
                if (Math.Abs(allowedGainLevels[i] - gainLevel) < 0.1)
                {
                    return i;
                }
            }

            return -1;
        }

        private void StoreValueToDialog_AcquisitionInterval()
        {
            AcquisitionInterval = _device.AcquisitionInterval;
            // Intervals of 10000 or more trigger the slow-update warning.
            SlowUpdateWarningVisible = AcquisitionInterval >= 10000;
        }

        private void StoreValueToDialog_ResolutionMode()
        {
            int val = _device.ResolutionMode.CurrentValue();
            // The value is clamped to the last list position, which assumes that mode values equal
            // list positions. Sensitivity codes such as 12 are clamped to the last entry. An empty
            // or unset list throws.
            ResolutionMode.SelectedValue = Math.Min(val, ResolutionMode.AvailableModes.Count() - 1);
        }

        private void StoreValueToDialog_SensitivityMode()
        {
            int val = _device.SensitivityMode.CurrentValue();
            SensitivityMode.SelectedValue = Math.Min(val, SensitivityMode.AvailableModes.Count() - 1);
        }

        private void StoreValueToDialog_DetectorTemperatureMode()
        {
            // When the mode is disabled, the selection keeps its earlier value.
            DetectorTemperatureMode.Enabled = _device.DetectorTemperatureMode.Enabled;

            if (_device.DetectorTemperatureMode.Enabled)
            {
                DetectorTemperatureMode.SelectedValue = Math.Min(_device.DetectorTemperatureMode.CurrentValue(), DetectorTemperatureMode.AvailableModes.Count() - 1);
            }
        }

        private void StoreValueToDialog_Gain()
        {
            if (_device == null)
            {
                return;
            }

            // The cast yields null if the channel gain is another type, and the next line then
            // throws.
            ChannelGainOSA30X internalGain = _device.OSAChannels[_channelIndex].Gain as ChannelGainOSA30X;
            IReadOnlyList<double> allowedGainLevels = internalGain.LoadAllowedGainLevels();
            IReadOnlyList<double> availableGainLevels = internalGain.LoadAvailableGainLevels();

            // With no allowed levels, only an "Automatic" entry is shown.
            if ((allowedGainLevels == null) || (allowedGainLevels.Count == 0))
            {
                UpdateGainSelector_InvalidGainSettings();
                return;
            }

            int currentGainIndex = internalGain.CurrentGain;
            // The label uses the full level list, because CurrentGain indexes that list and not
            // the allowed subset.
            UpdateGainLevelLabel(availableGainLevels[currentGainIndex]);

            // Don't re-populate the list of gain levels unless it really has changed.
            if ((AvailableGainLevels == null) || (AvailableGainLevels.Count() != (allowedGainLevels.Count + 1))
                || (_populatedGainLevels == null) || !_populatedGainLevels.SequenceEqual(allowedGainLevels))
            {
                PopulateGainSelector(allowedGainLevels);
            }

            if (internalGain.Automatic)
            {
                SelectedGainIndex = 0;
            }
            else
            {
                int fixedIndex = ConvertGainLevelIndexToAllowedGainLevelIndex(currentGainIndex, allowedGainLevels, availableGainLevels);
                if (fixedIndex >= 0)
                {
                    SelectedGainIndex = fixedIndex + 1;  // account for the 'Auto'/'Manual' prefix element
                }
                else
                {
                    // A manual level outside the allowed subset falls back to showing Automatic.
                    SelectedGainIndex = 0;
                }
            }
        }

        private void UpdateGainSelector_InvalidGainSettings()
        {
            // This keeps the selector's shape consistent: index 0 is always "Automatic", with
            // value -1.
            AvailableGainLevels = new[]
            {
                new ComboBoxValueItem<int>(-1, "Automatic"),
            };
            SelectedGainIndex = 0;
        }

        private void UpdateGainLevelLabel(double currentGainLevel)
        {
            ShowCurrentGainLevelDescription = true;
            CurrentGainLevelDescription = "Current Level is " + NumberFormat.FormatGainLevel(currentGainLevel);
        }

        private void PopulateGainSelector(IReadOnlyList<double> allowedGainLevels)
        {
            List<ComboBoxValueItem<int>> comboBoxLevels = new List<ComboBoxValueItem<int>>();

            // Add the special 'Auto' item for using automatic gain control.
            comboBoxLevels.Add(new ComboBoxValueItem<int>(-1, "Automatic"));

            int index = 0;
            foreach (double gainLevel in allowedGainLevels)
            {
                // Item values are positions in the allowed subset, offset by one from their
                // combobox index because of the Automatic entry.
                comboBoxLevels.Add(new ComboBoxValueItem<int>(index++, NumberFormat.FormatGainLevel(gainLevel)));
            }

            AvailableGainLevels = comboBoxLevels;
            _populatedGainLevels = allowedGainLevels.ToList();
        }
    }
}
