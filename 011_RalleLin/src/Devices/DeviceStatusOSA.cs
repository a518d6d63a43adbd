/*
 * Tracks device-wide status: which of three exclusive activities is running (single acquisition,
 * continuous acquisition, auto setup) and the latest instrument callback message with its errors
 * and flags. UpdateInstrumentStatus replaces or merges that message. GetShortStatusString and
 * GetDeviceStatusLevel turn the message and the activity flags into a message list and a health
 * level. A null held message is handled by those two methods and by IsAimingBeamOn.
 */
using System.Collections.Generic;
using SelteTia;

namespace RalleLin.Devices {
    public class DeviceStatusOSA : IDeviceStatus {

        public static readonly string MessageAcquiring = "Acquiring...  ";
        public static readonly string MessageAutoSetupRunning = "Running auto setup...  ";
        
        
        public DeviceStatusOSA( OSACallbackMessage initCallbackMessage ) {
            this.Statuses = initCallbackMessage;
            this.IsAcquiringSingleSpec = false;
            this.IsAcquiringContinouslySpec = false;
            this.IsRunningAutoSetup = false;
            this.RemainingAcquisitions = -1;

        }


        #region Public properties

        public OSACallbackMessage Statuses { get; private set; }

        /// <summary>
        /// The three activity setters keep at most one activity true: setting one to true clears
        /// the other two, while setting one to false clears only itself.
        /// </summary>
        public bool SingleAcquisitionRunning { get { return this.IsAcquiringSingleSpec; } set { this.IsAcquiringSingleSpec = value; if( value ) { this.IsAcquiringContinouslySpec = false; this.IsRunningAutoSetup = false; } } }

        public bool ContinuousAcquisitionRunning { get { return this.IsAcquiringContinouslySpec; } set { this.IsAcquiringContinouslySpec = value; if( value ) { this.IsAcquiringSingleSpec = false; this.IsRunningAutoSetup = false; } } }

        public int RemainingAcquisitions { get; set; }

        public bool AutoSetupRunning { get { return this.IsRunningAutoSetup; } set { this.IsRunningAutoSetup = value; if( value ) { this.IsAcquiringSingleSpec = false; this.IsAcquiringContinouslySpec = false; } } }

        /// <summary>
        /// False when no callback message is held.
        /// </summary>
        public bool IsAimingBeamOn => null != this.Statuses && this.Statuses.StatusFlags.aimingBeamOn;

        private bool IsAcquiringSingleSpec { get; set; }

        private bool IsAcquiringContinouslySpec { get; set; }

        private bool IsRunningAutoSetup { get; set; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Requires Statuses to be non-null; GetShortStatusString checks this before each call.
        /// </summary>
        public virtual List<ErrorMessage> GetInstrumentStatusString() {
            return this.Statuses.ErrorMessages;
        }

        /// <summary>
        /// An instrument error takes precedence, and then only the instrument messages are
        /// returned. Otherwise the list opens with one Info entry for the running activity
        /// (acquiring, then auto setup, checked in that order, or an entry with empty text when
        /// idle). The instrument messages follow it if a callback message is held.
        /// </summary>
        public List<ErrorMessage> GetShortStatusString() {

            if ( null != Statuses) {
                if( Statuses.InstrumentHasError() ) {
                    return this.GetInstrumentStatusString();
                }
            }

            List<ErrorMessage> retString;

            if( this.ContinuousAcquisitionRunning || this.SingleAcquisitionRunning ) {

                retString = new List<ErrorMessage>() {
                    new ErrorMessage() {
                        isDeviceMessage = true,
                        channelIndex = 0,
                        errorString = MessageAcquiring,
                        errorSeverity = AcquisitionErrorSeverityFlag.Info
                    }
                };

                if( null != this.Statuses ) {
                    retString.AddRange( this.GetInstrumentStatusString() );
                }

                return retString;
            }

            if( this.AutoSetupRunning ) {

                retString = new List<ErrorMessage>() {
                    new ErrorMessage() {
                        isDeviceMessage = true,
                        channelIndex = 0,
                        errorString = MessageAutoSetupRunning,
                        errorSeverity = AcquisitionErrorSeverityFlag.Info
                    }
                };

                if( null != this.Statuses ) {
                    retString.AddRange( this.GetInstrumentStatusString() );
                }

                return retString;
            }

            retString = new List<ErrorMessage>() {
                new ErrorMessage() {
                    isDeviceMessage = true,
                    channelIndex = 0,
                    errorString = "",
                    errorSeverity = AcquisitionErrorSeverityFlag.Info
                }
            };

            if( null != this.Statuses ) {
                retString.AddRange( this.GetInstrumentStatusString() );
            }

            return retString;
        }

        /// <summary>
        /// Maps the held message to a health level, checking errors before warnings: an
        /// unrecoverable error gives Error, any other error ErrorCanContinue, and a warning alone
        /// Warning. No message, or one with neither errors nor warnings, gives Good.
        /// </summary>
        public DeviceHealthLevel GetDeviceStatusLevel() {

            if( null != this.Statuses ) {
                if( this.Statuses.InstrumentHasError() ) {
                    if( this.Statuses.InstrumentHasUnrecoverableError() ) {
                        return DeviceHealthLevel.Error;
                    }
                    return DeviceHealthLevel.ErrorCanContinue;
                }


                if( this.Statuses.InstrumentHasWarning() ) {
                    return DeviceHealthLevel.Warning;
                }
            }

            return DeviceHealthLevel.Good;
        }

        /// <summary>
        /// With shouldReset the incoming message replaces the held one outright, even a null one,
        /// after which the status reports Good and no aiming beam. Without it the incoming message
        /// is merged into the held one, or adopted when none is held yet.
        /// </summary>
        public void UpdateInstrumentStatus( OSACallbackMessage callbackMessage, bool shouldReset ) {

            if( shouldReset ) {
                this.Statuses = callbackMessage;
            }
            else {
                if( null != Statuses ) {
                    this.Statuses.UpdateFromOtherCallbackMessage( callbackMessage );
                }
                else {
                    Statuses = callbackMessage;
                }
            }
        }

        #endregion Public methods
    }
}
