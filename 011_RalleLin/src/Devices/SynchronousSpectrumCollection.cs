/*
 * Turns the OSA's event-driven continuous acquisition into a blocking call: CollectSpectra starts
 * an acquisition of a given count and waits on an AutoResetEvent that the event handlers set. The
 * constructor subscribes to four OSA events, and Dispose removes them and releases the wait
 * handle. The count of spectra received and the target are shared between the caller's thread and
 * whichever thread raises the events. The wait ends when the target is reached, on a fatal
 * acquisition error, on StopAcquisition, or when the start fails.
 */
using System;
using System.Threading;


namespace RalleLin.Devices {

    public class SynchronousSpectrumCollection : IDisposable, ISynchronousSpectrumCollection {
        #region Constructors and destructors

        public SynchronousSpectrumCollection( OSADeviceBase osa ) {
            if( null == osa ) {
                throw new ArgumentNullException( "osa", "Cannot synchronously collect spectra without a spectrum." );
            }
            _threadID = Thread.CurrentThread.ManagedThreadId;
            _isDisposed = false;

            _osa = osa;
            _totalNumberOfSpectraToAcquire = 0;
            _numberOfSpectraAcquiredSoFar = 0;


            _osa.OnContinuousAcquisitionStarted += this.OnAcquisitionStarted;
            _osa.OnRetrievedSpectrum += this.OnAcquiredSpectrum;
            _osa.OnFatalAcquisitionError += this.OnSpectrumAcquisitionFailed;
            _osa.OnTemporaryAcquisitionError += this.OnSpectrumAcquisitionFailedTemporarily;
        }

        #endregion

        #region IDisposable Members

