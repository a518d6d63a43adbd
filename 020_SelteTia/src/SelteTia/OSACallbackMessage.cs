/*
 * Turns the numeric status and error codes reported for a spectrometer into a list of ErrorMessage
 * entries and a set of boolean status flags, lets one callback message be merged into another, and
 * answers whether warnings or errors are pending. HandleFTSError, HandleStatusFlagError,
 * HandleStageStatusFlagError and HandleDetectorStatusFlagError each take one kind of raw code,
 * fetch extra detail through Module1 where a VS error bit is set, and pass it to the matching
 * Format method, which sets flags and appends messages stamped with channelIndex.
 * UpdateFromOtherCallbackMessage folds a newer message into this one: under errorMessagesLock a
 * raw-interferogram update first drops device messages and messages of its channel, then new
 * messages are added without duplicates, and status flags are OR-ed in afterwards. The series
 * field decides which flag enum a raw code is read as, and a series other than RedstoneSeries or
 * OSA200 leaves status codes undecoded.
 */
#pragma warning disable 1591

using System.Collections.Generic;

namespace SelteTia
{
    public partial class OSACallbackMessage
    {
        /// <summary>
        /// Spectrometer index passed to every Module1 query made here; SpectrometerIndex exposes it
        /// widened from ushort to uint.
        /// </summary>
        private ushort indexOfSpectrometer;

        /// <summary>
        /// Channel stamped on every ErrorMessage this object creates; for DAC and attenuation
        /// filter errors it is also written into the message text.
        /// </summary>
        private ushort channelIndex;
        /// <summary>
        /// Set by HandleFTSError from the raw update flag on accepted statuses and forced to
        /// AcquisitionStopped otherwise; when another message carrying RawInterferogram is merged
        /// in, it triggers the per-channel clear in UpdateFromOtherCallbackMessage.
        /// </summary>
        private AcquisitionUpdateFlag dataTypeUpdateFlag;
        /// <summary>
        /// NoProblems after an accepted status in HandleFTSError; after any other status it holds
        /// the raw update flag value cast to the severity enum.
        /// </summary>
        private AcquisitionErrorSeverityFlag errorSeverityFlag;
        private StatusType typeOfStatus;

        /// <summary>
        /// Last FTS status seen. HandleFTSError writes the raw status, FormatErrorCode writes the
        /// code it formats, and several status-bit branches in FormatStatusCode write
        /// InstrumentStatusError, so whichever of these ran last decides the value.
        /// </summary>
        private FTSFlag errorFlag;
        /// <summary>
        /// Decoded instrument status bits. The methods here only ever set individual flags to true,
        /// so a bit stays set once seen; noFlags is the summary, true when nothing is set.
        /// </summary>
        private StatusFlagsOSA statusFlags;
        /// <summary>
        /// Stage status bits, decoded only for RedstoneSeries; same sticky pattern and noFlags
        /// summary as statusFlags.
        /// </summary>
        private StageStatusFlagsOSA stageStatusFlags;
        /// <summary>
        /// Per-channel detector bits, decoded only for RedstoneSeries;
        /// UpdateFromOtherCallbackMessage does not merge this struct.
        /// </summary>
        private DetectorStatusFlagsOSA detectorStatusFlags;

        /// <summary>
        /// Chooses whether raw status codes are read as OSA300 or OSA200 flag enums; every Format
        /// and Handle method branches on it first.
        /// </summary>
        private InstrumentSeries series;

        /// <summary>
        /// Detailed instrument status fetched by HandleStatusFlagError when the VS error bit is
        /// set, then printed as the error code inside the VS error message; it must be fetched
        /// before FormatStatusCode runs or the message shows the previous value.
        /// </summary>
        private uint VSEStatusFlag;
        /// <summary>
        /// Stage counterpart of VSEStatusFlag, fetched by HandleStageStatusFlagError and printed in
        /// the stage VS error message.
        /// </summary>
        private uint StageVSEStatusFlag;

        /// <summary>
        /// Accumulated messages for this spectrometer; the InstrumentHas methods and the merge read
        /// or change it while holding errorMessagesLock.
        /// </summary>
        private List<ErrorMessage> errorMessageList;

        /// <summary>
        /// Monitor object guarding errorMessageList inside the InstrumentHas methods and the
        /// message part of UpdateFromOtherCallbackMessage.
        /// </summary>
        private object errorMessagesLock;

		/// <summary>
		/// Channel the RemoveAll predicate compares against; a method group passed to RemoveAll
		/// cannot take extra arguments, so the channel travels through this field and must be
		/// assigned right before RemoveAll is called.
		/// </summary>
		private ushort m_channelToDelete;

		#region "Constants"

        /// <summary>
        /// Message texts used by the Format methods. Most are stored wrapped as quote, text,
        /// period, quote, space; AddCommunicationStatusErrors stores its texts bare.
        /// </summary>
        private const string DEVICE_ERROR_COMMUNICATION_NOT_OPENED = "Communication with spectrometer not opened";
        private const string DEVICE_ERROR_FPGA_MEMORY_OVERFLOW = "Overflow of the device's fpga-memory";
        private const string DEVICE_ERROR_INSTRUMENT_STATUS_ERROR = "Instrument status error";
        private const string DEVICE_ERROR_PARAMETER_ERROR = "Parameter error";
        private const string DEVICE_ERROR_REF_NOT_MONOCHROMATIC = "Error. Reference laser measurement is not monochromatic, trying again";
        private const string DEVICE_ERROR_RESAMPLING_FAILED = "Resampling of the data failed, trying again";
        private const string DEVICE_ERROR_SPECTROMETER_NOT_FOUND = "Spectrometer not found";
        private const string DEVICE_ERROR_SPECTROMETER_UNPLUGGED = "Spectrometer unplugged";
        private const string DEVICE_ERROR_SPECTRUM_CALCULATION_FAILURE = "Failed to convert interferogram to spectrum";
        private const string DEVICE_ERROR_TIMEOUT = "Timeout";
        private const string DEVICE_ERROR_ATTENUATOR_OFF = "Detector signal is clipped while attenuation filter is manually turned Off. Auto-gain can't fix the situation. Please change the attenuation filter to Automatic control or On in the Signal window and try again";

        private const string MESSAGE_ACQUISITION_COMPLETED = "Acquisition completed";
        private const string MESSAGE_ACQUISITION_CANCELLED = "Acquisition canceled";
        private const string MESSAGE_ACQUISITION_RESTARTED = "Acquisition restarted";
        private const string MESSAGE_INTERFEROGRAM_SATURATED = "Interferogram is clipped - please change detector gain";
        private const string MESSAGE_INTERFEROGRAM_TOO_STRONG_WITH_FILTER = "Signal is too strong even using lowest gain and filter active. Consider adding an external filter";
        private const string MESSAGE_INTERFEROGRAM_SATURATED_AUTO_GAIN = "Interferogram is clipped - auto-gain will change the gain and/or offset";
        private const string MESSAGE_INTERFEROGRAM_IS_NON_LINEAR = "High intensity on detector. Power level accuracy may be low. Consider changing the attenuation filter to Automatic control or On in the Signal window";
        private const string MESSAGE_INTERFEROGRAM_IS_NON_LINEAR_WITH_FILTER = "High intensity on detector with filter activated. Power level accuracy may be low. Consider adding an external filter";
        private const string MESSAGE_INTERFEROGRAM_IS_NON_LINEAR_NO_FILTER = "High intensity on detector. Power level accuracy may be low. Consider adding an external filter";

