/*
 * Holds a spectrometer's coded-aperture calibration: mask and image geometry, per-order correction
 * and binning arrays, and three integer offsets that re-register camera frames. The offsets drive
 * the public methods. CorrectRawImage chains the circle, vertical and horizontal shifts over a
 * flat row-major frame of ImageWidth × ImageHeight samples. ApplyOffsetVertical and
 * ApplyOffsetHorizontal shift point lists and per-column metadata by the same amounts.
 * TransferAdjustment and ConvertAdjustmentFromMemory copy offsets in from another source and
 * report whether anything changed, and IsAmendment tells whether any offset is set. Clone and
 * Equals each list every field, so a new field needs adding to both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.SpectraData.Binary;

namespace Thorlabs.SpectraData.Calibration
{
    /// <summary>
    /// Filtering aperture that allows for pass-band spectral control 
    /// resulting in resolution adjustment during the measurement process.
    /// </summary>
    public class CodedAperture : IValidatableObject, ICloneable, IEquatable<CodedAperture>
    {
        #region === Constants ===

        /// <summary>
        /// Defaults that a new instance starts from; they also size the generated default
        /// distortion and binning tables below.
        /// </summary>
        private const int InitialMaskOrder = 64;
        /// <summary>
        /// The central order defaults to 64 / 2 - 1 = 31, the lower of the two middle indices of
        /// 0..63.
        /// </summary>
        private const int InitialMaskCentral = InitialMaskOrder / 2 - 1;
        private const int InitialImageWidth = 4096;
        private const int InitialImageHeight = 2160;
        /// <summary>
        /// Default for MaskElementResolution; it also sets the default binning step of 10 × 1.5 =
        /// 15.
        /// </summary>
        private const int InitialOpticalResolution = 10;

        #endregion

        #region === Private fields ===

        private string _formatVersion = "TRS1";
        private string _maskVersion;
        private string _typeConfig;
        /// <summary>
        /// Backs the MaskElementResolution property, so the field name and the property name differ
        /// for the same value.
        /// </summary>
        private int _opticalResolution = InitialOpticalResolution;
        private int _maskOrder = InitialMaskOrder;
        private int _maskCentral = InitialMaskCentral;
        private int _imageWidth = InitialImageWidth;
        private int _imageHeight = InitialImageHeight;

        /// <summary>
        /// Array fields start out referring to the static defaults declared at the end of the
        /// class, or to freshly built tables for distortion and binning.
        /// </summary>
        private double[] _smileCorrection = s_defaultZeroArray;
        private double[][] _distortionCorrection = DefaultDistortionCorrection;

        private double[] _dispersion = s_defaultOneArray;
        private int[] _binning = DefaultBinning;
        private int[] _fastSlit = s_defaultZeroArrayInt;
        private double[] _fastProfile = s_defaultOneArray;

        #endregion

        #region === Initialization ===

        /// <summary>
        /// Built anew on each read, with one row per default order of the form {i, 1, 0, 0}; for
        /// example, row 5 is {5, 1, 0, 0}.
        /// </summary>
        private static double[][] DefaultDistortionCorrection => Enumerable.Range(0, InitialMaskOrder).Select(i => new[] { i, 1d, 0, 0 }).ToArray();

        /// <summary>
        /// Built anew on each read as 540 + i × 10 × 1.5 truncated to int, giving 540, 555, 570 and
        /// so on up to 1485 for order 63.
        /// </summary>
        private static int[] DefaultBinning => Enumerable.Range(0, InitialMaskOrder).Select(i => (int)(540 + i * InitialOpticalResolution * 1.5)).ToArray();

        /// <summary>
        /// Coded aperture constructor
        /// </summary>
        public CodedAperture()
        {
        }

        #endregion

        #region === Public properties ===

        /// <summary>
        /// Format version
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
        /// Version assigned to mask production 
        /// </summary>
        public string MaskVersion
        {
            get
            {
                return _maskVersion;
            }
            set
            {
                // The stored value is whatever ToolValidation.ValidateString returns, not
                // necessarily the raw argument.
                _maskVersion = ToolValidation.ValidateString(value, nameof(MaskVersion));
            }
        }

        /// <summary>
        /// part of the version for diffuser manufacturing
        /// </summary>
        public string TypeConfig
        {
            get
            {
                return _typeConfig;
            }
            set
            {
                _typeConfig = ToolValidation.ValidateString(value, nameof(TypeConfig));
            }
        }

        /// <summary>
        /// mask order 
        /// </summary>
        public int MaskOrder
        {
            get
            {
                return _maskOrder;
            }
            set
            {
                // Assigned without a check, and changing it does not resize Dispersion, Binning or
                // DistortionCorrection.
                _maskOrder = value;
            }
        }

        /// <summary>
        /// Central order
        /// </summary>
        public int MaskCentral
        {
            get
            {
                return _maskCentral;
            }
            set
            {
                _maskCentral = value;
            }
        }


        /// <summary>
        /// Image size width
        /// </summary>
        public int ImageWidth
        {
            get
            {
                return _imageWidth;
            }
            set
            {
                // ImageWidth and ImageHeight fix the expected raw frame length, width × height,
                // that every raw-image correction method checks against.
                _imageWidth = ToolValidation.ValidateIntNonZero(value, nameof(ImageWidth));
            }
        }

        /// <summary>
        /// Image size height
        /// </summary>
        public int ImageHeight
        {
            get
            {
                return _imageHeight;
            }
            set
            {
                _imageHeight = ToolValidation.ValidateIntNonZero(value, nameof(ImageHeight));
            }
        }

        /// <summary>
        /// Pixel width dispertion by order 
        /// </summary>
        public double[] Dispersion
        {
            get
            {
                return _dispersion;
            }
            set
            {
                _dispersion = ToolValidation.ValidateArray(value, nameof(Dispersion));
            }
        }

        /// <summary>
        /// vertical smile correction by column
        /// </summary>
        public double[] SmileCorrection
        {
            get
            {
                return _smileCorrection;
            }
            set
            {
                _smileCorrection = ToolValidation.ValidateArray(value, nameof(SmileCorrection));
            }
        }

        /// <summary>
        /// distortion correction for each mask order
        /// </summary>
        public double[][] DistortionCorrection
        {
            get
            {
                return _distortionCorrection;
            }
            set
            {
                // Assigned as given, with no ToolValidation call, unlike the one-dimensional array
                // properties.
                _distortionCorrection = value;
            }
        }

        /// <summary>
        /// Mask element resolution
        /// </summary>
        public int MaskElementResolution
        {
            get
            {
                return _opticalResolution;
            }
            set
            {
                _opticalResolution = value;
            }
        }

        /// <summary>
        /// pixels integrated frame binning by order
        /// </summary>
        public int[] Binning
        {
            get
            {
                return _binning;
            }
            set
            {
                _binning = ToolValidation.ValidateArrayInt(value, nameof(Binning));
            }
        }

        /// <summary>
        /// factory fast measurements integration lines by order
        /// </summary>
        public int[] FastSlit
        {
            get
            {
                return _fastSlit;
            }
            set
            {
                _fastSlit = ToolValidation.ValidateArrayInt(value, nameof(FastSlit));
            }
        }

        /// <summary>
        /// fast measurements integration profile along the slit
        /// </summary>
        public double[] FastProfile
        {
            get
            {
                return _fastProfile;
            }
            set
            {
                _fastProfile = ToolValidation.ValidateArray(value, nameof(FastProfile));
            }
        }

        /// <summary>
        /// Additional correction for frame capture along the Y axis
        /// </summary>
        public int OffsetVertical
        {
            get; set;
        }

        /// <summary>
        /// Additional correction for frame capture along the X axis
        /// </summary>
        public int OffsetHorizontal
        {
            get; set;
        }

        /// <summary>
        /// Additional correction for frame capture by circling accuracy
        /// </summary>
        public int OffsetCircle
        {
            get; set;
        }

        /// <summary>
        /// Indicates is that class has been amended by circle, horizontal, or vertical correction postrequisite
        /// </summary>
        [XmlIgnore]
        public bool IsAmendment => OffsetCircle != 0 || OffsetVertical != 0 || OffsetHorizontal != 0;

        #endregion

        #region === Public methods ===

        /// <summary>
        /// Apply additional correction
        /// </summary>
        /// <typeparam name="T">Type of raw data collection</typeparam>
        /// <param name="original">Original raw data collection</param>
        /// <returns>Corrected raw data collection</returns>
        public T[] CorrectRawImage<T>(T[] original)
        {
            // Starts as the input reference, so when all three offsets are zero the caller gets
            // its own array back rather than a copy.
            T[] corrected = original;
            // The order is circle, then vertical, then horizontal, and each later step works on
            // the previous step's output. Each step's length check relies on the earlier steps
            // keeping the width × height size.
            if (OffsetCircle != 0)
                corrected = CorrectOffsetCircle(original);
            if (OffsetVertical != 0)
                corrected = CorrectOffsetVertical(corrected);
            if (OffsetHorizontal != 0)
                corrected = CorrectOffsetHorizontal(corrected);

            return corrected;
        }

        /// <summary>
        /// Apply circling correction to collection of raw data, comparable with CorrectOffsetVertical method signature
        /// </summary>
        /// <typeparam name="T">Type of raw data collection</typeparam>
        /// <param name="original">Original raw data collection</param>
        /// <returns>Corrected raw data collection</returns>
        public T[] CorrectOffsetCircle<T>(T[] original)
        {
            int offset = OffsetCircle;
            int width = ImageWidth;
            int height = ImageHeight;
            int size = width * height;
            
            // A zero offset returns the input before any check, so even a null or wrong-sized
            // array passes through untouched.
            if (offset == 0)
                return original;
            
            if (original == null)
                throw new ArgumentNullException(nameof(original));
            
            // The frame must hold exactly width × height samples in row-major order, with row r
            // starting at r × width.
            if (size == 0 || original.Length != size)
                throw new ArgumentException(nameof(original));

            // The sign only picks the shift direction; from here on, offset is the magnitude.
            bool apply = offset > 0;
            if (!apply)
                offset = offset * (-1);

            // The offset splits into a left part, offsetFirst = floor(offset / 2), and a right
            // part, offsetSecond = offset - offsetFirst. offsetSecond rows are dropped at top and
            // bottom, and offsetSpecial is the column where the shift reaches zero. For width 4096
            // and offset 5 this gives offsetFirst 2, offsetSecond 3 and offsetSpecial floor(4096 /
            // 5 × 2) = 1638.
            double offsetFirst = Math.Floor(offset / 2.0);
            double offsetSecond = offset - offsetFirst;
            int offsetLine = (int)offsetSecond;
            int offsetSpecial = (int)Math.Floor((double)width / offset * offsetFirst);
            int indexOriginal;
            
            T[] corrected = new T[size];

            // Each column gets its own vertical shift in a V shape, falling linearly from
            // offsetFirst at column 0 to 0 at offsetSpecial, then rising to offsetSecond at the
            // last column. With the numbers above, column 0 shifts 2 rows, column 1638 shifts 0
            // and column 4095 shifts round(3 × 2457 / 2458) = 3.
            for (int i = 0, offsetCurrent; i < width; i++)
            {
                // When offsetFirst is 0 (offset 1), offsetSpecial is 0 and every column takes the
                // rising branch, so the division by offsetSpecial is never reached.
                if(i < offsetSpecial)
                    offsetCurrent = (int)Math.Round(offsetFirst * (1.0 - ((double)i / offsetSpecial)));
                else
                    offsetCurrent = (int)Math.Round(offsetSecond * (i - offsetSpecial) / (width - offsetSpecial));

                // Writing for this column starts at row offsetLine.
                int indexCorrected = offsetLine * width + i;

                // For a positive offset, the left part reads from lower rows (larger indices) and
                // the right part from upper rows; a negative offset swaps the two.
                if (apply)
                {
                    if (i < offsetSpecial)
                        indexOriginal = indexCorrected + (offsetCurrent * width);
                    else
                        indexOriginal = indexCorrected - (offsetCurrent * width);
                }
                else
                {
                    if (i < offsetSpecial)
                        indexOriginal = indexCorrected - (offsetCurrent * width);
                    else
                        indexOriginal = indexCorrected + (offsetCurrent * width);
                }

                // Walks down one column. Rows above offsetLine and from height - offsetLine onward
                // stay default(T) in the result. Because no column's shift exceeds offsetLine,
                // every read stays inside the frame.
                for (int j = offsetLine; j < height - offsetLine; j++)
                {
                    corrected[indexCorrected] = original[indexOriginal];

                    indexCorrected += width;
                    indexOriginal += width;
                }
            }

            return corrected;
        }

        /// <summary>
        /// Apply vertical correction to collection of raw data, comparable with CorrectOffsetCircle method signature
        /// </summary>
        /// <typeparam name="T">Type of raw data collection</typeparam>
        /// <param name="original">Original raw data collection</param>
        /// <returns>Corrected raw data collection</returns>
        public T[] CorrectOffsetVertical<T>(T[] original)
        {
            int offset = OffsetVertical;
            int width = ImageWidth;
            int height = ImageHeight;
            int size = width * height;

            // Uses the same pass-through rule and size checks as the circle correction.
            if (offset == 0)
                return original;

            if (original == null)
                throw new ArgumentNullException(nameof(original));

            if (size == 0 || original.Length != size)
                throw new ArgumentException(nameof(original));

            bool apply = offset > 0;
            if (!apply)
                offset = offset * (-1);

            // Shifts whole rows: lengthCopy is the frame minus offset rows, so with height 2160
            // and offset 10 it copies 2150 rows.
            T[] corrected = new T[size];
            int lengthCopy = size - offset * width;
            int indexOriginal = offset * width;

            // A positive offset moves content up by reading from row offset into row 0, leaving
            // the last offset rows default(T). A negative offset moves content down, leaving the
            // first offset rows default(T). A magnitude above the height makes lengthCopy
            // negative, and Array.Copy then throws.
            if (apply)
                Array.Copy(original, indexOriginal, corrected, 0, lengthCopy);
            else
                Array.Copy(original, 0, corrected, indexOriginal, lengthCopy);

            return corrected;
        }

        /// <summary>
        /// Apply horizontal correction to collection of raw data, comparable with CorrectOffsetCircle method signature
        /// </summary>
        /// <typeparam name="T">Type of raw data collection</typeparam>
        /// <param name="original">Original raw data collection</param>
        /// <returns>Corrected raw data collection</returns>
        public T[] CorrectOffsetHorizontal<T>(T[] original)
        {
            int offset = OffsetHorizontal;
            int width = ImageWidth;
            int height = ImageHeight;
            int size = width * height;

            if (offset == 0)
                return original;

            if (original == null)
                throw new ArgumentNullException(nameof(original));

            if (size == 0 || original.Length != size)
                throw new ArgumentException(nameof(original));

            bool apply = offset > 0;
            if (!apply)
                offset = offset * (-1);

            // Each row is shifted by offset columns on its own, copying width - offset samples, so
            // nothing wraps from one row into the next.
            T[] corrected = new T[size];
            int lengthCopy = width - offset; 
            for (int i = 0, originIndex, correctedIndex; i < height; i++)
            {
                // A positive offset moves content left, so column c takes column c + offset and
                // the right offset columns stay default(T). A negative offset moves content right,
                // leaving the left offset columns default(T).
                if (apply)
                {
                    correctedIndex = i * width;
                    originIndex = correctedIndex + offset;
                }
                else
                {
                    originIndex = i * width;
                    correctedIndex = originIndex + offset;
                }

                Array.Copy(original, originIndex, corrected, correctedIndex, lengthCopy);
            }
                      
            return corrected;
        }

        /// <summary>
        /// Apply vertical correction to the collection of metadata
        /// </summary>
        /// <param name="original">Original pack of points with correspondent columns</param>
        /// <returns>Corrected pack of points</returns>
        public List<Tuple<int, int, int>> ApplyOffsetVertical(List<Tuple<int, int, int>> original)
        {
            // Unlike the raw-image methods, this rejects null even when the offset is zero.
            if (original == null)
                throw new ArgumentNullException(nameof(original));

            int offset = OffsetVertical;

            // A zero offset returns the same list instance; otherwise a new list is built and the
            // input is left unchanged.
            if (offset == 0)
                return original;

            List<Tuple<int, int, int>> corrected = new List<Tuple<int, int, int>>();

            // Only Item2 moves, by the signed offset as is; for example, (3, 100, 7) with offset
            // -4 becomes (3, 96, 7), and Item1 and Item3 are carried over.
            foreach (var one in original)
                corrected.Add(new Tuple<int, int, int>(one.Item1, one.Item2 + offset, one.Item3));

            return corrected;
        }

        /// <summary>
        /// Apply horizontal correction to the collection of metadata
        /// </summary>
        /// <param name="original">Original pack of metadata</param>
        /// <returns>Corrected metadata</returns>
        public double[][] ApplyOffsetHorizontal(double[][] original)
        {
            if (original == null)
                throw new ArgumentNullException(nameof(original));

            // Every row must exist and be exactly ImageWidth long. This is checked before the
            // zero-offset shortcut, so bad input throws even when nothing would move.
            int size = ImageWidth;
            if (original.Any(z => z == null || z.Length != size))
                throw new ArgumentException(nameof(original));

            int offset = OffsetHorizontal;

            if (offset == 0)
                return original;

            if(original.Any(y => y.Length < offset))
                throw new ArgumentException(nameof(offset));

            bool apply = offset > 0;
            if (!apply)
                offset = offset * (-1);

            double[][] corrected = new double[original.Length][];
            for (int i = 0; i < original.Length; i++)
            {
                // Each row is treated as a roughly linear per-column scale. step is its mean
                // increment from the first to the last value and is used to extrapolate the offset
                // slots the shift leaves empty.
                int lengthCopy = size - offset;
                double first = original[i][0];
                double last = original[i][original[i].Length - 1];
                double step = (last - first ) / (size - 1); // linear interpolation
                corrected[i] = new double[size];

                // A positive offset shifts values right and extrapolates backward at the start.
                // For example, with width 5, row {10, 12, 14, 16, 18} and offset 2, step is 2, the
                // copy gives {_, _, 10, 12, 14} and the fill gives {6, 8, 10, 12, 14}.
                if (apply)
                {
                    Array.Copy(original[i], 0, corrected[i], offset, lengthCopy);

                    for (int j = 0; j < offset; j++)
                        corrected[i][j] = first - (offset - j) * step;
                }
                else
                {
                    // A negative offset shifts values left and extrapolates forward at the end;
                    // with the same row and offset -2, the result is {14, 16, 18, 20, 22}.
                    Array.Copy(original[i], offset, corrected[i], 0, lengthCopy);

                    for (int j = 0; j < offset; j++)
                        corrected[i][lengthCopy + j] =  last + (j + 1) * step;
                }
            }

            return corrected;
        }

        /// <summary>
        /// Transfer adjustment from source to this object. Call it only if you solve situation by yourself
        /// </summary>
        /// <param name="source">Source of adjustment</param>
        /// <returns>Need save</returns>
        public bool TransferAdjustment(CodedAperture source)
        {
            // Returns true when at least one of the three offsets changed, telling the caller the
            // calibration needs saving; a null source changes nothing and returns false.
            bool needSave = false;

            // Only the three offsets are taken; all other calibration fields stay as they are.
            if (source != null)
            {
                if (OffsetCircle != source.OffsetCircle)
                {
                    OffsetCircle = source.OffsetCircle;
                    needSave = true;
                }

                if (OffsetVertical != source.OffsetVertical)
                {
                    OffsetVertical = source.OffsetVertical;
                    needSave = true;
                }

                if (OffsetHorizontal != source.OffsetHorizontal)
                {
                    OffsetHorizontal = source.OffsetHorizontal;
                    needSave = true;
                }
            }

            return needSave;
        }

        /// <summary>
        /// Convert adjustment from memory map object. Call it only if you solve situation by yourself
        /// </summary>
        /// <param name="source">Source of adjustment</param>
        /// <returns>Need save</returns>
        public bool ConvertAdjustmentFromMemory(CameraOffset source)
        {
            // Mirrors TransferAdjustment field for field, taking the three offsets from a
            // CameraOffset instead of another CodedAperture.
            bool needSave = false;

            if (source != null)
            {
                if (OffsetCircle != source.OffsetCircle)
                {
                    OffsetCircle = source.OffsetCircle;
                    needSave = true;
                }

                if (OffsetVertical != source.OffsetVertical)
                {
                    OffsetVertical = source.OffsetVertical;
                    needSave = true;
                }

                if (OffsetHorizontal != source.OffsetHorizontal)
                {
                    OffsetHorizontal = source.OffsetHorizontal;
                    needSave = true;
                }
            }

            return needSave;
        }

        #endregion

        #region === Interface implementations ===

        /// <summary>
        /// Copies every field. Strings are shared because they are immutable, and each
        /// one-dimensional array is copied with Array.Clone so the copy's elements can change
        /// independently. Null arrays stay null, and the distortion table goes through
        /// ToolValidation.Clone2DArray.
        /// </summary>
        public object Clone()
        {
            return new CodedAperture
            {
                _formatVersion = this._formatVersion,
                _maskVersion = this._maskVersion,
                _typeConfig = this._typeConfig,

                _maskOrder = this._maskOrder,
                _maskCentral = this._maskCentral,

                _imageWidth = this._imageWidth,
                _imageHeight = this._imageHeight,

                _opticalResolution = this._opticalResolution,

                _dispersion = (this._dispersion == null) ? null : (double[])this._dispersion.Clone(),
                _smileCorrection = (this._smileCorrection == null) ? null : (double[])this._smileCorrection.Clone(),
                _binning = (this._binning == null) ? null : (int[])this._binning.Clone(),
                _fastSlit = (this._fastSlit == null) ? null : (int[])this._fastSlit.Clone(),
                _fastProfile = (this._fastProfile == null) ? null : (double[])this._fastProfile.Clone(),
                _distortionCorrection = ToolValidation.Clone2DArray(this._distortionCorrection),
                OffsetVertical = this.OffsetVertical,
                OffsetHorizontal = this.OffsetHorizontal,
                OffsetCircle = this.OffsetCircle
            };
        }

        /// <summary>
        /// Compares every field by value: strings with Equals, where null matches only null, arrays
        /// element by element with SequenceEqual, and the distortion table row by row. The &amp;=
        /// chain evaluates every comparison rather than stopping at the first mismatch.
        /// </summary>
        public bool Equals(CodedAperture other)
        {
            if (other == null) { return false; }
            bool result = true;

            if (this._formatVersion == null)
                result &= (other._formatVersion == null);
            else
                result &= this._formatVersion.Equals(other._formatVersion);

            if (this._maskVersion == null) 
                 result &= (other._maskVersion == null);
            else 
                 result &= this._maskVersion.Equals(other._maskVersion);
            
            if (this._typeConfig == null) 
                 result &= (other._typeConfig == null);
            else
                 result &= this._typeConfig.Equals(other._typeConfig);
            
            result &= this._maskOrder == other._maskOrder;
            result &= this._maskCentral == other._maskCentral;

            result &= this._imageWidth == other._imageWidth;
            result &= this._imageHeight == other._imageHeight;

            result &= this._opticalResolution == other._opticalResolution;
            
            if (this._dispersion == null) 
                 result &= (other._dispersion == null);
            else 
                 result &= this._dispersion.SequenceEqual(other._dispersion);
            
            if (this._smileCorrection == null) 
                 result &= (other._smileCorrection == null);
            else 
                 result &= this._smileCorrection.SequenceEqual(other._smileCorrection);
            
            if (this._binning == null) 
                 result &= (other._binning == null);
            else 
                 result &= this._binning.SequenceEqual(other._binning);
            
            if (this._fastSlit == null) 
                 result &= (other._fastSlit == null);
            else 
                 result &= this._fastSlit.SequenceEqual(other._fastSlit);
            
            if (this._fastProfile == null) 
                 result &= (other._fastProfile == null);
            else 
                 result &= this._fastProfile.SequenceEqual(other._fastProfile);
            
            if (this._distortionCorrection == null) 
                 result &= (other._distortionCorrection == null);
            else if (this._distortionCorrection.Length == 0) 
                 result &= (other._distortionCorrection.Length == 0);
            else
            {
                // Row counts are compared first, and rows are compared only when the counts match,
                // so indexing the other object's rows cannot run past their end.
                result &= this._distortionCorrection.Length == other._distortionCorrection.Length;

                if (result)
                {
                    for (int i = 0; i < this._distortionCorrection.Length; i++)
                        result &= this._distortionCorrection[i].SequenceEqual(other._distortionCorrection[i]);
                }
            }

            result &= OffsetVertical == other.OffsetVertical;
            result &= OffsetHorizontal == other.OffsetHorizontal;
            result &= OffsetCircle == other.OffsetCircle;

            return result;
        }

        /// <summary>
        /// Reports each offset that reaches the matching image dimension and names the property in
        /// the result; the circle offset must stay below both width and height. An empty list means
        /// no problem was found.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            List<ValidationResult> results = new List<ValidationResult>();
            
            if (OffsetHorizontal >= ImageWidth)
                results.Add(new ValidationResult("Too large Offset", new List<string>() { nameof(OffsetHorizontal) }));

            if (OffsetVertical >= ImageHeight)
                results.Add(new ValidationResult("Too large Offset", new List<string>() { nameof(OffsetVertical) }));

            if (OffsetCircle >= ImageHeight || OffsetCircle >= ImageWidth)
                results.Add(new ValidationResult("Too large Offset", new List<string>() { nameof(OffsetCircle) }));

            return results;
        }

        #endregion

        #region === Default static fields ===

        /// <summary>
        /// Static readonly fields are initialized before any instance exists, so the instance field
        /// initializers above can use them even though they are declared here. s_defaultZeroArray
        /// holds one 0.0, s_defaultZeroArrayInt holds two 0s and s_defaultOneArray holds one 1.0.
        /// </summary>
        private static readonly double[] s_defaultZeroArray = new double[1];
        private static readonly int[] s_defaultZeroArrayInt = new int[2];
        private static readonly double[] s_defaultOneArray = new double[] { 1.0 };

        #endregion
    }
}
