/*
 * Holds a spectrograph's instrument correction data (sensor width, timestamp, dispersion
 * polynomial coefficients, the applied dispersion and amplitude arrays, and the peaks used for the
 * fit) and turns parts of it into binary files through InMemoryStorage.GetBinaryFileFromData. The
 * coefficients and the peaks each become one file, with the peaks flattened into key/value pairs
 * first. Any other array is split into 253-element chunks by a private helper that reports when
 * the last chunk is reached. Validate checks array lengths against SensorWidth and checks the
 * single-file exports against InMemoryStorage.SingleFileDoubleOverflow. CopyFrom backs Clone with
 * a deep copy, Equals treats null and empty collections as equal, and Dispose swaps every
 * collection for an empty one.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Extensions.Logging;

using Thorlabs.SpectraData;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset
{
    /// <summary> Data for Instrument Correction in <see cref="ISpectrographDriver"/> </summary>
    public sealed class InstrumentCorrection : IInstrumentCorrection, IValidatableObject, ICloneable, IEquatable<IInstrumentCorrection>, IDisposable, IEquatable<InstrumentCorrection>
    {
        #region Constructors

        /// <summary> ctor </summary>
        public InstrumentCorrection() : this(0u, DateTime.UtcNow) { }

        /// <summary> ctor </summary>
        public InstrumentCorrection(uint sensorWidth, DateTime timestamp)
        {
            // The parameterless constructor passes 0 here, and Validate reports zero as an error,
            // so a default instance is invalid until SensorWidth is set.
            SensorWidth = sensorWidth;
            Started = timestamp;
            // Only the peak list starts non-null; the three arrays stay null until assigned or
            // until CopyFrom or Dispose replaces them.
            DispersionBasePeaks  = new List<KeyValuePair<double, double>>();
        }
        #endregion

        #region Properties

        /// <summary> Time at which the Dispersion Correction was computed </summary>
        /// <remarks> Record for review </remarks>
        public DateTime Started { get; set; }

        /// <summary> Sensor width, Number of Pixels </summary>
        /// <remarks> Used for validation </remarks>
        public uint SensorWidth { get; set; } 

        /// <summary> Coefficients of the 7th order polynomial correction of dispersion </summary>
        public double[] DispersionCorrectionCoefficients { get; set; }
        
        /// <summary> Applied Dispersion Correction </summary>
        /// <remarks> As a pure software operation, does not have to be saved to firmware, 
        /// thus cannot be obtained and shown in Golden Sample </remarks>
        public double[] DispersionCorrection { get; set; }
        
        /// <summary> Peaks used for computation of Dispersion Correction Coefficients </summary>
        public List<KeyValuePair<double, double>> DispersionBasePeaks { get; set; }
        
        /// <summary> Applied Amplifier Correction Curvature </summary>
        public double[] AmplitudeCorrection { get; set; }

        #endregion

        #region Public methods

        /// <summary> Get Binary File, compatible with Vendor format, from DispersionCorrectionCoefficients array, or NULL </summary>
        public byte[] GetBinaryFile_DispersionCoefficients(ILogger logger)
        {
            // Null and empty both give null, so a caller cannot tell "nothing to export" from a
            // storage failure by the return value alone.
            if (DispersionCorrectionCoefficients == null || DispersionCorrectionCoefficients.Length < 1) return null;

            return InMemoryStorage.GetBinaryFileFromData(logger, DispersionCorrectionCoefficients, 
                "Dispersion Correction Coefficients", false);
        }

        /// <summary> Get Binary File, compatible with Vendor format, from DispersionBasePeaks, or NULL </summary>
        public byte[] GetBinaryFile_DispersionPeaks(ILogger logger)
        {
            if (DispersionBasePeaks == null || DispersionBasePeaks.Count < 1) return null;

            // Each pair takes two slots, interleaved key then value: peaks (400,1),(500,2) become
            // [400,1,500,2]. Validate counts peaks times two for the same reason.
            var array = new double[DispersionBasePeaks.Count * 2];

            for (int i = 0; i < DispersionBasePeaks.Count; i++)
            {
                var kvp = DispersionBasePeaks[i];

                array[2 * i] = kvp.Key;
                array[2 * i + 1] = kvp.Value;
            }

            return InMemoryStorage.GetBinaryFileFromData(logger, array, "Peaks for Correction Coefficients", false);
        }

        /// <summary> Convert data array to an array of binary files from Vendor Driver, 
        /// in interconnected 253 doubles chunks, or null </summary>
        public static byte[][] ConvertArrayToBinaryFiles(double[] srcData, ILogger logger)
        {
            if (srcData == null || srcData.Length < 1) return null;

            var len = srcData.Length;
            var chunkSize = 253;

            var rest = len % chunkSize;
            // This is a ceiling division. For 600 values: 600/253 floors to 2, the remainder 94
            // adds one, so there are 3 chunks starting at offsets 0, 253 and 506.
            var chunks = (int)Math.Floor( (double)len / chunkSize ) + (rest > 0 ? 1 : 0);

            var result = new byte[chunks][];
            bool isSuccess = false;

            for (uint i = 0; i < chunks; i++)
            {
                byte[] bin = null;
                // The helper sets isSuccess only when the chunk it just built is the last one. For
                // 600 values that happens at i = 2, which is also the last loop pass, so every
                // chunk is produced.
                if( ! isSuccess ) bin = ConvertArrayChunkToBinaryFile(srcData, logger, i, out isSuccess);

                // If any chunk fails, the whole result is null rather than a partial array.
                if (bin == null) return null;
                result[i] = bin;
            }

            return result;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Builds one chunk: it copies up to 253 values starting at chunk*253 and stores them with
        /// their starting offset. The out flag tells the caller whether this chunk reaches the end
        /// of the source.
        /// </summary>
        private static byte[] ConvertArrayChunkToBinaryFile(double[] srcData, ILogger logger, uint chunk, out bool finish)
        {
            if (srcData == null)
            {
                finish = true;
                return null;
            }

            var chunkSize = 253;
            var total = srcData.Length;
            var offset = (int)chunk * chunkSize;
            var rest = total - offset;

            // Remaining count at most 253 means this chunk holds the tail. An exact multiple also
            // ends correctly: with 506 values, chunk 1 has rest 253 and sets finish.
            finish = rest <= chunkSize;
            // An offset at or past the end yields null; finish is already true in that case.
            if (rest <= 0) return null;

            // Full chunks carry 253 values; the tail carries the remainder, for example 94 when
            // 600 values are split.
            var thisQty = Math.Min(chunkSize, rest);

            var data = new double[thisQty];
            Array.Copy(srcData, offset, data, 0, thisQty);

            // Unlike the two single-file exports, this call passes true and the chunk's absolute
            // start index, for example 506 for the third chunk.
            return InMemoryStorage.GetBinaryFileFromData(logger, data, "Chunk of Amplitude Correction Curvature", true, (uint)offset);
        }
        #endregion

        #region IClonable & ICopyableFrom 

        /// <summary> Clone with full copy </summary>
        public object Clone()
        {
            var other = new InstrumentCorrection();
            other.CopyFrom(this);
            return other;
        }

        /// <summary> Copy From source object </summary>
        public object CopyFrom(IInstrumentCorrection source)
        {
            // CopyFrom fails fast on null instead of leaving this object half-updated.
            if (source == null) throw new ArgumentNullException(nameof(source), "Cannot copy IInstrumentCorrection data from null object");

            SensorWidth = source.SensorWidth;
            Started = source.Started;

            // Each null source collection becomes an empty one, so a copied object never holds
            // null arrays or lists. Equals still counts it equal to its source because it treats
            // null and empty alike.
            DispersionCorrectionCoefficients = source.DispersionCorrectionCoefficients?.Clone() as double[] ?? new double[0];
            DispersionCorrection = source.DispersionCorrection?.Clone() as double[] ?? new double[0];
            // KeyValuePair is a struct, so rebuilding the list gives a copy that later edits to
            // the source list cannot reach.
            DispersionBasePeaks  = source.DispersionBasePeaks?.Select(kvp => new KeyValuePair<double, double>(kvp.Key, kvp.Value)).ToList() ?? new List<KeyValuePair<double, double>>();
            AmplitudeCorrection = source.AmplitudeCorrection?.Clone() as double[] ?? new double[0];

            // Returns this so Clone and other callers can chain the call.
            return this;
        }
        #endregion

        #region IEquatable

        /// <summary> Equals </summary>
        public bool Equals(InstrumentCorrection obj) => Equals((IInstrumentCorrection)obj);

        /// <summary> Equals </summary>
        public bool Equals(IInstrumentCorrection obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is null) return false;
            // Only an exact InstrumentCorrection can match; any other implementation of the
            // interface compares unequal, which makes the cast below valid.
            if (GetType() != obj.GetType()) return false;

            var rhs = (InstrumentCorrection)obj;
            if (SensorWidth != rhs.SensorWidth || !Started.Equals(rhs.Started)) return false;

            // This rejects pairs where one side is null and the other has elements. A null on one
            // side and an empty collection on the other passes through as equal.
            if ((DispersionCorrectionCoefficients == null && rhs.DispersionCorrectionCoefficients != null && rhs.DispersionCorrectionCoefficients.Length!=0 ||
                DispersionCorrectionCoefficients != null && rhs.DispersionCorrectionCoefficients == null && DispersionCorrectionCoefficients.Length != 0 ||
                DispersionCorrection == null && rhs.DispersionCorrection != null && rhs.DispersionCorrection.Length != 0 ||
                DispersionCorrection != null && rhs.DispersionCorrection == null && DispersionCorrection.Length != 0 ||

                DispersionBasePeaks == null && rhs.DispersionBasePeaks != null && rhs.DispersionBasePeaks.Count != 0 ||
                DispersionBasePeaks != null && rhs.DispersionBasePeaks == null && DispersionBasePeaks.Count != 0 ||

                AmplitudeCorrection == null && rhs.AmplitudeCorrection != null && rhs.AmplitudeCorrection.Length != 0 ||
                AmplitudeCorrection != null && rhs.AmplitudeCorrection == null && AmplitudeCorrection.Length != 0))

                return false;

            // Elements are compared with ==, so an array holding NaN never equals itself element
            // by element.
            var res = true;

            if (DispersionCorrectionCoefficients != null && rhs.DispersionCorrectionCoefficients != null)
            {
                if (DispersionCorrectionCoefficients.Length != rhs.DispersionCorrectionCoefficients.Length) return false;
                for (int i = 0; i < DispersionCorrectionCoefficients.Length; i++)
                {
                    // The loop keeps going after a mismatch. It folds the result into res rather
                    // than returning early; only a length mismatch returns at once.
                    res &= DispersionCorrectionCoefficients[i] == rhs.DispersionCorrectionCoefficients[i];
                }
            }

            if (DispersionCorrection != null && rhs.DispersionCorrection != null)
            {
                if (DispersionCorrection.Length != rhs.DispersionCorrection.Length) return false;
                for (int i = 0; i < DispersionCorrection.Length; i++)
                {
                    res &= DispersionCorrection[i] == rhs.DispersionCorrection[i];
                }
            }

            if (DispersionBasePeaks != null && rhs.DispersionBasePeaks != null)
            {
                if (DispersionBasePeaks.Count != rhs.DispersionBasePeaks.Count) return false;
                // SequenceEqual uses the default KeyValuePair equality, comparing key and value of
                // each pair in order.
                if(DispersionBasePeaks?.SequenceEqual(rhs.DispersionBasePeaks) == false) return false;
            }

            if (AmplitudeCorrection != null && rhs.AmplitudeCorrection != null)
            {
                if (AmplitudeCorrection.Length != rhs.AmplitudeCorrection.Length) return false;
                // SequenceEqual compares with double.Equals, where NaN equals NaN, unlike the ==
                // loops above.
                if (AmplitudeCorrection?.SequenceEqual(rhs.AmplitudeCorrection) == false) return false;
            }

            return res;
        }
        #endregion

        #region IValidatableObject

        /// <summary> Validate </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Validate is lazy: the checks run only as the caller enumerates, and every failing
            // rule yields its own message rather than stopping at the first.
            if (SensorWidth < 1)
                yield return new ValidationResult($"Sensor width must be more than zero.");

            if (DispersionCorrection != null)
            {
                // When present, both correction arrays must have exactly one value per sensor
                // pixel. Null arrays are skipped, not reported.
                if(DispersionCorrection.Length != SensorWidth)
                    yield return new ValidationResult($"Inconsistent length of Dispersion Correction.");

                for (int i = 0; i < DispersionCorrection.Length; i++)
                    if (double.IsNaN(DispersionCorrection[i]) || double.IsInfinity(DispersionCorrection[i]))
                        yield return new ValidationResult($"Dispersion Correction element at index {i} cannot be NaN or Infinity.");
            }

            if (AmplitudeCorrection != null)
            {
                if (AmplitudeCorrection.Length != SensorWidth)
                    yield return new ValidationResult($"Inconsistent length of Amplitude Correction.");

                for (int i = 0; i < AmplitudeCorrection.Length; i++)
                    if (double.IsNaN(AmplitudeCorrection[i]) || double.IsInfinity(AmplitudeCorrection[i]))
                        yield return new ValidationResult($"Amplitude Correction element at index {i} cannot be NaN or Infinity.");
            }

            // Both size limits mirror the single-file exports above. The peak count doubles
            // because each peak is stored as two values.
            if( DispersionCorrectionCoefficients != null && DispersionCorrectionCoefficients.Length > InMemoryStorage.SingleFileDoubleOverflow)
                yield return new ValidationResult($"Too big amount of Dispersion Correction Coefficients, overflow of buffer in internal memory.");

            if (DispersionBasePeaks != null && DispersionBasePeaks.Count * 2 > InMemoryStorage.SingleFileDoubleOverflow)
                yield return new ValidationResult($"Too big amount of Peaks for Dispersion Correction, overflow of buffer in internal memory.");
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Guards Dispose so the collections are reset only once.
        /// </summary>
        private bool _disposedValue = false; 

        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Empty collections are used instead of null so that readers, Equals and the
                    // exporters keep working after disposal; the exporters then return null for
                    // the empty data.
                    DispersionCorrectionCoefficients = new double[0] {}; 
                    DispersionCorrection = new double[0] {}; 
                    DispersionBasePeaks = new List<KeyValuePair<double, double>>();
                    AmplitudeCorrection = new double[0] {}; 
                }

                _disposedValue = true;
            }
        }

        /// <summary> To dispose managed resources </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