        private const string DEVICE_STATUS_ACQUIRING = "Acquiring...  ";
        private const string DEVICE_STATUS_RUNNING_AUTO_SETUP = "Running auto-setup...  ";
        private const string DEVICE_ERROR_COMMUNICATION_FAILURE = "Communication failure with spectrometer";
        private const string DEVICE_ERROR_MISSED_PACKET = "Packets missed in communication with the device";
        private const string DEVICE_ERROR_INVALID_DATA = "Interferogram contains invalid data";
        private const string DEVICE_ERROR_PIEZO_COULD_NOT_FIND_MAXIMUM = "The piezo optimization algorithm could not find a good alignment. Restart instrument and try again";
        private const string DEVICE_ERROR_PIEZO_DATA_ACQUISITION_FAILED = "The data retrieval during the piezo optimization algorithm crashed. Restart instrument and try again";
        private const string DEVICE_ERROR_CANT_UNSTUCK = "The actuator guiding the alignment beam outside is stuck. If this message keeps appearing even after an instrument restart, contact Thorlabs Tech Support";
        /// <summary>
        /// This text and the next contain a {0} placeholder that FormatErrorCode fills with
        /// channelIndex, so channel 3 yields "on channel 3".
        /// </summary>
        private const string DEVICE_ERROR_CANT_UNSTUCK_ATTENUATIONFILTER = "The actuator controlling the attenuation filter on channel {0} is stuck. If this message keeps appearing even after an instrument restart, contact Thorlabs Tech Support";
        private const string DEVICE_ERROR_DAC_ERROR = "SPI bus write and read back values do not match on channel {0}. This might, for example, be caused by connector play or component mount/value error. If this message keeps appearing even after an instrument restart, contact Thorlabs Tech Support";
        private const string DEVICE_ERROR_ZPD_TOO_FAR = "The zero path difference (ZPD) occurs too far away from the beam splitter. Retrying with new acquisition. If this keeps happening, contact Thorlabs Tech Support";
        private const string DEVICE_ERROR_ZPD_TOO_CLOSE = "The zero path difference (ZPD) occurs too close to the beam splitter. Retrying with new acquisition. If this keeps happening, contact Thorlabs Tech Support";
        private const string DEVICE_ERROR_ZPD_CALCULATION_FAILED = "Problem calculating the zero path difference (ZPD). Retrying with new acquisition. If this keeps happening, contact Thorlabs Tech Support with a screenshot of the TraceLog (accessible with CTRL+SHIFT+E)";
        private const string DEVICE_ERROR_OPD_RANGE_SHORT = "Measured optical path difference range is too short, impossible to resample the interferogram. Retrying with new acquisition. If this keeps happening, contact Thorlabs Tech Support";
        private const string DEVICE_ERROR_BROADBAND_REFERENCE_NOT_BROADBAND = "Broadband reference is not broadband, impossible to resample the interferogram. Retrying with new acquisition. If this keeps happening, contact Thorlabs Tech Support";
        private const string DEVICE_ERROR_STITCHING_FAILED = "The spectrum stitching process failed, most likely due to an unreliable input interferogram. If this keeps happening, contact Thorlabs Tech Support";

        private const string STATUS_ERROR_USB_TRANSFER_ERROR = "USB Transfer error";
        private const string STATUS_ERROR_MOTOR_ENDPOINT_ERROR = "Motor endpoint error";
        private const string STATUS_ERROR_DC_SERVO_OVERLOAD = "DC-Servo overload warning";
        private const string STATUS_ERROR_DETECTOR_TEMPERATURE_OVERLOAD = "Detector temperature too high";
        private const string STATUS_ERROR_AIMING_BEAM_ON = "Alignment beam is turned on. Input beam is blocked";
        private const string STATUS_ERROR_AIMING_BEAM_OFF = "Alignment beam is turned off. Input beam is unblocked";
        private const string STATUS_ERROR_BIAS_ERROR = "Instrument not warmed up (detector bias error). Please try again";
        private const string STATUS_ERROR_DATA_ERROR = "Data Error, invalid data from instrument";
        private const string STATUS_ERROR_FAILED_TO_CHANGE_GAIN = "Failed to set gain level";
        private const string STATUS_ERROR_MOTOR_TIMEOUT = "Instrument Error - Timeout in motor signal, the motor might be turned off or malfunctioning";
        private const string STATUS_ERROR_REFERENCE_ERROR = "Reference Error";
        private const string STATUS_ERROR_SPECTRUM_CAN_ONLY_BE_CROPPED_WITHIN = "Spectrum can only be cropped within";
        private const string STATUS_ERROR_VS_ERROR = "Fatal internal instrument error";
        private const string STAGE_STATUS_ERROR_VS_ERROR = "Fatal internal stage error";
        private const string STAGE_STATUS_QUADRATURE_SIGNAL_ERROR = "Stage quadrature signal error. Retrying with new acquisition";
        private const string STAGE_STATUS_QUADRATURE_COUNTER_OVERLOAD = "Stage quadrature counter overload. Retrying with new acquisition";
        private const string STAGE_STATUS_CONTROL_ERROR_THRESHOLD = "The internal stage didn't move smoothly enough. Retrying with new acquisition";
        private const string STAGE_STATUS_POSITION_REFERENCE_INDEX = "Fatal internal stage error. Please restart instrument. If this keeps happening, contact Thorlabs Tech Support";
        private const string STATUS_ERROR_ZERO_FILL_CAN_ONLY_BE_ZERO_THROUGH_TWO = "Zero fill can only be 0, 1 or 2";
        private const string STATUS_ERROR_REFERENCE_LOW = "Reference laser low";
        private const string STATUS_ERROR_REFERENCE_HIGH = "Reference laser high";
        private const string STATUS_ERROR_REFERENCE_WARMING_UP = "Reference laser warming up. Wavelength accuracy not guaranteed";
        private const string STATUS_ERROR_REFERENCE_ACCURACY = "Reference laser temperature too high/low. Wavelength accuracy not guaranteed";
        private const string STATUS_ERROR_REFERENCE_FAILED_TO_RELOCK = "Reference laser needs relocking, but failed to relock";
        private const string STATUS_ERROR_MOTOR_ERROR = "Motor error";
        private const string STATUS_ERROR_SHUTTER_IN_MOTION = "Shutter is in motion, can't do acquisition";
        private const string STATUS_ERROR_SHUTTER_ERROR = "Shutter is stuck between two positions";
        private const string STATUS_ERROR_I2C_ENVIRONMENT_ERROR = "Communication error with environment sensor. Wavelength accuracy cannot be guaranteed";
        private const string STATUS_ERROR_DAC_ERROR_SPI_BUS_0 = "SPI bus write and read back values do not match on bus 0. Retrying with new acquisition! If this keeps happening, contact Thorlabs Tech Support";
        private const string STATUS_ERROR_DAC_ERROR_SPI_BUS_1 = "SPI bus write and read back values do not match on bus 1. Retrying with new acquisition! If this keeps happening, contact Thorlabs Tech Support";
        private const string STATUS_ERROR_REFERENCE_OFF = "Reference laser turned off. Retrying with new acquisition! If this keeps happening, contact Thorlabs Tech Support";

