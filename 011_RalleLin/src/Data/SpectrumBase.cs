/*
 * Wraps a SpectrumStruct record and exposes its samples, axis settings, environment readings and
 * instrument metadata as ISpectrum properties, most of which read or write one field of the record
 * directly. Every constructor ends by validating the record and then calling
 * TransferSetting_RamanExcitation. The record belongs to this object, and an explicit Dispose
 * disposes it. Setting XMin, XMax or xAxisUnit recomputes the wavenumber copy of the x range
 * through UpdateWavenumberRange. Copying goes through CopySpectrumTo, which also rebuilds a
 * SpectrumLog when the copied record holds log data, and saving with chosen units converts a clone
 * so this spectrum keeps its own units.
 */
using System;
using System.Collections.Generic;
using SelteTia;

namespace RalleLin.Data
{
    #region SpectrumBase
    /// <summary>
    /// Almost every member is virtual and works on spectralData, so subclasses can change behaviour
    /// while keeping the same record.
    /// </summary>
    public class SpectrumBase : ISpectrum, IDataWithUnitInfo, IDisposable
    {
        /// <summary>
        /// The field is readonly, so Clear, Capacity and Allocate change the record in place rather
        /// than replacing it; a reference handed out by ViewData therefore stays current.
        /// </summary>
        protected readonly SpectrumStruct spectralData;

        #region Constructor/destructor

        // Constructors

        public SpectrumBase()
        {
            // A fresh record is created here and owned by this instance.
            spectralData = new SpectrumStruct(100);

            this.isDisposed = false;
            
            // Validation runs before the Raman excitation setting is transferred, and all three
            // constructors use this order.
            this.spectralData.ValidateSpectrum();
            this.spectralData.TransferSetting_RamanExcitation();
        }

		/// <summary>
		/// Clone still uses this constructor: addX and addPhi decide whether the X and phase arrays
		/// are allocated alongside the value array of the given length.
		/// </summary>
		[Obsolete("This method is deprecated and will be removed. Please use a contstructor that does not take the addX and addPhi argument.")]
        public SpectrumBase(UInt32 length, bool addX, bool addPhi)
        {
            spectralData = new SpectrumStruct(length, addX, addPhi);

            this.isDisposed = false;
            
            this.spectralData.ValidateSpectrum();
            this.spectralData.TransferSetting_RamanExcitation();
        }

        /// <summary>
        /// The given record is adopted, not copied, so the caller and this spectrum share it, and
        /// disposing this spectrum disposes that record; null is rejected with
        /// ArgumentNullException.
        /// </summary>
        public SpectrumBase(SpectrumStruct contents)
        {
            if (contents == null)
            {
                throw new System.ArgumentNullException("contents", "Cannot construct a SpectrumBase with null contents.");
            }
			
            // The record is validated before it is stored and again at the end, because creating a
            // SpectrumLog below can write log text back into it.
            contents.ValidateSpectrum();
            spectralData = contents;
            this.isDisposed = false;

            // A SpectrumLog is created only when the record already holds log data; otherwise Log
            // stays null until something assigns it.
            if (this.spectralData.ContainsLogData())
            {
                //ctor of SpectrumLog will set itself to this.Log
                this.spectrumLog = new SpectrumLog(this);
            }

            this.spectralData.ValidateSpectrum();
            this.spectralData.TransferSetting_RamanExcitation();
        }

        /// <summary>
        /// This returns the live record, not a copy, so changes made through it appear in this
        /// spectrum; SpectrumLog depends on this to read and write log text.
        /// </summary>
        public virtual SpectrumStruct ViewData()
        {
            return spectralData;
        }

        #region Dispose

        /// <summary>
        /// Dispose(bool) sets this, so a second Dispose call does nothing, and neither does a
        /// finalizer run that comes after Dispose.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// The owned record is disposed here, and the finalizer is suppressed because it would have
        /// nothing left to do.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This runs only when Dispose was never called. It passes false, so the record is not
        /// touched during finalization, when other managed objects may already have been finalized.
        /// </summary>
        ~SpectrumBase()
        {
            // Finalizer should not create garbage.
            this.Dispose(false);
        }

        /// <summary>
        /// disposing is true for an explicit Dispose and false from the finalizer. Only the
        /// explicit path disposes spectralData, but both paths mark the object as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.isDisposed)
                return;

