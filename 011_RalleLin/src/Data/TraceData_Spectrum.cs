using System;

namespace RalleLin.Data
{
    /// <summary>
    /// Keeps the stored spectrum in linear, non-normalized y units and holds a separate displayed
    /// copy whenever the shown units differ from the stored ones. All value and range queries read
    /// the displayed copy when one exists.
    /// </summary>
    public class TraceData_Spectrum : TraceDataWithArray
    {
        /// <summary>
        /// Null means the stored spectrum is shown as it is. Access goes through
        /// SetDisplayedSpectrum and GetDisplayedSpectrum under _lockObject.
        /// </summary>
        private ISpectrum _displayedSpectrum;
        private bool _isDisposed;
        private object _lockObject = new object();

        public TraceData_Spectrum() : base()
        {
            SetupSpectrum(DefaultSpectrumLength, true);
            SetDisplayedSpectrum(null);
            _isDisposed = false;
        }

        public TraceData_Spectrum(int length) : base()
        {
            SetupSpectrum((uint) length, false);
            SetDisplayedSpectrum(null);
            _isDisposed = false;
        }

        public TraceData_Spectrum(uint length, bool addX) : base()
        {
            SetupSpectrum(length, addX);
            SetDisplayedSpectrum(null);
            _isDisposed = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The base is disposed before the guard, so a second Dispose call still reaches
            // base.Dispose.
            base.Dispose(disposing);
            if (_isDisposed)
            {
                return;
            }
            // dispose of data protected by locks here 
            if (disposing)
            {
                // Only the reference is dropped here; the displayed copy is not disposed itself.
                DisposeOfDisplayedSpectrum();
            }
            _isDisposed = true; // mark this instance as disposed
        }

        private void DisposeOfDisplayedSpectrum()
        {
            SetDisplayedSpectrum(null);
        }

        public override ITraceData Clone()
        {
            // The displayed copy is cloned separately so the clone and the original never share
            // one displayed spectrum.
            TraceData_Spectrum clone = base.Clone() as TraceData_Spectrum;
            if (_displayedSpectrum != null)
            {
                clone._displayedSpectrum = _displayedSpectrum.Clone();
            }
            return clone;
        }

        public override void Clear()
        {
            // The displayed copy is dropped first so it cannot outlive the cleared data.
            DisposeOfDisplayedSpectrum();
            base.Clear();
        }

        protected override void SetContentWithoutCopying(ISpectrum newData)
        {
            if (newData == null)
            {
                throw new ArgumentNullException("newData", "The spectrum of a trace data cannot be null.");
            }
            DisposeOfDisplayedSpectrum();
            // Log or normalized input is stored as linear data, and a clone taken before the
            // conversion keeps the original values for display. For example, a spectrum given in a
            // log unit is stored in the linear equivalent but still shown in the log unit.
            if (UnitProperties.IsNormalizedUnit(newData.yAxisUnit) || UnitProperties.IsLogUnit(newData.yAxisUnit))
            {
                ISpectrum displayed = newData.Clone();
                Unit linearYUnit = UnitConversions.GetNonNormalizedEquivalent(UnitConversions.GetLinearEquivalent(newData.yAxisUnit));
                // This converts newData in place, which is why the displayed clone has to be taken
                // first.
                linearYUnit.ConvertSpectrumTo(newData);

                base.SetContentWithoutCopying(newData);

                SetDisplayedSpectrum(displayed);
            }
            else
            {
                base.SetContentWithoutCopying(newData);
            }

        }

        public override void ConvertXAxisDataTo(Unit newUnit)
        {
            // If trace is empty there is no (immediate) need to create a buffer to store converted data 
            if (IsEmpty())
            {
                // An empty trace only relabels its unit, so no buffer is allocated.
                ReinterpretXAxisUnit(newUnit);
                return;
            }
            // if displayed information is already available, 
            // then the trace was already modified by display units, 
            // so this operation cannot fail 
            if (_displayedSpectrum == null)
            {
                // otherwise the conversion may fail, in which case no displayed spectrum is kept
                try
                {
                    ConvertAndDisplaySpectrum(newUnit, true);
                }
                catch (ConversionException)
                {
                    // On a failed first conversion no displayed copy is kept, so the trace falls
                    // back to showing the stored data.
                    SetDisplayedSpectrum(null);
                    throw;
                }
            }
            else
            {
                ConvertAndDisplaySpectrum(newUnit, true);
            }
        }

