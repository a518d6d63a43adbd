/*
 * Shows one row per detector channel of the active OSA device with its signal level, peak position
 * and interferogram contrast, and lets the user change gain, attenuator filter and signal offset.
 * Inititialize builds the rows from the live channel state, once the device capabilities have been
 * read into the flag properties. A new result comes in through the Result setter, and
 * UpdateResultWithChannel then merges it into the matching row through UpdateChannelInList.
 * Timestamps on each row and on the result decide whether that merge may overwrite the user's
 * pending edits. The Set methods write user choices both to the device channel and to the row, and
 * the row-update helpers format the shared _result for display.
 */
namespace FTSUserInterface.Analysis
{
    using Resources = FTSUserInterface.Properties.Resources;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows;

    using Media = System.Windows.Media;
    using SelteTia;
    using RalleLin;
    using RalleLin.Analysis;
    using RalleLin.Data;
    using RalleLin.Devices.OSA30X;
    using RalleLin.Formatting;

    using SUnit = RalleLin.Unit;

    internal sealed class DetectorSignalAnalysisViewModel : AnalysisViewModelBase
    {
        #region Private Fields

        private readonly IDeviceManager _deviceManager;
        private readonly SoftwareSettings _settings;

        /// <summary>
        /// Default significant figures for the signal percentage;
        /// UpdateDetectorSignalValueWithChannel drops to one figure below 0.5 %.
        /// </summary>
        private readonly int _numberOfSignificantFiguresInSignalValue = 2;

        private Media.Brush _background;
        private Media.Brush _foreground;

        /// <summary>
        /// Latest analysis result, set only through the Result setter; row updates read it and cope
        /// with it being null before the first result arrives.
        /// </summary>
        private DetectorSignalData _result;
        #endregion

        #region Public Properties

        public ObservableCollection<DetectorChannelConfigurationModel> ChannelConfigurations
        {
            get;
            set;
        } = new ObservableCollection<DetectorChannelConfigurationModel>();

        /// <summary>
        /// Flags filled by Inititialize from the active device's capabilities.
        /// </summary>
        public bool DoesHaveSignalOffset
        {
            get;
            private set;
        }

        public bool DoesHaveManualSignalOffset
        {
            get;
            private set;
        }

        public bool CanHaveAttenuatorFilters
        {
            get;
            private set;
        }

        public bool ShouldShowInterferogramContrast
        {
            get;
            private set;
        }

        /// <summary>
        /// Counts every OSA channel of the device, including reference channels that get no row for
        /// non-advanced users.
        /// </summary>
        public override int NumberOfAvailableChannels => this.ActiveDevice.OSAChannels.Count();

        public Media.Brush Background
        {
            get { return _background; }
            set
            {
                _background = value;
                NotifyPropertyChanged("Background");
            }
        }

