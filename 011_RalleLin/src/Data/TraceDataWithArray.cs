using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using SelteTia;
using RalleLin.FileIO;
using System.Windows;

using DataArrayType = System.Single;

namespace RalleLin.Data
{
    /// <summary>
    /// Represents the most simple data in the OSA software: a trace, stored in one dimension. 
    /// 
    /// This abstract class adds coding to the most bottom class TraceData that adds data that is 
    /// stored in an arrays. For the time being these arrays are always of float type.
    /// 
    /// Most applications should use a derived class suitable for the specific type of trace such as:
    ///     TraceData_Interferogram
    ///     TraceData_RawInterferogram
    ///     TraceData_RawSpectrum
    ///     TraceData_OscilloscopeSampling
    /// </summary>
    public abstract class TraceDataWithArray : TraceData, IDisposable
    {
        /// <summary>
        /// This may be null after Free or before setup, and the members that do not test for null
        /// throw a NullReferenceException in that state.
        /// </summary>
        private ISpectrum _storedSpectrum;
        protected static readonly uint DefaultSpectrumLength = 100;

        private double _offset;
        private double _scaleFactor;

        /// <summary>
        /// This guards only the start of an asynchronous save; the progress callback updates the
        /// save fields without taking it.
        /// </summary>
        private object _lockObject = new object();

        /// <summary>
        /// Status reported by the file I/O progress callback while an asynchronous write is still running.
        /// </summary>
        private const int FileIOInProgressStatus = 280;

        #region Asynchronous file saving
        /// <summary>
        /// The delegate is created once and kept in a field, so it stays referenced while native
        /// code can still call it.
        /// </summary>
        private DotNetFileIOProgressCallback AsyncFileWriteCallback;
        private SpectrumBase _spectrumBeingSaved;
        private string _spectrumFileNameBeingSaved; 
        #endregion

        #region Disposable Pattern
        private bool _isDisposed;
        #endregion

        #region Protected Constructors and Destructors
        protected TraceDataWithArray()
        {
            _offset = 0;
            _scaleFactor = 1;
            _isDisposed = false;
        }

        /// <summary>
        /// This throws if the source has no stored spectrum, because the clone is taken without a
        /// null check.
        /// </summary>
        protected TraceDataWithArray(TraceDataWithArray other)
            : base(other)
        {
            this._offset = other._offset;
            this._scaleFactor = other._scaleFactor;
            this._storedSpectrum = other._storedSpectrum.Clone();
            _isDisposed = false;
        }
        #endregion

        #region Disposable Pattern
        // See here for more information on this pattern:
        // https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.110).aspx

        // Implement IDisposable. 
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~TraceDataWithArray()
        {
            Dispose(false);
        }

        /// <summary>
        /// Has this object already been disposed of - informs us of whether to ignore this object.
        /// </summary>
        internal bool IsDisposed
        {
            get { return _isDisposed; }
        }

        /// <summary>
        /// Both _storedSpectrum and _spectrumBeingSaved are released only when disposing is true; a
        /// finalizer call only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;

            if (disposing)
            {
                // dispose of managed resources
                DisposeOfStoredSpectrum();
                if (_spectrumBeingSaved != null)
                {
                    _spectrumBeingSaved.Dispose();
                    _spectrumBeingSaved = null;
                }
            }

            _isDisposed = true;
        }

        private void DisposeOfStoredSpectrum()
        {
            
            IDisposable disposableSpectrum = _storedSpectrum as IDisposable;
            if (disposableSpectrum != null)
            {
                disposableSpectrum.Dispose();
            }

            _storedSpectrum = null;
        }
        #endregion

        #region Common ITraceData Implementations
        /// <summary>
        /// This compares references, so two traces with equal contents are still unequal unless
        /// they share one spectrum object.
        /// </summary>
        public virtual bool Equals(TraceDataWithArray other)
        {
            // the trace's name would certainly be in the ITraceData but since we store
            // the trace data in the spectrum we refrain from testing the name here,
            // too. (more efficient this way)
            return  this._storedSpectrum == other._storedSpectrum;
        }

        /// <summary>
        /// The new instance's type comes from the factory using the spectrum type, not from the
        /// runtime type of this object. This throws ArgumentNullException when no spectrum is
        /// stored.
        /// </summary>
        public override ITraceData Clone()
        {
            TraceDataWithArray newData = CreateWithCopyOfSpectrum(_storedSpectrum);
            newData._offset = _offset;
            newData._scaleFactor = _scaleFactor;
            newData.FileName = FileName;
            // Offset and scale factor are copied so the clone shows the same percent or counts
            // scaling as the source.
            newData.LastRealTimeUpdateOption = LastRealTimeUpdateOption;
            return newData;

        }

