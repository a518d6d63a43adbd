using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.SpectraData.Spectrometer
{
    /// <summary>
    /// A Raman spectrometer calibration-reference structure.
    /// </summary>
    public class Raman : IDisposable,
        // Validation and comparision
        IValidatableObject,
        ICloneable,
        IEquatable<Raman>,
        // Interface for storage/exchange
        Exchange.ITexturalRepresentation,
        Exchange.IBinaryRepresentation,
        Exchange.IMeasurementConditions
    {
        #region Default factors
        /// <summary>
        /// Default laser power of Kit reference.
        /// </summary>
        public const int DefaultPowerRamanKit = 100;
        #endregion

        #region Fields
        /// <summary>
        /// The uniqe identification number of this reference/calibration.
        /// </summary>
        private Guid _guid;

        /// <summary>
        /// The backup of replaced GUID identification number of this Calibration object. 
        /// </summary>
        private Guid _guidLatest;

        /// <summary>
        /// The GUID to identify a series of calibrations/references.
        /// </summary>
        private string _guidProject;

        // Metadata

        /// <summary>
        /// The timestamp of the execution or the creation date of the reference.
        /// </summary>
        private DateTime _timestamp;

        /// <summary>
        /// The name of the operator
        /// </summary>
        private string _operator;

        /// <summary>
        /// The name of the software in which the reference was executed.
        /// </summary>
        private string _software;

        /// <summary>
        /// Flag if the dataset contains the amplitude correction factors.
        /// </summary>
        private bool _isAmplitudeCorrection;

        // Device Identification Data

        /// <summary>
        /// Sets or gets the name of the spectrometer.
        /// </summary>
        /// <remarks>For example, Spectrogramm, Raman</remarks>
        private string _name;

        /// <summary>
        /// Name of the spectrograph.
        /// </summary>
        /// <example>Cobra, Channel, Prism</example>
        private string _spectrometer;

        /// <summary>
        /// Sets or gets the name of the used substance respository.
        /// </summary>
        /// <example>TOC_<spectrometer>_<camera></example>
        private string _substanceRepository;


        /// <summary>
        /// Serial number of the device.
        /// </summary>
        private string _cameraSerialNumber;

        /// <summary>
        /// Identification of the laser driver.
        /// </summary>
        private string _laserDriverID;

        /// <summary>
        /// Identification string of the calibration data.
        /// </summary>
        private string _calibrationData;

        /// <summary>
        /// Flag to indicate a virtual spectrometer (raman)
        /// </summary>
        /// <value><c>true</c> if spectrograph is virtual; otherwise, <c>false</c>.</value>
        private bool _virtualizationMode = false;

        /// <summary>
        /// Flag to indicate a raman kit-bases 
        /// </summary>
        /// <value><c>true</c> if spectrograph is raman kit; otherwise, <c>false</c>.</value>
        private bool _ramanKitMode = false;


        /// <summary>
        /// List of used standard lines for lamp recognition.
        /// </summary>
        private List<Calibration.StandardLamp> _peaksStandardLamp;

        /// <summary>
        /// List of used standard lines for laser recognition.
        /// </summary>
        private List<Calibration.StandardRaman> _peaksStandardRaman;

        /// <summary>
        /// The reconstruction engine
        /// </summary>
        private Calibration.CodedAperture _codedAperture;


        /// <summary>
        /// Camera of the device. Its setter rejects values through ToolValidation.ValidateCamera,
        /// so assigning it goes through validation rather than a plain store.
        /// </summary>
        private Camera _camera;

        /// <summary>
        /// Excitation setup of the laser(s). Its current-control values decide the RamanType used
        /// to build every derived name.
        /// </summary>
        private Calibration.Excitation _excitation;

        /// <summary>
        /// Laser driver record. GenerateRamanDataset creates it carrying only the laser driver
        /// serial number.
        /// </summary>
        private LaserDriver _laserDriver;

        /// <summary>
        /// Factory metadata of the laser. GenerateRamanDataset creates it empty.
        /// </summary>
        private LaserFactorySet _laserFactory;

        /// <summary>
        /// The reference of the reference/calibration instance.
        /// </summary>
        private Analysis.Reference _reference;

        #endregion

        #region Attributes
        /// <summary>
        /// This has to be changed at any format change to keep downwards compatibility (to prepare an automatic conversion before loading).
        /// </summary>
        private string _formatVersion = "TRS1";

        /// <summary>
        /// Sets or gets the format revision of this calibration.
        /// </summary>
        public string FormatVersion
        {
            get
            {
                return _formatVersion;
            }
            set
            {
                _formatVersion = value;
            }
        }

        /// <summary>
        /// Sets or gets the GUID (unique ID) of this calibration/reference.
        /// </summary>
        public Guid GUID
        {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>
        /// Sets or gets the latest GUID (unique ID) of this calibration/reference.
        /// </summary>
        public Guid LatestGUID
        {
            get { return _guidLatest; }
            set { _guidLatest = value; }
        }


        /// <summary>
        /// Gets a value indicating whether this instance is an adjustment.
        /// </summary>
        /// <value><c>true</c> if this instance is adjustment; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool IsAdjustment
        {
            // True when the latest GUID equals the current one. A freshly generated dataset sets
            // only GUID, so LatestGUID stays Guid.Empty and this is false until LatestGUID is
            // assigned.
            get { return LatestGUID.Equals(GUID); }
        }


        /// <summary>
        /// Sets or gets the project ID to identify a series of calibrations.
        /// </summary>
        public string ProjectGUID
        {
            get { return _guidProject; }
            set { _guidProject = value; }
        }


        // Metadata

        /// <summary>
        /// Sets or gets the timestamp of this calibration/reference.
        /// </summary>
        public DateTime Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        /// <summary>
        /// Sets or gets the operator.
        /// </summary>
        public string Operator
        {
            get { return _operator; }
            set { _operator = value; }
        }


        /// <summary>
        /// Create string with the following structure <program> <version>.
        /// </summary>
        public string Software
        {
            get { return _software; }
            set { _software = value; }
        }


        /// <summary>
        /// If true then this object contains the amplitude correction factors, and the reference spectra for the spectrograph have been divided by these factors.
        /// </summary>
        public bool IsAmplitudeCorrection
        {
            get { return _isAmplitudeCorrection; }
            set { _isAmplitudeCorrection = value; }
        }

        /// <summary>
        /// Sets or gets the device identification data.
        /// </summary>
        /// <value>
        /// Sets or gets the name of the spectrometer.
        /// </value>
        /// <remarks>For example, 782-TOC_68-sn2006420512</remarks>
        public string Name
        {
            get { return _name; }
            // Setters routed through ToolValidation may reject the value. CloneRaman writes the
            // backing fields directly so that a clone does not pass through these checks.
            set { _name = ToolValidation.ValidateString(value, "Name"); }
        }

        /// <summary>
        /// Sets or gets the name of the used substance respository.
        /// </summary>
        /// <example>TOC_<spectrometer>_<camera></example>
        public string SubstanceRepository
        {
            get { return _substanceRepository; }
            set { _substanceRepository = ToolValidation.ValidateString(value, "SubstanceRepository"); }
        }

        /// <summary>
        /// Sets or gets the name of the spectrograph.
        /// </summary>
        /// <value>
        /// Name of the spectrograph. For example,  WhiteLight, Prism, IR
        /// </value>
        public string SpectrographName
        {
            get { return _spectrometer; }
            set { _spectrometer = ToolValidation.ValidateString(value, "SpectrographName"); }
        }


        /// <summary>
        /// Serial number of the camera.
        /// </summary>
        public string CameraSerialNumber
        {
            get { return _cameraSerialNumber; }
            set { _cameraSerialNumber = ToolValidation.ValidateString(value, "CameraSerialNumber"); }
        }

        /// <summary>
        /// Serial number of the laser driver.
        /// </summary>
        public string LaserDriverID
        {
            get { return _laserDriverID; }
            set { _laserDriverID = ToolValidation.ValidateString(value, "LaserDriverID"); }
        }


        /// <summary>
        /// Identification string to assign purpose among main dataset.
        /// </summary>
        public string CalibrationData
        {
            get { return _calibrationData; }
            set { _calibrationData = ToolValidation.ValidateString(value, "CalibrationData"); }
        }

        /// <summary>
        /// Flag to indicate a virtual spectrometer.
        /// </summary>
        public bool VirtualizationMode
        {
            get { return _virtualizationMode; }
            set { _virtualizationMode = value; }
        }

        /// <summary>
        /// Flag to indicate a raman kit.
        /// </summary>
        public bool RamanKitMode
        {
            get { return _ramanKitMode; }
            set { _ramanKitMode = value; }
        }


        /// <summary>
        /// Set or get the camera.
        /// </summary>
        public Camera Camera
        {
            get { return _camera; }
            set { _camera = ToolValidation.ValidateCamera(value, "Camera"); }
        }

        /// <summary>
        /// Set or get the excitation source.
        /// </summary>
        public Calibration.Excitation ExcitationSource
        {
            get { return _excitation; }
            set { _excitation = ToolValidation.ValidateExcitation(value, "ExcitationSource"); }
        }

        /// <summary>
        /// Set or get the laser driver.
        /// </summary>
        public LaserDriver LaserDriver
        {
            get { return _laserDriver; }
            set { _laserDriver = ToolValidation.ValidateLaserDriver(value, "LaserDriver"); }
        }

        /// <summary>
        /// Set or get the factory meta data of the laser.
        /// </summary>
        public LaserFactorySet LaserFactory
        {
            get { return _laserFactory; }
            set { _laserFactory = ToolValidation.ValidateLaserFactory(value, "LaserFactory"); }
        }


        /// <summary>
        /// Set or get list of used standard lines for lamp recognition.
        /// </summary>
        public List<Calibration.StandardLamp> PeaksStandardLamp
        {
            get { return _peaksStandardLamp; }
            // The list itself must not be null and must not hold null entries, otherwise
            // InvalidOperationException is thrown. An empty list is accepted.
            set { _peaksStandardLamp = ValidateStandardLampList(value, "PeaksStandardLamp"); }
        }

        /// <summary>
        /// Set or get list of used standard lines for laser recognition.
        /// </summary>
        public List<Calibration.StandardRaman> PeaksStandardRaman
        {
            get { return _peaksStandardRaman; }
            // Same rule as PeaksStandardLamp: the list must not be null and must not hold null
            // entries. An empty list is accepted.
            set { _peaksStandardRaman = ValidateStandardRamanList(value, "PeaksStandardRaman"); }
        }

        /// <summary>
        /// Set or get the reconstruction engine.
        /// </summary>
        public Calibration.CodedAperture ReconstructionEngine
        {
            get { return _codedAperture; }
            set { _codedAperture = ToolValidation.ValidateCodedAperture(value, "ReconstructionEngine"); }
        }

        /// <summary>
        /// Set or get the spectra reference of this calibration/reference.
        /// </summary>
        public Analysis.Reference SpectraReference
        {
            get { return _reference; }
            set { _reference = ToolValidation.ValidateReference(value, "SpectraReference"); }
        }

        #endregion
        #region State

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public Raman()
        {
        }

        #endregion
        #region Interface ToString

        /// <summary>
        /// <see cref="Object.ToString"/>
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            // The "G" format follows the current culture, so this text differs between machines
            // and should not be parsed back.
            return Timestamp.ToString("G") + " - " + (CalibrationStatus() ? "PASSED" : "FAILED");
        }


        /// <summary>
        /// Status of the calibration for string output.
        /// </summary>
        public string StatusString()
        {
            return Timestamp.ToString("f") + " - Result: " + (CalibrationStatus() ? "PASSED" : "FAILED");
        }


        /// <summary>
        /// Status of the calibration/dispersion.
        /// </summary>
        public bool CalibrationStatus()
        {
            // Both parts must pass. In kit mode the dispersion part is skipped and always reports
            // true.
            return CalibrationStatus_ExcitationWavelength() && CalibrationStatus_Dispersion();
        }

        /// <summary>
        /// Status of the laser calibration/dispersion.
        /// </summary>
        public bool CalibrationStatus_ExcitationWavelength()
        {
            // A missing or empty list counts as failed, not as passed, so a fresh dataset reports
            // FAILED until peaks are added.
            if (PeaksStandardRaman == null)
                return false;

            if (PeaksStandardRaman.Count <= 0)
                return false;

            // Every standard line must pass. One failing peak fails the whole excitation check.
            return PeaksStandardRaman.All(x => x.Passed);
        }

        /// <summary>
        /// Status of the lamp calibration.
        /// </summary>
        public bool CalibrationStatus_Dispersion()
        {
            // A kit has no lamp dispersion step, so the lamp list is ignored entirely in this
            // mode, even when it is null.
            if (RamanKitMode)
                return true;

            if (PeaksStandardLamp == null)
                return false;

            if (PeaksStandardLamp.Count <= 0)
                return false;

            // Every lamp line must pass. An empty list was already rejected above, so All cannot
            // pass vacuously.
            return PeaksStandardLamp.All(x => x.Passed);
        }


        /// <summary>
        /// Return the amplitude correction curvature in relative values.
        /// </summary>
        /// <param name="curvature">The relative correction curvature.</param>
        public bool TryGetAmplitudeCorrectionFactor(out double[] curvature)
        {
            if (SpectraReference != null && SpectraReference.Wavelengths != null && SpectraReference.AmplitudeCorrection != null)
            {
                // The correction is only usable when it has one factor per wavelength. A length
                // mismatch is reported as failure instead of returning a misaligned curve.
                if (SpectraReference.Wavelengths.Length != SpectraReference.AmplitudeCorrection.Length)
                {
                    curvature = null;
                    return false;
                }
                else
                {
                    // A copy is handed out so that the caller cannot alter the stored correction
                    // through the returned array.
                    curvature = SpectraReference.AmplitudeCorrection.Clone() as double[];
                    return true;
                }
            }
            else
            {
                curvature = null;
                return false;
            }
        }


        /// <summary>
        /// Create a fully-initialized instane of raman calibration dataset.
        /// </summary>
        /// <param name="cameraID">The serial number of the camera.</param>
        /// <param name="laserDriverID">The serial number of the laser driver.</param>
        /// <param name="excitation">The used excitation for the calibration.</param>
        /// <param name="isRamanKit">Set the calibration mode for a shared (ship) or measurement chain calibration.</param>
        /// <returns>The calibration dataset instance of raman spectrometer or raman kit.</returns>
        /// <exception cref="Exchange.SpectrometerException">Thrown if some inputs are invalid.</exception>
        public static Raman GenerateRamanDataset(string cameraID, string laserDriverID, Calibration.Excitation excitation, bool isRamanKit = false)
        {
            // Checks each argument separately so the message names every missing argument, not
            // only the first one found.
            if (string.IsNullOrEmpty(cameraID) || string.IsNullOrEmpty(laserDriverID) || excitation == null)
                throw new Exchange.SpectrometerException("Empty parameters provided to create dataset of Raman", new ArgumentNullException("Empty or Null parameters: " + (string.IsNullOrEmpty(cameraID) ? Environment.NewLine + "cameraID" : string.Empty) + (string.IsNullOrEmpty(laserDriverID) ? Environment.NewLine + "laserDriverID" : string.Empty) + (excitation == null ? Environment.NewLine + "excitation" : string.Empty)));

            // Validate the inputs
            string str;
            List<System.ComponentModel.DataAnnotations.ValidationResult> valres;
            // The non-short-circuit | runs both validators, so both str and valres are always
            // assigned before the message is built.
            if (!ToolValidation.ValidateSerialization(excitation, typeof(Calibration.Excitation), out str) | !ToolValidation.ValidateObjectDetails(excitation, out valres))
                throw new Exchange.SpectrometerException("Invalid parameter provided to create dataset of Raman",
                    new ArgumentException("Excitation dataset is not valid: " + Environment.NewLine + (string.IsNullOrEmpty(str) ? string.Empty : str + Environment.NewLine) +
                    string.Join(Environment.NewLine, valres.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)))));

            // Create output artefacts
            RamanType ramanType = RamanType_FromExcitationSource(excitation);
            // For a camera "X" this gives "RSB1-X". It becomes the name, the camera serial and the
            // calibration id no matter which laser type is set.
            string name = CodedApertureName_FromCameraSN(cameraID);
            // For a single laser with camera "X" this gives "RASP1-X-spectrometer".
            string spectrographName = SpectrographName_FromCameraSN_Excitation(cameraID, excitation);
            // For a single laser with camera "X" this gives "RASP1-M00X".
            string spectrometerName = RamanSpectrometerName_FromCameraSN_Excitation(cameraID, excitation);
            // For a single laser with camera "X" this gives "RASP1-X-databases".
            string repositoryName = RepositoryName_FromCameraSN_Excitation(cameraID, excitation);

            // Every collection and sub-object is set non-null here, because the list setters throw
            // on null and the validation below checks the whole object.
            Raman calibrationReference = new Raman()
            {
                GUID = Guid.NewGuid(),
                Timestamp = DateTime.Now,
                Name = isRamanKit ? name : spectrometerName,
                SpectrographName = spectrographName,
                SubstanceRepository = repositoryName,
                CameraSerialNumber = name,
                LaserDriverID = laserDriverID,
                CalibrationData = name,
                PeaksStandardLamp = new List<Calibration.StandardLamp>(),
                PeaksStandardRaman = new List<Calibration.StandardRaman>(),
                ReconstructionEngine = new Calibration.CodedAperture(),
                RamanKitMode = isRamanKit,
                Camera = new Camera() { SerialNumber = name },
                ExcitationSource = excitation,
                LaserDriver = new LaserDriver() { SerialNumber = laserDriverID },
                LaserFactory = new LaserFactorySet(),
                SpectraReference = new Analysis.Reference()
            };

            // Validate the dataset of calibration
            string retval;
            List<System.ComponentModel.DataAnnotations.ValidationResult> results;
            // The finished object is validated again, this time as a whole. The | operator again
            // makes sure both outputs are filled before they are used.
            if (!ToolValidation.ValidateSerialization(calibrationReference, typeof(Raman), out retval) | !ToolValidation.ValidateObjectDetails(calibrationReference, out results))
                throw new Exchange.SpectrometerException("Cannot create dataset of Raman",
                    new System.ComponentModel.DataAnnotations.ValidationException((string.IsNullOrEmpty(retval) ? string.Empty : retval + Environment.NewLine) + string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)))));

            return calibrationReference;
        }


        /// <summary>
        /// Create a reduced instance of raman calibration dataset.
        /// </summary>
        /// <returns>The calibration dataset instance of raman spectrometer or raman kit.</returns>
        /// <exception cref="Exchange.SpectrometerException">Thrown if some inputs are invalid.</exception>
        public Raman ReduceRamanDataset()
        {
            // Validate the inputs
            string str;
            List<System.ComponentModel.DataAnnotations.ValidationResult> valres;
            // The source must be valid before it is reduced, because an invalid source makes Clone
            // below return null.
            if (!ToolValidation.ValidateSerialization(this, typeof(Raman), out str) | !ToolValidation.ValidateObjectDetails(this, out valres))
                throw new Exchange.SpectrometerException("Invalid parameter provided to create dataset of Raman",
                    new ArgumentException("Raman input dataset is not valid: " + Environment.NewLine + (string.IsNullOrEmpty(str) ? string.Empty : str + Environment.NewLine) +
                    string.Join(Environment.NewLine, valres.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)))));

            // The validation above does not cover a missing SpectraReference, so it is checked
            // explicitly here before it is dereferenced.
            if (SpectraReference == null)
                throw new Exchange.SpectrometerException("Empty parameters provided to create Calibration Reference dataset of Reference",
                    new ArgumentNullException("Null parameter: SpectraReference"));

            // Create output artefacts
            Raman calibrationReference = (Raman)Clone();
            // The full reference copied by Clone is replaced with a minimal one, so the reduced
            // dataset no longer carries the amplitude correction. The flag below is cleared to
            // match.
            calibrationReference.SpectraReference = this.SpectraReference.CloneMinimalReference();
            calibrationReference.IsAmplitudeCorrection = false;

            // Validate the dataset of calibration
            string retval;
            List<System.ComponentModel.DataAnnotations.ValidationResult> results;
            if (!ToolValidation.ValidateSerialization(calibrationReference, typeof(Raman), out retval) | !ToolValidation.ValidateObjectDetails(calibrationReference, out results))
                throw new Exchange.SpectrometerException("Cannot create dataset of Raman",
                    new System.ComponentModel.DataAnnotations.ValidationException((string.IsNullOrEmpty(retval) ? string.Empty : retval + Environment.NewLine) + string.Join(Environment.NewLine, results.Select(x => x.ErrorMessage + string.Join(", ", x.MemberNames)))));

            return calibrationReference;
        }
        #endregion

        #region Interface ICloneable
        /// <summary>
        /// Create a deep copy of the given calibration.
        /// </summary>
        /// <param name="input">The instance to copy.</param>
        /// <returns>A <see cref="System.Object"/> that is a deep copy instance.</returns>
        public static Raman CloneRaman(Raman input)
        {
            string prevalidate;
            // Returns null, and never throws, when the input is null or fails
            // CheckValidatableDataset. Callers must handle a null result.
            if (input != null && ToolValidation.CheckValidatableDataset(input, typeof(Raman), out prevalidate))
            {
                // Fields are assigned directly so the validating setters are bypassed. Lists and
                // sub-objects are cloned, while strings and value types are copied as they are.
                Raman calibration = new Raman()
                {
                    _formatVersion = input._formatVersion,
                    _guid = input._guid,
                    _guidLatest = input._guidLatest,
                    _guidProject = input._guidProject,
                    _timestamp = input._timestamp,
                    _operator = input._operator,
                    _software = input._software,
                    _isAmplitudeCorrection = input._isAmplitudeCorrection,
                    _name = input._name,
                    _substanceRepository = input._substanceRepository,
                    _spectrometer = input._spectrometer,
                    _cameraSerialNumber = input._cameraSerialNumber,
                    _laserDriverID = input._laserDriverID,
                    _calibrationData = input._calibrationData,
                    _virtualizationMode = input._virtualizationMode,
                    _ramanKitMode = input._ramanKitMode,
                    _peaksStandardLamp = (input._peaksStandardLamp != null) ? Calibration.StandardLamp.CloneCollection(input._peaksStandardLamp).ToList() : null,
                    _peaksStandardRaman = (input._peaksStandardRaman != null) ? Calibration.StandardRaman.CloneCollection(input._peaksStandardRaman).ToList() : null,
                    _codedAperture = (input._codedAperture != null) ? input._codedAperture.Clone() as Calibration.CodedAperture : null,
                    _camera = (input._camera != null) ? input._camera.Clone() as Camera : null,
                    _excitation = (input._excitation != null) ? input._excitation.Clone() as Calibration.Excitation : null,
                    _laserDriver = (input._laserDriver != null) ? input._laserDriver.Clone() as LaserDriver : null,
                    _laserFactory = (input._laserFactory != null) ? input._laserFactory.Clone() as LaserFactorySet : null,
                    _reference = (input._reference != null) ? input._reference.Clone() as Analysis.Reference : null,
                };

                return calibration;
            }

            return null;
        }

        /// <summary>
        /// <see cref="ICloneable.Clone"/>
        /// </summary>
        public object Clone()
        {
            // Can return null for an invalid instance. ReduceRamanDataset relies on validating the
            // object before calling this.
            return CloneRaman(this);
        }
        #endregion

        #region Interface IEquatable

        /// <summary>
        /// <see cref="Object.Equals(object)"/>
        /// </summary>
        /// <param name="other">The other instance to compare with.</param>
        /// <returns>A <see cref="System.Boolean"/> that is <c>true</c> if equal otherwise <c>false</c>.</returns>
        public bool Equals(Raman other)
        {
            // Only Equals(Raman) is defined here. Object.Equals and GetHashCode are not
            // overridden, so hashed collections still compare by reference.
            if (other == null)
                return false;

            bool isEqual = true;

            // Strings
            if (_formatVersion == null)
                isEqual &= other._formatVersion == null;
            else
                isEqual &= _formatVersion.Equals(other._formatVersion);

            isEqual &= _guid.Equals(other._guid);
            isEqual &= _guidLatest.Equals(other._guidLatest);
            // DateTime.Equals compares ticks only, so two timestamps with the same ticks but a
            // different Kind still count as equal.
            isEqual &= _timestamp.Equals(other._timestamp);

            isEqual &= _isAmplitudeCorrection == other._isAmplitudeCorrection;

            if (_guidProject == null)
                isEqual &= other._guidProject == null;
            else
                isEqual &= _guidProject.Equals(other._guidProject);

            if (_operator == null)
                isEqual &= other._operator == null;
            else
                isEqual &= _operator.Equals(other._operator);

            if (_software == null)
                isEqual &= other._software == null;
            else
                isEqual &= _software.Equals(other._software);

            if (_name == null)
                isEqual &= other._name == null;
            else
                isEqual &= _name.Equals(other._name);

            if (_substanceRepository == null)
                isEqual &= other._substanceRepository == null;
            else
                isEqual &= _substanceRepository.Equals(other._substanceRepository);

            if (_spectrometer == null)
                isEqual &= other._spectrometer == null;
            else
                isEqual &= _spectrometer.Equals(other._spectrometer);

            if (_cameraSerialNumber == null)
                isEqual &= other._cameraSerialNumber == null;
            else
                isEqual &= _cameraSerialNumber.Equals(other._cameraSerialNumber);

            if (_laserDriverID == null)
                isEqual &= other._laserDriverID == null;
            else
                isEqual &= _laserDriverID.Equals(other._laserDriverID);

            if (_calibrationData == null)
                isEqual &= other._calibrationData == null;
            else
                isEqual &= _calibrationData.Equals(other._calibrationData);


            isEqual &= this.VirtualizationMode == other.VirtualizationMode;
            isEqual &= this.RamanKitMode == other.RamanKitMode;


            // Collection
            if (_peaksStandardLamp == null)
                isEqual &= other._peaksStandardLamp == null;
            else
                isEqual &= other._peaksStandardLamp != null && _peaksStandardLamp.SequenceEqual(other._peaksStandardLamp);

            if (_peaksStandardRaman == null)
                isEqual &= other._peaksStandardRaman == null;
            else
                isEqual &= other._peaksStandardRaman != null && _peaksStandardRaman.SequenceEqual(other._peaksStandardRaman);


            // Class
            if (_codedAperture == null)
                isEqual &= other._codedAperture == null;
            else
                isEqual &= _codedAperture.Equals(other._codedAperture);

            if (_camera == null)
                isEqual &= other._camera == null;
            else
                isEqual &= _camera.Equals(other._camera);

            if (_excitation == null)
                isEqual &= other._excitation == null;
            else
                isEqual &= _excitation.Equals(other._excitation);

            if (_laserDriver == null)
                isEqual &= other._laserDriver == null;
            else
                isEqual &= _laserDriver.Equals(other._laserDriver);

            if (_laserFactory == null)
                isEqual &= other._laserFactory == null;
            else
                isEqual &= _laserFactory.Equals(other._laserFactory);

            if (_reference == null)
                isEqual &= other._reference == null;
            else
                isEqual &= _reference.Equals(other._reference);


            return isEqual;
        }
        #endregion

        #region Helper
        private static List<Calibration.StandardRaman> ValidateStandardRamanList(List<Calibration.StandardRaman> records, string propertyName)
        {
            // Rejects both a null list and a list holding a null entry. An empty list passes.
            if (records != null && !records.Any(x => x == null))
                return records;

            throw new InvalidOperationException("Could not set " + propertyName + " - the list is null or contains null elements");
        }

        private static List<Calibration.StandardLamp> ValidateStandardLampList(List<Calibration.StandardLamp> records, string propertyName)
        {
            if (records != null && !records.Any(x => x == null))
                return records;

            throw new InvalidOperationException("Could not set " + propertyName + " - the list is null or contains null elements");
        }

        #endregion

        #region Interface IValidatableObject
        /// <summary>
        /// <see cref="ValidationAttribute"/>.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Collect the validation results and create an array of results from it
            List<ValidationResult> results = new List<ValidationResult>();

            // Check all nested data objects validatable (ExcitationType)
            List<ValidationResult> retExcitation;
            // Only ExcitationSource is checked as a nested object. Results are added only when
            // that nested check fails, headed by one summary entry that carries the count.
            if (!ToolValidation.ValidateObjectDetails(this.ExcitationSource, out retExcitation))
            {
                results.Add(new ValidationResult(string.Format("Added results of nested check of object {0} in amount of {1}", "ExcitationSource", retExcitation.Count),
                    new[] { "ExcitationSource" }));
                results.AddRange(retExcitation);
            }

            return results;
        }
        #endregion

        #region Interface ITexturalRepresentation
        /// <summary>
        /// Returns a string builder which represents the full dataset.
        /// </summary>
        /// <param name="withHeader">True if headers should be added otherwise false.</param>
        /// <param name="columns">The number of columns added to the textual data string.</param>
        public System.Text.StringBuilder GetTextualRepresentation_CSV(bool withHeader, ref uint columns)
        {
            // Without a spectra reference there is nothing to export, so null is returned and
            // columns is left unchanged.
            if (this.SpectraReference == null)
                return null;

            return this.SpectraReference.GetTextualRepresentation_CSV(withHeader, ref columns);
        }
        #endregion

        #region Interface IBinaryRepresentation

        public double[] GetXScaleArray(Binary.TypeReconstructionScale xScale)
        {
            throw new NotImplementedException("Reconstruction scales are not supported for Raman calibration dataset");
        }

        public double[] GetYScaleArray(Binary.TypeReconstructionLevel yScale)
        {
            throw new NotImplementedException("Reconstruction levels are not supported for Raman calibration dataset");
        }

        /// <summary>
        /// Methods returns the particular axis array of the instance.
        /// </summary>
        /// <param name="scale">The data content type to retrieve the scale</param>
        /// <returns>The array of double values</returns>
        public double[] GetXScaleArray(Binary.ContentTypeCalibration scale)
        {
            // Returns null when there is no spectra reference.
            return this.SpectraReference?.GetXScaleArray(scale);
        }


        /// <summary>
        /// Methods returns the particular axis array of the instance.
        /// </summary>
        /// <param name="scale">The data content type to retrieve the scale</param>
        /// <returns>The array of double values</returns>
        public double[] GetYScaleArray(Binary.ContentTypeCalibration scale)
        {
            return this.SpectraReference?.GetYScaleArray(scale);
        }

        /// <summary>
        /// Returns a two dimensional array which represents 1st axis as a channel and other axis is the content 
        /// </summary>
        /// <returns>A <see cref="System.Double[][]"/> that is an array representation of this instance.</returns>
        public double[][] GetBinaryRepresentation_Array()
        {
            return this.SpectraReference?.GetBinaryRepresentation_Array();
        }


        /// <summary>
        /// Returns the binary representation of the content.
        /// </summary>
        /// <param name="withHeader">True if headers should be added otherwise false.</param>
        /// <param name="columns">The number of columns added to the textual data string.</param>
        /// <returns>The binary data of the spectra reference.</returns>
        public byte[] GetBinaryRepresentation_SPF2(bool withHeader, ref uint columns)
        {
            return this.SpectraReference?.GetBinaryRepresentation_SPF2(withHeader, ref columns);
        }
        #endregion

        #region Interface IDisposable
        #region Fields for IDisposable

        /// <summary>
        /// Flag to detect redundant calls
        /// </summary>
        private bool _disposedValue = false;

        #endregion
        #region Interface IDisposable

        /// <summary>
        /// To be overridden do dispose this instance.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Only the spectra reference is disposed. No other member is released here, and
                // later calls do nothing once the flag is set.
                _reference?.Dispose();

                _disposedValue = true;
            }
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // There is no finalizer in this class; the call keeps the pattern intact for
            // subclasses.
            GC.SuppressFinalize(this);
        }

        #endregion
        #endregion
        #region Static Helpers

        /// <summary>
        /// Resolve the type of raman spectrometer from excitation configuration.
        /// </summary>
        public static readonly Func<Calibration.Excitation, RamanType> RamanType_FromExcitationSource = (excitation) =>
        {
            // A null excitation or a primary current of zero or less means no laser, which gives
            // RSB1. A positive secondary current gives the dual-laser type, otherwise the
            // single-laser type.
            return (excitation == null || excitation.PrimaryCurrentControl <= 0) ?
               RamanType.RSB1 : // No laser
                excitation.SecondaryCurrentControl > 0 ?
                    RamanType.RASP2 : // Dual Laser
                    RamanType.RASP1;  // One Laser
        };


        /// <summary>
        /// Resolve the type of raman spectrometer from excitation settings.
        /// </summary>
        public static readonly Func<int, int, RamanType> RamanType_FromCurrentControl = (primary, secondary) =>
        {
            // Same rule as above using raw values: primary 50 and secondary 0 give RASP1, and
            // primary 0 gives RSB1 whatever the secondary is.
            return (primary <= 0) ?
                RamanType.RSB1 : // No laser
                secondary > 0 ?
                    RamanType.RASP2 : // Dual Laser
                    RamanType.RASP1;  // One Laser
        };


        /// <summary>
        /// Resolve the type of raman spectrometer from excitation settings.
        /// </summary>
        public static readonly Func<int, RamanType> RamanType_FromLasersAmount = (amount) =>
        {
            // A count of 0 or less gives RSB1, 1 gives RASP1, and 2 or more give RASP2.
            return (amount <= 0) ?
                RamanType.RSB1 : // No laser
                amount > 1 ?
                    RamanType.RASP2 : // Dual Laser
                    RamanType.RASP1;  // One Laser
        };


        /// <summary>
        /// Specification of the raman spectrometer type.
        /// </summary>
        public enum RamanType
        {
            /// <summary>
            /// Kit Raman Spectrometer (white LED)
            /// </summary>
            RSB1 = 0,
            /// <summary>
            /// Single Laser Raman Spectrometer
            /// </summary>
            RASP1 = 1,
            /// <summary>
            /// Dual Laser Raman Spectrometer
            /// </summary>
            RASP2 = 2
        }

        /// <summary>
        /// Resolve the name of aperture mask from camera serial numebr.
        /// </summary>
        public static readonly Func<string, string> CodedApertureName_FromCameraSN = (cameraName) =>
        {
            // The prefix is fixed to RSB1 whatever the laser setup, so "X" gives "RSB1-X". A null
            // camera name gives "RSB1-".
            return string.Join("-", new string[] { (Raman.RamanType.RSB1).ToString(), (cameraName ?? string.Empty) });
        };


        /// <summary>
        /// Resolve the name of raman spectrometer from camera serial number through internal static reference.
        /// </summary>
        public static readonly Func<string, string> RamanSpectrometerSerial_FromCameraSN = (cameraName) =>
        {
            // Prefixes the camera name, so "X" gives "M00X". A null camera name gives "M00".
            return "M00" + (cameraName ?? string.Empty);
        };


        /// <summary>
        /// Resolve the name of raman spectrometer from camera serial numebr.
        /// </summary>
        public static readonly Func<string, int, string> RamanSpectrometerName_FromCameraSN_LasersAmount = (cameraName, amount) =>
        {
            // With 2 lasers and camera "X" this gives "RASP2-M00X".
            return string.Join("-", new string[] { RamanType_FromLasersAmount(amount).ToString(), RamanSpectrometerSerial_FromCameraSN(cameraName) });
        };


        /// <summary>
        /// Resolve the name of raman spectrometer from camera serial numebr.
        /// </summary>
        public static readonly Func<string, Calibration.Excitation, string> RamanSpectrometerName_FromCameraSN_Excitation = (cameraName, excitation) =>
        {
            // The enum is put into the object array and written with ToString, so this matches the
            // string-based overload for the same type.
            return string.Join("-", new object[] { RamanType_FromExcitationSource(excitation), RamanSpectrometerSerial_FromCameraSN(cameraName) });
        };


        /// <summary>
        /// Get raman spectrometer name from raman spectrometer name
        /// </summary>
        public static readonly Func<string, Calibration.Excitation, string> RamanSpectrometerName_Name_Excitation = (spectrometerName, excitation) =>
        {
            return RamanSpectrometerName_Name_RamanType(spectrometerName, RamanType_FromExcitationSource(excitation));
        };


        /// <summary>
        /// Get name of raman spectrometer from name and ID
        /// </summary>
        public static readonly Func<string, RamanType, string> RamanSpectrometerName_Name_RamanType = (spectrometerName, ramanType) =>
        {
            // For RASP1 and the name "Y" this gives "RASP1-Y". The name is not prefixed with "M00"
            // here.
            return string.Join("-", new object[] { ramanType, spectrometerName ?? string.Empty });
        };


        /// <summary>
        /// Resolve the name of spectrograph from camera serial numebr.
        /// </summary>
        public static readonly Func<string, Calibration.Excitation, string> SpectrographName_FromCameraSN_Excitation = (cameraName, excitation) =>
        {
            return SpectrographName_FromCameraSN_RamanType(cameraName, RamanType_FromExcitationSource(excitation));
        };


        /// <summary>
        /// Resolve the name of spectrograph from camera serial number and selected raman type.
        /// </summary>
        public static readonly Func<string, RamanType, string> SpectrographName_FromCameraSN_RamanType = (cameraName, ramanType) =>
        {
            // For RSB1 and camera "X" this gives "RSB1-X-spectrometer".
            return string.Join("-", new object[] { ramanType, cameraName ?? string.Empty, "spectrometer" });
        };


        /// <summary>
        /// Resolve the name of raman spectrometer from camera serial number and laser amount.
        /// </summary>
        public static readonly Func<string, Calibration.Excitation, string> RepositoryName_FromCameraSN_Excitation = (cameraName, excitation) =>
        {
            return RepositoryName_FromCameraSN_RamanType(cameraName, RamanType_FromExcitationSource(excitation));
        };


        /// <summary>
        /// Resolve the name of repository from camera serial number and selected raman type.
        /// </summary>
        public static readonly Func<string, RamanType, string> RepositoryName_FromCameraSN_RamanType = (cameraName, ramanType) =>
        {
            // For RASP2 and camera "X" this gives "RASP2-X-databases".
            return string.Join("-", new object[] { ramanType, cameraName ?? string.Empty, "databases" });
        };
        #endregion
    }
}
