/*
 * Gives a Fourier-transform spectrum typed access to its metadata. Nearly every property reads and
 * writes one field of the inherited spectralData record, so values set here travel with that
 * record into copies and calculations. A few members translate instead of passing values through:
 * sensitivity and resolution modes become display text chosen by instrument series, the source
 * type is split into two flags, and the calibration coefficients are assembled into a
 * PowerCalibration. The Is… methods classify the trace by the view it is displayed in, except
 * IsSpectrum, which checks the spectrum type.
 */
using System;

using RalleLin.TraceMath;
using RalleLin.Devices;
using SelteTia;

namespace RalleLin.Data
{
	public class FTSpectrum : SpectrumBase, IFourierTransformSpectrum, IPowerCalibrated
	{
        /// <summary>
        /// Allocates room for length spectral points, and creates an X array and a phase array only
        /// when the matching flag is true.
        /// </summary>
        public FTSpectrum( uint length, bool addX, bool addPhi ) :
		  base( length, addX, addPhi ) 	{ }

        /// <summary>
        /// Builds the spectrum around an existing SpectrumStruct, which goes straight to the base
        /// constructor.
        /// </summary>
        public FTSpectrum( SpectrumStruct newSpectrum ) :
		  base( newSpectrum ) {	}

        public override ISpectrum Clone()
        {
		   // Sizes the copy from the allocated capacities, not the used length. The X and phase
		   // arrays are created only when the source has a nonzero allocation, so the copy has the
		   // same array layout before CopySpectrumTo fills it.
		   FTSpectrum spectrum = new FTSpectrum( spectralData.AllocatedSpectralArray, 
											  spectralData.AllocatedXArray != 0,
											  spectralData.AllocatedPhaseArray != 0 );			
			
		   CopySpectrumTo( spectrum );		    
		   
		   return spectrum;												 
		}
        
  		public ushort AcquisitionMode 
		{ 
			get { return (ushort)spectralData.acquisitionMode; }
		}
		
  		/// <summary>
  		/// The record stores both wavenumber bounds as float, so a double written here is read back
  		/// rounded to single precision: 6000.123456789 comes back as about 6000.1235.
  		/// </summary>
  		public double XMinWavenr                     
		{ 
			get { return spectralData.x_minWnr; }
			set { spectralData.x_minWnr = (float)value; }
		}
		
  		public double XMaxWavenr                     
		{ 
			get { return spectralData.x_maxWnr; }
			set { spectralData.x_maxWnr = (float)value; }			
		}
		
        public float OPDMin
		{
		    get { return spectralData.minOPD_cm; }
            set { spectralData.minOPD_cm = value; }		 
        }
		
        public float OPDMax
		{
		    get { return spectralData.maxOPD_cm; }
            set { spectralData.maxOPD_cm = value; }		 
        }
		
        public double ReferenceWavelength_nm_vac
		{
		    get { return spectralData.referenceWavelength_nm_vac; }
            set { spectralData.referenceWavelength_nm_vac = value; }		 
        }
		
        public double SamplingDistance_cm_vac
		{
		    get { return spectralData.samplingDistance_cm_vac; }
            set { spectralData.samplingDistance_cm_vac = value; }		 
        }
		
        public float SamplingRate_MHz
		{
		    get { return spectralData.samplingRate_MHz; }
            set { spectralData.samplingRate_MHz = value; }		 
        }
		
        /// <summary>
        /// The getter packs the stored smoothing type and its first two parameters into a new
        /// SmoothType. The setter writes those same three values back, so only parameters 0 and 1
        /// survive a round trip.
        /// </summary>
        public SmoothType InterferogramSmoothApplied
		{
		    get 
			{ 
				return new SmoothType( (int)spectralData.interferogramSmoothType,
									   (int)spectralData.GetInterferogramSmoothParameter(0),
									   (int)spectralData.GetInterferogramSmoothParameter(1) ); 
			}
            set 
			{ 
				spectralData.interferogramSmoothType = (uint)value.Value;
				spectralData.SetInterferogramSmoothParameter(0, (uint)value.Parameter(0) );
				spectralData.SetInterferogramSmoothParameter(1, (uint)value.Parameter(1) );
			}		 
        }
		
        /// <summary>
        /// This property is read-only. A new PhaseCorrectionType is built from the stored integer
        /// on each read.
        /// </summary>
        public PhaseCorrectionType PhaseCorrection
		{
		    get { return new PhaseCorrectionType((int)spectralData.phaseCorrection); }
        }

