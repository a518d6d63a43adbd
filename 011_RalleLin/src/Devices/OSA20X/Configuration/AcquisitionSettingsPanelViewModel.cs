/*
 * Keeps an acquisition settings panel in step with one channel of an OSA device. The
 * StoreValueToDialog_ methods copy the acquisition interval, resolution, sensitivity, detector
 * temperature mode and gain from the device into bindable properties. The constructor subscribes
 * to the channel's gain event and the device's mode event. The handlers filter by device serial
 * and send the matching refresh through UpdateGUI, which runs it directly on the UI thread or
 * queues it on ThreadDispatcher. The gain list is rebuilt only when the allowed levels change, and
 * _populatedGainLevels remembers the levels it was built from.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using RalleLin.Devices.Configuration;
using RalleLin.Threading;
using RalleLin.UserInterface;
using RalleLin.Formatting;

namespace RalleLin.Devices.OSA20X.Configuration
{
    /// <summary>
    /// Device and channel are fixed at construction. The channel index must be valid in
    /// OSAChannels, because it is used both for the gain subscription and for every gain refresh.
    /// </summary>
    internal class AcquisitionSettingsPanelViewModel : IOSASettingsPanel
    {
        private OSA _device;
        private UInt16 _channelIndex;

        /// <summary>
        /// A position in AvailableGainLevels, not a device gain index: position 0 is Automatic and
        /// position k+1 is the k-th allowed level.
        /// </summary>
        private int _currentGainIndex;
        private string _CurrentGainLevelDescription;
        /// <summary>
        /// Copy of the allowed levels that the current AvailableGainLevels list was built from;
        /// null until PopulateGainSelector first runs.
        /// </summary>
        private List<double> _populatedGainLevels;


        public AcquisitionSettingsPanelViewModel(OSA device, UInt16 channelIndex)
        {
            // A null device is rejected at once, since the next lines dereference it to subscribe
            // to its events.
            if (device == null)
            {
                throw new ArgumentNullException("device", "Cannot setup the properties of a null device.");
            }

            _device = device;
            _channelIndex = channelIndex;
            // Gain changes on this one channel trigger a gain refresh; mode changes anywhere on
            // the device are filtered later in OnModeChange.
            _device.OSAChannels[_channelIndex].OnChangeGainLevel += new EventHandler(OnChangeGainLevel);

            _device.ModeChanged += new EventHandler<DeviceModeChangeEventArgs>(OnModeChange);

            // The three selectors start disabled and collapsed, as set by the DeviceModeSelector
            // constructor.
            ResolutionMode = new DeviceModeSelector("ResolutionMode");
            SensitivityMode = new DeviceModeSelector("SensitivityMode");
            DetectorTemperatureMode = new DeviceModeSelector("DetectorTemperatureMode");
        }

        /// <summary>
        /// UpdateGUI queues refreshes that arrive off the UI thread on this dispatcher; while it is
        /// null, such refreshes fail inside the try and are only logged.
        /// </summary>
        public Dispatcher ThreadDispatcher { get; set; }

        public Boolean ReadOnly { get; set; }

        public void ReadValuesFromDialog() { }
        /// <summary>
        /// Refreshes every value from the device in a fixed order; the event handlers refresh
        /// single steps of this sequence through UpdateGUI.
        /// </summary>
        public void StoreValuesToDialog()
        {
            StoreValueToDialog_AcquisitionInterval();
            StoreValueToDialog_ResolutionMode();
            StoreValueToDialog_SensitivityMode();
            StoreValueToDialog_DetectorTemperatureMode();
            StoreValueToDialog_Gain();
        }

        public int AcquisitionInterval { get; set; }

        /// <summary>
        /// Set by StoreValueToDialog_AcquisitionInterval when the interval is 10000 or more.
        /// </summary>
        public bool SlowUpdateWarningVisible { get; set; }

        public IEnumerable<ComboBoxValueItem<int>> AvailableGainLevels { get; private set; }
        public int SelectedGainIndex
        {
            get => _currentGainIndex;

            set
            {
                if (_currentGainIndex != value)
                {
                    _currentGainIndex = value;
                }
            }
        }

        public bool ShowCurrentGainLevelDescription { get; set; }

        public string CurrentGainLevelDescription
        {
            get => _CurrentGainLevelDescription;

            set
            {
                if (value != _CurrentGainLevelDescription)
                {
                    _CurrentGainLevelDescription = value;
                }
            }
        }

        public DeviceModeSelector ResolutionMode { get; private set; }
        public DeviceModeSelector SensitivityMode { get; private set; }
        public DeviceModeSelector DetectorTemperatureMode { get; private set; }

        private void OnChangeGainLevel(Object sender, EventArgs e)
        {
            UpdateGUI(StoreValueToDialog_Gain);
        }
        /// <summary>
        /// Ignores null args, events without a device and events from a device with another serial.
        /// Only the ResolutionMode and SensitivityMode names are acted on; any other name ends here
        /// with no refresh.
        /// </summary>
        private void OnModeChange(Object sender, DeviceModeChangeEventArgs args)
        {
            if (args == null || args.Device == null || !_device.GetSerial().Equals(args.Device.GetSerial()))
            {
                return;
            }

            if (args.NameOfDeviceModeChanged.Equals("ResolutionMode"))
            {
                OnChangeResolutionMode(sender);
            }
            else if (args.NameOfDeviceModeChanged.Equals("SensitivityMode"))
            {
                OnChangeSensitivityMode(sender);
            }
        }

        private void OnChangeResolutionMode(Object sender)
        {
            // The sender is checked by serial again, so an event whose sender is not an IDevice,
            // or is a different device, is dropped even when args named this device.
            IDevice deviceInSender = sender as IDevice;
            if (deviceInSender == null || !_device.GetSerial().Equals(deviceInSender.GetSerial()))
            {
                return;
            }

            UpdateGUI(StoreValueToDialog_ResolutionMode);
        }

        private void OnChangeSensitivityMode(Object sender)
        {
            IDevice deviceInSender = sender as IDevice;
            if (deviceInSender == null || !_device.GetSerial().Equals(deviceInSender.GetSerial()))
            {
                return;
            }

            // Two separate calls: off the UI thread both are queued on the dispatcher in this
            // order, so the sensitivity selector is updated before the gain list.
            UpdateGUI(StoreValueToDialog_SensitivityMode);
            UpdateGUI(StoreValueToDialog_Gain);
        }

        private void UpdateGUI(Action methodToCall)
        {
            // On the UI thread the refresh runs synchronously. Otherwise BeginInvoke queues it and
            // returns, so exceptions thrown inside methodToCall are not caught here; only failures
            // of the queuing call itself are, such as a null ThreadDispatcher.
            if (ThreadUtils.IsUiThread == false)
            {
                try
                {
                    ThreadDispatcher.BeginInvoke(methodToCall);
                }
                catch (Exception e)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Warning, "Exception happened whil updating the acquisition settings panel: " + e.ToString());
                }
            }
            else
            {
                methodToCall();
            }
        }


        /// <summary>
        /// Maps a device gain index (a position in availableGainLevels) to the position of the same
        /// level in allowedGainLevels, matching values within 0.1. Example: available [1, 2, 5, 10]
        /// with gainIndex 2 gives target 5, and allowed [2, 5, 10] matches at 1. Returns -1 when no
        /// allowed level is that close; gainIndex must be in range for availableGainLevels.
        /// </summary>
        private static int ConvertGainLevelIndexToAllowedGainLevelIndex(int gainIndex, IReadOnlyList<double> allowedGainLevels, IReadOnlyList<double> availableGainLevels)
        {
            double target = availableGainLevels[gainIndex];
            int numberOfPossibleLevels = allowedGainLevels.Count;
            for (int i = 0; i < numberOfPossibleLevels; i++)
            {
                if (Math.Abs(allowedGainLevels[i] - target) < 0.1)
                {
                    return i;
                }
            }
            return -1;
        }

        private void StoreValueToDialog_AcquisitionInterval()
        {
            AcquisitionInterval = _device.AcquisitionInterval;
            // The warning shows from 10000 upward; 9999 leaves it hidden.
            SlowUpdateWarningVisible = (AcquisitionInterval >= 10000);            
        }

        private void StoreValueToDialog_ResolutionMode()
        {
            int currentIndex = _device.ResolutionMode.CurrentValue();
            // Clamps the device value to the last available mode: with two modes, a device value
            // of 3 selects 1. Values below zero pass through unchanged.
            ResolutionMode.SelectedValue = Math.Min(currentIndex, ResolutionMode.AvailableModes.Count() - 1);
        }

        private void StoreValueToDialog_SensitivityMode()
        {
            // Low and MediumLow are swapped between the device value and the selector value.
            // MediumHigh and High map to themselves, and any other device value selects the Low
            // entry.
            switch (_device.SensitivityMode.CurrentValue())
            {
                case (int)OSA20XSensitivityModeValue.Low:
                    this.SensitivityMode.SelectedValue = (int)OSA20XSensitivityModeValue.MediumLow;
                    break;

                case (int)OSA20XSensitivityModeValue.MediumLow:
                    this.SensitivityMode.SelectedValue = (int)OSA20XSensitivityModeValue.Low;
                    break;

                case (int)OSA20XSensitivityModeValue.MediumHigh:
                    this.SensitivityMode.SelectedValue = (int)OSA20XSensitivityModeValue.MediumHigh;
                    break;

                case (int)OSA20XSensitivityModeValue.High:
                    this.SensitivityMode.SelectedValue = (int)OSA20XSensitivityModeValue.High;
                    break;

                default:
                    this.SensitivityMode.SelectedValue = (int)OSA20XSensitivityModeValue.Low;
                    break;
            }
        }

        private void StoreValueToDialog_DetectorTemperatureMode()
        {
            // The enabled flag is copied on every refresh, but the selection is only updated while
            // the device mode is enabled, so a disabled selector keeps its last value.
            this.DetectorTemperatureMode.Enabled = _device.DetectorTemperatureMode.Enabled;

            if (_device.DetectorTemperatureMode.Enabled)
            {
                int currentIndex = _device.DetectorTemperatureMode.CurrentValue();
                this.DetectorTemperatureMode.SelectedValue = Math.Min(currentIndex, this.DetectorTemperatureMode.AvailableModes.Count() - 1);
            }
        }

        private void StoreValueToDialog_Gain()
        {
            if (_device == null)
            {
                return;
            }

            // Allowed levels fill the combo box; available levels are indexed by CurrentGain and
            // supply the current-level label.
            ChannelGainOSA20X gain = _device.OSAChannels[_channelIndex].Gain as ChannelGainOSA20X;
            IReadOnlyList<double> allowedGainLevels = gain.LoadAllowedGainLevels();
            IReadOnlyList<double> availableGainLevels = gain.LoadAvailableGainLevels();

            // With no allowed levels, the selector falls back to Automatic alone and the
            // current-level label is left as it was.
            if (allowedGainLevels == null || allowedGainLevels.Count == 0)
            {
                UpdateGainSelector_InvalidGainSettings();
                return;
            }

            int currentGainIndex = gain.CurrentGain;
            // The label shows the device's actual level, also while gain is automatic.
            UpdateGainLevelLabel(availableGainLevels[currentGainIndex]);

            // The list holds "Automatic" plus one entry per allowed level, so it is only rebuilt
            // when the allowed levels change. The selection is refreshed every time.
            if (AvailableGainLevels == null || AvailableGainLevels.Count() != 1 + allowedGainLevels.Count
                || _populatedGainLevels == null || !_populatedGainLevels.SequenceEqual(allowedGainLevels))
            {
                PopulateGainSelector(allowedGainLevels);
            }

            if (gain.Automatic)
            {
                // Position 0 is the Automatic entry.
                this.SelectedGainIndex = 0;
            }
            else
            {
                // Example: a match at allowed position 1 selects combo position 2, because
                // Automatic occupies position 0; an unmatched level falls back to position 0.
                int accessibleGainLevelIndex = ConvertGainLevelIndexToAllowedGainLevelIndex(currentGainIndex, allowedGainLevels, availableGainLevels);
                if (accessibleGainLevelIndex >= 0)
                {
                    this.SelectedGainIndex = accessibleGainLevelIndex + 1;
                }
                else
                {
                    this.SelectedGainIndex = 0;
                }
            }
        }

        private void UpdateGainSelector_InvalidGainSettings()
        {
            // Leaves _populatedGainLevels untouched. This one-entry list can never pass the 1 + n
            // count check for n of at least 1 allowed level, so the next valid refresh rebuilds
            // the list.
            AvailableGainLevels = new ComboBoxValueItem<int>[1] { new ComboBoxValueItem<int>(-1, "Automatic") };
            SelectedGainIndex = 0;
        }

        private void UpdateGainLevelLabel(double currentGainLevel)
        {
            ShowCurrentGainLevelDescription = true;
            CurrentGainLevelDescription = "Current Level is " + NumberFormat.FormatGainLevel(currentGainLevel);
        }

        /// <summary>
        /// Item values are -1 for Automatic and 0..n-1 for the allowed levels, so each item's value
        /// is one less than its position. Example: allowed [2, 5] gives items with values -1, 0 and
        /// 1.
        /// </summary>
        private void PopulateGainSelector(IReadOnlyList<double> allowedGainLevels)
        {
            List<ComboBoxValueItem<int>> gainOptions = new List<ComboBoxValueItem<int>>();
            gainOptions.Add(new ComboBoxValueItem<int>(-1, "Automatic"));

            int gainIndex = 0;
            foreach (double g in allowedGainLevels)
            {
                gainOptions.Add(new ComboBoxValueItem<int>(gainIndex++, NumberFormat.FormatGainLevel(g)));
            }

            AvailableGainLevels = gainOptions;
            // ToList keeps a separate list, so later comparisons in StoreValueToDialog_Gain do not
            // depend on the caller's list instance.
            _populatedGainLevels = allowedGainLevels.ToList();
        }
    }

    /// <summary>
    /// Holds the state of one mode combo box. Every change raises PropertyChanged with the name
    /// of the property that changed.
    /// </summary>
    internal class DeviceModeSelector : INotifyPropertyChanged
    {
        /// <summary>
        /// Initialised with an empty handler so the setters can raise the event without a null
        /// check, even when nothing has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (object s, PropertyChangedEventArgs e) => { };

        public DeviceModeSelector(string name)
        {
            // A new selector starts disabled and collapsed, with SelectedValue 0 and no mode list.
            _name = name;
            _enabled = false;
            _visible = Visibility.Collapsed;
        }


        public IEnumerable<ComboBoxValueItem<int>> AvailableModes
        {
            get => _modeList;

            set
            {
                _modeList = value;
                // Unlike the other setters, this one raises the event on every assignment, even
                // when the same list is assigned again.
                PropertyChanged(this, new PropertyChangedEventArgs("AvailableModes"));
            }
        }


        public int SelectedValue
        {
            get => _selectedValue;

            set
            {
                if (_selectedValue != value)
                {
                    _selectedValue = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedValue"));
                }
            }
        }


        public bool Enabled
        {
            get => _enabled;

            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("Enabled"));
                }
            }
        }

        public Visibility Visible
        {
            get => _visible;

            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    PropertyChanged(this, new PropertyChangedEventArgs("Visible"));
                }
            }
        }


        private IEnumerable<ComboBoxValueItem<int>> _modeList;
        private int _selectedValue;
        private bool _enabled;
        private Visibility _visible;
        private string _name;
    }
}