            if (disposing)
            {
                if (null != this.spectralData)
                {
                    this.spectralData.Dispose();
                }
            }

            this.isDisposed = true;
        }

		#endregion
        #endregion
        //#####End Constructor/destructor


        #region Attributes
        // Supplying this as an interface instead would require a new spectrum instance just to return the type
        public virtual SpectrumType Type
        {
            // Each read builds a new SpectrumType from the stored integer code. Writes go through
            // the virtual SetTypeOfSpectrum, so a subclass override also applies when the property
            // is assigned.
            get { return new SpectrumType(this.spectralData.type); }
            set { SetTypeOfSpectrum(value); }
        }

        public virtual void SetTypeOfSpectrum(SpectrumType newType)
        {
            // Only the integer code of the type is stored.
            spectralData.type = (int) newType;
        }

        public virtual double ReferenceWavelength
        {
            get { return this.spectralData.referenceWavelength_nm_vac; }
            set { spectralData.referenceWavelength_nm_vac = value; }
        }

        /// <summary>
        /// UpdateWavenumberRange reads this value, but setting it here does not recompute x_minWnr
        /// and x_maxWnr by itself.
        /// </summary>
        public virtual double ExcitationWavelengthRaman
        {
            get { return this.spectralData.excitationWavelength_nm; }
            set { spectralData.excitationWavelength_nm = value; }
        }

        /// <summary>
        /// Interferogram and InterferogramEnvelope share the Interferogram view. RawInterferogram,
        /// OscilloscopeSampling and RawSpectrum each have their own view, and every other type
        /// falls back to Spectrum.
        /// </summary>
        public DisplayView DisplayedInView
        {
            get
            {
                if (this.Type == SpectrumType.Interferogram || this.Type == SpectrumType.InterferogramEnvelope)
                {
                    return DisplayView.Interferogram;
                }
                else if (this.Type == SpectrumType.RawInterferogram)
                {
                    return DisplayView.RawInterferogram;
                }
                else if (this.Type == SpectrumType.OscilloscopeSampling)
                {
                    return DisplayView.OscilloscopeSampling;
                }
                else if (this.Type == SpectrumType.RawSpectrum)
                {
                    return DisplayView.RawSpectrum;
                }
				else
					return DisplayView.Spectrum;
            }
        }

        // Data
        public virtual IList<float> Value
        {
            // The record's list is returned directly, so callers read and write the same storage.
            get { return this.spectralData.Value; }
        }

        /// <summary>
        /// Returns null when x values are not stored per point (the MinMax format); callers then
        /// have to use XMin and XMax or GetXAtIndex instead.
        /// </summary>
        public virtual IList<float> X
        {
            get
            {
                if (this.spectralData.XAxisValuesInArray)
                    return this.spectralData.X;
                else
                    return null;
            }
        }

        /// <summary>
        /// The same Phi storage holds either phase values or imaginary parts, depending on
        /// phiValueFormat; null means that neither is stored.
        /// </summary>
        public virtual IList<float> Phi
        {
            get
            {
                if ((this.spectralData.PhiValuesInArray) || (true == this.spectralData.ImaginaryValuesInArray))
                    return this.spectralData.Phi;
                else
                    return null;
            }
        }

        /// <summary>
        /// This is the number of points in use, which can be smaller than Capacity. Reading guards
        /// against a missing record, but writing assumes the record exists.
        /// </summary>
        public virtual uint Length
        {   // Number of points in spectrum. 
            get
            {
                if (this.spectralData != null)
                {
                    return this.spectralData.Length;
                }
                else
                {
                    return 0;
                }
            }

            set
            {
                this.spectralData.Length = value;
            }
        }

        public virtual uint Capacity
        {
            // The capacity of the spectrum. 
            // This must always be bigger than or equal to Length
            // Setting it will internally resize (reallocate) the storage arrays.
            get { return this.spectralData.AllocatedSpectralArray; }
            // Capacity only grows. With 100 points allocated, setting 50 changes nothing, while
            // setting 200 resizes to 200 and keeps the X and phase arrays only if they were
            // already in use.
            set
            {
                if (value > this.spectralData.AllocatedSpectralArray)
                {
                    // Imaginary values share the phase storage, so either format counts as needing
                    // that array during the resize.
                    bool withPhase = spectralData.PhiValuesInArray || spectralData.ImaginaryValuesInArray;
                    spectralData.Resize(value, spectralData.XAxisValuesInArray, withPhase);
                }

                // Validation runs even when no resize took place.
                this.spectralData.ValidateSpectrum();
            }
        }