        /// <summary>
        /// The value passes through int in both directions, so each enum member maps to its own
        /// number. A stored number with no matching member comes back as that raw enum value.
        /// </summary>
        public ApodizationType Apodization
		{
		    get { return (ApodizationType)(int)spectralData.apodization; }
            set { spectralData.apodization = (uint)(int)value; }		 
        }

        public float ZeroFillFactor
		{
		    get { return spectralData.zeroFillFactor; }
            set { spectralData.zeroFillFactor = value; }		 
        }

        public ushort RefLaserLocked
		{
		    get { return spectralData.refLaserLocked; }
            set { spectralData.refLaserLocked = value; }		 
        }

        public double Contrast   //interf. contrast
		{
		    get { return spectralData.contrast; }
            set { spectralData.contrast = value; }		 
        }
        /// <summary>
        /// Formatting of the stitched contrast values is left to the record. The method is virtual,
        /// so subclasses can supply other text.
        /// </summary>
        public virtual string GetStitchedContrastsString()
        {
            return spectralData.GetStitchedContrastsString();
        }
	
        public ushort RefLaserLowPower
		{
		    get { return spectralData.refLaserLowPower; }
            set { spectralData.refLaserLowPower = value; }		 
        }		
		
        public ushort RefLaserHighPower
		{
		    get { return spectralData.refLaserHighPower; }
            set { spectralData.refLaserHighPower = value; }		 
        }		
		
        public virtual ushort IsAttenuated
        {
		    get { return spectralData.IsAttenuated; }
            set { spectralData.IsAttenuated = value; }		 
        }		
        
        public virtual string GetStitchedIsAttenuatedString()
        {
            return spectralData.GetStitchedIsAttenuatedString();

        }

        /// <summary>
        /// Each zero-path-difference index is a double, so it can lie between two samples. The
        /// record keeps a separate value for the main signal and for each of BBref, Ref, DUT1 and
        /// DUT2.
        /// </summary>
        public double FractionalIdxZeroPathDifference
		{
		    get { return spectralData.fractionalIdxZeroPathDifference; }
            set { spectralData.fractionalIdxZeroPathDifference = value; }		 
        }		
		
        public double FractionalIdxZeroPathDifference_BBref
		{
		    get { return spectralData.fractionalIdxZeroPathDifference_BBref; }
            set { spectralData.fractionalIdxZeroPathDifference_BBref = value; }		 
        }		
		
        public double FractionalIdxZeroPathDifference_Ref
		{
		    get { return spectralData.fractionalIdxZeroPathDifference_Ref; }
            set { spectralData.fractionalIdxZeroPathDifference_Ref = value; }		 
        }		
		
        public double FractionalIdxZeroPathDifference_DUT1
		{
		    get { return spectralData.fractionalIdxZeroPathDifference_DUT1; }
            set { spectralData.fractionalIdxZeroPathDifference_DUT1 = value; }		 
        }		
		
        public double FractionalIdxZeroPathDifference_DUT2
		{
		    get { return spectralData.fractionalIdxZeroPathDifference_DUT2; }
            set { spectralData.fractionalIdxZeroPathDifference_DUT2 = value; }		 
        }
		
        public ushort ApproximateSamplesPerRefInRawIgram
		{
		    get { return spectralData.approximateSamplesPerRefInRawIgram; }
            set { spectralData.approximateSamplesPerRefInRawIgram = value; }		 
        }
		
        public double HalfRangeDoubleSidedLowResCm
		{
		    get { return spectralData.halfRangeDoubleSidedLowResCm; }
            set { spectralData.halfRangeDoubleSidedLowResCm = value; }		 
        }
		
        public double HalfRangeSingleSidedFullResCm
		{
		    get { return spectralData.halfRangeSingleSidedFullResCm; }
            set { spectralData.halfRangeSingleSidedFullResCm = value; }		 
        }
		
        /// <summary>
        /// TriggerType is simply the record's triggerMode field.
        /// </summary>
        public int TriggerType
		{
		    get { return spectralData.triggerMode; }
            set { spectralData.triggerMode = value; }		 
        }

		public ushort DetectorCoolingState
        {
		    get { return spectralData.detectorCoolingState; }
            set { spectralData.detectorCoolingState = value; }		 
        }