        /// <summary>
        /// Rebuilds the displayed copy from the stored spectrum. The current display unit of the
        /// other axis is applied first, then newUnit is applied.
        /// </summary>
        private void ConvertAndDisplaySpectrum(Unit newUnit, bool setDisplayedSpectrumNewYUnit)
        {
            // Convert a copy of actual spectrum into displayed spectrum 
            ISpectrum buffer = GetSpectrum().Clone();
            if (_displayedSpectrum != null)
            {
                if (setDisplayedSpectrumNewYUnit)
                {
                    // The y display unit is reapplied before the new x unit so the rebuilt copy
                    // keeps the y unit that was shown.
                    _displayedSpectrum.yAxisUnit.ConvertSpectrumTo(buffer);
                    newUnit.ConvertSpectrumTo(buffer);
                }
                else
                {
                    // The x display unit is reapplied so the rebuilt copy keeps the x unit that
                    // was shown.
                    _displayedSpectrum.xAxisUnit.ConvertSpectrumTo(buffer);
                }
                DisposeOfDisplayedSpectrum();
            }
            // The buffer is published first and converted afterwards, so readers under the lock
            // can see it before newUnit is applied.
            SetDisplayedSpectrum(buffer);
            newUnit.ConvertSpectrumTo(buffer);
        }

        public override void ConvertYAxisDataTo(Unit newUnit)
        {
            // If trace is empty there is no (immediate) need to create a buffer to store converted data 
            if (IsEmpty())
            {
                ReinterpretYAxisUnit(newUnit);
                return;
            }

            if (_displayedSpectrum == null)
            {
                // Nothing to do when the stored unit already matches. No displayed copy is
                // created.
                if (newUnit == GetSpectrum().yAxisUnit)
                {
                    return;
                }

                ISpectrum buffer = GetSpectrum();
                SetDisplayedSpectrum(buffer.Clone());
                newUnit.ConvertSpectrumTo(_displayedSpectrum);
            }
            else
            {
                ConvertAndDisplaySpectrum(newUnit, false);
            }
        }

        public override void ConvertUnits(Unit xAxisUnit, AxisScaling yAxisScaling, AxisPowerMode yAxisPowerMode)
        {
            // The new y unit is derived from the currently displayed y unit together with the
            // requested scaling and power mode.
            Unit newYUnit = UnitConversions.GetEquivalentUnit(GetYAxisUnit(), yAxisScaling, yAxisPowerMode);
            // If trace is empty there is no (immediate) need to create a buffer to store converted data 
            if (IsEmpty())
            {
                ReinterpretXAxisUnit(xAxisUnit);
                ReinterpretYAxisUnit(newYUnit);
                return;
            }

            // The display is rebuilt from the stored spectrum, so every earlier display conversion
            // is discarded.
            DisposeOfDisplayedSpectrum();

            // true, if none of the units changed 
            if (newYUnit == GetSpectrum().yAxisUnit && xAxisUnit == GetSpectrum().xAxisUnit)
            {
                return;
            }

            ISpectrum buffer = GetSpectrum();
            SetDisplayedSpectrum(buffer.Clone());
            xAxisUnit.ConvertSpectrumTo(_displayedSpectrum);
            newYUnit.ConvertSpectrumTo(_displayedSpectrum);
        }

        /// <summary>
        /// Recomputes the display after the stored data changed, keeping the x and y units that
        /// were shown before.
        /// </summary>
        public override void UpdateDisplayedData()
        {
            if (_displayedSpectrum == null)
            {
                return;
            }
            Unit xUnit = _displayedSpectrum.xAxisUnit;
            Unit yUnit = _displayedSpectrum.yAxisUnit;
            DisposeOfDisplayedSpectrum();
            // calculate the new units,	then apply them 	
            DisplaySettings settings = new DisplaySettings(xUnit, yUnit);
            ConvertXAxisDataTo(xUnit);
            // The y unit is derived from the stored unit with the previous display settings, so a
            // new stored unit maps to its matching display unit.
            ConvertYAxisDataTo(UnitConversions.GetEquivalentUnit(GetSpectrum().yAxisUnit, settings));
        }

