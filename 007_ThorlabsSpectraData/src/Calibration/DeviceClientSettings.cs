using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security;
using System.Xml.Serialization;


namespace Thorlabs.SpectraData.Calibration {
   /// <summary>
   /// Device settings that are only used and externally applied used by the Thorlabs SDK. 
   /// The settings are stored separated from the actual calibrations settings (such as PixelToWave or ADCtoIntensity) in order to 
   /// provide extensibility for custom SDK applications that exchange only the actual settings device result that is valid 
   /// throughout all SDK based interfaced applications. 
   /// Furthermore, the client settings will be safed with implicit user granting as soon as an operating mode is applied by SDK client code. 
   /// </summary>
   public class DeviceClientSettings : IValidatableObject, ICloneable, IEquatable<DeviceClientSettings> {

      #region Defaults    

      /// <summary>
      /// Wavelength used as the starting value for the latest primary source before any acquisition
      /// settings are applied.
      /// </summary>
      public const double DefaultExcitationWavelengthPrimary_nm   = 785.0;
      public const double DefaultExcitationWavelengthSecondary_nm = 680.0;

      /// <summary>
      /// Wavelengths below this value count as secondary sources and values at or above it as
      /// primary sources. For example, 680 nm is secondary and 785 nm is primary.
      /// </summary>
      public const double BorderExcitationWavelength_nm = 725.0;
      #endregion

      #region Field Default Values

      private string _formatVersion                        = DeviceCalibrationXMLs.VersionTrs1;
      private string _deviceId;

      private double _latestPrimaryExcitationWavelength   = DefaultExcitationWavelengthPrimary_nm;
      private double _latestSecondaryExcitationWavelength = DefaultExcitationWavelengthSecondary_nm;

      private double _commonExposure;
      private double _commonGain;
      private uint _commonBlackLevel;
      private double _commonExcitationWavelength;

      private string _author;
      private string _customLabel;

      #endregion Field Default Values



      #region Constructor

      /// <summary>
      /// Initializes client settings with default values the SDK will manage as soon as an operating mode is applied. 
      /// </summary>
      public DeviceClientSettings() {
      }

      /// <summary>
      /// Initializes client settings with default values the SDK will manage as soon as an operating mode is applied. 
      /// </summary>
      /// <param name="deviceId">Hardware identifier for the calibration.</param>
      public DeviceClientSettings(string deviceId) {
         // Assigned straight to the field, so the ID setter's string validation is not applied to
         // values given here.
         _deviceId = deviceId;
      }

      #endregion Constructor



      #region Public Properties

      #region Metadata

      /// <summary>
      /// Unique hardware identifier.
      /// </summary>
      public string ID {
         get { return _deviceId; }
         set {
            _deviceId = ToolValidation.ValidateString(value, nameof(ID));
         }
      }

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

      #region Device States

      /// <summary>
      /// Date and time when any value was last updated to the present value.
      /// </summary>
      public DateTime DateTimeUpdated { get; set; }

      /// <summary>
      /// Sets the client to switch to a baseline calibration/reference if there is such and client allows for switching exictation sources instead of using interpolation. 
      /// </summary>
      public bool ClientWithBaseline { get; set; }
      #endregion Device States

      #region Client Settings

      /// <summary>
      /// Effective exposure time.
      /// </summary>
      public double ClientExposure {
         get { return _commonExposure; }
         set {
            _commonExposure = ToolValidation.ValidateDouble(value, nameof(ClientExposure));
         }
      }

      /// <summary>
      /// Effective gain value.
      /// </summary>
      public double ClientGain {
         get { return _commonGain; }
         set {
            _commonGain = ToolValidation.ValidateDouble(value, nameof(ClientGain));
         }
      }

      /// <summary>
      /// Effective black level (offset value).
      /// </summary>
      public uint ClientBlackLevel {
         get { return _commonBlackLevel; }
         set {
            _commonBlackLevel = value;
         }
      }

      /// <summary>
      /// Effective wavelength of either of two main excitation sources, typically switched in spectrometer instruments. 
      /// </summary>
      public double ClientExcitationWavelength {
         get { return _commonExcitationWavelength; }
         set {
            _commonExcitationWavelength = ToolValidation.ValidateDouble(value, nameof(ClientExcitationWavelength));
         }
      }

      /// <summary>
      /// Wavelength of the main excitation.
      /// </summary>
      public double LatestPrimaryExcitationWavelength {
         get { return _latestPrimaryExcitationWavelength; }
         set {
            _latestPrimaryExcitationWavelength = ToolValidation.ValidateDouble(value, nameof(LatestPrimaryExcitationWavelength));
         }
      }

      /// <summary>
      /// Wavelength of the secondary excitation (i.e. via optical switching).
      /// </summary>
      public double LatestSecondaryExcitationWavelength {
         get { return _latestSecondaryExcitationWavelength; }
         set {
            _latestSecondaryExcitationWavelength = ToolValidation.ValidateDouble(value, nameof(LatestSecondaryExcitationWavelength));
         }
      }


      /// <summary>
      /// Any user defined text to label the values for this particular client.
      /// </summary>
      public string CustomLabel {
         get { return _customLabel; }
         set {
            _customLabel = value;
         }
      }

      /// <summary>
      /// Name of the human operator
      /// </summary>
      public string Operator {
         get { return _author; }
         set {
            _author = ToolValidation.ValidateString(value, nameof(Operator));
         }
      }

      #endregion


      #endregion Public Properties



