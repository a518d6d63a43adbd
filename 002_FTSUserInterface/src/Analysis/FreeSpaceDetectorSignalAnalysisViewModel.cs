/*
 * Runs the free-space detector signal analysis on an OSA300 device from the device manager.
 * Inititialize must run first: it sets colours, lists the channels, records a clone of each, and
 * switches them to manual settings inside StopInstrumentForAction. StopInstrumentForAction cancels
 * any running acquisition, runs the given action, and restarts continuous acquisition if it had
 * been running. Results are passed to the channel data unless a one-second discard window is open.
 * Before quitting, each channel's recorded initial settings are written back and both lists are
 * emptied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

using RalleLin;
using RalleLin.Analysis;
using RalleLin.Settings;

namespace FTSUserInterface.Analysis
{
    using Colors = System.Windows.Media.Colors;

    internal class FreeSpaceDetectorSignalAnalysisViewModel : AnalysisViewModelBase
    {
        private Brush _background;
        private Brush _foreground;
        private DetectorSignalData _result;

        /// <summary>
        /// Records whether continuous acquisition was running when alignment mode or
        /// StopInstrumentForAction took over, and later decides whether to restart it. Both paths
        /// write this one field, so each overwrites the other's value.
        /// </summary>
        private bool wasDeviceRunningInContinuousMode;

        /// <summary>
        /// While true, incoming results are dropped by UpdateResult and UpdateResultWithChannel. It
        /// is set by TemporarilyDiscardData.
        /// </summary>
        private bool isDiscardingData;

        public IDeviceManager _deviceManager { get; private set; }
        public SoftwareSettings _settings { get; }

        public Brush Background
        {
            get
            {
                return _background;
            }
            set
            {
                _background = value;
                NotifyPropertyChanged("Background");
            }
        }

        public Brush Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                _foreground = value;
                NotifyPropertyChanged("Foreground");
            }
        }

        public override int NumberOfAvailableChannels => ChannelConfigurations.Count;

        internal RalleLin.Devices.OSA30X.OSA300Device ActiveDevice
        {
            // This is null when the active device is not an OSA300Device. Inititialize and
            // ExecuteBeforeQuitting test for that before using it.
            get { return _deviceManager.GetActive<RalleLin.Devices.OSA30X.OSA300Device>(); }
        }

        public override IAnalysisResult Result
        {
            get { return _result; }
            set
            {
                var resultCasted = value as DetectorSignalData;

                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set the result to null in Detector signal analysis. ");
                }
                if (resultCasted == null)
                {
                    throw new ArgumentException("Invalid type of analysis result passed to detector signal analysis.", "value");
                }

                _result = resultCasted;

            }
        }

        public override IAnalysisOptions Options { get; set; }

        public string Title
        {
            get
            {
                if (Result != null)
                {

                    return "Free-space Signal of " + _result.AnalyzedDevice;

                }
                else
                {
                    return "Free-space Signal Analysis";

                }

            }

        }

        public string AlignmentBeamOnOffText
        {
            get
            {
                if (IsAlignmentOn)
                {
                    return "Deactivate Alignment Beam";
                }
                else
                {
                    return "Activate Alignment Beam";
                }
            }
        }

        public bool IsAlignmentOn
        {
            get
            {
                // The device is queried on every read, so the value reflects the device's current
                // state.
                return ActiveDevice.IsAlignmentModeOn();
            }
        }

        internal void ToggleAlignmentMode()
        {
            if (ActiveDevice.IsAlignmentModeOn())
            {
                // The discard window opens before the mode switch, so results arriving in the
                // following second are ignored.
                TemporarilyDiscardData();

                ActiveDevice.TurnOffAlignmentMode();
                if (wasDeviceRunningInContinuousMode)
                {
                    ActiveDevice.StartContinuousAcquisition();
                }
            }
            else
            {
                // The continuous state is recorded before switching to oscilloscope sampling, so
                // the next toggle can restore it.
                wasDeviceRunningInContinuousMode = ActiveDevice.IsRunningContinuousAcquisition();

                ActiveDevice.TurnOnAlignmentMode();
                ActiveDevice.StartContinuousOscilloscopeSamplingAcquisition();

            }
            NotifyPropertyChanged("AlignmentBeamOnOffText");
            NotifyPropertyChanged("IsAlignmentOn");
            RequestToForm1(new AnalysisNeedsForm1EventArgs("UpdateGui"));
        }

        /// <summary>
        /// These are live per-channel objects. After each assignment to them, the code polls the
        /// matching device channel until it reports the same value.
        /// </summary>
        public ObservableCollection<Analysis.FreeSpaceSignalAnalysisDetectorData> ChannelConfigurations { get; set; } = new ObservableCollection<FreeSpaceSignalAnalysisDetectorData>();

        /// <summary>
        /// Clones taken before the session settings are applied. On quitting they are matched to
        /// live channels by ChannelIndex.
        /// </summary>
        public List<FreeSpaceSignalAnalysisDetectorData> InitialChannelConfiguration { get; set; } = new List<FreeSpaceSignalAnalysisDetectorData>();


        public FreeSpaceDetectorSignalAnalysisViewModel(IAnalysisTitleBar titleBar, IDeviceManager deviceManager, SoftwareSettings settings)
            : base(titleBar, true, false)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager", "The device manager passed to the detector signal view must not be null.");
            }

            wasDeviceRunningInContinuousMode = false;
            _deviceManager = deviceManager;
            _settings = settings;
            isDiscardingData = false;
        }

        public void Inititialize()
        {
            CheckForDarkRoomMode();
            DefaultAnalysisWindowPosition = ViewDefaultPosition.Floating;

            // Printing

            FloatingWindowPrintScreenWidth = 1000;


            if (TitleBar != null)
            {
                TitleBar.TraceLabelVisibility = Visibility.Collapsed;
                TitleBar.UpdateTitle(Title);
            }

            if (ActiveDevice == null)
            {
                MessageBox.Show("The active device doesn't fit in the category of OSA/Redstone.");
                return;
            }

            ChannelConfigurations.Clear();
            InitialChannelConfiguration.Clear();

            //  find available channels
            foreach (var channel in ActiveDevice.Channels)
            {
                // Reference channels are listed only at the Service experience level.
                if (_settings.UserExperienceLevel == UserExperienceLevel.Service || !channel.IsReferenceChannel())
                {
                    var channelData = new FreeSpaceSignalAnalysisDetectorData(channel.ChannelInterface, ActiveDevice);
                    ChannelConfigurations.Add(channelData);
                    InitialChannelConfiguration.Add(channelData.Clone());

                }
            }

            Action applyFreeSpaceDefaultSettings = new Action(
                () =>
                {
                    foreach (var channel in ChannelConfigurations)
                    {
                        // Gain set to manual
                        channel.IsGainAutomatic = false;

                        // Channels whose identifier contains "REF" only get manual gain; their
                        // filter mode stays unchanged.
                        if (!channel.ChannelIdentifier.Contains("REF"))
                        {
                            channel.IsFilterAutomatic = false;
                            // The device channel is looked up by ChannelIndex, and the wait polls
                            // until its attenuator mode matches, with a limit of 1000.
                            RalleLin.Threading.ThreadUtils.WaitForCondition(() => { return ActiveDevice.Channels[(int)channel.ChannelIndex].IsAttenuatorAutomatic == channel.IsFilterAutomatic; }, 1000);
                        }
                    }
                }
            );
            StopInstrumentForAction(
                applyFreeSpaceDefaultSettings);

            // An empty property name tells bindings that every property may have changed.
            NotifyPropertyChanged(string.Empty);
        }

        internal void TemporarilyDiscardData()
        {
            isDiscardingData = true;
            // A pool task sleeps one second and then clears the flag. With overlapping calls, the
            // first second to end closes the window.
            Task.Run(() => { Thread.Sleep(1000); }).ContinueWith((antecedent) => { isDiscardingData = false; });
        }

        private void CheckForDarkRoomMode()
        {
            if (_settings != null && _settings.Graph.DarkRoomModeActive)
            {
                Background = new SolidColorBrush(Colors.Black);
                Foreground = new SolidColorBrush(Colors.White);
            }
            else
            {
                System.Drawing.Color controlColor = System.Drawing.SystemColors.ControlLightLight;
                // Converts the Windows Forms system colour to a WPF colour channel by channel.
                System.Windows.Media.Color wpfColor = System.Windows.Media.Color.FromArgb(controlColor.A, controlColor.R, controlColor.G, controlColor.B);
                Background = new SolidColorBrush(wpfColor);
                Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        public void StopInstrumentForAction(Action notify)
        {
            // This is read before cancelling, since cancelling ends the running state.
            wasDeviceRunningInContinuousMode = ActiveDevice.IsRunningContinuousAcquisition();
            if (ActiveDevice.IsRunningAcquisition())
            {
                ActiveDevice.CancelAcquisition();
                RalleLin.Threading.ThreadUtils.WaitForCondition(() => { return !ActiveDevice.IsRunningAcquisition(); }, 20000);
            }
            notify.Invoke();
            // Only continuous acquisition is restarted; a cancelled single acquisition is not.
            if (wasDeviceRunningInContinuousMode)
            {
                ActiveDevice.StartContinuousAcquisition();
            }
        }

        public override void ExecuteBeforeQuitting()
        {
            if (ActiveDevice == null)
            {
                return;
            }

            if (IsAlignmentOn)
            {
                // Alignment is switched off here without opening a discard window or restarting
                // acquisition. The restart is left to StopInstrumentForAction.
                ActiveDevice.TurnOffAlignmentMode();
                RequestToForm1(new AnalysisNeedsForm1EventArgs("UpdateGui"));
            }

            StopInstrumentForAction(() => { UpdateDeviceToQuittingConfiguration(); });
        }

        internal void UpdateDeviceToQuittingConfiguration()
        {
            foreach (var channel in ChannelConfigurations)
            {
                var initialChannel = InitialChannelConfiguration.SingleOrDefault(c => c.ChannelIndex == channel.ChannelIndex);

                // restore the gain mode, automatic if the filter was automatic before
                channel.IsGainAutomatic = initialChannel.IsGainAutomatic || (initialChannel.IsFilterAutomatic ?? false);

                if (!channel.IsGainAutomatic)
                {
                    // The gain level is restored only when gain stays manual, since an automatic
                    // gain sets its own level.
                    channel.CurrentGainLevel = initialChannel.CurrentGainLevel;
                }

                if (!channel.ChannelIdentifier.Contains("REF"))
                {
                    channel.IsFilterAutomatic = initialChannel.IsFilterAutomatic;
                    RalleLin.Threading.ThreadUtils.WaitForCondition(() => { return ActiveDevice.Channels[(int)channel.ChannelIndex].IsAttenuatorAutomatic == channel.IsFilterAutomatic; }, 1000);

                    // Because of "!= true", a null filter mode also counts as manual. The on/off
                    // state is then restored with a polling limit of 3000.
                    if (channel.IsFilterAutomatic != true)
                    {
                        channel.IsFilterStatusOn = initialChannel.IsFilterStatusOn;
                        RalleLin.Threading.ThreadUtils.WaitForCondition(() => { return ActiveDevice.Channels[(int)channel.ChannelIndex].IsAttenuatorOn == channel.IsFilterStatusOn; }, 3000);
                    }
                }
            }

            // After clearing, no channel matches in UpdateResultWithChannel, and Inititialize must
            // run again to rebuild both lists.
            ChannelConfigurations.Clear();
            InitialChannelConfiguration.Clear();
        }

        private void UpdateTitleBar()
        {
            TitleBar.UpdateTitle(Title, "");
        }

        public override void UpdateResult()
        {
            if (isDiscardingData)
            {
                return;
            }

            // UpdateResult always targets channel 0.
            UpdateResultWithChannel(0);
        }

        public override void UpdateResultWithChannel(int channelIndex)
        {
            UpdateTitleBar();
            // Channels are matched by ChannelIndex, not by list position. The title is updated
            // even when no channel matches or data is being discarded.
            var dataOfChannel = ChannelConfigurations.FirstOrDefault(c => (int)c.ChannelIndex == channelIndex);
            if (isDiscardingData || dataOfChannel == null)
            {
                return;
            }
            dataOfChannel.Update(_result);
        }

        public override void UpdateOptions()
        {

            throw new NotImplementedException();
        }

    }
}
