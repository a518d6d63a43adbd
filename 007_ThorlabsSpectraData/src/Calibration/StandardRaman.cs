using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;


namespace Thorlabs.SpectraData.Calibration {

   /// <summary>
   /// Describes a Raman standard for which the near Raman absorption (on pixel axis) matches the classically known wavenumber shift and Raman fingerprint. 
   /// A set of these standards determines the most reasonable dispersion response of a spectrometer for each pixel individually. 
   /// </summary>
   public class StandardRaman : IValidatableObject, ICloneable, IEquatable<StandardRaman> {
      #region Field Default Values
      private string _formatVersion = DeviceCalibrationXMLs.VersionTrs1;

      private string _name;
      private double _wavenumber;
      private double _intensity;
      private double _specIntensity;
      private double _specIntensityTolerance;
      private double _position;
      private double _tolerance;
      private bool _skipped;
      private bool _interp;
      private bool _passed;

      private bool _passedExcitation {
         get {
            // Uses the same kind of distance check as the lamp. For example, a nominal shift of
            // 1001.4 and a position of 1001.0 with a tolerance of 0.5 pass.
            return Math.Abs(Wavenumber - Position) <= SpecTolerance;
         }
      }

      // Skipped intensity means that either there is no intensity calibration device or the calibration needs to be retrieved by the respective instrument/sensor, otherwise the intensity is compared by the standard.
      private bool _passedIntensity {
         // When intensity is skipped, the intensity check always passes, so only the position
         // decides Passed.
         get { return this._skipped || Math.Abs(Intensity - SpecIntensity) <= SpecIntensityTolerance; }
      }
      #endregion Field Default Values



      #region Constructor

      public StandardRaman(
         double wavenumber,
         double measured,
         double tolerance,
         bool isInterpolated,
         double specIntensity,
         double intensity,
         double specIntensityTolerance,
         double checkIntensity) {
         Wavenumber = wavenumber;
         Position = measured;
         SpecTolerance = tolerance;
         IsInterpolated = isInterpolated;
         SpecIntensity = specIntensity;

         // Zero or negative intensity is skipped, so the intensity stays at zero.
         if (intensity > 0.0) {
            Intensity = intensity;
         }

         SpecIntensityTolerance = specIntensityTolerance;
         // A checkIntensity value of exactly 0 turns the intensity check off. Any other value
         // keeps it on.
         SkipIntensity = checkIntensity == 0.0;

         if (this._passedExcitation && this._passedIntensity) {
            this._passed = true;
         }
         else {
            this._passed = false;
         } 
      }

