/*
 * Caches a spectrograph's configuration flags and recommended limits in memory and converts them
 * to and from the device's file form. Flags live in a dictionary of booleans, and each key's enum
 * number is also its bit position when the flags are packed into a single double. Limits live in a
 * concurrent dictionary, and each key's number minus one is its array index when they are packed
 * into doubles. The constructor fills both with defaults, choosing the exposure limit from the
 * series digits of the device ID. GetBinaryFileFromData wraps any double array in a framed byte
 * layout: prefix, length digits, eight-byte timestamp, then raw data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver
{
    /// <summary>The class models an abstract data storage, that plays a role of unsafe driver cache. </summary>
    /// <remarks>The nature of cache is to provide speed of read, modify and delete operations on, typically, relatively small amount of entities of different types, as whole. </remarks>
    public class InMemoryStorage
    {
        /// <summary>
        /// First byte of every framed file built by GetBinaryFileFromData.
        /// </summary>
        public const char PrefixBinaryFile = '#';
        /// <summary>
        /// Largest number of doubles one framed file may hold; GetBinaryFileFromData throws above
        /// it, so a chunk holds at most 254*8+8 = 2040 bytes.
        /// </summary>
        public const int SingleFileDoubleOverflow = 254;
        public const int MaxParamAmountDispersionCoef = 5;

        /// <summary>
        /// Each member's number is the bit it occupies in the encoded double. Members 1 to 7 fall
        /// in the first byte, ControlFlagNegative is bit 0, and ControlFlagPositive (63) is the top
        /// bit of the last byte, which on a little-endian runtime is the double's sign bit.
        /// </summary>
        public enum FlagFromInMemoryConfigFile
        {
            DispersionCustomOrFactory = 1,
            AmplitudeCustomOrFactory = 2,
            UseAmplitudeCorrection = 3,
            DispersionCoefSource = 4,
            AutoSaveMode = 5,
            PreferEthernetOverUsb = 6,
            HwTriggerInAveNoWait = 7,

            ControlFlagNegative = 0b_0,
            ControlFlagPositive = 0b_00111111
        }

        /// <summary>
        /// A member's number minus one is its index in the encoded limits array, so ClientExposure
        /// sits at index 0.
        /// </summary>
        public enum RecommendedLimitsFile
        {
            ClientExposure = 1
        }

        public const string FilenameAmplitudeCorrection = "ampcorrdata";
        public const string FilenameAmplitudeUserCorrection = "ampcorruser";
        public const string FilenameDispersionCorrection = "dispersioncoef.prod";
        public const string FilenameDispersionUserCorrection = "dispersioncoef.user";
        public const string FilenameDispersionBasePeaks = "dispersionbasepeak.prod";
        public const string FilenameDispersionUserBasePeaks = "dispersionbasepeak.user";

        public const string FilenameConfigurationStorageDouble = "config.double";
        public const string FilenameRecommendedLimitsDouble = "limits.double";

        /// <summary>
        /// Used to prefix log messages and also as the device ID from which the default exposure
        /// limit is derived.
        /// </summary>
        private string _owner;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds exactly the nine keys added by InitializeToDefault_Internal; SetFlag and
        /// ImportFromSource only overwrite existing entries and never add new ones.
        /// </summary>
        private readonly Dictionary<FlagFromInMemoryConfigFile, bool> _config;
        /// <summary>
        /// Holds only ClientExposure after initialization; SetLimit and the import method change
        /// values but cannot add keys.
        /// </summary>
        private readonly ConcurrentDictionary<RecommendedLimitsFile, double> _limits;

        /// <summary>
        /// Checked when building framed files so that timestamp and data bytes are written
        /// little-endian on any runtime.
        /// </summary>
        public static readonly bool RuntimeIsBigEndian = !BitConverter.IsLittleEndian;

        /// <summary>
        /// Fallback exposure limit in milliseconds for unparsable IDs or unlisted device series.
        /// </summary>
        public const float DefaultClientLimitExposure_ms = 65000;

        /// <summary>
        /// Returns the live dictionary rather than a copy, so readers see later flag changes.
        /// </summary>
        public IReadOnlyDictionary<FlagFromInMemoryConfigFile, bool> ActiveConfiguration
        {
            get { return _config; }
        }

        /// <summary>
        /// Set to local time when defaults are applied, and to the caller's timestamp on a
        /// successful flag import.
        /// </summary>
        public DateTime Timestamp { get; private set; }

        /// <constructor>Constructor</constructor> 
        public InMemoryStorage(
            ILogger logger,
            // Owner driver device ID. Actual only for log messages.
            string deviceId)
        {
            // Flags are reset here with ControlFlagPositive false, so a new instance encodes to
            // 0.0; after the public InitializeToDefault it encodes to -0.0 on a little-endian
            // runtime. Limits are then derived from deviceId.
            _logger = logger;
            _owner = deviceId;

            _config = new Dictionary<FlagFromInMemoryConfigFile, bool>();
            _limits = new ConcurrentDictionary<RecommendedLimitsFile, double>();

            InitializeToDefault_Internal(false);
            InitializeLimitsToDefault_Internal();
        }

        public void InitializeToDefault()
        {
            // Public reset: same defaults as construction except that ControlFlagPositive becomes
            // true.
            InitializeToDefault_Internal(true);
        }

        /// <summary>Reinitializes class to its default values.</summary>
        public void InitializeToDefault_Internal(
            bool externalCall)
        {
            // Clearing first is required because Dictionary.Add throws on a key that already
            // exists.
            _config.Clear();

            _config.Add(FlagFromInMemoryConfigFile.DispersionCustomOrFactory, false);
            _config.Add(FlagFromInMemoryConfigFile.AmplitudeCustomOrFactory, false);
            _config.Add(FlagFromInMemoryConfigFile.UseAmplitudeCorrection, false);
            _config.Add(FlagFromInMemoryConfigFile.DispersionCoefSource, false);
            _config.Add(FlagFromInMemoryConfigFile.AutoSaveMode, false);
            _config.Add(FlagFromInMemoryConfigFile.PreferEthernetOverUsb, false);
            _config.Add(FlagFromInMemoryConfigFile.HwTriggerInAveNoWait, false);
            _config.Add(FlagFromInMemoryConfigFile.ControlFlagNegative, false);
            _config.Add(FlagFromInMemoryConfigFile.ControlFlagPositive, externalCall);

            Timestamp = DateTime.Now;
        }

        public void InitializeLimitsToDefault_Internal()
        {
            _limits.Clear();

            // Example: owner "CF10-001376-USB" gives series 10 and a 30000 ms limit.
            var exposure = GetDefaultRecommendedLimitExposure(_owner);

            // dummy delegate - no need to reinit existing entry, this is initialization, not upgrade of the version
            _limits.AddOrUpdate(RecommendedLimitsFile.ClientExposure, exposure, (key, oldValue) => { return exposure; });
        }

        /// <summary>Extracts series from device ID like "CF10-001376-USB". If unsuccessful returns false.</summary>
        public static bool ExtractSeriesFromDeviceId(string deviceId, out int series)
        {
            // Collects only digit characters before the first '-', skipping letters:
            // "CF10-001376-USB" yields "10" and series 10. A null or empty ID, or one with no
            // digit before the dash, returns false with series 0. Digits that overflow int make
            // int.TryParse fail, also leaving series 0. Without any dash, the digits of the whole
            // string are joined, so "A1B2" gives 12.
            bool success = false;
            series = 0;
            StringBuilder sBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(deviceId))
            {
                foreach (var c in deviceId)
                {
                    if (c == '-')
                    {
                        break;
                    }

                    if (char.IsDigit(c))
                    {
                        sBuilder.Append(c);
                        success = true;
                    }
                }
            }

            if (success)
            {
                return int.TryParse(sBuilder.ToString(), out series);
            }

            return success;
        }

        public static float GetDefaultRecommendedLimitExposure(string deviceId)
        {
            // Unparsable IDs and any series outside 10 to 14 fall back to 65000 ms; series 10, 11
            // and 12 share 30000 ms.
            if (!ExtractSeriesFromDeviceId(deviceId, out int series))
            {
                return DefaultClientLimitExposure_ms; // default 65 sec
            }
            switch (series)
            {
                case 10:
                    {
                        return 30000.0f; // 30 sec
                    }
                case 11:
                    {
                        return 30000.0f; // 30 sec
                    }
                case 12:
                    {
                        return 30000.0f; // 30 sec
                    }
                case 13:
                    {
                        return 1000.0f; // 1 sec
                    }
                case 14:
                    {
                        return 500.0f; // 0.5 sec
                    }
                default:
                        return DefaultClientLimitExposure_ms; // default 65 sec
            }
        }

        /// <summary>Tries to set flag value.</summary>
        public bool SetFlag(
            FlagFromInMemoryConfigFile key,
            bool flag)
        {
            // Only keys already present are written. Any named flag therefore succeeds, while an
            // integer cast to an unlisted flag value returns false and changes nothing.
            if (_config.ContainsKey(key))
            {
                _config[key] = flag;
                return true;
            }

            return false;
        }

        /// <summary>Extracts parameter space value from configuration by its FlagFromInMemoryConfigFile.DispersionCustomOrFactory or FlagFromInMemoryConfigFile.AmplitudeCustomOrFactory value.</summary>
        public ParamSpace ExtractTypeFromFlags(
            FlagFromInMemoryConfigFile dispOrAmp)
        {
            // Only the two CustomOrFactory flags are accepted; any other flag throws
            // ArgumentException.
            if (dispOrAmp != FlagFromInMemoryConfigFile.DispersionCustomOrFactory
                && dispOrAmp != FlagFromInMemoryConfigFile.AmplitudeCustomOrFactory)
            {
                throw new ArgumentException("Wrong usage of Configuration Flags", nameof(dispOrAmp));
            }

            // A true flag means Custom and false means Factory; a missing key also falls back to
            // Factory.
            if (_config.TryGetValue(dispOrAmp, out bool custom))
            {
                return custom ? ParamSpace.Custom : ParamSpace.Factory;
            }

            return ParamSpace.Factory;
        }

        /// <summary>
        ///Decodes Configuration Flags binary format to in-memory container.
        ///</summary>
        public bool ImportFromSource(
            DateTime timestamp,
            double[] fileFromMemory)
        {
            // Null or empty input returns false and leaves the flags and Timestamp unchanged. Only
            // the first double is read, and any further elements are ignored.
            if (fileFromMemory == null || fileFromMemory.Length < 1)
            {
                return false;
            }

            // first double is at least FlagFromInMemoryConfigFile.ControlFlagPositive or FlagFromInMemoryConfigFile.ControlFlagNegative value;
            var buffBytes = BitConverter.GetBytes(fileFromMemory[0]);
            // Bytes are put in little-endian order so that bit n of the BitArray is bit n of the
            // double counted from the low byte, the same numbering the encoder uses.
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(buffBytes);
            }
            var bitsGap = new System.Collections.BitArray(buffBytes);

            // Enumerates a copied key list so that writing values inside the loop cannot
            // invalidate the enumeration. Example: the value -0.0 has only bit 63 set, so
            // ControlFlagPositive becomes true and every other flag false.
            foreach (var key in _config.Keys.ToList())
            {
                int keyValue = (int)key;
                _config[key] = bitsGap[keyValue];
            }

            Timestamp = timestamp;

            return true;
        }

        public double[] EncodeConfigurationIntoFlags()
        {
            int maxBytes = 8 * 8;

            var bitsGap = new System.Collections.BitArray(maxBytes);
            foreach (var kvp in _config)
            {
                // Each flag lands on the bit numbered by its enum value; for example, AutoSaveMode
                // true sets bit 5, making byte 0 equal to 0x20.
                bitsGap[(int)kvp.Key] = kvp.Value;
            }

            var buffBytes = new byte[maxBytes];
            bitsGap.CopyTo(buffBytes, 0);

            // The packed bits are reinterpreted as a double, not converted numerically, so the
            // value can be a denormal or negative zero and is meant to be decoded with
            // ImportFromSource rather than read as a number.
            double doubleFromGap = BitConverter.ToDouble(buffBytes, 0);

            return new double[] { doubleFromGap };
        }

        public byte[] GetBinaryFile_ConfigurationFlags()
        {
            // One double yields a 20-byte file: '#', '2', '1', '6', an eight-byte timestamp, then
            // the eight flag bytes.
            var storageConfigurationAsDouble = EncodeConfigurationIntoFlags();
            return GetBinaryFileFromData(_logger, storageConfigurationAsDouble, "Configuration Flags");
        }

        public bool SetLimit(
            RecommendedLimitsFile key,
            double limit)
        {
            // Only existing keys are updated, so unknown limit kinds are rejected with false.
            if (_limits.ContainsKey(key))
            {
                _limits[key] = limit;
                return true;
            }

            return false;
        }

        public double GetExposureLimit()
        {
            // Falls back to the series-based default when ClientExposure is absent.
            if (_limits.TryGetValue(RecommendedLimitsFile.ClientExposure, out double result))
            {
                return result;
            }
            else
            {
                return GetDefaultRecommendedLimitExposure(_owner);
            }
        }

        public bool ImportRecommendedLimitsFromSource(DateTime timestamp, double[] fileFromMemory)
        {
            bool success = false;

            if (fileFromMemory != null && fileFromMemory.Length > 0)
            {
                // Element i is stored under key i + 1, and the result is true if at least one
                // element was stored. Example: [1000.0, 5.0] sets ClientExposure to 1000, logs a
                // warning for index 1 because no key 2 exists, and still returns true.
                for (int index = 0; index < fileFromMemory.Length; index++)
                {
                    var defKey = (RecommendedLimitsFile)(index + 1);
                    if (SetLimit(defKey, fileFromMemory[index]))
                    {
                        success = true;
                    }
                    else
                    {
                        _logger?.LogWarning($"{_owner}: Cannot import recommended limit from source file by index {index} of value {fileFromMemory[index]} - consider upgrade of the driver library");
                        continue;
                    }
                }
            }

            return success;
        }

        public bool EncodeRecommendedLimits(out double[] storage)
        {
            // Takes a snapshot so that the key maximum and the copy loop see the same entries even
            // if the concurrent dictionary changes meanwhile.
            var allLimits = _limits.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            int maxIndex = (allLimits.Count > 0) ? allLimits.Keys.Max(k => (int)k) : 0;
            // With no limits, the output is an empty array and the result is false.
            if (maxIndex < 1)
            {
                storage = new double[0];
                return false;
            }

            // The array length is the highest key number, and keys without an entry leave 0.0 in
            // their slot; with only ClientExposure, the result is a one-element array.
            storage = new double[maxIndex];
            foreach (var kvp in allLimits)
            {
                int store = (int)kvp.Key - 1;
                if (store >= 0)
                {
                    storage[store] = kvp.Value;
                }
            }

            return true;
        }

        /// <summary>
        ///Encodes recommended limits to binary format of driver file with dynamic number of stored limits of default limit type value.
        ///</summary>
        public bool GetBinaryFile_RecommendedLimits(out byte[] serialize)
        {
            var isSuccess = EncodeRecommendedLimits(out double[] storage);

            // On failure the output is an empty array rather than null.
            if (isSuccess && storage != null)
            {
                serialize = GetBinaryFileFromData(_logger, storage, "Recommended Limits");
                return true;
            }
            else
            {
                serialize = new byte[0];
                return false;
            }
        }

        /// <summary>
        ///Aggregate typed storage to a binary format of driver file with dynamic storage type length encoding.
        ///</summary>
        public static byte[] GetBinaryFileFromData(
            ILogger logger,
            double[] storage,
            string name,
            bool timestampAsIndex = false,
            uint indexChunk = 0)
        {
            // Callers must pass a non-null array, and more than 254 doubles throws.
            int minAmountOfDoubles = storage.Length;

            if (minAmountOfDoubles > SingleFileDoubleOverflow)
            {
                throw new CompactSpectrographDriverException(logger, "Too big amount of " + name + ", overflow of buffer in internal memory.");
            }

            // The chunk length counts the eight-byte timestamp plus the data. For example, 3
            // doubles give 24 + 8 = 32 bytes, written as the ASCII digits "32" after a digit-count
            // byte of '2'.
            int byteCollectionVolume = minAmountOfDoubles * sizeof(double);
            const int byteTimestampChunkVolume = sizeof(Int64);
            int byteChunkVolumeBytesWritten = byteCollectionVolume + byteTimestampChunkVolume;

            string knowledgeMaxStringLength = byteChunkVolumeBytesWritten.ToString();
            int knowledgeMaxStringLengthLength = knowledgeMaxStringLength.Length;
            string knowledgeMaxStringLengthLengthString = knowledgeMaxStringLengthLength.ToString();

            if (knowledgeMaxStringLengthLength > 4 || knowledgeMaxStringLengthLength < 1)
            {
                throw new CompactSpectrographDriverException(logger, "Bad amount of " + name + ", overflow of buffer to specify length of chunk size definition.");
            }

            // The total size is the prefix and digit-count bytes, then the length digits, then the
            // chunk; for 3 doubles that is 2 + 2 + 32 = 36 bytes.
            byte[] buffMem = new byte[2 + knowledgeMaxStringLengthLength + byteChunkVolumeBytesWritten];

            // File format:
            // #{amount of digits of chunk length}{chunk length as digits, not hex}{debug timestamp chunk as UNIX time}{actual data of chunk}

            buffMem[0] = (byte)PrefixBinaryFile;
            // Taking one character is enough because the check above keeps the digit count between
            // 1 and 4.
            buffMem[1] = (byte)knowledgeMaxStringLengthLengthString[0];
            Array.Copy(Encoding.ASCII.GetBytes(knowledgeMaxStringLength), 0, buffMem, 2, knowledgeMaxStringLengthLength);

            byte[] timestampAsBytes;
            // With timestampAsIndex, the stamp slot holds indexChunk as the eight bytes of a
            // double instead of the current UTC Unix seconds; both forms are eight bytes wide.
            if (timestampAsIndex)
            {
                timestampAsBytes = new byte[sizeof(double)];
                Buffer.BlockCopy(new double[] { indexChunk }, 0, timestampAsBytes, 0, sizeof(double));
            }
            else
            {
                timestampAsBytes = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            }

            // On a big-endian runtime the stamp bytes are reversed into little-endian order.
            if (RuntimeIsBigEndian)
            {
                Array.Reverse(timestampAsBytes);
            }

            byte[] dataAsBytes = new byte[byteCollectionVolume];
            // Copies the raw in-memory bytes of the doubles with no numeric conversion.
            Buffer.BlockCopy(storage, 0, dataAsBytes, 0, byteCollectionVolume);

            if (RuntimeIsBigEndian)
            {
                // On a big-endian runtime the whole data block is reversed as one array.
                Array.Reverse(dataAsBytes);
            }

            // The stamp goes right after the length digits, and the data right after the stamp.
            Array.Copy(timestampAsBytes, 0, buffMem, 2 + knowledgeMaxStringLengthLength, byteTimestampChunkVolume);
            Array.Copy(dataAsBytes, 0, buffMem, 2 + knowledgeMaxStringLengthLength + byteTimestampChunkVolume, byteCollectionVolume);

            return buffMem;
        }

        /// <summary>
        /// Runs the object's own Validate and collects its results. issues is always a non-null
        /// list, and the method returns true only when Validate yielded nothing.
        /// </summary>
        public static bool ValidateObject(
            IValidatableObject validation,
            out List<ValidationResult> issues)
        {
            issues = new List<ValidationResult>();
            var validationContext = new ValidationContext(validation);
            var resultList = validation?.Validate(validationContext);
            if (resultList != null)
            {
                issues.AddRange(resultList);
            }

            return !issues.Any();
        }
    }
}