        public virtual double XMin
        {
            get { return this.spectralData.x_min; }
            set
            {
                // The record stores single precision, so the double is rounded to float before the
                // wavenumber range is refreshed.
                this.spectralData.x_min = (float) value;
                this.UpdateWavenumberRange();
            }
        }

        public virtual double XMax
        {
            get { return this.spectralData.x_max; }
            set
            {
                // This works like XMin: the value is rounded to float and the wavenumber range is
                // refreshed.
                this.spectralData.x_max = (float) value;
                this.UpdateWavenumberRange();
            }
        }

        public virtual double YMin
        {
            get { return this.spectralData.y_min; }
            set { this.spectralData.y_min = (float)value; }
        }

        public virtual double YMax
        {
            get { return this.spectralData.y_max; }
            set { this.spectralData.y_max = (float) value; }
        }

        public virtual double MinInterferogram
        {
            get { return this.spectralData.minInterferogram; }
            set { this.spectralData.minInterferogram = (float)value; }
        }

        public virtual double MaxInterferogram
        {
            get { return this.spectralData.maxInterferogram; }
            set { this.spectralData.maxInterferogram = (float)value; }
        }

        public virtual UInt32 AverageNum // Number of averages
        {
            get { return this.spectralData.averageNum; }
            set { this.spectralData.averageNum = value; }
        }

        public virtual UInt32 InterferogramAverageNum // Number of averages in interferogram
        {
            get { return this.spectralData.interferogramAverageNum; }
            set { this.spectralData.interferogramAverageNum = value; }
        }

        public virtual bool RollingAverage
        {
            get { return this.spectralData.rollingAverage; }
            set { this.spectralData.rollingAverage = value; }
        }

        public virtual Unit xAxisUnit
        {
            get
            {
                return (Unit)spectralData.XAxisUnit;
            }
            set
            {
                // Only the unit code changes here; the wavenumber range is then recomputed from
                // x_min, x_max and the new unit.
                spectralData.XAxisUnit = (int)value;
                this.UpdateWavenumberRange();
            }
        }

        /// <summary>
        /// This packs the current x limits together with their unit; UpdateWavenumberRange converts
        /// this form.
        /// </summary>
        public virtual XAxisRange GetXAxisRange()
        {
            return new XAxisRange(spectralData.x_min, spectralData.x_max, (Unit)spectralData.XAxisUnit);
        }

        public virtual Unit yAxisUnit
        {
            get
            {
                return (Unit)spectralData.YAxisUnit;
            }
            set
            {
                spectralData.YAxisUnit = (int)value;
            }
        }

        /// <summary>
        /// Array means one x value is stored per point, and MinMax means only the limits are
        /// stored. The setter accepts only these two values and throws ArgumentException for
        /// anything else.
        /// </summary>
        public virtual ValueFormat xValueFormat
        {
            get
            {
                if (spectralData.XAxisValuesInArray)
                    return ValueFormat.Array;
                else
                    return ValueFormat.MinMax;
            }
            set
            {
                if (ValueFormat.Array == value)
                {
                    spectralData.SetXAxisFormatToArray();
                }
                else if (ValueFormat.MinMax == value)
                {
                    spectralData.SetXAxisFormatToMinMax();
                }
                else
                {
                    throw new System.ArgumentException("Illegal format passed to Spectrum::xValueFormat::set. ");
                }
            }
        }

        /// <summary>
        /// If both flags are set, the getter reports PhaseArray first. The setter switches the
        /// record to exactly one of the three formats and rejects any other value.
        /// </summary>
        public virtual PhiValueFormat phiValueFormat
        {
            get
            {
                if (spectralData.PhiValuesInArray)
                    return PhiValueFormat.PhaseArray;
                else if (true == spectralData.ImaginaryValuesInArray)
                    return PhiValueFormat.ImaginaryArray;
                else
                    return PhiValueFormat.None;
            }
            set
            {
                if (PhiValueFormat.PhaseArray == value)
                {
                    spectralData.SetPhiFormatToArray();
                }
                else if (PhiValueFormat.ImaginaryArray == value)
                {
                    spectralData.SetPhiFormatToImaginary();
                }
                else if (PhiValueFormat.None == value)
                {
                    spectralData.SetPhiFormatToNone();
                }
                else
                {
                    throw new System.ArgumentException("Illegal format passed to Spectrum::phiValueFormat::set. ");
                }
            }
        }