        public Media.Brush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;
                NotifyPropertyChanged("Foreground");
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Settings are stored without a null check, so Inititialize and UpdateChannelInList read
        /// _settings assuming it is set.
        /// </summary>
        public DetectorSignalAnalysisViewModel(IAnalysisTitleBar titleBar, IDeviceManager deviceManager, SoftwareSettings settings) : base(titleBar, true, false)
        {
            if (deviceManager is null)
            {
                throw new ArgumentNullException(nameof(deviceManager), "The device manager passed to the detector signal view must not be null.");
            }

            _deviceManager = deviceManager;
            _settings = settings;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Fills ChannelConfigurations from the current channel state; with no active OSA device it
        /// shows a message and leaves the list empty.
        /// </summary>
        public void Inititialize()
        {
            CheckForDarkRoomMode();

            if (TitleBar != null)
            {
                TitleBar.TraceLabelVisibility = System.Windows.Visibility.Collapsed;
                TitleBar.UpdateTitle(this.Title);
            }
            DefaultAnalysisWindowPosition = ViewDefaultPosition.Floating;
            FloatingWindowPrintScreenWidth = 1000;

            if (ActiveDevice == null)
            {
                MessageBox.Show("The active device doesn't fit in the category of OSA/Redstone.");
                return;
            }

            DoesHaveSignalOffset = this.GetActiveDevice<IMultipleChannelSignalOffsetDevice>() != null;
            // Manual offset needs both a device that supports per-channel offsets and the setting
            // that disables the automatic one.
            DoesHaveManualSignalOffset = DoesHaveSignalOffset && _settings.DisableAutoOffsetEnabled;
            CanHaveAttenuatorFilters = this.GetActiveDevice<IAttenuatorMultipleChannelDevice>() != null;
            ShouldShowInterferogramContrast = (this.GetActiveDevice<OSA300Device>() != null);

            foreach (OSAChannel channel in ActiveDevice.OSAChannels)
            {
                // Reference channels get a row only for advanced users, so later lookups by
                // ChannelIndex can find no row for them.
                if (_settings.UserExperienceLevel == RalleLin.Settings.UserExperienceLevel.Advanced || !channel.IsReferenceChannel())
                {  
                    ISignalOffsetChannel offsetChannel = channel as ISignalOffsetChannel;
                    
                    // Last and selected values start equal and the change flags start false, so
                    // the row begins in step with the device. ResultTimeStamp is the time of the
                    // last acquisition, or now when there is no spectrum yet, and
                    // UpdateChannelInList ignores any result older than it.
                    DetectorChannelConfigurationModel config = new DetectorChannelConfigurationModel()
                    {
                        ChannelIndex = channel.ChannelIndex,
                        DetectorSignalValue = Resources.NoData,
                        DetectorSignalPosition = string.Empty,
                        InterferogramContrast = Resources.NoData,
                        ChannelIdentifier = ActiveDevice.GetChannelIdentifier(channel.ChannelIndex),
                        DetectorIdentifier = channel.ChannelInterface.ChannelDescription.GetDetectorIdentifier(),
                        AvailableGainLevels = channel.Gain.ListAllowedGainLevels().ToList(),
                        LastGainIndex = channel.Gain.CurrentGain,
                        SelectedGainIndex = channel.Gain.CurrentGain,
                        LastSignalOffset = offsetChannel?.SignalOffset?.CurrentSignalOffset,
                        SelectedSignalOffset = offsetChannel?.SignalOffset?.CurrentSignalOffset,

                        IsFilterAvailable = channel.IsAttenuatorAvailable,
                        AutoFilter = channel.IsAttenuatorAutomatic,
                        FilterOn = channel.IsAttenuatorOn,

                        AutoGain = channel.Gain.Automatic,
                        ResultTimeStamp = (channel.LastSpectrum == null) ? DateTime.Now : channel.TimeStampOfLastAcquisition,
                        ConfigurationChangedAt = DateTime.Now,
                        ConfigurationHasChanged = false,
                        AutoGainHasChanged = false
                    };
                 
                    // At this point _result is usually null: DetectorInstrumentSerie then returns
                    // RDX200, so the position is hidden, and the value and contrast stay at
                    // NoData.
                    UpdateShowDetectorSignalValueWithChannel(config);
                    UpdateDetectorSignalValueWithChannel(config);
                    UpdateInterferogramContrastWithChannel(config);

                    ChannelConfigurations.Add(config);
                }
            }
        }

        /// <summary>
        /// Merges _result into the channel's row. It skips when there is no row, no result, the
        /// result is older than the row, or the user changed the row after the result was taken
        /// (for example, a change at 10:00:05 against a result from 10:00:03 is kept untouched).
        /// </summary>
        private void UpdateChannelInList(OSAChannel channel)
        {
            DetectorChannelConfigurationModel channelConfiguration = ChannelConfigurations.SingleOrDefault(c => c.ChannelIndex == channel.ChannelIndex);
            if (channelConfiguration == null || _result == null || (_result.TimeStamp < channelConfiguration.ResultTimeStamp) || (channelConfiguration.ConfigurationHasChanged && (channelConfiguration.ConfigurationChangedAt > _result.TimeStamp)))
            {
                return;
            }

            // The allowed gain levels are reloaded only when their count differs from the list
            // already held.
            if (channel.Gain.ListAllowedGainLevels().Count() != channelConfiguration.AvailableGainLevels.Count)
            {
                channelConfiguration.AvailableGainLevels = channel.Gain.ListAllowedGainLevels().ToList();
            }

            channelConfiguration.ResultTimeStamp = _result.TimeStamp;
            channelConfiguration.DetectorIdentifier = channel.ChannelInterface.ChannelDescription.GetDetectorIdentifier();

            // A pending user edit wins over the gain the device reported; otherwise the result's
            // gain is adopted.
            int NewSelectedGainIndex = channelConfiguration.ConfigurationHasChanged ? channelConfiguration.SelectedGainIndex : (int)_result.LastUsedGainIndex;
            if (!channelConfiguration.AvailableGainLevels.Contains(NewSelectedGainIndex))
            {
                // An index not in the allowed list falls back to the highest allowed level, or -1
                // if the list is empty; for example, allowed [0,1,2] with result gain 5 gives 2.
                NewSelectedGainIndex = channelConfiguration.AvailableGainLevels.Count == 0 ? -1 : channelConfiguration.AvailableGainLevels.Max();
            }
            channelConfiguration.SelectedGainIndex = NewSelectedGainIndex;
            channelConfiguration.IsFilterAvailable = _result.IsFilterAvailable;
            channelConfiguration.FilterOn = channelConfiguration.ConfigurationHasChanged ? channelConfiguration.FilterOn : _result.IsFilterOn;
            channelConfiguration.SelectedSignalOffset = channelConfiguration.ConfigurationHasChanged ? channelConfiguration.SelectedSignalOffset : (int)_result.LastUsedSignalOffset;
            // Last values always follow the result, whatever was selected, so they hold what the
            // device actually used.
            channelConfiguration.LastGainIndex = (int)_result.LastUsedGainIndex;
            channelConfiguration.LastSignalOffset = (int)_result.LastUsedSignalOffset;

			// After the user switches auto gain off, the offset they selected is pushed to the
			// device once the result shows a different offset; a null selection is sent as 0. The
			// flag stays set until the offsets differ and the push happens.
			if (!channelConfiguration.AutoGain && channelConfiguration.AutoGainHasChanged )
			{
				if ((int)_result.LastUsedSignalOffset != channelConfiguration.SelectedSignalOffset)
				{
					this.SetManualOffset((ushort)channel.ChannelIndex, channelConfiguration.SelectedSignalOffset.GetValueOrDefault());
                    channelConfiguration.AutoGainHasChanged = false;
				}
            }

            // Cleared only after the merge, so the checks above still see whether the user edit
            // was pending.
            channelConfiguration.ConfigurationHasChanged = false;

            this.UpdateShowDetectorSignalValueWithChannel(channelConfiguration);
            this.UpdateDetectorSignalValueWithChannel(channelConfiguration);
            this.UpdateInterferogramContrastWithChannel(channelConfiguration);
            
            // This refresh path passes false to Bind, while the user-action Set methods below pass
            // true.
            channelConfiguration.Bind(false);
        }

        /// <summary>
        /// Returns the offset from the last merged result or from initial setup; Single requires
        /// exactly one row for the index.
        /// </summary>
        internal int? GetCurrentOffset(int channelIndex)
        {
            return ChannelConfigurations.Single(c => c.ChannelIndex == channelIndex).LastSignalOffset;
        }

        /// <summary>
        /// Writes the offset to the device only when the channel supports offsets, but the row's
        /// selection is updated either way.
        /// </summary>
        internal void SetManualOffset(int channelIndex, int newOffset)
        {
            var Channel = this.ActiveDevice?.OSAChannels[channelIndex];
            if (Channel == null)
            {
                return;
            }

            var channelConfiguration = ChannelConfigurations.SingleOrDefault(c => c.ChannelIndex == channelIndex);
            channelConfiguration.SelectedSignalOffset = newOffset;

            if (Channel is ISignalOffsetChannel signalOffsetChannel)
            {
                signalOffsetChannel.SignalOffset.CurrentSignalOffset = newOffset;
            }

            channelConfiguration.Bind(true);
        }

        internal void SetFilterStatus(int channelIndex, bool filterOn)
        {
            var Channel = this.ActiveDevice?.OSAChannels[channelIndex];
            if (Channel == null)
            {
                return;
            }

            var channelConfiguration = ChannelConfigurations.SingleOrDefault(c => c.ChannelIndex == channelIndex);
            Channel.IsAttenuatorOn = filterOn;
            channelConfiguration.FilterOn = filterOn;

            channelConfiguration.Bind(true);
        }

        /// <summary>
        /// Turning automatic filtering on also forces automatic gain on and marks it changed, so
        /// these setters never leave auto filter on with manual gain.
        /// </summary>
        internal void SetAutoFilter(int channelIndex, bool autoFilter)
        {
            var Channel = this.ActiveDevice?.OSAChannels[channelIndex];
            if (Channel == null)
            {
                return;
            }

            var channelConfiguration = ChannelConfigurations.SingleOrDefault(c => c.ChannelIndex == channelIndex);
            if (autoFilter && !Channel.Gain.Automatic)
            {
                Channel.Gain.Automatic = true;
                channelConfiguration.AutoGain = true;
                channelConfiguration.AutoGainHasChanged = true;
            }
            Channel.IsAttenuatorAutomatic = autoFilter;
            channelConfiguration.AutoFilter = autoFilter;

            channelConfiguration.Bind(true);
        }

        /// <summary>
        /// Turning automatic gain off also turns automatic filtering off, the other side of the
        /// rule in SetAutoFilter. AutoGainHasChanged is set in both directions, and
        /// UpdateChannelInList acts on it only when auto gain is off.
        /// </summary>
        internal void SetAutoGain(int channelIndex, bool autoGain)
        {
            var Channel = this.ActiveDevice?.OSAChannels[channelIndex];
            if (Channel == null)
            {
                return;
            }

            var channelConfiguration = ChannelConfigurations.SingleOrDefault(c => c.ChannelIndex == channelIndex);
            if (!autoGain && channelConfiguration.AutoFilter)
            {
                channelConfiguration.AutoFilter = false;
                Channel.IsAttenuatorAutomatic = false;
            }
            Channel.Gain.Automatic = autoGain;
            channelConfiguration.AutoGain = autoGain;
            channelConfiguration.AutoGainHasChanged = true;

            channelConfiguration.Bind(true);
        }

        /// <summary>
        /// Ignored while the device channel is in automatic gain, so a manual level can only be set
        /// after SetAutoGain(false).
        /// </summary>
        internal void SetManualGainLevel(int channelIndex, int gainLevel)
        {
            var Channel = this.ActiveDevice?.OSAChannels[channelIndex];
            if (Channel == null || Channel.Gain.Automatic)
            {
                return;
            }

            var channelConfiguration = ChannelConfigurations.SingleOrDefault(c => c.ChannelIndex == channelIndex);
            Channel.Gain.CurrentGain = gainLevel;
            channelConfiguration.SelectedGainIndex = gainLevel;

            channelConfiguration.Bind(true);
        }

        private void CheckForDarkRoomMode()
        {
            if ((_settings != null) && _settings.Graph.DarkRoomModeActive)
            {
                Background = new Media.SolidColorBrush(Media.Colors.Black);
                Foreground = new Media.SolidColorBrush(Media.Colors.White);
            }
            else
            {
                // The light system control color comes from System.Drawing and is copied channel
                // by channel into a WPF color for the brush.
                Color awtColor = System.Drawing.SystemColors.ControlLightLight;
                Media.Color lightControlColor = Media.Color.FromArgb(awtColor.A, awtColor.R, awtColor.G, awtColor.B);
                Background = new Media.SolidColorBrush(lightControlColor);
                Foreground = new Media.SolidColorBrush(Media.Colors.Black);
            }
        }

        #endregion

        #region Private Methods

        private OSA ActiveDevice => _deviceManager?.GetActive<OSA>();

        private T GetActiveDevice<T>() where T : class
        {
            return _deviceManager.GetActive<T>();
        }

        #endregion

        #region Analysis Title Support

        public string Title
        {
            get
            {
                if (_result != null)
                {
                    return "Signal of " + _result.AnalyzedDevice;
                }

                return "Signal Analysis";
            }
        }

        /// <summary>
        /// Inferred from the analyzed device name: a name containing "OSA2" maps to OSA20X and any
        /// other name to OSA30X. With no result it returns RDX200, which makes the OSA20X-only
        /// display steps below stay off.
        /// </summary>
        private InstrumentSeries DetectorInstrumentSerie
        {
            get
            {
                if (_result != null)
                {
                    if (_result.AnalyzedDevice.Contains("OSA2"))
                    {
                        return InstrumentSeries.OSA20X;
                    }
                    return InstrumentSeries.OSA30X;
                }
                return InstrumentSeries.RDX200;
            }
        }

        #endregion

        #region ViewModelBase Implementation

        public override IAnalysisResult Result
        {
            get
            {
                return _result;
            }

            set
            {
                // A null value and a value of another result type are rejected with different
                // exceptions; on success the title switches to "Signal of" plus the device name.
                var converValue = value as DetectorSignalData;
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value), "Cannot set the result to null in Detector signal analysis. ");
                }
                if (converValue == null)
                {
                    throw new ArgumentException("Invalid type of analysis result passed to detector signal analysis.", nameof(value));
                }

