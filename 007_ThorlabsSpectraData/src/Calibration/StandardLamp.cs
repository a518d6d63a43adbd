using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;


namespace Thorlabs.SpectraData.Calibration {

   /// <summary>
   /// Describes a calibration standard lamp for which the near location (on pixel axis) was identified during spectrogram analysis to maintain the original wavelength delta (or within a specified tolerance).
   /// </summary>
   public class StandardLamp : IValidatableObject, ICloneable, IEquatable<StandardLamp> {

      #region Field Default Values

      private string _formatVersion = DeviceCalibrationXMLs.VersionTrs1;

      private string _name;
      private double _wavelength;
      private double _intensity;
      private double _specIntensity;
      private double _resolution;
      private double _position;
      private double _specResolution;
      private double _specPosition;
      private bool _interp;
      private bool _passed;

      /// <summary>
      /// Passes when the distance between the nominal wavelength and the measured position is
      /// within the tolerance. For example, 500.0 and 500.3 with a tolerance of 0.5 pass.
      /// </summary>
      private bool _passedDispersion {
         get {
            return Math.Abs(Wavelength - Position) <= SpecTolerance;
         }
      }

      private bool _passedResolution {
         get {
            // A negative FWHM fails even when it is below the limit.
            return FWHM >= 0.0 && FWHM <= SpecFWHM;
         }
      }

      #endregion Field Default Values



      #region Constructor

      /// <summary>
      /// Instantiates a standard lamp with the probe data of a completed inspection attempt.
      /// </summary>
      /// <param name="wavelength">Nominal Wavelength of this standard lamp.</param>
      /// <param name="measured">Position of this standard lamp located near nominal position in given spectral results and in axis of the intensity domain.</param>
      /// <param name="tolerance">Allowed range from nominal position to measured but unsigned offset of the position within spectrogram.</param>
      /// <param name="isInterpolated">True if nominal wavelength was not directly malleable on the optical diagram. False if nominal wavelength was directly assignable.</param>
      /// <param name="resolution">Resolution of this standard lamp in spectrogram of the intensity domain axis.</param>
      /// <param name="specResolution">Maximum resolution of this standard lamp in spectrogram of the intensity domain axis according to instrument hardware.</param>
      /// <param name="intensity">Measured intensity of this standard lamp in spectrogram of the intensity domain axis. Zero if unknown/not checked. Negative if intensity was not in range of intensity calibration.</param>
      /// <param name="specIntensity">Specified intensity in spectrogram of the intensity domain axis to guarantee this standard lamp.</param>
      public StandardLamp(
         double wavelength,
         double measured,
         double tolerance,
         bool   isInterpolated,
         double resolution,
         double specResolution,
         double intensity,
         double specIntensity) {
         // Each setter validates its value and may throw on the way, so a lamp can never be built
         // with some values invalid.
         Wavelength = wavelength;
         Position = measured;
         SpecTolerance = tolerance;
         IsInterpolated = isInterpolated;
         Intensity = intensity;
         SpecIntensity = specIntensity;
         FWHM = resolution;
         SpecFWHM = specResolution;
         
         
         // Passed is stored once at construction. Later changes through the setters do not update
         // it, but Result and the Result properties are recalculated each time they are read.
         if (this._passedDispersion && this._passedResolution) {
            this._passed = true;
         }
         else {
            this._passed = false;
         }
      }

      /// <summary>
      /// Initializes a standard lamp calibration record but without data. Useful for XML responses.
      /// </summary>
      public StandardLamp() {
      }
      #endregion Constructor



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
      #endregion


      #region Calibration Data

      /// <summary>
      /// Name of source lamp used to acquire this standard lamp.
      /// </summary>
      public string Name {
         get { return _name; }
         set {
            _name = ToolValidation.ValidateString(value, nameof(Name));
         }
      }

      /// <summary>
      /// Nominal wavelength of this standard lamp.
      /// </summary>
      public double Wavelength {
         get { return _wavelength; }
         set {
            _wavelength = ToolValidation.ValidateDoubleNonZero(value, nameof(Wavelength));
         }
      }

      /// <summary>
      /// Position of this standard lamp located near nominal position in given spectral results and in axis of the intensity domain.
      /// </summary>
      public double Position {
         get { return _position; }
         set {
            _position = ToolValidation.ValidateDoubleNonZero(value, nameof(Position));
         }
      }

      /// <summary>
      /// Maximum deviation since interpolation or the position and falloff errors.
      /// </summary>
      public double SpecTolerance {
         get { return _specPosition; }
         set {
            _specPosition = ToolValidation.ValidateDoubleNonZero(value, nameof(SpecTolerance));
         }
      }

      /// <summary>
      /// Measured intensity of this standard lamp in spectrogram of the intensity domain axis. Negative if intensity was not in range of intensity calibration. Usage considered when SpecIntensity is also set.
      /// </summary>
      public double Intensity {
         get { return _intensity; }
         set {
            _intensity = ToolValidation.ValidateDouble(value, nameof(Intensity));
         }
      }

