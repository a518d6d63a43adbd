using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;


namespace Thorlabs.SpectraData.Calibration
{

   /// <summary>
   /// Describes a set of packed excitation sources, typically containing one primary and one secondary source internally. 
   /// Configurable records for spectrometer extensions, such as CW lasers or laser diodes.
   /// </summary>
   public class Excitation : IValidatableObject, ICloneable, IEquatable<Excitation> {
      #region Implementation

      #region Defaults 

      /// <summary>
      /// Used as the starting wavelengths of a new record, and the secondary value is passed in by
      /// the four-argument constructor.
      /// </summary>
      public const double DefaultPrimaryWavelength   = 785.0;
      public const double DefaultSecondaryWavelength = 680.0;

      #endregion


      #region Constructor

      /// <summary>
      /// Initializes an excitation record with default values.
      /// </summary>
      public Excitation() {
      }

      /// <summary>
      /// Creates a complete set of two excitation sources with indiidual specifications. If the secondary source should be a disabled or void configuration (a single source only), 
      /// its power and control must evaluate to zero; in that case the necessary remaining relative intensity factors of both excitation sources are also normalized to 1.0. 
      /// (The factors define the relative intensity amplification and attenuation of a source to compensate hardware specific asymmetry for whichever excitation source is used to acquired a spectrogram.)
      /// </summary>
      /// <param name="primaryWavelength">Effective wavelength of the primary excitation source.</param>
      /// <param name="primaryCurrentControl">ADC control amplitude of the pump current to generate the desired optical input power of the primary excitation source.</param>
      /// <param name="primaryPower">Optical output power of the primary excitation source.</param>
      /// <param name="primaryIntensityRatio">Relative intensity amplification/attenuation of the primary excitation source to secondary power.</param>
      public Excitation(
          float primaryWavelength,
          int primaryCurrentControl,
          int primaryPower,
          float primaryIntensityRatio) : this(primaryWavelength, primaryCurrentControl, primaryPower, primaryIntensityRatio, (float)DefaultSecondaryWavelength, 0, 0, 1.0f) {

      }

      /// <summary>
      /// Creates a complete set of two excitation sources with indiidual specifications. If the secondary source should be a disabled or void configuration (a single source only), 
      /// its power and control must evaluate to zero; in that case the necessary remaining relative intensity factors of both excitation sources are also normalized to 1.0. 
      /// (The factors define the relative intensity amplification and attenuation of a source to compensate hardware specific asymmetry for whichever excitation source is used to acquired a spectrogram.)
      /// </summary>
      /// <param name="primaryWavelength">Effective wavelength of the primary excitation source.</param>
      /// <param name="primaryCurrentControl">ADC control amplitude of the pump current to generate the desired optical input power of the primary excitation source.</param>
      /// <param name="primaryPower">Optical output power of the primary excitation source.</param>
      /// <param name="primaryIntensityRatio">Relative intensity amplification/attenuation of the primary excitation source to secondary power.</param>
      /// <param name="secondaryWavelength">Effective wavelength of the secondary excitation source.</param>
      /// <param name="secondaryCurrentControl">ADC control amplitude of the pump current to generate the desired optical input power of the secondary excitation source.</param>
      /// <param name="secondaryPower">Optical output power of the secondary excitation source.</param>
      /// <param name="secondaryIntensityRatio">Relative intensity amplification/attenuation of the secondary excitation source to primary power.</param>
      public Excitation(
         float primaryWavelength,
         int primaryCurrentControl,
         int primaryPower,
         float primaryIntensityRatio,
         float secondaryWavelength,
         int secondaryCurrentControl,
         int secondaryPower,
         float secondaryIntensityRatio) {

         // NaN arguments and non-positive control or power values are skipped, so the field keeps
         // its default: 785 or 680 nm, a ratio of 1.0, or zero.
         if (!float.IsNaN(primaryWavelength)) {
            PrimaryWavelength = primaryWavelength;
         }

         if (primaryCurrentControl > 0) {
            PrimaryCurrentControl = primaryCurrentControl;
         }

         if (primaryPower > 0) {
            PrimaryPower = primaryPower;
         }

         if (!float.IsNaN(primaryIntensityRatio)) {
            PrimaryIntensityRatio = primaryIntensityRatio;
         }


         if (!float.IsNaN(secondaryWavelength)) {
            SecondaryWavelength = secondaryWavelength;
         }

         if (secondaryCurrentControl > 0) {
            SecondaryCurrentControl = secondaryCurrentControl;
         }

         if (secondaryPower > 0) {
            SecondaryPower = secondaryPower;
         }

         if (!float.IsNaN(secondaryIntensityRatio)) {
            SecondaryIntensityRatio = secondaryIntensityRatio;
         }


         // Amount is recalculated from the final fields so that it matches the sources that were
         // actually set.
         UpdateAmount();
      }

