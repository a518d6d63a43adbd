using System;

namespace RalleLin.Data
{
    /// <summary>
    /// Represents an FFT'd interferogram without any further measurement correction but the 
    /// interferogram offset.  It has both a magnitude and phase component.
    /// </summary>
    public class TraceData_RawSpectrum : TraceDataWithArray
    {
        /// <summary>
        /// This holds a converted copy that is used for display; when it is null, the stored
        /// spectrum is displayed directly.
        /// </summary>
        private ISpectrum _displayedRawSpectrum;

        private object _lockObject = new object();

        #region Disposable Pattern
        /// <summary>
        /// This flag is kept separately from the base class flag, because base.Dispose sets its own
        /// flag first.
        /// </summary>
        private bool _isDisposed;
        #endregion

        #region Constructors and Destructors
        public TraceData_RawSpectrum()
        {
            SetupSpectrum(DefaultSpectrumLength, true);
            SetDisplayedRawSpectrum(null);
            _isDisposed = false;
        }

        /// <summary>
        /// A negative length wraps around when cast to uint and becomes a very large allocation.
        /// </summary>
        public TraceData_RawSpectrum(int length)
        {
            SetupSpectrum((uint) length, false);
            SetDisplayedRawSpectrum(null);
            _isDisposed = false;
        }

        public TraceData_RawSpectrum(uint length, bool addX)
        {
            SetupSpectrum(length, addX);
            SetDisplayedRawSpectrum(null);
            _isDisposed = false;
        }
        #endregion

        #region Disposable Pattern
        protected override void Dispose(bool disposing)
        {
            // First, call the base class's implmentation which handles the common
            // stuff that we don't want to duplicate here
            base.Dispose(disposing);

            // nothing more to do if this object has already been disposed of
            if (_isDisposed)
                return;

            if (disposing)
            {
                // Destroy managed resources
                DisposeOfDisplayedRawSpectrum();
            }

            _isDisposed = true;
        }

        private void DisposeOfDisplayedRawSpectrum()
        {
            // Get references in order to delete cached spectra
            IDisposable disposableSpectrum = _displayedRawSpectrum as IDisposable;
            // The cache is cleared under the lock before the old object is disposed, so readers
            // never receive a disposed spectrum.
            SetDisplayedRawSpectrum(null);
            if (disposableSpectrum != null)
            {
                disposableSpectrum.Dispose();
            }           
        }
        #endregion

        #region Common ITraceData Implementations
        public override ITraceData Clone()
        {
            // The base clone only copies the stored spectrum, so the display cache has to be
            // cloned separately.
            TraceData_RawSpectrum newTrace = base.Clone() as TraceData_RawSpectrum;
            if (_displayedRawSpectrum != null)
            {
                newTrace._displayedRawSpectrum = _displayedRawSpectrum.Clone();
            }
            return newTrace;
        }

        public override void Clear()
        {
            // Delete cached spectra
            DisposeOfDisplayedRawSpectrum();
            
            base.Clear();
        }

        protected override void SetContentWithoutCopying(ISpectrum newData)
        {
            if (newData == null)
            {
                throw new ArgumentNullException("newData", "The spectrum of a trace data cannot be null.");
            }

            // The old cache belongs to the old data, so it is dropped before the new data arrive.
            DisposeOfDisplayedRawSpectrum();    // delete cached spectra

            // NOTE:  The XAxis is cached here as well!!
            // If the loaded file or set spectrum is in a normalized unit, convert it to
            // linear units and cache it for display purposes.
            if (UnitProperties.IsNormalizedUnit(newData.yAxisUnit) || UnitProperties.IsLogUnit(newData.yAxisUnit))
            {
                // The clone keeps the normalized or log form for display, while newData itself is
                // converted to linear units before it is stored.
                ISpectrum clone = newData.Clone();
                UnitConversions.GetNonNormalizedEquivalent(UnitConversions.GetLinearEquivalent(newData.yAxisUnit)).ConvertSpectrumTo(newData);
                base.SetContentWithoutCopying(newData);
                SetDisplayedRawSpectrum(clone);
            }
            else
            {
                base.SetContentWithoutCopying(newData);
            }
        }

