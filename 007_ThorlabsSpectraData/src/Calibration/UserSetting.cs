using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;


namespace Thorlabs.SpectraData.Calibration {
   /// <summary>
   /// Trace that users have applied obtainable and any setting that is published to any dervied class and used globally by the SDK, for example, as hardware client settings. 
   /// </summary>
   public class UserSetting : IValidatableObject {
      #region Field Values

      private string _formatVersion = DeviceCalibrationXMLs.VersionTrs1;
      
      private string _name;
      private string _description;
      
      private string _author;            

      private int   _specialOperatingMode;

      #endregion Field Values



      #region Constructor
      /// <summary>
      /// Use this to get a blank settings object to fill in.
      /// </summary>
      public UserSetting() {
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


      #region Some more
      /// <summary>
      /// Keyword for the name of this trace (and settings application).
      /// </summary>
      public string Name {
         get { return _name; }
         set {
            _name = ToolValidation.ValidateString(value, nameof(Name));
         }
      }

      /// <summary>
      /// Any text the user adds to describe the appication attempt / object of this user data trace.
      /// </summary>
      public string Description {
         get { return _description; }
         set {
            _description = ToolValidation.ValidateString(value, nameof(Description));
         }
      }

      

            

      /// <summary>
      /// Dynamic value that could be a user name or other remote or independent tool identifier.
      /// </summary>
      public string Operator {
         get { return _author; }
         set {
            _author = ToolValidation.ValidateString(value, nameof(Operator));
         }
      }



      /// <summary>
      /// Most recent date and time when the user applied the data to the device in this use case, or when the application took the action.
      /// </summary>
      public DateTime DateTimeRegistered { get; set; } 

      /// <summary>
      /// Last known temperature of the sensor in Celsius when this user setting initialisation attempt was in use.
      /// </summary>
      public double HotPixelsTemperatureThreshold { get; set; }

      /// <summary>
      /// Mode the calibration scaling cycle is in after user applied and this setting has demanded or rendered (as with self-generated hot data).
      /// Hardware-independent sensor functions and compensations that are not to be lost after power down.
      /// </summary>
      public int SpecialOperatingMode {
         get { return _specialOperatingMode; }
         set {
            // Only values defined in TypeOperatingMode are accepted, through the shared enum
            // validation.
            _specialOperatingMode = ToolValidation.ValidateEnum(value, typeof(TypeOperatingMode), nameof(SpecialOperatingMode));
         }
      }

      #endregion



      public Guid LibraryGUID { get; set; }

      public DateTime DateTimeLibrary { get; set; }



      public Guid TemplateGUID { get; set; }

      public DateTime DateTimeTemplate { get; set; }



      public Guid ProjectGUID { get; set; }

      public DateTime DateTimeProject { get; set; }



      public Guid ProjectLibraryGUID { get; set; }

      public DateTime DateTimeProjectLibrary { get; set; }



      public Guid TemplateLibraryGUID { get; set; }

      public DateTime DateTimeTemplateLibrary { get; set; }



      public Guid TemplateSubstanceGUID { get; set; }

      public DateTime DateTimeTemplateSubstance { get; set; }
      #endregion Public Properties





      #region Public Methods

      /// <summary>
      /// Identifies user action that has been taken most recently. Which can be the latest value as well as any version (file load or applied) entity.
      /// </summary>
      /// <returns>Text expressing and enumerating all the dates and times for the most recent version of this instance.</returns>
      public override string ToString() {
         // Unset timestamps stay at MinValue and never win. If all of them are unset, MinValue
         // itself is formatted.
         DateTime max = DateTime.MinValue;


         if (this.DateTimeRegistered > max) {
            max = this.DateTimeRegistered;
         }


         if (this.DateTimeLibrary > max) {
            max = this.DateTimeLibrary;
         }
         
         
         if (this.DateTimeTemplate > max) {
            max = this.DateTimeTemplate;
         }


         if (this.DateTimeProject > max) {
            max = this.DateTimeProject;
         }

         if (this.DateTimeProjectLibrary > max) {
            max = this.DateTimeProjectLibrary;
         }

         if (this.DateTimeTemplateLibrary > max) {
            max = this.DateTimeTemplateLibrary;
         }

         if (this.DateTimeTemplateSubstance > max) {
            max = this.DateTimeTemplateSubstance;
         }


         return max.ToString("f");
      }
      #endregion Public Methods


      IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext) {
         var errorList = new List<ValidationResult>();

         return errorList;
      }
   }
}