        /// <summary>
        /// The static MaxLength properties expose the text length limits declared on
        /// SpectrumStruct, so callers can check or trim text before assigning it.
        /// </summary>
        public static int InstrumentSerialMaxLength {
            get { return SpectrumStruct.interferometerSerialMaxLength; }
        }

        public virtual string InstrumentSerial
        {
            get { return this.spectralData.interferometerSerial; }
            set { this.spectralData.interferometerSerial = value; }
        }

        public static int SourceMaxLength {
            get { return SpectrumStruct.SourceMaxLength; }
        }

        public virtual string Source
        {
            get { return this.spectralData.Source; }
            set { this.spectralData.Source = value; }
        }
        
        public static int InstrumentModelMaxLength {
            get { return SpectrumStruct.InstrumentModelMaxLength; }
        }

        public virtual string InstrumentModel
        {
            get { return this.spectralData.InstrumentModel; }
            set { this.spectralData.InstrumentModel = value; }
        }

        public virtual string InstrumentSeries
        {
            // This property is read-only: OSAModelInformation turns the stored series code into
            // text, and this class cannot set it.
            get { return RalleLin.Devices.OSAModelInformation.GetSeriesAsString(this.spectralData.instrument_series); }
        }

        public static int InstrumentSeriesIdentifierMaxLength {
            get { return SpectrumStruct.InstrumentSeriesIdentifierMaxLength; }
        }

        public virtual string SeriesIdentifier
        {
            get { return this.spectralData.instrumentSeriesIdentifier; }
            set { this.spectralData.instrumentSeriesIdentifier = value; }
        }

        public string SoftwareVersion
        {
            get { return this.spectralData.softwareVersion; }
            set { this.spectralData.softwareVersion = value; }
        }

        public string FirmwareVersion
        {
            get { return this.spectralData.firmwareVersion; }
            set { this.spectralData.firmwareVersion = value; }
        }

        public static int NameMaxLength {
            get { return SpectrumStruct.NameMaxLength; }
        }

        public virtual string Name
        {
            get { return spectralData.Name; }
            set { spectralData.Name = value; }
        }

        public static int CommentMaxLength {
            get { return SpectrumStruct.CommentMaxLength; }
        }

        public virtual string Comment
        {
            get { return spectralData.Comment; }
            set { spectralData.Comment = value; }
        }

        public static int InstrumentOperatorMaxLength {
            get { return SpectrumStruct.InstrumentOperatorMaxLength; }
        }

        public virtual String InstrumentOperator
        {
            get { return this.spectralData.InstrumentOperator; }
            set { this.spectralData.InstrumentOperator = value; }
        }

        public virtual DateTime TimeStamp
        {
            get { return this.spectralData.TimeStamp;  }
            set { this.spectralData.TimeStamp = value;  }
        }

        public virtual DateTime TimeStampUTC
        {
            get { return this.spectralData.TimeStampUTC; }
            set { this.spectralData.TimeStampUTC = value; }
        }

        /// <summary>
        /// Rebuilds a SmoothType from the stored type and the first two smoothing parameters. The
        /// setter writes the same three values back, casting between int and uint.
        /// </summary>
        public virtual SmoothType SmoothApplied 
        {
            get { return new SmoothType((int)this.spectralData.smoothType, (int)this.spectralData.GetSmoothParameter(0), (int)this.spectralData.GetSmoothParameter(1)); }
            set { this.spectralData.smoothType = (uint)value.Value; this.spectralData.SetSmoothParameter(0, (uint)value.Parameter(0));  this.spectralData.SetSmoothParameter(1, (uint)value.Parameter(1));  }
        }

        public virtual float Temperature
        {
            get { return this.spectralData.air_temp; }
            set { this.spectralData.air_temp = value; }
        }

        public virtual float Pressure
        {
            get { return this.spectralData.air_press; }
            set { this.spectralData.air_press = value; }
        }

        public virtual float RelativeHumidity
        {
            get { return this.spectralData.air_relHum; }
            set { this.spectralData.air_relHum = value; }
        }