        public override void ConvertXAxisDataTo(Unit newUnit)
        {
            // A trace with no data only relabels the unit.
            if (IsEmpty())
            {
                // since GetDisplayedSpectrum cannot be called on an empty trace
                // it must be handled specially up here
                ReinterpretXAxisUnit(newUnit);
                return;
            }

            if (_displayedRawSpectrum == null)
            {
                // first time to cache
                try
                {
                    ConvertAndDisplayRawSpectrum(newUnit, true);
                }
                catch (ConversionException)  // This seems like incorrect logic, but it does properly clear the spectrum
                {
                    SetDisplayedRawSpectrum(null);
                    throw;
                }
            }
            else
            {
                // a previous spectrum has been cached
                ConvertAndDisplayRawSpectrum(newUnit, true);
            }
        }

        private void ConvertAndDisplayRawSpectrum(Unit newUnit, bool setDisplayedRawSpectrumNewYUnit)
        {
            ISpectrum newSpectrum = base.GetSpectrum().Clone();
            if (_displayedRawSpectrum != null)
            {
                // NOTE: We need to set the newSpectrum's Y-axis scaling as well so it isn't mixed up with the old spectrum's scaling
                if (setDisplayedRawSpectrumNewYUnit)
                {
                    // The fresh clone of the stored spectrum is brought to the cache's units, then
                    // to the new unit, before the cache is replaced.
                    _displayedRawSpectrum.yAxisUnit.ConvertSpectrumTo(newSpectrum);     // convert back to original state
                    newUnit.ConvertSpectrumTo(newSpectrum);    // convert to same scaling as the other spectrum
                }
                else
                {
                    _displayedRawSpectrum.xAxisUnit.ConvertSpectrumTo(newSpectrum);
                }

                // The old cache is disposed after its units have been read.
                DisposeOfDisplayedRawSpectrum();
            }

            SetDisplayedRawSpectrum(newSpectrum);
            newUnit.ConvertSpectrumTo(newSpectrum);
        }

        public override void ConvertYAxisDataTo(Unit newUnit)
        {
            if (IsEmpty())
            {
                // since GetDisplayedSpectrum cannot be called on an empty trace
                // it must be handled specially up here
                ReinterpretYAxisUnit(newUnit);
                return;
            }

            if (_displayedRawSpectrum == null)
            {
                // This compares references, so an equal unit held in a different object still
                // creates a cache.
                if (newUnit == base.GetSpectrum().yAxisUnit)
                {
                    return;
                }
                // first time to cache
                ISpectrum rawSpectrum = base.GetSpectrum();
                SetDisplayedRawSpectrum(rawSpectrum.Clone());
                // The conversion runs on the cached copy, so the stored data stay in their
                // original units.
                newUnit.ConvertSpectrumTo(_displayedRawSpectrum);
            }
            else
            {
                // a previous spectrum has been cached
                ConvertAndDisplayRawSpectrum(newUnit, false);
            }

        }

        public override void ConvertUnits(Unit xAxisUnit, AxisScaling yAxisScaling, AxisPowerMode yAxisPowerMode)
        {
            Unit newYAxisUnit = UnitConversions.GetEquivalentUnit(GetYAxisUnit(), yAxisScaling, yAxisPowerMode);
            if (IsEmpty())
            {
                // since GetDisplayedSpectrum cannot be called on an empty trace
                // it must be handled specially up here
                ReinterpretXAxisUnit(xAxisUnit);
                ReinterpretYAxisUnit(newYAxisUnit);
                return;
            }
            // The cache is always rebuilt from the stored spectrum, so conversions do not build up
            // on one another.
            DisposeOfDisplayedRawSpectrum();

            // When both units already match the stored spectrum, no cache is created and the
            // stored spectrum is displayed.
            if (newYAxisUnit == base.GetSpectrum().yAxisUnit && xAxisUnit == base.GetSpectrum().xAxisUnit)
            {
                return;
            }

            ISpectrum rawSpectrum = base.GetSpectrum();
            SetDisplayedRawSpectrum(rawSpectrum.Clone());
            xAxisUnit.ConvertSpectrumTo(_displayedRawSpectrum);
            newYAxisUnit.ConvertSpectrumTo(_displayedRawSpectrum);
        }

