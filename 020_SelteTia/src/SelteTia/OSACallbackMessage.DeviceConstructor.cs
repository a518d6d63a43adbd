using System.Collections.Generic;

namespace SelteTia
{
    /// <summary>
    /// Builds the message of one acquisition callback from the device it came from.
    /// </summary>
    public partial class OSACallbackMessage
    {
        /// <summary>
        /// The status is read as the type says: an FTS code, or the instrument, stage or
        /// detector status word.
        /// </summary>
        public OSACallbackMessage(IDeviceInterface device, uint channel, UpdateFlags updateFlag, uint status, CallbackMessageStatusType typeOfStatus)
        {
            errorMessagesLock = new object();
            errorMessageList = new List<ErrorMessage>();
            statusFlags = new StatusFlagsOSA();
            stageStatusFlags = new StageStatusFlagsOSA();
            detectorStatusFlags = new DetectorStatusFlagsOSA();
            indexOfSpectrometer = (ushort)device.IndexOfSpectrometer;
            channelIndex = (ushort)channel;
            series = device.GetInstrumentSeries();
            this.typeOfStatus = (StatusType)typeOfStatus;
            dataTypeUpdateFlag = (AcquisitionUpdateFlag)updateFlag;
            errorSeverityFlag = AcquisitionErrorSeverityFlag.NoProblems;
            switch (typeOfStatus)
            {
                case CallbackMessageStatusType.InstrumentStatus:
                    HandleStatusFlagError(status);
                    break;
                case CallbackMessageStatusType.StageStatus:
                    HandleStageStatusFlagError(status);
                    break;
                case CallbackMessageStatusType.DetectorStatus:
                    HandleDetectorStatusFlagError(status);
                    break;
                default:
                    HandleFTSError((uint)updateFlag, status);
                    AddCommunicationStatusErrors();
                    break;
            }
        }
    }
}