        /// <summary>
        /// These three report whether the stored temperature, pressure and humidity values were
        /// measured, as the record decides.
        /// </summary>
        public virtual bool IsTemperatureValueMeasured
        {
            get { return this.spectralData.IsMeasuredTemperature(); }
        }

        public virtual bool IsPressureValueMeasured
        {
            get { return this.spectralData.IsMeasuredPressure(); }
        }

        public virtual bool IsHumidityValueMeasured
        {
            get { return this.spectralData.IsMeasuredHumidity(); }
        }

        public virtual float ExternalTemperature
        {
            get { return this.spectralData.external_temperature_C; }
            set { this.spectralData.external_temperature_C = value; }
        }

        public virtual float ExternalPressure
        {
            get { return this.spectralData.external_pressure_hPa; }
            set { this.spectralData.external_pressure_hPa = value; }
        }

        public virtual float ExternalRelativeHumidity
        {
            get { return this.spectralData.external_relHum_percent; }
            set { this.spectralData.external_relHum_percent = value; }
        }

        public virtual double Resolution
        {
            get { return this.spectralData.resolution; }
            set { this.spectralData.resolution = (float) value; }
        }
        /// <summary>
        /// The saturation and non-linearity flags, channel index, autogain status and ADC bit count
        /// are stored as given, with no checks here.
        /// </summary>
        public virtual bool IsSaturated
        {
            get { return this.spectralData.IsSaturated; }
            set { this.spectralData.IsSaturated = value; }
        }
        public virtual bool IsNonLinear
        {
            get { return this.spectralData.IsNonLinear; }
            set { this.spectralData.IsNonLinear = value; }
        }
        public virtual ushort ChannelIndex
        {
            get { return this.spectralData.channelIndex; }
            set { this.spectralData.channelIndex = value; }
        }
        public virtual ushort AutogainStatus
        {
            get { return this.spectralData.autogainStatus; }
            set { this.spectralData.autogainStatus = value; }
        }
        public virtual uint ADCBitCount
        {
            get { return this.spectralData.adcBits; }
            set { this.spectralData.adcBits = value; }
        }
        #endregion
        //#####End Attributes


        #region Methods

        public virtual void Allocate(uint length, bool addX, bool addPhi)
        {
            // Unlike Capacity, this resizes to exactly the requested length and optional arrays,
            // even when that is smaller, and then validates.
            this.spectralData.Resize(length, addX, addPhi);
            this.spectralData.ValidateSpectrum();
        }

        /// <summary>
        /// This implementation always builds a plain SpectrumBase sized to the allocated capacity,
        /// not to Length. It has X and phase arrays only if this spectrum has them allocated.
        /// CopySpectrumTo then copies all data and the log across, and both records are validated
        /// around the copy.
        /// </summary>
        public virtual ISpectrum Clone()
        {
            // The new spectrum is created full.
            SpectrumBase newSpectrum = new SpectrumBase(this.spectralData.AllocatedSpectralArray, this.spectralData.AllocatedXArray > 0, this.spectralData.AllocatedPhaseArray > 0);
            newSpectrum.spectralData.ValidateSpectrum();
            this.CopySpectrumTo(newSpectrum);
            this.spectralData.ValidateSpectrum();

            return newSpectrum;
        }

        /// <summary>
        /// Two spectra are equal only when both are SpectrumBase and their records compare equal
        /// with ==. Any other ISpectrum gives false, and so does null, because the is test fails.
        /// </summary>
        public virtual bool Equals(ISpectrum other)
        {
            if (other is SpectrumBase)
            {
                SpectrumBase otherS = (SpectrumBase)other;
                return (this.spectralData == otherS.spectralData);
            }
            return false;
        }