      #endregion Constructor





      #region Field Default Values

      private string _formatVersion                                      = DeviceCalibrationXMLs.VersionTrs1;

      /// <summary>
      /// Starts at 1 while the default secondary power is zero. UpdateAmount can therefore set it
      /// to 0 once it is run, because the default primary power is also zero.
      /// </summary>
      private int    _amount                   = 1;

      private double _primaryWavelength = DefaultPrimaryWavelength;
      private int    _primaryCurrentControl;
      private double _primaryIntensityRatio = 1.0;
      private int    _primaryPower;


      private double _secondaryWavelength = DefaultSecondaryWavelength;
      private int    _secondaryCurrentControl;
      private double _secondaryIntensityRatio = 1.0;
      private int    _secondaryPower;

      #endregion Field Default Values



      #region Public Properties

      #region Metadata

      /// <summary>
      /// Format version of the calibration files.
      /// </summary>
      public string FormatVersion {
         get { return _formatVersion; }
         set {
            _formatVersion = value;
         }
      }
      #endregion Metadata


      /// <summary>
      /// Amount of effective sources intialized in the packed excitation structure.
      /// 0 = not initialized, 1 = Primary set, 2 = both Primary and Secondary set, all other values are invalid.
      /// </summary>
      public int Amount {
         get { return _amount; }
         set {
            _amount = ValidateLasersAmount(value, nameof(Amount));
         }
      }

      /// <summary>
      /// Actual amount of effective sources based on the field values of primary and secondary source.
      /// 0 = not initialized, 1 = Primary set, 2 = both Primary and Secondary set.
      /// </summary>
      [XmlIgnore]
      public int CurrentAmount {
         get { return UpdateAmount(); }
      }

         


      /// <summary>
      /// Effective wavelength of the primary excitation source.
      /// </summary>
      public double PrimaryWavelength {
         get { return _primaryWavelength; }
         set {
            _primaryWavelength = ToolValidation.ValidateDoubleNonZero(value, nameof(PrimaryWavelength));
         }
      }

      /// <summary>
      /// Relative intensity amplification/attenuation of the primary excitation source to secondary power.
      /// </summary>
      public double PrimaryIntensityRatio {
         get { return _primaryIntensityRatio; }
         set {
            // Error messages from this setter and the control and power setters report the
            // wavelength property name instead of their own.
            _primaryIntensityRatio = ToolValidation.ValidateDoubleNonZero(value, nameof(PrimaryWavelength));
         }
      }

      /// <summary>
      /// ADC control amplitude of the pump current to generate the desired optical input power of the primary excitation source.
      /// </summary>
      public int PrimaryCurrentControl {
         get { return _primaryCurrentControl; }
         set {
            _primaryCurrentControl = ValidateADCcontrol(value, nameof(PrimaryWavelength));
         }
      }

      /// <summary>
      /// Optical output power of the primary excitation source.
      /// </summary>
      public int PrimaryPower {
         get { return _primaryPower; }
         set {
            _primaryPower = ToolValidation.ValidateInt(value, nameof(PrimaryWavelength));
         }
      }