      #region Public Methods

      /// <summary>
      /// A null ID is shown as "Unknown". DateTimeUpdated stays at its default until
      /// ApplyAcquisitionSettings changes a value.
      /// </summary>
      public override string ToString() {
         return string.Format("{0}: SDK client settings - {1}", ID ?? "Unknown", DateTimeUpdated.ToString("f"));
      }

      /// <summary>
      /// Evaluates and applies new acquisition settings if they differ from the current client settings. 
      /// </summary>
      /// <param name="manualExposure">Exposure time to be applied.</param>
      /// <param name="manualGain">Gain value to be applied.</param>
      /// <param name="manualBlackLevel">Black level value to be applied.</param>
      /// <param name="manualExcitationWavelength">Excitation wavelength to be applied.</param>
      /// <returns>True if any value has changed and been applied through this call. False if the settings remain identical to the current client settings.</returns>
      public bool ApplyAcquisitionSettings(double manualExposure, double manualGain, uint manualBlackLevel, double manualExcitationWavelength) {
         // Each value is compared and written on its own, so a rejected value throws after the
         // earlier values have already been written.
         bool changed = false;

         if (ClientExposure != manualExposure) {
            ClientExposure = manualExposure;
            changed = true;
         }

         if (ClientGain != manualGain) {
            ClientGain = manualGain;
            changed = true;
         }

         if (ClientBlackLevel != manualBlackLevel) {
            ClientBlackLevel = manualBlackLevel;
            changed = true;
         }

         // Only a changed excitation wavelength updates the latest primary or secondary
         // wavelength. Exposure, gain and black level do not affect them.
         if (ClientExcitationWavelength != manualExcitationWavelength) {
            ClientExcitationWavelength = manualExcitationWavelength;

            UpdateLatestExcitationWavelength(manualExcitationWavelength);

            changed = true;
         }

         if (changed) {
            // The timestamp is written only when at least one value differs, so calls that change
            // nothing keep the previous update time.
            DateTimeUpdated = DateTime.Now;
         }

         return changed;
      }

      /// <summary>
      /// Zero or a negative value means the current client wavelength is used. A wavelength below
      /// the border returns the latest primary wavelength, and one at or above it returns the
      /// latest secondary wavelength. For example, 680 returns the primary and 785 returns the
      /// secondary.
      /// </summary>
      public double GetSwitchingExcitationWavelength(double current = 0.0) {
         if (current <= 0.0) {
            current = ClientExcitationWavelength;
         }

         return current < BorderExcitationWavelength_nm
            ? LatestPrimaryExcitationWavelength
            : LatestSecondaryExcitationWavelength;
      }

      /// <summary>
      /// Only the latest wavelength on the same side of the border as the given value is replaced.
      /// The other side keeps its last value.
      /// </summary>
      private void UpdateLatestExcitationWavelength(double current) {
         if (current < BorderExcitationWavelength_nm) {
            LatestSecondaryExcitationWavelength = current;
         }
         else {
            LatestPrimaryExcitationWavelength = current;
         }
      }
      #endregion Public Methods

      public object Clone() {
         DeviceClientSettings setting = new DeviceClientSettings();

         SetTo(setting);

         return setting;
      }

      /// <summary>
      /// Fields are copied directly, so the setters' validation is skipped and the copy keeps
      /// exactly the source's values. A null target is ignored.
      /// </summary>
      private void SetTo(DeviceClientSettings target) {
         if (target == null) {
            return;
         }

         target._formatVersion = this._formatVersion;

         target._deviceId = this._deviceId;
         target.DateTimeUpdated = this.DateTimeUpdated;

         target._commonExposure = this._commonExposure;
         target._commonGain = this._commonGain;
         target._commonBlackLevel = this._commonBlackLevel;
         target._commonExcitationWavelength = this._commonExcitationWavelength;

         target._latestPrimaryExcitationWavelength = this._latestPrimaryExcitationWavelength;
         target._latestSecondaryExcitationWavelength = this._latestSecondaryExcitationWavelength;

         target.ClientWithBaseline = this.ClientWithBaseline;

         target._customLabel = this._customLabel;
         target._author = this._author;
      }

      /// <summary>
      /// DateTimeUpdated and both latest excitation wavelengths are left out of the comparison, so
      /// records that differ only in these values compare equal.
      /// </summary>
      public bool Equals(DeviceClientSettings other) {
         if (other == null) {
            return false;
         }

         bool result = true;

         if (_formatVersion == null) {
            result &= other._formatVersion == null;
         }
         else {
            result &= _formatVersion.Equals(other._formatVersion);
         }


         if (_deviceId == null) {
            result &= other._deviceId == null;
         }
         else {
            result &= _deviceId.Equals(other._deviceId);
         }

         result &= _commonExposure == other._commonExposure;
         result &= _commonGain == other._commonGain;
         result &= _commonBlackLevel == other._commonBlackLevel;
         result &= _commonExcitationWavelength == other._commonExcitationWavelength;

         result &= ClientWithBaseline == other.ClientWithBaseline;


         if (_customLabel == null) {
            result &= other._customLabel == null;
         }
         else {
            result &= _customLabel.Equals(other._customLabel);
         }

         if (_author == null) {
            result &= other._author == null;
         }
         else {
            result &= _author.Equals(other._author);
         }

         return result;
      }

      public IEnumerable<ValidationResult> Validate(ValidationContext validationContext) {
         var errorList = new List<ValidationResult>();

         return errorList;
      }
   }
}