        public virtual void Clear()
        {
            // First clear the arrays.
            this.spectralData.Value.Clear();

            // Clear X array if it has been allocated.
            if (this.spectralData.AllocatedXArray > 0)
            {
                this.spectralData.X.Clear();
            }

            // Clear Phi array if it has been allocated.
            if (this.spectralData.AllocatedPhaseArray > 0)
            {
                this.spectralData.Phi.Clear();
            }

            // Clear all parameters of the spectrum
            this.spectralData.Length = 0;
            // The environment readings and average counts are reset to fixed defaults rather than
            // zero. The date and time fields, resolution, y limits and sampling distance go to
            // zero, and the axes return to nmVac and mWNorm.
            this.spectralData.air_press = 1013.25f;
            this.spectralData.air_relHum = 50f;
            this.spectralData.air_temp = 20f;
            this.spectralData.averageNum = 1;
            this.spectralData.interferogramAverageNum = 1;
            this.spectralData.date = 0;
            this.spectralData.gmtTime = 0;
            this.spectralData.time = 0;
            this.spectralData.resolution = 0.0f;
            this.spectralData.XAxisUnit = Unit.nmVac;
            this.spectralData.YAxisUnit = Unit.mWNorm;						
            this.spectralData.y_min = 0;
            this.spectralData.y_max = 0;
            this.spectralData.samplingDistance_cm_vac = 0.0;

            // Text metadata becomes empty strings, not null.
            this.spectralData.Name = string.Empty;
            this.spectralData.Comment = string.Empty;
            this.spectralData.InstrumentOperator = string.Empty;
            this.spectralData.InstrumentModel = String.Empty;
            this.spectralData.Source = string.Empty;
            this.spectralData.interferometerSerial = string.Empty;

            // Validate.
            this.spectralData.ValidateSpectrum();
        }

        /// <summary>
        /// y_min and y_max are recomputed from the data over the whole spectrum.
        /// </summary>
        public virtual void UpdateYLimits()
        {
            this.spectralData.UpdateYLimits();
        }

        /// <summary>
        /// This overload limits the y recomputation to points whose x lies between the range's Low
        /// and High.
        /// </summary>
        public virtual void UpdateYLimits(XAxisRange range)
        {
            this.spectralData.UpdateYLimits(range.Low, range.High);
        }

        /// <summary>
        /// The index and value lookups are passed unchanged to the record.
        /// </summary>
        public virtual double GetIndexAtX(double XValue)
        {
            return this.spectralData.GetIndexAtX(XValue);
        }
        
        public virtual double GetXAtIndex(double Index)
        {
            return this.spectralData.GetXAtIndex(Index);
        }

        public virtual double GetValueAtX(double XValue)
        {
            return this.spectralData.GetValueAtX(XValue);
        }

        public virtual double GetValueAtIndex(double Index)
        {
            return this.spectralData.GetValueAtIndex(Index);
        }

        /// <summary>
        /// The target unit converts this spectrum itself, so the spectrum changes in place; Save
        /// with units converts a clone for that reason.
        /// </summary>
        public virtual void ConvertTo(Unit newUnit)
        {
            newUnit.ConvertSpectrumTo(this);
        }

        /// <summary>
        /// A null destination throws ArgumentNullException, and a destination that is not a
        /// SpectrumBase throws ArgumentException naming its type.
        /// </summary>
        public virtual void CopyTo(ISpectrum destination)
        {
            if (null == destination)
            {
                throw new System.ArgumentNullException("destination", "Cannot copy a SpectrumBase to a null spectrum.");
            }
            else if (destination is SpectrumBase)
            {
                var destSpec = destination as SpectrumBase;
                // Copying is skipped when both spectra share one record, since the data would only
                // be copied onto itself.
                if (destSpec.spectralData != this.spectralData)
                    CopySpectrumTo(destSpec);
            }
            else
            {
                throw new System.ArgumentException(string.Format("Failed to copy trace, destination spectrum was of non supported type: '{0}'.", destination.GetType()));
            }
        }

        /// <summary>
        /// This calls the virtual Clone, so the copy has whatever type that Clone produces; a null
        /// argument throws NullReferenceException.
        /// </summary>
        public static ISpectrum CreateCopy(ISpectrum spec)
        {
            return spec.Clone();
        }

        /// <summary>
        /// Both records are validated, this record is copied into the destination's, and the
        /// destination gets a fresh log if the copied data carries one. Both records are then
        /// validated again.
        /// </summary>
        protected virtual void CopySpectrumTo(SpectrumBase destination)
        {
            if (null == destination)
            {
                throw new System.ArgumentNullException("destination", "Cannot copy a spectrum to a null spectrum.");
            }

            this.spectralData.ValidateSpectrum();
            destination.spectralData.ValidateSpectrum();

            // Copy the data.
            this.spectralData.CopyTo(destination.spectralData);

            // The new SpectrumLog loads from the destination's own record, so the destination does
            // not share this spectrum's log object.
            if (destination.spectralData.ContainsLogData())
            {
                //set the log content to a new Log - which will fetch its data from the spectrum
                destination.Log = new SpectrumLog(destination);
            }

            this.spectralData.ValidateSpectrum();
            destination.spectralData.ValidateSpectrum();
        }

