/*
 * Base class for a selectable device setting on one OSA channel whose values are small integers,
 * each paired with a named SingleDeviceMode in m_modes. Subclasses supply the raw read and write
 * and the value range. This class clamps reads into range, resolves mode names to values, and
 * turns a failed write into a logged DeviceFailureException. Each write first notifies the owning
 * OSA of the change by ModeName, then issues the command. m_modes must be filled before
 * enumeration, ListAll, Current or name lookup, since they read it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using SelteTia;





namespace RalleLin.Devices {
    abstract class OSADeviceMode : DiscreteSelectableDeviceMode {

        protected IDeviceInterface _deviceInterface;

        protected OSA osaDevice;

        protected ushort _channelIndex;

        /// <summary>
        /// Current indexes this list by the clamped value, so each entry's position must equal its
        /// value.
        /// </summary>
        protected List<SingleDeviceMode> m_modes;

        #region Public properties

        public abstract bool Enabled { get; }

        #endregion Public properties


        public abstract int MaximumValue();


        /// <summary>
        /// Rejects a null interface or owner. The channel check lets any index up to and including
        /// NumberOfChannels through.
        /// </summary>
        protected OSADeviceMode( IDeviceInterface deviceInterface, OSA owner, ushort channelIndex ) {

            if(deviceInterface == null ) {
                throw new ArgumentNullException( "deviceInterface", "The device interface must not be null." );
            }

            if( null == owner) {
                throw new ArgumentNullException( "owner", "The OSA Device must not be null." );
            }

            if( channelIndex < 0 || channelIndex > (deviceInterface).NumberOfChannels)     {
                throw new ArgumentOutOfRangeException( "channelIndex", "The channel index is out of range." );
            }

            this._deviceInterface = deviceInterface;

            this.osaDevice = owner;

            this._channelIndex = channelIndex;
        }

              
        protected abstract string ModeName { get; }


        protected abstract string UserFriendlyModeName { get; }


        /// <summary>
        /// Returns the current value
        /// </summary>
        protected abstract Int32 ReadCurrentValue();

        protected abstract OperationResult SetCurrentValue( Int32 newValue );

        protected abstract OperationResult SetCurrentValueAsynchronously( Int32 newValue );


        #region Public methods

        public virtual IEnumerator<SingleDeviceMode> GetEnumerator() {
            return m_modes.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public virtual Int32 MinimumValue() { return 0; } // basic is just zero, but its virtual so someone can expand it

        /// <summary>
        /// Returns the current mode of the fts - synchronously
        /// </summary>
        public Int32 CurrentValue() {

            // Out-of-range readings are logged as errors and clamped rather than thrown, so
            // callers get a value inside [MinimumValue, MaximumValue] when the minimum does not
            // exceed the maximum. Example: with a maximum of 3, a reading of 7 logs and returns 3;
            // with the default minimum of 0, a reading of -2 returns 0.
            var currentMode = this.ReadCurrentValue();


            // check that currentMode is within range so the calling functions can be ambivalent about what kind of mode this is.
            if( currentMode > this.MaximumValue()) {
                TraceLogGUI.AddTrace( TraceLogLevel.Error, "Invalid value (" + currentMode + ") returned from FTSLib in "  + this.GetType().Name );
                currentMode = this.MaximumValue();
            }
            if( currentMode < this.MinimumValue()) {
                TraceLogGUI.AddTrace( TraceLogLevel.Error, "Invalid value (" + currentMode + ") returned from FTSLib in " + this.GetType().Name);
                currentMode = this.MinimumValue();
            }

            return currentMode;
        }


        /// <summary>
        /// Sets the current value - synchronously
        /// </summary>
        /// <param name="value">Must be within the range of allowed measurement modes</param>
        public void Set( Int32 value ) {
            // The owner is told of the change before the write, so it hears of it even when the
            // write then fails and throws.
            this.osaDevice.NotifyOfModeChange( this.ModeName, value );

            var ret = this.SetCurrentValue( value );

            // A failure throws here, so the 100 ms pause below happens only after a successful
            // write.
            this.CheckOperationResult( ret );

            // give some delay for commands to finish executing
            Thread.Sleep( 100 );

        }


        /// <summary>
        /// Sets the current value - asynchronously
        /// </summary>
        /// <param name="value">Must be within the range of allowed measurement modes</param>
        public void SetAsync( Int32 value ) {
            this.osaDevice.NotifyOfModeChange( this.ModeName, value );

            // Unlike Set, no pause follows; CheckOperationResult only sees the result returned
            // when the command is issued.
            OperationResult optRet = this.SetCurrentValueAsynchronously( value );

            this.CheckOperationResult( optRet );
        }


        public virtual SingleDeviceMode[] ListAll() {
            return this.m_modes.ToArray();
        }


        public virtual SingleDeviceMode Current {
            get {
                return this.m_modes[ this.CurrentValue() ];
            }
        }


        /// <summary>
        /// Matches names with case-sensitive string Equals and sets the first match. A null or
        /// empty name, or one that no mode carries, is logged and raised as ArgumentException by
        /// HandleInvalidModeName.
        /// </summary>
        public virtual void Set( string modeName ) {
            if( String.IsNullOrEmpty( modeName ) ) {
                this.HandleInvalidModeName( modeName );
            }

            foreach( SingleDeviceMode singleMode in this.m_modes ) {
                if( singleMode.name.Equals( modeName) ) {
                    this.Set( singleMode.value );
                    return;
                }
            }

            this.HandleInvalidModeName( modeName );
        }

        #endregion Public methods

        #region Private helper methods

        private void HandleInvalidModeName( string modeName ) {

            var errorMessage = ( String.IsNullOrEmpty( modeName ) ?
                "Empty mode name passed to " + this.UserFriendlyModeName + " of OSA."
                : "Invalid mode name of " + this.ModeName + " passed to " + this.UserFriendlyModeName + " of OSA. " );

            TraceLogGUI.AddTrace( TraceLogLevel.Error, errorMessage );

            throw new ArgumentException( errorMessage, "modeName" );

        }


        /// <summary>
        /// On failure the log entry and the thrown DeviceFailureException both carry the device
        /// serial, and the exception also keeps the instrument return code.
        /// </summary>
        private void CheckOperationResult( OperationResult ret ) {
            if( ret.Failure ) {

                var deviceSerial = this._deviceInterface.InstrumentDescription.GetSerial();

                var formattedErrorMessage = "Failed to set the " + this.UserFriendlyModeName + " of OSA " + deviceSerial;

                TraceLogGUI.AddTrace( TraceLogLevel.Error, formattedErrorMessage );

                throw new DeviceFailureException( formattedErrorMessage ) {
                    InstrumentErrorCode = ret.ReturnCode, DeviceSerial = deviceSerial
                };
            }
        }

        #endregion Private helper methods
    }
}
