/*
 * Reads the last-acquisition signal state of one detector channel and copies it into a
 * DetectorSignalData result. IsValidInput and Run both choose the device through
 * GetDeviceToAnalyze. DoAnalysis then reads the channel given by ChannelIndex, adding attenuator,
 * gain-mode, offset and contrast data only where the device or channel implements the matching
 * interface. Run needs SetInputData first, and analysis of single traces is not supported.
 */
using System;
using RalleLin.Data;

namespace RalleLin.Analysis
{
    class DetectorSignalAnalyzer : IAnalyzer
    {
        /// <summary>
        /// Picks the first device, in the order ListAll returns them, whose serial is a key of the
        /// options' parameters. If none matches, it falls back to the active device, and
        /// IsValidInputDevice rejects that fallback when it is null.
        /// </summary>
        private static IDeviceWithInterferogramSignalAnalyzer GetDeviceToAnalyze(IAnalysisInputDataSet data, DetectorSignalAnalysisOptions options)
        {
            foreach (IDeviceWithInterferogramSignalAnalyzer device in data.DeviceManager.ListAll<IDeviceWithInterferogramSignalAnalyzer>())
            {
                string detectorSerial = device.GetSerial();
                if (options.Parameters.ContainsKey(detectorSerial))
                {
                    return device;
                }
            }
            // if not found return the active device
            return data.DeviceManager.GetActive<IDeviceWithInterferogramSignalAnalyzer>();
        }

        static private DetectorSignalData DoAnalysis(IDeviceWithInterferogramSignalAnalyzer device, DetectorSignalAnalysisOptions options)
        {
            DetectorSignalData result = new DetectorSignalData();
            uint selectedChannelIndex = options.ChannelIndex;
            // ChannelIndex must be a valid position in the device's channel list; the same index
            // also selects the attenuator and gain-switchable channel below.
            IChannelWithInterferogramSignalAnalyzer selectedChannel = device.InterferogramSignalAnalyzerChannels[(int)selectedChannelIndex];

            // Label is the model followed by the serial in parentheses: model X with serial 123
            // gives "X(123)".
            result.AnalyzedDevice = device.GetDeviceModel() + "(" + device.GetSerial() + ")";
            result.TimeStamp = device.TimeStampOfLastAcquisition;
            result.ChannelIndex = selectedChannelIndex;
            result.IsBroadband = selectedChannel.IsLastSpectrumBroadband;
            result.IsMonochromatic = selectedChannel.IsLastSpectrumMonochromatic;
            result.MaxPeakToPeakPosition_cm = selectedChannel.LastMeasurementMaxPeakToPeakPosition;
            result.MaxPeakToPeakSignal_counts = selectedChannel.LastMeasurementMaxPeakToPeakSignal_counts;
            result.DetectorSaturated = selectedChannel.IsLastMeasurementSaturated;
            result.DetectorInNonLinearRegime = selectedChannel.IsLastMeasurementNonLinear;
            result.MaxPeakToPeakSignal_percent = selectedChannel.LastMeasurementMaxPeakToPeakSignal_percent;
            // Gain currently set on the channel, as opposed to the last-used gain values taken
            // from the last measurement.
            result.NextGainLevel = device.InterferogramSignalAnalyzerChannels[(int)selectedChannelIndex].Gain.CurrentGain;
            result.LastUsedGainIndex = selectedChannel.LastMeasurementGainIndex;
            result.LastUsedGainLevel = selectedChannel.LastMeasurementGainLevel;

            ISignalOffsetChannel signalOffsetChannel = selectedChannel as ISignalOffsetChannel;
            if (signalOffsetChannel != null)
            {
                result.LastUsedSignalOffset = signalOffsetChannel.LastMeasurementSignalOffset;
            }

            IChannelWithContrastOfMeasurements contrastChannel = selectedChannel as IChannelWithContrastOfMeasurements;
            if (contrastChannel != null)
            {
                result.InterferogramContrast = contrastChannel.LastMeasurementContrast;
            }


            // Filter flags stay false unless the device has attenuators; the multi-channel
            // interface is tested first, so a device implementing both reports the per-channel
            // attenuator.
            result.IsFilterAvailable = false;
            result.IsFilterAutomatic = false;
            result.IsFilterOn = false;
            if (device is IAttenuatorMultipleChannelDevice)
            {
                IChannelWithAttenuator attenuatedChannel = (device as IAttenuatorMultipleChannelDevice).AttenuatorChannels[(int)selectedChannelIndex];
                result.IsFilterAvailable = attenuatedChannel.IsAttenuatorAvailable;
                result.IsFilterAutomatic = attenuatedChannel.IsAttenuatorAutomatic;
                result.IsFilterOn = attenuatedChannel.IsAttenuatorOn;
            }
            else if (device is IAttenuatorSingleChannelDevice)
            {
                IAttenuatorSingleChannelDevice attenuatedSingle = device as IAttenuatorSingleChannelDevice;
                result.IsFilterAvailable = attenuatedSingle.IsAttenuatorAvailable;
                result.IsFilterAutomatic = attenuatedSingle.IsAttenuatorAutomatic;
                result.IsFilterOn = attenuatedSingle.IsAttenuatorOn;
            }


            IMultipleChannelGainSwitchableDevice gainSwitchableDevice = device as IMultipleChannelGainSwitchableDevice;
            // Read from the same channel index on gain-switchable devices, and false for any other
            // device.
            result.IsGainAutomatic = (gainSwitchableDevice != null) ? gainSwitchableDevice.GainSwitchableChannels[(int)selectedChannelIndex].Gain.Automatic : false;

            // Both DC values come from the channel's SignalOffset when the channel supports one.
            result.DCOffset = 0;
            result.IsDCSignalIsUpToDate = false; // no DC Signal -> no new clipping irrelevant value
            ISignalOffsetChannel v = selectedChannel as ISignalOffsetChannel;
            if (v != null)
            {
                result.IsDCSignalIsUpToDate = v.SignalOffset.DCSignalIsUpToDate;
                result.DCOffset = v.SignalOffset.CurrentDCSignal;
            }

            return result;
        }