		/// <summary>
		/// Builds a displayable mode from the stored number. A record type of 99, or any series
		/// other than OSA200 and OSA300, gives the unknown mode. OSA200 supplies long text only,
		/// and OSA300 adds a short text. For example, series OSA300 with stored mode 2 returns
		/// value 2 with both texts from RedstoneSensitivityMode(2).
		/// </summary>
		public SingleDeviceMode SensitivityMode
        {
	    	get 
			{ 
	    		if ((int)spectralData.type == 99)
				{
					return new SingleDeviceMode(null, "", SingleDeviceMode.UnknownMode);
				}
				
				Series instrumentSeries = (Series)spectralData.instrument_series;
				Series sensitivityMode = (Series)spectralData.sensitivityMode;

				string textValue;
				string shortTextValue;
				switch (instrumentSeries)
				{
					case Series.OSA200:
						textValue = new SelteTia.OSASensitivityMode((int)sensitivityMode).ToString();
						shortTextValue = "";
						break;
					case Series.OSA300:
						textValue = new RedstoneSensitivityMode((int)sensitivityMode).ToString();
						shortTextValue = new RedstoneSensitivityMode((int)sensitivityMode).ToShortString();
						break;
					default:
						return new SingleDeviceMode(null, "", SingleDeviceMode.UnknownMode);
				}
									
	    		return new SingleDeviceMode( null, 
				           textValue,
										     (int)sensitivityMode, 
										     shortTextValue );

	    	}

            // Only the numeric value is stored; the texts are not. The getter rebuilds the texts
            // from the series on the next read.
            set { spectralData.sensitivityMode = (uint)value.value; }		 
        }
		
        /// <summary>
        /// Applies the same type-99 and series translation as SensitivityMode, but to the
        /// resolution mode field.
        /// </summary>
        public SingleDeviceMode ResolutionMode
        {			
	    	get 
			{ 
	    		if ((int)spectralData.type == 99)
				{
					return new SingleDeviceMode(null, "", SingleDeviceMode.UnknownMode);
				}
				
	    		int resModeValue = (int)spectralData.resolutionMode;

				string textValue;
				string shortTextValue;

				switch ((Series)spectralData.instrument_series)
				{
					case Series.OSA200:
						textValue = new SelteTia.OSAResolutionMode(resModeValue).ToString();
						shortTextValue = "";
						break;
					case Series.OSA300:
						textValue = new RedstoneResolutionMode(resModeValue).ToString();
						shortTextValue = new RedstoneResolutionMode(resModeValue).ToShortString();
						break;
					default:
						return new SingleDeviceMode(null, "", SingleDeviceMode.UnknownMode);
				}
			
	    		return new SingleDeviceMode( null, 
										     textValue,
										     resModeValue, 
										     shortTextValue );

	    	}

            // Only the number is stored; the getter regenerates the display texts.
            set { spectralData.resolutionMode = (uint)value.value; }		 
        }

		public virtual ushort DetectorType
        {
		    get { return spectralData.detector_type; }
            set { spectralData.detector_type = value; }		 
        }

        public uint ChannelStatus
        {
            get { return spectralData.channelStatus; }
            set { spectralData.channelStatus = value; }
        }

        public virtual string GetStitchedChannelStatusesString()
        {
            return spectralData.GetStitchedChannelStatusesString();
        }

        public uint InstrumentStatus
        {
            get { return spectralData.instrumentStatus; }
            set { spectralData.instrumentStatus = value; }
        }

        public ushort RefGainIndex
        {
		    get { return spectralData.refGainIndex; }
            set { spectralData.refGainIndex = value; }		 
        }

        public ushort BBRefGainIndex
        {
            get { return spectralData.BBRefGainIndex; }
            set { spectralData.BBRefGainIndex = value; }
        }

		public float RefSignalInPercent
		{
		    get { return spectralData.refSignalInPercent; }
            set { spectralData.refSignalInPercent = value; }							
		}
		
		public float BBRefSignalInPercent
		{
		    get { return spectralData.BBRefSignalInPercent; }
            set { spectralData.BBRefSignalInPercent = value; }							
		}

		public ushort SourceType
		{
		    get { return spectralData.sourceType; }
            set { spectralData.sourceType = value; }							
		}
		
		/// <summary>
		/// Returns 1 when the source type is 0 and 0 otherwise. IsBroadband does the same for type
		/// 1, so any other source type reports neither flag.
		/// </summary>
		public ushort IsMonochromatic
		{
		    get { return Convert.ToUInt16( spectralData.sourceType == 0 ); }
		}
		
		public ushort IsBroadband
		{
		    get { return Convert.ToUInt16( spectralData.sourceType == 1 ); }
		}

		public ushort IsPulsed
		{
		    get { return spectralData.isPulsed; }
            set { spectralData.isPulsed = value; }							
		}
		
		public double ApproximatePulseFrequency         //pulse frequency in MHz, Hz
		{
		    get { return spectralData.approximatePulseFrequency; }
            set { spectralData.approximatePulseFrequency = value; }							
		}