        private const string STATUS_DETECTOR_PD_TEMP_OVERLOAD = "Detector Temperature can't be controlled within its limits. This might have an effect on the data";
        #endregion

        /// <summary>
        /// Returns the list object itself rather than a copy, so later additions by this object
        /// show up in the caller's reference; the lock is taken only inside this class's own
        /// methods.
        /// </summary>
        public List<ErrorMessage> ErrorMessages
        {
            get { return errorMessageList; }
        }

        /// <summary>
        /// Whichever of HandleFTSError, FormatErrorCode or FormatStatusCode wrote errorFlag last.
        /// </summary>
        public FTSFlag LastErrorFlag
        {
            get { return errorFlag; }
        }

        public InstrumentSeries Series
        {
            get { return series; }
        }

        public StatusFlagsOSA StatusFlags
        {
            get { return statusFlags; }
        }

        public StageStatusFlagsOSA StageStatusFlags
        {
            get { return stageStatusFlags; }
        }

        /// <summary>
        /// Widens the stored ushort index to uint.
        /// </summary>
        public uint SpectrometerIndex
        {
            get { return indexOfSpectrometer; }
        }

        public ushort ChannelIndex
        {
            get { return channelIndex; }
        }

        public AcquisitionUpdateFlag LastDataTypeUpdateFlag
        {
            get { return dataTypeUpdateFlag; }
        }

        public StatusType LastTypeOfStatus
        {
            get { return typeOfStatus; }
        }

