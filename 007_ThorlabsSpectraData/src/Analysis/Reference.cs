/*
 * Keeps one spectrometer calibration reference: a wavelength axis in nanometres with a neon lamp
 * spectrum, fingerprint and high-frequency Raman standards on their own wavenumber axes, an
 * amplitude-correction curve, and the acquisition settings recorded for each part. The spectral
 * arrays are meant to run index-for-index with Wavelengths, and the validation pass checks those
 * lengths and adds the results of the nested acquisitions. Registration into a series collection
 * and the per-scale axis getters all crop to the same index window, from the first wavelength
 * above StartView_nm to the last below EndView_nm. Both clone paths run the shared dataset
 * validation. A complete copy comes back null on failure, while the minimal copy throws. Export
 * goes to CSV text or to a jagged array, and Dispose drops the array references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Diagnostics.Contracts;
using System.Text;
using System.Threading;
using Thorlabs.SpectraData.Binary;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.SpectraData.Analysis
{
    /// <summary>
    /// Serves as the calibration dataset. Apart from the Guid identifiers, each part may be null,
    /// and most methods treat a null or empty array as an absent part rather than as an error.
    /// </summary>
    public class Reference : IDisposable, IValidatableObject, ICloneable, IEquatable<Reference>, ITexturalRepresentation, IBinaryRepresentation
    {
        #region fields
        /// <summary>
        /// Lower edge of the view window in nm. Cropping starts at the first wavelength strictly
        /// greater than this value, so a sample at exactly 810 is excluded.
        /// </summary>
        public const int StartView_nm = 810;
        /// <summary>
        /// Upper edge of the view window in nm. Cropping ends at the last wavelength strictly less
        /// than this value, so a sample at exactly 920 is excluded.
        /// </summary>
        public const int EndView_nm = 920;

        /// <summary>
        /// Format tag, copied by both clone methods and compared ordinally in Equals. The setter
        /// accepts any string, null included.
        /// </summary>
        string _formatVersion = "TRS1";

        /// <summary>
        /// Wavelength axis in nm and the index reference for every other array. Cropping, CSV row
        /// count and the length checks in Validate are all taken from this array.
        /// </summary>
        double[] _wavelengths = null;
        /// <summary>
        /// Wavenumber axis of the fingerprint standard. Cropping copies the same index range from
        /// this array as from _wavelengths, so it must be at least as long.
        /// </summary>
        double[] _wavenumbersFP = null;
        /// <summary>
        /// Wavenumber axis of the high-frequency standard. It is cropped with the _wavelengths
        /// indices in the same way as the fingerprint axis.
        /// </summary>
        double[] _wavenumbersHF = null;
        /// <summary>
        /// Neon lamp intensities, one per wavelength sample.
        /// </summary>
        double[] _lamp = null;
        /// <summary>
        /// Amplitude-correction values. Validate compares their count with Wavelengths, and only
        /// this array survives CloneMinimalReference besides the wavelengths.
        /// </summary>
        double[] _nist = null;
        /// <summary>
        /// Fingerprint standard intensities, paired index-for-index with _wavenumbersFP.
        /// </summary>
        double[] _standardFP = null;
        /// <summary>
        /// High-frequency standard intensities, paired index-for-index with _wavenumbersHF.
        /// </summary>
        double[] _standardHF = null;

        /// <summary>
        /// Acquisition settings for the lamp spectrum. Validate includes its results, Equals
        /// compares it, and the complete clone copies it through ICloneable.
        /// </summary>
        Acquisition _acquisitionLamp = null;
        Acquisition _acquisitionFP = null;
        Acquisition _acquisitionHF = null;
        /// <summary>
        /// Acquisition for the amplitude correction. It is the only acquisition that
        /// CloneMinimalReference keeps.
        /// </summary>
        Acquisition _acquisitionNIST = null;

        /// <summary>
        /// Set once by Dispose(bool), so that later calls do nothing.
        /// </summary>
        bool _disposedValue = false;
        #endregion

        #region properties
        /// <summary>
        /// Plain read/write access to _formatVersion with no checks.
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

        //neon lamp

        public Guid LampGUID
        {
            get;
            set;
        }

        /// <summary>
        /// The setter stores whatever ToolValidation.ValidateArray returns for the value, tagged
        /// with the property name for its messages.
        /// </summary>
        public double[] Wavelengths
        {
            get
            {
                return _wavelengths;
            }
            set
            {
                _wavelengths = ToolValidation.ValidateArray(value, "Wavelengths");
            }
        }

        /// <summary>
        /// Unlike Wavelengths, this setter stores the value as given. Its length against
        /// Wavelengths is checked only in Validate and in the export methods.
        /// </summary>
        public double[] ReferenceLamp
        {
            get
            {
                return _lamp;
            }
            set
            {
                _lamp = value;
            }
        }

        /// <summary>
        /// The setter stores the result of ToolValidation.ValidateAcquisition, tagged with the
        /// property name.
        /// </summary>
        public Acquisition AcquisitionLamp
        {
            get
            {
                return _acquisitionLamp;
            }
            set
            {
                _acquisitionLamp = ToolValidation.ValidateAcquisition(value, "AcquisitionLamp");
            }
        }

        //polystyrene fingerprint reference

        public Guid FngrPrntGUID
        {
            get;
            set;
        }

        /// <summary>
        /// The setter goes through ToolValidation.ValidateArray. GetXScaleArray and the CSV export
        /// use this array as the fingerprint x axis.
        /// </summary>
        public double[] WavenumbersFngrPrntR
        {
            get
            {
                return _wavenumbersFP;
            }
            set
            {
                _wavenumbersFP = ToolValidation.ValidateArray(value, "WavenumbersFngrPrntR");
            }
        }

        /// <summary>
        /// The setter goes through ToolValidation.ValidateArray. Its length must equal
        /// WavenumbersFngrPrntR for the pair to count as present in the exports.
        /// </summary>
        public double[] RefRamanFngrPrntR
        {
            get
            {
                return _standardFP;
            }
            set
            {
                _standardFP = ToolValidation.ValidateArray(value, "RefRamanFngrPrntR");
            }
        }

        /// <summary>
        /// The setter stores the result of ToolValidation.ValidateAcquisition for the fingerprint
        /// acquisition.
        /// </summary>
        public Acquisition AcquisitionFngrPrntR
        {
            get
            {
                return _acquisitionFP;
            }
            set
            {
                _acquisitionFP = ToolValidation.ValidateAcquisition(value, "AcquisitionFngrPrntR");
            }
        }

        //cyclohexane high frequency reference

        public Guid HighFreqGUID
        {
            get;
            set;
        }

        /// <summary>
        /// The setter stores the value directly, with no ToolValidation call. The pair length is
        /// checked later.
        /// </summary>
        public double[] WavenumbersHighFreqR
        {
            get
            {
                return _wavenumbersHF;
            }
            set
            {
                _wavenumbersHF = value;
            }
        }

        /// <summary>
        /// Stored directly, like WavenumbersHighFreqR. GetBinaryRepresentation_Array uses its null
        /// state to decide how many slots to return.
        /// </summary>
        public double[] RefRamanHighFreqR
        {
            get
            {
                return _standardHF;
            }
            set
            {
                _standardHF = value;
            }
        }

        /// <summary>
        /// The setter stores the result of ToolValidation.ValidateAcquisition for the
        /// high-frequency acquisition.
        /// </summary>
        public Acquisition AcquisitionHighFreqR
        {
            get
            {
                return _acquisitionHF;
            }
            set
            {
                _acquisitionHF = ToolValidation.ValidateAcquisition(value, "AcquisitionHighFreqR");
            }
        }

        //nist tungsten lamp

        public Guid AmplitudeGUID
        {
            get;
            set;
        }

        /// <summary>
        /// The setter goes through ToolValidation.ValidateArray. CloneMinimalReference throws when
        /// this property is null.
        /// </summary>
        public double[] AmplitudeCorrection
        {
            get
            {
                return _nist;
            }
            set
            {
                _nist = ToolValidation.ValidateArray(value, "AmplitudeCorrection");
            }
        }

        /// <summary>
        /// The setter stores the result of ToolValidation.ValidateAcquisition. The value is
        /// deep-copied by both clone methods.
        /// </summary>
        public Acquisition AcquisitionAmplitudeCorrection
        {
            get
            {
                return _acquisitionNIST;
            }
            set
            {
                _acquisitionNIST = ToolValidation.ValidateAcquisition(value, "AcquisitionAmplitudeCorrection");
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Gathers every inconsistency into one list instead of stopping at the first one. Pair
        /// checks fire only when both arrays hold data, so a missing part is never reported. For
        /// example, 1024 wavelengths with 1000 fingerprint wavenumbers and no high-frequency data
        /// gives exactly one error.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            var errors = new List<ValidationResult>();

            // check spectra length correlation
            if (_wavelengths != null && _wavelengths.Length > 0 && _wavenumbersFP != null && _wavenumbersFP.Length > 0)
            {
                // Wavelengths and the fingerprint wavenumber axis must match in length, because
                // cropping copies the same indices from both.
                if (_wavelengths.Length != _wavenumbersFP.Length)
                {
                    errors.Add(
                        new ValidationResult("Inconsistency of wavelengths and fingerprint wavenumbers spectral ranges"));
                }
            }

            if (_wavelengths != null && _wavelengths.Length > 0 && _wavenumbersHF != null && _wavenumbersHF.Length > 0)
            {
                if (_wavelengths.Length != _wavenumbersHF.Length)
                {
                    errors.Add(
                        new ValidationResult("Inconsistency of wavelengths and high-frequency wavenumbers spectral ranges"));
                }
            }

            // An empty or null lamp array is skipped, and only a non-empty lamp of a different
            // length is reported.
            if (ReferenceLamp != null && ReferenceLamp.Length > 0 && ReferenceLamp.Length != Wavelengths.Length)
            {
                errors.Add(new ValidationResult("Inconsistent spectral lamp data"));
            }

            // A fingerprint axis and its intensities must have equal length to be used as x/y
            // pairs.
            if ( WavenumbersFngrPrntR != null && WavenumbersFngrPrntR.Length > 0 && RefRamanFngrPrntR != null && RefRamanFngrPrntR.Length > 0 && WavenumbersFngrPrntR.Length != RefRamanFngrPrntR.Length)
            {
                errors.Add(new ValidationResult("Inconsistent spectrum data in fingerprint range"));
            }

            if (WavenumbersHighFreqR != null && WavenumbersHighFreqR.Length > 0 && RefRamanHighFreqR != null && RefRamanHighFreqR.Length > 0 && WavenumbersHighFreqR.Length != RefRamanHighFreqR.Length)
            {
                errors.Add(new ValidationResult("Inconsistent spectrum data in high-frequency range"));
            }

            // Any non-null amplitude array is checked, including an empty one, so a zero-length
            // array against a non-empty wavelength axis is reported.
            if (AmplitudeCorrection != null && AmplitudeCorrection.Length != Wavelengths.Length)
            {
                errors.Add(new ValidationResult("Inconsistent spectrum data of the amplitude reference"));
            }

            // Each acquisition validates itself, and its results are appended to this object's
            // list in the order lamp, fingerprint, high frequency.
            if (AcquisitionLamp != null)
            {
                errors.AddRange(((IValidatableObject)AcquisitionLamp).Validate(validationContext));
            }

            if (AcquisitionFngrPrntR != null)
            {
                errors.AddRange(((IValidatableObject)AcquisitionFngrPrntR).Validate(validationContext));
            }

            if (AcquisitionHighFreqR != null)
            {
                errors.AddRange(((IValidatableObject)AcquisitionHighFreqR).Validate(validationContext));
            }

            return errors;
        }

        /// <summary>
        /// Crops each present spectrum to the view window and hands it to the collection as a
        /// SpectrumSeries, keyed by the integer value of its category. It returns false when there
        /// is no wavelength axis or when any step throws, cancellation included, because the catch
        /// takes every exception. Otherwise it returns true.
        /// </summary>
        public bool RegisterInSimpleCollection_CalibrationDataAllRanges(SimpleCollection<ISpectrumSeries> fingerprints, CancellationToken cancellationToken)
        {
            // Checks the token before each add, so a cancellation stops between series and the
            // method then returns false. The int from AddOrReplace is discarded by every caller.
            int RegisterSpectralDataInSimpleCollection(SimpleCollection<ISpectrumSeries> register, ISpectrumSeries series, CancellationToken cancelToken)
            {
                cancelToken.ThrowIfCancellationRequested();
                return register.AddOrReplace(series, (int)series.Category);
            }

            if (_wavelengths == null)
            {
                return false;
            }
            try
            {
                // FindIndex gives -1 when no wavelength exceeds 810, and Math.Max turns that into
                // 0. For the axis 800, 850, 900, 950, 1000 the start is index 1.
                int colStartIndex = Math.Max(0, _wavelengths.ToList().FindIndex(delegate (double x) { return x > Reference.StartView_nm; }));
                // FindLastIndex gives -1 when no wavelength is below 920, and Math.Min caps the
                // result at the last index. For the same axis the end is index 2, so colCount is 2
                // (850 and 900).
                int colEndIndex = Math.Min(_wavelengths.Length-1, _wavelengths.ToList().FindLastIndex(delegate (double x) { return x < Reference.EndView_nm; }));
                int colCount = colEndIndex - colStartIndex + 1;

                // One cropped copy of the wavelength axis is built here and used as the x values
                // of every wavelength-based series below.
                var wls = new double[colCount];
                Array.Copy(_wavelengths, colStartIndex, wls, 0, colCount);

                // Brackets all adds in one update. The matching EndUpdate sits in finally, so it
                // runs even when a copy or a cancellation throws.
                fingerprints.BeginUpdate();

                // The fingerprint block depends only on the intensities being present. If
                // _wavenumbersFP is null or either array is shorter than the window, Array.Copy
                // throws and the method returns false.
                if (_standardFP != null)
                {
                    var crs = new double[colCount];
                    Array.Copy(_wavenumbersFP, colStartIndex, crs, 0, colCount);
                    var cfs = new double[colCount];
                    Array.Copy(_standardFP, colStartIndex, cfs, 0, colCount);

                    // Registers the fingerprint standard twice, once against its wavenumber axis
                    // and once against the cropped wavelength axis, sharing the same cropped
                    // intensities.
                    _ = RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.MeasuredFngrPrntR, "Polystyrene") { SourceID = LampGUID, Wavenumbers = crs, Intensities = cfs }, cancellationToken);
                    _ = RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.MeasuredWavelengthFngrPrntR, "Fingerpint Range") { SourceID = FngrPrntGUID, Wavenumbers = wls, Intensities = cfs }, cancellationToken);
                }

                // Same pattern for the high-frequency standard. A null _wavenumbersHF or a short
                // array makes Array.Copy throw, and the method returns false.
                if (_standardHF != null)
                {
                    var crs = new double[colCount];
                    Array.Copy(_wavenumbersHF, colStartIndex, crs, 0, colCount);
                    var chs = new double[colCount];
                    Array.Copy(_standardHF, colStartIndex, chs, 0, colCount);

                    _ = RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.MeasuredHighFreqR, "Polystyrene") { SourceID = HighFreqGUID, Wavenumbers = crs, Intensities = chs }, cancellationToken);
                    _ = RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.MeasuredWavelengthHighFreqR, "High-Frequency Range") { SourceID = LampGUID, Wavenumbers = wls, Intensities = chs }, cancellationToken);
                }

                // The lamp spectrum is registered against wavelengths. It is then registered again
                // against each wavenumber axis that exists, under the mixture categories, reusing
                // the cropped lamp intensities.
                if (_lamp != null)
                {
                    var cls = new double[colCount];
                    Array.Copy(_lamp, colStartIndex, cls, 0, colCount);
                    _ = RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.MeasuredWavelength, "Neon Lamp") { SourceID = HighFreqGUID, Wavenumbers = wls, Intensities = cls }, cancellationToken);

                    if (_wavenumbersFP != null)
                    {
                        var crs = new double[colCount];
                        Array.Copy(_wavenumbersFP, colStartIndex, crs, 0, colCount);
                        _ = RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.MixtureFngrPrntR, "Neon Lamp") { SourceID = FngrPrntGUID, Wavenumbers = crs, Intensities = cls }, cancellationToken);
                    }

                    if (_wavenumbersHF != null)
                    {
                        var chs = new double[colCount];
                        Array.Copy(_wavenumbersHF, colStartIndex, chs, 0, colCount);
                        _ = RegisterSpectralDataInSimpleCollection(fingerprints, new SpectrumSeries(SpectrumSeriesCategory.MixtureHighFreqR, "Neon Lamp") { SourceID = FngrPrntGUID, Wavenumbers = chs, Intensities = cls }, cancellationToken);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs on success, on failure and on cancellation.
                fingerprints.EndUpdate();
            }

            return true;
        }

        /// <summary>
        /// Builds a copy holding only the format tag, the four Guids, the wavelength axis, the
        /// amplitude correction and its acquisition. It throws SpectrometerException instead of
        /// returning null when either required array is missing or the reduced copy fails
        /// validation.
        /// </summary>
        public Reference CloneMinimalReference()
        {
            if(Wavelengths == null)
            {
                // The inner ArgumentNullException names the missing property so the cause can be
                // seen from the outer exception.
                throw new SpectrometerException("Calibration dataset is invalid", new ArgumentNullException("Wavelengths property in dataset " + nameof(Reference)));
            }

            if (AmplitudeCorrection == null)
            {
                throw new SpectrometerException("Calibration dataset is invalid", new ArgumentNullException("AmplitudeCorrection property in dataset " + nameof(Reference)));
            }

            // The object initializer writes the private field directly, which bypasses the
            // FormatVersion property.
            var ret = new Reference
            {
                _formatVersion = this._formatVersion,

                LampGUID = this.LampGUID,
                FngrPrntGUID = this.FngrPrntGUID,
                HighFreqGUID = this.HighFreqGUID,
                AmplitudeGUID = this.AmplitudeGUID
            };

            // Array.Clone on a double[] gives an independent array, so later edits to either
            // object do not affect the other.
            ret._wavelengths = this._wavelengths != null ? ((ICloneable)this._wavelengths).Clone() as double[] : null;
            ret._nist = this._nist != null ? ((ICloneable)this._nist).Clone() as double[] : null;

            // The acquisition is copied through its own ICloneable implementation.
            ret._acquisitionNIST = this._acquisitionNIST != null ? ((ICloneable)this._acquisitionNIST).Clone() as Acquisition : null;

            string validationErrorMsg;
            // Validates the reduced copy, not this object. Because the copy has no lamp or
            // standards, only the amplitude length check and the acquisition checks can fail here.
            bool isValid = ToolValidation.CheckValidatableDataset(ret, typeof(Reference), out validationErrorMsg);
            if (!isValid)
            {
                // Falls back to "no details" when the validator gives no message, so the exception
                // text is never cut off at the colon.
                throw new SpectrometerException("Reduced Calibration Reference dataset is invalid:" + Environment.NewLine + (validationErrorMsg ?? "no details"));
            }

            return ret;
        }

        /// <summary>
        /// Deep-copies every array and acquisition of a validated input. It returns null, without
        /// throwing, when the input is null or fails ToolValidation.CheckValidatableDataset. Fields
        /// are assigned directly, so the property setters' ToolValidation calls are not re-run on
        /// the copy.
        /// </summary>
        public static Reference CloneCompleteReference(Reference input)
        {
            string validationErrorMsg;
            if (input != null && ToolValidation.CheckValidatableDataset(input, typeof(Reference), out validationErrorMsg))
            {
                return new Reference
                {
                    _formatVersion = input._formatVersion,

                    LampGUID = input.LampGUID,
                    FngrPrntGUID = input.FngrPrntGUID,
                    HighFreqGUID = input.HighFreqGUID,
                    AmplitudeGUID = input.AmplitudeGUID,

                    _wavelengths = input._wavelengths != null ? ((ICloneable)input._wavelengths).Clone() as double[] : null,
                    _wavenumbersFP = input._wavenumbersFP != null ? ((ICloneable)input._wavenumbersFP).Clone() as double[] : null,
                    _wavenumbersHF = input._wavenumbersHF != null ? ((ICloneable)input._wavenumbersHF).Clone() as double[] : null,
                    _lamp = input._lamp != null ? ((ICloneable)input._lamp).Clone() as double[] : null,
                    _standardFP = input._standardFP != null ? ((ICloneable)input._standardFP).Clone() as double[] : null,
                    _standardHF = input._standardHF != null ? ((ICloneable)input._standardHF).Clone() as double[] : null,
                    _nist = input._nist != null ? ((ICloneable)input._nist).Clone() as double[] : null,
                    
                    _acquisitionLamp = input._acquisitionLamp != null ? ((ICloneable)input._acquisitionLamp).Clone() as Acquisition : null,
                    _acquisitionFP = input._acquisitionFP != null ? ((ICloneable)input._acquisitionFP).Clone() as Acquisition : null,
                    _acquisitionHF = input._acquisitionHF != null ? ((ICloneable)input._acquisitionHF).Clone() as Acquisition : null,
                    _acquisitionNIST = input._acquisitionNIST != null ? ((ICloneable)input._acquisitionNIST).Clone() as Acquisition : null
                };
            }

            // Covers both a null input and a failed validation, so callers cannot tell the two
            // apart.
            return null;
        }

        #region ICloneable for complete dataset
        /// <summary>
        /// Returns null when this object fails validation, so ICloneable callers must check the
        /// result before casting or using it.
        /// </summary>
        public object Clone()
        {
            return Reference.CloneCompleteReference(this);
        }
        #endregion

        #region IEquatable<Reference>
        /// <summary>
        /// Compares field by field, folding each result into ret with &amp;=, so every comparison
        /// runs even after a mismatch. Arrays match only when both are null or both hold the same
        /// values in the same order. Acquisitions are compared through Acquisition.Equals.
        /// </summary>
        public bool Equals(Reference other)
        {
            if (other == null)
            {
                return false;
            }

            bool ret = true;

            // A null tag matches only a null tag. Otherwise string.Equals compares ordinally and
            // case-sensitively.
            if (_formatVersion == null)
            {
                ret &= other._formatVersion == null;
            }
            else
            {
                ret &= _formatVersion.Equals(other._formatVersion);
            }

            // Guid equality is by value, so two empty Guids count as equal.
            ret &= this.LampGUID.Equals(other.LampGUID);
            ret &= this.FngrPrntGUID.Equals(other.FngrPrntGUID);
            ret &= this.HighFreqGUID.Equals(other.HighFreqGUID);
            ret &= this.AmplitudeGUID.Equals(other.AmplitudeGUID);

            if (_wavelengths == null)
            {
                ret &= other._wavelengths == null;
            }
            else
            {
                // SequenceEqual also compares lengths, so arrays of different lengths are unequal.
                // It uses double.Equals, under which NaN matches NaN.
                ret &= other._wavelengths != null && _wavelengths.SequenceEqual(other._wavelengths);
            }

            if (_wavenumbersFP == null)
            {
                ret &= other._wavenumbersFP == null;
            }
            else
            {
                ret &= other._wavenumbersFP != null && _wavenumbersFP.SequenceEqual(other._wavenumbersFP);
            }

            if (_wavenumbersHF == null)
            {
                ret &= other._wavenumbersHF == null;
            }
            else
            {
                ret &= other._wavenumbersHF != null && _wavenumbersHF.SequenceEqual(other._wavenumbersHF);
            }

            if (_lamp == null)
            {
                ret &= other._lamp == null;
            }
            else
            {
                ret &= other._lamp != null && _lamp.SequenceEqual(other._lamp);
            }

            if (_standardFP == null)
            {
                ret &= other._standardFP == null;
            }
            else
            {
                ret &= other._standardFP != null && _standardFP.SequenceEqual(other._standardFP);
            }

            if (_standardHF == null)
            {
                ret &= other._standardHF == null;
            }
            else
            {
                ret &= other._standardHF != null && _standardHF.SequenceEqual(other._standardHF);
            }

            if (_nist == null)
            {
                ret &= other._nist == null;
            }
            else
            {
                ret &= other._nist != null && _nist.SequenceEqual(other._nist);
            }

            if (_acquisitionLamp == null)
            {
                ret &= other._acquisitionLamp == null;
            }
            else
            {
                // When this side holds an acquisition, a null on the other side is handled by
                // Acquisition.Equals.
                ret &= _acquisitionLamp.Equals(other._acquisitionLamp);
            }

            if (_acquisitionFP == null)
            {
                ret &= other._acquisitionFP == null;
            }
            else
            {
                ret &= _acquisitionFP.Equals(other._acquisitionFP);
            }

            if (_acquisitionHF == null)
            {
                ret &= other._acquisitionHF == null;
            }
            else
            {
                ret &= _acquisitionHF.Equals(other._acquisitionHF);
            }

            if (_acquisitionNIST == null)
            {
                ret &= other._acquisitionNIST == null;
            }
            else
            {
                ret &= _acquisitionNIST.Equals(other._acquisitionNIST);
            }

            return ret;
        }
        #endregion

        #region ITexturalRepresentation

        /// <summary>
        /// Extracts a textual representation of the dataset from the reference
        /// Columns are, in that order:
        ///  "Wavelengths"; "SpectralLamp"; "Wavenumbers_FingerprintRegion"; "Standard_FingerprintRegion"; "Wavenumbers_HighFrequencyRegion"; "Standard_HighFrequencyRegion"
        /// If columns is 0, the number of columns is determined from the available data
        /// </summary>
        /// <param name="withHeader"></param>
        /// <param name="columns">pointer to store the number of columns in the output</param>
        /// <returns>Header as csv row and comma separated dataset</returns>
        public StringBuilder GetTextualRepresentation_CSV(bool withHeader, ref uint columns)
        {
            const string delimiter = ",";

            // A part counts as present only when both of its arrays are non-null, non-empty and of
            // equal length. A half-filled pair is written as zeros, just like a missing one.
            bool isLampPresent = false;
            bool isLaserFPPresent = false;
            bool isLaserHFPresent = false;

            // Without a wavelength axis there are no rows to write.
            if (Wavelengths == null)
            {
                return null;
            }

            if (Wavelengths != null && Wavelengths.Length > 0 && ReferenceLamp != null && ReferenceLamp.Length > 0 && Wavelengths.Length == ReferenceLamp.Length)
            {
                isLampPresent = true;
            }

            if (WavenumbersFngrPrntR != null && WavenumbersFngrPrntR.Length > 0 && RefRamanFngrPrntR != null && RefRamanFngrPrntR.Length > 0 && WavenumbersFngrPrntR.Length == RefRamanFngrPrntR.Length)
            {
                isLaserFPPresent = true;
            }

            if (WavenumbersHighFreqR != null && WavenumbersHighFreqR.Length > 0 && RefRamanHighFreqR != null && RefRamanHighFreqR.Length > 0 && WavenumbersHighFreqR.Length == RefRamanHighFreqR.Length)
            {
                isLaserHFPresent = true;
            }

            // Returns null when no part is present, so a caller never receives a CSV holding only
            // wavelengths.
            if (!isLampPresent && !isLaserFPPresent && !isLaserHFPresent)
            {
                return null;
            }

            // A present standard whose axis length differs from Wavelengths would overrun or
            // under-fill the rows, so the whole export is refused.
            if (isLaserFPPresent && Wavelengths.Length != WavenumbersFngrPrntR.Length)
            {
                return null;
            }

            if (isLaserHFPresent && Wavelengths.Length != WavenumbersHighFreqR.Length)
            {
                return null;
            }

            // The column count reaches up to the last present part, since absent parts are written
            // as zero placeholders. For example, lamp plus fingerprint but no
            // high-frequency data gives 4.
            uint allColumns = (uint)(isLaserHFPresent ? 6 : (isLaserFPPresent ? 4 : 2));
            // A caller passing 0 gets back the natural column count through the ref parameter: 2,
            // 4 or 6, depending on the last spectrum pair present.
            if (columns == 0)
            {
                columns = allColumns;
            }

            string header = String.Join(delimiter, new string[] {
                "Wavelengths",
                "SpectralLamp",
                "Wavenumbers_FingerprintRegion",
                "Standard_FingerprintRegion",
                "Wavenumbers_HighFrequencyRegion",
                "Standard_HighFrequencyRegion" });

            // Explicit counts 1 to 6 trim the header and the rows to that many columns, and
            // anything above 6 gives null. A count larger than the data yields zero columns, for
            // example 6 with only the lamp present fills the last four columns with 0.
            switch (columns)
            {
                // After the substitution above, columns can no longer be 0 here, because
                // allColumns is always 2, 4 or 6.
                case 0: return null;
                case 1:
                    header = String.Join(delimiter, new string[] {
                        "Wavelengths" });
                    break;
                case 2:
                    header = String.Join(delimiter, new string[] {
                        "Wavelengths",
                        "SpectralLamp" });
                    break;
                case 3:
                    header = String.Join(delimiter, new string[] {
                        "Wavelengths",
                        "SpectralLamp",
                        "Wavenumbers_FingerprintRegion" });
                    break;
                case 4:
                    header = String.Join(delimiter, new string[] {
                        "Wavelengths",
                        "SpectralLamp",
                        "Wavenumbers_FingerprintRegion",
                        "Standard_FingerprintRegion" });
                    break;
                case 5:
                    header = String.Join(delimiter, new string[] {
                        "Wavelengths",
                        "SpectralLamp",
                        "Wavenumbers_FingerprintRegion",
                        "Standard_FingerprintRegion",
                        "Wavenumbers_HighFrequencyRegion"
                    });
                    break;
                case 6:
                    break;
                default: return null;
            }

            var ret = new StringBuilder();
            if (withHeader)
            {
                ret.AppendLine(header);
            }

            // There is one row per wavelength sample. The presence checks already guarantee that
            // every array read below has that length.
            int count = Wavelengths.Length;

            for (int i = 0; i < count; i++)
            {
                // Values are written through ToolValidation.GNUM and formatted under the invariant
                // culture, so the thread's culture does not change the text.
                string line = string.Format(CultureInfo.InvariantCulture, "{0}", ToolValidation.GNUM(Wavelengths[i]));

                if (columns > 1)
                {
                    if (isLampPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(ReferenceLamp[i]));
                    }
                    else
                    {
                        // Absent parts are written as the integer 0 formatted with D, which
                        // produces "0".
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                if (columns > 2)
                {
                    if (isLaserFPPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(WavenumbersFngrPrntR[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                if (columns > 3)
                {
                    if (isLaserFPPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(RefRamanFngrPrntR[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                if (columns > 4)
                {
                    if (isLaserHFPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(WavenumbersHighFreqR[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                if (columns > 5)
                {
                    if (isLaserHFPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(RefRamanHighFreqR[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                ret.AppendLine(line);
            }


            return ret;
        }

        /// <summary>
        /// Returns the cropped x axis for one calibration scale. Fingerprint and HighFrequency pick
        /// their wavenumber axes, and Neon picks Wavelengths. It returns null for other values,
        /// missing data, fewer than two points, or a length different from Wavelengths.
        /// </summary>
        public double[] GetXScaleArray(ContentTypeCalibration scale)
        {
            double[] scaleWavenumbers;
            switch (scale)
            {
                case ContentTypeCalibration.Fingerprint: scaleWavenumbers = WavenumbersFngrPrntR; break;
                case ContentTypeCalibration.HighFrequency: scaleWavenumbers = WavenumbersHighFreqR; break;
                case ContentTypeCalibration.Neon: scaleWavenumbers = Wavelengths; break;
                default: scaleWavenumbers = null; break;
            }

            //range must  exist
            if (scaleWavenumbers == null || Wavelengths == null) { return null; }

            int length = scaleWavenumbers.Length;

            if (length < 2 || length != Wavelengths.Length) { return null; }

            // Requires Wavelengths[length-2] above 810 and Wavelengths[1] below 920. For 800, 850,
            // 900, 950, 1000 this is 950 > 810 and 850 < 920, so the axis passes and indices 1 to
            // 2 are copied.
            if (Wavelengths[length - 2] <= Reference.StartView_nm || Wavelengths[1] >= Reference.EndView_nm) { return null; }

            // Uses the same window search and clamping as the registration method, so x arrays
            // from here line up with the registered series.
            int colStartIndex = Math.Max(0, Wavelengths.ToList().FindIndex(delegate (double x) { return x > Reference.StartView_nm; }));
            int colEndIndex = Math.Min(Wavelengths.Length - 1, Wavelengths.ToList().FindLastIndex(delegate (double x) { return x < Reference.EndView_nm; }));
            int colCount = colEndIndex - colStartIndex + 1;

            var wn = new double[colCount];
            Array.Copy(scaleWavenumbers, colStartIndex, wn, 0, colCount);


            return wn;
        }

        /// <summary>
        /// Returns the cropped intensities for one scale: fingerprint standard, high-frequency
        /// standard, or neon lamp. It uses the same checks and window as GetXScaleArray, so both
        /// results for the same scale have equal length and match index-for-index.
        /// </summary>
        public double[] GetYScaleArray(ContentTypeCalibration scale)
        {
            double[] scaleReferenceRaman;
            switch (scale)
            {
                case ContentTypeCalibration.Fingerprint: scaleReferenceRaman = RefRamanFngrPrntR; break;
                case ContentTypeCalibration.HighFrequency: scaleReferenceRaman = RefRamanHighFreqR;  break;
                case ContentTypeCalibration.Neon: scaleReferenceRaman = ReferenceLamp; break;
                default: scaleReferenceRaman = null; break;
            }

            if (scaleReferenceRaman == null || Wavelengths == null) { return null; }

            int length = scaleReferenceRaman.Length;

            if (length < 2 || length != Wavelengths.Length) { return null; }

            // Same window check as the x-axis getter. If it is changed, change it in both methods,
            // or the paired arrays can disagree in length.
            if (Wavelengths[length - 2] <= Reference.StartView_nm || Wavelengths[1] >= Reference.EndView_nm) { return null; }

            int colStartIndex = Math.Max(0, Wavelengths.ToList().FindIndex(delegate (double x) { return x > Reference.StartView_nm; }));
            int colEndIndex = Math.Min(Wavelengths.Length - 1, Wavelengths.ToList().FindLastIndex(delegate (double x) { return x < Reference.EndView_nm; }));
            int colCount = colEndIndex - colStartIndex + 1;

            var rm = new double[colCount];
            Array.Copy(scaleReferenceRaman, colStartIndex, rm, 0, colCount);
            return rm;
        }

        #endregion

        #region IBinaryRepresentation
        public double[] GetXScaleArray(TypeReconstructionScale xScale)
        {
            throw new NotImplementedException("Reconstruction scales are not supported for Reference dataset");
        }

        public double[] GetYScaleArray(TypeReconstructionLevel yScale)
        {
            throw new NotImplementedException("Reconstruction levels are not supported for Reference dataset");
        }

        /// <summary>
        /// 0 FingerprintX,
        /// 1 FingerprintY,
        /// 2 NeonX,
        /// 3 NeonY,
        /// 4 HighFreqX,
        /// 5 HighFreqY,
        /// </summary>
        /// <returns></returns>
        public double[][] GetBinaryRepresentation_Array()
        {
            // The slot count depends only on ReferenceLamp and RefRamanHighFreqR being non-null.
            // Without a lamp there are 2 slots, with a lamp but no high-frequency intensities
            // there are 4, and otherwise 6.
            int count = 6;

            if (ReferenceLamp == null)
            {
                count = 2;
            }
            else if (RefRamanHighFreqR == null)
            {
                count = 4;
            }

            var ret = new double[count][];

            // With no lamp, the two slots hold the high-frequency pair when its intensities exist
            // and the fingerprint pair otherwise. Slot 0 is therefore not always the fingerprint
            // axis.
            if (count < 3)
            {
                if (RefRamanHighFreqR == null)
                {
                    // The slots hold this object's own arrays, not copies, so writing into a
                    // returned array changes this dataset. Slots can still be null when an axis is
                    // missing.
                    ret[0] = WavenumbersFngrPrntR;
                    ret[1] = RefRamanFngrPrntR;
                }
                else
                {
                    ret[0] = WavenumbersHighFreqR;
                    ret[1] = RefRamanHighFreqR;
                }
            }
            else
            {
                ret[0] = WavenumbersFngrPrntR;
                ret[1] = RefRamanFngrPrntR;
                
                ret[2] = Wavelengths;
                ret[3] = ReferenceLamp;

                // For example, with a lamp but no high-frequency intensities, count is 4 and the
                // result is fingerprint x, fingerprint y, wavelengths, lamp.
                if (count > 5)
                {
                    ret[4] = WavenumbersHighFreqR;
                    ret[5] = RefRamanHighFreqR;
                }
            } 

            return ret;
        }

        /// <summary>
        /// Builds the header and comma separated dataset
        /// Columns are, in that order:
        ///  "Wavelengths"; "SpectralLamp"; "Wavenumbers_FingerprintRegion"; "Standard_FingerprintRegion"; "Wavenumbers_HighFrequencyRegion"; "Standard_HighFrequencyRegion"
        /// If columns is 0, the number of columns is determined from the available data
        /// </summary>
        /// <param name="withHeader"></param>
        /// <param name="columns">pointer to store the number of columns in the output</param>
        /// <returns>always null</returns>
        public byte[] GetBinaryRepresentation_SPF2(bool withHeader, ref uint columns)
        {
            // Uses the same presence flags, refusal rules and column handling as the CSV method.
            // The difference is that the 0 case is replaced inside the switch, so the ref
            // parameter reports 2, 4 or 6.
            const string delimiter = ",";
            bool isLampPresent = false;
            bool isLaserFPPresent = false;
            bool isLaserHFPresent = false;

            if (Wavelengths == null)
            {
                return null;
            }

            if (Wavelengths != null && Wavelengths.Length > 0 && ReferenceLamp != null && ReferenceLamp.Length > 0 && Wavelengths.Length == ReferenceLamp.Length)
            {
                isLampPresent = true;
            }

            if (WavenumbersFngrPrntR != null && WavenumbersFngrPrntR.Length > 0 && RefRamanFngrPrntR != null && RefRamanFngrPrntR.Length > 0 && WavenumbersFngrPrntR.Length == RefRamanFngrPrntR.Length)
            {
                isLaserFPPresent = true;
            }

            if (WavenumbersHighFreqR != null && WavenumbersHighFreqR.Length > 0 && RefRamanHighFreqR != null && RefRamanHighFreqR.Length > 0 && WavenumbersHighFreqR.Length == RefRamanHighFreqR.Length)
            {
                isLaserHFPresent = true;
            }

            if (!isLampPresent && !isLaserFPPresent && !isLaserHFPresent)
            {
                return null;
            }

            if (isLaserFPPresent && Wavelengths.Length != WavenumbersFngrPrntR.Length)
            {
                return null;
            }

            if (isLaserHFPresent && Wavelengths.Length != WavenumbersHighFreqR.Length)
            {
                return null;
            }

            uint allColumns = (uint)(isLaserHFPresent ? 6 : (isLaserFPPresent ? 4 : 2));

            string header = String.Join(delimiter, new string[] {
                "Wavelengths",
                "SpectralLamp",
                "Wavenumbers_FingerprintRegion",
                "Standard_FingerprintRegion",
                "Wavenumbers_HighFrequencyRegion",
                "Standard_HighFrequencyRegion" });

            // Values 1 to 6 are kept as given and used to trim the header, while any other nonzero
            // value returns null before any rows are built.
            switch (columns)
            {
                case 0:
                    columns = allColumns;
                    break;
                case 1:
                    header = String.Join(delimiter, new string[] {
                    "Wavelengths" });
                    break;
                case 2:
                    header = String.Join(delimiter, new string[] {
                    "Wavelengths",
                    "SpectralLamp" });
                    break;
                case 3:
                    header = String.Join(delimiter, new string[] {
                    "Wavelengths",
                    "SpectralLamp",
                    "Wavenumbers_FingerprintRegion" });
                    break;
                case 4:
                    header = String.Join(delimiter, new string[] {
                    "Wavelengths",
                    "SpectralLamp",
                    "Wavenumbers_FingerprintRegion",
                    "Standard_FingerprintRegion" });
                    break;
                case 5:
                    header = String.Join(delimiter, new string[] {
                    "Wavelengths",
                    "SpectralLamp",
                    "Wavenumbers_FingerprintRegion",
                    "Standard_FingerprintRegion",
                    "Wavenumbers_HighFrequencyRegion"
                    });
                    break;
                case 6:
                    break;
                default: return null;
            }

            var ret = new StringBuilder();

            if (withHeader)
            {
                ret.AppendLine(header);
            }

            int count = Wavelengths.Length;

            for (int i = 0; i < count; i++)
            {
                string line = string.Format(CultureInfo.InvariantCulture, "{0}", ToolValidation.GNUM(Wavelengths[i]));

                if (columns > 1)
                {
                    if (isLampPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(ReferenceLamp[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                if (columns > 2)
                {
                    if (isLaserFPPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(WavenumbersFngrPrntR[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                if (columns > 3)
                {
                    if (isLaserFPPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(RefRamanFngrPrntR[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                if (columns > 4)
                {
                    if (isLaserHFPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(WavenumbersHighFreqR[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                if (columns > 5)
                {
                    if (isLaserHFPresent)
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1}", delimiter, ToolValidation.GNUM(RefRamanHighFreqR[i]));
                    }
                    else
                    {
                        line += string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", delimiter, 0);
                    }
                }

                ret.AppendLine(line);
            }

            return null;
        }
        #endregion

        #region IDispose support
        /// <summary>
        /// Clears every array reference on the first call only. After that, Wavelengths is null, so
        /// RegisterInSimpleCollection_CalibrationDataAllRanges returns false, the CSV export
        /// returns null and CloneMinimalReference throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                //delete arrays  
                _wavelengths = null;
                _wavenumbersFP = null;
                _wavenumbersHF = null;
                _lamp = null;
                _nist = null;
                _standardFP = null;
                _standardHF = null;

                // Set after the arrays are cleared, so a repeated Dispose call skips the whole
                // block.
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion
    }
}