        public override Unit GetXAxisUnit()
        {
            var spectrum = GetDisplayedSpectrum();
            if (spectrum == null)
            {
                // A NoUnit instance is returned when no spectrum is available.
                return new NoUnit();
            }
            else
            {
                return spectrum.xAxisUnit;
            }
        }

        public override Unit GetYAxisUnit()
        {
            var spectrum = GetDisplayedSpectrum();
            if (spectrum == null)
            {
                return new NoUnit();
            }
            else
            {
                return spectrum.yAxisUnit;
            }
        }

        public override void ReinterpretXAxisUnit(Unit newUnit)
        {
            if (_displayedSpectrum != null)
            {
                // Relabels the unit without converting values, keeping the displayed copy in step
                // with the stored one.
                _displayedSpectrum.xAxisUnit = newUnit;
            }
            base.ReinterpretXAxisUnit(newUnit);
        }

        public override void ReinterpretYAxisUnit(Unit newUnit)
        {
            if (_displayedSpectrum != null)
            {
                _displayedSpectrum.yAxisUnit = newUnit;
            }
            base.ReinterpretYAxisUnit(newUnit);
        }

        public override string Name
        {
            set
            {
                // Null is stored as an empty string.
                if (string.IsNullOrEmpty(value))
                {
                    value = string.Empty;
                }
                if (_displayedSpectrum != null)
                {
                    _displayedSpectrum.Name = value;
                }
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
                if (_displayedSpectrum != null)
                {
                    _displayedSpectrum.Comment = value;
                }
                base.Comment = value;
            }
        }

        public override SpectrumType GetSpectrumType()
        {
            return SpectrumType.EmissionSpectrum;
        }

        // convert values from display unit,
        // altered by conversion!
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

        public override double XMin => GetDisplayedSpectrum().XMin;

        public override double XMax => GetDisplayedSpectrum().XMax;

        /// <summary>
        /// If no displayed copy exists, the stored spectrum from the base class is returned.
        /// </summary>
        public override ISpectrum GetDisplayedSpectrum()
        {
            lock (_lockObject)
            {
                if (_displayedSpectrum == null)
                {
                    return base.GetDisplayedSpectrum();
                }
                else
                {
                    return _displayedSpectrum;
                }
            }
        }
        private void SetDisplayedSpectrum(ISpectrum spectrum)
        {
            lock (_lockObject)
            {
                _displayedSpectrum = spectrum;
            }
        }
        /// <summary>
        /// This property determines, whether the spectrum contains data within the visible range.
        /// </summary>
        public virtual bool IsVisibleSpectrum()
        {
            if (IsEmpty())
            {
                return false;
            }

            // The x range is converted into this unit, so the check fails for units that cannot be
            // converted to it.
            NanometersAir vacuumWavelength = new NanometersAir();
            if (!vacuumWavelength.CanConvertTo(GetXAxisUnit()))
            {
                return false;
            }

            // The raman excitation wavelength - if this is not equal zero,
            // we assume this to be a raman spectrum (until we get better info thru a real flag),
            // and thus need to modify the visible range by this offset
            // NOTE: GetSpectrumType() does not work for this purpose, since raman is always based off an emission spectrum
            double ramanExcitationWavelength = 0;
            if (GetDisplayedSpectrum() != null)
            {
                ramanExcitationWavelength = GetDisplayedSpectrum().ExcitationWavelengthRaman;
            }
            
            // Since the valid range of contained values is known in nanometers, the range needs to be converted into the currently set unit.
            XAxisRange rangeOfSpectrum = vacuumWavelength.ConvertValueTo(new XAxisRange(this.XMin, this.XMax, this.GetXAxisUnit()),
                ramanExcitationWavelength);
            // The range counts as visible, if it spans the whole region of visible light.
            return rangeOfSpectrum.Low < 381d && rangeOfSpectrum.High > 699d;
        }

        public override bool IsSpectrum()
        {
            return true;
        }

        public virtual double GetResolution()
        {
            if (IsEmpty())
            {
                // An empty trace reports a resolution of 0.
                return 0;
            }
            return GetSpectrum().Resolution;
        }
    }
}