      /// <summary>
      /// Specified intensity in spectrogram of the intensity domain axis to guarantee this standard lamp.
      /// </summary>
      public double SpecIntensity {
         get { return _specIntensity; }
         set {
            _specIntensity = ToolValidation.ValidateDoubleNonZero(value, nameof(SpecIntensity));
         }
      }

      /// <summary>
      /// Resolution of this standard lamp in spectrogram of the intensity domain axis.
      /// </summary>
      public double FWHM {
         get { return _resolution; }
         set {
            _resolution = ToolValidation.ValidateDouble(value, nameof(FWHM));
         }
      }

      /// <summary>
      /// Maximum resolution of this standard lamp in spectrogram of the intensity domain axis according to instrument hardware.
      /// </summary>
      public double SpecFWHM {
         get { return _specResolution; }
         set {
            _specResolution = ToolValidation.ValidateDoubleNonZero(value, nameof(SpecFWHM));
         }
      }

      /// <summary>
      /// True if nominal wavelength was not directly malleable on the optical diagram. False if nominal wavelength was directly assignable.
      /// </summary>
      public bool IsInterpolated {
         get { return _interp; }
         set {
            _interp = value;
         }
      }

      /// <summary>
      /// True if tests against target nominal parameters succeeded. False if either of the tests failed.
      /// </summary>
      public bool Passed {
         get { return _passed; }
         set {
            _passed = value;
         }
      }

      #endregion


      #region Method Results

      /// <summary>
      /// Deviation calculated by deducting wavelength position of this standard lamp on size of map from the nominal line defined for this standard lamp. 
      /// A values close to zero proves good dispersion match (alignment).
      /// </summary>
      [XmlIgnore]
      public double Deviation {
         get {
            return Position - Wavelength;
         }
      }

      /// <summary>
      /// Returns "PASSED" if this standard lamp is let positively bound by the allowed limits.
      /// Returns "FAILED" if any desired limit is not satisified.
      /// </summary>
      [XmlIgnore]
      public string Result {
         get {
            if (!this._passedDispersion || !this._passedResolution) {
               return "FAILED";
            }

            return "PASSED";
         }
      }

      [XmlIgnore]
      public int ResultDispersion {
         get {
            if (!this._passedDispersion) {
               return (int)TypeTestResult.Fail;
            }

            return (int)TypeTestResult.Pass;
         }
      }

      [XmlIgnore]
      public int ResultResolution {
         get {
            if (!this._passedResolution) {
               return (int)TypeTestResult.Fail;
            }

            return (int)TypeTestResult.Pass;
         }
      }

      [XmlIgnore]
      public int ResultStandardLamp {
         get {
            if (!this._passedDispersion || !this._passedResolution) {
               return (int)TypeTestResult.Fail;
            }

            return (int)TypeTestResult.Pass;
         }
      }
      #endregion Method Results


      #endregion Public Properties



      #region Public Methods

      public override string ToString() {
         return string.Format("{0} nm - {1}", this.Wavelength, this.Passed ? "PASSED" : "FAILED");
      }

      /// <summary>
      /// Creates a deep copy collection of the lamps given enumerable collection.
      /// </summary>
      /// <param name="source">Enumerable collection that is iterated through for each element to be deeply copied including all descendant objects with all their values.</param>      
      /// <returns>A completely new and distinct collection object that has exactly the same values while it is untouched (not out of valid states).</returns>
      public static IEnumerable<StandardLamp> CloneCollection(IEnumerable<StandardLamp> source) {
         // The copy is lazy and creates new clones on every enumeration. A null element throws
         // when it is reached.
         foreach (StandardLamp lamp in source) {
            yield return lamp.Clone() as StandardLamp;
         }
      }
      #endregion Public Methods

      public object Clone() {
         // The copy runs through the full constructor, so Passed is recalculated rather than
         // copied and may differ from a value that was set explicitly.
         StandardLamp lamp = new StandardLamp(this._wavelength, this._position, this._specPosition, this._interp, this._resolution, this._specResolution, this._intensity, this._specIntensity){
            _formatVersion = this._formatVersion,
            _name          = this._name == null ? null : string.Copy(this._name)
         };

         return lamp;
      }

      public bool Equals(StandardLamp other) {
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

         result &= _wavelength    == other._wavelength;
         result &= _position      == other._position;
         result &= _specPosition  == other._specPosition;
         result &= _interp        == other._interp;
         result &= _resolution    == other._resolution;
         result &= _specResolution == other._specResolution;
         result &= _intensity     == other._intensity;
         result &= _specIntensity == other._specIntensity;
         // Passed is part of equality, so two lamps with the same measurements but a manually
         // changed Passed flag compare unequal.
         result &= _passed        == other._passed;
         
         if (_name == null) {
            result &= other._name == null;
         }
         else {
            result &= _name.Equals(other._name);
         }


         if (_formatVersion == null) {
            result &= other._formatVersion == null;
         }
         else {
            result &= _formatVersion.Equals(other._formatVersion);
         }


         return result;
      }

      #region Interface Implementations

      IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext) {
         var errorList = new List<ValidationResult>();

         return errorList;
      }
      #endregion Interface Implementations
   }
}
