namespace Thorlabs.SpectraData.Management
{
    /// <summary>
    /// Automatically filled item template of the Substance property Annotations
    /// </summary>
    public enum TypeAutoField
    {
        /// <summary>
        /// Application-defined default value
        /// </summary>
        Default = -1,

        /// <summary>
        /// Link to raw measurement dset
        /// </summary>
        LinkedProject = 0,

        /// <summary>
        /// Short overview after DoubleRange/ExactRange processing
        /// </summary>
        IdentificationSuccessful = 1,

        /// <summary>
        /// Timestamp from System.DateTime.Now
        /// </summary>
        CalibrationTimestamp = 2,

        /// <summary>
        /// Contents of Substance.Name
        /// </summary>
        SampleName = 3,

        /// <summary>
        /// Contents of Substance.Description
        /// </summary>
        SampleDescription = 4,

        /// <summary>
        /// Additional metadata
        /// </summary>
        Instrument = 5,

        /// <summary>
        /// Mixture result within double-ranged fingerprint overview
        /// </summary>
        DoubleRange = 6,

        /// <summary>
        /// Mixture result within high resolution fingerprint overview
        /// </summary>
        ExactRange = 7,

        /// <summary>
        /// GUID of Substance previously approved as the library component
        /// </summary>
        IdentificationLibrary = 8,

        /// <summary>
        /// Current state of calibration
        /// </summary>
        CalibrationStatus = 9,

        /// <summary>
        /// Timestamp of software access to the code
        /// </summary>
        ApprovalTimestamp = 10,

        /// <summary>
        /// Username of system access to the code
        /// </summary>
        ApprovalOperator = 11,

        /// <summary>
        /// Absolution path of the recent file (.spcl) or value for Substance.Description
        /// </summary>
        StoragePath = 12,

        /// <summary>
        /// Logo image of the application
        /// </summary>
        LogoImage = 13,

        /// <summary>
        /// Version of the application
        /// </summary>
        VersionApplication = 14,

        /// <summary>
        /// Ambient (day) light level at the measurement
        /// </summary>
        DayLightLevel = 15,

        /// <summary>
        /// State of the identification library
        /// </summary>
        LibraryStatus = 16,

        /// <summary>
        /// Project summary of a measurement (same as LinkedProject)
        /// </summary>
        SpecificOfMeasurement = LinkedProject,

        /// <summary>
        /// User-defined content, not filled automatically (same as Default)
        /// </summary>
        Custom = Default
    }

    /// <summary>
    /// Optional auto-fill of an annotation
    /// </summary>
    public enum TypeAutoFieldOptional
    {
        /// <summary>
        /// Annotation is not filled automatically
        /// </summary>
        NoAuto = ToolValidation.DefaultEmptyEnumPlaceholder
    }

    /// <summary>
    /// Auto-filled annotation fields read by the library
    /// </summary>
    public enum TypeManagedLibraryField
    {
        /// <summary>
        /// Not auto-filled
        /// </summary>
        None = ToolValidation.DefaultEmptyEnumPlaceholder,

        /// <summary>
        /// Name of the sample
        /// </summary>
        Name = TypeAutoField.SampleName
    }

    /// <summary>
    /// Auto-filled annotation fields read by datasets
    /// </summary>
    public static class AnnotationType
    {
        /// <summary>
        /// Name of the sample the dataset is made for
        /// </summary>
        public const int Recipient = (int)TypeAutoField.SampleName;
    }
}