        #endregion
        //#####End Methods

        #region Save/Write
        private SpectrumLog spectrumLog;
        /// <summary>
        /// SpectrumLog's constructor assigns this property, so creating a log for a spectrum is
        /// enough to attach it.
        /// </summary>
        public virtual SpectrumLog Log
        {
            get { return spectrumLog; }
            set { this.spectrumLog = value; }
        }

        /// <summary>
        /// Both overloads without a writer write through a new FileIOInterface.
        /// </summary>
        public virtual void Save(string fullPathIncludingFilename, SpectrumFileFormat format)
        {
            this.Save(new FileIOInterface(), fullPathIncludingFilename, format);
        }

        public virtual void Save(string fullPathIncludingFilename, Unit xAxisUnit, Unit yAxisUnit, SpectrumFileFormat format)
        {
            this.Save(new FileIOInterface(), fullPathIncludingFilename, xAxisUnit, yAxisUnit, format);
        }
        
        /// <summary>
        /// This is the shared write step. It rejects null, empty or whitespace paths, passes the
        /// format as its integer code, and turns a failed result into an IOException carrying the
        /// result text.
        /// </summary>
        protected static void Save(IFileIO writer, SpectrumStruct data, string fullPathIncludingFilename, SpectrumFileFormat format)
        {
            if (string.IsNullOrWhiteSpace(fullPathIncludingFilename))
            {
                throw new System.ArgumentException("The file name cannot be empty.", "fullPathIncludingFilename");
            }

            var result = writer.WriteSpectrum(data, fullPathIncludingFilename, (int) format);
       
            if (result.Failure)
            {
                throw new System.IO.IOException(string.Format("Failed to write spectrum to file, {0:S}", result.ToString() ));
            }
        }

        public virtual void Save(IFileIO writer, string fullPathIncludingFilename, SpectrumFileFormat format)
        {
            SpectrumBase.Save(writer, this.spectralData, fullPathIncludingFilename, format);
        }

        /// <summary>
        /// Both units and a non-blank path are checked before any work, so a bad argument never
        /// creates a clone.
        /// </summary>
        public virtual void Save(IFileIO writer, string fullPathIncludingFilename, Unit xAxisUnit, Unit yAxisUnit, SpectrumFileFormat format)
        {
			if (null == xAxisUnit)
			{
				throw new System.ArgumentNullException("xAxisUnit", "Empty unit passed to Spectrum.Save");
			}
			if (null == yAxisUnit)
			{
				throw new System.ArgumentNullException("yAxisUnit", "Empty unit passed to Spectrum.Save");
			}
            if (string.IsNullOrWhiteSpace(fullPathIncludingFilename))
            {
                throw new System.ArgumentException("The file name cannot be empty.", "fullPathIncludingFilename");
            }
			
            // The clone is converted first in x and then in y, written, and disposed by the using
            // block; this spectrum keeps its units and data.
            using (SpectrumBase specCopy = (SpectrumBase) Clone())
            {
                // Convert copy
                specCopy.ConvertTo(xAxisUnit);
                specCopy.ConvertTo(yAxisUnit);

                // Save the copy.
                SpectrumBase.Save(writer, specCopy.spectralData, fullPathIncludingFilename, format);
            }
        }

		/// <summary>
        /// Updates the min and max value in wave number
        /// </summary>
        private void UpdateWavenumberRange()
        {
            // Only x units that wavenumbers can convert to update x_minWnr and x_maxWnr.
            // Otherwise, or when a ConversionException is thrown, both keep their previous values.
            try
            {
                var uWn = Unit.Create(Unit.wavenumbers);

                if (!uWn.CanConvertTo(this.xAxisUnit))
                    return;

                // The excitation wavelength is passed into the conversion, so the cached range
                // depends on ExcitationWavelengthRaman as it was when XMin, XMax or xAxisUnit was
                // last set.
                XAxisRange wnRange = uWn.ConvertValueTo(this.GetXAxisRange(), spectralData.excitationWavelength_nm);

                spectralData.x_minWnr = (float)wnRange.Low;
                spectralData.x_maxWnr = (float)wnRange.High;
            }
            catch (ConversionException) { /*Will happen if unit could not be determined */ }
        }

        #endregion
        //#####End Save/Write                      
    }
    #endregion
}