                _result = converValue;
                TitleBar?.UpdateTitle(Title);
            }
        }

        public override IAnalysisOptions Options { get; set; }

        #region Detector Signal

        private void UpdateShowDetectorSignalValueWithChannel(DetectorChannelConfigurationModel channelConfiguration)
        {
            // The position is shown only for OSA20X results that are not monochromatic.
            channelConfiguration.ShowDetectorSignalPosition = (DetectorInstrumentSerie == InstrumentSeries.OSA20X
                                                               && !_result.IsMonochromatic);
        }

        private void UpdateDetectorSignalValueWithChannel(DetectorChannelConfigurationModel channelConfiguration)
        {
            channelConfiguration.DetectorSignalValue = Resources.NoData;
            channelConfiguration.DetectorSignalPosition = string.Empty;

            // A zero peak-to-peak count leaves the value at NoData and the position empty.
            if ((_result == null) || Math.Abs(_result.MaxPeakToPeakSignal_counts) <= 0.0)
            {

                return;
            }

            int numberOfSignificantFiguresInSignal = (_result.MaxPeakToPeakSignal_percent < 0.5 ? 1 : _numberOfSignificantFiguresInSignalValue);
            if (_result.DetectorSaturated)
            {
                // Saturation takes priority over the percentage and also puts a warning on the
                // title bar.
                channelConfiguration.DetectorSignalValue = "Clipped";
                TitleBar?.UpdateTitle(Title, "Detector signal is clipped.");

            }
            else
            {
                // Values above 100 % are shown as 100 %.
                channelConfiguration.DetectorSignalValue = _result.MaxPeakToPeakSignal_percent > 100 ?
                     NumberFormat.FormatValue(100.0, new Percent(), numberOfSignificantFiguresInSignal)
                     : NumberFormat.FormatValue(_result.MaxPeakToPeakSignal_percent, new Percent(), numberOfSignificantFiguresInSignal);
            }

            if (DetectorInstrumentSerie == InstrumentSeries.OSA20X)
            {
                double step = 9.999999999999999e-05;
                // The number of digits grows with the position size: for 0.5 cm, 0.5 / 1e-4 =
                // 5000, log10 is about 3.7, the ceiling is 4, plus 1 gives 5 significant figures.
                // A position of 0 gives log10 of 0, which is negative infinity.
                int nSIgnificantDigit = 1 + (int)(Math.Ceiling(Math.Log10(Math.Abs(_result.MaxPeakToPeakPosition_cm) / step)));
                channelConfiguration.DetectorSignalPosition = string.Format("@ {0:S}", NumberFormat.FormatValue(_result.MaxPeakToPeakPosition_cm, new Centimeter(), nSIgnificantDigit));
            }
            else if (InstrumentSeries.OSA30X == DetectorInstrumentSerie)
            {
                channelConfiguration.DetectorSignalPosition = "";
            }
            else
            {
                channelConfiguration.DetectorSignalPosition = "";
            }
        }
        #endregion

        #region Interferogram contrast

        /// <summary>
        /// Values outside the 0 to 1.1 range stay at NoData; values from 1 to 1.1 are shown as 100
        /// %, and lower ones are scaled, for example 0.87 to 87 %.
        /// </summary>
        private void UpdateInterferogramContrastWithChannel(DetectorChannelConfigurationModel channelConfiguration)
        {
            channelConfiguration.InterferogramContrast = Resources.NoData;

            if (_result == null || !IsInterferogramContrastInRange())
            {
                return;
            }

            channelConfiguration.InterferogramContrast = (_result.InterferogramContrast > 1) ? NumberFormat.FormatValue(100.0, new Percent(), 2) :
                NumberFormat.FormatValue(_result.InterferogramContrast * 100.0, new Percent(), 2);
        }

        private bool IsInterferogramContrastInRange()
        {
            return (0.0 <= _result.InterferogramContrast) && (_result.InterferogramContrast <= 1.1);
        }
        #endregion

        /// <summary>
        /// Always refreshes channel 0; other channels need UpdateResultWithChannel.
        /// </summary>
        public override void UpdateResult()
        {
            this.UpdateResultWithChannel(0);
        }
        #endregion

        /// <summary>
        /// This view has no options to refresh.
        /// </summary>
        public override void UpdateOptions()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the channel's index on the device to find its row, and does nothing when there is
        /// no active device.
        /// </summary>
        public override void UpdateResultWithChannel(int channelIndex)
        {
            var Channel = this.ActiveDevice?.OSAChannels[channelIndex];
            if (Channel == null)
            {
                return;
            }
            UpdateChannelInList(Channel);
        }
    }
}