      /// <summary>
      /// Effective wavelength of the secondary excitation source.
      /// </summary>
      public double SecondaryWavelength {
         get { return _secondaryWavelength; }
         set {
            _secondaryWavelength = ToolValidation.ValidateDoubleNonZero(value, nameof(SecondaryWavelength));
         }
      }

      /// <summary>
      /// Relative intensity amplification/attenuation of the secondary excitation source to primary power.
      /// </summary>
      public double SecondaryIntensityRatio {
         get { return _secondaryIntensityRatio; }
         set {
            _secondaryIntensityRatio = ToolValidation.ValidateDoubleNonZero(value, nameof(SecondaryWavelength));
         }
      }

      /// <summary>
      /// ADC control amplitude of the pump current to generate the desired optical input power of the secondary excitation source.
      /// </summary>
      public int SecondaryCurrentControl {
         get { return _secondaryCurrentControl; }
         set {
            _secondaryCurrentControl = ValidateADCcontrol(value, nameof(SecondaryWavelength));
         }
      }
       
      /// <summary>
      /// Optical output power of the secondary excitation source.
      /// </summary>
      public int SecondaryPower {
         get { return _secondaryPower; }
         set {
            _secondaryPower = ToolValidation.ValidateInt(value, nameof(SecondaryWavelength));
         }
      }

      /// <summary>
      /// Returns a valid wavelength in nm to be used for excitation of subsequent acquisition by applying the simple 
      /// rule to choose the secondary wavelength only when there is evidence in settings for a potentially existing device configuration. 
      /// This is descriptive evidence only because this method evaluates the excitation record, not any hardware. 
      /// The primary wavelength must evaluate invalid and the secondary valid in both frequency and power to make the secondary wavelength be chosen to be returned by the method. 
      /// Hence, the primary is chosen by default.
      /// </summary>
      /// <returns>Wavelength in nm of 785 nm primary or 680 nm secondary excitation.</returns>
      public double GetExcitationSourceWavelengthBySettings() {
         // The secondary wavelength is chosen only when fewer than two sources are complete and
         // the secondary has power. In every other case the primary wavelength is returned.
         if (this.CurrentAmount < 2 && this.SecondaryPower > 0) {
            return this.SecondaryWavelength;
         }

         return this.PrimaryWavelength;
      }

      /// <summary>
      /// Returns a valid wavelength in nm to be used for excitation of subsequent acquisition.
      /// </summary>
      /// <returns>Wavelength in nm of either primary or secondary excitation wavelength. Or zero if requested excitation source is not valid.</returns>
      public double GetExcitationSourceWavelengthByNumber(int number = 0) {
         // Run for its side effect of updating Amount. 0 returns the primary wavelength and any
         // other number returns the secondary, or zero if the secondary source is not set.
         this.UpdateAmount();

         if (number == 0) {
            return this.PrimaryWavelength;
         }

         if (this.SecondaryWavelength == 0.0 || this.SecondaryIntensityRatio == 0.0 || this.SecondaryPower == 0) {
            return 0.0;
         }

         return this.SecondaryWavelength;
      }

      /// <summary>
      /// Returns a valid ADC control amplitude setting to enable subsequent power of desired excitation source.
      /// </summary>
      /// <returns>Control value of primary or secondary excitation source.</returns>
      public ushort GetExcitationCurrentControlByNumber(int number = 0) {
         this.UpdateAmount();

         // Any number other than 0 selects the secondary source. The cast to ushort cannot lose
         // data because the value has already been checked against the range 0 to 0xFFF.
         return (ushort)ValidateADCcontrol(number == 0 ? this.PrimaryCurrentControl : this.SecondaryCurrentControl, "GetExcitationCurrentControlByNumber");
      }

