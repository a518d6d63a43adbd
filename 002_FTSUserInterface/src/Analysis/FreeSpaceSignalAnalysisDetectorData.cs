/*
 * Holds the per-channel detector state for a signal analysis display (gain mode and level,
 * attenuator filter availability, automatic mode and on/off state, and the latest signal readings)
 * and turns it into labels and button brushes for binding. The constructor reads the starting gain
 * and attenuator state from the device channel. Update then replaces the cached measurement with
 * each analysis result for the matching channel and notifies every property. Setters for gain,
 * gain mode and filter state write to the device channel found through ConvertChannel, update the
 * cached fields and notify only the dependent labels and brushes. Turning filter automation on
 * also turns gain automation on, and turning gain automation off also turns filter automation off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SelteTia;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Devices.OSA30X;
using RalleLin.Formatting;
using DataPlot;
using FTSUserInterface.Analysis;
using FTSUserInterface.Dialogs;

namespace FTSUserInterface.Analysis
{
    public class FreeSpaceSignalAnalysisDetectorData : NotifyPropertyChangeBase
    {
        private readonly string _channelIdentifier;
        /// <summary>
        /// String constant value representing the identifier of this data pair.
        /// E.g. "Channel 1" or "Opt 2"
        /// </summary>
        public string ChannelIdentifier
        {
            get { return _channelIdentifier; }
        }

        /// <summary>
        /// Starts as an empty measurement so that UpdateGainLevels, called from the constructor,
        /// can read LastUsedGainIndex before any Update has arrived.
        /// </summary>
        private DetectorSignalData _result = new DetectorSignalData();

        /// <summary>
        /// The number of significant figures to display values for detector signal.
        /// </summary>
        private const int _numberOfSignificantFiguresInSignalValue = 2;

        #region Format Strings / Colors
        /// <summary>
        /// Auto and Manual are shared by the gain button and the filter-automatic button; On and
        /// Off label the filter on/off button.
        /// </summary>
        private string AUTO_LABEL = "Auto";
        private string MANUAL_LABEL = "Manual";
        private string ON_LABEL = "On";
        private string OFF_LABEL = "Off";

        /// <summary>
        /// Brushes are built with FromScRgb, so the arguments are alpha followed by linear scRGB
        /// red, green and blue, each in 0..1. Red marks manual gain, or a filter that is off,
        /// manual or unavailable; green marks the opposite state.
        /// </summary>
        SolidColorBrush RED_BRUSH = new SolidColorBrush(Color.FromScRgb(1.0f, 0.9840f, 0.7411f, 0.7411f));
        SolidColorBrush GREEN_BRUSH = new SolidColorBrush(Color.FromScRgb(1.0f, 0.6310f, 0.9010f, 0.8390f));
        #endregion

        #region Member Variables
        /// <summary>
        /// Also exposed read-only through ChannelIndex.
        /// </summary>
        public uint _channelIndex;
        private double _detectorMaxPeakToPeakSignal_percent;
        private double _detectorMaxPeakToPeakSignal_counts;
        private double _detectorDCSignalValue;
        private bool _isGainAuto;
        private bool _isFilterAvailable;
        /// <summary>
        /// Null when the device reports no attenuator for this channel, which the filter labels
        /// show as NotAvailable.
        /// </summary>
        private bool? _isFilterAuto;
        private bool? _isFilterOn;
        private int _currentGainLevel;
        private IChannelInterface _channelInterface;
        private OSA _device;
        /// <summary>
        /// Gain index the last measurement used, shown through LastGainLevelText.
        /// </summary>
        private int _lastGainLevel;
        #endregion

        #region Properties

        /// <summary>
        /// The detector gain levels this channel supports.
        /// </summary>
        public IEnumerable<int> AvailableGainLevels { get; set; }

        /// <summary>
        /// Constructor to convert a channel interface into an
        /// interface that contains analysis data.
        /// </summary>
        /// <param name="chInterface"></param>
        public FreeSpaceSignalAnalysisDetectorData(IChannelInterface chInterface, OSA device)
        {
            // The device and channel interface must be stored before UpdateGainLevels runs,
            // because ConvertChannel reads both.
            _channelInterface = chInterface;
            _device = device;
            _channelIdentifier = _device.GetChannelIdentifier((ushort)chInterface.IndexOfChannel);
            _channelIndex = chInterface.IndexOfChannel;

            // AvailableGainLevels is still null here, so this call always loads the allowed list
            // from the device.
            UpdateGainLevels();

            OSAChannel channel = _device.OSAChannels[(int)_channelInterface.IndexOfChannel];

            // Gain mode and level come from the same device channel that UpdateGainLevels just
            // read.
            _isGainAuto = channel.Gain.Automatic;
            _currentGainLevel = channel.Gain.CurrentGain;

            _isFilterAvailable = channel.IsAttenuatorAvailable;
            // With no attenuator, both filter flags stay null rather than false, so the UI can
            // tell an absent filter from one that is off.
            _isFilterAuto = _isFilterAvailable ? channel.IsAttenuatorAutomatic as bool? : null;
            _isFilterOn = _isFilterAvailable ? channel.IsAttenuatorOn as bool? : null;
        }

        /// <summary>
        /// Used by Clone, which fills the fields itself.
        /// </summary>
        private FreeSpaceSignalAnalysisDetectorData()
        {
        }

        /// <summary>
        /// Duplicate a detector data instance.
        /// </summary>
        /// <returns></returns>
        public FreeSpaceSignalAnalysisDetectorData Clone()
        {
            // The copy carries only the channel index and the gain and filter flags; it has no
            // device or channel interface, so ConvertChannel returns null for it and setters that
            // write to hardware return early.
            FreeSpaceSignalAnalysisDetectorData clone = new FreeSpaceSignalAnalysisDetectorData();
            clone._channelIndex = this._channelIndex;
            clone._isGainAuto = this._isGainAuto;
            clone._currentGainLevel = this._currentGainLevel;
            clone._isFilterAvailable = this._isFilterAvailable;
            clone._isFilterOn = this._isFilterOn;
            clone._isFilterAuto = this._isFilterAuto;
            return clone;
        }

        /// <summary>
        /// The list is reloaded only when it is missing or its count differs from the device's; for
        /// example, 3 cached levels against 4 allowed levels reloads the list and rereads the
        /// current gain, notifying both properties. An equal count keeps the cached list.
        /// </summary>
        private void UpdateGainLevels()
        {
            IGainSwitchableChannel channel = ConvertChannel<IGainSwitchableChannel>();
            ChannelGain gainInformation = channel.Gain;

            if (AvailableGainLevels == null ||
                AvailableGainLevels.Count() != gainInformation.ListAllowedGainLevels().Count)
            {
                AvailableGainLevels = gainInformation.ListAllowedGainLevels();
                NotifyPropertyChanged("AvailableGainLevels");

                _currentGainLevel = channel.Gain.CurrentGain;
                NotifyPropertyChanged("CurrentGainLevel");
            }

            // Read from the cached measurement, so it reflects the gain index of the most recent
            // Update, or the default of an empty measurement before any.
            _lastGainLevel = (int)_result.LastUsedGainIndex;
        }

        /// <summary>
        /// Access to the channel index this result is associated to.
        /// </summary>
        public uint ChannelIndex
        {
            get { return _channelIndex; }
        }

        /// <summary>
        /// Maps the requested channel interface type to the matching per-channel collection on the
        /// device, indexed by this channel's index. Returns null when T is not one of the three
        /// handled types, when the device lacks the matching multi-channel interface, or when the
        /// element is not a T.
        /// </summary>
        private T ConvertChannel<T>() where T : class
        {
            if (typeof(T) == typeof(ISignalOffsetChannel))
            {
                if (_device is IMultipleChannelSignalOffsetDevice)
                {
                    return ((IMultipleChannelSignalOffsetDevice)_device).SignalOffsetChannels[(int)_channelInterface.IndexOfChannel] as T;
                }
            }
            else if (typeof(T) == typeof(IChannelWithAttenuator))
            {
                if (_device is IAttenuatorMultipleChannelDevice)
                {
                    return ((IAttenuatorMultipleChannelDevice)_device).AttenuatorChannels[(int)_channelInterface.IndexOfChannel] as T;
                }
            }
            else if (typeof(T) == typeof(IGainSwitchableChannel))
            {
                if (_device != null)
                {
                    return ((IMultipleChannelGainSwitchableDevice)_device).GainSwitchableChannels[(int)_channelInterface.IndexOfChannel] as T;
                }
            }

            return null;
        }

        /// <summary>
        /// Update the results claculated of the internal detector signals from the analysis measurement.
        /// </summary>
        /// <param name="result"></param>
        internal void Update(IAnalysisResult result)
        {
            // clone the results.
            DetectorSignalData data = result.Clone() as DetectorSignalData;

            // check that the update result is related to this channel.
            if (data.ChannelIndex != _channelInterface.IndexOfChannel ||
                result == null)
                return;
            // Only results whose channel index matches this channel reach this point; results for
            // other channels leave the cached state untouched.
            _result = data;

            // These cached values feed DetectorSignalValue and DetectorDCSignalValue.
            _detectorMaxPeakToPeakSignal_percent = _result.MaxPeakToPeakSignal_percent;
            _detectorMaxPeakToPeakSignal_counts = _result.MaxPeakToPeakSignal_percent;
            _detectorDCSignalValue = _result.DCOffset;
            // Runs after the measurement is replaced so LastGainLevelText shows the new
            // measurement's gain index.
            UpdateGainLevels();
            _isGainAuto = _result.IsGainAutomatic;

            //
            // Filter settings.
            //
            _isFilterAvailable = _result.IsFilterAvailable;
            // Filter availability and mode follow the measurement here, not a fresh device query.
            _isFilterAuto = _result.IsFilterAutomatic;
            ConvertChannel<IChannelWithAttenuator>();

            // Measurement results refresh the filter state, since automatic filtering may switch
            // the attenuator.
            _isFilterOn = _result.IsFilterOn;

            // An empty property name tells WPF bindings that all properties changed, so every
            // label and brush refreshes at once.
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Raises a change notification for each derived display property by name.
        /// </summary>
        private void NotifyAllProperties()
        {
            NotifyPropertyChanged("DetectorSignalValue");
            NotifyPropertyChanged("DetectorDCSignalValue");
            NotifyPropertyChanged("LastGainLevelText");
            NotifyPropertyChanged("GainButtonText");
            NotifyPropertyChanged("GainButtonBackground");
            NotifyPropertyChanged("FilterOnButtonText");
            NotifyPropertyChanged("FilterOnButtonBackground");
            NotifyPropertyChanged("FilterAutoButtonText");
            NotifyPropertyChanged("FilterAutoButtonBackground");
            NotifyPropertyChanged("IsFilterAvailable");
        }

        public string LastGainLevelText
        {
            get
            {
                return _lastGainLevel.ToString();
            }
        }
        public int CurrentGainLevel
        {
            get { return _currentGainLevel; }
            // The device is written first to a converted channel; when the channel cannot be
            // obtained, neither the cached level nor the notification changes.
            set
            {
                IGainSwitchableChannel ch = ConvertChannel<IGainSwitchableChannel>();
                if (ch != null)
                {
                    _currentGainLevel = value;
                    ch.Gain.CurrentGain = (value);
                    NotifyPropertyChanged("CurrentGainLevel");
                }
            }
        }

        /// <summary>
        /// Checks run in order: alignment mode shows NotAvailable, a zero peak-to-peak reading
        /// shows NoData, saturation shows Clipped, and otherwise the percentage is shown capped at
        /// 100. Readings under 0.5 percent use one significant figure, others two; for example 0.42
        /// gets one and 37.5 gets two.
        /// </summary>
        public string DetectorSignalValue
        {
            get
            {
                string value;
                if (IsAlignmentOn)
                {
                    value = Properties.Resources.NotAvailable;
                }
                else if (_result != null && Math.Abs(_detectorMaxPeakToPeakSignal_counts) > 0.0)
                {
                    int sigFigs = _detectorMaxPeakToPeakSignal_percent < 0.5 ?
                        _numberOfSignificantFiguresInSignalValue - 1 :
                        _numberOfSignificantFiguresInSignalValue;

                    if (_result.DetectorSaturated)
                    {
                        value = "Clipped";
                    }
                    else if (_detectorMaxPeakToPeakSignal_percent > 100)
                    {
                        value = NumberFormat.FormatValue(100, new Percent(), sigFigs);
                    }
                    else
                    {
                        value = NumberFormat.FormatValue(
                            _detectorMaxPeakToPeakSignal_percent, new Percent(), sigFigs);
                    }
                }
                else
                {
                    value = Properties.Resources.NoData;
                }

                return value;
            }
        }

        /// <summary>
        /// The reverse of DetectorSignalValue: the DC value is shown only in alignment mode and
        /// only when the measurement marks it current. It is stored as a fraction, so 0.123 becomes
        /// 12.3 percent with three significant figures.
        /// </summary>
        public string DetectorDCSignalValue
        {
            get
            {
                string value;
                if (!IsAlignmentOn)
                {
                    value = Properties.Resources.NotAvailable;
                }
                else if (_result != null && _result.IsDCSignalIsUpToDate)
                {
                    value = NumberFormat.FormatValue(_detectorDCSignalValue * 100, new Percent(), 3);
                }
                else
                {
                    value = Properties.Resources.NoData;
                }

                return value;
            }
        }

        internal void UpdateFilterToOn(bool? toOn)
        {
            // A null request and a device without an attenuator both return before the cached
            // state changes.
            if (!toOn.HasValue) return;
            IChannelWithAttenuator ch = ConvertChannel<IChannelWithAttenuator>();
            if (ch == null) // not supported on this device
                return;
            _isFilterOn = toOn;
            ch.IsAttenuatorOn = toOn.Value;

            // Blocks the calling thread for 50 ms after the device write, before the buttons are
            // notified.
            System.Threading.Thread.Sleep(50);

            NotifyPropertyChanged("FilterOnButtonText");
            NotifyPropertyChanged("FilterOnButtonBackground");
        }
        internal void UpdateFilterToAuto(bool toAuto)
        {
            IGainSwitchableChannel gs = ConvertChannel<IGainSwitchableChannel>();
            IChannelWithAttenuator ch = ConvertChannel<IChannelWithAttenuator>();
            if (ch == null || gs == null) return;
            // Automatic filtering is paired with automatic gain, so enabling it first enables gain
            // automation through the IsGainAutomatic setter.
            if (toAuto && !IsGainAutomatic)
                IsGainAutomatic = true;
            _isFilterAuto = toAuto;
            ch.IsAttenuatorAutomatic = toAuto;

            System.Threading.Thread.Sleep(50);

            NotifyPropertyChanged("FilterAutoButtonText");
            NotifyPropertyChanged("FilterAutoButtonBackground");
        }


        public bool IsFilterAvailable
        {
            get { return _isFilterAvailable; }
        }
        public bool IsFilterNotAvailable
        {
            get { return !IsFilterAvailable; }
        }

        public bool? IsFilterStatusOn
        {
            get { return _isFilterOn; }
            set
            {
                UpdateFilterToOn(value);
            }
        }

        public bool? IsFilterAutomatic
        {
            get { return _isFilterAuto; }
            set
            {
                if (!value.HasValue) return;
                UpdateFilterToAuto(value.Value);
            }
        }


        /// <summary>
        /// Query and update the gain setting of the user interface.
        /// </summary>
        public bool IsGainAutomatic
        {
            get { return _isGainAuto; }
            set
            {
                UpdateGainToAutomatic(value);
            }
        }

        /// <summary>
        /// Both channel types are required even when only gain changes, because switching gain to
        /// manual may also switch the attenuator to manual; without both, nothing changes.
        /// </summary>
        internal void UpdateGainToAutomatic(bool toAuto)
        {
            IGainSwitchableChannel gs = ConvertChannel<IGainSwitchableChannel>();
            IChannelWithAttenuator ch = ConvertChannel<IChannelWithAttenuator>();
            if (ch == null || gs == null) return;
            gs.Gain.Automatic = toAuto;
            _isGainAuto = toAuto;
            // A null filter mode counts as not automatic, so the attenuator is left alone.
            if (!toAuto && (_isFilterAuto ?? false)) //filters not auto either
            {
                _isFilterAuto = false;
                ch.IsAttenuatorAutomatic = false;
                NotifyPropertyChanged("FilterAutoButtonText");
                NotifyPropertyChanged("FilterAutoButtonBackground");
            }

            NotifyPropertyChanged("GainButtonText");
            NotifyPropertyChanged("GainButtonBackground");
        }

        /// <summary>
        /// Write-only: the value goes straight to the device and is not cached; devices without
        /// per-channel signal offsets ignore it.
        /// </summary>
        public int CurrentOffset
        {
            set
            {
                IMultipleChannelSignalOffsetDevice os = _device as IMultipleChannelSignalOffsetDevice;
                if (os == null)
                    return;
                os.SignalOffsetChannels[(int)_channelInterface.IndexOfChannel].SignalOffset.CurrentSignalOffset = value;
            }
        }

        public bool IsAlignmentOn
        {
            // Queried from the device on every read, so the signal labels follow alignment mode
            // without a separate notification.
            get { return (_device as OSA300Device).IsAlignmentModeOn(); }
        }

        public string GainButtonText
        {
            get
            {
                if (!_isGainAuto)
                {
                    return MANUAL_LABEL;
                }
                else
                {
                    return AUTO_LABEL;
                }
            }
        }
        public SolidColorBrush GainButtonBackground
        {
            get
            {
                if (!_isGainAuto)
                {
                    return RED_BRUSH;
                }
                else
                {
                    return GREEN_BRUSH;
                }
            }
        }

        public string FilterOnButtonText
        {
            get
            {
                // An unavailable filter shows NotAvailable; otherwise a null state reads as Off.
                string label = "";
                if (!_isFilterAvailable)
                {
                    label = Properties.Resources.NotAvailable;
                }
                else
                {
                    label = _isFilterOn.GetValueOrDefault() ? ON_LABEL : OFF_LABEL;
                }
                return label;
            }
        }
        public SolidColorBrush FilterOnButtonBackground
        {
            get
            {
                // An unknown state counts as off, so it shows red.
                if (!_isFilterOn.GetValueOrDefault() || !_isFilterAvailable)
                {
                    return RED_BRUSH;
                }
                else
                {
                    return GREEN_BRUSH;
                }
            }
        }

        public string FilterAutoButtonText
        {
            get
            {
                string label;
                // Both an unavailable filter and an unknown mode show NotAvailable.
                if (!_isFilterAvailable || !_isFilterAuto.HasValue)
                {
                    label = Properties.Resources.NotAvailable;
                }
                else
                {
                    label = _isFilterAuto.Value ? AUTO_LABEL : MANUAL_LABEL;
                }
                return label;
            }
        }
        public SolidColorBrush FilterAutoButtonBackground
        {
            get
            {
                if (!_isFilterAvailable || !_isFilterAuto.GetValueOrDefault())
                {
                    return RED_BRUSH;
                }
                else
                {
                    return GREEN_BRUSH;
                }
            }
        }
        #endregion
    }
}