        public override void UpdateDisplayedData()
        {
          
            // no need to update if there is nothing to update
            if (_displayedRawSpectrum == null)
            {
                return;
            }

            Unit rawXAxisUnit = _displayedRawSpectrum.xAxisUnit;
            Unit rawYAxisUnit = _displayedRawSpectrum.yAxisUnit;

            // The units are read first, because disposing the cache loses them; the conversions
            // below then rebuild it from current data.
            DisposeOfDisplayedRawSpectrum();
            DisplaySettings settings = new DisplaySettings(rawXAxisUnit, rawYAxisUnit);

            // perform the conversion
            ConvertXAxisDataTo(rawXAxisUnit);   // need same x-axis unit
            ConvertYAxisDataTo(UnitConversions.GetEquivalentUnit(GetSpectrum().yAxisUnit, settings));   // need same y-axis unit
        }

        public override Unit GetXAxisUnit()
        {
            ISpectrum ispectrum = GetDisplayedSpectrum();
            if (ispectrum == null)
            {
                return new NoUnit();
            }

            return ispectrum.xAxisUnit;
        }

        public override Unit GetYAxisUnit()
        {
            ISpectrum ispectrum = GetDisplayedSpectrum();
            if (ispectrum == null)
            {
                return new NoUnit();
            }

            return ispectrum.yAxisUnit;
        }

        public override void ReinterpretXAxisUnit(Unit newUnit)
        {
            if (_displayedRawSpectrum != null)
            {
                _displayedRawSpectrum.xAxisUnit = newUnit;
            }
            base.ReinterpretXAxisUnit(newUnit);
        }

        public override void ReinterpretYAxisUnit(Unit newUnit)
        {
            if (_displayedRawSpectrum != null)
            {
                _displayedRawSpectrum.yAxisUnit = newUnit;
            }
            base.ReinterpretYAxisUnit(newUnit);
        }

        public override string Name
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    value = string.Empty;
                }

                if (_displayedRawSpectrum != null)
                {
                    _displayedRawSpectrum.Name = value;
                }
                // The name is set on the cache and on the stored spectrum, so both saving and
                // display show it.
                base.Name = value;
            }
        }

        public override string Comment
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    value = string.Empty;
                }

                if (_displayedRawSpectrum != null)
                {
                    _displayedRawSpectrum.Comment = value;
                }
                base.Comment = value;
            }
        }

        public override SpectrumType GetSpectrumType()
        {
            return SpectrumType.RawSpectrum;
        }

        /// <summary>
        /// These value accessors read the displayed spectrum and ignore Offset and ScaleFactor.
        /// </summary>
        public override double GetValueAtX(double xAxisValue)
        {
            return GetDisplayedSpectrum().GetValueAtX(xAxisValue);
        }

        public override double GetValueAtIndex(double index)
        {
            return GetDisplayedSpectrum().GetValueAtIndex(index);
        }

        public override double GetIndexAtX(double xAxisValue)
        {
            return GetDisplayedSpectrum().GetIndexAtX(xAxisValue);
        }

        public override double GetXAtIndex(double xAxisValue)
        {
            return GetDisplayedSpectrum().GetXAtIndex(xAxisValue);
        }

        /// <summary>
        /// Get the minimum value for the X axis.
        /// </summary>
        /// <returns>Minimum value for the X axis.</returns>
        public override double XMin
        {
            get
            {
                return GetDisplayedSpectrum().XMin;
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
                return GetDisplayedSpectrum().XMax;
            }
        }

        public override ISpectrum GetDisplayedSpectrum()
        {
            // Reading and swapping the cache share one lock, so a reader never sees a half-changed
            // reference.
            lock (_lockObject)
            {
                if (_displayedRawSpectrum == null)
                {
                    return base.GetDisplayedSpectrum();
                }
                return _displayedRawSpectrum;
            }
        }

        private void SetDisplayedRawSpectrum(ISpectrum spectrum)
        {
            lock (_lockObject)
            {
                _displayedRawSpectrum = spectrum;
            }
        }
        public override bool IsRawSpectrum()
        {
            return true;
        }
        #endregion

        #region Special Spectra
        /// <summary>
        /// Get the resolution stored with the trace's spectrum at the time of the read.
        /// </summary>
        /// <returns>the resolution of the trace, otherwise 0 if the trace is empty</returns>
        public virtual double GetResolution()
        {
            if (IsEmpty())
            {
                return 0;
            }

            // The resolution is read from the stored spectrum, not from the converted display
            // copy.
            return base.GetSpectrum().Resolution;
        }
        #endregion
    }
}