      /// <summary>
      /// A source counts as unset if its wavelength, ratio or power is zero. The result is 0 when
      /// neither source is set, 2 when both are, and 1 when only one is, even if only the secondary
      /// is set.
      /// </summary>
      public int UpdateAmount() {
         bool primaryUnset = this.PrimaryWavelength == 0.0 || this.PrimaryIntensityRatio == 0.0 || this.PrimaryPower == 0;
         bool secondaryUnset = this.SecondaryWavelength == 0.0 || this.SecondaryIntensityRatio == 0.0 || this.SecondaryPower == 0;
         int amount;

         if (primaryUnset && secondaryUnset) {
            amount = 0;
         }
         else if (!primaryUnset && !secondaryUnset) {
            amount = 2;
         }
         else {
            amount = 1;
         }

         if (this.Amount != amount) {
            this.Amount = amount;
         }

         return amount;
      }
      #endregion Public Properties
      #endregion Implentation


      public object Clone() {
         // Amount is updated first so that the copied _amount matches the fields being copied.
         UpdateAmount();
         Excitation clObj = new Excitation(){
            _formatVersion               = this._formatVersion,
            _amount                      = this._amount,
            _primaryWavelength           = this._primaryWavelength,
            _primaryCurrentControl       = this._primaryCurrentControl,
            _primaryIntensityRatio       = this._primaryIntensityRatio,
            _primaryPower                = this._primaryPower,
            _secondaryWavelength         = this._secondaryWavelength,
            _secondaryCurrentControl     = this._secondaryCurrentControl,
            _secondaryIntensityRatio     = this._secondaryIntensityRatio,
            _secondaryPower              = this._secondaryPower
         };

         return clObj;
      }

      public bool Equals(Excitation other) {
         if (other == null) {
            return false;
         }

         bool result = true;

         // Both sides are updated before comparing, so a stale Amount does not cause a mismatch.
         // As a result this mutates the other instance.
         UpdateAmount();
         other.UpdateAmount();       

         if (_formatVersion == null) {
            result &= other._formatVersion == null;
         }
         else {
            result &= _formatVersion.Equals(other._formatVersion);
         }

         result &= _amount == other._amount;

         result &= _primaryWavelength == other._primaryWavelength;
         result &= _primaryCurrentControl == other._primaryCurrentControl;
         result &= _primaryIntensityRatio == other._primaryIntensityRatio;
         result &= _primaryPower == other._primaryPower;


         result &= _secondaryWavelength == other._secondaryWavelength;
         result &= _secondaryCurrentControl == other._secondaryCurrentControl;
         result &= _secondaryIntensityRatio == other._secondaryIntensityRatio;
         result &= _secondaryPower == other._secondaryPower;


         return result;
      }

      internal static int ValidateLasersAmount(int value, string propertyName) {
         if (value < 0 || value >= 3) {
            throw new InvalidOperationException("Could not set excitation sources to unsupported amount given in field " + propertyName + ".");
         }

         return value;
      }

      internal static int ValidateADCcontrol(int value, string propertyName) {
         // Accepts 0 to 4095 (0x1000 exclusive). Values outside this range throw instead of being
         // clamped.
         if (value < 0 || value >= 0x1000) {
            throw new InvalidOperationException("Could not set ADC control to value exceeding the instrument dynamic range and given in field " + propertyName + ".");
         }

         return value;
      }



      #region Interface Implementations

      IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext) {
         var errorList = new List<ValidationResult>();

         bool primaryUnset = this.PrimaryWavelength == 0.0 || this.PrimaryIntensityRatio == 0.0 || this.PrimaryPower == 0;
         bool secondaryUnset = this.SecondaryWavelength == 0.0 || this.SecondaryIntensityRatio == 0.0 || this.SecondaryPower == 0;
         
         this.UpdateAmount();

         // A control value without a complete source is reported. The flags are taken from the
         // fields, before UpdateAmount runs.
         if (this.PrimaryCurrentControl > 0 && primaryUnset) {
            errorList.Add(new ValidationResult("Not all necessary characteristics are set for the primary excitation source", 
               new List<string> { nameof(PrimaryCurrentControl)} ));
         }

         if (this.SecondaryCurrentControl > 0 && secondaryUnset) {
            errorList.Add(new ValidationResult("Not all necessary characteristics are set for secondary excitation sources", 
               new List<string> { nameof(SecondaryCurrentControl) }));
         }

         return errorList;
      }
      #endregion Interface Implementations
   }
}