        public void Dispose() {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Through the finalizer, disposing is false, so only the flag is set; the event handlers
        /// and the wait handle are released only by Dispose().
        /// </summary>
        ~SynchronousSpectrumCollection() {
            Dispose( false );
        }

        protected virtual void Dispose( bool disposing ) {
            if( _isDisposed ) {
                return;
            }

            if( disposing ) {
                if( null != _wait ) {
                    _wait.Dispose();
                    _wait = null;
                }
                if( null != _osa ) {
                    _osa.OnContinuousAcquisitionStarted -= this.OnAcquisitionStarted;
                    _osa.OnRetrievedSpectrum -= this.OnAcquiredSpectrum;
                    _osa.OnFatalAcquisitionError -= this.OnSpectrumAcquisitionFailed;
                    _osa.OnTemporaryAcquisitionError -= this.OnSpectrumAcquisitionFailedTemporarily;
                    _osa = null;
                }
            }


            _isDisposed = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True before any collection starts, because both counts begin at 0.
        /// </summary>
        public bool Finished { get { return _numberOfSpectraAcquiredSoFar >= _totalNumberOfSpectraToAcquire; } }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Blocks the calling thread. Zero or a negative number throws before anything starts.
        /// Example: CollectSpectra(3) resets the counter and starts an acquisition of 3. It returns
        /// once the third spectrum-channel event has set the wait handle and the trailing poll has
        /// finished.
        /// </summary>
        public void CollectSpectra( int number ) {
            _threadID = Thread.CurrentThread.ManagedThreadId;

            if( 0 >= number ) {
                throw new ArgumentException( "The number of spectra to collect must not be negative.", "number" );
            }

            _totalNumberOfSpectraToAcquire = number;
            _numberOfSpectraAcquiredSoFar = 0;
            // A new handle is made for each call, so a set left over from an earlier run cannot
            // release this wait.
            _wait = new AutoResetEvent( false );

            this.StartAcquisition();

            _wait.WaitOne();


            uint numberOfChanges = 0;
            // Polls every 10 ms while the OSA still reports a running acquisition, for at most
            // 1000 rounds, which bounds the extra wait to about 10 s.
            while( _osa.IsRunningAcquisition() && ( numberOfChanges++ < MAX_SIZE_BUFFER ) ) { // in case we're waiting for the FTS to move, wait for that to finish
                Thread.Sleep( 10 );
            }
        }

        public void StopAcquisition() {
            uint numberOfChanges = 0;

            if( null != _osa ) {
                _osa.CancelAcquisition();
                // Raising the count to the target makes Finished true and makes any further
                // spectrum event set the handle again.
                _numberOfSpectraAcquiredSoFar = _totalNumberOfSpectraToAcquire; // prevent from getting more interferograms
                while( _osa.IsRunningAcquisition() && ( numberOfChanges++ < MAX_SIZE_BUFFER ) ) { // in case we're waiting for the FTS to move, wait for that to finish
                    Thread.Sleep( 10 );
                }
            }

            // Setting the handle releases a caller blocked in CollectSpectra, whatever the count.
            if( null != _wait ) {
                _wait.Set();
            }
        }

        #endregion Public Methods

        #region Member variables

        // The osa that is performing the acquiring - cross-thread-applocation variable - yikes!
        private OSADeviceBase _osa;

        // The total number of spectra that shall be acquired.
        private int _totalNumberOfSpectraToAcquire;

        // The id of the thread that has been used to start the synchronous acquisition.
        private int _threadID;

        // The number of spectra that been acquired so far.
        private int _numberOfSpectraAcquiredSoFar;

        // Handle for managing the waiting for the synchronous acquisition.
        private AutoResetEvent _wait;

        // Is it already disposed?
        private bool _isDisposed;

        #endregion

        #region Event Handlers

        private void OnAcquisitionStarted( object sender, EventArgs ignored ) {
            var output = "Acquisition started from " + _osa.GetSerial() + " using thread: " + Thread.CurrentThread.ManagedThreadId;
            TraceLogGUI.AddTrace( TraceLogLevel.Error, output );
        }

        private void OnAcquiredSpectrum( object sender, NewMeasurementEventArgs args ) {
            // Only events for the OSA's default spectrum write channel are counted; the target
            // check still runs for every event.
            if( args.ChannelIndex == _osa.GetDefaultWriteChannel( DisplayView.Spectrum ) ) { // this is called for every spectra, we should only count the spectrum channel though its called for other things
                _numberOfSpectraAcquiredSoFar++;
                var output = "Acquired spectrum from " + _osa.GetSerial() + " using thread: " + Thread.CurrentThread.ManagedThreadId;
                TraceLogGUI.AddTrace( TraceLogLevel.Error, output );
            }
            if( _numberOfSpectraAcquiredSoFar >= _totalNumberOfSpectraToAcquire && null != _wait ) {
                _wait.Set();
            }
        }

        /// <summary>
        /// Any fatal error releases the waiting caller without reaching the target, so Finished
        /// stays false.
        /// </summary>
        private void OnSpectrumAcquisitionFailed( object sender, DeviceExceptionEventArgs args ) {
            var output = "Acquisition failed permanently from " + _osa.GetSerial() + " using thread: " + Thread.CurrentThread.ManagedThreadId;
            TraceLogGUI.AddTrace( TraceLogLevel.Error, output );
            if( null != _wait ) {
                _wait.Set();
            }
        }

        /// <summary>
        /// A temporary error is only logged; the wait continues.
        /// </summary>
        private void OnSpectrumAcquisitionFailedTemporarily( object sender, DeviceExceptionEventArgs args ) {
            var output = "Acquisition failed temporarily from " + _osa.GetSerial() + " using thread: " + Thread.CurrentThread.ManagedThreadId;
            TraceLogGUI.AddTrace( TraceLogLevel.Error, output );
        }

        #endregion Event Handlers

        #region Helpers

        private void StartAcquisition() {
            var output = "Sending command to start acquisition from " + _osa.GetSerial() + " using thread: " + Thread.CurrentThread.ManagedThreadId;
            TraceLogGUI.AddTrace( TraceLogLevel.Information, output );

            // A non-zero return sets the handle and throws, so CollectSpectra leaves by the
            // exception before reaching WaitOne.
            int value = _osa.StartContinuousAcquisition( _totalNumberOfSpectraToAcquire );
            if( value != 0 ) {
                _wait.Set();

                TraceLogGUI.AddTrace( TraceLogLevel.Information, "Failed to start acquiring spectra from the OSA, acquisition is already running." );

                throw new InvalidOperationException( "Failed to start acquiring spectra from the OSA, acquisition is already running. " );
            }
        }

        /// <summary>
        /// Caps the rounds of the 10 ms polling loops in CollectSpectra and StopAcquisition.
        /// </summary>
        private const UInt32 MAX_SIZE_BUFFER = 1000;

        #endregion Helpers
    }
}