        /// <summary>
        /// The level is cast to int before the record looks it up, so the record decides which
        /// levels are valid.
        /// </summary>
        public virtual double GetGain( uint level )
        {
            return spectralData.GetGainLevel((int)level);
        }

        public virtual ushort GainIndex
		{
		    get { return spectralData.GainIndex; }		    
		}

        public virtual int GetSignalOffset()
        {		    
            return spectralData.GetSignalOffset();
		}

        public virtual string GetStitchedOffsetsString()
        {
            return spectralData.GetStitchedOffsetsString();
        }

        public virtual ushort GetCurrentGainIndexWithinAllowedGains()
        {
            return spectralData.CurrentGainIndexWithinAllowedGains;
        }

        public virtual ushort GetStitchedGainIndex(ushort channelIndex)
        {
            return spectralData.GetStitchedGainIndex(channelIndex);
        }

        public virtual string GetStitchedGainIndicesString()
        {
            return spectralData.GetStitchedGainIndicesString();
        }
		
        /// <summary>
        /// The index is cast to int and passed to the record, which holds the phase polynomial
        /// coefficients.
        /// </summary>
        public virtual double PhasePolynomialCoefficient( uint index )
		{
			return spectralData.GetPhasePolynomialCoefficient((int)index);
		}

		/// <summary>
		/// Stored as float, so a double written here is rounded to single precision.
		/// ApodizationPowerCompensation below behaves the same way.
		/// </summary>
		public double InterferogramOffset
		{
		    get { return spectralData.interferogramOffset; }
            set { spectralData.interferogramOffset = (float)value; }							
		}
		
		public double ApodizationPowerCompensation
		{
		    get { return spectralData.apodizationPowerCompensation; }
            set { spectralData.apodizationPowerCompensation = (float)value; }							
		}
		
		public int StageStartPos
		{
		    get { return spectralData.startPos_um; }
            set { spectralData.startPos_um = value; }							
		}
		
		public int StageEndPos
		{
		    get { return spectralData.endPos_um; }
            set { spectralData.endPos_um = value; }							
		}
				
		public int StageTrigPos
		{
		    get { return spectralData.trigPos_um; }
            set { spectralData.trigPos_um = value; }							
		}
		
		public float StageZPDPos
		{
		    get { return spectralData.distanceFromStagePosAtoZPD_cm; }
            set { spectralData.distanceFromStagePosAtoZPD_cm = value; }							
		}
		
		public float SpeedFactor
		{
		    get { return spectralData.speedFactor; }
            set { spectralData.speedFactor = value; }							
		}

		/// <summary>
		/// These view checks compare DisplayedInView, so the answer depends on where the trace is
		/// shown and not on its data.
		/// </summary>
		public virtual bool IsInterferogram()
		{
			return DisplayedInView == DisplayView.Interferogram;
		}

		/// <summary>
		/// Unlike the checks around it, this one tests the spectrum Type, so it is independent of
		/// the current view.
		/// </summary>
		public virtual bool IsSpectrum()
		{
			return Type == SpectrumType.EmissionSpectrum;
		}

		public virtual bool IsRawInterferogram()
		{
			return DisplayedInView == DisplayView.RawInterferogram;
		}
		
		public virtual bool IsOscilloscopeSampling()
		{
			return DisplayedInView == DisplayView.OscilloscopeSampling;
		}
		
		public virtual bool IsRawSpectrum()
		{
			return DisplayedInView == DisplayView.RawSpectrum;
		}

		/// <summary>
		/// The spectrum counts as calibrated once the record holds at least one calibration
		/// coefficient. GetPowerCalibration relies on this test.
		/// </summary>
		public virtual bool IsPowerCalibrated
		{
			get
			{
				return this.spectralData.CalibrationCoefficientNum > 0;
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when there are no coefficients. Otherwise it adds one
		/// point per index, in index order, pairing wavenumber i with coefficient i on a
		/// wavenumber-versus-milliwatt calibration. Three stored coefficients yield three points.
		/// </summary>
		public virtual PowerCalibration GetPowerCalibration()
		{
			if( !IsPowerCalibrated )
				throw new InvalidOperationException( "Cannot retrieve the power" );
			PowerCalibration retval = new PowerCalibration( new Wavenumbers(), new MilliWatt() );
            var numOfPointschannels = this.spectralData.CalibrationCoefficientNum;
            for (int idx = 0; idx < numOfPointschannels; ++idx)
            {
				retval.AddPoint( new CalibrationPoint( spectralData.GetCalibrationWavenumber( idx ), spectralData.GetCalibrationCoefficient( idx ) ) );
			}
			return retval;
		}
	}
}