        /// <summary>
        /// This analyzer works on device state, so analyzing a single trace throws
        /// NotSupportedException.
        /// </summary>
        public IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
        {
            throw new NotSupportedException();
        }

        private IAnalysisInputDataSet _inputData;

        public virtual bool IsValidInput(IAnalysisInputDataSet data,
            IAnalysisOptions options)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data", "Null data passed to DetectorSignalAnalyzer.IsValidInput.");
            }
            if (options == null)
            {
                throw new System.ArgumentNullException("options", "Null options passed to DetectorSignalAnalyzer.IsValidInput.");
            }

            // Only null arguments are rejected here; the options are cast with as and passed on,
            // and the input is valid when a device is found.
            return IsValidInputDevice(GetDeviceToAnalyze(data, options as DetectorSignalAnalysisOptions));
        }

        public void SetInputData(IAnalysisInputDataSet data)
        {
            _inputData = data;
        }

        public virtual IAnalysisResult Run(IAnalysisOptions options)
        {
            // A null options value, or one of any other type, throws ArgumentException.
            var opt = options as DetectorSignalAnalysisOptions;
            if (opt == null)
            {
                throw new System.ArgumentException("Illegal argument passed to DetectorSignalAnalyzer.Run");
            }
            // Run analyzes the device found by the same serial lookup used by
            // IsValidInput.
            IDeviceWithInterferogramSignalAnalyzer device = GetDeviceToAnalyze(_inputData, opt);
            return DoAnalysis(device, opt);
        }

        static private bool IsValidInputDevice(IDeviceWithInterferogramSignalAnalyzer testedTrace)
        {
            bool result = (testedTrace != null);
            return result;
        }
    }
}