      public StandardRaman() {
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

      #region Calibration data

      /// <summary>
      /// Name of substance or ability that is used to identify this standard raman in given optical results.
      /// </summary>
      public string Name {
         get { return _name; }
         set {
            _name = ToolValidation.ValidateString(value, nameof(Name));
         }
      }

      /// <summary>
      /// Nominal shift value on the wavenumber domain axis.
      /// </summary>
      public double Wavenumber {
         get { return _wavenumber; }
         set {
            _wavenumber = ToolValidation.ValidateDoubleNonZero(value, nameof(Wavenumber));
         }
      }

      /// <summary>
      /// Position where this standard raman was located in given optical results.
      /// </summary>
      public double Position {
         get { return _position; }
         set {
            _position = ToolValidation.ValidateDoubleNonZero(value, nameof(Position));
         }
      }

      /// <summary>
      /// Maximum deviation of measured excitation on pixel axis to the nominal defined target.
      /// </summary>
      public double SpecTolerance {
         get { return _tolerance; }
         set {
            _tolerance = ToolValidation.ValidateDoubleNonZero(value, nameof(SpecTolerance));
         }
      }

      /// <summary>
      /// Measured intensity near Raman excitation position.
      /// </summary>
      public double Intensity {
         get { return _intensity; }
         set {
            _intensity = ToolValidation.ValidateDoubleNonZero(value, nameof(Intensity));
         }
      }

      /// <summary>
      /// Specified intensity of this standard raman to be verified in given optical results.
      /// </summary>
      public double SpecIntensity {
         get { return _specIntensity; }
         set {
            _specIntensity = ToolValidation.ValidateDoubleNonZero(value, nameof(SpecIntensity));
         }
      }

      /// <summary>
      /// Maximum deviation of measured intensity.
      /// </summary>
      public double SpecIntensityTolerance {
         get { return _specIntensityTolerance; }
         set {
            _specIntensityTolerance = ToolValidation.ValidateDoubleNonZero(value, nameof(SpecIntensityTolerance));
         }
      }

      /// <summary>
      /// True if nominal wavenumber was not directly malleable on the optical diagram. False if nominal wavenumber was directly assignable.
      /// </summary>
      public bool IsInterpolated {
         get { return _interp; }
         set {
            _interp = value;
         }
      }

      /// <summary>
      /// "Skipped" means this standard does not pose any recommended intensity for wavenumber shifts.
      /// Typically because a sensor lacks absolute intensity response calibration.
      /// </summary>
      public bool SkipIntensity {
         get { return _skipped; }
         set {
            _skipped = value;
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
      /// Deviation calculated by deducting measured position of this standard raman on axis of excitation from the nominal defined target. 
      /// A values close to zero proves good dispersion match (alignment).
      /// </summary>
      [XmlIgnore]
      public double Deviation {
         get {
            return Position - Wavenumber;
         }
      }


      /// <summary>
      /// Intensity deviation calculated by deducting measured intensity from the nominal defined target.
      /// </summary>
      [XmlIgnore]
      public double DeviationIntensity {
         get {
            return Intensity - SpecIntensity;
         }
      }

      /// <summary>
      /// Returns "PASSED" if this standard raman is let positively bound by the allowed limits.
      /// Returns "FAILED" if any desired limit is not satisified.
      /// </summary>
      [XmlIgnore]
      public string Result {
         get {
            if (!this._passedExcitation || !this._passedIntensity) {
               return "FAILED";
            }

            return "PASSED";
         }
      }

      [XmlIgnore]
      public int ResultOverall {
         get {
            if (!this._passedExcitation || !this._passedIntensity) {
               return (int)TypeTestResult.Fail;
            }

            return (int)TypeTestResult.Pass;
         }
      }

      [XmlIgnore]
      public int ResultExcitation {
         get {
            if (!this._passedExcitation) {
               return (int)TypeTestResult.Fail;
            }

            return (int)TypeTestResult.Pass;
         }
      }

      [XmlIgnore]
      public int ResultIntensity {
         get {
            if (!this._passedIntensity) {
               return (int)TypeTestResult.Fail;
            }

            return (int)TypeTestResult.Pass;
         }
      }
      #endregion Method Results


      #endregion Public Properties



      #region Public Methods

      public override string ToString() {
         return string.Format("{0} cm-1 - {1}", this.Wavenumber, this.Passed ? "PASSED" : "FAILED");
      }

      /// <summary>
      /// Creates a deep copy collection of the standards in given enumerable collection.
      /// </summary>
      /// <param name="source">Enumerable collection that is iterated through for each element to be deeply copied including all descendant objects with all their values.</param>      
      /// <returns>A completely new and distinct collection object that has exactly the same values while it is untouched (not out of valid states).</returns>
      public static IEnumerable<StandardRaman> CloneCollection(IEnumerable<StandardRaman> source) {
         foreach (StandardRaman standard in source) {
            yield return standard.Clone() as StandardRaman;
         }
      }
      #endregion Public Methods





      public object Clone() {
         // The skip flag is carried through the constructor as 0 for skipped and -1 otherwise, so
         // the clone's flag matches. Passed is recalculated.
         StandardRaman clone = new StandardRaman(this._wavenumber, this._position, this._tolerance, this._interp, this._specIntensity, this._intensity, this._specIntensityTolerance, this._skipped ? 0 : -1){
            _formatVersion = this._formatVersion,
            _name          = this._name == null ? null : string.Copy(this._name) 
         };

         return clone;
      }

     

      public bool Equals(StandardRaman other) {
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


         result &= _wavenumber   == other._wavenumber;
         result &= _position     == other._position;
         result &= _tolerance    == other._tolerance;
         result &= _interp       == other._interp;
         result &= _intensity    == other._intensity;
         result &= _specIntensity == other._specIntensity;
         result &= _specIntensityTolerance == other._specIntensityTolerance;
         result &= _skipped      == other._skipped;
         result &= _passed       == other._passed;
         
         if (_name == null) {
            result &= other._name == null;
         }
         else {
            result &= _name.Equals(other._name);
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