        public static TraceDataWithArray CreateWithCopyOfSpectrum(ISpectrum spectrumToCopy)
        {
            if (spectrumToCopy == null)
            {
                throw new ArgumentNullException("spectrumToCopy", "Cannot create a TraceData from a null spectrum.");
            }

            TraceDataFactory factory = new TraceDataFactory();
            // The type of the new trace is chosen from the spectrum's Type, so the spectrum type
            // decides which subclass is created.
            TraceDataWithArray newData = factory.CreateInstance(spectrumToCopy.Type);
            ISpectrum clonedSpectrum = spectrumToCopy.Clone();
            newData.SetContentWithoutCopying(clonedSpectrum);
            return newData;
        }


        public static TraceDataWithArray Wrap(ISpectrum spectralContents)
        {
            if (spectralContents == null)
            {
                throw new ArgumentNullException("spectralContents", "Cannot wrap a TraceData around a null spectrum.");
            }

            TraceDataFactory factory = new TraceDataFactory();
            TraceDataWithArray newData = factory.CreateInstance(spectralContents.Type);
            // The caller's spectrum becomes the stored object when the new trace has none yet, so
            // later changes on either side are seen by both.
            newData.SetContentWithoutCopying(spectralContents); 
            return newData;
        }

        public void SetupSpectrum(uint length, bool addX)
        {
            SetupSpectrum(length, addX, false);
        }
        
        public void SetupSpectrum(uint length, bool addX, bool addPhi)
        {
            // An existing spectrum is reallocated in place, so any holder that shares it sees the
            // new length.
            if (_storedSpectrum == null)
            {
                _storedSpectrum = new FTSpectrum(length, addX, addPhi);
            }
            else
            {
                _storedSpectrum.Allocate(length, addX, addPhi);
            }
            // The type is set after allocation so that a reused spectrum takes the subclass's
            // type.
            _storedSpectrum.Type = GetSpectrumType();
        }

        /// <summary>
        /// Replace the stored data with a new one in the stored spectrum.  No copying is done.
        /// </summary>
        /// <param name="newData"></param>
        protected virtual void SetContentWithoutCopying(ISpectrum newData)
        {
            Debug.Assert(newData != null);
            if (newData == null)
            {
                throw new ArgumentNullException("newData", "The spectrum of a trace data cannot be null.");
            }

            // The first spectrum given is adopted by reference; after that, a spectrum of the same
            // runtime type has its data copied into the existing object, so other holders of that
            // object keep seeing current data.
            if (_storedSpectrum == null)
            {
                _storedSpectrum = newData;
            }
            else
            {
                // if possible, copy it into the preexisting object
                if (_storedSpectrum.GetType() == newData.GetType())
                {
                    newData.CopyTo(_storedSpectrum);
                }
                else
                {
                    SpectrumBase oldSpectrumBase = _storedSpectrum as SpectrumBase;
                    // For now, the old spectrum objects are not disposed
                    // of because they are sometimes references as shared 
                    // resources.  For example, a trendline's data.
                    _storedSpectrum = newData;
                }
            }
        }

        /// <summary>
        /// Replace the stored data with a new one in the stored spectrum.  
        /// Always copies the given spectrum.
        /// </summary>
        /// <param name="newData"></param>
        public virtual void SetData(ISpectrum newData)
        {
            Debug.Assert(newData != null);
            if (newData == null)
            {
                throw new ArgumentNullException("newData", "The spectrum of a trace data cannot be null.");
            }

            // The input is cloned first, so the caller keeps sole ownership of the object it
            // passed in.
            SetContentWithoutCopying(newData.Clone());
        }

        public override void Clear()
        {
            // The old spectrum is released without disposing before a new one is set up, because it
            // may still be held elsewhere, so Clear never reallocates a shared object in place.
            DeleteSpectrum();
            SetupSpectrum(DefaultSpectrumLength, false, false);
        }

        public override void Free()
        {
            // Free only drops the reference without disposing it, because the spectrum may still
            // be held elsewhere.
            DeleteSpectrum();
        }

        public override bool IsEmpty()
        {
            return _storedSpectrum == null || _storedSpectrum.Length == 0;
        }