        /// <summary>
        /// Scans the list under the lock and returns true at the first Warning entry; an empty
        /// list, or one holding only errors or NoProblems entries, gives false.
        /// </summary>
        public bool InstrumentHasWarning()
        {
            lock (errorMessagesLock)
            {
                foreach (ErrorMessage errorMessage in errorMessageList)
                {
                    if (errorMessage.errorSeverity == AcquisitionErrorSeverityFlag.Warning)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if any entry has one of the three error severities; Warning and NoProblems entries
        /// such as "Acquisition completed" do not count.
        /// </summary>
        public bool InstrumentHasError()
        {
            lock (errorMessagesLock)
            {
                foreach (ErrorMessage errorMessage in errorMessageList)
                {
                    if (errorMessage.errorSeverity == AcquisitionErrorSeverityFlag.ErrorStopped ||
                        errorMessage.errorSeverity == AcquisitionErrorSeverityFlag.ErrorStillRunning ||
                        errorMessage.errorSeverity == AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only ErrorStopped counts here. For example, a list holding one ErrorStoppedCanContinue
        /// entry gives false here but true from InstrumentHasError and
        /// InstrumentHasRecoverableError.
        /// </summary>
        public bool InstrumentHasUnrecoverableError()
        {
            lock (errorMessagesLock)
            {
                foreach (ErrorMessage errorMessage in errorMessageList)
                {
                    if (errorMessage.errorSeverity == AcquisitionErrorSeverityFlag.ErrorStopped)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ErrorStillRunning or ErrorStoppedCanContinue entries count. The checks are independent,
        /// so a list holding both an ErrorStopped and an ErrorStillRunning entry makes this and
        /// InstrumentHasUnrecoverableError both return true.
        /// </summary>
        public bool InstrumentHasRecoverableError() 
        {
            lock (errorMessagesLock)
            {
                foreach (ErrorMessage errorMessage in errorMessageList)
                {
                    if (errorMessage.errorSeverity == AcquisitionErrorSeverityFlag.ErrorStillRunning ||
                        errorMessage.errorSeverity == AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Merges a newer callback message into this one: under the lock it clears stale messages
        /// on a raw interferogram and appends unseen messages, then it ORs the source's status and
        /// stage flags into this object's flags. The flag merge runs after the lock is released.
        /// Detector flags, errorFlag and dataTypeUpdateFlag of this object are not touched.
        /// </summary>
        public void UpdateFromOtherCallbackMessage(OSACallbackMessage callbackMessage)
        {
            bool foundMatchingError;

            lock (errorMessagesLock)
            {
                // A RawInterferogram update marks a new acquisition attempt on the source's
                // channel, so the clear has to happen before the source's messages are added or
                // the new messages for that channel would be removed too.
                if (callbackMessage.dataTypeUpdateFlag == AcquisitionUpdateFlag.RawInterferogram)
                {
                    // We intend to retry the acquisition and to do so no trouble from previous acquisitions should be carried around.
                    // Hence, we remove errors from previous acquisitions that might be present.
                    m_channelToDelete = callbackMessage.channelIndex;
					// Removes every device message regardless of channel, plus every message of
					// the source's channel. Example: entries (channel 0 warning), (channel 1
					// warning), (channel 1 device message) with a new raw interferogram on channel
					// 0 leave only the channel 1 warning.
					errorMessageList.RemoveAll(this.ClearThisElementOnNewRawInterferogram);
                }

                // A source without a message list contributes flags only.
                if (callbackMessage.errorMessageList != null)
                {
                    // For each incoming message a linear scan looks for an equal entry, so the
                    // cost grows with the product of both list sizes.
                    foreach (ErrorMessage errorMessage in callbackMessage.errorMessageList)
                    {
                        foundMatchingError = false;

                        foreach (ErrorMessage targetErrorMessage in errorMessageList)
                        {
                            // Matching uses ErrorMessage's == operator, so what counts as a
                            // duplicate depends on how that type defines equality.
                            if (errorMessage == targetErrorMessage)
                            {
                                foundMatchingError = true;
                                break;
                            }
                        }

                        // Only unmatched messages are appended. Since each added message joins the
                        // searched list, two equal messages in the same source produce one entry.
                        if (!foundMatchingError)
                            errorMessageList.Add(errorMessage);
                    }
                }
            }

            // Copies the source's status flags once; the lines below read from this copy and from
            // callbackMessage.statusFlags interchangeably.
            StatusFlagsOSA sourceStatusFlags = callbackMessage.statusFlags;

            // A source whose noFlags is true is skipped entirely, even if some of its individual
            // bits are set.
            if (!sourceStatusFlags.noFlags)
            {
                // x = x || y
                statusFlags.aimingBeamOn = (sourceStatusFlags.aimingBeamOn || statusFlags.aimingBeamOn) ? true : false;
                statusFlags.biasError = (callbackMessage.statusFlags.biasError || statusFlags.biasError) ? true : false;
                statusFlags.dacErrorSPIBus0 = (callbackMessage.statusFlags.dacErrorSPIBus0 || statusFlags.dacErrorSPIBus0) ? true : false;
                statusFlags.dacErrorSPIBus1 = (callbackMessage.statusFlags.dacErrorSPIBus1 || statusFlags.dacErrorSPIBus1) ? true : false;
                statusFlags.dataError = (callbackMessage.statusFlags.dataError || statusFlags.dataError) ? true : false;
                statusFlags.dcServoOverload = (callbackMessage.statusFlags.dcServoOverload || statusFlags.dcServoOverload) ? true : false;
                statusFlags.detectorTemperatureOverload = (callbackMessage.statusFlags.detectorTemperatureOverload || statusFlags.detectorTemperatureOverload) ? true : false;
                statusFlags.fpgaMemoryError = (callbackMessage.statusFlags.fpgaMemoryError || statusFlags.fpgaMemoryError) ? true : false;
                statusFlags.i2CEnvironmentError = (callbackMessage.statusFlags.i2CEnvironmentError || statusFlags.i2CEnvironmentError) ? true : false;
                statusFlags.missingPacket = (callbackMessage.statusFlags.missingPacket || statusFlags.missingPacket) ? true : false;
                statusFlags.motorEndpointError = (callbackMessage.statusFlags.motorEndpointError || statusFlags.motorEndpointError) ? true : false;
                statusFlags.motorError = (callbackMessage.statusFlags.motorError || statusFlags.motorError) ? true : false;
                statusFlags.motorTimeout = (callbackMessage.statusFlags.motorTimeout || statusFlags.motorTimeout) ? true : false;
                statusFlags.refAccuracy = (callbackMessage.statusFlags.refAccuracy || statusFlags.refAccuracy) ? true : false;
                statusFlags.refError = (callbackMessage.statusFlags.refError || statusFlags.refError) ? true : false;
                statusFlags.refHigh = (callbackMessage.statusFlags.refHigh || statusFlags.refHigh) ? true : false;
                statusFlags.refLow = (callbackMessage.statusFlags.refLow || statusFlags.refLow) ? true : false;
                statusFlags.refNotMonochromatic = (callbackMessage.statusFlags.refNotMonochromatic || statusFlags.refNotMonochromatic) ? true : false;
                statusFlags.refWarmup = (callbackMessage.statusFlags.refWarmup || statusFlags.refWarmup) ? true : false;
                statusFlags.refOff = (callbackMessage.statusFlags.refOff || statusFlags.refOff) ? true : false;
                statusFlags.shutterError = (callbackMessage.statusFlags.shutterError || statusFlags.shutterError) ? true : false;
                statusFlags.shutterInMotion = (callbackMessage.statusFlags.shutterInMotion || statusFlags.shutterInMotion) ? true : false;
                statusFlags.usbTransfer = (callbackMessage.statusFlags.usbTransfer || statusFlags.usbTransfer) ? true : false;
                statusFlags.vsError = (callbackMessage.statusFlags.vsError || statusFlags.vsError) ? true : false;
                statusFlags.tbd1 = (callbackMessage.statusFlags.tbd1 || statusFlags.tbd1) ? true : false;
                statusFlags.tbd2 = (callbackMessage.statusFlags.tbd2 || statusFlags.tbd2) ? true : false;
                statusFlags.tbd3 = (callbackMessage.statusFlags.tbd3 || statusFlags.tbd3) ? true : false;
                statusFlags.tbd4 = (callbackMessage.statusFlags.tbd4 || statusFlags.tbd4) ? true : false;
                statusFlags.tbd5 = (callbackMessage.statusFlags.tbd5 || statusFlags.tbd5) ? true : false;

                // noFlags is rebuilt from the merged bits: true only when none of the listed bits
                // is set. Example: after merging in refLow, noFlags becomes false.
                statusFlags.noFlags = (statusFlags.aimingBeamOn ||
                                       statusFlags.biasError ||
                                       statusFlags.dacErrorSPIBus0 ||
                                       statusFlags.dacErrorSPIBus1 ||
                                       statusFlags.dataError ||
                                       statusFlags.dcServoOverload ||
                                       statusFlags.detectorTemperatureOverload ||
                                       statusFlags.fpgaMemoryError ||
                                       statusFlags.i2CEnvironmentError ||
                                       statusFlags.missingPacket ||
                                       statusFlags.motorEndpointError ||
                                       statusFlags.motorError ||
                                       statusFlags.motorTimeout ||
                                       statusFlags.refAccuracy ||
                                       statusFlags.refError ||
                                       statusFlags.refHigh ||
                                       statusFlags.refLow ||
                                       statusFlags.refNotMonochromatic ||
                                       statusFlags.refWarmup ||
                                       statusFlags.refOff ||
                                       statusFlags.shutterError ||
                                       statusFlags.shutterInMotion ||
                                       statusFlags.usbTransfer ||
                                       statusFlags.vsError ||
                                       statusFlags.tbd1 ||
                                       statusFlags.tbd2 ||
                                       statusFlags.tbd3 ||
                                       statusFlags.tbd4 ||
                                       statusFlags.tbd5) == false ? true : false;
            }

            // Stage flags follow the same rules as status flags: a source with noFlags true is
            // skipped, otherwise each bit is OR-ed in.
            StageStatusFlagsOSA sourceStageStatusFlags = callbackMessage.stageStatusFlags;

            if (!sourceStageStatusFlags.noFlags)
            {
                // x = x || y
                stageStatusFlags.controlErrorThreshold = (sourceStageStatusFlags.controlErrorThreshold || stageStatusFlags.controlErrorThreshold) ? true : false;
                stageStatusFlags.vsError = (callbackMessage.stageStatusFlags.vsError || stageStatusFlags.vsError) ? true : false;
                stageStatusFlags.quadratureCounterOverload = (callbackMessage.stageStatusFlags.quadratureCounterOverload || stageStatusFlags.quadratureCounterOverload) ? true : false;
                stageStatusFlags.quadratureSignalError = (callbackMessage.stageStatusFlags.quadratureSignalError || stageStatusFlags.quadratureSignalError) ? true : false;
                stageStatusFlags.positionReferenceIndexNotDetected = (callbackMessage.stageStatusFlags.positionReferenceIndexNotDetected || stageStatusFlags.positionReferenceIndexNotDetected) ? true : false;

                // Rebuilt from the five merged stage bits; true only when all five are false.
                stageStatusFlags.noFlags = (stageStatusFlags.quadratureSignalError ||
                                            stageStatusFlags.quadratureCounterOverload ||
                                            stageStatusFlags.vsError ||
                                            stageStatusFlags.controlErrorThreshold ||
                                            stageStatusFlags.positionReferenceIndexNotDetected) == false ? true : false;
            }
        }

		/// <summary>
		/// RemoveAll predicate: true for messages on m_channelToDelete and for every device
		/// message, which are then dropped.
		/// </summary>
		private bool ClearThisElementOnNewRawInterferogram(ErrorMessage message)
		{
		    return message.channelIndex == m_channelToDelete || message.isDeviceMessage;
		}

        /// <summary>
        /// Decodes a stage status code for RedstoneSeries only. Any other series leaves
        /// stageStatusFlags unchanged. Each set bit marks its flag and appends a message stamped
        /// with channelIndex.
        /// </summary>
        private void FormatStageStatusCode(uint statusCode)
        {
            if (series == InstrumentSeries.RedstoneSeries)
            {
                // A code equal to Ok or to PowerOn goes to the else branch and sets noFlags, so a
                // heartbeat never produces messages.
                if (!((OSA300StageStatusFlags)statusCode).Equals(OSA300StageStatusFlags.Ok) &&
                    !((OSA300StageStatusFlags)statusCode).Equals(OSA300StageStatusFlags.PowerOn))	// "PowerOn" is a flag sent as headbeat before Stage Status Flags are correctly identified
                {
                    stageStatusFlags.noFlags = false;

                    if (((OSA300StageStatusFlags)statusCode).HasFlag(OSA300StageStatusFlags.StageVSError))
                    {
                        // The vsError guard means only the first code carrying this bit adds a
                        // message; later codes find the flag already set and add nothing.
                        if (stageStatusFlags.vsError != true)
                        {
                            stageStatusFlags.vsError = true;

                            ErrorMessage errorMessage = new ErrorMessage();
                            errorMessage.isDeviceMessage = true;
                            errorMessage.channelIndex = channelIndex;
                            // Example: StageVSEStatusFlag 12 gives "Fatal internal stage error
                            // (error code 12)".
                            errorMessage.errorString = string.Format("{0:S} (error code {1:D})", STAGE_STATUS_ERROR_VS_ERROR, StageVSEStatusFlag);    // add fpga status flags for error message (might be more helpful)
                            // Wrapping shown with that example: "'Fatal internal stage error
                            // (error code 12).' ".
                            errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                            errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                            errorMessageList.Add(errorMessage);
                        }
                    }

                    // Unlike the VS error bit, this bit and the next three are not guarded by
                    // their flag, so every call with the bit set appends another message.
                    if (((OSA300StageStatusFlags)statusCode).HasFlag(OSA300StageStatusFlags.QuadratureSignalError))
                    {
                        stageStatusFlags.quadratureSignalError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STAGE_STATUS_QUADRATURE_SIGNAL_ERROR;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA300StageStatusFlags)statusCode).HasFlag(OSA300StageStatusFlags.QuadratureCounterOverload))
                    {
                        stageStatusFlags.quadratureCounterOverload = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STAGE_STATUS_QUADRATURE_COUNTER_OVERLOAD;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA300StageStatusFlags)statusCode).HasFlag(OSA300StageStatusFlags.ControlErrorThreshold))
                    {
                        stageStatusFlags.controlErrorThreshold = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STAGE_STATUS_CONTROL_ERROR_THRESHOLD;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    // Position reference index errors are ErrorStopped, while the quadrature and
                    // control-threshold ones above are Warning.
                    if (((OSA300StageStatusFlags)statusCode).HasFlag(OSA300StageStatusFlags.PosRefIndexNotDetected))
                    {
                        stageStatusFlags.positionReferenceIndexNotDetected = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STAGE_STATUS_POSITION_REFERENCE_INDEX;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }

                    if (errorMessageList.Count == 0 && ((OSA300StageStatusFlags)statusCode).Equals(OSA300StageStatusFlags.Ok))
                    {
                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = string.Format("Unknown instrument status: {0:D}.", statusCode);
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }
                }
                else
                {
                    // Sets noFlags to true but leaves the individual stage bits as they were, so
                    // earlier bits can still read true while noFlags is true.
                    stageStatusFlags.noFlags = true;
                }
            }
        }

        /// <summary>
        /// Decodes an instrument status code through the OSA300 flags for RedstoneSeries or the
        /// OSA200 flags for OSA200; each set bit marks its flag and appends a message. Many
        /// branches also set errorFlag to InstrumentStatusError. For any other series nothing
        /// changes.
        /// </summary>
        private void FormatStatusCode(uint statusCode)
        {
            if (series == InstrumentSeries.RedstoneSeries)
            {
                // A code equal to Ok sets only noFlags; previously set bits stay true.
                if(((OSA300InstrumentStatusFlags)statusCode).Equals(OSA300InstrumentStatusFlags.Ok))
                {
                    statusFlags.noFlags = true;
                }
                else
                {
                    // Any non-Ok code clears noFlags before the bits are examined, even if none of
                    // the checked bits is set.
                    statusFlags.noFlags = false;

                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.VSError))
                    {
                        // As with the stage VS error, only the first code with this bit adds a
                        // message while vsError stays true.
                        if (statusFlags.vsError != true)
                        {
                            statusFlags.vsError = true;

                            ErrorMessage errorMessage = new ErrorMessage();
                            errorMessage.isDeviceMessage = true;
                            errorMessage.channelIndex = channelIndex;
                            // Example: VSEStatusFlag 7 gives "Fatal internal instrument error
                            // (error code 7)" before wrapping.
                            errorMessage.errorString = string.Format("{0:S} (error code {1:D})", STATUS_ERROR_VS_ERROR, VSEStatusFlag);
                            errorFlag = FTSFlag.InstrumentStatusError;
                            errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                            errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                            errorMessageList.Add(errorMessage);
                        }
                    }

                    // On Redstone a data error is ErrorStillRunning; the OSA200 branch below
                    // records the same text as ErrorStopped.
                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.DataError))
                    {
                        statusFlags.dataError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_DATA_ERROR;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStillRunning;

                        errorMessageList.Add(errorMessage);
                    }

                    // Reference warm-up and accuracy bits only produce warnings and leave
                    // errorFlag unchanged.
                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.ReferenceWarmingUp))
                    {
                        statusFlags.refWarmup = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_REFERENCE_WARMING_UP;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.ReferenceAccuracy))
                    {
                        statusFlags.refAccuracy = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_REFERENCE_ACCURACY;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    // Both shutter bits also set aimingBeamOn, so the aiming-beam flag reads true
                    // while the shutter moves or is stuck, without a separate aiming-beam message.
                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.ShutterInMotion))
                    {
                        statusFlags.shutterInMotion = true;
                        statusFlags.aimingBeamOn = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_SHUTTER_IN_MOTION;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.ShutterError))
                    {
                        statusFlags.shutterError = true;
                        statusFlags.aimingBeamOn = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_SHUTTER_ERROR;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    // The motor error is the only OSA300 instrument bit here, apart from VS error,
                    // recorded as ErrorStopped.
                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.MotorError))
                    {
                        statusFlags.motorError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_MOTOR_ERROR;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }

                    // The environment sensor bit is a warning and leaves errorFlag unchanged.
                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.I2CEnvironmentError))
                    {
                        statusFlags.i2CEnvironmentError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_I2C_ENVIRONMENT_ERROR;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    // Both SPI bus bits and the reference-off bit are ErrorStillRunning and set
                    // errorFlag to InstrumentStatusError.
                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.DACErrorSPIBus0))
                    {
                        statusFlags.dacErrorSPIBus0 = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_DAC_ERROR_SPI_BUS_0;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStillRunning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.DACErrorSPIBus1))
                    {
                        statusFlags.dacErrorSPIBus1 = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_DAC_ERROR_SPI_BUS_1;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStillRunning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA300InstrumentStatusFlags)statusCode).HasFlag(OSA300InstrumentStatusFlags.ReferenceOff))
                    {
                        statusFlags.refOff = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_REFERENCE_OFF;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStillRunning;

                        errorMessageList.Add(errorMessage);
                    }

                    //Note: tbd flags are not checked
                }
            }
            else if (series == InstrumentSeries.OSA200)
            {
                if(((OSA200InstrumentStatusFlags)statusCode).Equals(OSA200InstrumentStatusFlags.Ok))
                {
                    statusFlags.noFlags = true;
                }
                else
                {
                    statusFlags.noFlags = false;

                    // Motor timeout is ErrorStopped and sets errorFlag.
                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.MotorTimeout))
                    {
                        statusFlags.motorTimeout = true;   

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_MOTOR_TIMEOUT;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }

                    // Unlike the Redstone branch, no vsError guard here, so each code with this
                    // bit appends another VS error message.
                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.VSError))
                    {
                        statusFlags.vsError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = string.Format("{0:S} (error code {1:D})", STATUS_ERROR_VS_ERROR, VSEStatusFlag);
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }

                    // Reference and bias errors are ErrorStopped and set errorFlag.
                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.ReferenceError))
                    {
                        statusFlags.refError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_REFERENCE_ERROR;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.BiasError))
                    {
                        statusFlags.biasError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_BIAS_ERROR;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }

                    // Detector temperature, DC servo, reference low, high and warm-up bits are all
                    // warnings and leave errorFlag alone.
                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.DetectorTemperatureOverload))
                    {
                        statusFlags.detectorTemperatureOverload = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_DETECTOR_TEMPERATURE_OVERLOAD;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.DCServoOverload))
                    {
                        statusFlags.dcServoOverload = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_DC_SERVO_OVERLOAD;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.ReferenceLow))
                    {
                        statusFlags.refLow = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_REFERENCE_LOW;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.ReferenceHigh))
                    {
                        statusFlags.refHigh = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_REFERENCE_HIGH;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.ReferenceWarmingUp))
                    {
                        statusFlags.refWarmup = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_REFERENCE_WARMING_UP;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    // USB transfer and motor endpoint bits are ErrorStopped and set errorFlag.
                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.USBTransferError))
                    {
                        statusFlags.usbTransfer = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_USB_TRANSFER_ERROR;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }

                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.MotorEndpointError))
                    {
                        statusFlags.motorEndpointError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_MOTOR_ENDPOINT_ERROR;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }

                        // The aiming beam bit gives only a warning, with no change to errorFlag.
                        if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.AimingBeamOn))
                    {
                        statusFlags.aimingBeamOn = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;

                        errorMessage.errorString = STATUS_ERROR_AIMING_BEAM_ON;

                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                        errorMessageList.Add(errorMessage);
                    }

                    // On OSA200 the data error is ErrorStopped, compared with ErrorStillRunning
                    // for the same text on Redstone.
                    if (((OSA200InstrumentStatusFlags)statusCode).HasFlag(OSA200InstrumentStatusFlags.DataError))
                    {
                        statusFlags.dataError = true;

                        ErrorMessage errorMessage = new ErrorMessage();
                        errorMessage.isDeviceMessage = true;
                        errorMessage.channelIndex = channelIndex;
                        errorMessage.errorString = STATUS_ERROR_DATA_ERROR;
                        errorFlag = FTSFlag.InstrumentStatusError;
                        errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                        errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                        errorMessageList.Add(errorMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes a per-channel detector status for RedstoneSeries only. Of the checked bits only
        /// PDTempOverload yields a message; the others just set their flags.
        /// </summary>
        private void FormatChannelStatusCode(uint statusCode)
        {
            if (series == InstrumentSeries.RedstoneSeries)
            {
                if (((OSA300DetectorStatus)statusCode).Equals(OSA300DetectorStatus.Ok))
                {
                    // Ok sets noFlags but leaves earlier detector bits true.
                    detectorStatusFlags.noFlags = true;
                }
                else
                {
                    detectorStatusFlags.noFlags = false;
                   
                    if (((OSA300DetectorStatus)statusCode).HasFlag(OSA300DetectorStatus.PDTempOverload))
                    {
                        // The flag guard keeps this warning to one message while pdTempOverload
                        // stays true; being a channel message, it is removed when a raw
                        // interferogram arrives for its channel.
                        if (detectorStatusFlags.pdTempOverload != true)
                        {
                            detectorStatusFlags.pdTempOverload = true;

                            ErrorMessage errorMessage = new ErrorMessage();
                            errorMessage.isDeviceMessage = false;   // Channel-related, not device error!
                            errorMessage.channelIndex = channelIndex;
                            errorMessage.errorString = STATUS_DETECTOR_PD_TEMP_OVERLOAD;
                            errorMessage.errorString = "'" + errorMessage.errorString + ".' ";
                            errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                            errorMessageList.Add(errorMessage);
                        }
                    }
                    // Bias overload, DAC error, attenuator moving and anti-aliasing filter bits
                    // only record flags, with no message.
                    if (((OSA300DetectorStatus)statusCode).HasFlag(OSA300DetectorStatus.BiasOverload))
                    {
                        if (detectorStatusFlags.biasOverload != true)
                        {
                            detectorStatusFlags.biasOverload = true;
                        }
                    }

                    if (((OSA300DetectorStatus)statusCode).HasFlag(OSA300DetectorStatus.DACError))
                    {
                        if (detectorStatusFlags.dacError != true)
                        {
                            detectorStatusFlags.dacError = true;
                        }
                    }

                    if (((OSA300DetectorStatus)statusCode).HasFlag(OSA300DetectorStatus.AttenuatorMoving))
                    {
                        if (detectorStatusFlags.attenuatorMoving != true)
                        {
                            detectorStatusFlags.attenuatorMoving = true;
                        }
                    }

                    if (((OSA300DetectorStatus)statusCode).HasFlag(OSA300DetectorStatus.FilterActivated))
                    {
                        if (detectorStatusFlags.filterActiveAntiAliasing != true)
                        {
                            detectorStatusFlags.filterActiveAntiAliasing = true;
                        }
                    }

                    //Note: tbd flags are not checked
                }
            }
        }

        /// <summary>
        /// Maps one FTS error code to a message with text, device-or-channel scope and severity,
        /// and always appends exactly one entry, even for NoProblems codes.
        /// </summary>
        private void FormatErrorCode(FTSFlag errorCode)
        {
            // After this line errorFlag equals errorCode, so the switch below works on the code
            // just passed in.
            if (errorFlag != errorCode)
                errorFlag = errorCode;

            // Each message is stamped with the current channelIndex; the isDeviceMessage choice in
            // each case decides whether a later raw-interferogram clear removes it for every
            // channel or only for this one.
            ErrorMessage errorMessage = new ErrorMessage();
            errorMessage.channelIndex = channelIndex;

            switch (errorFlag)
            {
                // Communication, memory, parameter and device-presence failures are device
                // messages with ErrorStopped severity.
                case FTSFlag.MissedPacket:
                {
                    errorMessage.errorString = DEVICE_ERROR_MISSED_PACKET;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.CommunicationNotOpened:
                {
                    errorMessage.errorString = DEVICE_ERROR_COMMUNICATION_NOT_OPENED;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.CommunicationFailure:
                {
                    errorMessage.errorString = DEVICE_ERROR_COMMUNICATION_FAILURE;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.FPGAMemoryOverflow:
                {
                    errorMessage.errorString = DEVICE_ERROR_FPGA_MEMORY_OVERFLOW;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.InstrumentStatusError:
                {
                    errorMessage.errorString = DEVICE_ERROR_INSTRUMENT_STATUS_ERROR;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.ParamError:
                {
                    errorMessage.errorString = DEVICE_ERROR_PARAMETER_ERROR;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.SpectrometerNotFound:
                {
                    errorMessage.errorString = DEVICE_ERROR_SPECTROMETER_NOT_FOUND;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.SpectrometerUnplugged:
                {
                    errorMessage.errorString = DEVICE_ERROR_SPECTROMETER_UNPLUGGED;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.TimeOut:
                {
                    errorMessage.errorString = DEVICE_ERROR_TIMEOUT;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                // This code and the next both produce the spectrum conversion text, as
                // channel-scoped warnings.
                case FTSFlag.SpectrumCalculationFailure:
                {
                    errorMessage.errorString = DEVICE_ERROR_SPECTRUM_CALCULATION_FAILURE;
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                    break;
                }

				case FTSFlag.ERROR_CALCULATION_FAILURE:
				{
					errorMessage.errorString = DEVICE_ERROR_SPECTRUM_CALCULATION_FAILURE;
					errorMessage.isDeviceMessage = false;
					errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

					break;
				}

				// Canceled, finished and restarted codes are stored with NoProblems, so they
				// appear in ErrorMessages but are not counted by any InstrumentHas method.
				case FTSFlag.AcquisitionCanceled:
				{
					errorMessage.errorString = MESSAGE_ACQUISITION_CANCELLED;
					errorMessage.isDeviceMessage = true;
					errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.NoProblems;

					break;
				}

                case FTSFlag.AimingBeamOn:
                {
                    errorMessage.errorString = STATUS_ERROR_AIMING_BEAM_ON;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                    break;
                }

                case FTSFlag.FINISHED:
                {
                    errorMessage.errorString = MESSAGE_ACQUISITION_COMPLETED;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.NoProblems;

                    break;
                }

                // Resampling and non-monochromatic reference failures are device warnings.
                case FTSFlag.ResamplingFailed:
                {
                    errorMessage.errorString = DEVICE_ERROR_RESAMPLING_FAILED;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                    break;
                }

                case FTSFlag.RefNotMonochromatic:
                {
                    errorMessage.errorString = DEVICE_ERROR_REF_NOT_MONOCHROMATIC;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.Warning;

                    break;
                }

                // Piezo and stuck-actuator failures are device messages with ErrorStopped
                // severity.
                case FTSFlag.PiezoCouldNotFindMaximum:
                {
                    errorMessage.errorString = DEVICE_ERROR_PIEZO_COULD_NOT_FIND_MAXIMUM;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.PiezoDataAcquisitionFailed:
                {
                    errorMessage.errorString = DEVICE_ERROR_PIEZO_DATA_ACQUISITION_FAILED;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.CantUnstuck:
                {
                    errorMessage.errorString = DEVICE_ERROR_CANT_UNSTUCK;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                // Example: channelIndex 2 gives "...do not match on channel 2. ..."; the message
                // is channel-scoped, so a new raw interferogram on channel 2 removes it.
                case FTSFlag.DACError:
                {
                    errorMessage.errorString = string.Format(DEVICE_ERROR_DAC_ERROR, channelIndex);
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.CantUnstuckAttenuationFilter:
                {
                    errorMessage.errorString = string.Format(DEVICE_ERROR_CANT_UNSTUCK_ATTENUATIONFILTER, channelIndex);
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                // The broadband, OPD and ZPD failures are channel-scoped ErrorStoppedCanContinue
                // messages, which InstrumentHasRecoverableError reports.
                case FTSFlag.BroadbandReferenceNotBroadband:
                {
                    errorMessage.errorString = DEVICE_ERROR_BROADBAND_REFERENCE_NOT_BROADBAND;
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue;

                    break;
                }

                case FTSFlag.OPDRangeShort:
                {
                    errorMessage.errorString = DEVICE_ERROR_OPD_RANGE_SHORT;
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue;

                    break;
                }

                case FTSFlag.ZPDTooClose:
                {
                    errorMessage.errorString = DEVICE_ERROR_ZPD_TOO_CLOSE;
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue;

                    break;
                }

                case FTSFlag.ZPDTooFar:
                {
                    errorMessage.errorString = DEVICE_ERROR_ZPD_TOO_FAR;
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue;

                    break;
                }

                case FTSFlag.ZPDCalculationFailed:
                {
                    errorMessage.errorString = DEVICE_ERROR_ZPD_CALCULATION_FAILED;
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue;

                    break;
                }

                // Stitching failure has the same severity as the group above but is a device
                // message, so any raw interferogram clears it.
                case FTSFlag.StitchingFailed:
                {
                    errorMessage.errorString = DEVICE_ERROR_STITCHING_FAILED;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStoppedCanContinue;

                    break;
                }

                // Attenuator-off clipping is channel-scoped but ErrorStopped, so it counts as
                // unrecoverable.
                case FTSFlag.AttenuatorOff:
                {
                    errorMessage.errorString = DEVICE_ERROR_ATTENUATOR_OFF;
                    errorMessage.isDeviceMessage = false;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.ReferenceFailedToRelock:
                {
                    errorMessage.errorString = STATUS_ERROR_REFERENCE_FAILED_TO_RELOCK;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }

                case FTSFlag.RestartingSweep:
                {
                    errorMessage.errorString = MESSAGE_ACQUISITION_RESTARTED;
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.NoProblems;

                    break;
                }

                // Any other code is a device ErrorStopped message with its numeric value, e.g.
                // code 99 gives "Unknown error. Error code given: 99".
                default:
                {
                    errorMessage.errorString = string.Format("Unknown error. Error code given: {0:D}", errorFlag);
                    errorMessage.isDeviceMessage = true;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    break;
                }
            }

            // Example: "Timeout" is stored as "'Timeout.' ".
            errorMessage.errorString = "'" + errorMessage.errorString + ".' ";

            errorMessageList.Add(errorMessage);
        }

        /// <summary>
        /// Handles one acquisition callback. The status is stored in errorFlag first; accepted
        /// statuses keep the update flag as the data type, and any other status is formatted into a
        /// message and marks the acquisition stopped.
        /// </summary>
        private void HandleFTSError(uint updateFlag, uint status)
        {
            errorFlag = (FTSFlag)status;

            // Valid acquisitions
            switch(status)
            {
                // Success, completion, informational and interferogram clipping or non-linearity
                // statuses are accepted here, and none of them adds an ErrorMessage.
                case (uint)FTSFlag.SUCCESS:							// Raw data updated
                case (uint)FTSFlag.FINISHED:						// Everything finished
                case (uint)FTSFlag.AcquisitionMessage:              // Informational message passed by callback
                case (uint)FTSFlag.INTERFEROGRAM_SATURATED_AUTO_GAIN:
                case (uint)FTSFlag.INTERFEROGRAM_IS_NON_LINEAR:
                case (uint)FTSFlag.INTERFEROGRAM_TOO_STRONG_WITH_FILTER:
                case (uint)FTSFlag.INTERFEROGRAM_CLIPPED:
                case (uint)FTSFlag.INTERFEROGRAM_IS_NON_LINEAR_WITH_FILTER:
                case (uint)FTSFlag.INTERFEROGRAM_IS_NON_LINEAR_NO_FILTER:
                {
                    // Everything is running fine
                    dataTypeUpdateFlag = (AcquisitionUpdateFlag)updateFlag;
                    // The accepted path resets the stored severity to NoProblems even if earlier
                    // messages in the list carry errors.
                    errorSeverityFlag = AcquisitionErrorSeverityFlag.NoProblems;
                    break;
                }
                // FormatErrorCode runs first and overwrites errorFlag with the same status value.
                default:
                {
                    // Errors
                    FormatErrorCode((FTSFlag)status);

                    dataTypeUpdateFlag = AcquisitionUpdateFlag.AcquisitionStopped;
                    // On this path the update flag value is reinterpreted as the severity enum,
                    // and the data type becomes AcquisitionStopped.
                    errorSeverityFlag = (AcquisitionErrorSeverityFlag)updateFlag;
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the detailed status when the series' VS error bit is set and only then formats the
        /// code, so the VS error message prints the fresh detail value.
        /// </summary>
        private void HandleStatusFlagError(uint status)
        {
            // Get more information
            switch (series)
            {
                case InstrumentSeries.OSA200:
                    {
                        if (((OSA200InstrumentStatusFlags)status).HasFlag(OSA200InstrumentStatusFlags.VSError))
                        {
                            // Same query in both branches; only the bit layout used to test for
                            // the VS error differs by series.
                            VSEStatusFlag = Module1.FTS_GetInstrumentProperty_DetailedInstrumentStatus(indexOfSpectrometer);
                        }

                        break;
                    }

                case InstrumentSeries.RedstoneSeries:
                    {
                        if (((OSA300InstrumentStatusFlags)status).HasFlag(OSA300InstrumentStatusFlags.VSError))
                        {
                            VSEStatusFlag = Module1.FTS_GetInstrumentProperty_DetailedInstrumentStatus(indexOfSpectrometer);
                        }

                        break;
                    }
            }

            // Format status code
            FormatStatusCode(status);
        }

        /// <summary>
        /// Stage counterpart of HandleStatusFlagError, and only for RedstoneSeries; for other
        /// series neither the detail query nor the formatting runs.
        /// </summary>
        private void HandleStageStatusFlagError(uint status)
        {
            // Get more information
            if (series == InstrumentSeries.RedstoneSeries)
            {
                if (((OSA300StageStatusFlags)status).HasFlag(OSA300StageStatusFlags.StageVSError))
                {
                    // Fetched before FormatStageStatusCode so the stage VS error message carries
                    // this value.
                    StageVSEStatusFlag = Module1.FTS_GetInstrumentProperty_DetailedInstrumentStatus(indexOfSpectrometer);
                }

                // Format status code
                FormatStageStatusCode(status);
            }
        }

        // since 2018-03-28, we are using flags for detector status flags
        // Note: this is a channel flag (!)
        private void HandleDetectorStatusFlagError(uint status)
        {
            // Detector status is decoded only for RedstoneSeries; other series ignore it.
            if (series == InstrumentSeries.RedstoneSeries)
            {
                FormatChannelStatusCode(status);
            }
        }

        // This function can determine, whether there was a communication problem with the attached spectrometer
        private void AddCommunicationStatusErrors()
        {
            // Asks Module1 for the spectrometer's communication status and reads the returned
            // number as an FTSFlag.
            FTSFlag attachedCommStatus = (FTSFlag)Module1.FTS_GetInstrumentProperty_CommunicationStatus(indexOfSpectrometer);

            switch(attachedCommStatus)
            {
                // These four values count as working communication and add nothing.
                case FTSFlag.InstrumentStatusError:
                case FTSFlag.FINISHED:
                case FTSFlag.SUCCESS:
                case FTSFlag.RestartingSweep:
                {
                    // No communication error
                    break;
                }

                default:
                {
                    string errorString;

                    // Not-found and unplugged map to the same unplugged text; any other value
                    // falls through to a text carrying its number, e.g. 42 gives "Communication
                    // problem with unknown error status: 42".
                    if (attachedCommStatus == FTSFlag.CommunicationNotOpened)
                        errorString = DEVICE_ERROR_COMMUNICATION_NOT_OPENED;
                    else if(attachedCommStatus == FTSFlag.SpectrometerNotFound || attachedCommStatus == FTSFlag.SpectrometerUnplugged)
                        errorString = DEVICE_ERROR_SPECTROMETER_UNPLUGGED;
                    else if (attachedCommStatus == FTSFlag.CommunicationFailure)
                        errorString = DEVICE_ERROR_COMMUNICATION_FAILURE;
                    else if (attachedCommStatus == FTSFlag.FPGAMemoryOverflow)
                        errorString = DEVICE_ERROR_FPGA_MEMORY_OVERFLOW;
                    else if (attachedCommStatus == FTSFlag.MissedPacket)
                        errorString = DEVICE_ERROR_MISSED_PACKET;
                    else
                        errorString = string.Format("Communication problem with unknown error status: {0:D}", attachedCommStatus);

                    // Each call with a failing status appends another ErrorStopped device message,
                    // stored without the quote-and-period wrapping the Format methods apply.
                    ErrorMessage errorMessage = new ErrorMessage();
                    errorMessage.isDeviceMessage = true;
                    errorMessage.channelIndex = channelIndex;
                    errorMessage.errorString = errorString;
                    errorMessage.errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped;

                    errorMessageList.Add(errorMessage);

                    break;
                }
            }
        }

        /// <summary>
        /// ORs sourceFlag into targetFlag and reports the result. Example: target false, source
        /// true sets target true and returns true; both false leaves false and returns false.
        /// </summary>
        private bool UpdateField(ref bool targetFlag, bool sourceFlag)
        {
            byte orResult = (byte)((targetFlag || sourceFlag) ? 1 : 0);
            targetFlag = (orResult != 0);

            return orResult == 1;
        }
    }
}