        public override string Name
        {
            get
            {
                return _storedSpectrum.Name;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _storedSpectrum.Name = string.Empty;
                }
                else
                {
                    _storedSpectrum.Name = value;
                }
            }
        }

        public override string Comment
        {
            get
            {
                return _storedSpectrum.Comment;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _storedSpectrum.Comment = string.Empty;
                }
                else
                {
                    _storedSpectrum.Comment = value;
                }
            }
        }

        public override DateTime TimeStamp
        {
            get { return _storedSpectrum.TimeStamp; }
            set { _storedSpectrum.TimeStamp = value; }
        }

        /// <summary>
        /// This returns the raw stored value, without the offset and scale factor that
        /// GetValueAtIndex applies.
        /// </summary>
        public override double GetValueAtX(double xAxisValue)
        {
            if (_storedSpectrum == null)
            {
                return 0;
            }
            return _storedSpectrum.GetValueAtX(xAxisValue);
        }

        public override double GetValueAtIndex(double index)
        {
            // Example: a reading of 1000 counts with offset 200 and scale 0.5 gives 0.5 × (1000 −
            // 200) = 400.
            return _scaleFactor * (_storedSpectrum.GetValueAtIndex(index) - _offset);
        }

        public override double GetXAtIndex(double index)
        {
            return _storedSpectrum.GetXAtIndex(index);
        }

        public override double GetIndexAtX(double xAxisValue)
        {
            return _storedSpectrum.GetIndexAtX(xAxisValue);
        }

        /// <summary>
        /// Get the minimum value for the X axis.
        /// </summary>
        /// <returns>Minimum value for the X axis.</returns>
        public override double XMin
        {
            get
            {
                if (_storedSpectrum == null)
                {
                    return 0;
                }
                return _storedSpectrum.XMin;
            }
        }

        /// <summary>
        /// Get the maximum value for the X axis.
        /// </summary>
        /// <returns>Maximum value for the X axis.</returns>
        public override double XMax
        {
            get
            {
                if (_storedSpectrum == null)
                {
                    return 0;
                }
                return _storedSpectrum.XMax;
            }
        }

        /// <summary>
        /// This always returns an empty string, so display text has to come from Name instead.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }

        public override string TypeDescription
        {
            get 
            {
                SpectrumType type = GetSpectrumType();
                return type.Name;
            }
        }

        public override SpectrumType Type
        {
            get
            {
                if (_storedSpectrum != null)
                {
                    return _storedSpectrum.Type;
                }
                else
                {
                    // default
                    return SpectrumType.EmissionSpectrum;
                }
            }
        }

        public void Resize(uint newLength, bool addX)
        {
            Resize(newLength, addX, false);
        }

        public void Resize(uint newLength, bool addX, bool addPhase)
        {
            _storedSpectrum.Allocate(newLength, addX, addPhase);
        }

        public override Unit GetXAxisUnit()
        {
            if (_storedSpectrum == null)
            {
                return new UnknownUnit();
            }

            return _storedSpectrum.xAxisUnit;
        }

        public override Unit GetYAxisUnit()
        {
            if (_storedSpectrum == null)
            {
                return new UnknownUnit();
            }

            return _storedSpectrum.yAxisUnit;
        }

        public override void ReinterpretXAxisUnit(Unit newUnit)
        {
            this.SetXAxisUnit(newUnit);
        }

        protected void SetXAxisUnit(Unit newUnit)
        {
            if (_storedSpectrum != null)
            {
                _storedSpectrum.xAxisUnit = newUnit;
            }
        }

        protected void SetYAxisUnit(Unit newUnit)
        {
            if (_storedSpectrum != null)
            {
                _storedSpectrum.yAxisUnit = newUnit;
            }
        }

        public override void ReinterpretYAxisUnit(Unit newUnit)
        {
            this.SetYAxisUnit(newUnit);
        }

        public uint GetLength()
        {
            if (_storedSpectrum == null)
            {
                return 0;
            }
            return _storedSpectrum.Length;
        }

        public override ISpectrum GetSpectrum()
        {
            return _storedSpectrum;
        }

        public override ISpectrum GetDisplayedSpectrum()
        {
            return _storedSpectrum;
        }

        public FTSpectrum GetFTSpectrum()
        {
            return _storedSpectrum as FTSpectrum;
        }

        public double Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        public double ScaleFactor
        {
            get { return _scaleFactor; }
            set { _scaleFactor = value; }
        }

        public InstrumentSeries Series
        {
            // This throws when the stored spectrum is not an FTSpectrum, because GetFTSpectrum
            // then returns null.
            get { return (InstrumentSeries)(GetFTSpectrum().ViewData().instrument_series); }
        }
        #endregion

        #region Saving data to file
        public override void SaveToFile(string fileName, SpectrumFileFormat format)
        {
            // GetDisplayedSpectrum is used so that subclasses which override it save what is shown
            // on screen.
            SpectrumBase spectrum = GetDisplayedSpectrum() as SpectrumBase;
            if (spectrum != null)
            {
                spectrum.Save(fileName, format);
                // Only the name part of the path is stored, after a save that did not throw.
                FileName = FileSystem.GetFileName(fileName);
            }
            else
            {
                throw new NotImplementedException("Storing of other types of spectral data than " + typeof(SpectrumBase).ToString() + " is not yet implemented. ");
            }
        }
        #region Asynchronous Save
        public override void SaveToFileAsynchronously(string fileName, SpectrumFileFormat format, AsynchronousFileIOData asynchMetaData)
        {
            lock(_lockObject)
            { 
                // Only one asynchronous save may run per trace; _spectrumBeingSaved stays non-null
                // until the callback reports a status that is not the in-progress one.
                if (_spectrumBeingSaved != null)
                {
                    throw new InvalidOperationException("Cannot save trace while another write operation is in progress.");
                }
                SpectrumBase spectrum = GetDisplayedSpectrum() as SpectrumBase;
                if (spectrum == null)
                {
                    throw new NotImplementedException("Storing of other types of spectral data than SpectrumBase is not yet implemented. ");
                }

                if (AsyncFileWriteCallback == null)
                {
                    AsyncFileWriteCallback = new DotNetFileIOProgressCallback(AsyncFileWriteProgressCB);
                }

                FileIOInterface fileIO = new FileIOInterface();

                asynchMetaData.SetCallback(AsyncFileWriteCallback);
                // The save works on a clone, so edits to the trace during the write do not change
                // the data being written.
                _spectrumBeingSaved = spectrum.Clone() as SpectrumBase;
                _spectrumFileNameBeingSaved = fileName;
                fileIO.WriteSpectrumAsynchronously(_spectrumBeingSaved.ViewData(), fileName, (int)format, asynchMetaData); 
            }
        }

        
        /// <summary>
        /// The progress callback passed to the OSA DLL for asynchronous file save/writing. It treats two cases:  1) 
        /// the operation was completed OR the operation was cancelled (and hence completed).  2) The operation is in progress 
        /// and not finished. 
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="status"></param>
        /// <param name="percent_progress"></param>
        /// <param name="errorMessages"></param>
        private void AsyncFileWriteProgressCB(uint identifier, FTSFlag status, double percent_progress, string errorMessages)
        {
            // The name is read before the fields are cleared, so the final event still carries the
            // file name.
            string fileNameBeingSaved = _spectrumFileNameBeingSaved;
            // Every status other than in progress, including cancel and error, ends the save and
            // frees the clone.
            if (FileIOInProgressStatus != (int)status)
            {
                // Free the copy of this spectrum used for the async file write operation
                _spectrumBeingSaved.Dispose();
                _spectrumBeingSaved = null;
                _spectrumFileNameBeingSaved = null;
            }

            // We need to fire an event in ALL cases, including the completion event!
            FireFileWriteProgress(this, FileIOProgressEventArgsFactory.CreateFileIOProgressEventArgs(identifier, status, percent_progress, errorMessages, fileNameBeingSaved));
        } 
        #endregion
        #endregion

        #region Common ITraceData Implementations
        protected void DeleteSpectrum()
        {
            _storedSpectrum = null;
        }
        /// <summary>
        /// Gets the number of bits of the ADC that has been used for the data acquisition. This information
        /// will then be used to convert the unit "counts" to "percent".
        /// </summary>
        /// <returns>number of bits that the measurement ADC is using for data acquisition.</returns>
        protected uint GetADCBitNum()
        {
            return _storedSpectrum.ADCBitCount;
        }

        protected double GetApodizationPowerCompensation()
        {
            // A trace that is not an FTSpectrum gets 0 here, which the unit conversions treat as
            // 1.
            return GetFTSpectrum() == null ? 0 : GetFTSpectrum().ApodizationPowerCompensation;
        }

        /// <summary>
        /// Returns true if the single sided interferogram is an approximation of 
        /// the interferogram envelope rather than the original interferogram - 
        /// false if it is the original interferogram
        /// </summary>
        /// <returns></returns>
        protected bool IsEnvelope()
        {
            return GetFTSpectrum() == null ? false : GetFTSpectrum().Type == SpectrumType.InterferogramEnvelope;
        }

        protected double GetInterferogramOffset()
        {
            return GetFTSpectrum() == null ? 0 : GetFTSpectrum().InterferogramOffset;
        }
        #endregion
        public abstract SpectrumType GetSpectrumType(); // factory function for type of contained spectrum
    }
}
